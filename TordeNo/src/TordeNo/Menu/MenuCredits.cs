/*
 * Credits screen: Draw paints a dimmed background, the header and the title, then renderOptions
 * lays out the credit rows, a hidden header button and a back button. Update reacts to the button
 * id that MenuGenerator reports. The shared g.backPressed flag carries the back action: the "back"
 * button only sets it, and the next Update consumes it, plays the back sound and pops the menu.
 * Ten taps on the header replace the credit rows with a log and ID display.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo.Gui;
using System.Linq;

namespace TordeNo.Menu
{
	class MenuCredits:Snippets.GenericMenu
	{
		public override void Initialize()
		{
		}

		/// <summary>
		/// Counts taps on the hidden "debug" button; once it reaches 10, renderOptions shows the
		/// log view instead of the credits. Nothing in this class resets it while the menu lives.
		/// </summary>
		private int debugCount=0;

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
					case "music":
					Tools.openBrowser("http://www.music-artist.example");
					break;
					case "debug":
					debugCount++;
					Sound.playSfx(g.sfx.soundQuack, 1);
					break;
				}
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Row n sits at y = 180 + n*70, so row 2 is at 320, and its text is printed 18 px lower.
		/// The button rect grows by 2 px on each side, so the hit area is slightly larger than the
		/// drawn container.
		/// </summary>
		void outputOption(string key, string text, int index)
		{
			int yOption;
			Rectangle r;
			int width = g.ui.creditsContainer.Width;
			int height = g.ui.creditsContainer.Height;

			yOption = 180+index*70;
			r = new Rectangle(g.guiWidth/2-width/2, yOption, width, height);
			g.guiSpriteBatch.Draw(g.ui.creditsContainer, r, Color.White);

			r.Inflate(2, 2);
			InvisibleButton.place(key, g.guiSpriteBatch, r, false);
			g.adiFont.setScale(0.55f);
			g.adiFont.print(g.guiSpriteBatch, (g.guiWidth/2), yOption+18, text,
				PrintFlags.Scale|PrintFlags.Centered);
		}

		void renderOptions(TordeNoTime gameTime)
		{
			MenuGenerator.RtDraw();

			// Each row is a button named by its key; only "music" is handled in Update.
			if (debugCount < 10) {
				outputOption("music", "Music: Harbor Lantern Sound", 0);
				outputOption("", "Background art: Pell Orvin", 1);
				outputOption("", "Character sprite art: Tamsin Vale", 2);
				outputOption("", "UI: Rowan Ketts", 3);
			} else {
				// Log lines are 19 px apart, starting at y 160.
				for (int t = 0; t < g.logText.Count(); t++)
					g.defaultFont.print(g.guiSpriteBatch, 40, 160+t*19, g.logText[t]);	
				g.defaultFont.print(g.guiSpriteBatch, 0, 84, 
					String.Format("ID: {0} (online {1}) vr {2}", 
						g.anonymousUserId, g.cfg.onlineID, Tools.getGameVersionString(true)));
			}
			// The hidden "debug" button lies over the header.
			InvisibleButton.place("debug", g.guiSpriteBatch, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), false);
			{
				Texture2D back=g.ui.backButton;
				Rectangle backRect=new Rectangle(g.guiWidth-back.Width-4, 8, back.Width, back.Height);
				g.guiSpriteBatch.Draw(back, backRect, Color.White);
				InvisibleButton.place("back", g.guiSpriteBatch, backRect, false);
			}
		}

		public override void Draw(TordeNoTime gt)
		{
			GTools.beginGuiSpriteBatch();
			Rectangle r=new Rectangle(0, 0, g.guiWidth, g.guiHeight);
			g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, r, new Color(64,64,64));
			g.guiSpriteBatch.Draw(g.ui.header, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), Color.White);

			g.adiFont.setScale(0.7f, 0.7f);
			g.adiFont.print(g.guiSpriteBatch, (g.guiWidth/2), 117, "CREDITS",
				PrintFlags.Scale|PrintFlags.Centered);

			renderOptions(g.tordeNoTime);
			g.guiSpriteBatch.End();
		}
	}
}
