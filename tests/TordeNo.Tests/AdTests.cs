/*
 * Tests of the interstitial advert manager and of the game's own banner rotation, run on the
 * shared game. The constructor puts the advert settings back before each test, because every test
 * in the collection shares the fixture's game. Interstitials are checked by moving the game clock
 * and seeing whether an own-ads screen (g.ownAdsControl) appeared.
 */
using System.IO;
using System.Text;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	[Collection("game state")]
	public class AdTests
	{
		public AdTests(GameFixture fixture)
		{
			g.cfg.noAdvertsPurchased = false;
			g.cfg.ownAdsConfig = new OwnAdsConfig();
			g.ownAdsControl = null;
		}

		/// <summary>
		/// A provider shown at most once until its counters are reset.
		/// </summary>
		class OnceProvider : IntAdManagerImplementation3
		{
			public int displayed = 0;
			/// <summary>
			/// With maxShownAds at 1, a second displayAd below leaves displayed at 1 until
			/// resetAdvertCounters is called.
			/// </summary>
			public OnceProvider() { maxShownAds = 1; fetchStatus = FetchStatus.Fetched; }
			public override string getManagerID() { return "7"; }
			public override void setConfiguration(string key, string configuration) { }
			public override void startServingAds() { }
			public override void stopServingAds() { }
			public override void fetchAd(bool isExitAd = false) { }
			public override void displayAd(bool isExitAd = false) { displayed++; shownAds++; }
		}

		[Fact]
		public void InterstitialsKeepTheirIntervalResetOnHelloAndStopOnceAdvertsAreRemoved()
		{
			g.tordeNoTime.totalMilis = 10000000;
			g.intAdManager.maybeDisplayAd();
			Assert.NotNull(g.ownAdsControl);

			g.ownAdsControl = null;
			// No advert comes 60 seconds after a display, but one does 91 seconds after it, so the
			// interval lies between the two.
			g.tordeNoTime.totalMilis += 60000;
			g.intAdManager.maybeDisplayAd();
			Assert.Null(g.ownAdsControl);
			g.tordeNoTime.totalMilis += 31000;
			g.intAdManager.maybeDisplayAd();
			Assert.NotNull(g.ownAdsControl);

			g.ownAdsControl = null;
			// Once advert removal has been bought, no interstitial appears, however much time has
			// passed.
			g.cfg.noAdvertsPurchased = true;
			g.tordeNoTime.totalMilis += 100000;
			g.intAdManager.maybeDisplayAd();
			Assert.Null(g.ownAdsControl);

			g.cfg.noAdvertsPurchased = false;
			AdvertManagerConfiguration cfg = new AdvertManagerConfiguration();
			IntAdManager manager = new IntAdManager(ref cfg);
			OnceProvider provider = new OnceProvider();
			manager.registerAdvertType(provider);
			manager.registerAdvertType(new OwnAdsIntManager());
			// The order lists provider 7 before the own ads, id 6.
			manager.setAdvertConfiguration("method 1:0\nintOrder 3:7,6\n");
			manager.displayAd();
			manager.displayAd();
			Assert.Equal(1, provider.displayed);
			manager.resetAdvertCounters();
			manager.displayAd();
			Assert.Equal(2, provider.displayed);

			g.ownAdsControl = null;
			// A manager that was never given a configuration still shows own ads.
			IntAdManager unconfigured = new IntAdManager(ref cfg);
			unconfigured.registerAdvertType(new OwnAdsIntManager());
			unconfigured.maybeDisplayAd();
			Assert.NotNull(g.ownAdsControl);
			g.ownAdsControl = null;
		}

		[Fact]
		public void OwnAdsSkipThisGameAndGamesAlreadyClicked()
		{
			StringBuilder ads = new StringBuilder();
			// Three banners, for games 3, 8 and 5, are shown in the order 8, 3, 5.
			foreach (int game in new[] { 3, 8, 5 })
				ads.AppendFormat("banner\nid 1:{0}\nfile 9:game3.png\n/banner\n", game);
			ads.Append("ownAdOrder 5:8,3,5\nownAdMethod 1:1\n");
			OwnAds ownAds = new OwnAds(g.gameID);
			Assert.True(ownAds.reloadOwnAdInformation(g.gameID, "", new MemoryStream(Encoding.UTF8.GetBytes(ads.ToString()))));

			// Game 8 never comes out, so the rotation runs 3, 5, 3. The next call gives 5, which
			// is marked clicked and leaves only 3. Once 3 is clicked too, no banner is left.
			Assert.Equal(new[] { 3, 5, 3 }, new[] { ownAds.getBannerAd().gameID, ownAds.getBannerAd().gameID, ownAds.getBannerAd().gameID });
			ownAds.addToClickedList(ownAds.getBannerAd());
			Assert.Equal(new[] { 3, 3 }, new[] { ownAds.getBannerAd().gameID, ownAds.getBannerAd().gameID });
			ownAds.addToClickedList(ownAds.getBannerAd());
			Assert.Null(ownAds.getBannerAd());
		}
	}
}
