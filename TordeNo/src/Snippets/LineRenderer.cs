/*
 * Draws a line by rotating a texture to atan2 of the segment and stretching it on X by the
 * segment's length, so it is exact with a one-pixel-wide texture. Thickness is the texture height,
 * centred on the points.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	static class LineRenderer
	{
		public static void DrawLine(SpriteBatch spriteBatch, Texture2D texture, Vector2 start, Vector2 end, Color? col = null)
		{
			spriteBatch.Draw(texture,
							 start,
							 null,
							 col == null ? Color.White : col.Value,
							 (float)Math.Atan2(end.Y - start.Y, end.X - start.X),
							 new Vector2(0, (texture.Height / 2f)),
							 new Vector2((float)Vector2.Distance(start, end), 1),
							 SpriteEffects.None,
							 0);
		}
	}
}
