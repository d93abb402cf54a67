/*
 * Base for menu screens: subclasses must supply Initialize and Draw, while Update and
 * gotFocusFromBack default to doing nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;

namespace Snippets
{
	internal abstract class GenericMenu
	{
		public abstract void Initialize();
		public abstract void Draw(Snippets.TordeNoTime gameTime);

		public virtual void gotFocusFromBack()
		{
		}

		public virtual void Update(TordeNoTime gameTime)
		{
		}
	}
}
