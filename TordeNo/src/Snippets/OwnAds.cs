using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Snippets
{
	/// <summary>
	/// Configuration to store in the config file.
	/// </summary>
	public class OwnAdsConfig
	{
		public string ownAdsString = "";
		public int currentOwnAd = 0;
		public List<int> clickedGames = new List<int>();
	}

	/// <summary>
	/// Picks which house ad to show. It skips our own game, games the user has clicked, and games
	/// whose image is not yet on disk.
	/// </summary>
	class OwnAds : OwnAdsBase
	{
		public const int ownAdsVersion = 4;

		int gameID;

		// Global configuration. 
		OwnAdsConfig cfg { get { return TordeNo.g.cfg.ownAdsConfig; } }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name='_gameID'>
		/// Our game ID number. This will make sure we do not show ads relevant to us.
		/// </param>
		public OwnAds(int _gameID)
		{
			gameID = _gameID;
		}

		public int getCurrentStringChecksum()
		{
			// Line breaks are stripped first, so CRLF and LF copies of the same ad string give the
			// same checksum.
			string s = cfg.ownAdsString.Replace("\r", "").Replace("\n", "");
			int chk = Tools.checksum24bits(s);
			return chk;
		}

		/// <summary>
		/// Process the configuration file and create AdElements based on the configuration file.
		/// </summary>
		public bool reloadOwnAdInformation(int currentGameID, string country)
		{
			// Create a list that handles all banners with different game IDs.
			bannerList.Clear();
			try
			{
				MemoryStream fs;
				bool ret;

				{
					// Create a stream to the string that represents the KML file.
					byte[] arr = System.Text.Encoding.UTF8.GetBytes(cfg.ownAdsString);
					fs = new MemoryStream(arr);
					// An empty stored ad string falls back to the built-in file for this store,
					// here "Content/builtInAds/defaultOwnAds_psm.kml".
					if (fs == null || arr.Length <= 0)
					{
						// Built-in file.
						fs = FileIO.readContentFile(string.Format("Content/builtInAds/defaultOwnAds_{0}.kml", PlatformInfo.getStoreSmallName()));
						if (fs == null) return false;
					}
				}

				// Pass the stream onwards.
				ret = reloadOwnAdInformation(currentGameID, country, fs);
				if (!ret) return false;

				// Verify banners and download media if they don't exist yet.
				// Also containg a list of custom banners.
				foreach (AdElement element in bannerList)
					processMedia(element);

				// Method 2 restarts the rotation at the first order entry after every reload.
				if (method == 2)
					cfg.currentOwnAd = 0;
				return true;
			}
			catch
			{
				// Any read or parse error reports failure instead of throwing, and bannerList has
				// already been cleared by then.
				return false;
			}
		}

		/// <summary>
		/// Downloads only for games in orderList whose image is found neither in content nor in
		/// local storage.
		/// </summary>
		void processMedia(AdElement element)
		{
			if (element.gameID == gameID)
				return;	// Do not show our own game ID. Skip without downloading.

			bool exists = element.checkMediaExists();
			if (!exists)
			{
				if (orderList.Contains(element.gameID))
				{
					// Media not found. Download if on the list.
					downloadMedia(element);
				}
			}
		}

		bool downloadMedia(AdElement element)
		{
			string url;
			// Full URLs are used as they are, and bare names go under the ad image path, e.g.
			// "a.jpg" becomes "/ads/img/a.jpg".
			if (element.mediaFile.StartsWith("http")) url = element.mediaFile;
			else
			{
				// Take from server. Most are now JPG.
				url = string.Format("/ads/img/{0}", element.mediaFile);
			}

			TordeNo.Networking.NetSend.downloadFile(url);
			return true;
		}

		List<AdElement> getBannerListByID(int gameID)
		{
			int i;
			List<AdElement> ret = new List<AdElement>();
			for (i = 0; i < bannerList.Count(); i++)
				if (bannerList[i].gameID == gameID)
					ret.Add(bannerList[i]);
			return ret;
		}

		/// <summary>
		/// Pick one random banner from a list of banners of the same game ID and return it.
		/// </summary>
		public AdElement getBannerAdByID(int gameID)
		{
			List<AdElement> bList = getBannerListByID(gameID);
			int count = bList.Count();
			if (count == 0)
				return null;

			// At least one ad with this gameID in the bannerList. Pick one at random.
			int r = cpp.randBetween(0, count);
			return bList[r];
		}

		/// <summary>
		/// Starts at a random order entry and walks the whole list once with wraparound. For
		/// example, with 5 entries and index 3 it checks 3, 4, 0, 1, 2. Returns null if no entry
		/// qualifies.
		/// </summary>
		AdElement getRandomBannerAd()
		{
			// Search until the ad texture becomes available.
			int index = cpp.randBetween(0, orderList.Count());
			for (int i = 0; i < orderList.Count(); i++)
			{
				int j = (i + index) % orderList.Count();
				if (j < 0 || j >= orderList.Count())
					continue;

				int gameID = orderList[j];
				if (cfg.clickedGames.Contains(gameID))
					continue;	// User has already clicked the game with this ID. Do not show.

				// Skip image if texture is not downloaded.
				AdElement elem = getBannerAdByID(gameID);
				if (elem == null) continue; // Not found.
				if (!elem.isTextureFileAvailable())
					continue;

				return elem;
			}

			return null;
		}

		/// <summary>
		/// Start from cfg.currentOwnAd and go forward in a round robin style.
		/// Next time this function is called, go from the cfg.currentOwnAd position.
		/// </summary>
		/// <returns></returns>
		AdElement getBannerInOrder()
		{
			// The cursor advances once for every entry examined, including skipped ones, so the
			// next call resumes after the ad returned.
			if (orderList.Count() == 0)
				return null;

			int i, idx;
			for (i = 0; i < orderList.Count(); i++)
			{
				// The modulo keeps a saved cursor usable if orderList got shorter since it was
				// stored.
				idx = cfg.currentOwnAd % orderList.Count();
				cfg.currentOwnAd++;
				// Wraps the cursor, e.g. with 4 entries and currentOwnAd 3, index 3 is checked and
				// 0 is stored.
				if (cfg.currentOwnAd >= orderList.Count())
					cfg.currentOwnAd = 0;

				if (idx < 0 || idx >= orderList.Count())
					continue;

				int gameID = orderList[idx];
				if (cfg.clickedGames.Contains(gameID))
					continue;	// User has already clicked the game with this ID. Do not show.

				// Skip image if texture is not downloaded.
				AdElement elem = getBannerAdByID(gameID);
				if (elem == null) continue; // Not found.
				if (!elem.isTextureFileAvailable())
					continue;

				return elem;
			}

			return null;
		}

		/// <summary>
		/// Exit-ad cursor. It is not kept in cfg, so it starts at 0 for each instance.
		/// </summary>
		int currentEndingOwnAd = 0;

		AdElement getBannerOrderForcedClick(bool isExitAd)
		{
			if (!isExitAd)
			{
				AdElement ret = getBannerInOrder();
				return ret;
			}
			else
			{
				// isExitAd. Use ending offset. Do not modify our personal offset.
				int val = cfg.currentOwnAd;
				// Swaps in the exit cursor, saves where it stopped, then restores the normal
				// cursor; this order keeps the two rotations apart.
				cfg.currentOwnAd = currentEndingOwnAd;
				AdElement ret = getBannerInOrder();
				currentEndingOwnAd = cfg.currentOwnAd;
				cfg.currentOwnAd = val;
				return ret;
			}
		}

		AdElement getBannerUltraForcedMode()
		{
			// Always restarts at the first entry, so every call returns the first eligible ad.
			cfg.currentOwnAd = 0;
			AdElement ret = getBannerInOrder();
			return ret;
		}

		/// <summary>
		/// Retrieve a banner ad.
		/// If method=1, then go through banner ads in the order specified by the order list (not banner list!).
		/// If method=0, the go through banner ads by random.
		/// If method=3, then force users to see all banner ads in order (useful for camaping and testing if banner ads are working properly).
		/// </summary>
		public AdElement getBannerAd(bool isExitAd = false)
		{
			// Both lists must be non-empty before any picking method runs.
			if (bannerList.Count() == 0)
				return null;	// No ads.

			if (orderList.Count() == 0)
				return null;	// No ads.

			AdElement ret;

			// Pick one ad at random.
			switch (method)
			{
			// Method 0 picks at random, 1 goes in order, 3 starts from the top, and any other
			// value (including 2) uses the separate exit cursor. The picked ad's image is loaded
			// here.
			case 0:
				ret = getRandomBannerAd();
				if (ret != null) ret.loadImage();
				return ret;
			case 1:
				ret = getBannerInOrder();
				if (ret != null) ret.loadImage();
				return ret;
			default:
				ret = getBannerOrderForcedClick(isExitAd);
				if (ret != null) ret.loadImage();
				return ret;
			case 3:
				ret = getBannerUltraForcedMode();
				if (ret != null) ret.loadImage();
				return ret;
			}
		}

		/// <summary>
		/// User has clicked on an ad. We cannot show this ad (even at random) anymore.
		/// </summary>
		public void addToClickedList(AdElement elem)
		{
			int gameID = elem.gameID;
			// Keeps each game ID only once.
			if (!cfg.clickedGames.Contains(gameID))
				cfg.clickedGames.Add(gameID);
		}

		/// <summary>
		/// Check if user has already clicked the ad.
		/// </summary>
		public bool isGameClicked(int gameID)
		{
			if (cfg.clickedGames.Contains(gameID))
				return true;
			return false;
		}
	}
}
