/*
 * Holds the two plain objects that GameStorage saves under the keys "cfg" and "progress" in one
 * encrypted roaming file and reads back on load. Every field has a default, so a new object starts
 * from usable values. That happens when no file is found (progress only) or when a saved section
 * reads back as null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using Snippets;



namespace TordeNo
{
	public class GameProgress
	{
		public int tips = 0;
		public int beatenLevels = 0;
	}

	public class GameConfig
	{
		public int onlineID;
		public string country;
		public string selectedCountry;

		public float sfxVolume = 0.66f;
		public float musicVolume = 0.66f;
		
		public bool htcFix = false;
		
		public bool duckSound = true;
		
		public string playerName = "";
		
		public ControlMethod controlMethod = ControlMethod.InScreenControls;
		public int sensitivity = 2;
		
		public Snippets.AdvertManagerConfiguration adCfg = new Snippets.AdvertManagerConfiguration();
		public Snippets.AdvertManagerConfiguration intAdCfg = new Snippets.AdvertManagerConfiguration();
		public Snippets.OwnAdsConfig ownAdsConfig = new Snippets.OwnAdsConfig();

		public string lastIP = "8.8.8.8";

		public int logLevel = 0;
		
		public int firstInstalledVersion = -1;

		public int sessions = 0;
		public bool askedToRate = false;

		public bool askedToPin = false;

		public bool ratedUs = false;
		public int timesAskedToRate = 0;
		
		public bool allowInApp = true;
		public bool iapLogAll = false;
		public bool iapLogErrors = false;
		public int iapAcumulateErrors = 0;
		public bool noAdvertsPurchased = false;

		public bool gamePurchased = false;
		public bool [] playedGame = new bool [32];	// Just to add levels
		public int gameHints = 3;
		public int boughtHints = 0;

		/// <summary>
		/// Created empty so a new config can be added to without a null check.
		/// </summary>
		public List<int> purchasedLevelList = new List<int>();

		public int minutesPlayed = 0;
	}
}
