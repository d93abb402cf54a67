/*
 * Main menu: Draw paints the background and a column of buttons. Update routes each pressed button
 * id to a select sound plus a new menu pushed on g.menuManager, to an in-app purchase, or to the
 * shared back flag. Initialize and gotFocusFromBack both stop the duck sound and put the pad
 * selection on "play". The static drawMenuPad draws a pulsing bracket frame around the pad's
 * current position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo;
using Microsoft.Xna.Framework.Audio;
using TordeNo.Gui;

namespace TordeNo.Menu
{
	class MenuMain:Snippets.GenericMenu
	{
		public override void Initialize()
		{
			{
				Sound.stopDuckSound();
			}
			MenuPadControl.setSelectedOption("play", true);
		}

		public override void gotFocusFromBack()
		{
			Sound.stopDuckSound();
			MenuPadControl.setSelectedOption("play", false);
			base.gotFocusFromBack();
		}

		/// <summary>
		/// True only when at least 8 levels are beaten, the game is not yet rated, at least 3
		/// sessions have run and the player has not been asked before.
		/// </summary>
		bool canAskPlayerToRate()
		{
			if (g.progress.beatenLevels < 8) return false;
			if (g.cfg.ratedUs) return false;
			if (g.cfg.sessions < 3) return false;
			if (g.cfg.askedToRate) return false;
			return true;
		}

		void handleEndOfGame()
		{
		}

		/// <summary>
		/// "back" and "exit" only set g.backPressed, and the top of the next Update consumes it.
		/// </summary>
		public override void Update(TordeNoTime gameTime)
		{
			if (g.backPressed) {
				g.backPressed=false;
				handleEndOfGame();
			}

			string buttonId;
			if (MenuGenerator.RtUpdate(out buttonId)) {
				switch(buttonId) {
					case "play":
						Sound.playSfx(g.sfx.menuSelect, 1);
						g.menuManager.addMenu(new MenuSelectLevel());
					break;
					case "removeAds":
						Sound.playSfx(g.sfx.menuSelect, 1);
						g.menuManager.addMenu(new MenuStore());
					break;
					case "options":
						Sound.playSfx(g.sfx.menuSelect, 1);
						g.menuManager.addMenu(new MenuOptions());
					break;
					case "credits":
						Sound.playSfx(g.sfx.menuSelect, 1);
						g.menuManager.addMenu(new MenuCredits());
					break;
					case "ourGames":
						Sound.playSfx(g.sfx.menuSelect, 1);
						Tools.openOurGames(8, g.cfg.onlineID);
					break;
					case "back":
						g.backPressed=true;
					break;
					case "exit":
						g.backPressed=true;
					break;
					case "unlockGame":
						g.inAppManager.purchaseProduct("UNLOCK");
					break;
				}
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// True once more than 16 levels are beaten and the game is unrated; renderOptions
		/// overwrites the result with false.
		/// </summary>
		bool mustShowRate()
		{
			bool condition=false;
			if ((g.progress.beatenLevels > 16) &&
				(!g.cfg.ratedUs)) condition=true;
			return condition;
		}

		/// <summary>
		/// Buttons stack 82 px apart from y 145: PLAY at 145, OPTIONS at 227, the third slot at 309
		/// and REMOVE ADS at 391. The third slot is UNLOCK GAME until g.cfg.gamePurchased is set,
		/// then CREDITS, because showRate is forced to false.
		/// </summary>
		void renderOptions(TordeNoTime gameTime)
		{
			int i = 0, width=82;
			int firstButton = 145;
			bool showExtraGames=true;
			bool showUnlockGame=false;
			bool showRate=this.mustShowRate();
			float buttonSpacing;

			showExtraGames=false;
			showRate=false;
			showUnlockGame=true;
			if (g.cfg.gamePurchased)
				showUnlockGame=false;

			// Buttons.
			buttonSpacing = 4;
			// The container height scales with the button count out of 4: the four buttons, REMOVE
			// ADS among them, draw it at full height.
			if (showExtraGames) buttonSpacing=5f;

			// The container starts 12 px above the first button. With buttonSpacing 4 its height
			// is the texture height; with 5 it is 5/4 of that height.
			int heightAboveTop = 12;
			g.guiSpriteBatch.Draw(g.ui.mainMenuContainer, 
				new Rectangle(g.guiWidth/2 - g.ui.mainMenuContainer.Width/2, 
					firstButton-heightAboveTop, 
					g.ui.mainMenuContainer.Width, 
					(int)(g.ui.mainMenuContainer.Height*buttonSpacing/4f)), 
				Color.White);

			AdiButton1.drawButton("play", "PLAY", g.guiSpriteBatch, 
				g.guiWidth/2, firstButton + i++*width);

			AdiButton1.drawButton("options", "OPTIONS", g.guiSpriteBatch, 
				g.guiWidth/2, firstButton + i++*width);

			if (showUnlockGame)
				AdiButton1.drawButton("unlockGame", 
					"UNLOCK GAME", g.guiSpriteBatch, 
					g.guiWidth/2, firstButton + i++*width);
			else if (showRate)
				AdiButton1.drawButton("rateUs", 
					"RATE GAME", g.guiSpriteBatch, 
					g.guiWidth/2, firstButton + i++*width);
			else
				AdiButton1.drawButton("credits", 
					"CREDITS", g.guiSpriteBatch, 
					g.guiWidth/2, firstButton + i++*width);

			if (showExtraGames)
				AdiButton1.drawButton("ourGames", "OUR GAMES", g.guiSpriteBatch, 
					g.guiWidth/2, firstButton + i++*width);

			// The way into the store (MenuStore), below the other buttons.
			AdiButton1.drawButton("removeAds", "REMOVE ADS", g.guiSpriteBatch,
				g.guiWidth/2, firstButton + i++*width);
		}

		/// <summary>
		/// Draws nothing while the background image is null.
		/// </summary>
		public static void drawBackground()
		{
			if (g.img.backgroundMenuImage == null) return;
			Rectangle r=new Rectangle(0, 0, g.guiWidth, g.guiHeight);
			g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, r, Color.White);
		}

		public override void Draw(Snippets.TordeNoTime gt)
		{
			MenuGenerator.RtDraw();
			GTools.beginGuiSpriteBatch();
			drawBackground();
			renderOptions(g.tordeNoTime);
			g.guiSpriteBatch.End();
		}

		/// <summary>
		/// Pass false when a sprite batch has already begun, so the pad draws inside it.
		/// </summary>
		public static void drawMenuPad(bool beginEndSpriteBatch=true)
		{
			int width = 37, height = 37;
			Rectangle r;

			if (beginEndSpriteBatch) GTools.beginGuiSpriteBatch();
			{
				Rectangle padPos=MenuPadControl.getMenuPadPosition();

				// The sine of time/150 ms drives the pulse, so the frame grows and shrinks by up
				// to 8 px on each side.
				float sinr = (float)Math.Sin(g.tordeNoTime.totalMilis/150f);

				int distanceFromCenter = (int)(sinr*8);

				padPos.Inflate(distanceFromCenter, distanceFromCenter);

				// Keeps the frame at least 56 px tall and centered: a 40 px frame becomes 56 px
				// and moves up 8 px.
				if (padPos.Height < 56) {
					int dYAdd = 56-padPos.Height;
					padPos.Height = 56;
					padPos.Y -= dYAdd/2;
				}

				// Alpha follows -sinr*128, so the fill is strongest (128) when the frame is at its
				// smallest.
				RectangleDrawer.draw(g.guiSpriteBatch, padPos, 
					new Color(0,0,255, (int)(-sinr*128)), -1);

				// The four 37x37 corners use the whole bracket texture, mirrored per corner:
				// top-left as is, top-right flipped horizontally, bottom-right flipped both ways,
				// bottom-left flipped vertically.
				Rectangle bs=new Rectangle(0, 0, g.ui.bracket.Width, g.ui.bracket.Height);
				r=new Rectangle(padPos.X, padPos.Y, width, height);
				g.guiSpriteBatch.Draw(g.ui.bracket, r, bs, Color.White);
				r=new Rectangle(padPos.X+padPos.Width-width, padPos.Y, width, height);
				g.guiSpriteBatch.Draw(g.ui.bracket, r, bs, Color.White, 0, Vector2.Zero, 
					SpriteEffects.FlipHorizontally, 1);
				r=new Rectangle(padPos.X+padPos.Width-width, padPos.Y+padPos.Height-height, 
					width, height);
				g.guiSpriteBatch.Draw(g.ui.bracket, r, bs, Color.White, 0, Vector2.Zero, 
					SpriteEffects.FlipHorizontally|SpriteEffects.FlipVertically, 1);
				r=new Rectangle(padPos.X, padPos.Y+padPos.Height-height, 
					width, height);
				g.guiSpriteBatch.Draw(g.ui.bracket, r, bs, Color.White, 0, Vector2.Zero, 
					SpriteEffects.FlipVertically, 1);
			}
			if (beginEndSpriteBatch) g.guiSpriteBatch.End();
		}
	}
}
