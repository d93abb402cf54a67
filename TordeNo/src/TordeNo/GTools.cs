/*
 * Static helpers used by menus and gameplay. Hint counting and level locking read the config and
 * progress held in g. The coordinate converters map between the fixed GUI space and the screen.
 * The begin methods open g's GUI and game sprite batches with a scale matrix, so callers can draw
 * in GUI or game units. As SpriteBatch requires, each batch opened here must be ended by the
 * caller before it is begun again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace TordeNo {
	class GTools {
		public static int getRemainingHints() {
			if (g.cfg.purchasedLevelList == null)
				g.cfg.purchasedLevelList = new List<int>();

			// Each purchased level uses up one hint, so the count is granted hints minus
			// purchases. For example, 3 game hints plus 2 bought with 4 purchases leaves 1. A
			// level added twice is counted twice.
			int remainingHints = g.cfg.gameHints + g.cfg.boughtHints - g.cfg.purchasedLevelList.Count();
			return remainingHints;
		}

		// purchase Level Solution, obtain one hint

		public static void purchaseLevelSolution(int level) {
			if (g.cfg.purchasedLevelList == null)
				g.cfg.purchasedLevelList = new List<int>();
			g.cfg.purchasedLevelList.Add(level);
		}

		// ask if we've purchased a level solution

		public static bool isLevelSolutionPurchased(int level) {
			return (g.cfg.purchasedLevelList.Contains(level));
		}

		// determines if a level is locked

		public static bool isLevelLocked(int world, int sublevel) {
			// Levels are numbered eight per world. World 2, sublevel 3 gives (2<<3)+3 = 19, which
			// stays locked while beatenLevels is below 19; a level equal to beatenLevels is open.
			int absLevel = (world << 3) + sublevel;
			if (absLevel > g.progress.beatenLevels) {
				return true;
			}

			return false;
		}

		/**
		 * ASK TO RATE
		 * */
		public static void rateGame() {
		}

		private static void asyncTakeMeToRate(IAsyncResult r) { }

		public static bool askToRate() {
			return true;
		}

		/**
		 * ASK TO PIN
		 * */
		private static void asyncTakeMeToPin(IAsyncResult r) { }

		public static bool askToPin() {
			return true;
		}

		/*
		 * GuiToScreen
		 * */
		public static Vector2 guiToScreen(Vector2 gui) {
			// Each axis is scaled by screen size over GUI size. With a GUI width of 400 and a
			// screen width of 800, x = 100 maps to 200.
			return new Vector2(
				  gui.X * g.screenWidth / g.guiWidth,
				  gui.Y * g.screenHeight / g.guiHeight
				);
		}

		/*
			  * ScreenToGui
			  * */
		public static Vector2 screenToGui(Vector2 screen) {
			return new Vector2(
				  screen.X * g.guiWidth / g.screenWidth,
				  screen.Y * g.guiHeight / g.screenHeight
				);
		}

		/*
		   * GuiToScreen(Rectangle)
		   * */
		public static Rectangle guiToScreen(Rectangle gui) {
			Vector2 src, dst;
			src = guiToScreen(new Vector2(gui.X, gui.Y));
			dst = guiToScreen(new Vector2(gui.X + gui.Width, gui.Y + gui.Height));
			// Both corners are converted and the size is taken from their difference, so width and
			// height follow the truncated far corner rather than a separately scaled size.
			return new Rectangle((int)src.X, (int)src.Y, (int)(dst.X - src.X), (int)(dst.Y - src.Y));
		}

		/*
		 * BeginGuiSpriteBatch
		 * */
		public static void beginGuiSpriteBatch() {
			beginGuiSpriteBatch(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
		}

		public static void beginGuiSpriteBatch(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState) {
			// The scale maps GUI units onto the last viewport with separate x and y factors, so
			// GUI drawing stretches to fill it even when the aspect ratios differ.
			Matrix mat = Matrix.Identity;

			// apply zoom
			mat *= Matrix.CreateScale(new Vector3((float)g.lastViewport.Width / g.guiWidth, (float)g.lastViewport.Height / g.guiHeight, 1));

			g.guiSpriteBatch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null, mat);
		}

		public static void beginGameSpriteBatch(RasterizerState customRasterizerState = null, SamplerState customSamplerState = null) {
			if (customRasterizerState == null)
				customRasterizerState = RasterizerState.CullNone;

			// Game drawing uses one uniform factor, taken from width only and multiplied by
			// g.zoom. For example, screenWidth 1280 over gameWidth 640 at zoom 1 scales both axes
			// by 2.
			float screenZoom = (float)g.screenWidth / g.gameWidth;

			Matrix mat = Matrix.Identity;
			mat *= Matrix.CreateScale(g.zoom * screenZoom); // apply zoom

			// Point sampling is the default, and the Begin below uses DepthStencilState.Default,
			// unlike the GUI batch which uses None.
			SamplerState sampleState = SamplerState.PointClamp;
			if (customSamplerState != null)
				sampleState = customSamplerState;
			g.gameSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, sampleState, DepthStencilState.Default, customRasterizerState, null, mat);
		}
	}
}
