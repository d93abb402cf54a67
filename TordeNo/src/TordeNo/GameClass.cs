/*
 * Runs one frame of gameplay as two halves: update advances game logic and draw renders the world,
 * then the GUI, then feeds the duck-proximity volume to the sound system. The two halves are
 * linked through lastDrawTime, which draw stamps and update checks, so logic stops advancing when
 * drawing has stalled for more than 60 ms. All state is shared through the static g holder: camera
 * position, zoom, map layers, object and duck lists, and level flags. Coordinate helpers convert
 * between screen and game space from g.zoom and g.cameraPos, and draw recomputes the camera from
 * the player's position each frame before drawing the layers.
 */
using System;
using System.Collections.Generic;

using System.Xml.Linq;

using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Microsoft.Xna.Framework;


using Snippets;



namespace TordeNo
{
    class GameClass
    {
		/// <summary>
		/// Draws the tutorial, the player, every animated game object and every duck; the caller
		/// must already have begun g.gameSpriteBatch, and the caller must end it afterwards.
		/// </summary>
		private void renderSprites()
		{
			// The caller's batch is closed so the tutorial can be drawn in its own batch with
			// LinearClamp sampling.
			g.gameSpriteBatch.End();
			GTools.beginGameSpriteBatch(null, SamplerState.LinearClamp);

			Tutorial.draw(g.tordeNoTime);

			g.gameSpriteBatch.End();

			GTools.beginGameSpriteBatch(null, null);
			// The sprite manager is started with the camera position, so the renders up to
			// mspMan.end are positioned relative to the camera.
			g.mspMan.begin(g.cameraPos);

            g.krusty.render();

			for (int i = 0; i < g.gameObjectList.Count(); i++)
			{
				// Objects without an animation have nothing to draw and are skipped.
				if (g.gameObjectList[i].animation != null)
					g.gameObjectList[i].render();
			}

			for (int i = 0; i < g.duckList.Count(); i++)
			{
				g.duckList[i].render();
			}

			// The game sprite batch opened above is left open; draw closes it after this call
			// returns.
			g.mspMan.end(g.GraphicsDevice);
		}


        /// <summary>
        /// Time stamp of the last draw call, in g.tordeNoTime.totalMilis units; read by update to
        /// detect a stalled draw loop.
        /// </summary>
        private int lastDrawTime = 0;

		public void update(TordeNoTime gameTime)
		{
            // If more than 60 ms have passed since the last draw, the whole update, including the
            // fade and menus, is skipped for this call.
            if (g.tordeNoTime.totalMilis - lastDrawTime > 60) return;

			bool updateLogic = true;

			Profiler.startStopwatch(0);

			if (g.shopMode)
			{
				Shop.updateShop();
				// The shop runs its own update instead of the world, so objects, ducks and the
				// player stay frozen while it is open.
				updateLogic = false;
			}

			if (g.pauseMode)
			{
				updateLogic = false;
			}

			if (updateLogic)
			{
				g.keyb.live();

				// Level time advances by a fixed 16 ms per logic step, not by the real frame time,
				// so it also stops while paused or in the shop.
				g.currentLevelMilis += 16;

				GameObject.checkRatsGlobalProcess ();

				// Es fa un update de l'estat del switch
				DoorSwitch.live();

				// Es fa un update dels Ducks!
				for (int i = g.duckList.Count - 1; i >= 0; i--)
				{
					// The list is walked from the end so that RemoveAt(i) only shifts elements
					// that have already been processed.
					bool removed = g.duckList[i].liveRat();

					if (removed)
					{
						g.duckList.RemoveAt(i);
					}
				}

				for (int i = 0; i < g.gameObjectList.Count(); i++)
				{
					bool rm = g.gameObjectList[i].liveObject();
					// Here a false result means the object is finished; after removal, i is
					// stepped back so the element that slid into slot i is not skipped.
					if (!rm)
					{
						g.gameObjectList.Remove(g.gameObjectList[i]);
						i--;
					}
				}

				if (g.krusty != null)
                {
					// While the level is ending the player ignores input, although it is still
					// rendered by draw.
					if (! g.endingLevel) g.krusty.controller();
                }

                Explosion.processExplosionTiles();
			}
   

			// Messages and the in-game menu keep updating even when paused or in the shop.
			IngameMessage.generateGameMessages();

			IngameMenu.update(g.tordeNoTime);
				
			#region Do the fadeout
			if (g.endingLevel)
			{
				// The fade grows 0.2 alpha per millisecond: a 16 ms frame adds 3.2, reaching the
				// 255 cap after about 1275 ms.
				g.fadeout += g.tordeNoTime.milisThisFrame * 0.2f;
				if (g.fadeout >= 255) g.fadeout = 255;
			}
			#endregion

			Profiler.stopStopwatch(0);

		}


		public Microsoft.Xna.Framework.Vector2 screenToGame(Microsoft.Xna.Framework.Vector2 screenPos)
		{
			// Undoes the zoom first, then adds the camera: with zoom 2 and camera (100, 50),
			// screen (40, 20) becomes (20, 10) and then game (120, 60).
			screenPos /= g.zoom;
			float worldX = screenPos.X + g.cameraPos.X;
			float worldY = screenPos.Y + g.cameraPos.Y;

			return new Microsoft.Xna.Framework.Vector2 (worldX, worldY);
		}

		/// <summary>
		/// Inverse of screenToGame; with noZoom the result is the unzoomed offset from the camera,
		/// for callers that scale separately.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 gameToScreen(Microsoft.Xna.Framework.Vector2 gamePos, bool noZoom = false)
		{
			float screenX = gamePos.X - g.cameraPos.X;
			float screenY = gamePos.Y - g.cameraPos.Y;

			if (noZoom)
				return new Vector2(screenX, screenY);
			else
				return new Vector2(screenX * g.zoom, screenY * g.zoom);
		}

		/// <summary>
		/// Same calculation as screenToGame but static; the result depends only on zoom and camera,
		/// not on nLayer.
		/// </summary>
		public static Microsoft.Xna.Framework.Vector2 screenToGameForLayer(Microsoft.Xna.Framework.Vector2 screenPos, int nLayer)
		{
			screenPos /= g.zoom;

			float worldX = screenPos.X + g.cameraPos.X;
			float worldY = screenPos.Y + g.cameraPos.Y;

			return new Microsoft.Xna.Framework.Vector2 (worldX, worldY);
		}

		/// <summary>
		/// Static counterpart of gameToScreen with zoom always applied; nLayer does not enter the
		/// result.
		/// </summary>
		public static Microsoft.Xna.Framework.Vector2 gameToScreenForLayer(Microsoft.Xna.Framework.Vector2 gamePos, int nLayer)
		{
			float screenX = gamePos.X - g.cameraPos.X ;
			float screenY = gamePos.Y - g.cameraPos.Y ;

            return new Vector2(screenX * g.zoom, screenY * g.zoom);
		}

		/// <summary>
		/// Created lazily on the first optimized-layer render and reused every frame after that.
		/// </summary>
		BasicEffect renderEffect = null;
        /// <summary>
        /// Count of vertex-buffer batches drawn this frame; reset at the start of the layer loop in
        /// draw.
        /// </summary>
        int totalRenderedLayers = 0;

		/// <summary>
		/// Rectangle covered by the black fade overlay in GUI coordinates.
		/// </summary>
		int _x = 0;
		int _y = 0;
		int _w = 728;
		int _h = 480;

		/// <summary>
		/// Draws a layer whose tiles are pre-built into vertex buffers grouped by texture, using an
		/// orthographic BasicEffect instead of the sprite batch, and skips batches outside the
		/// visible tile range.
		/// </summary>
		private void renderOptimizedLayer(int nLayer, LayerBatcher optimizedLayer)
		{
			const int tileSize=8;

			if (optimizedLayer == null) return;
			if (optimizedLayer.layersPerBmp == null) return;

			float multiX = ((float)g.screenWidth / (float)g.gameWidth);
			// z combines the screen-to-game scale and the zoom, so the projection below spans
			// exactly the visible game area.
			float z = multiX * g.zoom;

			TileLayer layer = g.map.layerList[nLayer];

			Vector2 scrollTopLeft = GameClass.screenToGameForLayer(new Vector2 (0,0), nLayer);
			Vector2 scrollBottomRight = GameClass.screenToGameForLayer(new Vector2 (g.gameWidth, g.gameHeight), nLayer);


			// Visible area in 8-pixel tile units; the bounds are incremented next so a partially
			// visible tile at the right or bottom is kept.
			int minTileX = (int)scrollTopLeft.X / tileSize;
			int minTileY = (int)scrollTopLeft.Y / tileSize;
			int maxTileX = (int)scrollBottomRight.X / tileSize;
			int maxTileY = (int)scrollBottomRight.Y / tileSize;

			maxTileX++;
			maxTileY++;


			if (renderEffect == null)
				renderEffect = new Microsoft.Xna.Framework.Graphics.BasicEffect (g.GraphicsDevice);

			renderEffect.TextureEnabled = true;
			renderEffect.Texture = null;
			renderEffect.VertexColorEnabled = false;

			renderEffect.World = Matrix.Identity;

			// The orthographic volume is centred on the origin, so the view translation below must
			// move the camera corner to the top-left.
			renderEffect.Projection = Matrix.CreateOrthographic(g.screenWidth / z, g.screenHeight / z , -10f, 10f);


			int j = (int)(g.cameraPos.X * layer.speedY / 65536);
			int k = (int)(g.cameraPos.Y * layer.speedY / 65536);
			j -= (int)(layer.posX * (layer.speedX / 65536f) / g.zoom);
			k -= (int)(layer.posY * (layer.speedY / 65536f) / g.zoom);

			// Y is positive here because the projection's Y axis points up while game Y points
			// down; the half-screen shifts move the origin from the centre to the top-left corner.
			Vector3 v = new Vector3(-j, k, 0);
			v.X -= g.screenWidth / 2 / z;
			v.Y += g.screenHeight / 2 / z;

			renderEffect.View = Matrix.CreateTranslation(v);

			foreach(List<LayerBatch> list in optimizedLayer.layersPerBmp )
			{
				// Every batch in a group shares a texture, so it is set and the pass applied once
				// per group.
				if (list.Count() < 1) continue;


				renderEffect.Texture = list[0].tex;
				// Es farà servir el primer.
				renderEffect.CurrentTechnique.Passes[0].Apply();

				foreach(LayerBatch l in list)
				{
					// A batch is skipped when its tile rectangle does not overlap the visible
					// range on either axis.
					if (minTileX > l.x + l.w) continue;
					if (minTileY > l.y + l.h) continue;
					if (maxTileX < l.x) continue;
					if (maxTileY < l.y) continue;

					g.GraphicsDevice.SetVertexBuffer(l.vertexBuffer);
					// Each triangle uses three vertices, so a buffer of 600 vertices draws 200
					// triangles.
					g.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList,	0, l.vertexBuffer.VertexCount / 3);
                    totalRenderedLayers++;
				}
			}
		}


		/// <summary>
		/// Draws a layer tile by tile through the already-begun game sprite batch, used for layers
		/// whose scroll speed differs from the camera.
		/// </summary>
		private void renderLayer(int nLayer)
		{
			const int tileSize=8;

			TileLayer layer = g.map.layerList[nLayer];
            
			Vector2 scrollTopLeft = GameClass.screenToGameForLayer(new Vector2 (0,0), nLayer);
			Vector2 scrollBottomRight = GameClass.screenToGameForLayer(new Vector2 (g.gameWidth, g.gameHeight), nLayer);

            int renderedTiles = 0;

			int minTileX = (int)scrollTopLeft.X / tileSize;
			int minTileY = (int)scrollTopLeft.Y / tileSize;
			int maxTileX = (int)scrollBottomRight.X / tileSize;
			int maxTileY = (int)scrollBottomRight.Y / tileSize;

			maxTileX++;
			maxTileY++;

			// El canvas de juego es muy grande, así que no hay motivo de tantas comprobaciones
			// hacia arriba.
			if (minTileY < 0) 
				minTileY = 0;
			
			// Upper bounds are exclusive in the loops below, so clamping to sizeY and sizeX keeps
			// every index inside layer.data.
			if (maxTileY >= layer.sizeY) 
				maxTileY = layer.sizeY;
			
			if (minTileX < 0)
                minTileX = 0;

            if (maxTileX >= layer.sizeX)
                maxTileX = layer.sizeX;

			// does the layer scroll ?

			int j = (int)(g.cameraPos.X * layer.speedX / 65536);
			int k = (int)(g.cameraPos.Y * layer.speedY / 65536);

			// Speeds are 16.16 fixed point, 65536 meaning the layer moves with the camera; for any
			// other speed the visible-range culling above does not apply, so every tile of the
			// layer is visited.
			if (layer.speedX != 65536 || layer.speedY != 65536)
			{
				minTileY =0;
				minTileX=0;
				maxTileX = layer.sizeX;
				maxTileY = layer.sizeY;
			}


			// The layer's own position is scaled by its speed and divided by the zoom before being
			// subtracted from the scroll.
			j -= (int)(layer.posX * (layer.speedX / 65536f) / g.zoom);
			k -= (int)(layer.posY * (layer.speedY / 65536f) / g.zoom);

			
			for(int y=minTileY; y < maxTileY; y++)
			{
				int localY = y * tileSize - k;

			
				for(int x = minTileX; x < maxTileX; x++)
				{
					int localX = x * tileSize - j;

					// Tile data is stored row by row, sizeX entries per row.
					TileData td = layer.data[x + y*layer.sizeX];
					
					// ID 255 has to be marked exactly like this (no more than 255 maps can be
					// created).
					if (td.bmpID == 255) // Ho han de marcar tal qual (no es poden crear més de 255 mapes)
						continue; // Invalid Tile ID

					Texture2D tex = g.map.bmpList[(int)td.bmpID].tex;
					// index packs atlas column and row in base 256; index 513 gives column 1, row
					// 2, so the source starts at (11, 21) because atlas cells are 10 pixels apart
					// with a 1-pixel border.
					int offsetX = (td.index) % 256;
					int offsetY = td.index / 256;

					g.gameSpriteBatch.Draw(tex,
						new Rectangle(localX, localY + 1, tileSize, tileSize),
						new Rectangle(offsetX*10 + 1, offsetY*10 + 1, tileSize, tileSize),
						Color.White);

                    renderedTiles++;
					
				}
			}			
		}



		/// <summary>
		/// Centres the camera on the player, clamps it so the view stays inside the map, then adds
		/// explosion shake.
		/// </summary>
		private void controlCameraPosition()
		{
			// Player coordinates are stored in 1/256-pixel units.
			g.cameraPos = new Vector2(g.krusty.x / 256f, g.krusty.y / 256f);
			g.cameraPos.X -= g.gameWidth / 2 / g.zoom;

			// Encara que no dibuixem aquesta part, el canvas de joc es el mateix!
			if (!g.advertsShown)
				g.cameraPos.Y -= g.gameHeight / 2 / g.zoom;
			else
				g.cameraPos.Y -= (g.gameHeight+80) / 2 / g.zoom;

			// The map size in pixels is taken from the last layer, at 8 pixels per tile.
			int lastLayerNum=g.map.layerList.Count()-1;
			TileLayer lastLayer = g.map.layerList[lastLayerNum];
			Vector2 screenPos = gameToScreen(new Vector2(lastLayer.sizeX*8, lastLayer.sizeY*8));

			// If the map's right or bottom edge would appear inside the view, the camera is pulled
			// back so that edge meets the view edge.
			if (screenPos.X < g.gameWidth)
				g.cameraPos.X -= (g.gameWidth - screenPos.X) / g.zoom;

			if (screenPos.Y < g.gameHeight)
				g.cameraPos.Y -= (g.gameHeight - screenPos.Y) / g.zoom;

			int top = 0;
			if (g.advertsShown) top = 80;

			// The left and top clamps run after the right and bottom ones, so on a map smaller
			// than the view the top-left edge wins; with adverts shown the top limit is 80 pixels.
			screenPos = gameToScreen(new Vector2 (0, 0));
			if (screenPos.X > 0)
				g.cameraPos.X += screenPos.X / g.zoom;

			if (screenPos.Y > top)
				g.cameraPos.Y += (screenPos.Y-top) / g.zoom;

			// Shake uses sine waves with different periods on each axis; with zero amplitude the
			// camera is unchanged.
			g.cameraPos.X = g.cameraPos.X + (float)( 0.05f * g.explosionCameraShakeAmplitude * Math.Sin(g.tordeNoTime.totalMilis / 10f));
			g.cameraPos.Y = g.cameraPos.Y + (float)( 0.05f * g.explosionCameraShakeAmplitude * Math.Sin(g.tordeNoTime.totalMilis / 15f));
		}		


        /// <summary>
        /// Draws coin sprite 20 with its amount printed 15 pixels to the right, e.g. "x12".
        /// </summary>
        public static void renderMonedaAmbPreu(int x, int y, int preu)
        {
			g.mspMan.render(g.guiSpriteBatch, g.objects1Anim, 20, x, y, 0, false, 255, 3);
			g.ingameFont.print(g.guiSpriteBatch, x+15, y, String.Format("x{0}", preu), PrintFlags.Centered);
		}

		private void renderScoreboard()
		{
			// The level banner shows only in the first second of a level, outside replays and on
			// levels other than 1 and 6; world and sub-level are shown 1-based.
			if (g.currentLevelMilis < 1000 && ! ReplayHelper.isReplayModeActive() && g.currentLevel != 1 && g.currentLevel != 6)
			{
                g.defaultFont.setScale(2, 2);
                g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, g.guiHeight / 2 - 110, String.Format("LEVEL {0}-{1}", g.currentWorld + 1, g.currentSubLevel + 1),
					PrintFlags.Centered | PrintFlags.ScaleDiv2 | PrintFlags.NoZoom);
			}

			if (ReplayHelper.isReplayModeActive())
			{
				// "SOLUTION" blinks, visible in the first 500 ms of every second.
				if (g.tordeNoTime.totalMilis % 1000 < 500)
					g.defaultFont.print(g.guiSpriteBatch, g.guiWidth / 2, 96, "SOLUTION" , PrintFlags.Centered);
			}

            // This counter rises once per draw, so the money display is shown only for the first
            // 119 draws after the counter is reset to zero.
            g.showMoneyTimeRemaining++;
			if (g.money > 0 )
				if (g.showMoneyTimeRemaining < 120)
				{
					renderMonedaAmbPreu(g.guiWidth - 210, 70, g.money);
				}


			// Six heart slots 40 pixels apart; the first krusty.life slots use the full-heart
			// sprite 21, the rest use sprite 23.
			int nHearts = 6;
			int heartOffsetX = 488;


            for (int i = 0; i < nHearts; i++)
            {
                int offsetIndex = 23;
				if (i < g.krusty.life) offsetIndex = 21;

				g.mspMan.render (g.guiSpriteBatch, gt.getObjectsMSP(), offsetIndex, heartOffsetX + i * 40, 8, 0, false, 255, 2);
            }


			if (!g.shopMode)
			{
				renderJumpActionGrabMode1();
			}
		}

		/// <summary>
		/// Draws the grab frame with the carried object, then the on-screen buttons and pad or the
		/// keyboard hint, depending on the control method.
		/// </summary>
		private void renderJumpActionGrabMode1()
		{
			renderMarcObjecte(getGrabButtonPlace());
			if (g.krusty.maleta != null)
				renderObjecte(getGrabButtonPlace());

			float minAlpha;
			float buttonAlpha = 128f;
			// From level 5 the buttons fade by 0.03 alpha per ms from 128: after 1000 ms alpha is
			// 98, and it stops at 96, or at 32 beyond level 10.
			if (g.currentLevel > 4)
			{
				buttonAlpha -= g.currentLevelMilis * 0.03f;
				minAlpha = 96f;
				if (g.currentLevel > 10) minAlpha = 32f;
				if (buttonAlpha < minAlpha) buttonAlpha = minAlpha;
			}

			if (g.cfg.controlMethod == ControlMethod.InScreenControls)
			{
				g.guiSpriteBatch.Draw(g.img.miscButtons, getActionButtonPlace(), new Rectangle(96, 0, 96, 96), new Color(255, 255, 255, (int)buttonAlpha));
				g.guiSpriteBatch.Draw(g.img.miscButtons, getJumpButtonPlace(), new Rectangle(0, 0, 96, 96), new Color(255, 255, 255, (int)buttonAlpha));
			}

            // Virtual pad posicionado a la esquina inferior izquierda
            if (g.cfg.controlMethod == ControlMethod.InScreenControls)
            {
                float padAlpha = 255f;
                if (g.currentLevel > 10) padAlpha = 128f;

                Rectangle pad = new Rectangle(80, g.guiHeight - 96 - 32, 96, 96);
                g.guiSpriteBatch.Draw(g.img.miscButtons, pad, new Rectangle(2, 107, 96, 96), new Color(255, 255, 255, (int)padAlpha));

                Rectangle stick = new Rectangle(pad.X + 96 / 2 - 22 / 2, pad.Y + 96 / 2 - 22 / 2, 22, 22);

                Vector2 axis = g.virtualPad.getAxis();
                // Only the horizontal axis moves the stick, up to 48 pixels either way from the
                // pad centre.
                stick.X += (int)(axis.X * 48);

                g.guiSpriteBatch.Draw(g.img.miscButtons, stick, new Rectangle(114, 133, 22, 22), new Color(255, 255, 255, 255));
            }

			if (g.cfg.controlMethod == ControlMethod.Keyboard)
			{
				float alpha = 255f;
				// The keyboard hint fades out over 8500 ms of level time, except on level 1 where
				// it stays fully opaque.
				alpha -= g.currentLevelMilis  * 0.03f;

				if (g.currentLevel == 1)
					alpha = 255;
				
				if (alpha > 0)
				{
					Rectangle rect = new Rectangle(256, 140, 256, 116);
					Color alphaColor = new Color(255, 255, 255, (int)alpha);
					g.guiSpriteBatch.Draw(g.img.miscButtons, new Vector2(32, g.guiHeight-128), rect, alphaColor);
				}
			}
		}




		public Rectangle getGrabButtonPlace()
		{
			return new Rectangle(g.guiWidth - 96 - 16 + 4, 248, 90, 90);
		}


		public Rectangle getJumpButtonPlace()
		{
			return new Rectangle(g.guiWidth-96-16, g.guiHeight-96-16, 96, 96);
		}

		public Rectangle getActionButtonPlace()
		{
			return new Rectangle(g.guiWidth-96-16, 128, 96, 96);
		}

        void renderMarcObjecte(Rectangle dstRect)
        {
			int frmX=dstRect.X;
			int frmY=dstRect.Y;


            // This is the frontier (non alpha)
            g.guiSpriteBatch.Draw(g.img.miscButtons, new Rectangle(frmX, frmY, 90, 90), new Rectangle(197, 3, 90, 90), Color.White);

			// On level 1 the label blinks, hidden during the last 256 ms of each 1024 ms cycle;
			// the frame itself is drawn before this test.
			if (g.currentLevel == 1) if (g.tordeNoTime.totalMilis % 1024 > 768) return;

			Rectangle lombard;
			if (g.krusty.maleta == null)
				lombard = new Rectangle (292, 18, 62, 22);
			else
				lombard = new Rectangle(292, 44, 62, 22);
			
			g.guiSpriteBatch.Draw(g.img.miscButtons, new Rectangle(frmX+15, frmY-8, 62, 22), lombard, Color.White);
		}

		void renderObjecte(Rectangle dstRect)
		{
			int obj1 = g.krusty.maleta.getSprite();
			int gfxX, gfxY, gfxW, gfxH;
			gt.getSpriteMetrics(gt.getObjectsMSP(), obj1, out gfxX, out gfxY, out gfxW, out gfxH);

			// The sprite's gfxX and gfxY metrics are subtracted from a 20-pixel inset, so the
			// object's placement inside the frame depends on that sprite's metrics.
			g.mspMan.render(g.guiSpriteBatch, gt.getObjectsMSP(), obj1, dstRect.X+20-gfxX, dstRect.Y+20-gfxY , 0, false, 255, 3);
		}



        /// <summary>
        /// Renders the frame in layer order: background, map layers with sprites and doors inserted
        /// by depth, explosions, then the GUI and fade, then the player again while the level is
        /// ending.
        /// </summary>
        public void draw(TordeNoTime gameTime)
		{
            // Stamped first so update sees that drawing is still running.
            lastDrawTime = g.tordeNoTime.totalMilis;
			bool rendered_sprites = false;
			bool rendered_doors = false;

			Profiler.startStopwatch(2);

			FramerateCalculator.newFrame(g.tordeNoTime);

			g.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
			g.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

			// The background is drawn before the camera is recomputed, so it uses the camera
			// position from the previous frame.
			renderBackground();

			// here we center camera
			controlCameraPosition();
			totalRenderedLayers = 0;
			for(int i=0;i<g.map.layerList.Count();i++)
			{
				// Sprites are drawn once, just before the first layer with zValue below 65, so
				// layers before it are behind the sprites and later layers in front.
				if (!rendered_sprites && g.map.layerList[i].zValue < 65)
				{
					rendered_sprites = true;

					GTools.beginGameSpriteBatch();

					DoorSwitch.draw();
					drawExposionableTiles();
					renderSprites();


					g.gameSpriteBatch.End();

				}

				// Doors are drawn once, before the first layer with zValue at most 64.
				if (!rendered_doors && g.map.layerList[i].zValue <= 64)
				{
					Door.renderAllDoors();
					rendered_doors = true;
				}


				// Layers with non-parallax speed are drawn through the vertex-buffer batches;
				// parallax layers tile by tile, through the game sprite batch.
				if (g.map.layerList[i].speedX == 65536 && g.map.layerList[i].speedY == 65536)
				{
					// Depth testing and culling are turned off so the vertex-buffer triangles
					// always draw in list order whatever their winding.
					g.GraphicsDevice.DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.None;
					g.GraphicsDevice.RasterizerState = Microsoft.Xna.Framework.Graphics.RasterizerState.CullNone;
					renderOptimizedLayer(i, g.optimizedLayerList [i]);
					continue;
				}
				GTools.beginGameSpriteBatch();
				renderLayer(i);
				g.gameSpriteBatch.End();
			}


			// When no layer is below the sprite depth, sprites are drawn after every layer.
			if (! rendered_sprites)
			{
				GTools.beginGameSpriteBatch();

				renderSprites();

				g.gameSpriteBatch.End();
			}


			GTools.beginGameSpriteBatch();

			for (int i = 0; i < g.duckList.Count(); i++)
			{
				if (g.duckList[i] == null) continue;
				// Ducks in sequence 7 get an extra render here, after all layers, so it appears
				// above them.
				if (g.duckList[i].nSeq == 7)
					g.duckList[i].fixTransportRender();
			}
			Explosion.renderExplosions();


			g.gameSpriteBatch.End();

			Profiler.stopStopwatch(2);

			// Everything below is drawn in GUI coordinates, unaffected by camera and zoom.
			GTools.beginGuiSpriteBatch();

			Gui.MenuGenerator.RtDraw();

			if (g.shopMode)
			{
				Shop.renderShop();
			}

			renderScoreboard();

			IngameMessage.renderMessages();


			#region Dibuixar el fade

			// The overlay uses the alpha built up by update, covering the play area more as the
			// level ends.
			if (g.fadeout > 0)
			{
				Rectangle rect = new Rectangle(_x, _y, _w, _h);
				RectangleDrawer.draw(g.guiSpriteBatch, rect, new Color (0,0,0, (int)g.fadeout), -1f);
			}
			#endregion


			IngameMenu.draw(g.tordeNoTime);

			g.guiSpriteBatch.End();



			// Drawn after the GUI batch so the player stays visible above the black fade.
			if (g.endingLevel)
			{
				GTools.beginGameSpriteBatch(null, null);
				g.krusty.render();

				g.gameSpriteBatch.End();
			}
		
			// Feed into sound generator how near is krusty to the rats!
			processDuckSound();
		}

		/// <summary>
		/// Volume is the sum of each nearby duck's closeness, averaged over the level's duck count,
		/// with a floor of 0.1 while any duck remains.
		/// </summary>
		void processDuckSound()
		{
			float vol = 0;

			float volumeMaximAUnMetre = 170;

			for (int i = 0; i < g.duckList.Count (); i++) {
				// Distance is in pixels: the player position is shifted down by 8 bits from its
				// 1/256 units, and the square root turns the squared distance into a distance.
				float distancia = (float)Math.Sqrt ((float)gt.getDistanceToObjectSQR (g.duckList [i], g.krusty.x >> 8, g.krusty.y >> 8));

				if (distancia > volumeMaximAUnMetre)
					continue;

				// A duck at 0 pixels adds 1, one at 85 adds 0.5, one beyond 170 adds nothing.
				float ampVol = 1 - (distancia / volumeMaximAUnMetre);

				vol += ampVol;
			}

			// For example, with 4 level ducks and nearby contributions of 1 and 0.5, vol is 1.5 /
			// 4 = 0.375.
			vol = (vol / g.nLevelDucks);

			vol = Math.Max (vol, 0.1f);
			// An empty duck list silences the sound regardless of the 0.1 floor.
			if (g.duckList.Count () == 0) vol = 0;

			Sound.changeDuckVolume (vol);
		}

		/// <summary>
		/// Draws a 16x16 marker at every non-null entry of the explosion tile array, using a
		/// different source column in Egypt levels.
		/// </summary>
		void drawExposionableTiles()
		{
			float multi = 1 / g.zoom;

			if (g.explosionableTileArray == null) return;

			for(int i=0;i<g.explosionableTileArray.Length;i++)
			{
				if (g.explosionableTileArray [i] == null) continue;

				Rectangle src = new Rectangle (0, 14*8, 16, 16);
				if (g.isEgypt) src.X += (16+16);

				Rectangle dest = new Rectangle (100, 100, 16, 16);
				Vector2 point, screen;

				point = new Vector2((g.explosionableTileArray[i].x*8), (g.explosionableTileArray[i].y*8));

				screen = GameClass.gameToScreenForLayer (point, g.explosionableBaseLayer);


				// gameToScreenForLayer applies zoom, and multiplying by 1/zoom removes it again,
				// leaving the unzoomed offset from the camera; the +1 matches the one-pixel shift
				// used for tiles in renderLayer.
				dest.X = (int)(screen.X * multi) + 1;
				dest.Y = (int)(screen.Y * multi) + 1;

				g.gameSpriteBatch.Draw (g.img.spritesAlone, dest, src, Color.White);
			}
		}

		void renderBackground()
		{
			float bgScale = 1.2f;

			// Excepcions
			if (g.currentLevel == 4 ||
				g.currentLevel == 10||
				g.currentLevel == 27||
				g.currentLevel == 33)
			{
				// These levels draw no background image, leaving the black from the clear.
				return;
			}

			GTools.beginGameSpriteBatch(null, null);

			// The background scrolls at a tenth of the camera speed, giving a distant parallax.
			float bx = -g.cameraPos.X * 0.1f;
			float by = -g.cameraPos.Y * 0.1f;

			if (g.currentLevel == 17)
			{
				by += 0;
				bgScale = 1.3f;
			}

			if (g.currentLevel == 23)
			{
				by += 0;
				bx += 44;
			}

			if (g.currentLevel == 25) bgScale = 1.2f;
			if (g.currentLevel == 47) bgScale = 1.2f;

			// The image is scaled to cover the game area divided by zoom, enlarged by bgScale so
			// scrolling does not expose its edges as quickly.
			Rectangle r = new Rectangle ((int)bx, (int)by, (int)(bgScale*g.gameWidth/g.zoom), (int)(bgScale*g.gameHeight/g.zoom));

			// The spaceship flag selects the earth image; every other level uses the Egypt image.
			if (g.isSpaceship)
				g.gameSpriteBatch.Draw(g.img.earth, r, Color.White);
			else
				g.gameSpriteBatch.Draw(g.img.egypt, r, Color.White);

			g.gameSpriteBatch.End();

		}

	}
}
