/*
 * Builds KML payloads for specific server actions and queues them on NetThread, which sends them
 * in the background. Each call fills a fresh KMLWriter over a MemoryStream, and NetThread later
 * reads that stream back and appends the common header. Name, country and debug-log requests are
 * flagged IsImportant, while hello jumps to the head of the queue with FirstInLine.
 */
using Snippets;
using System.IO;

namespace TordeNo.Networking
{
    class NetSend
    {
        /// <summary>
        /// Only SET_RECORD counts as an in-game message; NetThread uses this to pick those
        /// responses out of the response queue.
        /// </summary>
        public static bool isIngameMessage(string msg)
        {
            if(msg == "SET_RECORD") return true;
            return false;
        }

        public static void setOnlinePlayerName(string newName)
        {
            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("newName", newName);
            NetThread.addMessageToRequestQueue("game.php", "SET_NAME", kml, NetFlags.IsImportant);
        }

        public static void setOnlineFlag(string country)
        {
            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("newCountry", country);
            // The country is stored locally at once, before the server has received the request.
            g.cfg.selectedCountry = country;
            NetThread.addMessageToRequestQueue("game.php", "SET_COUNTRY", kml, NetFlags.IsImportant);
        }

        public static bool getXmlInfo()
        {
            return false;
        }

        public static void hello()
        {
            string osVer = "?";

            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("gameID", 8);
            kml.writeProperty("version", 1);
            kml.writeProperty("device", string.Format("{0} {1}", PlatformInfo.getPhoneManufacturer(), PlatformInfo.getPhoneModel()));
            kml.writeProperty("mp", g.cfg.minutesPlayed);
            kml.writeProperty("ses", g.cfg.sessions);
            kml.writeProperty("sto", PlatformInfo.getStoreSmallName());
            // If the platform call throws, osVer stays "?" and the hello is still sent.
            try {
                osVer = PlatformInfo.getOSVersion();
            } catch { }
            kml.writeProperty("osVer", osVer);

            // Sends a 24-bit checksum of the own-ads configuration string instead of the string
            // itself.
            int oac = Tools.checksum24bits(g.cfg.ownAdsConfig.ownAdsString);
            kml.writeProperty("oac", oac);

            NetThread.addMessageToRequestQueue("hello.php", "HELLO", kml, NetFlags.FirstInLine);
        }

        /*
         * Called when whatever type of advert is clicked.
         */
        public static void addAdClick(int advertProvider, string advertID, string generic2)
        {
        }

        public static void downloadFile(string url)
        {
            // The url is stored as the message's phpFile with no payload; NetThread downloads it
            // and saves it under the url's file name.
            NetThread.addMessageToRequestQueue(url, "DOWNLOAD_FILE", null, NetFlags.DownloadFile);
        }

        public static void logCrash(string message)
        {
            // Level -1 passes the filter whenever g.cfg.logLevel is -1 or higher.
            debugLog(-1, message, "CRASH_LOG");
        }

        public static void logClick(string clickType, int clickedGame, string count)
        {
        }

        public static void debugLog(int logLevel, string message, string messageType = "DEBUG_LOG")
        {
            string restOfThis;

            int iMessage = 0;
            int maxLength = 1500;

            // Messages above the configured level are dropped before anything is queued.
            if (logLevel > g.cfg.logLevel) return;
            
            // Long messages are sent as numbered parts of at most 1500 characters. A
            // 3200-character message becomes part 0 and part 1 of 1500 each, then part 2 of 200,
            // which is queued after the loop.
            while (message.Length > maxLength) {
                restOfThis = message.Substring(maxLength);
                message = message.Substring(0, maxLength);

                KMLWriter kml2 = new KMLWriter(new MemoryStream());
                kml2.writeProperty("part", iMessage);
                kml2.writeBinaryProperty("msg", message);
                NetThread.addMessageToRequestQueue("debugLog.php", messageType, kml2, NetFlags.IsImportant);

                message = restOfThis;
                iMessage++;
            }

            KMLWriter kml = new KMLWriter(new MemoryStream());
            kml.writeProperty("part", iMessage);
            kml.writeBinaryProperty("msg", message);
            NetThread.addMessageToRequestQueue("debugLog.php", messageType, kml, NetFlags.IsImportant);
        }
    }
}
