using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Turns a tile layer into vertex buffers of textured quads, one list of blocks per tile
	/// picture, so GameClass draws a layer with a few draw calls.
	/// </summary>
	class LayerBatcher
	{
		/// <summary>
		/// A block covers this many tiles across and down; blocks off screen are not drawn.
		/// </summary>
		const int BlockTiles = 32;
		const int TileSize = 8;

		public List<List<LayerBatch>> layersPerBmp;

		/// <summary>
		/// Quads are in world units, a tile 8 across, with Y negated for the view, whose Y points
		/// up. Tiles whose picture has no texture are left out.
		/// </summary>
		public void optimizeLayer(TileLayer layer)
		{
			layersPerBmp = new List<List<LayerBatch>>();
			if (layer.data == null)
				return;
			for (int nBmp = 0; nBmp < g.map.bmpList.Count; nBmp++)
			{
				List<LayerBatch> list = new List<LayerBatch>();
				layersPerBmp.Add(list);
				TileBmpInfo bmp = g.map.bmpList[nBmp];
				if (bmp.tex == null || bmp.originalWidth == 0 || bmp.originalHeight == 0)
					continue;
				for (int by = 0; by < layer.sizeY; by += BlockTiles)
					for (int bx = 0; bx < layer.sizeX; bx += BlockTiles)
					{
						LayerBatch batch = buildBlock(layer, nBmp, bmp, bx, by);
						if (batch != null)
							list.Add(batch);
					}
			}
		}

		LayerBatch buildBlock(TileLayer layer, int nBmp, TileBmpInfo bmp, int bx, int by)
		{
			List<VertexPositionTexture> vertices = new List<VertexPositionTexture>();
			int w = System.Math.Min(BlockTiles, layer.sizeX - bx);
			int h = System.Math.Min(BlockTiles, layer.sizeY - by);
			for (int y = by; y < by + h; y++)
				for (int x = bx; x < bx + w; x++)
				{
					TileData td = layer.getTileAt(x, y);
					if (td.bmpID != nBmp)
						continue;
					// Tiles that change while playing are drawn on their own: the destructible
					// ones (GameClass.drawExposionableTiles) and the door switches (DoorSwitch).
					if (layer.getTileProperty(x, y, (int)TileProp.DESTRUCTIBLE) != 0 || layer.getTileProperty(x, y, (int)TileProp.DOOR_SWITCH) != 0)
						continue;
					// The picture holds the tile at (column, row) of its 8 unit grid; index packs
					// column plus 256 times row.
					float u0 = (td.index & 255) * TileSize / (float)bmp.originalWidth;
					float v0 = ((td.index >> 8) & 255) * TileSize / (float)bmp.originalHeight;
					float u1 = u0 + TileSize / (float)bmp.originalWidth;
					float v1 = v0 + TileSize / (float)bmp.originalHeight;
					float x0 = x * TileSize, x1 = x0 + TileSize;
					float y0 = -y * TileSize, y1 = y0 - TileSize;
					vertices.Add(new VertexPositionTexture(new Vector3(x0, y0, 0), new Vector2(u0, v0)));
					vertices.Add(new VertexPositionTexture(new Vector3(x1, y0, 0), new Vector2(u1, v0)));
					vertices.Add(new VertexPositionTexture(new Vector3(x0, y1, 0), new Vector2(u0, v1)));
					vertices.Add(new VertexPositionTexture(new Vector3(x1, y0, 0), new Vector2(u1, v0)));
					vertices.Add(new VertexPositionTexture(new Vector3(x1, y1, 0), new Vector2(u1, v1)));
					vertices.Add(new VertexPositionTexture(new Vector3(x0, y1, 0), new Vector2(u0, v1)));
				}
			if (vertices.Count == 0)
				return null;

			LayerBatch batch = new LayerBatch();
			batch.nBmp = nBmp;
			batch.tex = bmp.tex;
			batch.x = bx;
			batch.y = by;
			batch.w = w;
			batch.h = h;
			batch.vertexBuffer = new VertexBuffer(g.GraphicsDevice, typeof(VertexPositionTexture), vertices.Count, BufferUsage.WriteOnly);
			batch.vertexBuffer.SetData(vertices.ToArray());
			return batch;
		}
	}
}
