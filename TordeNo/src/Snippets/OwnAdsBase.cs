/*
 * Loads the game's own banner adverts from a KML tree and decides whether they take precedence
 * over other ads. reloadOwnAdInformation replaces the banner list, then picks an order list and a
 * display method by trying a country key, a game ID key and a generic key in turn, and reads the
 * override flag and date. mustOverrideOtherAds later answers from that stored state.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TordeNo;
using System;

namespace Snippets
{
    abstract class OwnAdsBase
    {
        public OwnAdsBase()
        {
        }

        /// <summary>
        /// Holds one entry per image file, so a banner node with several files adds several entries
        /// that share its id and link.
        /// </summary>
        protected List<AdElement> bannerList = new List<AdElement>();
        bool ownAdsOverrideOtherAds;
        DateTime overrideTime;

        /// <summary>
        /// Stays -1 when none of the three ownAdMethod keys is present.
        /// </summary>
        protected int method = 0;
        protected List<int> orderList = new List<int>();

        public void loadElement(KMLTree tree)
        {
            int id = tree.getInt("id",-1);
            string ur = tree.getString("link", "");

            List<KMLTree> imagesList = tree.findAll("file");

            foreach (KMLTree imgNode in imagesList)
            {
            	AdElement adElement = new AdElement();
	            adElement.gameID = id;
        	    adElement.gameLink = ur;
                adElement.mediaFile = imgNode.getValue() as string;
                this.bannerList.Add(adElement);
                
            }
        }

        /// <summary>
        /// Returns false for a null stream or an unparsable tree. Banners already held are
        /// replaced by the ones read.
        /// </summary>
        public bool reloadOwnAdInformation(int currentGameID, string country, MemoryStream stream)
        {
            if (stream == null)
                return false;

            if (string.IsNullOrWhiteSpace(country))
                country = "";

            KMLTree tree = KMLTree.createKMLTree(stream);
            if (tree == null)
                return false;
            
            List<KMLTree> bannerList = tree.findAll("banner");
            // The list is cleared only after the tree has parsed, so a failed load keeps the
            // previous banners.
            this.bannerList.Clear();
            foreach (KMLTree node in bannerList)
            {
            	loadElement(node);
            }

            // Busca la orden para este juego, y si no, la general.
            string orderString = tree.getString("ownAdOrder_" + country, "");
            // The order is looked up by country first, then by game ID, then by the generic key;
            // with an empty country the first key is just "ownAdOrder_".
            if (string.IsNullOrWhiteSpace(orderString)) orderString = tree.getString(string.Format("ownAdOrder_{0}",currentGameID)  ,"");
            if (string.IsNullOrWhiteSpace(orderString)) orderString = tree.getString(                      "ownAdOrder"               ,"");
            orderList = parseOrderList(orderString);

            // Lo mismo de antes, con el método a usar para el banner (tipo de soportes).
            method = tree.getInt("ownAdMethod_" + country, -1);
            if (method                       == -1) method = tree.getInt(         string.Format("ownAdMethod_{0}",currentGameID)  ,-1);
            if (method                       == -1) method = tree.getInt(         "ownAdMethod"               ,-1);

            ownAdsOverrideOtherAds = tree.getBool("override", false);
            parseOverrideUntil(tree.getString("overrideUntil", null));

            return true;
        }

        void parseOverrideUntil(string str)
        {
            // Reset first, so a missing or unparsable date disables the time-based override.
            overrideTime = new DateTime(0);

            if (str == null)
                return;

            try
            {
                // Adding 23:59:59 keeps a plain date in force until the end of that day.
                DateTime dt = DateTime.Parse(str).Add( new TimeSpan(23,59,59));
                overrideTime = dt;
            }
            catch
            {
                return;
            }
        }

        public bool mustOverrideOtherAds()
        {
            if (ownAdsOverrideOtherAds)
                return true;
            // Either the override flag or a server time earlier than overrideTime is enough.
            if (ServerTime.getServerTime().Ticks < overrideTime.Ticks)
                return true;
            return false;
        }

        // Converte la cadena inicial 8,8,10,7,... a una lista con
        // los números que indican el orden de los juegos
        List<int> parseOrderList(string orderString)
        {
            List<int> res = new List<int>();
            string[] fields;

            fields = orderString.Split(',');

            for (int i = 0; i < fields.Count(); i++)
            {
                // Parsing stops at the first empty field, so "3,,5" gives only [3] and an empty
                // string gives an empty list. Value 8 is dropped, so "8,8,10,7" gives [10,7].
                if (fields[i].Length == 0) break;
                int val = cpp.atoi(fields[i]);
                if (val == 8)
                    continue;
                res.Add(val);
            }

            return res;
        }

        public void setConfigurationString(string str)
        {
            // Changes the shared global configuration, not this object's state; currentOwnAd is
            // zeroed together with the new string.
            TordeNo.g.cfg.ownAdsConfig.ownAdsString = str;
            TordeNo.g.cfg.ownAdsConfig.currentOwnAd = 0;
        }
    }
}
