/*
 * Data holder that pairs a texture and vertex buffer with a number, position and size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using Snippets;


namespace TordeNo
{
	class LayerBatch
	{
		public int nBmp;
		public Texture2D tex;
		public int x, y, w, h;
		public VertexBuffer vertexBuffer;
	};
}
