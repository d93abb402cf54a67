/*
 * Keeps the program's shared state as static members of g, read and written directly by the other
 * classes rather than passed around: the graphics device and sprite batches, screen sizes,
 * textures and sounds grouped in nested classes, the current level's objects and counters, and
 * mode flags. IngameMenu steers pausing and leaving a level through backPressed, pauseMode,
 * endingLevel and fadeout. MenuPadControl and IngameMessage take their timing from tordeNoTime.
 * LayerBatcher reads map and builds its buffers on GraphicsDevice. Warning 0219, a local variable
 * assigned but never read, is silenced for this file.
 */
#pragma warning disable 0219

using System;
using System.Collections.Generic;
using System.Linq;

using TordeNo.Networking;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;

namespace TordeNo
{
	class g
	{
		/// <summary>
		/// LayerBatcher creates its vertex buffers on this device, so it has to be set before any
		/// layer is batched.
		/// </summary>
		public static GraphicsDevice GraphicsDevice;
		public static GraphicsDeviceManager graphics;
		public static Microsoft.Xna.Framework.Content.ContentManager Content;
		/// <summary>
		/// IngameMenu and IngameMessage draw through this batch, placing things in guiWidth by
		/// guiHeight units.
		/// </summary>
		public static SpriteBatch guiSpriteBatch;
		public static SpriteBatch gameSpriteBatch;

		/// <summary>
		/// The pause overlay covers (0, 0, guiWidth, guiHeight), and IngameMessage prints 48 units
		/// above guiHeight.
		/// </summary>
		public static int guiWidth;
		public static int guiHeight;

		public static int gameWidth;
		public static int gameHeight;

		public static int screenWidth;
		public static int screenHeight;

		public static Viewport lastViewport;

		public static MainFSM mainFSM = null;
		public static GameClass game = null;

		/// <summary>
		/// Made as the class is first used, from the constant gameID.
		/// </summary>
		public static Snippets.OwnAds ownAds = new Snippets.OwnAds(g.gameID);

		// Game code (not exit)
		public static bool exitMode = false;

		public const int gameID = 8;
		public const string appGenericName = "duckman";
		public static string anonymousUserId = "du0002";
		public const string defaultBingAppID = "YOUR_BING_APP_ID";
		public static string iosAppID = "YOUR_IOS_APP_ID";

		/// <summary>
		/// In 8.8 fixed point this is 6 pixels.
		/// </summary>
		public const int KickDistance = 1536;
		public const int FRAMERATE = 60;


		public static Snippets.AdvertManager3 dorrarenAdvertManager = null;
		public static Snippets.IntAdManager intAdManager = null;



		public static Snippets.InAppWrapper inAppManager = new Snippets.InAppWrapper();



		/// <summary>
		/// Whoever acts on a press sets this back to false, so one press is handled once;
		/// IngameMenu does so both when pausing and when it turns a press into "resume".
		/// </summary>
		public static bool backPressed = false;

		/// <summary>
		/// Set once loading has passed; until then saveData writes nothing.
		/// </summary>
		public static bool loadPassed = false;

		public static bool deactivated = false;
		/// <summary>
		/// Read once, when g is first used, so it is the time of first use and not of each level.
		/// </summary>
		public static DateTime appStartTime = DateTime.Now;

		public static DateTime sentHelloTimestamp = DateTime.Now;
		
		public static string GRAB 	= "GRAB";
		public static string ACTION 	= "ACTION";
		public static string no = "No";
		public static string yes = "Yes";
		public static string NO = "NO";
		public static string YES = "YES";

		/// <summary>
		/// Adverts show only while neither the purchase nor pinning has removed them.
		/// </summary>
		public static bool advertsShown
		{
			get{return !cfg.noAdvertsPurchased && !gamePinned;}
		}

		/// <summary>
		/// DefaultButton.drawButton falls back to this when no font is given, so it is null until
		/// ingameFont is assigned.
		/// </summary>
		public static Snippets.KFont4 defaultFont
		{
			get{return ingameFont;}
		}


		public static class img
		{
			// Multiples niveles
			public static Texture2D miscButtons;
			public static Texture2D earth;
			public static Texture2D egypt;
			public static Texture2D backgroundMenuImage;
			public static Texture2D spritesAlone;
		}
		
		public static class sfx
		{
			// Comunes a todos los niveles
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundQuack;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundBombCountdown;
			public static Microsoft.Xna.Framework.Audio.SoundEffect switchOffDoor;
			
			
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundGrabDrop;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundDoor;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundExplosion1;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundStone1;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundDoor2;
			
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundStepEgypt1;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundStepEgypt2;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundFallEgypt;
			
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundStepMetal1;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundStepMetal2;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundFallMetal;
			
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundStepIce1;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundStepIce2;
			public static Microsoft.Xna.Framework.Audio.SoundEffect soundFallIce;

			public static Microsoft.Xna.Framework.Audio.SoundEffect soundDucks1;

			// In menu:
			public static Microsoft.Xna.Framework.Audio.SoundEffect coin;
			public static Microsoft.Xna.Framework.Audio.SoundEffect getHit;

			public static Microsoft.Xna.Framework.Audio.SoundEffect transport;
			
			/// <summary>
			/// IngameMenu plays this after every option it acts on, including a "resume" produced
			/// by Back.
			/// </summary>
			public static Microsoft.Xna.Framework.Audio.SoundEffect menuSelect;
			public static Microsoft.Xna.Framework.Audio.SoundEffect menuBack;
			public static Microsoft.Xna.Framework.Audio.SoundEffect menuMove;

			public static Microsoft.Xna.Framework.Audio.SoundEffectInstance duckSoundInstance;
		}
		public static class ui
		{
			public static Texture2D mainMenuContainer;

			public static Texture2D mainMenuButton;
			public static Texture2D backButton;
			public static Texture2D header;
			public static Texture2D worldButton;
			public static Texture2D levelButton;
			public static Texture2D levelLock;
			public static Texture2D thumbContainer;
			public static Texture2D optionsContainer;
			public static Texture2D optionsMenuSeparator;
			public static Texture2D optionsButton;
			public static Texture2D optionsLongButton;
			public static Texture2D creditsContainer;

			public static Texture2D bracket;
		}

		public static int lastUpdateTime = 0;
		/// <summary>
		/// MenuPadControl advances the highlight by milisThisFrame each frame, and IngameMessage
		/// compares totalMilis with its 3000 ms deadline.
		/// </summary>
		public static Snippets.TordeNoTime tordeNoTime = new Snippets.TordeNoTime();

		public static Snippets.GenericMenuManager menuManager = new Snippets.GenericMenuManager();
		public static Snippets.OwnAdsControlHelper ownAdsControl ;

		public static Snippets.GoogleTracker googleTracker ;

		/// <summary>
		/// LayerBatcher.optimizeLayer makes one list per entry of map.bmpList and reads each
		/// entry's texture and size, so the map must be loaded first.
		/// </summary>
		public static Snippets.TileMap map;
		public static List<LayerBatcher> optimizedLayerList;

		public static List<string> logText = new List<string>();
		/// <summary>
		/// Keeps only the latest 16 lines by dropping the oldest.
		/// </summary>
		public static void log(string str)
		{
			// Example: the 17th call adds a line, the count reaches 17, and the first line is
			// removed, leaving 16.
			logText.Add(str);
			if(logText.Count()>16)
			{
				logText.RemoveAt(0);
			}
		}

		public static string t(string key)
		{
			return Snippets.Lang.getText(key);
		}
		/// <summary>
		/// Invariant casing keeps the result the same whatever the device's culture.
		/// </summary>
		public static string tUP(string key)
		{
			return Snippets.Lang.getText(key).ToUpperInvariant();
		}
		public static string tLOW(string key)
		{
			return Snippets.Lang.getText(key).ToLowerInvariant();
		}

		/// <summary>
		/// Its noAdvertsPurchased flag feeds advertsShown.
		/// </summary>
		public static GameConfig cfg = new GameConfig();

		public static GameProgress progress = new GameProgress();

		public static PlayerIndex controllingPlayer;
		public static bool isSetControllingPlayer = false;

		public static FSMStatus status = FSMStatus.FSM_FIRST_LOAD;

		public static bool noAlphaTextures = false;




		/// <summary>
		/// The player object; it is shared so there is always one even before a level loads.
		/// </summary>
		public static GameObject krusty = new GameObject();	// EL PATO!!!!!!!
		public static List<GameObject> gameObjectList = new List<GameObject>();
		public static List<GameObject> duckList = new List<GameObject>();
		public static List < RatHole > ratHole = new List<RatHole>();


		public static List<GameObject> shopObjectList = new List<GameObject>();



		public static Vector2 cameraPos;

		public static bool shopMode = false;

		/// <summary>
		/// While set, IngameMenu neither updates nor draws; its "quit" option sets it with fadeout
		/// at 255.
		/// </summary>
		public static bool endingLevel = false;
		public static bool gameOver = false;

		/// <summary>
		/// Starts fully faded at 255 on the 0 to 255 alpha scale.
		/// </summary>
		public static float fadeout = 255.0f;
		/// <summary>
		/// False shows only the pause button and listens for a tap on it or Back; true draws the
		/// dimmed overlay and reads choices through MenuGenerator.RtUpdate. showSolution sets it
		/// true again when the level has no recorded solution.
		/// </summary>
		public static bool pauseMode = false;

		public static int levelIniX;
		public static int levelIniY;



		/// <summary>
		/// The game view is drawn at twice its size by default.
		/// </summary>
		public static float zoom = 2.0f;

		public static MacroSpriteBatch mspMan = new MacroSpriteBatch();

		public static ExplosionableTileSprite[] explosionableTileArray;
		public static int explosionableBaseLayer;

		public static float explosionCameraShakeAmplitude;

		public static GameObject ratEndHole = new GameObject();
		public static int currentHole = 0;



		/// <summary>
		/// ReplayHelper.loadFromFile builds the solution file name from this, and IngameMenu uses
		/// it to reload the level and to check and record a bought solution.
		/// </summary>
		public static int currentLevel;
		public static int currentWorld;
		public static int currentSubLevel;
		public static int currentRats;
		public static int currentLevelMilis;

		public static int nBombsExplodedThisLevel;
		
		
		public static Snippets.Animation2D krustyAnimation;
		public static Snippets.Animation2D ratAnimation;
		public static Snippets.Animation2D objects1Anim,objects2Anim,objects3Anim;


		
		public static PlayerControl keyb = new PlayerControl();
		public static VirtualPad virtualPad = new VirtualPad();
		/// <summary>
		/// MenuGenerator.RtUpdate hands this pad to MenuPadControl.update, which reads the four
		/// directions and X from it.
		/// </summary>
		public static Snippets.Pad pad = new Snippets.Pad(PlayerIndex.One);
		
		/// <summary>
		/// These flags choose the world variant in level data and sprite lookups; with none set,
		/// the first world's data is used.
		/// </summary>
		public static bool isSpaceship = false;		// Sets if is the spaceship
		public static bool isEgypt = false;			// Sets if is egypt
		public static bool isIceland = false;
		
		/// <summary>
		/// A bitmap of -1 means the level has no such tile.
		/// </summary>
		public static int infoTuberiaBmp, infoTuberiaIndex;		// infoTuberia = [index de bmpList del tile de la tuberia, index de tile en esa textuera (formato: xi + yi*256)]
		public static int infoLauncherBmp, infoLauncherIndex;
		public static int infoDoorBmp, infoDoorGeneratorIndex,infoDoorSwitchIndex;
		
		public static bool gamePinned = false;
		public static bool showMessagePinToRemoveAds = false;

		public static int ratsOut;
		public static bool allRatsOut;
		public static int nLevelDucks;
		public static int money;
		public static int showMoneyTimeRemaining;
		/// <summary>
		/// Holds StatusShop values as an int, so incrementing it moves to the next member in
		/// declaration order, for example EnteringMain (1) to Main (2).
		/// </summary>
		public static int shopStatus;
		
		public static Song currentSong;
		
		/// <summary>
		/// Besides being the default font, IngameMenu prints PAUSE and its notices with it, and
		/// IngameMessage prints server replies with it.
		/// </summary>
		public static Snippets.KFont4 ingameFont;
		public static Snippets.KFont4 adiFont;
		
	}
}
