/*
 * Options screen: renderOptions draws the labelled rows and value buttons for music, sfx and duck
 * sound, plus back and credits buttons. Update writes each pressed button's effect straight into
 * g.cfg. Music volume is also pushed to the player through Music.changeSongVolume. As in the other
 * menus, "back" only raises g.backPressed, and the following Update plays the back sound and pops
 * the menu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo.Gui;
namespace TordeNo.Menu
{
	class MenuOptions: Snippets.GenericMenu
	{
		public override void Initialize()
		{
		}

		/// <summary>
		/// Labels are indexed by row. The empty entries leave rows 2 and 3 blank apart from their
		/// separators, so DUCK SOUND lands on row 4 next to its button.
		/// </summary>
		private string[] optionList = new string[] {
			"MUSIC:",
			"SFX:",
			"",
			"",
			"DUCK SOUND:",
		};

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
					case "music":
						// Cycles 0 → 0.33 → 0.66 → 1 → 0. The thresholds sit between the steps,
						// and anything below 0.1 counts as off.
						if (g.cfg.musicVolume < 0.1f) {
							g.cfg.musicVolume = 0.33f;
						} else if (g.cfg.musicVolume < 0.35f) {
							g.cfg.musicVolume = 0.66f;
						} else if (g.cfg.musicVolume < 0.69f) {
							g.cfg.musicVolume = 1f;
						} else {
							g.cfg.musicVolume = 0;
						}
						Music.changeSongVolume();
					break;
					case "sfx":
						if (g.cfg.sfxVolume < 0.1f) {
							g.cfg.sfxVolume = 0.33f;
						} else if (g.cfg.sfxVolume < 0.35f) {
							g.cfg.sfxVolume = 0.66f;
						} else if (g.cfg.sfxVolume < 0.69f) {
							g.cfg.sfxVolume = 1f;
						} else {
							g.cfg.sfxVolume = 0;
						}
						Sound.playSfx(g.sfx.menuSelect, 1);
					break;
					case "control":
						g.cfg.controlMethod = ControlMethod.Pad;
						if (g.cfg.controlMethod == ControlMethod.Keyboard) {
							g.cfg.controlMethod = ControlMethod.InScreenControls;
						} else if (g.cfg.controlMethod == ControlMethod.InScreenControls) {
							g.cfg.controlMethod = ControlMethod.Pad;
						} else
							g.cfg.controlMethod = ControlMethod.Keyboard;
						Sound.playSfx(g.sfx.menuSelect, 1);
					break;
					case "sensitivity":
						// Cycles 0, 1, 2, 0.
						g.cfg.sensitivity = (g.cfg.sensitivity+1)%3;
						Sound.playSfx(g.sfx.menuSelect, 1);
					break;

					case "linkMusica":
						Sound.playSfx(g.sfx.menuSelect, 1);
						Tools.openBrowser("http://www.music-artist.example");
					break;
					case "flock":
						Sound.playSfx(g.sfx.menuSelect, 1);
						g.cfg.duckSound=!g.cfg.duckSound;
					break;
					case "pin":
						g.googleTracker.trackEvent("pin", "pinned_from_options", "");
						Tools.pinToStart("Super Duck", "/Background.png");
					break;
					case "credits":
						Sound.playSfx(g.sfx.menuSelect, 1);
						g.menuManager.addMenu(new MenuCredits());
					break;
					case "back":
						g.backPressed=true;
					break;
					case "restoreInapps":
						Sound.playSfx(g.sfx.menuSelect, 1);
					break;
				}
			}
			base.Update(gameTime);
		}

		/// <summary>
		/// Values under 0.01 read "OFF"; all others are truncated to a whole percent, so 0.33 shows
		/// as "33%".
		/// </summary>
		string getPercentageString(float value)
		{
			if (value < 0.01f) return "OFF";
			return String.Format("{0}%", (int)(value*100));
		}

		/// <summary>
		/// Row n sits at y = 130 + 66n, so row 4 (DUCK SOUND) is at 394.
		/// </summary>
		int getOptionYPos(int nOption)
		{
			return 130+nOption*66;
		}

		void renderOptions(TordeNoTime gameTime)
		{
			int nOption;

			MenuGenerator.RtDraw();

			int optionsContainerX = g.guiWidth/2-g.ui.optionsContainer.Width/2;
			g.guiSpriteBatch.Draw(g.ui.optionsContainer, 
				new Vector2(optionsContainerX, 104), Color.White);

			// Each label sits 32 px inside the container, with its separator 36 px below.
			for (nOption=0; nOption < optionList.Count(); nOption++) {
				int yOption = getOptionYPos(nOption);
				g.adiFont.setScale(0.55f, 0.6f);
				g.adiFont.print(g.guiSpriteBatch, optionsContainerX+32, yOption, optionList[nOption],
					PrintFlags.Scale);
				g.guiSpriteBatch.Draw(g.ui.optionsMenuSeparator, new Vector2(optionsContainerX+32, 
					yOption+36), Color.White);
			}

			// Each value button is placed 10 px above its row's y.
			SmallOptionsButton.drawButton("music", 
				getPercentageString(g.cfg.musicVolume), 
				g.guiSpriteBatch, 
				430, getOptionYPos(0)-10);
			SmallOptionsButton.drawButton("sfx",
				getPercentageString(g.cfg.sfxVolume), 
				g.guiSpriteBatch, 
				430,
				getOptionYPos(1)-10);

			SmallOptionsButton.drawButton("flock",
				g.cfg.duckSound ? "YES" : "NO", 
				g.guiSpriteBatch, 480,
				getOptionYPos(4)-10);

			// The back button sits in the bottom-left corner, 8 px above the bottom edge.
			Texture2D back=g.ui.backButton;
			Rectangle backRect=new Rectangle(16, g.guiHeight-back.Height-8, back.Width,
				back.Height);
			g.guiSpriteBatch.Draw(back, backRect, Color.White);
			InvisibleButton.place("back", g.guiSpriteBatch, backRect, false);

			{
				string creditsString="CREDITS";
				LongOptionsButton.drawButton("credits",
					creditsString, g.guiSpriteBatch, 
					g.guiWidth-120, 26);
			}
		}

		public override void Draw(TordeNoTime gt)
		{
			GTools.beginGuiSpriteBatch();
			Rectangle r=new Rectangle(0, 0, g.guiWidth, g.guiHeight);
			g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, r, new Color(64,64,64));
			renderOptions(g.tordeNoTime);
			g.guiSpriteBatch.End();
		}
	}
}
