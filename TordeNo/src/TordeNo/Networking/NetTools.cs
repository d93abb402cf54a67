/*
 * Handles replies taken from the network thread's response queue. processInmenuMessage branches on
 * the message's data type: it shows results of name and country changes, passes HELLO replies to
 * processHello and hands ONL_GAME messages back. processHello reads key-value pairs from the reply
 * and stores them in the game configuration. It also forwards advert configuration to the banner
 * and interstitial managers and sets the server time.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Snippets;
using TordeNo;

namespace TordeNo.Networking
{
    class NetTools
    {
        /// <summary>
        /// Reads headers until one is not KMLR_OK; each recognised key reads its value, and unknown
        /// keys are skipped so the next header lines up.
        /// </summary>
        static void processHello(byte[] byteArray)
        {
            KMLReader kmlReader = new KMLReader();
            string varName = null;
            string tmpstr;
            KMLReaderStatus status;
            int tmpint = 0;
            string gp;

            // The stream is never closed here. It only wraps the response bytes; a null response
            // is never passed in.
            MemoryStream ms = new MemoryStream(byteArray);
            kmlReader.setInputStream(ms);
            while (true)
            {
                status = kmlReader.readHeader(ref varName, ref tmpint);
                if (status != KMLReaderStatus.KMLR_OK) break;
                switch (varName)
                {
                    case "id":
                        g.cfg.onlineID = kmlReader.readInteger();
                        break;
                    case "ip":
                        g.cfg.lastIP = kmlReader.readString();
                        break;
                    // The advert string reaches the banner manager only when the configuration
                    // accepts it through setAdvertString and the manager exists.
                    case "adList":
                        tmpstr = kmlReader.readString();
                        if (g.cfg.adCfg.setAdvertString(tmpstr))
                            if (g.dorrarenAdvertManager != null)
                                g.dorrarenAdvertManager.setAdvertConfiguration(tmpstr, SetAdConf.Delayed);
                        break;
                    // Likewise, new interstitial configuration reaches the manager only when
                    // intAdCfg.setAdvertString returns true. The manager then parses it and
                    // restarts its providers.
                    case "intList":
                        tmpstr = kmlReader.readString();
                        if (g.cfg.intAdCfg.setAdvertString(tmpstr))
                            if (g.intAdManager != null)
                                g.intAdManager.setAdvertConfiguration(tmpstr);
                        break;
                    case "msg":
                        tmpstr = kmlReader.readString();
                        Tools.asyncMessageBox("Message from a faraway land...", tmpstr);
                        break;
                    case "country":
                        g.cfg.country = kmlReader.readString();
                        break;
                    // The server's suggestion is used only when the player has not selected a
                    // country.
                    case "selCountry":
                        tmpstr = kmlReader.readString();
                        if (string.IsNullOrEmpty(g.cfg.selectedCountry))
                            g.cfg.selectedCountry = tmpstr;
                        break;
                    case "logLevel":
                        g.cfg.logLevel = kmlReader.readInteger();
                        break;
                    case "name":
                        string newOnlineName = kmlReader.readString();

                        // don't reset if exists
                        if (Tools.isUnsetPlayerName(g.cfg.playerName))
                            g.cfg.playerName = newOnlineName;

                        break;
                    case "gp":
                        gp = kmlReader.readString();
                        string[] gpx = gp.Split(',');
                        for (int n = 0; n < gpx.Length; n ++)
                        {
                            int gpval = cpp.atoi(gpx[n]);
                            if (gpval == 8) { } else { break; }
                        }
                        break;
                    case "oai":
                        string oai = kmlReader.readString();
                        // The own-ads configuration string goes to g.ownAds, which the own-ads
                        // interstitial manager draws its ads from.
                        g.ownAds.setConfigurationString(oai);
                        break;
                    case "time":
                        string servTime = kmlReader.readString();
                        ServerTime.setServerTime(servTime);
                        break;
                    case "eia":
                        g.cfg.allowInApp = kmlReader.readBool();
                        break;
                    case "iale":
                        g.cfg.iapLogErrors = kmlReader.readBool();
                        break;
                    case "iala":
                        g.cfg.iapLogAll = kmlReader.readBool();
                        break;
                    case "iaae":
                        g.cfg.iapAcumulateErrors = kmlReader.readInteger();
                        break;
                    case "p2ra":
                        g.showMessagePinToRemoveAds = kmlReader.readBool();
                        break;
                    // Progress only rises: with 12 levels beaten and a server value of 10, it
                    // stays at 12.
                    case "setLev":
                        int ib = kmlReader.readInteger();
                        if (ib > g.progress.beatenLevels)
                            g.progress.beatenLevels = ib;
                        break;
                    default:
                        kmlReader.skip();                        
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true for SET_NAME or SET_COUNTRY with no response, and for HELLO and ONL_GAME;
        /// every other path returns false.
        /// </summary>
        public static bool processInmenuMessage(NetMessage nm)
        {
            string sres;
            string[] arRes;
            string nameStr;

            switch (nm.dataType)
            {
                case "SET_NAME":
                    if (nm.response == null)
                    {
                        Tools.asyncMessageBox("Online server", "There was an error setting your player name. Please retry.");
                        return true;
                    }
                    // The reply is read as space-separated fields, and the third field, where there
                    // is one, carries the status code.
                    sres = System.Text.Encoding.UTF8.GetString(nm.response, 0, nm.response.Length);
                    if (nm.response == null || !sres.StartsWith("OK "))
                    {
                        arRes = sres.Split(' ');
                        if (arRes.Length > 2 && arRes[2] == "2")
                            Tools.asyncMessageBox("Online server", "You're no longer allowed to change your name.");
                        else if (arRes.Length > 2 && arRes[2] == "3")
                            Tools.asyncMessageBox("Online server", "I'm a database newbie but I think your previous name was not really a name. I'm sure you know a lot more than me and will eventually find a bug, but you'll have to find another WP7 to continue testing SQL injection ;) ");
                        else
                            Tools.asyncMessageBox("Online server", "There was an error setting your player name. Please retry.");
                    }
                    else
                    {
                        // A successful reply such as "OK x 1" shows the message that a previous
                        // name was changed; any other OK reply shows "Name changed".
                        arRes = sres.Split(' ');
                        if (arRes.Length > 2 && arRes[2] == "1")
                            Tools.asyncMessageBox("Online server", "A previous name was found inapropiated and was changed. Please do not submit inapropiated names again.");
                        else
                            Tools.asyncMessageBox("Online server", "Name changed");
                    }
                    return false;
                case "SET_COUNTRY":
                    if (nm.response == null)
                    {
                        Tools.asyncMessageBox("Online server", "There was an error setting your player name. Please retry.");
                        return true;
                    }
                    sres = System.Text.Encoding.UTF8.GetString(nm.response, 0, nm.response.Length);
                    arRes = sres.Split(' ');
                    // The third field is read as a country code. Only an OK reply that carries one
                    // shows a message; any other reply is dropped without one.
                    if (arRes[0] == "OK" && arRes.Length > 2)
                    {
                        nameStr = CountryHelper.getCountryName(arRes[2]);
                        Tools.asyncMessageBox("Online server", "Flag changed: " + nameStr);
                    }
                    return false;
                case "HELLO":
                    if (nm.response != null)
                        processHello(nm.response);
                    return true;
                case "ONL_GAME":
                    // ONL_GAME replies are not handled here but handed back through
                    // NetThread.pushBackResponse.
                    NetThread.pushBackResponse(nm);
                    return true;
                    
            }
            return false;
        }

        /// <summary>
        /// Handles at most one queued message per call and ignores its return value.
        /// </summary>
        public static void checkInmenuMessages()
        {
            NetMessage nm = NetThread.getMessageFromResponseQueue(false);
            if (nm == null) return;
            processInmenuMessage(nm);
        }
    }
}
