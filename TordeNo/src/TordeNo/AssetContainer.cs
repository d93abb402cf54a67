using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
	static class AssetContainer
	{
		/// <summary>
		/// The GUI batch, under the name the menu buttons use.
		/// </summary>
		public static SpriteBatch spriteBatch
		{
			get { return g.guiSpriteBatch; }
		}
	}
}
