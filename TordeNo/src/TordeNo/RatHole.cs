/*
 * Holds a position and a direction value as public integers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
    class RatHole
    {
        public int x, y;
        public int dir;
    }
}
