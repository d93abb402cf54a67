/*
 * Fills rectangles by tinting one shared 8×8 white texture, which createTexture must build before
 * draw is used. A depth of −1 selects the plain Draw overload, and any other value is passed as
 * the layer depth.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class RectangleDrawer
	{
		public static Texture2D rectTex;
		
		public static void createTexture(GraphicsDevice dev)
		{
			if (dev == null)
				return;

			rectTex = new Texture2D(dev, 8, 8);		
			Color[] colors = new Color[8*8];
			
			for (int i=0; i < 8*8; i++)
				colors[i] = Color.White;
			
			rectTex.SetData(colors);
		}

		public static void draw(SpriteBatch batch, Rectangle rect, Color col, float depth = -1)
		{
			if (depth == -1)
			{
				batch.Draw(rectTex, rect, col);
			}
			else
			{
				batch.Draw(rectTex, rect, null, col, 0, Vector2.Zero, SpriteEffects.None, depth);
			}
		}
	}
}
