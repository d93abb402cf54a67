/*
 * Draws on-screen hints for levels 1, 6 and 9 with the game sprite batch, placing them in game
 * coordinates converted through gameToScreen. A single static status, plus statusTimer for level
 * 6, holds the current step; init resets both and is called from each level load. Levels 1 and 9
 * advance status from game state checked each frame and never go back, while level 6 cycles its
 * three captions on a timer. Drawing must happen while g.gameSpriteBatch has been begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
namespace TordeNo {
	internal static class Tutorial {
		private static int status, statusTimer;

		public static void init() {
			status = 0;
			statusTimer = 0;
		}

		private static bool flashingTextActive() {
			// Text shows for the first 750 ms of every second and is hidden for the rest. For
			// example, totalMilis 1800 gives 800, so the text is hidden.
			if (g.tordeNoTime.totalMilis % 1000 > 750)
				return false;
			return true;
		}

		private static void drawArrow(Vector2 vdst, float zoom = 1f, bool flip = false) {
			// The arrow is the 106x69 region at (146,111) of miscButtons. zoom scales the
			// destination, so 0.5 gives 53x34 after truncation.
			Rectangle rsrc = new Rectangle(146, 111, 106, 69);
			Rectangle rdst = new Rectangle((int)vdst.X, (int)vdst.Y, (int)(rsrc.Width * zoom), (int)(rsrc.Height * zoom));
			if (flip)
				g.gameSpriteBatch.Draw(g.img.miscButtons, rdst, rsrc, Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
			else
				g.gameSpriteBatch.Draw(g.img.miscButtons, rdst, rsrc, Color.White);
		}

		public static void drawLevel1(TordeNoTime kgt) {
			// Steps only move forward: 0 goes to 1 once the player carries something in maleta,
			// and 1 goes to 2 once all rats are out and no ducks remain. Both checks run in order,
			// so a single frame can jump from 0 to 2.
			if (status == 0)
				if (g.krusty.maleta != null)
					status = 1;
			if (status == 1)
				if (g.allRatsOut && g.duckList.Count == 0)
					status = 2;

			// defaultFont is ingameFont, which prints the text here.
			g.defaultFont.setScale(0.7f, 0.7f);
			Vector2 vdst;

			if (status == 0) {
				vdst = g.game.gameToScreen(new Vector2(475, 250), true);
				drawArrow(vdst);

				vdst = g.game.gameToScreen(new Vector2(475, 275), true);
				if (flashingTextActive()) {
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "WALK OVER", PrintFlags.Scale);
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "THIS BLOCK", PrintFlags.Scale);
				}
			}

			if (status == 1) {
				vdst = g.game.gameToScreen(new Vector2(462, 315), true);
				drawArrow(vdst, 1.3f);

				vdst = g.game.gameToScreen(new Vector2(422, 305), true);
				if (flashingTextActive()) {
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "DROP BLOCK", PrintFlags.Scale);
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "HERE", PrintFlags.Scale);
				}

				// The duck exit label does not flash; it stays visible for the whole of step 1.
				vdst = g.game.gameToScreen(new Vector2(602, 335), true);
				drawArrow(vdst, 0.5f);

				// The DUCK EXIT text is drawn at half size.
				g.defaultFont.setScale(0.5f, 0.5f);
				vdst = g.game.gameToScreen(new Vector2(602, 325), true);
				g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "DUCK EXIT", PrintFlags.Scale);
			}

			if (status == 2) {
				vdst = g.game.gameToScreen(new Vector2(342, 255), true);
				drawArrow(vdst, 1f, true);

				vdst = g.game.gameToScreen(new Vector2(422, 285), true);
				if (flashingTextActive()) {
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "GO BACK", PrintFlags.Scale);
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "TO START", PrintFlags.Scale);
				}
			}
		}

		public static void drawLevel6(TordeNoTime kgt) {
			int h;
			// The caption advances every 2000 ms, wrapping from 2 back to 0. Since init sets
			// statusTimer to 0, the first call with totalMilis past 2000 advances at once and
			// restarts the period from that time.
			int updateTimer = kgt.totalMilis - statusTimer;
			if (updateTimer > 2000) {
				status++;
				if (status > 2)
					status = 0;
				statusTimer = kgt.totalMilis;
			}
			g.ingameFont.setScale(0.7f, 0.7f);

			Vector2 vtopLeft = g.game.gameToScreen(new Vector2(442, 365), true);
			Vector2 vbottomRight = g.game.gameToScreen(new Vector2(582, 455), true);
			// A black panel behind the captions, 140 by 90 game units from (442,365) before
			// conversion.
			RectangleDrawer.draw(g.gameSpriteBatch, new Rectangle((int)vtopLeft.X, (int)vtopLeft.Y, (int)(vbottomRight.X - vtopLeft.X), (int)(vbottomRight.Y - vtopLeft.Y)), Color.Black, -1f);

			Vector2 vdst;
			if (status == 0) {
				vdst = g.game.gameToScreen(new Vector2(447, 375), true);
				g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "MAKE A ", PrintFlags.Scale);
				g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "LADDER:", PrintFlags.Scale);
			}

			if (status == 1) {
				vdst = g.game.gameToScreen(new Vector2(447, 375), true);
				g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "1 - WALK TO", PrintFlags.Scale);
				g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "THE EDGE", PrintFlags.Scale);
			}

			if (status == 2) {
				vdst = g.game.gameToScreen(new Vector2(447, 375), true);
				g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "2 - DROP", PrintFlags.Scale);
				g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "THE BLOCK", PrintFlags.Scale);
			}

			vdst = g.game.gameToScreen(new Vector2(547, 450), true);
			g.mspMan.render(g.gameSpriteBatch, gt.getObjectsMSP(), 0, (int)vdst.X, (int)vdst.Y, 0);

			// Frame 0 of the player animation is drawn at y 434, or 16 units higher at 418 in step
			// 2, where a second object sprite is also rendered at (563,434).
			h = 434;
			if (status == 2)
				h -= 16;

			if (status == 2) {
				vdst = g.game.gameToScreen(new Vector2(563, 434), true);
				g.mspMan.render(g.gameSpriteBatch, gt.getObjectsMSP(), 0, (int)vdst.X, (int)vdst.Y, 0);
			}
			vdst = g.game.gameToScreen(new Vector2(559, h), true);
			g.mspMan.render(g.gameSpriteBatch, g.krustyAnimation, 0, (int)vdst.X, (int)vdst.Y, 0);
		}

		public static void drawLevel9(TordeNoTime kgt) {
			Vector2 vdst;
			// Step 0 becomes 1 as soon as any BOMB object exists, 1 becomes 2 when the carried
			// object is a bomb, and 2 becomes 3 once the explosion camera shake amplitude is
			// nonzero. Step 3 draws nothing.
			if (status == 0) {
				foreach (GameObject obj in g.gameObjectList) {
					if (obj.objType == ObjectType.BOMB) {
						status = 1;
					}
				}
			}
			if (status == 1)
				if (g.krusty.maleta != null)
					if (g.krusty.maleta.objType == ObjectType.BOMB)
						status = 2;
			if (status == 2) {
				if (g.explosionCameraShakeAmplitude != 0)
					status = 3;
			}

			g.defaultFont.setScale(0.7f, 0.7f);
			if (status == 0) {
				vdst = g.game.gameToScreen(new Vector2(205, 330), true);
				drawArrow(vdst, 1f, true);
				vdst = g.game.gameToScreen(new Vector2(305, 360), true);
				if (flashingTextActive()) {
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "BRING THE", PrintFlags.Scale);
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "DUCKS HERE", PrintFlags.Scale);
				}
			}
			if (status == 1) {
				vdst = g.game.gameToScreen(new Vector2(205, 330), true);
				drawArrow(vdst, 1f, true);
				vdst = g.game.gameToScreen(new Vector2(305, 360), true);
				if (flashingTextActive()) {
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "GRAB THE ", PrintFlags.Scale);
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "BOMB", PrintFlags.Scale);
				}
			}
			if (status == 2) {
				vdst = g.game.gameToScreen(new Vector2(522, 435), true);
				drawArrow(vdst);
				vdst = g.game.gameToScreen(new Vector2(442, 425), true);
				if (flashingTextActive()) {
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y, "DROP & ACTIVATE ", PrintFlags.Scale);
					g.ingameFont.print(g.gameSpriteBatch, (int)vdst.X, (int)vdst.Y + 16, "THE BOMB ", PrintFlags.Scale);
				}
			}
		}

		/// <summary>
		/// Every level's method reads and writes the same status field, and only the one for
		/// g.currentLevel runs.
		/// </summary>
		public static void draw(TordeNoTime kgt) {
			if (g.currentLevel == 1)
				drawLevel1(kgt);
			if (g.currentLevel == 6)
				drawLevel6(kgt);
			if (g.currentLevel == 9)
				drawLevel9(kgt);
		}
	}
}
