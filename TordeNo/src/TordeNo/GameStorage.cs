/*
 * Keeps the game's settings and progress, and the network thread's pending messages, in two files.
 * saveData writes g.cfg and g.progress as KML properties into a memory buffer, encrypts it and
 * writes the roaming file. loadData decrypts that file and reads section headers until end of file
 * or error, replacing g.cfg or g.progress when their key appears. The network data goes
 * unencrypted to a local file, and its save and load log any exception instead of passing it on.
 */
using System;

using System.IO;
using Snippets;

using TordeNo.Networking;

namespace TordeNo
{
	class GameStorage
	{

		public static void saveData()
		{
			// Nothing is written while g.loadPassed is false.
			if(!g.loadPassed)return;

			MemoryStream buffer = new MemoryStream();
			KMLWriter writer = new KMLWriter(buffer);			

			writer.writeSerializedProperty("cfg",g.cfg);
			writer.writeSerializedProperty("progress",g.progress);

			FileIO.writeRoamingFile("commonData.kml",MemoryStreamEncryption.getEncryptedMemoryStream(buffer,"commonData.kml"));

		}

		public static void loadData()
		{
			string key = null;
			int tapSize = 0;
			MemoryStream buffer = FileIO.readRoamingFile("commonData.kml");

			if(buffer!=null)
				buffer = MemoryStreamEncryption.getDecryptedMemoryStream(buffer,"commonData.kml");

			// A missing file and a failed decryption both end here: progress is reset, but g.cfg
			// keeps whatever it already held.
			if(buffer==null)
			{
				g.progress = new GameProgress();
				return;
			}else{
				KMLReader reader = new KMLReader(buffer);

				while(true)
				{
					KMLReaderStatus status = reader.readHeader(ref key, ref tapSize);
					if(status == KMLReaderStatus.KMLR_EOF)break;
					// Any status other than OK also stops reading; sections already read stay in
					// place.
					if(status != KMLReaderStatus.KMLR_OK)break;

					switch(key)
					{
						case "cfg":
							g.cfg = reader.readSerializedProperty(typeof(GameConfig)) as GameConfig;
							if(g.cfg == null)g.cfg = new GameConfig();
							break;

						case "progress":
							g.progress = reader.readSerializedProperty(typeof(GameProgress)) as GameProgress;
							if(g.progress == null)g.progress = new GameProgress();
							break;
					}
				}
			}
		}



		public static void saveNetworkThreadData()
		{
			KMLWriter writer  = new KMLWriter();
			MemoryStream buffer;

			try{
				NetThread.saveImportantMessages(writer);
				buffer = writer.getOutputBuffer();

				FileIO.writeLocalFile("netData.kml",buffer);
			}catch(Exception ex)
			{
				NetSend.debugLog(9,ex.ToString(),"DEBUG_LOG");
			}
		}

		public static void loadNetworkThreadData()
		{
			KMLReader reader = new KMLReader();

			try{
				MemoryStream buffer = FileIO.readLocalFile("netData.kml");
				if(buffer == null)return;
				reader.setInputStream(buffer);

			NetThread.loadImportantMessages(reader);
			}catch(Exception ex)
			{
				NetSend.debugLog(9,ex.ToString(),"DEBUG_LOG");
			}
		}


	}
}
