/*
 * Sells hint packs: the screen shows the remaining hints and one row per product, and picking a
 * row starts an in-app purchase and leaves the menu. Draw renders the backdrop and calls
 * renderOptions, which places invisible buttons named hint5, infinite and back. Update receives
 * those names from MenuGenerator.RtUpdate. A purchase, like the back option, only sets
 * g.backPressed, which the check at the top of the next Update turns into a return to the previous
 * menu.
 */
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TordeNo.Gui;

namespace TordeNo.Menu
{
    class MenuStore : GenericMenu
    {
        #region vars
        /// <summary>
        /// When true, the advert note, the hint count and both product rows are not drawn, leaving
        /// only the back button.
        /// </summary>
        bool blockPrintRemainingHints = false;
        #endregion

        #region methods

        public override void Initialize()
        {
        }

        public override void Update(TordeNoTime gameTime)
        {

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

                case "hint5":
                    Sound.playSfx(g.sfx.menuSelect);
                    // Null means no product of that kind can be bought now; in that case nothing
                    // is purchased and the menu stays open.
                    string productHint5 = g.inAppManager.getFirstAvailableOf("hint5");
                    if(productHint5 != null) {
                        g.inAppManager.purchaseProduct(productHint5);
                        g.backPressed = true;
                    }
                    break;

                case "infinite":
                    Sound.playSfx(g.sfx.menuSelect);
                    string productInfinite = g.inAppManager.getFirstAvailableOf("hintInf");
                    if(productInfinite != null) {
                        g.inAppManager.purchaseProduct(productInfinite);
                        g.backPressed = true;
                    }
                    break;
                }
            }

            base.Update(gameTime);

        }

        void outputOption(string key, string text, int index)
        {
            int y, width, height;
            Rectangle rect;

            width = g.ui.creditsContainer.Width;
            height = g.ui.creditsContainer.Height;

            // Rows start at y 190 and are 65 px apart, so index 1 sits at y 255.
            y = 190 + index * 65;
            rect = new Rectangle(g.guiWidth / 2 - width / 2, y, width, height);

            g.guiSpriteBatch.Draw(g.ui.creditsContainer, rect, Color.White);
            // The click area grows 2 px on every side, so it is 4 px wider and taller than the
            // drawn container.
            rect.Inflate(2, 2);

            InvisibleButton.place(key, g.guiSpriteBatch, rect, false);

            g.adiFont.setScale(0.55f);
            g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, y + 18, text, PrintFlags.hCenter | PrintFlags.vCenter);
        }

        private void renderOptions(TordeNoTime gameTime)
        {
            Rectangle rect;

            MenuGenerator.RtDraw();

            if(!blockPrintRemainingHints) {
                g.adiFont.setScale(0.6f);
                g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 110, "All purchases remove adverts", PrintFlags.hCenter | PrintFlags.vCenter);

                g.adiFont.print(g.guiSpriteBatch, g.guiWidth / 2, 150, "Available hints: " + GTools.getRemainingHints(),
                    PrintFlags.hCenter | PrintFlags.vCenter);

                // The five-hint row is drawn only when that product is available, while the
                // infinite row always sits at index 1, so index 0 stays empty otherwise.
                if(g.inAppManager.isInAppAvailable("hint5"))
                    outputOption("hint5", "GET 5 HINTS:   0.99$", 0);
                outputOption("infinite", "GET INFINITE HINTS:   2.99$", 1);
            }
            Texture2D button = g.ui.backButton;
            // The back button sits in the bottom left corner, 16 px in from the side and 8 px up
            // from the bottom.
            rect = new Rectangle(16, g.guiHeight - button.Height - 8, button.Width, button.Height);
            g.guiSpriteBatch.Draw(button, rect, Color.White);
            InvisibleButton.place("back", g.guiSpriteBatch, rect, false);

        }

        public override void Draw(TordeNoTime gt)
        {
            GTools.beginGuiSpriteBatch();

            //Render backdrop
            Rectangle backgroundRect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, backgroundRect, new Color(128, 128, 128));
            renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
        }

        #endregion
    }
}
