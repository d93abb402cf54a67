/*
 * Base class for a full-screen own-advert screen. A subclass supplies the drawing, the back sound
 * and the dismissal, while Update here runs once per frame and routes input. Update first checks
 * the back flag and then the name of any menu item activated. Each choice can play the back sound,
 * dismiss the ad through internalDismissAd, and log the outcome to the tracker and the network
 * click log. The static adShownCount is shared by every instance and becomes the tracking label;
 * OwnAdsRenderer's constructor increments it.
 */
using System;

namespace Snippets
{
    abstract class OwnAdsControlHelper
    {
        protected AdElement ad = null;
        protected bool isExitAd = false;
        /// <summary>
        /// Static, so the count spans every ad screen built since start-up rather than one
        /// instance.
        /// </summary>
        protected static int adShownCount = 0;

        protected abstract void playBackSound();
        protected abstract void dismissAd();

        public abstract void Draw(TordeNoTime gt);

        public event OnDismiss Dismiss;
        public delegate void OnDismiss(OwnAdsControlHelper sender);

        public void Update(TordeNoTime gameTime)
        {            
            string dummyName;
            // Example: with adShownCount at 3 the label is "3"; exit ads always use "exitAd"
            // instead.
            string canonAdLabel = String.Format("{0}", adShownCount);
            if (isExitAd) 
                canonAdLabel = "exitAd";

            if (TordeNo.g.backPressed)
            {
                playBackSound();
                // Clearing the flag keeps the same press from being handled again on the next
                // frame.
                TordeNo.g.backPressed = false;
                internalDismissAd();
                trackGameClick(ad, canonAdLabel, "skip");
                // When only one ad has been counted so far, a back press also exits mainFSM
                // instead of only closing the ad.
                if (OwnAdsControlHelper.adShownCount == 1) 
                    TordeNo.g.mainFSM.Exit();
            }
            // The cases below use the same names OwnAdsRenderer gives its buttons.
            if (TordeNo.Gui.MenuGenerator.RtUpdate(out dummyName))
            {
                switch (dummyName)
                {
                    case "back":
                        trackGameClick(ad, canonAdLabel, "skip");
                        playBackSound();
                        internalDismissAd();
                        break;
                    // This choice logs a skip and exits mainFSM without calling internalDismissAd.
                    case "exit":
                        trackGameClick(ad, canonAdLabel, "skip");
                        TordeNo.g.mainFSM.Exit();
                        playBackSound();
                        break;
                    // The ad is dismissed before tryGame, so Dismiss handlers run before the
                    // browser or marketplace opens.
                    case "try":
                        playBackSound();
                        internalDismissAd();
                        trackGameClick(ad, canonAdLabel, "click");
                        tryGame();
                        break;
                    case "moreGames":
                        playBackSound();
                        internalDismissAd();
                        TordeNo.g.googleTracker.trackEvent("fullAdvert", "moreGames", canonAdLabel);
                        Tools.openOurGames(8, TordeNo.g.cfg.onlineID, ad.gameLink);
                        break;
                }
            }
        }
        /// <summary>
        /// Dismiss is raised before dismissAd, so handlers receive the sender before the subclass
        /// clears its state.
        /// </summary>
        private void internalDismissAd()
        {
            if (Dismiss != null)
                Dismiss(this);
            dismissAd();
        }

        /// <summary>
        /// Sends two tracker events, one keyed by game ID and one by media file, with the status
        /// appended as "label:status" (e.g. "3:skip"). The same text also goes to the network click
        /// log.
        /// </summary>
        private void trackGameClick(AdElement ad, string label, string status)
        {
            TordeNo.g.googleTracker.trackEvent("fullAdvert", "game_" + ad.gameID, label);
            TordeNo.g.googleTracker.trackEvent("fullAdvertMediaType", ad.mediaFile, label + ":" + status);
            TordeNo.Networking.NetSend.logClick("INTERST", ad.gameID, label + ":" + status);
        }

        /// <summary>
        /// Records the ad as clicked. Links starting with "http" open in the browser; any other
        /// link opens in the marketplace.
        /// </summary>
        private void tryGame()
        {
            TordeNo.g.ownAds.addToClickedList(ad);
            if (ad.gameLink.StartsWith("http"))
            {
                Snippets.Tools.openBrowser(ad.gameLink);
            }
            else
            {
                Snippets.Tools.openMarketplace(ad.gameLink);
            }
        }
    }
}
