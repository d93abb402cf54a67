/*
 * Draws a flat 32-pixel-high rectangle button with centred text and registers its hit area with
 * MenuGenerator under menuID. drawButton takes the width from the text plus 72 pixels unless
 * forcedSize is positive. It can centre the button on x.
 */
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo.Gui
{
	class Button2
	{
		public static void drawButtonShape(string menuID,Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y,int width, Color col)
		{
			RectangleDrawer.draw(spr,new Rectangle(x,y,width,32),col,-1);
	

			
			// The hit area is 2 pixels larger on every side than the drawn shape.
			MenuGenerator.addRectangle(new Rectangle(x-2,y-2,width+4,32+4),menuID);
		}

		public static void drawButton(string menuID,string text, Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y,KFont4 font = null,Color? buttonColor = null,
			Color? textColor = null,int forcedSize = 0,bool centered = false)
		{
			if(!buttonColor.HasValue)buttonColor = Color.White;
			if(font == null)font = g.defaultFont;

			int w = (int)font.getTextWidth(text,PrintFlags.Centered) + 18*4;
			if(forcedSize > 0)w = forcedSize;
			
			if(centered)
				x-= w/2;

			drawButtonShape(menuID, spr,x,y,w,buttonColor.Value);
			
			if(textColor.HasValue)
				font.setDefaultColor(textColor.Value);
			
			// (th / 2) - (th/2)
			int ypad = 29 -font.getFontHeight(Vector2.One);
			ypad/=2;

			ypad+=6;

			PrintFlags flags = PrintFlags.Centered;

			if(textColor.HasValue)
				flags |= PrintFlags.Colorize;

			font.print(spr, x+w/2, y+ypad+1,text,flags);	
		}


	}
}
