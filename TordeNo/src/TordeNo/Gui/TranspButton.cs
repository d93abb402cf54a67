/*
 * Draws a menu button 64 px tall from one fixed region of a shared button texture, then prints
 * centered text on it. Each drawn button also registers a slightly enlarged rectangle with
 * MenuGenerator under its menu ID. drawButton takes a center x, works out the left edge, and then
 * calls drawButtonShape.
 */
using System;

using Snippets;

using MonoGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using TordeNo.Gui;

namespace TordeNo.Gui
{
	class TranspButton
	{
		static Rectangle expandRectangle(Rectangle rect, int expansion)
		{
			// Grows the rectangle equally on all sides, e.g. (10,20,100,64) expanded by 2 gives
			// (8,18,104,68).
			return new Rectangle(rect.X - expansion, rect.Y - expansion, rect.Width + 2 * expansion, rect.Height + 2 * expansion);
		}

		public static void drawButtonShape(String menuID, SpriteBatch spr, int x, int y, int width)
		{
			Rectangle r = new Rectangle(x, y, width, 64);
			spr.Draw(g.img.miscButtons, r, new Rectangle?(new Rectangle(368, 8, 128, 64)), Color.White);
			// The registered area is 2 px larger on every side than the drawn shape.
			MenuGenerator.addRectangle(expandRectangle(r, 2), menuID);
		}

		public static void drawButton(String menuID, String text, SpriteBatch spr, int x, int y, Color? textColor = null, int forcedSize = 0)
		{
			// draw button
			KFont4 f = g.defaultFont;
			int width = (int)f.getTextWidth(text, PrintFlags.Centered) + 72;
			width = 256;
			if (forcedSize > 0)
				width = forcedSize;
			// The incoming x is the button's center, e.g. x=400 with width 256 gives a left edge
			// of 272.
			x -= width / 2;
			drawButtonShape(menuID, spr, x, y, width);

			// draw text
			if (textColor.HasValue)
				f.setDefaultColor(textColor.Value);
			
			// Integer-halves the gap between 29 and the font height, then adds 22, e.g. a height
			// of 21 gives 4+22=26.
			int textOffsetY = (29- f.getFontHeight(Vector2.One)) / 2;
			textOffsetY += 22;
			PrintFlags flags = PrintFlags.Centered;
			if (textColor.HasValue)
				flags |= PrintFlags.Colorize;
			
			f.print(spr, x + width / 2, y + textOffsetY + 1, text, flags);
		}
	}
}
