/*
 * Full-screen popup whose kind is fixed by the MenuPopupType passed to the constructor.
 * drawPopupMenu paints the menu background, a dark band, centered text and two buttons, and
 * updatePopupMenu handles back and button presses. Buttons mostly set g.backPressed so that the
 * next Update does the closing. For AskRateUs, closing starts the game through g.mainFSM.initGame
 * instead of returning to the previous menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo.Gui;

namespace TordeNo.Menu
{
	class MenuPopups:Snippets.GenericMenu
	{
		private MenuPopupType menuType;

		public MenuPopups(MenuPopupType type)
		{
			this.menuType=type;
		}

		public override void Initialize()
		{
		}

		public override void Draw(TordeNoTime gameTime)
		{
			GTools.beginGuiSpriteBatch();
			drawPopupMenu(this.menuType);
			g.guiSpriteBatch.End();
		}

		public override void Update(TordeNoTime gameTime)
		{
			this.updatePopupMenu(this.menuType);
			base.Update(gameTime);
		}

		/// <summary>
		/// Returns false when it acted on back (AskRateUs only) or on a button, and true otherwise;
		/// Update ignores the result. For other types, back pops the menu and buttons are still
		/// checked in the same frame.
		/// </summary>
		public bool updatePopupMenu(MenuPopupType type)
		{
			if (g.backPressed) {
				g.backPressed=false;
				Sound.playSfx(g.sfx.menuBack, 1);
				if (type == MenuPopupType.AskRateUs) {
					g.mainFSM.initGame();
					return false;
				} else g.menuManager.back();
			}

			string buttonId;
			if (MenuGenerator.RtUpdate(out buttonId)) {
				switch(buttonId) {
					case "dismissMessage":
						g.backPressed=true;
						return false;
					case "rateGame":
						g.cfg.ratedUs=true;
						Sound.playSfx(g.sfx.soundQuack, 1f);
						GTools.rateGame();
						g.mainFSM.initGame();
						return false;
					case "unlock":
						Sound.playSfx(g.sfx.soundQuack, 1f);
						g.inAppManager.purchaseProduct("UNLOCK");
						g.backPressed=true;
						return false;
				}
			}


			return true;
		}

		public void drawPopupMenu(MenuPopupType type)
		{
			MenuGenerator.RtDraw();

			MenuMain.drawBackground();
			switch(type) {
				case MenuPopupType.AskRateUs:
				askRateUsWindowsPhone();
				break;
				case MenuPopupType.GameIsLocked:
				gameIsLocked();
				break;
			}
		}

		/// <summary>
		/// Splits on '\n', strips tabs and '\r', and draws each line dy px below the previous one.
		/// The verbatim texts start with a newline, so their first line is empty.
		/// </summary>
		private void printText(int y, int dy, string str)
		{
			string[] strList = str.Split(new char[] {'\n'});
			
			for (int t=0; t < strList.Length; t++) {
				string prin = strList[t].Replace("\t", "").Replace("\r", "");
				g.adiFont.setScale(0.5f);
				g.adiFont.print(g.guiSpriteBatch, g.guiWidth/2, y+dy*t, prin, 
					PrintFlags.Scale|PrintFlags.Centered);
			}
		}

		private void variableWidthButton(int x, int y, string id, string text)
		{
			int totalWidth = (int)g.adiFont.getTextWidth(text, PrintFlags.None);

			LongOptionsButton.drawButton(id,
					text, g.guiSpriteBatch, x, y);
		}

		/// <summary>
		/// Centers the two buttons at one quarter and three quarters of the GUI width.
		/// </summary>
		private void twoOptions(int y, string id1, string text1, string id2, string text2)
		{
			variableWidthButton(g.guiWidth/4, y, id1, text1);
			variableWidthButton(g.guiWidth*3/4, y, id2, text2);
		}

		private void okButton(int y, string id1, string text1)
		{
			variableWidthButton(g.guiWidth/2, y, id1, text1);
		}


		private void askRateUsWindowsPhone()
		{
			// A 320 px band of black at alpha 192, starting at y 90, darkens the background behind
			// the text.
			RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, 90, g.guiWidth, 320), new Color(0, 0, 0, 192), -1);

			printText(110, 2*13, 
@"
				Please, rate us!

				If you like SuperDuck, please give us a
				great rating which can allow us to bring
				you more great games like this!

				");

			twoOptions(320, "rateGame", "Rate game", "dismissMessage", "Maybe later");
		}

		private void gameIsLocked()
		{
			RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, 90, g.guiWidth, 320), new Color(0, 0, 0, 192), -1);
			printText(110, 2*13, @"
				This level can't be played with
				the demo version.

				Please unlock all the levels!
				");

			twoOptions(320, "unlock", "Unlock all levels ", "dismissMessage", "Maybe later");
		}
	}
}
