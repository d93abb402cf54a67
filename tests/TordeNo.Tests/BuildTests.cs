/*
 * Tests of the menu stack and of the gzip helpers, with no running game.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	public class BuildTests
	{
		/// <summary>
		/// Adds each Initialize and gotFocusFromBack call, tagged with the menu's name, to a shared
		/// list.
		/// </summary>
		class RecordingMenu : GenericMenu
		{
			public List<string> calls;
			public string name;
			public override void Initialize() { calls.Add(name + ".init"); }
			public override void Draw(TordeNoTime gameTime) { }
			public override void gotFocusFromBack() { calls.Add(name + ".focus"); }
		}

		[Fact]
		public void MenuStackKeepsOnlyTheTopMenuAndRefocusesOnBack()
		{
			List<string> calls = new List<string>();
			GenericMenuManager manager = new GenericMenuManager();
			RecordingMenu main = new RecordingMenu { calls = calls, name = "main" };
			RecordingMenu levels = new RecordingMenu { calls = calls, name = "levels" };
			RecordingMenu popup = new RecordingMenu { calls = calls, name = "popup" };

			manager.addMenu(main);
			manager.addMenu(levels);
			// replaceMenu puts popup in place of levels, so back from popup returns to main. Going
			// back past the last menu leaves no menu at all.
			manager.replaceMenu(popup);
			Assert.Same(popup, manager.getCurrentMenu());
			manager.back();
			Assert.Same(main, manager.getCurrentMenu());
			manager.back();
			manager.back();
			Assert.Null(manager.getCurrentMenu());
			// Each menu is initialized once when it enters the stack, and only main is refocused.
			Assert.Equal(new[] { "main.init", "levels.init", "popup.init", "main.focus" }, calls);
		}

		[Fact]
		public void GZipRoundTripCompressesOnceAndPassesPlainDataThrough()
		{
			MemoryStream plain = new MemoryStream(Encoding.UTF8.GetBytes(new string('a', 500)));
			MemoryStream packed = GZipTools.getCompressedStream(plain);

			Assert.True(GZipTools.isCompressedStream(packed));
			// Compressing a stream that is already compressed, or decompressing a plain one,
			// returns the very same stream object.
			Assert.Same(packed, GZipTools.getCompressedStream(packed));
			Assert.Equal(plain.ToArray(), GZipTools.getDecompressedStream(packed).ToArray());
			Assert.Same(plain, GZipTools.getDecompressedStream(plain));
			// A stream that looks compressed but does not decompress comes back as the same object
			// and still counts as compressed.
			MemoryStream broken = new MemoryStream(new byte[] { 31, 139, 8, 0, 0, 0, 0, 0, 0, 3, 7, 0, 0 });
			Assert.Same(broken, GZipTools.getDecompressedStream(broken));
			Assert.True(GZipTools.isCompressedStream(broken));
		}
	}
}
