using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Snippets
{
}
