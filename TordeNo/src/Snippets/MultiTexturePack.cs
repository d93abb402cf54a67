/*
 * Loads sprite-atlas packs from content files in turn and resolves a sprite name by asking each
 * pack in the order it was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public class MultiTexturePack
	{
		protected List<AtlasInfo> spriteArray = new List<AtlasInfo>();
		protected List<TexturePack> texturePackList = new List<TexturePack>();

		public void addTexturePack(string fn)
		{
			TexturePack tex = new TexturePack();			
			tex.initialize(fn);
			texturePackList.Add(tex);
		}

		public AtlasInfo getAtlasInfoByName(string name)
		{
			// The first match wins, so an earlier pack shadows duplicate names in later ones.
			for (int i = 0; i < texturePackList.Count(); i++)
			{
				AtlasInfo gsi = texturePackList[i].getAtlasInfoByName(name);
				if (gsi != null)
					return gsi;
			}

			return null;
		}
	}
}
