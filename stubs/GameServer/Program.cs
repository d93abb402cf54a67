// Stand-in for the game's online server, which is not here. It listens on 127.0.0.1 only,
// decrypts each request with the game's own Encryption, reads it with the game's KML classes,
// prints the action, and answers as NetTools reads the replies: HELLO with an id for the player,
// the server's clock and the advert configurations, and "OK" to the logs.
// Start: dotnet run --project stubs/GameServer [-- port]   (port 8080 by default)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Snippets;

namespace GameServer
{
	static class Program
	{
		/// <summary>
		/// The password NetThread encrypts its requests with.
		/// </summary>
		const string Password = "ENCRYPTION_PASSWORD";

		static Dictionary<string, int> playerIds = new Dictionary<string, int>();

		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			Console.WriteLine("Stand-in game server on http://127.0.0.1:{0}/", port);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				byte[] reply = answer(context.Request.Url.AbsolutePath, context.Request.QueryString["data"]);
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		}

		static byte[] answer(string path, string data)
		{
			bool ok = false;
			byte[] request = data == null ? new byte[0] : new Encryption().decryptToArray(data, Password, ref ok);
			if (!ok)
			{
				Console.WriteLine("{0}: a request that does not decrypt", path);
				return Encoding.UTF8.GetBytes("ERROR");
			}

			Dictionary<string, string> fields = new Dictionary<string, string>();
			KMLReader reader = new KMLReader(new MemoryStream(request));
			string key;
			while (reader.readHeader(out key) == KMLReaderStatus.KMLR_OK)
				fields[key] = reader.readString();
			string action = fields.GetValueOrDefault("action", "");
			StringBuilder line = new StringBuilder(path + " " + action);
			foreach (KeyValuePair<string, string> field in fields)
				if (field.Key != "action" && field.Key != "rand")
					line.Append(" " + field.Key + "=" + field.Value.Replace('\n', ' '));
			Console.WriteLine(line.Length > 300 ? line.ToString(0, 300) + "..." : line.ToString());

			switch (action)
			{
				case "HELLO":
					string player = fields.GetValueOrDefault("ANID", "");
					if (!playerIds.ContainsKey(player))
						playerIds[player] = 1000 + playerIds.Count;
					KMLWriter writer = new KMLWriter();
					writer.writeProperty("id", playerIds[player]);
					writer.writeProperty("time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
					// The banners come from the stand-in banner provider (id 1), the interstitials
					// from the game's own ads (id 6), at most one each 90 seconds.
					writer.writeProperty("adList", "adOrder 1:1\n");
					writer.writeProperty("intList", "time 2:90\nmethod 1:1\nintOrder 1:6\nint6ch 3:100\n");
					return writer.getOutputBuffer().ToArray();
				default:
					return Encoding.UTF8.GetBytes("OK");
			}
		}
	}
}
