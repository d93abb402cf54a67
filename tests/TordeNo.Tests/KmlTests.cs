/*
 * Round-trip tests of the KML key-value format. Values written by KMLWriter are read back in order
 * by KMLReader and looked up by key through KMLTree, and malformed input is reported.
 */
using System.IO;
using System.Text;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	public class KmlTests
	{
		[Fact]
		public void EveryKindOfValueAndNestedSectionsComeBackThroughReaderAndTree()
		{
			// The bytes include a line break and a colon; they still come back whole because the
			// reader takes exactly the length given in the header.
			byte[] binary = { 0, 10, 13, 32, 255, (byte)':' };
			KMLWriter writer = new KMLWriter();
			writer.writeProperty("int", -42);
			writer.writeProperty("float", 1.5f);
			writer.writeProperty("text", "two words\nand a line");
			// Sections are plain properties: the empty outer opens the section and /outer closes
			// it, and /outer is read back as an ordinary key.
			writer.writeProperty("outer");
			writer.incTabLevel();
			writer.writeBinaryProperty("bin", binary);
			writer.writeProperty("inner");
			writer.writeProperty("flag", 1);
			writer.writeProperty("/inner");
			writer.decTabLevel();
			writer.writeProperty("/outer");
			writer.writeBinaryProperty("floats", new float[] { 0.25f, -3f });
			writer.writeSerializedProperty("progress", new GameProgress { beatenLevels = 7 });
			MemoryStream data = writer.getOutputBuffer();

			KMLReader reader = new KMLReader(data);
			string key = null;
			int length = 0;
			Assert.Equal(KMLReaderStatus.KMLR_OK, reader.readHeader(ref key, ref length));
			Assert.Equal(-42, reader.readInteger());
			reader.readHeader(ref key, ref length);
			Assert.Equal(1.5f, reader.readFloat());
			reader.readHeader(out key);
			Assert.Equal("two words\nand a line", reader.readString());
			reader.readHeader(ref key, ref length);
			Assert.Equal(("outer", 0), (key, length));
			reader.readHeader(ref key, ref length);
			Assert.Equal(binary.Length, length);
			byte[] read = new byte[length];
			reader.readBinaryData(read, length);
			Assert.Equal(binary, read);
			reader.readHeader(ref key, ref length);
			// Skipping from the inner header jumps past flag and /inner, so the next header is
			// /outer.
			reader.ignoreUntilEndOfProperty();
			reader.readHeader(ref key, ref length);
			Assert.Equal("/outer", key);
			reader.readHeader(ref key, ref length);
			Assert.Equal(new float[] { 0.25f, -3f }, Tools.toFloatArray(reader.readBinaryData()));
			reader.readHeader(ref key, ref length);
			Assert.Equal(7, ((GameProgress)reader.readSerializedProperty(typeof(GameProgress))).beatenLevels);
			Assert.Equal(KMLReaderStatus.KMLR_EOF, reader.readHeader(ref key, ref length));

			// The tree is built from the same written data, and a missing key gives back the
			// default passed in.
			KMLTree tree = KMLTree.createKMLTree(data);
			Assert.Equal(-42, tree.getInt("int", 0));
			Assert.Equal("two words\nand a line", tree.getString("text", null));
			Assert.Equal(binary, tree.getSubtree("outer").getBytes("bin"));
			Assert.True(tree.getSubtree("outer").findAll("inner")[0].getBool("flag", false));
			Assert.Equal(5, tree.getInt("missing", 5));
			// A header that claims 99 bytes when only 5 follow makes the whole tree fail.
			Assert.Null(KMLTree.createKMLTree(new MemoryStream(Encoding.UTF8.GetBytes("open\nkey 99:short"))));
		}

		[Fact]
		public void UnreadValuesAreSkippedAndBadDataIsReported()
		{
			KMLReader reader = new KMLReader(new MemoryStream(Encoding.UTF8.GetBytes("a 3:x y\nb 1:7\nc 9:x")));
			string key = null;
			int length = 0;
			// Reading the next header without reading a's value skips its three bytes, the space
			// included.
			reader.readHeader(ref key, ref length);
			reader.readHeader(ref key, ref length);
			Assert.Equal(("b", 7), (key, reader.readInteger()));
			// c claims 9 bytes but has only 1, which is an error, and a reader with no stream
			// reports FILE_NOT_FOUND.
			Assert.Equal(KMLReaderStatus.KMLR_ERROR, reader.readHeader(ref key, ref length));
			Assert.Equal(KMLReaderStatus.KMLR_FILE_NOT_FOUND, new KMLReader().readHeader(ref key, ref length));
		}
	}
}
