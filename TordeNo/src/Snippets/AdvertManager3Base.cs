/*
 * Runs a rotation of banner providers, one at a time, on a shared rectangle. Providers are
 * registered first. A KML configuration string then sets the provider order ("adOrder") and sends
 * "ad<id>…" keys to the matching provider. Each update starts the next usable provider in the
 * order and polls it. A false result or an exception stops that provider and moves on to the next
 * one; when the order runs out, update waits 10 s before trying again. Pausing blocks both update
 * and draw, and draw only passes through to the active provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo;
using TordeNo.Networking;

namespace Snippets
{
    /// <summary>
    /// The base class of a class that draws banners for diferent providers.
    /// Implements a complete initialization control that tries to keep the banners running and revives them when they stop
    /// if a banner provider fails to initialize, this class tries to initialize another one
    /// </summary>
    abstract class AdvertManager3Base
    {
        /// <summary>
        /// Given to a provider only when it starts, so a new position affects only providers
        /// started afterwards.
        /// </summary>
        Rectangle advertRectangle;
        AdvertManagerConfiguration cfg;
        /// <summary>
        /// Provider IDs from "adOrder". While this is null or empty, update only tries to parse
        /// pending configuration and starts no provider.
        /// </summary>
        string[] advertOrder;
        /// <summary>
        /// The value -1 means "before the first entry". getNextValidManager increments before
        /// reading, so the first entry it reads is index 0.
        /// </summary>
        int currentAdvertIndex;
        /// <summary>
        /// Holds totalMilis from the moment the rotation ran out. Together with pendingRequest it
        /// times the 10 s wait in update.
        /// </summary>
        private int pendingStartTime;
        private StringBuilder debugStr;
        public event EventHandler<AdvertProviderChangedEventArgs> OnAdvertProviderChanged;

        /// <summary>
        /// Pending configuration. processCurrentAdvertConfiguration reads it once and then sets it
        /// back to null.
        /// </summary>
        private string setupAdvertString = null;
        List<AdvertManagerImplementation3> advertTypeList = new List<AdvertManagerImplementation3>();
        AdvertManagerImplementation3 currentAdvertManager = null;
        bool pendingRequest = false;
        bool pausedAds = false;

        protected AdvertManager3Base(AdvertManagerConfiguration _cfg)
        {
            cfg = _cfg;
            advertOrder = null;
            currentAdvertManager = null;
            currentAdvertIndex = -1;
            debugStr = new StringBuilder(32);
        }

        /// <summary>
        /// Reads the global clock, not the time passed to update. Example: start 1500 and now 4000
        /// gives 2.5 seconds.
        /// </summary>
        public float secondsElapsedSince(int startTimeMilis)
        {
            return (g.tordeNoTime.totalMilis - startTimeMilis)/1000f;
        }

        public void setAdvertPosition(Rectangle rect)
        {
            this.advertRectangle = rect;
        }

        public bool isPaused() { return pausedAds;  }
        /// <summary>
        /// pausedAds is set before the calls that may throw, so update and draw stay blocked even
        /// if hiding fails.
        /// </summary>
        public void pauseAndHideAdverts()
        {
            try
            {
                pausedAds = true;
                this.showAdvertContainer(false);
                if (currentAdvertManager != null)
                    currentAdvertManager.pauseManager(true);
            }
            catch { }
        }

        /// <summary>
        /// Exceptions from the container or the provider are swallowed, and the unpaused flag stays
        /// set.
        /// </summary>
        public void unpauseAndShowAdverts()
        {
            try
            {
                pausedAds = false;
                this.showAdvertContainer(true);
                if (currentAdvertManager != null)
                    currentAdvertManager.pauseManager(false);
            } catch { }
        }

        /// <summary>
        /// Leaves advertOrder and currentAdvertIndex as they are, so a later update resumes the
        /// rotation from the same index.
        /// </summary>
        public void clearManagers()
        {
            stopCurrentManager();
            showAdvertContainer(false);
            currentAdvertManager = null;
        }

        /// <summary>
        /// Subclasses override this to show or hide the banner host. The base version does nothing.
        /// </summary>
        public virtual void showAdvertContainer(bool show) { }

        public void registerAdvertType(AdvertManagerImplementation3 adMan)
        {
            // Duplicate IDs are both kept, but ID lookups here always find the first one
            // registered.
            advertTypeList.Add(adMan);
            adMan.setOwner(this);
        }

        /// <summary>
        /// Delayed only stores the string, and the next update applies it. Immediate parses it now.
        /// </summary>
        public void setAdvertConfiguration(string advertString, SetAdConf action = SetAdConf.Delayed)
        {
            // With Delayed, the provider spaces are not initialized here either.
            setupAdvertString = advertString;
            if (action == SetAdConf.SetConfigurationImmediately)
            {
                this.processCurrentAdvertConfiguration();
                initializeAdvertSpaces();
            }
        }

        private void initializeAdvertSpaces()
        {
            foreach(var im in this.advertTypeList)
                im.initializeAdvertSpace();
        }

        /// <summary>
        /// Only the first provider with a matching ID gets the key. A key for an unregistered ID is
        /// dropped.
        /// </summary>
        private void passConfigurationToRegisteredAdvertManager(string managerID, string key, string config)
        {
            foreach (var im in this.advertTypeList )
                if (im.getManagerID() == managerID)
                {
                    im.setConfiguration(key, config);
                    return;
                }
        }

        protected void processCurrentAdvertConfiguration()
        {
            KMLReader kmlReader = new KMLReader();
            // With nothing pending this returns with no change, so the repeated calls from update
            // cost little.
            if (setupAdvertString == null) return;
            string varName;
            var ms = new System.IO.MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(setupAdvertString));
            
            string advertString = setupAdvertString;
            // clearManagers runs before parsing, so the running provider is stopped before its
            // settings change.
            cfg.setAdvertString(advertString);
            setupAdvertString = null;
            clearManagers();

            kmlReader.setInputStream(ms);
            while (true)
            {
                KMLReaderStatus status = kmlReader.readHeader(out varName);
                // Any status other than OK ends parsing. Keys read up to that point stay applied.
                if (status != KMLReaderStatus.KMLR_OK) break;
                string str3;
                string origenArchivo;

                switch (varName)
                {
                    case "adOrder":
                        origenArchivo = kmlReader.readString();
                        // Example: "1,3" gives ["1","3"]. Entries are not trimmed and are compared
                        // to getManagerID with ==, so "1, 3" would yield " 3".
                        advertOrder = origenArchivo.Split(',');
                        break;
                    default:
                        // Keys like "ad3x" go to the provider whose ID is the third character.
                        if (varName.StartsWith("ad") && varName.Length > 2)
                        {
                            str3 = varName.Substring(2, 1);
                            passConfigurationToRegisteredAdvertManager(str3, varName, kmlReader.readString());
                        }
                        else
                            kmlReader.skip();
                        // Unknown keys are skipped so that the keys after them still parse.
                        break;
                }

            }
            // After reconfiguring, the rotation starts again from the first entry in the order.
            currentAdvertIndex = -1;
            currentAdvertManager = null;
        }

        /// <summary>
        /// Used by getNextValidManager to turn an order entry into a position in advertTypeList.
        /// </summary>
        protected int getManagerIndex(string managerID)
        {
            for(int i = 0; i < advertTypeList.Count(); i ++)
            {
                if (advertTypeList[i].getManagerID() == managerID)
                    return i;
            }
            return -1;
        }

        private string getCurrentAdvertManagerID()
        {
            // An empty string, not null, is what a listener would receive when no provider is set.
            if (this.currentAdvertManager == null) return "";
            return currentAdvertManager.getManagerID();
        }

        protected void startCurrentManager()
        {
            if (currentAdvertManager == null) return;
            try
            {
                // The provider-changed event fires only if startServingAds does not throw. A
                // failed start is then caught by update, when the provider's update returns false.
                currentAdvertManager.startServingAds(advertRectangle);
                if (OnAdvertProviderChanged != null) OnAdvertProviderChanged(this, new AdvertProviderChangedEventArgs(getCurrentAdvertManagerID()));
            }
            catch { }
        }

        protected void stopCurrentManager()
        {
            if (currentAdvertManager == null) return;
            try
            {
                currentAdvertManager.stopServingAds();
            }
            catch { }
        }

        protected bool updateCurrentManager()
        {
            if (currentAdvertManager == null) return false;
            try
            {
                // A throwing update counts the same as false, which makes update rotate to the
                // next provider.
                return currentAdvertManager.update();
            }
            catch { return false; }
        }

        protected void drawCurrentManager()
        {
            if (currentAdvertManager == null) return;
            try
            {
                currentAdvertManager.draw();
            }
            catch { /* DO NOTHING! */ }
        }

        public void update(TordeNoTime kgt, bool noAdverts = false)
        {
            // The pending 10 s timer keeps counting while paused, since it compares totalMilis
            // values.
            if (pausedAds) return;
            if (advertOrder == null || advertOrder.Count() <= 0)
            {
                processCurrentAdvertConfiguration();
            }
            else
            {
                if (noAdverts)
                {
                    // Stops and drops the provider but keeps the order and the index.
                    if (currentAdvertManager != null) clearManagers();
                    return;
                }
                try
                {
                    if (pendingRequest)
                    {
                        int millisExpired = kgt.totalMilis - pendingStartTime;
                        // After running out of providers, update waits 10 s and then starts
                        // currentAdvertManager. That is still null here, so on the next update a
                        // new provider is picked from the start of the order.
                        if (millisExpired > 10000) // 10 seconds
                        {
                            pendingRequest = false;
                            startCurrentManager();
                        }
                        else return;
                    }

                    if (currentAdvertManager == null)
                    {
                        if (advertTypeList.Count > 0)
                        {
                            currentAdvertManager = getNextValidManager();
                            startCurrentManager();
                        }
                        
                    }
                    // A provider reporting false, or throwing, causes a reconfigure and a move to
                    // the next provider in the order.
                    bool mustRestart = (updateCurrentManager() == false);
                    if (mustRestart)
                    {
                        stopCurrentManager();
                        // The rotation index is reset only when a new string was pending.
                        // Otherwise this returns early, and getNextValidManager continues from the
                        // current index.
                        this.processCurrentAdvertConfiguration();

                        currentAdvertManager = getNextValidManager();
                        if (currentAdvertManager == null)
                        {
                            pendingRequest = true;
                            pendingStartTime = kgt.totalMilis;
                        }
                        else
                        {
                            startCurrentManager();
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Goes forward through the order from the current index and skips IDs with no registered
        /// provider. When it passes the end it returns null and resets to -1, so the next call
        /// starts at the first entry.
        /// </summary>
        private AdvertManagerImplementation3 getNextValidManager()
        {
            for (int i = 0; i < advertOrder.Count(); i ++)
            {
                currentAdvertIndex++;
                if (currentAdvertIndex >= advertOrder.Count())
                {
                    currentAdvertIndex = -1;
                    return null;
                }
                // Example: with order ["1","9","2"], no provider "9", and index -1, the first call
                // returns "1". The next call skips "9" and returns "2", and the one after that
                // reaches 3, resets to -1 and returns null.
                int index = getManagerIndex(advertOrder[currentAdvertIndex]);
                if (index == -1) continue;
                return advertTypeList[index];
            }
            return null;
        }


        public void draw(TordeNoTime gt, bool noAdverts)
        {
            // The gt argument is not used. noAdverts only suppresses drawing here, while update is
            // what stops the provider.
            if (noAdverts) return;
            if (pausedAds) return;
            
            if (currentAdvertManager != null)
            {
                drawCurrentManager();
            }
        }
    }



    
}
