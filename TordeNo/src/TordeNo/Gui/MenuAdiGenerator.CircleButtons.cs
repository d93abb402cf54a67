/*
 * Texture-based drawing helpers for the options-style menus: a button shape stretched from
 * g.ui.optionsButton, a 256x256 background with a caption, and two container images. It also holds
 * the static drawing half of the partial AdiSelectLevelButton. Each shape drawn as a button is
 * also registered with MenuGenerator under its menuID, using exactly the drawn rectangle. Text
 * goes through g.adiFont at scale 0.65, centred and shadowed.
 */
using Microsoft.Xna.Framework;
using Snippets;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo.Gui
{
// Adi circled buttons and background
class AdiCircleButton
{
	public static void drawButtonShape(string menuID,SpriteBatch spr,int x, int y,int width, int height, Color? col = null)
	{
	

		Texture2D tex = g.ui.optionsButton;
		
		Rectangle rect = new Rectangle(x,y,width,height);
		spr.Draw(tex, rect, col ?? Color.White);
		MenuGenerator.addRectangle(rect,menuID);	
		
	
	}
	
	public static void drawMenuBackground(SpriteBatch spr,string text, int sel)
	{
		KFont4 font = TordeNo.g.adiFont;
		font.setScale(0.65f);
		
		Rectangle rect = new Rectangle(0,0,256,256);
		spr.Draw(g.img.backgroundMenuImage,rect,Color.White);
		// The caption is centred at x = 128, 26 pixels above the bottom of the background.
		font.print(spr, 128, 256 - 26,text,PrintFlags.Centered | PrintFlags.Colorize | PrintFlags.Shadow);
	}
}




class DuckaProLogo
{
	public static void drawLeftImage(SpriteBatch spr,int x, int y)
	{
		spr.Draw(g.ui.thumbContainer,new Rectangle(x,y,g.ui.thumbContainer.Width,g.ui.thumbContainer.Height),Color.White);
	}
	public static void drawRightImage(SpriteBatch spr,int x, int y)
	{
		spr.Draw(g.ui.creditsContainer,new Rectangle(x,y,g.ui.thumbContainer.Width,g.ui.thumbContainer.Height),Color.White);
	}
}

partial class AdiSelectLevelButton 
{
	public static void drawButtonShape(string menuID,SpriteBatch spr,int x, int y,int width, Color? col = null)
	{
		
		Texture2D tex = g.ui.optionsButton;
		// Height is fixed at 44 pixels whatever the caller's layout.
		int w = 32 + 12;
		Rectangle rect = new Rectangle(x,y,width,w);
			
		spr.Draw(tex, rect, Color.White);
		MenuGenerator.addRectangle(rect,menuID);	

	}
	
	public class paramsCenterText
	{
		public SpriteBatch spr;
		public string menuID;
		public string text;
		public KFont4 font;
		public Color textColor;
	}

	public static void drawCenteredText(paramsCenterText cfg, int cx, int y)
	{
		// Falls back to g.adiFont when no font is given.
		KFont4 font = cfg.font ==null ? TordeNo.g.adiFont : cfg.font;
		font.setScale(0.65f);
		Color col = Color.White;
		PrintFlags pf = PrintFlags.Centered | PrintFlags.Colorize | PrintFlags.Shadow;
		font.setDefaultColor(col);
		font.print(cfg.spr, cx, y,cfg.text,pf);
	}

	public static void drawButton(string menuID,string text, Microsoft.Xna.Framework.Graphics.SpriteBatch spr,int x, int y, int width, int height)
	{
		KFont4 font = TordeNo.g.adiFont;
		int w = width;
	
		// x is taken as the button's centre.
		x-= w/2;
		drawButtonShape(menuID,spr,x,y,w);
		
		font.setDefaultColor(new Color(235,214,106));

		// (th / 2) - (th/2)
		int ypad = 29 -font.getFontHeight(Vector2.One);
		ypad/=2;
		
		ypad+=8;
		
		font.setScale(0.65f,1.2f);
		PrintFlags flags = PrintFlags.Centered|PrintFlags.Shadow | PrintFlags.Colorize;
		
		
		
		// Text is limited to 40 pixels less than the button width.
		font.withMaxWidth(w - 40).print(spr, x+w/2, y+ypad,text,flags);	
	}
}



}
