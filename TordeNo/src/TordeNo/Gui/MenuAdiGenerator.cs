/*
 * Three button styles built on stretched UI textures: AdiButton1 on g.ui.mainMenuButton,
 * LongOptionsButton on g.ui.optionsLongButton and SmallOptionsButton on g.ui.optionsButton. In
 * each, drawButton treats x as the centre and draws the shape through drawButtonShape, which
 * registers a hit rectangle with MenuGenerator under menuID. It then prints the text centred with
 * a shadow, colourised only when a text colour is given. Each hit rectangle is larger than the
 * drawn area: by 2 pixels a side in AdiButton1, and by 4 in the options buttons, whose drawn
 * texture is itself inflated by 2.
 */
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo.Gui
{
	class AdiButton1
	{
		/// <summary>
		/// Grows the rectangle by expansion on every side, keeping its centre: (10,10,100,40) with
		/// 2 gives (8,8,104,44).
		/// </summary>
		static Rectangle expandRectangle(Rectangle rect,int expansion)
		{
			return new Rectangle(rect.X - expansion,
			                     rect.Y - expansion,
			                     rect.Width + 2*expansion,
			                     rect.Height + 2*expansion);
		}


		public static void drawButtonShape(string menuID,Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y,int width, Color? col = null)
		{
			Microsoft.Xna.Framework.Graphics.Texture2D tex = g.ui.mainMenuButton;
			Color col2 = Color.White;
			// No colour means white, which leaves the texture untinted.
			if(col != null)col2 = col.Value;

			// Height comes from the texture, so only the width stretches.
			Rectangle rect = new Rectangle(x,y,width,tex.Height);
			spr.Draw(tex, rect, col2);
			MenuGenerator.addRectangle(expandRectangle(rect,2),menuID);
		}
		public static void drawButtonShape(string menuID ,Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y,int width,int height)
		{
			Microsoft.Xna.Framework.Graphics.Texture2D tex = g.ui.mainMenuButton;
			Rectangle rect = new Rectangle(x,y,width,height);
			spr.Draw(tex, rect, Color.White);
			
			MenuGenerator.addRectangle(expandRectangle(rect,2),menuID);
		}
		
		public static void drawButton(string menuID,string text, Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y, 
			Color? textColor = null,	int forcedSize = 0,float xScale = 0.65f, Color? btnColor = null)
		{
			KFont4 font = TordeNo.g.adiFont;

			int w = (int)font.getTextWidth(text,PrintFlags.Centered) + 18*4;
			w = 256;
			// The width is 256 unless forcedSize is positive.
			if(forcedSize > 0)w = forcedSize;
			
			x-= w/2;
			
			drawButtonShape(menuID,spr,x,y,w,btnColor);
			
			if(textColor.HasValue)
				font.setDefaultColor(textColor.Value);
			
			// (th / 2) - (th/2)
			int ypad = 29 -font.getFontHeight(Vector2.One);
			ypad/=2;

			// For a 21-pixel font: 4 + 19 = 23, and the print adds one more, so text starts 24
			// below the top.
			ypad+=19;

			// Only the horizontal scale is the caller's; the vertical one stays 0.65.
			font.setScale(xScale,0.65f);
			PrintFlags flags = PrintFlags.Centered|PrintFlags.Shadow;
			
			if(textColor.HasValue)
				flags |= PrintFlags.Colorize;
			
			// With the default width the text is limited to 216 pixels.
			font.withMaxWidth(w - 40).print(spr, x+w/2, y+ypad+1,text,flags);	
		}
	}

	class LongOptionsButton
	{
		public static void drawButtonShape(string menuID,Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y,int width)
		{
			Microsoft.Xna.Framework.Graphics.Texture2D tex = g.ui.optionsLongButton;
			Rectangle rect = new Rectangle(x,y,width, tex.Height);
			// Inflate(2,2) grows each side by 2. A 100-wide texture placed at x is drawn 104 wide
			// from x-2, and the second Inflate makes the hit area 108 wide from x-4.
			rect.Inflate(2,2);
			spr.Draw(tex, rect, Color.White);			

			rect.Inflate(2,2);			
			
			MenuGenerator.addRectangle(rect,menuID);
		}
		
		public static void drawButton(string menuID,string text, Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y, 
			Color? textColor = null,	int forcedSize = 0)
		{
			KFont4 font = TordeNo.g.adiFont;

			float scaleFont = 0.33f;

			int w = TordeNo.g.ui.optionsLongButton.Width;
			if(forcedSize > 0)w = forcedSize;
			
			x-= w/2;
			
			drawButtonShape(menuID,spr,x,y,w);
			
			if(textColor.HasValue)
				font.setDefaultColor(textColor.Value);
			
			// (th / 2) - (th/2)
			int ypad = (int)(14 - font.getFontHeight(Vector2.One) * scaleFont);
			ypad/=2;


			ypad+=6;

			font.setScale(scaleFont,0.4f);
			PrintFlags flags =PrintFlags.Centered|PrintFlags.Shadow;
			
			if(textColor.HasValue)
				flags |= PrintFlags.Colorize;
			
			font.print(spr, x+w/2, y+ypad+1,text,flags);				
		}		
	}


	class SmallOptionsButton
	{
		public static void drawButtonShape(string menuID,Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y,int width)
		{
			Microsoft.Xna.Framework.Graphics.Texture2D tex = g.ui.optionsButton;
			Rectangle rect = new Rectangle(x,y,width, tex.Height);
			rect.Inflate(2,2);
			spr.Draw(tex, rect, Color.White);			
			
			rect.Inflate(2,2);			
			
			MenuGenerator.addRectangle(rect,menuID);
		}
		
		public static void drawButton(string menuID,string text, Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y, 
			Color? textColor = null,	int forcedSize = 0)
		{
			KFont4 font = TordeNo.g.adiFont;
			
			float scaleFont = 0.4f;
			
			int w = TordeNo.g.ui.optionsButton.Width;
			if(forcedSize > 0)w = forcedSize;
			
			x-= w/2;
			
			drawButtonShape(menuID,spr,x,y,w);
			
			if(textColor.HasValue)
				font.setDefaultColor(textColor.Value);
			
			// (th / 2) - (th/2)
			int ypad = (int)(14 - font.getFontHeight(Vector2.One) * scaleFont);
			ypad/=2;

			ypad+=8;				
			
			font.setScale(scaleFont);
			PrintFlags flags =PrintFlags.Centered|PrintFlags.Shadow;
			
			if(textColor.HasValue)
				flags |= PrintFlags.Colorize;
			
			font.print(spr, x+w/2, y+ypad+1,text,flags);			
		}		
	}
}
