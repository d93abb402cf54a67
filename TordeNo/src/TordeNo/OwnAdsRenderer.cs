/*
 * Concrete own-ad screen. startDisplayAd builds one, which counts another shown ad, and stores it
 * in g.ownAdsControl; dismissAd clears that reference. Draw opens the GUI sprite batch and draws
 * the menu background and generated menu. It then draws a dim overlay, the ad image and the named
 * buttons that the base Update dispatches on, and closes the batch.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using TordeNo.Menu;

using Snippets;
using Microsoft.Xna.Framework;

namespace TordeNo
{
    class OwnAdsRenderer : Snippets.OwnAdsControlHelper
    {
        /// <summary>
        /// Limits the crash report to one per renderer instance.
        /// </summary>
        private bool dummySentException = false;

        public OwnAdsRenderer(Snippets.AdElement ad, bool _isExitAd)
        {
            this.ad = ad;
            this.isExitAd = _isExitAd;
            OwnAdsControlHelper.adShownCount++;
        }

        protected override void playBackSound()
        {
            Sound.playSfx(Sound.back, 1.0f);
        }

        public static OwnAdsRenderer startDisplayAd(Snippets.AdElement ad, bool isExitAd)
        {
            OwnAdsRenderer rendr = new OwnAdsRenderer(ad, isExitAd);
            g.ownAdsControl = rendr;
            return rendr;
        }

        protected override void dismissAd()
        {
            g.ownAdsControl = null;
        }

        void renderOptions(TordeNoTime gameTime)
        {
            // Buttons are stacked delta pixels apart from buttonY: 140, 240 and 340.
            const int delta = 100;
            int buttonY = 140;
            try
            {
                RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, 0, g.guiWidth, g.guiHeight),
                    new Color(0, 0, 0, 128), -1.0f);

                Rectangle controls = new Rectangle(0, 80, g.guiWidth, g.guiHeight - 56);
                // The ad image doubles as an invisible "try" button, so tapping it acts like TRY
                // FREE GAME.
                if (ad.tex != null)
                {
                    controls = new Rectangle(34, 99, 362, 362);
                    g.guiSpriteBatch.Draw(ad.tex, controls, Color.White);
                    TordeNo.Gui.InvisibleButton.place("try", g.guiSpriteBatch, controls, false);
                }

                // Buttons sit at three quarters of the GUI width, minus 5.
                int bx = g.guiWidth * 3 / 4 - 5;

                TordeNo.Gui.AdiButton1.drawButton("try", "TRY FREE GAME", g.guiSpriteBatch, bx, buttonY);
                TordeNo.Gui.AdiButton1.drawButton("moreGames", "MORE GAMES", g.guiSpriteBatch, bx, buttonY + delta);

                // Exit ads show "exit" in place of "back", which the base Update handles
                // differently.
                if (!this.isExitAd)
                    TordeNo.Gui.AdiButton1.drawButton("back", "NO, THANKS", g.guiSpriteBatch, bx, buttonY + delta * 2);
                else
                    TordeNo.Gui.AdiButton1.drawButton("exit", "EXIT", g.guiSpriteBatch, bx, buttonY + delta * 2);
            }
            catch (Exception ex)
            {
                // A drawing failure sets backPressed, so the next Update treats it as a back press
                // and dismisses the ad.
                g.backPressed = true;
                if (!dummySentException)
                {
                    dummySentException = true;
                    Networking.NetSend.debugLog(-1, Snippets.CrashReportHelper.getStackTrace(ex));
                }
            }
        }

        public override void Draw(TordeNoTime gt)
        {
            // Begin here is paired with the End at the close of Draw.
            Snippets.Tools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
            MenuMain.drawBackground();
            TordeNo.Gui.MenuGenerator.RtDraw();
            renderOptions(gt);
            TordeNo.g.guiSpriteBatch.End();
        }
    }
}
