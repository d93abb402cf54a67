using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using TordeNo.Gui;

namespace TordeNo
{
	/// <summary>
	/// The menu over a level: a pause button, and once paused resume, restart, quit to the level
	/// menu, and SOLUTION, which spends a hint and replays the level's recorded solution.
	/// </summary>
	static class IngameMenu
	{
		static string notice = null;

		static Rectangle pauseButtonPlace
		{
			get { return new Rectangle(16, 16, 64, 48); }
		}

		public static void update(TordeNoTime gameTime)
		{
			if (g.endingLevel)
				return;
			if (!g.pauseMode)
			{
				// Back or a tap on the pause button pauses; the pad's X, which picks a menu option, jumps while playing.
				bool tapped = false;
				foreach (GestureSample ges in GestureManager.gestureList)
					tapped |= ges.GestureType == GestureType.Tap && pauseButtonPlace.Contains(ges.Position);
				if (g.backPressed || tapped)
				{
					g.backPressed = false;
					g.pauseMode = true;
					notice = null;
				}
				return;
			}
			string option = null;
			bool chosen = MenuGenerator.RtUpdate(out option);
			if (g.backPressed)
			{
				g.backPressed = false;
				option = "resume";
				chosen = true;
			}
			if (!chosen)
				return;
			switch (option)
			{
				case "resume":
					g.pauseMode = false;
					break;
				case "restart":
					ThreadLoading.instance.gameLoadLevelContent(g.currentLevel);
					break;
				case "quit":
					// MainFSM takes a level that is ending with the fade done back to the menus.
					g.pauseMode = false;
					g.endingLevel = true;
					g.fadeout = 255;
					break;
				case "solution":
					showSolution();
					break;
			}
			Sound.playSfx(g.sfx.menuSelect);
		}

		/// <summary>
		/// A level already bought costs nothing again; otherwise one hint is spent, and only when
		/// the level has a solution to play.
		/// </summary>
		static void showSolution()
		{
			int level = g.currentLevel;
			bool bought = GTools.isLevelSolutionPurchased(level);
			if (!bought && GTools.getRemainingHints() <= 0)
			{
				notice = "NO HINTS LEFT";
				return;
			}
			ThreadLoading.instance.gameLoadLevelContent(level);
			if (!ReplayHelper.loadFromFile())
			{
				g.pauseMode = true;
				notice = "NO SOLUTION FOR THIS LEVEL";
				return;
			}
			if (!bought)
			{
				GTools.purchaseLevelSolution(level);
				GameStorage.saveData();
			}
			ReplayHelper.startReplay();
		}

		public static void draw(TordeNoTime gameTime)
		{
			if (g.endingLevel)
				return;
			if (!g.pauseMode)
			{
				DefaultButton.drawButton("pause", "II", g.guiSpriteBatch, pauseButtonPlace.X, pauseButtonPlace.Y, null, new Color(0, 0, 0, 160), null, pauseButtonPlace.Width);
				return;
			}
			RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, 0, g.guiWidth, g.guiHeight), new Color(0, 0, 0, 160), -1f);
			g.ingameFont.print(g.guiSpriteBatch, g.guiWidth / 2, 100, "PAUSE", PrintFlags.Centered);
			string[] ids = { "resume", "restart", "quit", "solution" };
			string[] texts = { "RESUME", "RESTART", "QUIT", string.Format("SOLUTION ({0} HINTS)", GTools.getRemainingHints()) };
			for (int i = 0; i < ids.Length; i++)
				DefaultButton.drawButton(ids[i], texts[i], g.guiSpriteBatch, g.guiWidth / 2, 170 + i * 60, null, new Color(40, 40, 90), null, 360, true);
			if (notice != null)
				g.ingameFont.print(g.guiSpriteBatch, g.guiWidth / 2, 420, notice, PrintFlags.Centered);
		}
	}
}
