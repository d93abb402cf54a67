/*
 * Draws a composite sprite through an XNA SpriteBatch, using the pieces cut from an Animation2D's
 * textures. begin, end and the constructor do nothing, so the caller's SpriteBatch must already be
 * between its own Begin and End. The alpha overload of render builds a tint colour and hands over
 * to the colour overload, which draws each piece in turn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using Snippets;

namespace TordeNo
{
  class MacroSpriteBatch
  {
    public MacroSpriteBatch()
    {
    }

    public void begin(Vector2 screenPos)
    {
    }

    public void end(GraphicsDevice gd)
    {
      
    }

    public int registerAnimation2D(GraphicsDevice gd, Animation2D anim, int spritesPerBatch)
    {    
        // Each step inserts the entry at i again and removes the old copy, which is now at i+1.
        // The list keeps its length and order, and the result is always 0.
        for (int i = 0; i < anim.bmpList.Count(); i++)
        {
            Texture2DWithIndex tex2d = anim.bmpList[i];
            anim.bmpList.Insert(i, tex2d);
            anim.bmpList.RemoveAt(i + 1);
        }
        return (0);
    }

    public void render( SpriteBatch spriteBatch, Animation2D anim, int nMacroSprite, int xPos, int yPos, float zPos = 0, bool flipX = false, int alpha = 255, float zoom = 1f  )
    {      
      Color col;
      // An alpha of 128 gives white with alpha 128, while 255 uses Color.White.
      if(alpha != 255)
        col = new Color(255,255,255,alpha);
      else col = Color.White;

      render( spriteBatch, anim, nMacroSprite, xPos,  yPos,  zPos,  flipX, col, zoom);
    }

    public void render(SpriteBatch spriteBatch, Animation2D anim, int nMacroSprite, int xPos, int yPos, float zPos, bool flipX, Color col, float zoom = 1f ) 
    {
        MacroSprite ms = anim.spriteList[nMacroSprite];
        SubSprite subspr;
        int texIndex;
        Texture2D tex;

        for( int n = 0; n < ms.subspriteList.Count(); n++ )
        {				   
      	    subspr 	= ms.subspriteList[n];
      	    texIndex  	= subspr.texIndex;
      	    tex 	= anim.bmpList[texIndex].tex;
      	    
      	    //NumBatch   dona en quin dels batching es el que pintem
      	    int auxNBatch = anim.bmpList[texIndex].batchTexIndex; 
      	    
      	    // Piece offsets are added unscaled; only the destination width and height are
      	    // multiplied by zoom. A 10 by 8 piece at zoom 3 covers 30 by 24 pixels, truncated to
      	    // int.
      	    int xSubPos = xPos + subspr.tx;
      	    int ySubPos = yPos + subspr.ty;          

            // Each piece is mirrored within its own rectangle, because the tx offsets are not
            // negated.
            if(flipX == true)
            {  
              spriteBatch.Draw(tex,  new Rectangle(xSubPos, ySubPos, (int)(subspr.w * zoom), (int)(subspr.h * zoom)), new Rectangle(subspr.x,subspr.y,subspr.w,subspr.h),col,0, Vector2.Zero , SpriteEffects.FlipHorizontally, 0);
            }
            else
            {
              spriteBatch.Draw(tex,  new Rectangle(xSubPos, ySubPos, (int)(subspr.w * zoom), (int)(subspr.h * zoom)), new Rectangle(subspr.x,subspr.y,subspr.w,subspr.h),col);       
            }
      	     
        }
    } 
  }
}
