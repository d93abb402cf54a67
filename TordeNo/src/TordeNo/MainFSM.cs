using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using TordeNo.Menu;
using TordeNo.Networking;

namespace TordeNo
{
	/// <summary>
	/// Runs the game's states (g.status): the first load, the "Loading..." screen while the
	/// second load is stepped, the menus, and playing a level.
	/// </summary>
	class MainFSM
	{
		public const int LevelsPerWorld = 8;

		Action onExit;
		IEnumerator<bool> secondLoad;
		Keyb keyboard = new Keyb();

		public MainFSM(Action _onExit)
		{
			onExit = _onExit;
		}

		public void Initialize()
		{
			// Taps drive the menus; on the desktop the mouse stands for the touch screen.
			TouchPanel.EnabledGestures = GestureType.Tap;
			TouchPanel.EnableMouseGestures = true;
			TouchPanel.EnableMouseTouchPoint = true;
		}

		public void LoadContent()
		{
			g.guiWidth = g.gameWidth = 960;
			g.guiHeight = g.gameHeight = 544;
			g.screenWidth = g.GraphicsDevice.PresentationParameters.BackBufferWidth;
			g.screenHeight = g.GraphicsDevice.PresentationParameters.BackBufferHeight;
			g.lastViewport = g.GraphicsDevice.Viewport;
			g.guiSpriteBatch = new SpriteBatch(g.GraphicsDevice);
			g.gameSpriteBatch = new SpriteBatch(g.GraphicsDevice);
			GestureManager.setGUITransformationParameters(0, 0, (float)g.guiWidth / g.screenWidth, (float)g.guiHeight / g.screenHeight);

			initializeStore();
		}

		/// <summary>
		/// Starts the store with the products the menus ask for.
		/// </summary>
		public void initializeStore()
		{
			g.inAppManager.initialize(InAppHelper.inAppErrorCallback, InAppHelper.inAppStatusChanged, g.cfg.iapLogErrors, g.cfg.iapLogAll);
			List<ManualInAppInfo> products = new List<ManualInAppInfo>();
			foreach (string id in new string[] { "UNLOCK", "hint5.0", "hint5.1", "hint5.2", "hintInf.0" })
				products.Add(new ManualInAppInfo { productID = id, description = id });
			g.inAppManager.setProductListIDs(products);
		}

		/// <summary>
		/// The level file of a menu slot: world 0, slot 0 is level 1.
		/// </summary>
		public int getRealLevel(int world, int subLevel)
		{
			return world * LevelsPerWorld + subLevel + 1;
		}

		public void initGame()
		{
			ThreadLoading.instance.gameLoadLevelContent(getRealLevel(g.currentWorld, g.currentSubLevel));
			g.status = FSMStatus.FSM_PLAYING;
		}

		/// <summary>
		/// MonoGame's desktop build gives the touch panel no events of its own; the mouse is handed
		/// on to it as the touch screen's finger, so taps and touches work as on the device.
		/// </summary>
		static readonly MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, null,
			new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);
		MouseState lastMouse;

		void feedMouseToTouchPanel()
		{
			MouseState mouse = Mouse.GetState();
			bool down = mouse.LeftButton == ButtonState.Pressed, wasDown = lastMouse.LeftButton == ButtonState.Pressed;
			lastMouse = mouse;
			if (!down && !wasDown)
				return;
			TouchLocationState state = !down ? TouchLocationState.Released : wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed;
			addTouchEvent.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
		}

		void readInput(TordeNoTime time)
		{
			g.pad.update();
			keyboard.update();
			feedMouseToTouchPanel();
			GestureManager.Update(time);
			if (g.pad.buttonJustPressed(PadKey.Select) || keyboard.isKeyPressed(Keys.Escape))
				g.backPressed = true;
		}

		/// <summary>
		/// The banner manager, with the stand-in banner provider, and the interstitials, with the
		/// game's own ads; until the server's HELLO names others, the default configurations name
		/// these.
		/// </summary>
		void createAdManagers()
		{
			g.cfg.adCfg.setDefaultAdvertString("adOrder 1:1\n");
			g.cfg.intAdCfg.setDefaultAdvertString("intOrder 1:6\n");
			g.dorrarenAdvertManager = new AdvertManager3(ref g.cfg.adCfg);
			g.dorrarenAdvertManager.registerAdvertType(new BannerAdStandIn());
			// GameClass leaves the top 80 rows free for the banner.
			g.dorrarenAdvertManager.setAdvertPosition(new Rectangle((g.guiWidth - 728) / 2, 0, 728, 80));
			g.intAdManager = new IntAdManager(ref g.cfg.intAdCfg);
			g.intAdManager.registerAdvertType(new OwnAdsIntManager());
		}

		public void Update(TordeNoTime time)
		{
			readInput(time);
			if (g.intAdManager != null)
			{
				g.dorrarenAdvertManager.update(time, !g.advertsShown);
				g.intAdManager.update(time, !g.advertsShown);
			}
			switch (g.status)
			{
				case FSMStatus.FSM_FIRST_LOAD:
					createAdManagers();
					Initialization.initialize();
					// The first HELLO; OnActivated sends it again after 180 minutes.
					NetSend.hello();
					secondLoad = ThreadLoading.secondLoadObject().GetEnumerator();
					g.status = FSMStatus.FSM_SECOND_LOAD;
					break;
				case FSMStatus.FSM_SECOND_LOAD:
					// One step a frame, so the loading screen keeps drawing.
					if (secondLoad.MoveNext())
						break;
					g.menuManager.addMenu(new MenuMain());
					g.status = FSMStatus.FSM_MENU;
					break;
				case FSMStatus.FSM_MENU:
					if (g.ownAdsControl != null)
						g.ownAdsControl.Update(time);
					else
						g.menuManager.Update(time);
					NetTools.checkInmenuMessages();
					GoogleTrackerManager.update();
					g.inAppManager.update();
					break;
				case FSMStatus.FSM_PLAYING:
					g.game.update(time);
					// A level that ends, beaten, lost or quit, goes back to its world's level menu
					// once the fade is done.
					if (g.endingLevel && g.fadeout >= 255)
					{
						Sound.stopDuckSound();
						g.backPressed = false;
						g.status = FSMStatus.FSM_MENU;
						g.menuManager.getCurrentMenu().gotFocusFromBack();
						if (g.advertsShown)
							g.intAdManager.maybeDisplayAd();
					}
					break;
			}
		}

		public void Draw(TordeNoTime time)
		{
			switch (g.status)
			{
				case FSMStatus.FSM_SECOND_LOAD:
					GTools.beginGuiSpriteBatch();
					MenuMain.drawBackground();
					g.ingameFont.print(g.guiSpriteBatch, g.guiWidth / 2, g.guiHeight / 2, "Loading...", PrintFlags.Centered);
					g.guiSpriteBatch.End();
					break;
				case FSMStatus.FSM_MENU:
					g.menuManager.Draw(time);
					if (g.ownAdsControl != null)
						g.ownAdsControl.Draw(time);
					break;
				case FSMStatus.FSM_PLAYING:
					g.game.draw(time);
					GTools.beginGuiSpriteBatch();
					g.dorrarenAdvertManager.draw(time, !g.advertsShown);
					g.guiSpriteBatch.End();
					break;
			}
		}

		public void OnActivated()
		{
			g.deactivated = false;
			NetThread.restartIfNotRunning();
		}

		public void OnDeactivated()
		{
			g.deactivated = true;
			GameStorage.saveData();
			GameStorage.saveNetworkThreadData();
		}

		public void OnExiting()
		{
			g.exitMode = true;
			GameStorage.saveData();
			GameStorage.saveNetworkThreadData();
		}

		public void OnDeviceReset()
		{
			if (g.status == FSMStatus.FSM_PLAYING)
				ThreadLoading.reloadLevelOnContextLost();
		}

		public void Exit()
		{
			onExit();
		}

		/// <summary>
		/// What a crash report tells of the game's state.
		/// </summary>
		public static string getCrashAppString()
		{
			return string.Format("{0} level {1} ({2}-{3})", g.status, g.currentLevel, g.currentWorld + 1, g.currentSubLevel + 1);
		}
	}
}
