/*
 * Static helpers for the tile map and the game object list. After a map loads, fixMapLayers marks
 * tiles as invalid (bitmap 255) when their bitmap has no texture or their source tile lies outside
 * it. It then sets bit 0x80 of each tile's flags from the tile's and its lower neighbours'
 * properties, and records in g which bitmap and tile index carry the pipe, launcher and door
 * properties. The object queries test each object's box, centred on x and ending one unit above y,
 * against a point or an area. Theme flags on g choose wall bitmaps and the object animation set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Snippets;
using Microsoft.Xna.Framework;

namespace TordeNo
{
	class gt
	{
		public static uint getTileProperty(TileLayer tl, int x, int y, TileProp tp)
		{
			// Passes nBits as 1.
			return tl.getTileProperty(x,y,(int)tp,1);
		}
		public static uint getTileProperty(TileLayer tl, int x, int y, TileProp tp, int nBits)
		{
			return tl.getTileProperty(x,y,(int)tp,nBits);
		}

		/// Searches for custom moving walls (like launchers, tuberias and doors)
		private static void buscaInfoGenericWall(out int nBmp,out int baseTileIndex,int tilePropertyToSearch,string layerPartialName)
		{
			// -1 in both outs means not found; nBmp is set back to -1 at the end when no tile
			// carries the property.
			nBmp = -1;
			baseTileIndex = -1;

			// Search sadly only moving walls
			for(int j=0;j<g.map.bmpList.Count();j++)
			{
				TileBmpInfo tbi = g.map.bmpList[j];

				// Each level may have different wallpaper, fe: wall01.png, wall02.png...
				if(tbi.filename.Contains(layerPartialName))
				{
					// With a theme flag set, only a bitmap whose filename also contains that
					// theme's number is accepted; with none set, the first match wins.
					if(g.isSpaceship && ! tbi.filename.Contains("01"))continue;
					if(g.isEgypt    && ! tbi.filename.Contains("02"))continue;
					if(g.isIceland  && ! tbi.filename.Contains("03"))continue;

					nBmp = j;
					break;
				}
			}

			// ¿No tuberias?
			if(nBmp == -1)return;

			TileBmpInfo bmpTuberia = g.map.bmpList[nBmp];

			// Se buscan uno de los tiles de la tuberia dentro del mapa de tiles
			// para sacar el ID del tile (índice == x + y*256)
			for(int j=0;j<bmpTuberia.originalHeight/8;j++)
			{
				for(int i=0;i<bmpTuberia.originalWidth/8;i++)
				{
					uint isTuberia = bmpTuberia.getTileProperty(i,j,tilePropertyToSearch);

					if(isTuberia!=0)
					{
						// The index packs column and row as x + y*256, the layout fixMapLayers
						// unpacks with & 0xFF and >> 8: column 3, row 2 gives 515.
						baseTileIndex = i + j*256;
						return;
					}
				}
			}
			
			// ¿Se ha encontrado tuberia?
			nBmp = -1;
		}
		public static void fixMapLayers(TileMap map)
		{
			// Delete INVALID tiles:
				for(int i=0;i<map.layerList.Count();++i)
				{
					int j,k,l,m;
					TileLayer tl = map.layerList[i];
					Microsoft.Xna.Framework.Graphics.Texture2D tex;

					for(k=0;k<tl.sizeY;++k)
						for(j=0;j<tl.sizeX;j++)
					{
						TileData td = tl.getTileAt(j,k);
						// Invalid: bmp = 255
						if(td.bmpID == 255)continue;

						// The low byte is the column and the next byte the row; on a 64x32
						// texture, columns 0-7 and rows 0-3 are valid.
						l = td.index & 0xFF;
						m = (td.index >> 8) & 0xFF;

						tex = map.bmpList[td.bmpID].tex;
						if(tex == null)
						{
							// A bitmap with no texture makes every tile that uses it invalid.
							td.bmpID = 255;
							tl.setTile(j,k,td);
							continue;
						}

						if(l<0 || l>= (tex.Width / 8)) td.bmpID = 255;
						else if(m<0 || m>= (tex.Height / 8)) td.bmpID = 255;

						tl.setTile(j,k,td);
					}
				}

			// Checks SOLID, VERTICAL_PASSAGE and WALL_BELOW manipulation
				for(int i=0;i<map.layerList.Count();++i)
				{
					int j,k;
					TileLayer tl = map.layerList[i];		

					// Check from bottom to top
					for(k=tl.sizeY-1;k>=0;k--)
					for(j=0;j<tl.sizeX;j++)
					{
						TileData td = tl.getTileAt(j,k);
						// Invalid: bmp = 255
						if(td.bmpID == 255)continue;

						// Clears bit 0x80 first, so the bit only reflects this pass.
						td.flags &= 127;

						uint verticalPassage = gt.getTileProperty(tl,j,k,TileProp.VERTICAL_PASSAGE);
						if(verticalPassage != 0)
						{
							// A solid tile one or two rows below counts only if it is not
							// destructible and not itself a vertical passage; if either row still
							// counts, bit 0x80 is set.
							uint criteria1 = gt.getTileProperty(tl,j,k+1,TileProp.SOLID);
							if(criteria1 != 0)
								if(gt.getTileProperty(tl,j,k+1,TileProp.DESTRUCTIBLE) != 0)criteria1 = 0;
							uint criteria2 = gt.getTileProperty(tl,j,k+2,TileProp.SOLID);
							if(criteria2 != 0)
								if(gt.getTileProperty(tl,j,k+2,TileProp.DESTRUCTIBLE) != 0)criteria2 = 0;

							if(criteria1 != 0 || criteria2 != 0)
							{
							if(criteria1 != 0)
							{
								uint verticalPassage1 = gt.getTileProperty(tl,j,k+1,TileProp.VERTICAL_PASSAGE);
								if(verticalPassage1 != 0)criteria1 = 0;
							}
							if(criteria2 != 0)
							{
								uint verticalPassage2 = gt.getTileProperty(tl,j,k+2,TileProp.VERTICAL_PASSAGE);
								if(verticalPassage2 != 0)criteria2 = 0;
							}
							if(criteria1 != 0 || criteria2 != 0)
								td.flags = (byte)((int)td.flags | 0x80);
							}
						}

						tl.setTile(j,k,td);
					}
				}
			

		// Checks Launcher, Tuberia and TELEFONO (for pushBack, we have now PUSH_BACK)
			buscaInfoGenericWall(out g.infoTuberiaBmp,out g.infoTuberiaIndex,(int)TileProp.PUSH_BACK,"wall");
			buscaInfoGenericWall(out g.infoLauncherBmp,out g.infoLauncherIndex,(int)TileProp.LAUNCH_UP,"wall");
			// Doors are on object layer
			buscaInfoGenericWall(out g.infoDoorBmp,out g.infoDoorGeneratorIndex,(int)TileProp.DOOR_GENERATOR,"decor");
			// This search runs last and also writes g.infoDoorBmp, so its result, -1 included, is
			// what remains there.
			buscaInfoGenericWall(out g.infoDoorBmp,out g.infoDoorSwitchIndex,(int)TileProp.DOOR_SWITCH,"decor");
		}

		public static GameObject getObjectAt(int x, int y)
		{
			for(int i=0;i<g.gameObjectList.Count();i++)
			{
				GameObject obj = g.gameObjectList[i];

				int minx,maxx,miny,maxy;
					// The point must lie strictly inside the box, and the first match in list
					// order is returned. With x = 100 and width = 20, minx is 90 and maxx 110, so
					// x values 91 to 109 match.
					minx = (obj.x - (obj.width >> 1));
					maxx = (obj.x + (obj.width >> 1));
						
					miny = (obj.y - (obj.height));
					maxy = (obj.y - 1);

				if(minx >= x)continue;
				if(maxx <= x)continue;

				if(miny >= y)continue;
				if(maxy <= y)continue;

				return obj;
			}		

			return null;
		}


		/// <summary>
		/// The same list comes back from every call and is cleared by the next one, so callers must
		/// copy it before calling again.
		/// </summary>
		static List<GameObject> static_getObjectListAt__returnList = new List<GameObject>();
		public static List<GameObject> getObjectListAt(int x1, int y1, int x2,int y2)
		{


			List <GameObject> returnList = static_getObjectListAt__returnList;
			returnList.Clear();

			for(int i=0;i<g.gameObjectList.Count();i++)
			{
				int minx = g.gameObjectList[i].x - (g.gameObjectList[i].width >> 1);
				int maxx = g.gameObjectList[i].x + (g.gameObjectList[i].width >> 1);
				
				int miny = g.gameObjectList[i].y - (g.gameObjectList[i].height);
				int maxy = g.gameObjectList[i].y - (1);

				// Overlap is strict on every side, so boxes that only touch at an edge are not
				// returned.
				if(minx >= x2)continue;
				if(maxx <= x1)continue;
				
				if(miny >= y2)continue;
				if(maxy <= y1)continue;
				
				returnList.Add(g.gameObjectList[i]);				
			}			

			return returnList;
		}

		public static void removeFromGameObjectsOfType(ObjectType type )
		{
			// Walks backwards so RemoveAt doesn't shift elements not yet checked.
			for(int i=g.gameObjectList.Count()-1;i>=0;--i)
				if(g.gameObjectList[i].objType == type)
					g.gameObjectList.RemoveAt(i);
		}

		public static int stringToPixPerFrame(string str,float defval = 50.0f)
		{
			// Zero or negative values fall back to defval. The result is f*256/60 truncated: 50
			// gives 213.33, returned as 213.
			float f = cpp.atof(str,0.0f);
			if(f<=0)f=defval;

			f*=256;
			f/=60;
			
			return (int)f;				
		}

		public static Animation2D getObjectsMSP()
		{
			// Egypt is checked before Iceland; with neither set, objects1Anim is returned.
			if(g.isEgypt) return g.objects2Anim;
			else if(g.isIceland) return g.objects3Anim;

			return g.objects1Anim;
		}

		public static int getDistanceToObjectSQR(GameObject gameObject, int xp, int yp)
		{
			// Object coordinates are shifted right by 8 before comparing with xp and yp; dx = 3
			// and dy = 4 give 25, with no square root taken.
			int dx = xp - (gameObject.x >> 8);
			int dy = yp - (gameObject.y >> 8);
			
			return dx*dx+dy*dy;
		}

		// Returns Left,Top / Right,Bottom by ref
		public static void getSpriteMetrics(Animation2D msp, int nspr, out int x1, out int y1, out int x2,out int y2)
		{
			// All four outs stay 0 when the sprite has no non-null subsprites. Otherwise they
			// bound the union of every subsprite rectangle, from tx,ty to tx+w,ty+h.
			bool first = true;
			x1 = x2 = y1 = y2 = 0;


			MacroSprite sp = msp.spriteList[nspr];
			for(int j=0;j<sp.subspriteList.Count();j++)
			{
				SubSprite subspr = sp.subspriteList[j];

				if(subspr == null)continue;

				if(first)
				{
					x1 = subspr.tx;
					y1 = subspr.ty;
					x2 = subspr.tx + subspr.w;
					y2 = subspr.ty + subspr.h;

					first = false;
				}else{
					if(x1 > subspr.tx)x1 = subspr.tx;
					if(y1 > subspr.ty)y1 = subspr.ty;
					if(x2 < (subspr.tx + subspr.w))x2 = subspr.tx + subspr.w;
					if(y2 < (subspr.ty + subspr.h))y2 = subspr.ty + subspr.h;
				}
			}
		}


		public static void fixObjectInformation()
		{
			for(int i=0;i<g.gameObjectList.Count();++i)
			{
				// Calls grabDropObjectProcessing(true) on each object in list order.
				g.gameObjectList[i].grabDropObjectProcessing(true);
			}
		}



	}
}
