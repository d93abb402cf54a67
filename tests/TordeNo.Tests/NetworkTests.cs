/*
 * Tests of request encryption, of HELLO replies and of the saved queue of important network
 * messages, run on the shared game.
 */
using System.IO;
using System.Text;
using Snippets;
using TordeNo.Networking;
using Xunit;

namespace TordeNo.Tests
{
	[Collection("game state")]
	public class NetworkTests
	{
		public NetworkTests(GameFixture fixture)
		{
		}

		[Fact]
		public void EncryptedDataComesBackWholeOnlyWithItsPassword()
		{
			Encryption encryption = new Encryption();
			byte[] data = Encoding.UTF8.GetBytes("action 5:HELLO\n");
			string sealedData = encryption.encryptToBase64(data, "right");
			bool ok = false;

			Assert.Equal(data, encryption.decryptToArray(sealedData, "right", ref ok));
			Assert.True(ok);
			// The wrong password gives an empty array and clears ok, and so does text that is not
			// base64.
			Assert.Empty(encryption.decryptToArray(sealedData, "wrong", ref ok));
			Assert.False(ok);
			encryption.decryptToArray("not base64!", "right", ref ok);
			Assert.False(ok);
		}

		[Fact]
		public void AHelloReplySetsTheOnlineIdAndTheServerTime()
		{
			KMLWriter reply = new KMLWriter();
			reply.writeProperty("id", 1234);
			// An unknown key between the known ones is passed over.
			reply.writeProperty("unknown", "skipped");
			reply.writeProperty("time", "2026-12-14 10:00:00");
			NetMessage nm = new NetMessage { dataType = "HELLO", response = reply.getOutputBuffer().ToArray() };

			Assert.True(NetTools.processInmenuMessage(nm));
			Assert.Equal(1234, g.cfg.onlineID);
			Assert.True(ServerTime.isServerTimeSet());
			Assert.Equal(2026, ServerTime.getServerTime().Year);
			// A HELLO with no reply body is still reported as handled.
			Assert.True(NetTools.processInmenuMessage(new NetMessage { dataType = "HELLO" }));
		}

		/// <summary>
		/// Saves the network queue to netData.kml and counts its entries of the given dataType.
		/// </summary>
		static int savedMessagesOf(string dataType)
		{
			GameStorage.saveNetworkThreadData();
			KMLReader reader = new KMLReader(FileIO.readLocalFile("netData.kml"));
			string key;
			int count = 0;
			while (reader.readHeader(out key) == KMLReaderStatus.KMLR_OK)
				if (key == "dataType" && reader.readString() == dataType)
					count++;
			return count;
		}

		[Fact]
		public void ImportantMessagesAreSavedAndLoadedBackIntoTheQueue()
		{
			NetSend.setOnlinePlayerName("Quacker");
			Assert.Equal(1, savedMessagesOf("SET_NAME"));

			GameStorage.loadNetworkThreadData();
			// Loading adds the saved message to the one still queued instead of replacing it, so
			// SET_NAME now appears twice.
			Assert.Equal(2, savedMessagesOf("SET_NAME"));
			// An ERROR reply to SET_NAME is reported as not handled.
			Assert.False(NetTools.processInmenuMessage(new NetMessage { dataType = "SET_NAME", response = Encoding.UTF8.GetBytes("ERROR") }));
		}
	}
}
