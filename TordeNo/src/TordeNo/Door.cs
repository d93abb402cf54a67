/*
 * Animates level doors that open when the player or a duck comes near. scanLevel rebuilds a static
 * door list, building spaceship doors from start and end tiles in the tile layers and Egypt doors
 * from door objects. renderAllDoors must follow scanLevel, and once per call it moves each door's
 * openAmount in live, then draws it. live plays a distance-scaled sound whenever a door switches
 * between opening and closing. Spaceship doors are drawn through a scissor rectangle that shrinks
 * as the door opens; Egypt doors slide their sprite upward and fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Snippets;

namespace TordeNo {

	
	class Door {
		/// <summary>
		/// Squared distances, matching getDistanceToObjectSQR: within 96 the door opens, and its
		/// sound fades out entirely at 320.
		/// </summary>
		const int DISTANCIA_OPERTURA = 96 * 96;
		const int DISTANCIA_OPERTURA_NO_SOUND = 320 * 320;
		
		/// <summary>
		/// The first object sets the sprite colour and, while it is still in g.gameObjectList,
		/// keeps the door from moving.
		/// </summary>
		private List<GameObject> controlledDoorObjectList = new List<GameObject>();
		

		//Spaceship specific
		public RasterizerState rasterizerStateWithScissors = new RasterizerState() { ScissorTestEnable = true, CullMode = CullMode.None };
		
		/// <summary>
		/// Null until scanLevel runs.
		/// </summary>
		private static List<Door> doorList = null;

		/// <summary>
		/// Extent in tiles: x1,y1 is the top-left tile, and x2 or y2 is the far end along dir (0
		/// vertical, 1 horizontal).
		/// </summary>
		int x1, y1, x2, y2, dir;
		/// <summary>
		/// Ranges from 0 (closed) to longitudPorta (fully open).
		/// </summary>
		int openAmount;
		/// <summary>
		/// Door length in tiles shifted left by 12, so shifting it right by 9 gives the length in
		/// pixels at 8 per tile.
		/// </summary>
		int longitudPorta;
		/// <summary>
		/// Whether the door was opening on the last frame, so the sound plays only when the
		/// direction changes.
		/// </summary>
		int flancApertura;
		
		private static void initialize () {
			doorList = new List<Door> ();
		}
		
		public static void renderAllDoors () {
			for (int i = 0; i < doorList.Count (); i++) {
				doorList [i].live ();
				doorList [i].render ();
			}
		}
				
		/// <summary>
		/// Clamps rect, given in game-space pixels, to the game area, then scales it to screen
		/// pixels using screenWidth/gameWidth on both axes. A rectangle left with no area becomes
		/// empty. Example: with game width 320 and screen width 640, (−10, 5, 50, 20) clamps to
		/// (0,5)-(40,25) and becomes (0, 10, 80, 40).
		/// </summary>
		private Rectangle clipRectangleToGameWindow (Rectangle rect) {
			int x = rect.X; int y = rect.Y;
			int w = rect.X + rect.Width, h = rect.Y + rect.Height;
			
			float factorX = (float)g.screenWidth / (float)g.gameWidth;
			
			if (x >= 0) 			      {} else x = 0;
			if (y >= 0) 			      {} else y = 0;
			if (w <= g.gameWidth) 		  {} else w = g.gameWidth;
			if (h <= g.gameHeight) 		  {} else h = g.gameHeight;
			
			
			if (x < w) 			      {} else return new Rectangle (0, 0, 0, 0);
			if (y < h) 			      {} else return new Rectangle (0, 0, 0, 0);
			
			x = (int) (x * factorX);
			w = (int) (w * factorX);
			y = (int) (y * factorX);
			h = (int) (h * factorX);
			
			return new Rectangle (x, y, w - x, h - y);
			
		}
		
		
		
		/// <summary>
		/// Draws the closed part of a horizontal door as a row of pulsing sprites, clipped by a
		/// scissor strip whose length shrinks as openAmount grows.
		/// </summary>
		private void renderHorizontalSpaceshipDoor () {
			if (controlledDoorObjectList.Count () == 0) return;
			GTools.beginGameSpriteBatch (rasterizerStateWithScissors);
					
			int x, y;
			int type;
			int brightness;
			
			Vector2 v = g.game.gameToScreen (new Vector2 ((x1 << 3), (y1 << 3)), false);
			x = (int) v.X;
			y = (int) v.Y;
			int ampladaMax = longitudPorta;
			ampladaMax = ampladaMax - openAmount;
			
			// The closed length in pixels. For a 6-tile door, longitudPorta is 6 << 12 = 24576, so
			// a closed door gives 48 pixels and a half-open one gives 24.
			int desfase = ampladaMax >> 9;
			
			// The clip strip is 16 pixels thick across the door.
			int bali = 16;
			
			Vector2 v2 = g.game.gameToScreen (new Vector2 ((x1 << 3) + desfase, (y1 << 3) + bali), false);
			int x2 = (int) v2.X;
			int y2 = (int) v2.Y;
			type = 36;
			// Red doors use the sprite two frames after the blue one.
			if (controlledDoorObjectList [0].objType == ObjectType.DOOR_RED) type +=2;
			
			Rectangle rs = new Rectangle (x, y, x2 - x, y2 - y);
			rs = clipRectangleToGameWindow (rs);
			g.GraphicsDevice.ScissorRectangle = rs;
			
			v = g.game.gameToScreen (new Vector2 ((x1 << 3), (y1 << 3)), true);
			x = (int) v.X;
			y = (int) v.Y;										
						
			// One sprite per two tiles, spaced 16 pixels apart.
			for (int i = 0; i < this.x2 - x1; i += 2) {
				
				// Brightness pulses on a 2048 ms triangle: |1024 − t| spans 0..1024, >>3 gives
				// 0..128, and +128 gives 128..256. The open fraction times 256 is then subtracted,
				// so a fully open door falls to 0 or below and is skipped.
				brightness = g.tordeNoTime.totalMilis  &  2047;
				brightness = Math.Abs (1024 - brightness);
				brightness = (brightness >> 3) + 128;
				
				brightness -=  (int) ((float) openAmount / (float) longitudPorta * 256);
				
				if (brightness <= 0) continue;
				g.mspMan.render (g.gameSpriteBatch, g.objects1Anim, type, x + (i << 3), y, 0, false, brightness);
			
			}
			
			g.gameSpriteBatch.End ();
		}
		
		/// <summary>
		/// Same as the horizontal version with the axes swapped: the strip is 16 pixels wide and
		/// desfase pixels tall, and the sprites step down the door.
		/// </summary>
		private void renderVerticalSpaceshipDoor () {
			if (controlledDoorObjectList.Count () == 0) return;
			GTools.beginGameSpriteBatch (rasterizerStateWithScissors);

					
			int x, y;
			int type;
			int brightness;
			
			Vector2 v = g.game.gameToScreen (new Vector2 ((x1 << 3), (y1 << 3)), false);
			x = (int) v.X;
			y = (int) v.Y;
			
			int bali = 16;
			
			int ampladaMax = longitudPorta;
			ampladaMax = ampladaMax - openAmount;
			
			int desfase = ampladaMax >> 9;
			
			
			Vector2 v2 = g.game.gameToScreen (new Vector2 ((x1 << 3) + bali, (y1 << 3) + desfase), false);
			int x2 = (int) v2.X;
			int y2 = (int) v2.Y;
			type = 35;
			if (controlledDoorObjectList [0].objType == ObjectType.DOOR_RED) type +=2;
			Rectangle rs = new Rectangle (x, y, x2 - x, y2 - y);
			rs = clipRectangleToGameWindow (rs);
			g.GraphicsDevice.ScissorRectangle = rs;
			
			v = g.game.gameToScreen (new Vector2 ((x1 << 3), (y1 << 3)), true);
			x = (int) v.X;
			y = (int) v.Y;		
			for (int i = 0; i < this.y2 - y1; i += 2) {
				
				brightness = g.tordeNoTime.totalMilis  &  2047;
				brightness = Math.Abs (1024 - brightness);
				brightness = (brightness >> 3) + 128;
				
				brightness -=  (int) ((float) openAmount / (float) longitudPorta * 256);
				if (brightness <= 0) continue;
				g.mspMan.render (g.gameSpriteBatch, g.objects1Anim, type, x, y + (i << 3), 0, false, brightness);
			}
			
			g.gameSpriteBatch.End ();							
		}
		
		/// <summary>
		/// No scissor here. scanLevelEgypt gives every such door exactly one controlled object, and
		/// its single sprite slides up by openAmount &gt;&gt; 8 pixels, which is 48 at full open
		/// since longitudPorta is 12288.
		/// </summary>
		private void renderVerticalEgyptDoor () {
			GTools.beginGameSpriteBatch ();
					
			int x, y;
			int type;
			int brightness;
			
			Vector2 v = g.game.gameToScreen (new Vector2 ((x1 * 8), (y1 * 8)), false);
			x = (int) v.X;
			y = (int) v.Y;
			int bali = 16;
			
			int ampladaMax = longitudPorta * 3;
			ampladaMax = ampladaMax - openAmount;
			
			int desfase = ampladaMax >> 9;
			
			Vector2 v2 = g.game.gameToScreen (new Vector2 ((x1 * 8) + bali, (y1 * 8) + desfase), false);
			int x2 = (int) v2.X;
			int y2 = (int) v2.Y;
			type = 35;
			if (controlledDoorObjectList [0].objType == ObjectType.DOOR_RED) type += 2;
			
			v = g.game.gameToScreen (new Vector2 ((x1 * 8), (y1 * 8)), true);
			x = (int) v.X;
			y = (int) v.Y;
			
			brightness = 255;
			brightness -=  (int) ((float) openAmount / (float) longitudPorta * 256);
			// At full open, brightness is 255 − 256 = −1, so nothing is drawn.
			if (brightness > 0) g.mspMan.render (g.gameSpriteBatch, g.objects2Anim, type, x, y - (openAmount >> 8), 0, false, brightness);
			g.gameSpriteBatch.End ();		
		}
		
		private void render () {
			if (g.isSpaceship) {
				if (dir == 1) renderHorizontalSpaceshipDoor ();
				else renderVerticalSpaceshipDoor ();
			} else {
				renderVerticalEgyptDoor ();
			}

		}
		
		
		
		
		
		
		
		/// <summary>
		/// Replaces doorList with a fresh list for the current level and picks the scan by level
		/// type.
		/// </summary>
		public static void scanLevel () {

			
			initialize ();
			if (g.isSpaceship) scanLevelSpaceship ();
			else scanLevelEgypt ();
			
		}
		
		/// <summary>
		/// Each DOOR_RED or DOOR_BLUE object becomes a vertical door one tile wide and two tall, at
		/// the object's coordinates shifted right by 11.
		/// </summary>
		private static void scanLevelEgypt () {
			
			for (int i = 0; i < g.gameObjectList.Count (); i++) {
				if (g.gameObjectList [i].objType != ObjectType.DOOR_RED && g.gameObjectList [i].objType != ObjectType.DOOR_BLUE) continue;
				
				Door door = new Door ();
				door.dir = 0; //Vertical :D
				door.x1 = g.gameObjectList [i].x >> 11;
				door.x2 = (g.gameObjectList [i].x >> 11) + 1;
				
				door.y1 = g.gameObjectList [i].y >> 11;
				door.y2 = (g.gameObjectList [i].y >> 11) + 2;
				// 3 << 8 << 4 = 12288, a three-tile length in the same units as the spaceship
				// doors.
				door.longitudPorta = 3 << 8 << 4;
				
				door.controlledDoorObjectList = new List<GameObject> ();
				door.controlledDoorObjectList.Add (g.gameObjectList [i]);
				doorList.Add (door);
				
			}
			
			
		}
		
		/// <summary>
		/// Scans each layer on a 2-tile grid for tiles with property 16. The tile's row, (index
		/// &gt;&gt; 8) minus the generator row, halved, gives its part. A value of 3 starts a
		/// vertical door; 0 and 2 end vertical and horizontal doors and are skipped here; any other
		/// value starts a horizontal door.
		/// </summary>
		private static void scanLevelSpaceship () {

			
			int x, y;
			int doorgenInfoX = g.infoDoorGeneratorIndex & 0xff;
			int doorgenInfoY = g.infoDoorGeneratorIndex >> 8;
			
			for (int j = 0; j < g.map.layerList.Count (); j++) {
				TileLayer layer = g.map.layerList [j];
				for (y = 0; y < layer.sizeY; y += 2) {
					for (x = 0; x < layer.sizeX; x += 2) {

						uint xana = layer.getTileProperty (x, y, 16);
						if (xana == 0) continue;
						TileData xana2 = layer.getTileAt (x, y);
						int tilePortaX = (xana2.index >> 8) - doorgenInfoY;
						tilePortaX /= 2;
						if (tilePortaX == 0 || tilePortaX == 2) {
						} else if (tilePortaX == 3) {
							int nym;
							// Walks down in 2-tile steps to the next property-16 tile whose part
							// is 0.
							for (nym = y + 2; nym < layer.sizeY; nym += 2) {
								xana = layer.getTileProperty (x, nym, 16);
								if (xana == 0) continue;
								xana2 = layer.getTileAt (x, nym);
								tilePortaX = (xana2.index >> 8) - doorgenInfoY;
								tilePortaX /= 2;
								if (tilePortaX != 0) {
									continue;
								} else break;
							}
							
							if (nym == (layer.sizeY)) {
								//Hem arribat a la última pantalla i no hem trobat la porta final, aixo vol dir que tenim un error de disseny :D
								continue;
							}
							Door door = new Door ();
							door.dir = 0; //Vertical :D
						
							door.x1 = x;
							door.x2 = x;
							door.y1 = y;
							// The door runs to two tiles past its end part. For example, a start
							// at 4 and an end part at 10 give 8 tiles, so longitudPorta is 8 << 12
							// = 32768.
							door.y2 = nym + 2;
							door.longitudPorta = (nym + 2 - y) << 8;
							door.longitudPorta <<= 4;
						
							door.controlledDoorObjectList = new List<GameObject> ();
							
							// Objects in a one-tile-wide band between the start and end parts are
							// attached. Fewer than one or more than six stops the game.
							List<GameObject> glist = gt.getObjectListAt (x << 11, (y + 2) << 11, (x + 1) << 11, (nym) << 11);
							
							if (glist.Count () > 6 || glist.Count () <= 0) Tools.forceExit (String.Format ("Attached door problems {0},{1},{2}", g.currentLevel, x, y));
							
							foreach (GameObject gam in glist)
								door.controlledDoorObjectList.Add (gam);
							
							doorList.Add (door);
							
						} else {
							
							int nym;
							// Same search, but to the right and for a part of 2.
							for (nym = x + 2; nym < layer.sizeX; nym += 2) {
								xana = layer.getTileProperty (nym, y, 16);
								if (xana == 0) continue;
								xana2 = layer.getTileAt (nym, y);
								tilePortaX = (xana2.index >> 8) - doorgenInfoY;
								tilePortaX /= 2;
								if (tilePortaX != 2) {
									continue;
								} else break;
							}
							
							if (nym == (layer.sizeX)) {
								//Hem arribat a la última pantalla i no hem trobat la porta final, aixo vol dir que tenim un error de disseny :D
								continue;
							}
							Door door = new Door ();
							door.dir = 1; //Horitzontal :D
						
							door.x1 = x;
							door.x2 = nym + 2;
							door.y1 = y;
							door.y2 = y;
							door.longitudPorta = (nym + 2 - x) << 8;
							door.longitudPorta <<= 4;
						
							door.controlledDoorObjectList = new List<GameObject> ();
							
							List<GameObject> glist = gt.getObjectListAt ((x + 2) << 11, (y) << 11, (nym) << 11, (y + 1) << 11);
							
							if (glist.Count () > 6 || glist.Count () <= 0) Tools.forceExit (String.Format ("Attached door problems {0},{1},{2}", g.currentLevel, x, y));
							
							foreach (GameObject gam in glist)
								door.controlledDoorObjectList.Add (gam);
							
							doorList.Add (door);
							
						}

					}
				}
			}

		}
		

		
		
		/// <summary>
		/// Full volume within the opening range; beyond it, the volume falls linearly to 0 at the
		/// outer range. For example, 208² = 43264 gives (102400 − 43264) / 93184 ≈ 0.63.
		/// </summary>
		private void soPorta (int charDst) {
			
			SoundEffect effectToPlay;
			if (g.isSpaceship) effectToPlay = g.sfx.soundDoor;
			else effectToPlay = g.sfx.soundDoor2;

			
			//Sound part
			if (charDst <= DISTANCIA_OPERTURA) {
				Sound.playSfx (effectToPlay, 1f);
			} else if (charDst < DISTANCIA_OPERTURA_NO_SOUND) {
				const int maxDelta = DISTANCIA_OPERTURA_NO_SOUND - DISTANCIA_OPERTURA;
				float delta = (float) (DISTANCIA_OPERTURA_NO_SOUND - charDst) / (float) maxDelta;
				Sound.playSfx (effectToPlay, delta);
			}
		}
		
		
		private void live () {
			
			if (controlledDoorObjectList.Count () <= 0) return;
			// The door only reacts once its first controlled object has left the game object list.
			if (g.gameObjectList.Contains (controlledDoorObjectList [0])) return;
			
			int xm;
			int ym;
			const int distOpenning = DISTANCIA_OPERTURA;  //96
			
			bool continueOpenning = false;
			int dist1;
			int dist;
			int distPost = distOpenning;
			
			 // Door centre in pixels: x is (x1 + x2) × 8 / 2, and y is the bottom edge, or the
			 // vertical midpoint on Egypt levels.
			 xm = (x2 + x1) << 2;
			 ym = y2 << 3;

			if (g.isEgypt) {
				ym = ((y1 + y2) << 2);
			}
			
			dist1 = gt.getDistanceToObjectSQR (g.krusty, xm, ym);
			dist = dist1;
			distPost = dist1;
			
			// In teleport mode the player counts as 384 away, out of range, so only ducks can open
			// the door; that distance also sets the sound volume.
			if (g.krusty.teleportMode) distPost = dist = dist1 = 384 * 384;
			
			
			if (dist1 < distOpenning) continueOpenning = true;
			else {
				
				int dist2;
				
				
				// Otherwise, any duck within range keeps the door opening; the loop stops at the
				// first one found.
				foreach (GameObject gam in g.duckList) {
					dist2 = gt.getDistanceToObjectSQR (gam, xm, ym);
					if (dist2 < dist) dist = dist2;
					if (dist < distOpenning) {
						continueOpenning = true;
						break;
					}
				}				
				
				
				
				
				
			}
			
			// Step is milisThisFrame × longitudPorta / 512, so full travel takes 512 ms at any
			// length. For example, 16 ms with a longitudPorta of 12288 moves 384.
			int delta = g.tordeNoTime.milisThisFrame * longitudPorta >> 9;
			if (continueOpenning) {
				openAmount += delta;
				if (openAmount > longitudPorta) openAmount = longitudPorta;
				// Sound plays on the frame the door switches from closing to opening, and on the
				// reverse switch in the branch below.
				if (flancApertura == 0) soPorta (distPost);
				flancApertura = 1;
			} else {		
				openAmount -= delta;
				if (openAmount < 0) openAmount = 0;
				if (flancApertura == 1) soPorta (distPost);
				flancApertura = 0;										
			}
			
		}
		
		
	}
}
