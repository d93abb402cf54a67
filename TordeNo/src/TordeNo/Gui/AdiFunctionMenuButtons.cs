/*
 * Menu button types that draw a hover marker over the menu element under the cursor. Each turns
 * off shouldButtonExecuteOnCursorOverMenuElement and overrides executeCursorMovedOverMenuElement.
 * That method checks the index against container.mElements, fetches the element with getObjectMenu
 * and returns early when either fails. The level buttons place g.ui.bracket near the element's x
 * and just above its vertical middle. The language menu instead draws two 16x32 pieces of that
 * texture at fixed screen positions chosen by the index.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo.Gui;

namespace TordeNo.Gui
{
	partial class AdiSelectLevelButton : AdiFunctionMenuButton
	{
		public override bool shouldButtonExecuteOnCursorOverMenuElement
		{
			get{return false;}
		}
		
		public override void executeCursorMovedOverMenuElement (int nMe, int x, int y)
		{
			if(nMe < 0 || nMe >= container.mElements.Count)return;
			ObjectMenu2 om1 = getObjectMenu(nMe);
			if(om1 == null)return;
			
			Microsoft.Xna.Framework.Graphics.Texture2D tex = TordeNo.g.ui.bracket;
			int w2 = tex.Width;
			int h2 = tex.Height;

			int px = om1.c.x ;					// mBase.x - 16 - 3 --> (mBase.x - 8) - (8+3)
			// py sits 15 pixels above the element's vertical middle, y + ry/2.
			int py = om1.c.y + om1.c.ry/2 - 13-2 ;		// mBase.y - 16
			// Half the texture size is taken off each coordinate, so the marker is centred at
			// (px+10, py).
			AssetContainer.spriteBatch.Draw(tex,new Rectangle(px-w2/2+10,py-h2/2,w2,h2),Color.White);
		}
	}

	class AdiLevelButton : AdiFunctionMenuButton
	{
		public override bool shouldButtonExecuteOnCursorOverMenuElement
		{
			get{return false;}
		}
		
		public override void executeCursorMovedOverMenuElement (int nMe, int x, int y)
		{
			if(nMe < 0 || nMe >= container.mElements.Count)return;
			ObjectMenu2 om1 = getObjectMenu(nMe);
			if(om1 == null)return;
			
			Microsoft.Xna.Framework.Graphics.Texture2D tex = TordeNo.g.ui.bracket;
			int w2 = tex.Width;
			int h2 = tex.Height;

			int cx = om1.c.x;
			int cy = om1.c.y + om1.c.ry/2 - 13-2;
			// x,y position of the texture, based on the location of the pivot
			int px = cx;
			int py = cy;

			AssetContainer.spriteBatch.Draw(tex,new Rectangle(px-w2/2+10,py-h2/2,w2,h2),Color.White);
		}
	}


	class SelectLanguageMenuButton : FunctionMenuButton
	{
		public override bool shouldButtonExecuteOnCursorOverMenuElement
		{
			get{return false;}
		}
		
		public override void executeCursorMovedOverMenuElement (int nMe, int x, int y)
		{
			// Won't execute on z-index == 0 (Back button)
			if(nMe < 1 || nMe >= container.mElements.Count)return;
			ObjectMenu2 om0 = getObjectMenu(0);
			if(om0 == null)return;
			ObjectMenu2 om1 = getObjectMenu(nMe);
			if(om1 == null)return;
			
			Microsoft.Xna.Framework.Graphics.Texture2D tex = TordeNo.g.ui.bracket;

			int sizex = 64 - 6;
			int separation = 23;

			// posx = 256 - 29 = 227. posy starts at 48 and steps 23 per element, so element 2 gets
			// 94.
			int posx = 512/2 - sizex/2;
			int posy = 44 + 4 + nMe * separation;
			
			// The left piece is drawn at x = 227 - 12 = 215, and the right piece at 227 + 58 - 16
			// + 13 = 282, both on row posy.
			AssetContainer.spriteBatch.Draw(tex,new Rectangle(posx - 12,posy,16,32),
			                                new Rectangle(0,0,16,32),Color.White);
			// The right marker takes the 16x32 piece at x=48 of the bracket texture, and the left
			// one the piece at x=0.
			AssetContainer.spriteBatch.Draw(tex,new Rectangle(posx+sizex - 16 + 13,posy,16,32),
			                                new Rectangle(48,0,16,32),Color.White);
		}
	}


	class AdiOptionsMenuButton : AdiFunctionMenuButton
	{
		public override bool shouldButtonExecuteOnCursorOverMenuElement
		{
			get{return false;}
		}
		
		public override void executeCursorMovedOverMenuElement (int nMe, int x, int y)
		{
			if(nMe < 0 || nMe >= container.mElements.Count)return;
			ObjectMenu2 om0 = getObjectMenu(0);
			if(om0 == null)return;
			ObjectMenu2 om1 = getObjectMenu(nMe);
			if(om1 == null)return;
		}
	}
}
