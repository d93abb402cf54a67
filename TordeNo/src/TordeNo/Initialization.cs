/*
 * Two-stage start-up. preInitialize fixes the thread culture, loads stored data and starts the
 * network thread. It then creates the tracker before sending the device event through it.
 * initialize later loads the first objects, refreshes own-ad data, configures any banner and
 * interstitial managers that exist, and creates the game.
 */
using Snippets;
using System;
using System.Globalization;
using System.Threading;

namespace TordeNo
{
    static class Initialization
    {		
		public static void preInitialize()
		{

            // An en-US culture makes number formatting and parsing use '.' as the decimal
            // separator whatever the device locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            CrashReportHelper.initialize();
            initializeUniqueIdentifier();
            GameStorage.loadData();

            GameStorage.loadNetworkThreadData();
            TordeNo.Networking.NetThread.start();

            GoogleTrackerManager.initialize();
            string deviceInfo = String.Format("{0} {1}", PlatformInfo.getPhoneManufacturer(), PlatformInfo.getPhoneModel());
            g.googleTracker.trackEvent("device", deviceInfo, "");

            // Set after GameStorage.loadData, so this value takes precedence over anything loaded.
            g.cfg.controlMethod = ControlMethod.Pad;

            g.loadPassed = true;
        }

		static void initializeUniqueIdentifier()
		{
		}

        /// <summary>
        /// Passed to the tracker as its exit check.
        /// </summary>
        public static bool isAppExiting()
        {
            return g.exitMode;
        }
        static void initializeAdverts()
		{
            // Both advert managers are optional; configuration is skipped when one is null.
            if (g.dorrarenAdvertManager != null)
                g.dorrarenAdvertManager.setAdvertConfiguration(g.cfg.adCfg.getAdvertString(), SetAdConf.SetConfigurationImmediately);
		}

		static void initializeInterstitials()
		{
			if (g.intAdManager != null)
			{
				g.intAdManager.setTimeBetweenAds (90);
				g.intAdManager.setAdvertConfiguration (g.cfg.intAdCfg.getAdvertString ());
                g.intAdManager.update(g.tordeNoTime, g.cfg.noAdvertsPurchased);
			}
		}

        public static void initialize()
        {
            ThreadLoading.firstLoadObject();
            g.ownAds.reloadOwnAdInformation(8, g.cfg.country);
            initializeAdverts();
            // Adverts are configured after own-ad data is reloaded and before the game object is
            // created.
            initializeInterstitials();
            g.game = new GameClass();
            
        }
    }
}
