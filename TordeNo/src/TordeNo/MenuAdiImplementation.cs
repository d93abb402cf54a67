using System;
using System.Linq;
using TordeNo.Gui;

using Microsoft.Xna.Framework;
using Snippets;


// This file contains custom buttons to be helped with OwnAds with his special feature, (using hover to display rectangle)

namespace TordeNo
{
	internal class AdiFngWorldButton : AdiFunctionMenuButton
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
			ObjectMenu2 om0 = getObjectMenu(0);
			if(om0 == null)return;
			ObjectMenu2 om1 = getObjectMenu(nMe);
			if(om1 == null)return;
			
			Microsoft.Xna.Framework.Graphics.Texture2D tex = TordeNo.g.ui.bracket;
			int pxy = tex.Width;
			
			// x,y position of the texture, based on the location of the pivot
			int px = om1.c.x - 16 - 3;					// mBase.x - 16 - 3 --> (mBase.x - 8) - (8+3)
			int py = om1.c.y - om1.c.ry/2 + 20 -2;		// mBase.y - 16
			AssetContainer.spriteBatch.Draw(tex,new Microsoft.Xna.Framework.Rectangle(px,py,pxy,pxy),Microsoft.Xna.Framework.Color.White);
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
			int pxy = tex.Width;
			
			// x,y position of the texture, based on the location of the pivot
			int px = om1.c.x - 8 - 6 -8;					// mBase.x - 16 - 3 --> (mBase.x - 8) - (8+3)
			int py = om1.c.y - om1.c.ry/2 + 8 -6 -8;		// mBase.y - 16
			AssetContainer.spriteBatch.Draw(tex,new Microsoft.Xna.Framework.Rectangle(px,py,pxy,pxy),Microsoft.Xna.Framework.Color.White);
		}
	}
}
