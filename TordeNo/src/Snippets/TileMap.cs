/*
 * Loads a tile map and its bitmap catalog, then answers queries about the map's tiles. loadMap
 * gunzips the map file and reads its KML elements into TileLayer objects. A "tsd" element pulls in
 * loadBmpIndexFile and loadBmpSubtileFile, which fill bmpList and each bitmap's sub-image blocks.
 * loadTextures later loads a texture and tile properties for each catalog entry. processTile and
 * getLightmappedColor copy 8x8 source tiles into a padded 10x10 layout. checkSpace and getTileList
 * walk layerList for collision and drawing queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using System.IO;


namespace Snippets {
	class TileMap {
				
		/// <summary>
		/// Layers in the order loadMap sorts them: highest zValue first.
		/// </summary>
		public List<TileLayer> layerList = new List<TileLayer> ();
		/// <summary>
		/// Indexed by bitmap ID; loadBmpIndexFile keeps each entry's index equal to its list
		/// position.
		/// </summary>
		public List<TileBmpInfo> bmpList = new List<TileBmpInfo> ();
		
		/// <summary>
		/// Path read from the map's tsd element, with backslashes turned to forward slashes; the
		/// subtile file is found by swapping its extension for .sii.
		/// </summary>
		string bmpIndexFile;
		string ingameObjectFile;
		public TileMap () {
		}

		/// <summary>
		/// Fills bmpList from Content/filename at most once. If the list already holds entries it
		/// returns true without reading, so later maps reuse the same catalog. Returns false when
		/// the file can't be opened or the reader reports an error, and true at a normal end of
		/// elements.
		/// </summary>
		public bool loadBmpIndexFile (string filename) {
			string f;
			KMLReader reader = new KMLReader ();
			string name = "";
			KMLReaderStatus st;
			int elementLen = 0;
			
			TileBmpInfo bmp = null;
			
			string baseDir = "";
			
			f = "Content/" + filename;
			
			if (bmpList.Count () > 0) return true;
			bmpList.Clear ();			
			
			Stream inputStream = FileIO.readContentFile (f);
			if (inputStream == null) return false;
			
			reader.setInputStream (inputStream);

			//do the hierachy
			while (true) {
				st = reader.readHeader (ref name, ref elementLen);
				if (st == KMLReaderStatus.KMLR_ERROR) return false;
				if (st != KMLReaderStatus.KMLR_OK)  break;

				switch (name) {
				// baseDir is prefixed to every following name, so it must come before the names it
				// applies to.
				case "baseDir":
					baseDir = reader.readString ();
					break;
					
				// Each bmpID opens a new entry. IDs must run 0, 1, 2… in file order, or an
				// exception is thrown.
				case "bmpID":
					bmp = new TileBmpInfo ();
					bmp.index = reader.readInteger ();
					if (bmp.index != bmpList.Count ()) throw new Exception ("Error: bmp list not consecutive");
					break;
				
				// An entry joins the list only when its name element arrives.
				case "name":			bmp.filename = baseDir + reader.readString (); bmpList.Add (bmp); break;

				default:
					break;

				}

			}			
			
			return true;
		}



		/// <summary>
		/// Reads the .sii file beside filename and attaches each sub-image block to the bitmap it
		/// names. Every subtileList is emptied first, so unlike the index file this reloads on each
		/// call.
		/// </summary>
		public bool loadBmpSubtileFile (string filename) {
			string f;
			KMLReader reader = new KMLReader ();
			string name = "";
			KMLReaderStatus st;
			int elementLen = 0;
						
			TileBmpSubtileInfo blocImage = null;
						
			int bmpId = 0;

			f = Tools.removeExtension ("Content/" + filename);
			f += ".sii";
			
			for (int i = 0; i < bmpList.Count (); i++) bmpList [i].subtileList.Clear ();
			
			Stream inputStream = FileIO.readContentFile (f);
			if (inputStream == null)  return false;
			
			reader.setInputStream (inputStream);

			//do the hierachy
			while (true) {
				st = reader.readHeader (ref name, ref elementLen);
				if (st == KMLReaderStatus.KMLR_ERROR) return false;
				if (st != KMLReaderStatus.KMLR_OK)  break;

				string[] metr;
				
				switch (name) {
				case "subImageID":
					blocImage = new TileBmpSubtileInfo();
					// The subImageID value is read and discarded; blocks are grouped only by
					// bmpID.
					reader.readInteger();
				break;
					
				case "name":			blocImage.name = reader.readString(); break;
				case "bmpID":			bmpId = reader.readInteger(); break;
				case "metrics":			
					// metrics holds four space-separated numbers, x y w h; for example "16 0 24
					// 24" gives a 24x24 block at (16,0).
					metr = reader.readString().Split();
					blocImage.x = cpp.atoi (metr[0]); blocImage.y = cpp.atoi (metr[1]); 
					blocImage.w = cpp.atoi (metr[2]); blocImage.h = cpp.atoi (metr[3]); break;
				// flags closes a block: it goes to the bitmap named by the last bmpID, and is
				// dropped when that ID is out of range.
				case "flags":			reader.readInteger(); if (bmpId >= 0 && bmpId < bmpList.Count()) bmpList[bmpId].subtileList.Add (blocImage); break;

				default:
					break;

				}

			}			
			
			return true;

			
		}
				


		
		
		
		
		
		

		/// <summary>
		/// Map each of the 10 output columns or rows of a padded tile to a source offset from the
		/// tile's 8-pixel origin: 0..7 are the tile itself, and -1 and 8 are neighbour pixels.
		/// processTile rewrites entries 0 and 9 on every call, so these arrays act as per-call
		/// scratch state.
		/// </summary>
		private int[] conversionTableX = new int[]{ -1, 0, 1, 2,3,4, 5,6,7, 8};
		private int[] conversionTableY = new int[]{ -1, 0, 1, 2, 3,4,5, 6,7,8};
		
		/// <summary>
		/// Returns false only when the file can't be opened; any status other than OK simply ends
		/// the loop. The name, speed, metrics, zValue and layerData elements apply to the most
		/// recent layer element, so a layer element must come before them.
		/// </summary>
		public bool loadMap (string filename) {
			KMLReader reader = new KMLReader ();
			string name = "";
			string c;
			KMLReaderStatus st;
			int elementLen = 0;

			TileLayer layer = null;
			
			layerList.Clear ();
			
			MemoryStream fs = FileIO.readContentFile (filename);
			if (fs == null) {
				return false;
			}
			fs = GZipTools.getDecompressedStream (fs, false);
			
			reader.setInputStream (fs);

			//do the hierachy
			while (true) {
				st = reader.readHeader (ref name, ref elementLen);
				if (st != KMLReaderStatus.KMLR_OK)  break;

				switch (name) {
				
				// Both catalog files load as soon as this element is seen.
				case "tsd":				bmpIndexFile = reader.readString(); 
										bmpIndexFile = bmpIndexFile.Replace ('\\', '/');
										loadBmpIndexFile (bmpIndexFile);
										loadBmpSubtileFile (bmpIndexFile);
										break;
				
				case "ios":				ingameObjectFile = reader.readString(); break;
				case "layer":			int id = reader.readInteger(); 
										layer = new TileLayer();
										layer.id = id;
										layerList.Add (layer);
										break;
				
				
				case "name":			layer.name = reader.readString(); break;	
				// speed holds two numbers, X then Y. checkSpace and DoorSwitch only consider
				// layers whose two speeds both equal 65536.
				case "speed":			c = reader.readString(); 
										string[] speed = c.Split();
										layer.speedX = cpp.atoi ( speed[0] );
										layer.speedY = cpp.atoi ( speed[1] );
										break;
				
				case "metrics":			c = reader.readString();
										string[] metr = c.Split(); 
										int[] valor = new int[4];
										// The four values go to layer.create in file order;
										// int.Parse throws a FormatException on a non-numeric
										// field.
										for (int i = 0; i < 4; i++) valor[i] = int.Parse (metr[i]);
										layer.create(valor[0], valor[1], valor[2], valor[3]);
										break;
				
				case "zValue": layer.zValue			= reader.readInteger(); break;
				
				// elementLen from the header gives the byte count of the binary payload.
				case "layerData":		byte[] data = new byte[elementLen];
										reader.readBinaryData(data, elementLen); 
					
										layer.loadFromBinary (data);
										break;
				
				// Unknown elements are skipped whole, so the reader stays aligned on the next
				// header.
				default: reader.skip(); break;

				}				


			}						
			
			// Sorts by descending zValue, and by descending name within equal zValue; for example,
			// z values 1, 3, 2 end up as 3, 2, 1.
			layerList.Sort(delegate(TileLayer layer1, TileLayer layer2) {
                if(layer2.zValue == layer1.zValue) return layer2.name.CompareTo(layer1.name);
				return layer2.zValue.CompareTo(layer1.zValue);
			});
			
			return true;
			
		}
		
		
		

		/// <summary>
		/// Turns a lightmap pixel into an overlay colour, keyed on red alone. Magenta or fully
		/// transparent pixels become transparent, and so does R == 128. Lower R gives black with
		/// rising alpha, and higher R gives opaque red.
		/// </summary>
		private Color getLightmappedColor (Color col) {
			if (col.R == 0xff && col.G == 0x00 && col.B == 0xff || col.A == 0) {
				col = new Color (0, 0, 0, 0);
			} else if (col.R == 128) {			//Neutral :note that image can contain slight colored pixels on some images
				col.A = 0;
				col.R = 0;
				col.G = 0;
				col.B = 0;
				
			} else  if (col.R < 128) {		//Darken
				// For example, R = 64 gives alpha (128 − 64) × 3 = 192, and R = 40 gives 264,
				// which is clamped to 255.
				int deltaDark = (128 - col.R) * 3;			//*3 more dark
				if (deltaDark < 0) deltaDark = 0;
				if (deltaDark > 255) deltaDark = 255;
				col.A = (byte) deltaDark;
				col.R = 0;
				col.G = 0;
				col.B = 0;
			} else {						//Lighten
				col.A =  255;
				col.R = 255;
				col.G = 0;
				col.B = 0;
			}
			return col;
		}
		
		
		
		/// <summary>
		/// Copies source tile (tileX, tileY) into a 10x10 cell of texturaOut. The cell holds the
		/// 8x8 pixels with a one-pixel border taken from the neighbouring pixels, converting
		/// through getLightmappedColor when isLightmap is set.
		/// </summary>
		private void processTile (Texture2D srcTex, Color[] texturaIn, Texture2D dstTex, Color[] texturaOut, int tileX, int tileY, bool isLightmap, int nBmp) {

			int destX, destY;
			int srcX, srcY;
			Color col;

			// The block containing the tile's top-left pixel decides the border. Where the tile
			// meets that block's edge, the border repeats the tile's own edge pixel instead of
			// reading into the next block. Without a block, all four borders read neighbours.
			TileBmpSubtileInfo bloc = bmpList [nBmp].buscaBlocContinent (tileX * 8, tileY * 8);
			if (bloc != null) {
				// Example: for a block with x = 16 and w = 24 and tileX = 2, pixel 16 is the
				// block's left edge, so column 0 reads 16. Since 16 + 24 − 8 = 32 ≠ 16, column 9
				// reads pixel 24.
				if (bloc.x == tileX * 8) conversionTableX[0] = 0; else conversionTableX[0] = -1;
				if (bloc.x + bloc.w - 8 == tileX * 8) conversionTableX[9] = 7; else conversionTableX[9] = 8; 
				if (bloc.y == tileY * 8) conversionTableY[0] = 0; else conversionTableY[0] = -1;
				if (bloc.y + bloc.h - 8 == tileY * 8) conversionTableY[9] = 7; else conversionTableY[9] = 8; 
			} else {
				conversionTableX[0] = conversionTableY[0] = -1;
				conversionTableX[9] = conversionTableY[9] = 8;
			}
		
			for (int ty = 0; ty < 10; ty++) {
				for (int tx = 0; tx < 10; tx++) {
					srcX = conversionTableX[tx] + tileX * 8; 
					srcY = conversionTableY[ty] + tileY * 8;
					
					// Output cells sit on a 10-pixel pitch, so tile (2,1) fills output columns
					// 20..29 and rows 10..19.
					destX = tx + tileX * 10;
					destY = ty + tileY * 10;
					
					// Reads outside the source texture yield magenta, which the lightmap
					// conversion turns transparent.
					if (srcX < 0 || srcY < 0 || srcX >= srcTex.Width || srcY >= srcTex.Height) {
						col = Color.Magenta;
					} else {
						col = texturaIn[srcX + srcY * srcTex.Width]; 
					}
					
					if (isLightmap) col = getLightmappedColor (col);
					
					texturaOut[destX + destY * dstTex.Width] = col;
				
				}
			}
		}
		
		
		
		
		
		

		
		/// <summary>
		/// Works on the list passed in, not on the bmpList field.
		/// </summary>
		public void loadTextures (GraphicsDevice gd, List<TileBmpInfo> bmpList) {
			for (int i = 0; i < bmpList.Count (); i++) {
				// This flag is set before the loaded-texture check, so entries that already have a
				// texture are flagged too.
				if (bmpList [i].filename.IndexOf ("ightma") != -1) bmpList[i].isLightmap = true;

				if (bmpList [i].tex != null) continue;
				
				// Entries at positions 6, 7, 15, 16 and 17 are never loaded and keep whatever tex
				// they had.
				switch (i) {
					case 6: case 7: case 15: case 16: case 17: continue;
				
				}
				
				try {
					bmpList [i].tex = null;
				
					Texture2D tex;
					// Textures come from the iphone folder, addressed by the bitmap filename
					// without its extension and with forward slashes.
					string ff = "iphone/" + Tools.removeExtension (bmpList [i].filename);
	                ff = ff.Replace ("\\", "/");
	                tex = Tools.safeLoadTexture2D(ff);
					bmpList [i].tex = tex;
					// originalWidth and originalHeight record half of the loaded texture's size.
					bmpList[i].originalWidth = tex.Width / 2;
					bmpList[i].originalHeight = tex.Height / 2;

					// Tile properties come from a .tpr file next to the bitmap.
					string fileTpf =    Tools.removeExtension (bmpList [i].filename) + ".tpr";

					bmpList [i].loadTileProperties (fileTpf);
				
				} catch (ContentLoadException ex) {
					TordeNo.g.log (ex.ToString ());
				}
			}
			
		}
		
		
		
		
		
		
		/// <summary>
		/// Tests a box anchored at its bottom centre: x ± w/2 across and y − h to y down. For
		/// example, x = 100, w = 20, y = 50, h = 30 gives 90..110 by 20..50. Only layers with both
		/// speeds at 65536 are asked, and the first layer that refuses makes the result false.
		/// </summary>
		public bool checkSpace (int x, int y, int w, int h, int oldX, int oldY) {
			int a = x - (w >> 1);
			int b;
			int c = x + (w >> 1);
			b = y - h;
			int d = y;
			
			for (int i = 0; i < layerList.Count (); i++) {
				TileLayer layer = layerList [i];
				if (layer.speedX != 65536) continue;
				if (layer.speedY != 65536) continue;
				bool st = layer.checkSpace (a, b, c, d, oldX, oldY);
				if (!st) return false;
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Reused result buffer: each getTileList call clears and refills it, so a caller must
		/// finish with one result before making the next call.
		/// </summary>
		private List<TileListItem> gtl_workList = new List<TileListItem> ();
		public List<TileListItem> getTileList (int x, int y, int w, int h, bool includeVoidTiles = false) {
			
			gtl_workList.Clear();
			
			for (int i = 0; i < layerList.Count (); i++) {
				// Items are appended layer by layer in layerList order, with the layer's position
				// passed along.
				List<TileListItem> tlavall = layerList[i].getTileList ( x, y, w, h, i, includeVoidTiles);
				foreach (TileListItem item in tlavall) {
					gtl_workList.Add(item);
				}
			}
			
			return gtl_workList;
			
		}
		
		

	}
}
