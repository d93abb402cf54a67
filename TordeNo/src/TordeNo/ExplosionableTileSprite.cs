/*
 * Holds an x and y pair and nothing else.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TordeNo {
	class ExplosionableTileSprite {
		public int x;
		public int y;
	}
}
