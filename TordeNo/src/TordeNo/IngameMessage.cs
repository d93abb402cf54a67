using System.Text;
using Microsoft.Xna.Framework;
using Snippets;
using TordeNo.Networking;

namespace TordeNo
{
	/// <summary>
	/// Shows, while playing, the server replies marked for play (NetSend.isIngameMessage), one at
	/// a time for a few seconds each.
	/// </summary>
	static class IngameMessage
	{
		const int ShowMilis = 3000;
		static string currentMessage = null;
		static int shownUntilMilis = 0;

		public static void generateGameMessages()
		{
			if (currentMessage != null && g.tordeNoTime.totalMilis < shownUntilMilis)
				return;
			currentMessage = null;
			NetMessage nm = NetThread.getMessageFromResponseQueue(true);
			if (nm == null || nm.response == null)
				return;
			currentMessage = Encoding.UTF8.GetString(nm.response);
			shownUntilMilis = g.tordeNoTime.totalMilis + ShowMilis;
		}

		public static void renderMessages()
		{
			if (currentMessage == null)
				return;
			g.ingameFont.print(g.guiSpriteBatch, g.guiWidth / 2, g.guiHeight - 48, currentMessage, PrintFlags.Centered);
		}
	}
}
