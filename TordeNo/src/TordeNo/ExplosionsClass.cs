/*
 * Keeps a shared list of grid tiles that are exploding, steps each through an animation count
 * every tick, and spreads the blast to explodable neighbours and to bombs. Entries are added by
 * addTileToExplosion or addTileFromBombExplosion. processExplosionTiles advances them, clears
 * neighbouring map tiles, chains bombs, and sets the explosion sound volume and camera shake.
 * renderExplosions draws a frame chosen from each entry's status. Entries marked with iniMili 0
 * are dropped at the end of the tick that marked them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Snippets;

namespace TordeNo
{
	class ExplosionTile
	{
		public int x;
		public int y;
		/// <summary>
		/// While this equals the current totalMilis, processExplosionTiles skips the entry, so a
		/// tile only starts advancing on a later tick than the one that added it.
		/// </summary>
		public int iniMili; // 0 = not exploding now
		/// <summary>
		/// Ticks since the start: at 2 the blast spreads, above 7 the entry is marked for removal,
		/// and status/2 picks the frame in explTile.
		/// </summary>
		public int	explosionStatus;
		public ExplosionTile()
		{
		}
	}
	
	class Explosion
	{
		private static List<ExplosionTile> explosionTileList = new List<ExplosionTile>();
		/// <summary>
		/// Sound and shake are refreshed only on ticks when the low three bits of this counter are
		/// zero.
		/// </summary>
		private static int explFrame = 0;
		
		public static void resetExplosionTiles()
		{
			explosionTileList.Clear();
		}
		public static void addTileToExplosion(int x, int y)
		{
			ExplosionTile e = new ExplosionTile();
			e.x = x;
			e.y = y;
			e.iniMili = g.tordeNoTime.totalMilis;
			e.explosionStatus = 0;
			explosionTileList.Add(e);
		}
		
		public static void addTileFromBombExplosion(int x, int y)
		{
			// Pairs of (dx,dy) offsets; the 999 pair ends the list, giving 12 tiles.
			int[] tileCoorddinates = new int[]{ 0,0, -1,0, -2,0, -1,-1, -2,-2, -2,-3, -1,-3, 0,-3, 1,-3, 1,-2, 1,-1, 1,0, 999,999};
			int i = 0;
			while(true) {
				int xx = tileCoorddinates[i*2];
				int yy = tileCoorddinates[i*2+1];
				if (xx == 999)
					break;
				addTileToExplosion(x+xx, y+yy);
				i++;
			}
		}
		
		// xy are the tiles coords
		// returns an empty list if there are no tiles here to explode.
		private static List<TileListItem> getExplotableTileList(int x, int y)
		{
			List<TileListItem> retTileList = new List<TileListItem>();
			List<TileListItem> originalTileList;
			// The shift turns tile coordinates into map units, 2048 per tile, so the query covers
			// exactly one tile.
			x = x << 11;
			y = y << 11;
			originalTileList = g.map.getTileList(x,y,2048,2048, false);
			if (originalTileList.Count == 0)
				return retTileList;
			TileListItem tl;
			for (int i=0; i<originalTileList.Count; i++) {
				tl = originalTileList[i];
				// A non-zero value of property 14 marks the tile as explodable.
				uint explosionable = g.map.layerList[tl.nLayer].getTileProperty(tl.posX, tl.posY, 14);
				if (explosionable == 0)   // not explosionable
					continue;
				retTileList.Add(originalTileList[i]);
			}
			return retTileList;
		}
		
		
		public static 	void processExplosionTiles()
		{
			int i;
			
			if (explosionTileList.Count() == 0)
			{
				explFrame = 0;
				g.explosionCameraShakeAmplitude = 0;
				return;
			}

			int totalTilesExploded=0;
			int minDist=999999999;
			i=0;
			while(i < explosionTileList.Count())
			{
				// This also skips entries appended earlier in this same loop, so the blast moves
				// out one ring per tick.
				if (explosionTileList[i].iniMili == g.tordeNoTime.totalMilis)
				{
					i++;
					continue;
				}
				explosionTileList[i].explosionStatus++;
				if (explosionTileList[i].explosionStatus > 7) {
					explosionTileList[i].iniMili = 0;     // this makes the next tick to remove it.
				}
				
				// Each entry spreads only once, on the tick its status becomes 2.
				if (explosionTileList[i].explosionStatus != 2)
				{
					i++;
					continue;
				}
				
			
				for(int k=0; k<8; k++)
				{
					int dx = idxList[k*2];
					int dy = idxList[k*2+1];
					List<TileListItem> tl = getExplotableTileList(explosionTileList[i].x+dx, explosionTileList[i].y+dy);
					for(int t=0; t< tl.Count(); t++) {
						TileListItem oft = tl[t];
					    TileData dt = new TileData(); //clearTile
						dt.bmpID = 0xFF;  // clear tile
						g.map.layerList[oft.nLayer].setTile(oft.posX, oft.posY, dt);
						// One entry is added per cleared tile, so a cell with explodable tiles on
						// several layers gets several entries.
						addTileToExplosion(explosionTileList[i].x+dx, explosionTileList[i].y+dy);
						removeExplosionableTile(oft.posX, oft.posY);
						totalTilesExploded++;
						// Manhattan distance in tiles from the player's cell.
						int tileDist = Math.Abs((g.krusty.x >> 11) - oft.posX) + Math.Abs((g.krusty.y >> 11) - oft.posY);
						if(tileDist < minDist)
							minDist = tileDist;
					}
					int ex = explosionTileList[i].x+dx;
					int ey = explosionTileList[i].y+dy;
					List<GameObject> objListAtExplosionTile = gt.getObjectListAt(ex << 11, ey << 11, (ex+1)<<11, (ey+1) << 11);
					if (objListAtExplosionTile.Count() > 0)
					{
						for (int ot=0; ot< objListAtExplosionTile.Count(); ot++)
						{
							if (objListAtExplosionTile[ot].objType == ObjectType.BOMB)
							{
								// The bomb leaves the object list before it explodes, so later
								// queries cannot chain it again.
								g.gameObjectList.Remove(objListAtExplosionTile[ot]);
								addTileToExplosion(objListAtExplosionTile[ot].x >> 11, objListAtExplosionTile[ot].y >> 11);
								totalTilesExploded++;
								g.nBombsExplodedThisLevel++;
							}
						}
					}
				}
				
				i++;
			}
			// Example: 3 tiles exploded, nearest 60 away: 64-60=4, raised to 8, 3*8=24, raised to
			// 32. With no tiles, minDist stays huge and becomes 8.
			if ((explFrame & 7) == 0) {
				minDist = 64 - minDist;
				if (minDist < 8)
					minDist = 8;
				int explAmplitude = totalTilesExploded * minDist;
				if (explAmplitude > 255)
					explAmplitude = 255;
				if (explAmplitude < 32)
					explAmplitude = 32;
				Sound.playSfx(g.sfx.soundExplosion1, (float)(explAmplitude)/255f);
				g.explosionCameraShakeAmplitude = explAmplitude;
				// rand()&3 is 0 to 3, so the next refresh comes 5 to 8 ticks later.
				explFrame = cpp.rand() & 3;
			}
			explFrame ++;
			// Removing from the end keeps the remaining indices valid.
			for(i=explosionTileList.Count-1; i >= 0; i--)
				if (explosionTileList[i].iniMili == 0)
					explosionTileList.RemoveAt(i);
		}
		
		/// <summary>
		/// The eight neighbour offsets; the centre cell is left out.
		/// </summary>
		private static int[] idxList = new int[]{
		-1,-1,		0,-1,		1,-1,
		-1,0,				1,0,
		-1,1,		0,1,		1,1
		};
		
		/// <summary>
		/// Statuses 0-1, 2-3, 4-5, 6-7, 8-9 map to the five animation frames then -1 for no frame.
		/// </summary>
		static readonly int[] explTile = new int[] {
		// anim
		11, 12, 13,
		32, 33,
		-1,-1,-1,-1,-1
		};
		
		public static void renderExplosions()
		{
			int i;
			for(i=0; i < explosionTileList.Count; i++) {
				int tile =  explTile[explosionTileList[i].explosionStatus / 2];
				// A -1 frame ends drawing for the rest of the list.
				if (tile == -1)
					return;
				Vector2 w2s = g.game.gameToScreen(new Vector2(explosionTileList[i].x*8, explosionTileList[i].y*8), true);
				int x = (int)w2s.X +4;
				int y = (int)w2s.Y +4;
				g.mspMan.render(g.gameSpriteBatch, gt.getObjectsMSP(), tile, x, y); 
			}
		}
		
		public static void removeExplosionableTile(int x, int y)
		{
			// A null array means there are no explodable tiles to track.
			if (g.explosionableTileArray == null)
				return;
			for(int i=0; i < g.explosionableTileArray.Length; i++)
				if (g.explosionableTileArray[i] != null) {
					if (g.explosionableTileArray[i].x == x && g.explosionableTileArray[i].y == y) {
						g.explosionableTileArray[i] = null;
						return;
					}
				}
		}
	}
}
