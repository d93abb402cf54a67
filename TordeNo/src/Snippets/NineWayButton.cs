/*
 * Draws a nine-slice frame. Two horizontal and two vertical cuts split a texture region into nine
 * parts, numbered 0 to 8 row by row. The corners are drawn at their own size, the edges are
 * stretched or tiled along one axis, and the centre is stretched, so the frame fills any
 * rectangle. The static helper builds the nine source rectangles from the cuts. The constructor
 * shifts them to where the region sits inside the texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	class NineWayButton
	{
		/// <summary>
		/// Each flag makes its pair of edges repeat whole tiles instead of stretching one copy.
		/// </summary>
		public bool horizontalLimitIsTiled = false;
		public bool verticalLimitIsTiled = false;
		
		/// <summary>
		/// A negative second cut counts back from the far edge. With width 64, x1Cut 8 and x2Cut
		/// −8, x2Cut becomes 56 and the three columns are 8, 48 and 8 wide.
		/// </summary>
		public static Rectangle[] createRectanglesFromCuttingPositions(int x1Cut, int x2Cut, int y1Cut, int y2Cut, int width, int height)
		{
			Rectangle[] rects = new Rectangle[9];
			
			if (x2Cut < 0)
				x2Cut =  width + x2Cut;
			
			if (y2Cut < 0)
				y2Cut = height + y2Cut;
			
			rects[0].X = 0;
			rects[1].X = x1Cut;
			rects[2].X = x2Cut;
			rects[3].X = 0;
			rects[4].X = x1Cut;
			rects[5].X = x2Cut;
			rects[6].X = 0;
			rects[7].X = x1Cut;
			rects[8].X = x2Cut;
			
			rects[0].Y = 0;
			rects[1].Y = 0;
			rects[2].Y = 0;
			rects[3].Y = y1Cut;
			rects[4].Y = y1Cut;
			rects[5].Y = y1Cut;
			rects[6].Y = y2Cut;				
			rects[7].Y = y2Cut;			
			rects[8].Y = y2Cut;
			
			rects[0].Width = x1Cut;
			rects[1].Width = x2Cut-x1Cut;
			rects[2].Width = width-x2Cut;
			rects[3].Width = x1Cut;
			rects[4].Width = x2Cut-x1Cut;
			rects[5].Width = width-x2Cut;
			rects[6].Width = x1Cut;
			rects[7].Width = x2Cut-x1Cut;
			rects[8].Width = width-x2Cut;
			
			rects[0].Height = y1Cut;
			rects[1].Height = y1Cut;
			rects[2].Height = y1Cut;
			rects[3].Height = y2Cut-y1Cut;
			rects[4].Height = y2Cut-y1Cut;
			rects[5].Height = y2Cut-y1Cut;
			rects[6].Height = height-y2Cut;
			rects[7].Height = height-y2Cut;
			rects[8].Height = height-y2Cut;
			
			return rects;
		}
		
		private Rectangle[] rects;
		private Texture2D tex;
		
		/// <summary>
		/// rectangleArray needs at least nine entries; only their positions are offset by
		/// basePosition.
		/// </summary>
		public NineWayButton(Texture2D tex, Rectangle basePosition, Rectangle[] rectangleArray)
		{		
			this.tex = tex;
			
			rects = new Rectangle[9];
			for (int i=0; i < rects.Length; i++)
			{
				rects[i] = new Rectangle();
				rects[i].X = basePosition.X + rectangleArray[i].X;
				rects[i].Y = basePosition.Y + rectangleArray[i].Y;
				rects[i].Width = rectangleArray[i].Width;
				rects[i].Height = rectangleArray[i].Height;
			}
		}
		
		/// <summary>
		/// x and y are the frame's outer corner: parts 2 and 8 hang left of x and parts 6 and 8 sit
		/// above y, so draw passes the box's own corners.
		/// </summary>
		private void drawUnresizablePart(SpriteBatch batch, int x, int y, int part, Color color)
		{			
			Rectangle rect = rects[part];
			Rectangle actualPos = new Rectangle(x, y, rect.Width, rect.Height);
			
			if (part == 2 || part == 8)
				actualPos.X -= rect.Width;
			
			if (part == 6 || part == 8)
				actualPos.Y -= rect.Height;
			
			batch.Draw(tex, actualPos, rect, color);
		}
		
		private void drawResizablePart(SpriteBatch batch, int x, int y, int w, int h, int part, Color color)
		{
			Rectangle rect = rects[part];
			
			if (rect.Width <= 0 || rect.Height <= 0)
				return;
			
			Rectangle actualPos = new Rectangle(x, y, w, h);
			
			batch.Draw(tex, actualPos, rect, color);
		}
		
		/// <summary>
		/// Tiles are not clipped, so the last one can overrun the area: w 20 with 8-wide tiles
		/// draws at 0, 8 and 16 and covers 24.
		/// </summary>
		private void drawResizablePartTiled(SpriteBatch batch, int x, int y, int w, int h, int part, Color color)
		{
			Rectangle rect = rects[part];
			
			if (rect.Width <= 0 || rect.Height <= 0)
				return;
			
			for (int posY=y; posY < y+h; posY+=rect.Height)
			{
				for (int posX=x; posX < x+w; posX+=rect.Width)
				{
					Rectangle actualPos = new Rectangle(posX, posY, rect.Width, rect.Height);
					
					batch.Draw(tex, actualPos, rect, color);
				}
			}
		}
		
		public void draw(SpriteBatch batch, Rectangle rect, Color color)
		{
			draw(batch, rect.X, rect.Y, rect.Width, rect.Height, color);
		}
		
		public void draw(SpriteBatch batch, int x, int y, int width, int height, Color color)
		{
			// esquinas
			drawUnresizablePart(batch, x, y, 0, color);
			drawUnresizablePart(batch, x+width, y, 2, color);
			drawUnresizablePart(batch, x, y+height, 6, color);
			drawUnresizablePart(batch, x+width, y+height, 8, color);
			
			// Middle span is the box minus the corner sizes; a 100-wide box with 8-pixel corners
			// leaves 84 for the top, bottom and centre.
			int wh = width - rects[0].Width - rects[2].Width;
			int hh = height - rects[0].Height - rects[6].Height;
			
			int realX = x + rects[0].Width;
			int realY = y + rects[0].Height;
			
			// limites izq y der verticales
			if (verticalLimitIsTiled)
			{
				drawResizablePartTiled(batch, x, realY, rects[3].Width, hh, 3, color);
				drawResizablePartTiled(batch, x + width - rects[2].Width, realY, rects[5].Width, hh, 5, color);
			}
			else
			{
				drawResizablePart(batch, x, realY, rects[3].Width, hh, 3, color);
				drawResizablePart(batch, x + width - rects[2].Width, realY, rects[5].Width, hh, 5, color);
			}
			
			// limites superior e inferior horizontales
			if (horizontalLimitIsTiled)
			{
				drawResizablePartTiled(batch, realX, y, wh, rects[0].Height, 1, color);
				drawResizablePartTiled(batch, realX, y+height - rects[7].Height, wh, rects[7].Height, 7, color);				
			}
			else
			{
				drawResizablePart(batch, realX, y, wh, rects[0].Height, 1, color);
				drawResizablePart(batch, realX, y+height - rects[7].Height, wh, rects[7].Height, 7, color);				
			}

			// center
			drawResizablePart(batch, realX, realY, wh, hh, 4, color);				
		}
	}
}
