/*
 * Chooses and shows interstitial adverts from a list of registered provider managers, each derived
 * from IntAdManagerImplementation3 and found by a string ID. A configuration string is parsed into
 * a display interval, a selection method, a provider order and per-provider settings routed by ID.
 * After parsing, every manager is initialized, started and asked to fetch. Display walks the
 * provider order from a rotating start point and shows the first fetched ad from a provider under
 * its shown-ad cap, falling back to the own-ads manager. Repeated calls to update apply pending
 * configuration and refetch after dismissals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo.Networking;
using TordeNo;

namespace Snippets
{

    /// <summary>
    /// Base for one advert provider: it holds a fetch status and a count of ads shown. The
    /// manager's displayAd uses mustChangeProvider to pass over a provider whose count has reached
    /// its cap, until resetCounters clears the count.
    /// </summary>
    abstract class IntAdManagerImplementation3
    {
        /// <summary>
        /// OwnAdsIntManager moves this through Fetching, Fetched, NoAd and Dismissed; the owner
        /// reads it through getFetchStatus.
        /// </summary>
        protected FetchStatus fetchStatus = FetchStatus.Initializing;

        protected int maxShownAds = 99999999;
        /// <summary>
        /// OwnAdsIntManager increments this after each dismissed ad; resetCounters sets it back to
        /// 0.
        /// </summary>
        protected int shownAds = 0;
        protected int adFails = 0;
        /// <summary>
        /// Set through setOwner when IntAdManagerBase.registerAdvertType registers this manager.
        /// </summary>
        protected IntAdManagerBase owner;
        

        public abstract string getManagerID();
        public  void setOwner(IntAdManagerBase _owner)
        {
            owner = _owner;
        }

        public abstract void setConfiguration(string key, string configuration);
        public virtual void initializeAdvertSpace()
        {
        }

        public abstract void startServingAds();
        public abstract void stopServingAds();

        /// <summary>
        /// A status of Fetching that has lasted more than 40000 totalMilis since fetchingStart is
        /// reported as NoAd, but the stored fetchStatus is left unchanged. fetchingStart stays 0
        /// unless a subclass sets it, so it then measures from 0.
        /// </summary>
        public virtual FetchStatus getFetchStatus()
        {
            if (fetchStatus == FetchStatus.Fetching)
                if (g.tordeNoTime.totalMilis - fetchingStart > 40000)
                    return FetchStatus.NoAd;
            return fetchStatus;
        }

        /// <summary>
        /// True once shownAds is at or above maxShownAds; displayAd then skips this provider.
        /// </summary>
        public bool mustChangeProvider()
        {
            if (shownAds < maxShownAds) return false;
            return true;
        }

        /// <summary>
        /// Only shownAds is reset; adFails keeps its value.
        /// </summary>
        public void resetCounters()
        {
            this.shownAds = 0;
        }

        protected int fetchingStart = 0;

        public abstract void fetchAd(bool isExitAd=false);
        public abstract void displayAd(bool isExitAd = false);
    }

    abstract class IntAdManagerBase
    {
        AdvertManagerConfiguration cfg;
        string[] advertOrder;
        OwnAdsIntManager ownAdsIntManager;
        /// <summary>
        /// Pending configuration text. processCurrentAdvertConfiguration consumes it and sets it
        /// back to null, so each string is parsed only once.
        /// </summary>
        private string setupAdvertString = null;
        List<IntAdManagerImplementation3> advertTypeList = new List<IntAdManagerImplementation3>();
        /// <summary>
        /// Minimum gap used by maybeDisplayAd; replaced by the configuration's time key or by
        /// setTimeBetweenAds.
        /// </summary>
        int secondsBetweenAds = 120;
        /// <summary>
        /// Very negative, so the first maybeDisplayAd always passes: at totalMilis 5000 the gap is
        /// (5000 + 99999999) / 1000 = 100004 seconds, well over 120.
        /// </summary>
        int lastDisplayTime = -99999999;
        /// <summary>
        /// A value of 1 rotates the starting entry of advertOrder on each display; any other value
        /// always starts from the first entry.
        /// </summary>
        int adSelectMethod = 1;
        /// <summary>
        /// Starts at -1, so the first displayAd increments it to 0 and begins with advertOrder[0].
        /// </summary>
        int adShowCount = -1;

        protected IntAdManagerBase(AdvertManagerConfiguration _cfg)
        {
            cfg = _cfg;
            advertOrder = null;
        }

        /// <summary>
        /// Only stops the managers; they stay registered in advertTypeList.
        /// </summary>
        public void clearManagers()
        {
            stopAllManagers();
        }

        /// <summary>
        /// An OwnAdsIntManager is also kept in ownAdsIntManager as the fallback; registering
        /// another replaces that field while both stay in the list.
        /// </summary>
        public void registerAdvertType(IntAdManagerImplementation3 adMan)
        {
            advertTypeList.Add(adMan);
            adMan.setOwner(this);
            if (adMan is OwnAdsIntManager) ownAdsIntManager = adMan as OwnAdsIntManager;
        }

        public void setTimeBetweenAds(int timeInSeconds)
        {
            secondsBetweenAds = timeInSeconds;
        }


        /// <summary>
        /// Blank or whitespace text is ignored, so the previous configuration stays. Otherwise it
        /// parses the text (which stops all managers first), initializes advert spaces, then starts
        /// all managers, which also triggers the first fetch.
        /// </summary>
        public void setAdvertConfiguration(string advertString)
        {
            if (string.IsNullOrWhiteSpace(advertString)) return;
            setupAdvertString = advertString;
            processCurrentAdvertConfiguration();
            initializeAdvertSpaces();
            startAllManagers();
        }

        public void initializeAdvertSpaces()
        {
            foreach (var im in this.advertTypeList)
                im.initializeAdvertSpace();
        }

        public void resetAdvertCounters()
        {
            foreach (var im in this.advertTypeList)
                im.resetCounters();
        }

        /// <summary>
        /// Only the first registered manager with a matching ID receives the setting; an ID with no
        /// manager drops it.
        /// </summary>
        private void passConfigurationToRegisteredAdvertManager(string managerID, string key, string config)
        {
            foreach (var im in this.advertTypeList)
                if (im.getManagerID() == managerID)
                {
                    im.setConfiguration(key, config);
                    return;
                }
        }

        /// <summary>
        /// Returns without effect when no string is pending. The text is saved through
        /// cfg.setAdvertString before parsing, and reading stops at the first header that is not
        /// KMLR_OK.
        /// </summary>
        protected void processCurrentAdvertConfiguration()
        {
            KMLReader kmlReader = new KMLReader();
            if (setupAdvertString == null) return;
            string varName;
            var ms = new System.IO.MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(setupAdvertString));
            string ad = setupAdvertString;
            cfg.setAdvertString(ad);
            setupAdvertString = null;
            clearManagers();
            kmlReader.setInputStream(ms);
            while (true)
            {
                KMLReaderStatus status = kmlReader.readHeader(out varName);
                if (status != KMLReaderStatus.KMLR_OK) break;
                string str3;
                string str2;
                switch (varName)
                {
                    case "time":
                        this.secondsBetweenAds = kmlReader.readInteger();
                        break;
                    case "method":
                        this.adSelectMethod = kmlReader.readInteger();
                        break;
                    case "intOrder":
                        str2 = kmlReader.readString();
                        // A comma-separated list of manager IDs: for example "1,6" makes displayAd
                        // try the manager with ID "1", then "6".
                        advertOrder = str2.Split(',');
                        break;
                    default:
                        // Other int keys carry provider settings, and their fourth character is
                        // the manager ID. So "int6ch" goes, with its full key and value, to the
                        // manager with ID "6". Any other key is skipped so the reader moves past
                        // its value.
                        if (varName.StartsWith("int") && varName.Length > 3)
                        {
                            str3 = varName.Substring(3, 1);
                            passConfigurationToRegisteredAdvertManager(str3, varName, kmlReader.readString());
                        }
                        else
                            kmlReader.skip();
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the position of the first manager with this ID, or -1 when none matches.
        /// </summary>
        protected int getManagerIndex(string managerID)
        {
            for (int i = 0; i < advertTypeList.Count(); i++)
            {
                if (advertTypeList[i].getManagerID() == managerID)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// A manager that throws while starting is passed over so the rest still start.
        /// </summary>
        protected void startAllManagers()
        {
            for (int i = 0; i < advertTypeList.Count(); i++)
                try
                {
                    advertTypeList[i].startServingAds();
                }
                catch { }
            fetchAds();
        }

        protected void stopAllManagers()
        {
            for (int i = 0; i < advertTypeList.Count(); i++)
                try
                {
                    advertTypeList[i].stopServingAds();
                }
                catch { }
        }

        /// <summary>
        /// Asks managers to fetch in registration order and stops at the first one already Fetching
        /// or Fetched. For example, with A at NoAd, B Fetched and C Initializing, only A is asked.
        /// Exceptions from any manager are swallowed.
        /// </summary>
        private void fetchAds()
        {
            for (int i = 0; i < advertTypeList.Count(); i++)
                try
                {
                    if (advertTypeList[i].getFetchStatus() == FetchStatus.Fetching || advertTypeList[i].getFetchStatus() == FetchStatus.Fetched) return;
                    advertTypeList[i].fetchAd(false);
                }
                catch { }
        }

        /// <summary>
        /// False when adverts were bought off. Otherwise true if any manager has an ad fetched;
        /// failing that, the own-ads manager is asked to fetch and checked once more.
        /// </summary>
        public bool isAdAvailable()
        {
            if (g.cfg.noAdvertsPurchased) return false;
            for (int i = 0; i < advertTypeList.Count(); i++)
            {
                if (advertTypeList[i].getFetchStatus() == FetchStatus.Fetched)
                    return true;
            }
            if (ownAdsIntManager != null)
            {
                if (ownAdsIntManager.getFetchStatus() != FetchStatus.Fetched)
                    ownAdsIntManager.fetchAd(false);
                if (ownAdsIntManager.getFetchStatus() == FetchStatus.Fetched)
                    return true;
            }
            return false;
        }

        public int getLastTimeDisplayedAd()
        {
            return this.lastDisplayTime;
        }

        /// <summary>
        /// totalMilis is divided by 1000 to give seconds to compare with secondsBetweenAds; at 120
        /// seconds and a last ad at 10000, display starts from 130000.
        /// </summary>
        public void maybeDisplayAd()
        {
            int timeFromLastAd = (g.tordeNoTime.totalMilis - this.lastDisplayTime) / 1000;
            if (timeFromLastAd >= this.secondsBetweenAds)
                this.displayAd(false);
        }
        /// <summary>
        /// With method 1 and three entries, the fourth call has adShowCount 3, so k runs 0, 1, 2
        /// after rotating by 3 mod 3. The fifth call runs 1, 2, 0. When advertOrder is set,
        /// ownAdsIntManager is read without a null check, so an own-ads manager must be registered
        /// first.
        /// </summary>
        public void displayAd(bool exitAd = false)
        {
            if (g.cfg.noAdvertsPurchased) return;
            if (advertOrder != null && !ownAdsIntManager.overrideOtherAds())
            {
                this.adShowCount++;
                for (int i = 0; i < advertOrder.Count(); i++)
                {
                    int k = i;
                    if (adSelectMethod == 1)
                    {
                        k = (i + adShowCount) % advertOrder.Count();
                    }
                    int index = this.getManagerIndex(advertOrder[k]);
                    if (index == -1) continue;
                    var advertManager = advertTypeList[index];
                    if (advertManager == null) continue;
                    // When the own-ads entry comes up and cpp.chance(chanceAmount) succeeds, the
                    // loop ends and the own ad is shown below instead of trying later providers.
                    if (advertManager is OwnAdsIntManager && cpp.chance(ownAdsIntManager.chanceAmount))
                        break;
                    if (advertManager.mustChangeProvider()) continue;
                    if (advertManager.getFetchStatus() == FetchStatus.Fetched)
                    {
                        advertManager.displayAd(exitAd);
                        // Recording the time here restarts the interval that maybeDisplayAd waits
                        // for.
                        this.lastDisplayTime = g.tordeNoTime.totalMilis;
                        return;
                    }
                }
            }
            // Reached when nothing was shown, when no order has been configured yet, or when our
            // own ads must override the others.
            displayOwnAd(exitAd);
        }

        /// <summary>
        /// Refetches when no ad is ready, and always for an exit ad so the exit variant is loaded.
        /// The ad is shown, and lastDisplayTime updated, unless the fetch ended in NoAd.
        /// </summary>
        public void displayOwnAd(bool exitAd = false)
        {
            if (g.cfg.noAdvertsPurchased) return;

            if (this.ownAdsIntManager.getFetchStatus() != FetchStatus.Fetched || exitAd)
                this.ownAdsIntManager.fetchAd(exitAd);
            if (this.ownAdsIntManager.getFetchStatus() != FetchStatus.NoAd)
            {
                this.ownAdsIntManager.displayAd(exitAd);
                this.lastDisplayTime = g.tordeNoTime.totalMilis;
            }
        }

        /// <summary>
        /// Of these cases only Dismissed calls into the manager: it fetches the next ad so one is
        /// ready after the last was closed.
        /// </summary>
        private void updateManager(IntAdManagerImplementation3 currentAdvertManager)
        {
            switch (currentAdvertManager.getFetchStatus())
            {
                case FetchStatus.Initializing: currentAdvertManager = null; break;
                case FetchStatus.Fetching:
                    break;
                case FetchStatus.Fetched: break;
                case FetchStatus.Served: break;
                case FetchStatus.NoAd: currentAdvertManager = null; break;
                case FetchStatus.Dismissed: currentAdvertManager.fetchAd(false); break;

            }
        }


        /// <summary>
        /// While no provider order exists, each call retries the pending configuration. Once an
        /// order exists, noAdverts stops all managers on every call; otherwise each manager is
        /// checked for refetching.
        /// </summary>
        public void update(TordeNoTime kgt, bool noAdverts = false)
        {
            if (advertOrder == null || advertOrder.Count() <= 0)
            {
                processCurrentAdvertConfiguration();
            }
            else
            {
                if (noAdverts)
                {
                    clearManagers();
                }
                else
                {
                    for (int i = 0; i < advertTypeList.Count(); i++)
                        this.updateManager(advertTypeList[i]);
                }

            }
        }
    }
}
