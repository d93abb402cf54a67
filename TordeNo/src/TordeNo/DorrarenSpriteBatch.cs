/*
 * Batches textured quads into triangle lists drawn with a BasicEffect. Callers set the matrices
 * with begin, feed four corner vertices per sprite through addVertex, and call end. addVertex
 * turns each four corners into six vertices and draws the batch whenever the array fills, and end
 * draws whatever remains.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo
{
  class DorrarenSpriteBatch
  {
    private int bufferSize;
    private VertexPositionNormalTexture[] vertex;
    private int currentVertex=0;
    private GraphicsDevice device;
    private BasicEffect effect;

    public DorrarenSpriteBatch(GraphicsDevice gd, BasicEffect be, int spritesPerBatch)
    {
      // Each sprite takes two triangles of three vertices, so the array length is always a
      // multiple of six.
      this.bufferSize = spritesPerBatch * 6;
      this.effect = be;
      this.device = gd;
      vertex = new VertexPositionNormalTexture[bufferSize];
      currentVertex = 0;
    }

    public void addVertex(Vector3 pos, Vector3 normal, Vector2 texCoord)
    {     
        this.vertex[currentVertex].Normal = normal;
        this.vertex[currentVertex].Position = pos;
        vertex[currentVertex].TextureCoordinate = texCoord;
        currentVertex++;

        // After a sprite's fourth corner, the first and third corners are copied in to form
        // triangles (0,1,2) and (3,0,2). For a sprite starting at slot 0, slots 4 and 5 get copies
        // of slots 0 and 2.
        if ((currentVertex % 6) == (6 - 2))
        {
            this.vertex[currentVertex] = this.vertex[currentVertex - 4];
            this.vertex[currentVertex + 1] = this.vertex[currentVertex - 4 + 2];
            currentVertex += 2;
        }

        if (currentVertex >= bufferSize)
            flush(device);
    }

    public void begin(Matrix view, Matrix projection, Matrix world)
    {
        this.effect.View = view;
        this.effect.Projection = projection;
        this.effect.World = world;
        // Any vertices not yet drawn from the previous batch are dropped here.
        currentVertex = 0;
    }

    private void flush(GraphicsDevice gd)
    {

        if (currentVertex == 0)
            return;

        foreach (EffectPass pass in effect.CurrentTechnique.Passes)
        {
            pass.Apply();            
            // This is set after each Apply, so the texture in slot 0 is filtered linearly and
            // clamped at its edges.
            gd.SamplerStates[0] = SamplerState.LinearClamp;
            gd.DrawUserPrimitives(PrimitiveType.TriangleList, vertex, 0, currentVertex / 3);            
        }

        currentVertex = 0;
    }

    public void end(GraphicsDevice gd)
    {
        flush(gd);
    }
  }
}
