/*
 * Level picker: renderOptions draws seven numbered world buttons in a four-column grid with lock
 * icons, and Update opens MenuSelectSublevel for an unlocked world. Initialize and
 * gotFocusFromBack both put the pad selection on the button for g.currentWorld. The lock rule,
 * where world i needs i*8 beaten levels, is applied in both Update and renderOptions and must stay
 * the same in both.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo.Gui;

namespace TordeNo.Menu
{
	class MenuSelectLevel:Snippets.GenericMenu
	{
		public override void Initialize()
		{
			MenuPadControl.setSelectedOption("world"+g.currentWorld, false);
		}

		public override void gotFocusFromBack()
		{
			MenuPadControl.setSelectedOption("world"+g.currentWorld, false);
			base.gotFocusFromBack();
		}


		public override void Update(TordeNoTime gameTime)
		{
			if (g.backPressed) {
				g.backPressed=false;
				Sound.playSfx(g.sfx.menuBack, 1);
				g.menuManager.back();
			}

			string buttonId;
			if (MenuGenerator.RtUpdate(out buttonId)) {
				switch (buttonId) {
					case "back":
						g.backPressed=true;
					break;
				}
				// Button ids are "world" plus the index, so Substring(5) yields the index:
				// "world3" gives 3. g.currentWorld is set even when the world is locked.
				if (buttonId.StartsWith("world")) {
					g.currentWorld = cpp.atoi(buttonId.Substring(5));
					// With 8 levels beaten, worlds 0 and 1 open, while world 2 (which needs 16)
					// only plays the back sound.
					if (g.currentWorld*8 > g.progress.beatenLevels) {
						Sound.playSfx(g.sfx.menuBack, 1);
					} else {
						Sound.playSfx(g.sfx.menuSelect, 1);
						g.menuManager.addMenu(new MenuSelectSublevel());
					}
				}
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Four columns and rows are each 120 px apart, with rows starting at y 200. The block is
		/// centered on the worldButton width plus three gaps, then shifted 32 px right. Option 5
		/// falls in column 1 of row 1, at y 320.
		/// </summary>
		Point getOptionPosition(int nOption)
		{
			int px, py;
			int movement=120;
			int steps=g.ui.worldButton.Width + movement*3;
			px = (int)((g.guiWidth-steps)/2+(nOption%4)*movement+32);
			py = (int)(200+(nOption/4)*120);
			return new Point(px, py);
		}

		void renderOptions(TordeNoTime gameTime)
		{
			int i;

			Texture2D worldButton = g.ui.worldButton;

			MenuGenerator.RtDraw();

			for (i = 0; i < 7; i++) {
				Point wp = getOptionPosition(i);

				Rectangle r = new Rectangle(wp.X, wp.Y, worldButton.Width, worldButton.Height);
				g.guiSpriteBatch.Draw(worldButton, r, Color.White);
				string level=String.Format("world{0}", i);
				string sl=String.Format("{0}", i+1);

				bool locked=false;
				if (i*8 > g.progress.beatenLevels)
					locked=true;

				InvisibleButton.place(level, g.guiSpriteBatch, r, false);
				g.adiFont.print(g.guiSpriteBatch, r.X+r.Width/2, r.Y+26, sl, PrintFlags.Centered);
				if (locked)
					g.guiSpriteBatch.Draw(g.ui.levelLock, new Rectangle(wp.X+24,
						wp.Y+8, g.ui.levelLock.Width, g.ui.levelLock.Height), Color.White);
			}

			Texture2D back=g.ui.backButton;
			Rectangle backRect=new Rectangle(g.guiWidth-back.Width-4, 8, back.Width,
				back.Height);
			g.guiSpriteBatch.Draw(back, backRect, Color.White);
			InvisibleButton.place("back", g.guiSpriteBatch, backRect, false);
		}

		public override void Draw(TordeNoTime gt)
		{
			GTools.beginGuiSpriteBatch();
			Rectangle r=new Rectangle(0, 0, g.guiWidth, g.guiHeight);
			g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, r, Color.Gray);

			g.guiSpriteBatch.Draw(g.ui.header, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), 
				Color.White);

			g.adiFont.setScale(0.7f, 0.7f);
			g.adiFont.print(g.guiSpriteBatch, (g.guiWidth/2), 117, "SELECT LEVEL",
				PrintFlags.Scale|PrintFlags.Centered);

			renderOptions(g.tordeNoTime);

			g.guiSpriteBatch.End();
		}
	}
}
