/*
 * Function menu buttons for the world and level menus that draw g.ui.bracket as a hover marker
 * over the element under the cursor instead of running it. Both check the element index and fetch
 * the element, then draw a square marker whose side is the texture's width. FngWinPoint passes its
 * cursor action straight to the base class.
 */
using System;
using System.Linq;
using TordeNo.Gui;

using Microsoft.Xna.Framework;
using Snippets;


namespace TordeNo
{
	internal class FngWorldButton : FunctionMenuButton
	{
		public Snippets.KFontInfo fontInfo = new KFontInfo();
		public Snippets.KFontInfo fontInfoLowest = new KFontInfo();
		
		public override bool shouldButtonExecuteOnCursorOverMenuElement
		{
			get{return false;}
		}

		public override void executeCursorMovedOverMenuElement (int nMe, int x, int y)
		{
			if(nMe < 0 || nMe >= container.mElements.Count)return;
			ObjectMenu2 om1 = getObjectMenu(nMe);
			if(om1 == null)return;
			Microsoft.Xna.Framework.Graphics.Texture2D tex = g.ui.bracket;
			// The marker is square: the texture's width is used for both sides.
			int pxy = tex.Width;

			// x,y position of the texture, based on the location of the pivot
			int px = om1.c.x;
			// py takes half of om1.c.rx and half the marker size off the element's y.
			int py = om1.c.y-om1.c.rx/2 - pxy/2;
			Microsoft.Xna.Framework.Graphics.SpriteBatch spr = AssetContainer.spriteBatch;spr.Draw(tex,new Microsoft.Xna.Framework.Rectangle(px,py,pxy,pxy),Microsoft.Xna.Framework.Color.White);
		}
	}

	class LevelButton : FunctionMenuButton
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

			Microsoft.Xna.Framework.Graphics.Texture2D tex = g.ui.bracket;
			int pxy = tex.Width;
			
			// x,y position of the texture, based on the location of the pivot
			int px = om1.c.x - 8 - 6 -8;					// mBase.x - 16 - 3 --> (mBase.x - 8) - (8+3)
			int py = om1.c.y - om1.c.ry/2 + 8 -6 -8;		// mBase.y - 16
			AssetContainer.spriteBatch.Draw(tex,new Microsoft.Xna.Framework.Rectangle(px,py,pxy,pxy),Microsoft.Xna.Framework.Color.White);
		}
	}





	class FngWinPoint : FunctionMenuButton
	{

		override public void executeMenuCursorActionOnMenuElement (ObjectMenu2 current, int cursorX, int cursorY, bool onlyHover)
		{
			base.executeMenuCursorActionOnMenuElement (current, cursorX, cursorY, onlyHover);
		}
	}
}
