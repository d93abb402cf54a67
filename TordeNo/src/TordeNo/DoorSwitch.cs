/*
 * Animates spaceship door switches by rewriting tiles in the map layer and drawing a matching
 * sprite. scanLevel finds each switch's top-left tile and attaches the one game object lying over
 * it. On each call, live rewrites a 4x2 block of tiles from that object's switchStatus and the
 * clock, and draw paints the same frame from the sprite sheet. Both rely on the static
 * doorSwitchList that scanLevel builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Snippets;


namespace TordeNo {
	class DoorSwitch {
	
		/// <summary>
		/// Filled by scanLevel; live and draw walk it.
		/// </summary>
		public static List<DoorSwitch> doorSwitchList;
		
		public TileLayer layer;
		public int x1;
		public int y1;
		public GameObject attachedSwitch;
		/// <summary>
		/// Row offset of the switch tiles; liveDoorSwitch sets it to 4 once the switch is on.
		/// </summary>
		public int offY;
		
		
		
		public static void init () {
			doorSwitchList = new List<DoorSwitch> ();
		}
		
		
		
		
		/// <summary>
		/// Only layers with both speeds at 65536 are scanned, tile by tile, for tiles with property
		/// 17.
		/// </summary>
		public static void scanLevel () {
			init ();
			
			int x, y;
			int doorSwitchInfoX = g.infoDoorSwitchIndex & 0xff;
			int doorSwitchInfoY = g.infoDoorSwitchIndex >> 8;

			foreach (TileLayer layer in g.map.layerList) {
				if (layer.speedX != 65536) continue;
				if (layer.speedY != 65536) continue;

				for (y = 0; y < layer.sizeY; y++) {
					for (x = 0; x < layer.sizeX; x++) {
						
						uint xana = layer.getTileProperty (x, y, 17);
						if (xana == 0) continue;
						
						TileData xana2 = layer.getTileAt (x, y);
						// Tile index packs the column in the low byte and the row in the high
						// byte. A switch's top-left tile sits in the switch column at an even row
						// offset from g.infoDoorSwitchIndex.
						int innerX = (xana2.index & 0xff) - doorSwitchInfoX;
						int innerY = (xana2.index >> 8) - doorSwitchInfoY;
						if (innerX != 0) continue;
						if ((innerY & 1) != 0) continue;
						
						//We have door switch here.
						
						
						DoorSwitch doorSwitch = new DoorSwitch ();
						doorSwitch.layer = layer;
						doorSwitch.x1 = x;
						doorSwitch.y1 = y;
						doorSwitch.offY = innerY;

						
						// Exactly one object must lie in the 4x8-tile area from the switch tile,
						// or the game stops.
						List<GameObject> doorSwitchList = gt.getObjectListAt (x << 11, y << 11, (x + 4) << 11, (y + 8) << 11);
						if (doorSwitchList.Count () != 1) Tools.forceExit (String.Format ("Problems looking out for switches {0},{1},{2}", g.currentLevel, x, y));
						doorSwitch.attachedSwitch = doorSwitchList [0];
						
						DoorSwitch.doorSwitchList.Add (doorSwitch);
						
					}
				}
			}
			
		}
		
		
		public static void renderPortes () {
		}
		
		public static void live () {
			foreach (DoorSwitch doorSwitch in doorSwitchList) {
				doorSwitch.liveDoorSwitch ();
			}
		}
		
		public void liveDoorSwitch () {
			
			int doorSwitchInfoX = g.infoDoorSwitchIndex & 0xff;
			int doorSwitchInfoY = g.infoDoorSwitchIndex >> 8;
			
			
			int destX, destY;
			
			// Once the switch status is 1, offY becomes 4 for good and the frame stays fixed.
			// Before that, the column steps 4 tiles every 256 ms through four frames; for example,
			// totalMilis 300 gives (1023 − 300)/256 = 2, so the column moves by 8.
			if (attachedSwitch.switchStatus == 1) offY = 4; else doorSwitchInfoX += ((1023 - (g.tordeNoTime.totalMilis & 1023)) / 256) * 4;
			
			for (destY = 0; destY < 2; destY++) {
				for (destX = 0; destX < 4; destX++) {
					TileData tile = new TileData ();
					tile.bmpID = (byte) g.infoDoorBmp;
					// Writes one tile of the 4x2 block from bitmap g.infoDoorBmp, with the column
					// in the low byte and the row in the high byte.
					tile.index = (ushort) (doorSwitchInfoX + destX + ((doorSwitchInfoY + destY + offY) << 8));
					tile.flags = 0;
					this.layer.setTile (x1 + destX, y1 + destY, tile);
				}

			}
			
			return;

			
			
		}
		
		
		public static void draw () {
			foreach (DoorSwitch doorSwitch in doorSwitchList) {
				doorSwitch.drawDoorSwitch ();
			}
		}
		
		/// <summary>
		/// Draws the same frame as a 32x16 sprite from g.img.spritesAlone. Its source sits 8 tiles
		/// left of and 14 rows above the switch info, and 6 rows lower on Egypt levels. It is
		/// placed at the switch's screen position for its layer, divided by g.zoom.
		/// </summary>
		public void drawDoorSwitch () {
			
			int doorSwitchInfoX = g.infoDoorSwitchIndex & 0xff;
			int doorSwitchInfoY = g.infoDoorSwitchIndex >> 8;		
			
			doorSwitchInfoX -= 8;
			doorSwitchInfoY -= 14;
			
			
			
			if (attachedSwitch.switchStatus == 1) doorSwitchInfoY += 4; else {
				doorSwitchInfoX += ((1023 - (g.tordeNoTime.totalMilis & 1023)) / 256) * 4;
				doorSwitchInfoY += offY;
			}
			
			Rectangle destRect, srcRect;
			Texture2D tex = g.img.spritesAlone;
			if (g.isEgypt) doorSwitchInfoY += 6;
			
			srcRect = new Rectangle (doorSwitchInfoX * 8, doorSwitchInfoY * 8, 32, 16);
			destRect = new Rectangle (0, 0, 32, 16);
			Vector2 v1 = GameClass.gameToScreenForLayer (new Vector2 (x1 * 8, y1 * 8), layer.id);
		
			destRect.X = (int) (v1.X / g.zoom) - 1;
			destRect.Y = (int) (v1.Y / g.zoom);
		
			destRect.X = destRect.X + 1; //no sé pk cal això, però ho arregla bastant bé :/
			destRect.Y = destRect.Y + 1;
			
			g.gameSpriteBatch.Draw (tex, destRect, srcRect, Color.White);
		}
		

	}
}
