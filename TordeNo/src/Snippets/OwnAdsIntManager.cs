/*
 * Serves the game's own adverts as popups. fetchAd takes a banner ad from g.ownAds and displayAd
 * passes it to OwnAdsRenderer. On dismissal the image is unloaded, the status becomes Dismissed
 * and the shown count rises, so the owner's update fetches the next one.
 */
using TordeNo;
using TordeNo.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
    /**
    * This class displays an ad file as a popup
    */
    class OwnAdsIntManager : IntAdManagerImplementation3
    {
        AdElement fetchedAd;

        public int chanceAmount = 33;

        /// <summary>
        /// Matches "6" in the intOrder list and keys of the form "int6..." in the configuration.
        /// </summary>
        public override string getManagerID() { return "6"; }

        public override void startServingAds() { }

        public override void stopServingAds()
        {
        }

        public override void setConfiguration(string key, string configuration)
        {
            // A value that cpp.atoi cannot read falls back to 33.
            if (key == "int6ch")
                this.chanceAmount = cpp.atoi(configuration, 33);
        }

        public bool overrideOtherAds()
        {
            return g.ownAds.mustOverrideOtherAds();
        }

        public override void fetchAd(bool isExitAd = false)
        {
            // A ready ad is kept unless an exit ad is wanted, which always forces a fresh fetch.
            if (this.fetchStatus == FetchStatus.Fetched && isExitAd == false) return;

            this.fetchStatus = FetchStatus.Fetching;

            // The previous ad's image is unloaded before it is replaced.
            if (fetchedAd != null)
            {
                fetchedAd.unloadImage();
                fetchedAd = null;
            }

            fetchedAd = g.ownAds.getBannerAd(isExitAd);

            if (this.fetchedAd == null) { fetchStatus = FetchStatus.NoAd; }
            else { fetchStatus = FetchStatus.Fetched; }
        }

        public override void displayAd(bool isExitAd = false)
        {
            if (fetchedAd == null) return;
            var ctl = TordeNo.OwnAdsRenderer.startDisplayAd(this.fetchedAd, isExitAd);

            ctl.Dismiss += this.OnDismissing;
        }

        private void OnDismissing(OwnAdsControlHelper sender)
        {
            // Unsubscribing here means each display's control raises this handler to this manager
            // once.
            sender.Dismiss -= this.OnDismissing;
            this.fetchStatus = FetchStatus.Dismissed;
            if (this.fetchedAd != null)
            {
                this.fetchedAd.unloadImage();
                this.fetchedAd = null;
            }
            this.shownAds++;
        }
    }
}
