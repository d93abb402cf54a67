/*
 * Shows the eight sublevels of the current world as a 4x2 grid of thumbnail buttons and starts the
 * chosen one. Initialize loads one thumbnail per slot, and Draw renders the background, header and
 * grid through renderOptions. renderOptions places named invisible buttons, and Update receives
 * those names back from MenuGenerator.RtUpdate. Update turns a "levN" name into g.currentSubLevel,
 * rejects locked levels, sends players who have not purchased the game past the free range to a
 * popup, and otherwise starts the game through g.mainFSM. The "back" option only sets
 * g.backPressed, so the menu closes on the next Update.
 */
using Snippets;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TordeNo.Gui;

namespace TordeNo.Menu
{
    class MenuSelectSublevel : GenericMenu
    {
        #region vars
        /// <summary>
        /// One thumbnail per sublevel slot, indexed 0 to 7 like the lev0 to lev7 buttons.
        /// </summary>
        Texture2D[] sublevelImages;
        #endregion
        #region methods
        public override void Initialize()
        {
            sublevelImages = new Texture2D[8];
            for (int n = 0; n < 8; n++) {
                //Load the thumbnail pics.
                int realLevel = g.mainFSM.getRealLevel(g.currentWorld, n);
                
                string lvname = string.Format("Content/thumbs/thumb{0}.jpg", realLevel);
                sublevelImages[n] = Snippets.Tools.safeLoadRawTexture2D(lvname);
            }
            // Start with the first sublevel highlighted.
            MenuPadControl.setSelectedOption("lev0", false);
        }

        public override void gotFocusFromBack()
        {
            // Reset the highlight to the first sublevel whenever this menu is returned to.
            MenuPadControl.setSelectedOption("lev0", false);
            base.gotFocusFromBack();
        }
        public override void Update(TordeNoTime gameTime)
        {
            // This check runs first, so a "back" option set further down in the previous frame
            // takes effect here.
            if(g.backPressed) {
                g.backPressed = false;
                Sound.playSfx(g.sfx.menuBack);
                g.menuManager.back();
            }

            string option;
            if(MenuGenerator.RtUpdate(out option)) {
                switch(option) {
                case "back":
                    g.backPressed = true;
                    break;
                }

                // Button names are lev0 to lev7, and Substring(3) keeps the digits, so "lev6"
                // gives sublevel 6.
                if(option.StartsWith("lev")) {
                    g.currentSubLevel = cpp.atoi(option.Substring(3));
                    if(GTools.isLevelLocked(g.currentWorld, g.currentSubLevel)) {
                        Sound.playSfx(g.sfx.menuBack);
                    } else {
                        // Levels are counted across worlds at 8 per world, and only indexes 0 to 4
                        // pass without a purchase. For example, world 0 sublevel 5 gives 5 and
                        // world 1 sublevel 0 gives 8, and both need g.cfg.gamePurchased.
                        if(g.currentWorld * 8 + g.currentSubLevel > 4)
                        if(!g.cfg.gamePurchased) {
                            g.menuManager.addMenu(new MenuPopups(MenuPopupType.GameIsLocked));

                            // Returning here skips base.Update for this frame once the popup is
                            // added.
                            return;
                        }

                        Sound.playSfx(g.sfx.menuSelect);
                        g.mainFSM.initGame();
                    }
                }
            }

            base.Update(gameTime);
        }

        private Point getOptionPosition(int nOption)
        {

            //Position of our 4x2 arranged thumbnail pics.
            int x, y;
            int xBorder = 180;

            int totWidth = 3*xBorder+g.ui.levelButton.Width;
            // Columns sit xBorder apart and the row of four is centred. With a guiWidth of 800 and
            // a 160-wide button, totWidth is 700, so option 5 (column 1, row 1) lands at x
            // 50+180=230, y 175+140=315.
            x = (g.guiWidth - totWidth) / 2 + (nOption % 4) * xBorder;
            y = 175 + (nOption / 4) * 140;

            return new Point(x, y);
        }

        private void renderOptions(TordeNoTime gameTime)
        {
            int lev = 0;
            Microsoft.Xna.Framework.Point pos;
            Texture2D button = g.ui.levelButton;

            Rectangle rect, rc;

            MenuGenerator.RtDraw();

            for(lev = 0; lev < 8; lev++) {
                Color clrTransparent = Color.White;

                bool isLocked = GTools.isLevelLocked(g.currentWorld, lev);
                // Locked levels tint the container and thumbnail gray, while the button frame
                // stays white.
                if(isLocked) clrTransparent = new Color(128, 128, 128);

                pos = getOptionPosition(lev); //Get box and text position.
                rect = new Rectangle(pos.X, pos.Y, button.Width, button.Height);

                //Draw button background.
                g.guiSpriteBatch.Draw(button, rect,
                        Color.White
                        );

                rc = new Rectangle(pos.X + 22, pos.Y + 32, g.ui.thumbContainer.Width, g.ui.thumbContainer.Height);
                g.guiSpriteBatch.Draw(g.ui.thumbContainer, rc, clrTransparent);

                // The thumbnail is inset 3 px on each side inside its container.
                rc = new Rectangle(pos.X + 22 + 3, pos.Y + 32 + 3, g.ui.thumbContainer.Width - 6, g.ui.thumbContainer.Height - 6);
                g.guiSpriteBatch.Draw(sublevelImages[lev], rc, clrTransparent);

                string buttonName = string.Format("lev{0}", lev);
                string levelName = string.Format("LEVEL {0}-{1}", g.currentWorld + 1, lev + 1);

                // The name given here is the option string that Update receives when this
                // rectangle is chosen.
                InvisibleButton.place(buttonName, g.guiSpriteBatch, rect, false);

                g.adiFont.setScale(0.4f, 0.4f);
                int originalLetterSpace = g.adiFont.interletterSpace;
                // The title is centred horizontally on the button, 15 px below its top.
                g.adiFont.print(g.guiSpriteBatch, pos.X + button.Width / 2, pos.Y + 15, levelName, PrintFlags.hCenter | PrintFlags.vCenter);

                if(isLocked)
                    g.guiSpriteBatch.Draw(g.ui.levelLock,
                        new Rectangle(pos.X + 54, pos.Y + 32, g.ui.levelLock.Width, g.ui.levelLock.Height), Color.White);
            }


            button = g.ui.backButton;
            // The back button sits in the top right corner, 4 px from the edge.
            rect = new Rectangle(g.guiWidth - button.Width - 4, 8, button.Width, button.Height);
            g.guiSpriteBatch.Draw(button, rect, Color.White);
            InvisibleButton.place("back", g.guiSpriteBatch, rect, false);
        }

        public override void Draw(TordeNoTime gt)
        {
            // Everything up to End draws into one GUI sprite batch, so renderOptions must be
            // called inside it.
            GTools.beginGuiSpriteBatch();

            Rectangle backgroundRect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, backgroundRect, Color.Gray);

            g.guiSpriteBatch.Draw(g.ui.header,
                new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), Color.White);

            g.adiFont.setScale(0.7f, 0.7f);
            g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 117, string.Format("LEVEL {0}",g.currentWorld+1), PrintFlags.hCenter | PrintFlags.vCenter);
            renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
        }


        public MenuSelectSublevel()
        {
        }
        #endregion
    }
}
