/*
 * Holds the static record used to replay a level. It keeps a list of game snapshots, applied one
 * per reproduceControls call, and a queue of shop item ids that the shop takes in order.
 * loadFromFile fills both from a per-level content file. startReplay rewinds the snapshot position
 * and turns replay mode on, and resetSnapshot empties both lists and turns replay mode off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Microsoft.Xna.Framework;
using TordeNo.Gui;
using Microsoft.Xna.Framework.Input;

namespace TordeNo
{
    static class ReplayHelper 
    {
        private static List<GameSnapshot> saveGame = new List<GameSnapshot>();
        private static List<ShopPurchase> shopPurchaseList= new List<ShopPurchase>();

        static bool  replayMode = false;
        static int   currentReproducedSnapshot = 0;


        public static void resetSnapshot() 
        {
            replayMode = false;
            saveGame   = new List<GameSnapshot>();
            shopPurchaseList = new List<ShopPurchase>();
        }

        public static void registerControls()
        {
        }

        public static void saveToFile()
        {
        }

        /// <summary>
        /// Returns false when the level file is absent; otherwise reads its recorded snapshots, the
        /// "gs" sections that GameSnapshot.save writes, into the list reproduceControls plays, and
        /// its shop purchases.
        /// </summary>
        public static bool loadFromFile() 
        {
            // Call this before startReplay. Shop entries go through addShopPurchase, which drops
            // ids while replay mode is on.
            saveGame = new List<GameSnapshot>();
            shopPurchaseList = new List<ShopPurchase>();

            // {0:00} pads the level number to two digits, so level 3 reads
            // Content/sln/level_03.bin.
            string fn = String.Format("Content/sln/level_{0:00}.bin", g.currentLevel);
            MemoryStream stream = FileIO.readContentFile(fn);

            if(stream == null)
                 return (false);

            KMLReader kml = new KMLReader(stream);
            string name;
            while(kml.readHeader(out name) == KMLReaderStatus.KMLR_OK)
            {
                // "shop" entries are the items bought, in order, that the shop hands over in replay.
                if(name == "shop")
                    addShopPurchase(kml.readInteger());
                if(name != "gs")
                    continue;
                GameSnapshot snapshot = new GameSnapshot();
                // A snapshot that fails to load ends the reading, but the snapshots already read
                // are kept and the result is still true.
                if(!snapshot.load(kml))
                    break;
                saveGame.Add(snapshot);
            }
            return (true);
        }

        static public bool isReplayModeActive() 
        {
            return( replayMode );
        }

        static public void startReplay()
        {
            replayMode = true;
            currentReproducedSnapshot =0;
        }

        static public void reproduceControls()
        {
            // Once the last snapshot has been reproduced, each further call does nothing.
            if(currentReproducedSnapshot >=saveGame.Count())
                return;

            GameSnapshot rgs = saveGame[currentReproducedSnapshot++];
            rgs.reproduce();
        }


        static public void addShopPurchase(int id)
        {
            // While replaying, purchases are not queued, so the loaded queue is not added to.
            if(replayMode == true)
                return;

            ShopPurchase sp = new ShopPurchase();
            sp.itemID = id; 

            shopPurchaseList.Add(sp);
        }

        static public int getShopPurchase()
        {
            // Returns -1 when the queue is empty; otherwise it removes and returns the oldest id,
            // first in, first out.
            if( shopPurchaseList.Count() <= 0 )
                return( -1 );

            int itemId = shopPurchaseList[0].itemID;
            shopPurchaseList.RemoveAt(0);
            return( itemId );
        }
    };
}
