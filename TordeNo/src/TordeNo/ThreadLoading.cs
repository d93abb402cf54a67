 /*
  * Loads game assets in two stages and builds the state for each level. firstLoadObject runs at
  * once and loads what the loading screen needs to draw. secondLoadObject returns an enumerator
  * that loads the rest one batch per step, ending by loading level 1 through gameLoadLevelContent.
  * That method reads a level's tile map and object file, derives the explosion tile list and
  * batched layers from the map, post-processes objects, and resets play state held in g.
  * reloadLevelOnContextLost repeats only the map-derived part for the current level.
  */
 using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo.Gui;

namespace TordeNo {
	class ThreadLoading {
		public static ThreadLoading instance = new ThreadLoading();

		public static void firstLoadObject() {
			instance.firstLoadObj();
		}

		/// <summary>
		/// secondLoadObj is an iterator, so calling it only creates the enumerator; its loading
		/// steps run as the caller enumerates the result, one batch per element. If an exception is
		/// thrown here, Tools.forceExit is called and null is returned.
		/// </summary>
		public static IEnumerable<bool> secondLoadObject() {
			try {
				return instance.secondLoadObj();
			} catch (Exception e) {
				Tools.forceExit(e.Message);
			}
			return null;
		}

		// FIRST: Basic loading prior to showing "Loading..." 
		public void firstLoadObj() {
			g.ingameFont = new KFont4(4, g.guiWidth);
			g.ingameFont.loadDorrarenFont("fonts/ingameFont");
			g.ingameFont.interletterSpace = 1;
			g.ingameFont.setScale(2, 2);
			g.ingameFont.setTextTranslator(g.t);
			RectangleDrawer.createTexture(g.GraphicsDevice);
			g.img.backgroundMenuImage = Tools.safeLoadTexture2D("img/new/bg-2");
		}

		// SECOND: Loading during "Loading..." message 
		private IEnumerable<bool> secondLoadObj() {
			// Each yield return true ends one batch and hands control back, so the caller can draw
			// a frame between batches. The order of batches matters, because later steps use what
			// earlier ones loaded.
			g.img.miscButtons = Tools.safeLoadTexture2D("img/new/misc");
			yield return true;
			g.img.egypt = Tools.safeLoadTexture2D("img/new/egypt");
			g.img.earth = Tools.safeLoadTexture2D("img/new/earth");
			yield return true;
			g.ui.mainMenuContainer = Tools.safeLoadTexture2D("img/ui/main menu container");
			g.ui.mainMenuButton = Tools.safeLoadTexture2D("img/ui/main menu button");
			g.ui.backButton = Tools.safeLoadTexture2D("img/ui/back button");
			g.ui.header = Tools.safeLoadTexture2D("img/ui/header");
			g.ui.worldButton = Tools.safeLoadTexture2D("img/ui/sub level button");
			g.ui.levelButton = Tools.safeLoadTexture2D("img/ui/level select button");
			g.ui.levelLock = Tools.safeLoadTexture2D("img/ui/padlock");
			g.ui.thumbContainer = Tools.safeLoadTexture2D("img/ui/thumb size guide");
			g.ui.bracket = Tools.safeLoadTexture2D("img/ui/selectionBracket");
			yield return true;
			g.ui.optionsContainer = Tools.safeLoadTexture2D("img/ui/options bg");
			g.ui.optionsMenuSeparator = Tools.safeLoadTexture2D("img/ui/options menu separator");
			g.ui.optionsButton = Tools.safeLoadTexture2D("img/ui/music button");
			g.ui.optionsLongButton = Tools.safeLoadTexture2D("img/ui/contral button");
			g.ui.creditsContainer = Tools.safeLoadTexture2D("img/ui/credits container");
			yield return true;
			g.img.spritesAlone = Tools.safeLoadTexture2D("img/spritesAlone");
			g.adiFont = new KFont4(4, g.guiWidth);
			g.adiFont.loadDorrarenFont("fonts/adiFont");
			g.adiFont.spaceWidth = 25;
			g.adiFont.interletterSpace = -2;
			g.adiFont.setTextTranslator(g.t);
			yield return true;
			Music.loadNextSong();

			yield return true;
			g.krustyAnimation = new Animation2D();
			g.krustyAnimation.loadSpriteData("Content/sprites/main1.sas");
			g.mspMan.registerAnimation2D(g.GraphicsDevice, g.krustyAnimation, 20);

			g.ratAnimation = new Animation2D();
			g.ratAnimation.loadSpriteData("Content/sprites/rats.sas");
			g.mspMan.registerAnimation2D(g.GraphicsDevice, g.ratAnimation, 100);

			yield return true;
			g.objects1Anim = new Animation2D();
			g.objects1Anim.loadSpriteData("Content/sprites/objects.sas");
			g.mspMan.registerAnimation2D(g.GraphicsDevice, g.objects1Anim, 20);

			yield return true;
			g.objects2Anim = new Animation2D();
			g.objects2Anim.loadSpriteData("Content/sprites/objects2.sas");
			g.mspMan.registerAnimation2D(g.GraphicsDevice, g.objects2Anim, 20);

			g.objects3Anim = new Animation2D();
			g.objects3Anim.loadSpriteData("Content/sprites/objects3.sas");
			g.mspMan.registerAnimation2D(g.GraphicsDevice, g.objects3Anim, 20);


			yield return true;
			// This needs krustyAnimation, which is loaded and registered in an earlier batch.
			g.krusty.setAnimation(g.krustyAnimation);
			g.krusty.setSeq(Anim.Stay);

			Sound.loadSounds();

			yield return true;
			// Level 1 is loaded after Sound.loadSounds because gameLoadLevelContent starts the
			// continuous duck sound from g.sfx.
			gameLoadLevelContent(1);

			// add sound for movement in menu
			TordeNo.Gui.MenuPadControl.ChangedSelection += (s, e) => {
				Sound.playSfx(g.sfx.menuMove);
			};

			g.GRAB = "SQUARE";
			g.ACTION = "CIRCLE";
		}

		public static void reloadLevelOnContextLost() {
			// Reloads only the map and the data built from it for g.currentLevel; for example,
			// level 7 reads Content/map/007lev.lyi. Objects and play state in g are left as they
			// are.
			string baseName = String.Format("Content/map/{0:000}lev", g.currentLevel);

			// load tile map
			if (g.map == null)
				g.map = new TileMap();
			g.map.loadMap(baseName + ".lyi");
			g.map.loadTextures(g.GraphicsDevice, g.map.bmpList);
			gt.fixMapLayers(g.map);
			createExplosionableTileList();
			createOptimizedLayers();
		}

		//---------------------------------------------------------

		public void gameLoadLevelContent(int nLevel) {
			// World flags: levels 21 to 39 are Egypt, 2 to 6 are Iceland, and every other level,
			// including 1 and 40 upward, is Spaceship.
			g.isSpaceship = g.isEgypt = g.isIceland = false;
			if (nLevel >= 21 && nLevel < 40) {
				g.isEgypt = true;
			} else if (nLevel == 2 || nLevel == 3 || nLevel == 4 ||
						nLevel == 5 || nLevel == 6) {
				g.isIceland = true;
			} else {
				g.isSpaceship = true;
			}

			g.currentLevel = nLevel;
			g.ratHole.Clear();

			string baseName = String.Format("Content/map/{0:000}lev", nLevel);

			// load tile map
			if (g.map == null)
				g.map = new TileMap();
			g.map.loadMap(baseName + ".lyi");
			g.map.loadTextures(g.GraphicsDevice, g.map.bmpList);
			gt.fixMapLayers(g.map);
			// Both derived builds read g.map.layerList, so they must follow loadMap and
			// fixMapLayers.
			createExplosionableTileList();
			createOptimizedLayers();

			// load objects
			loadObjects(baseName + ".iof");
			gt.fixObjectInformation();

			// general stuff

			g.duckList.Clear();
			g.ratsOut = 0;
			g.allRatsOut = false;
			g.krusty.life = 6;
			g.currentHole = 0;
			g.currentLevelMilis = 0;
			g.nBombsExplodedThisLevel = 0;

			Explosion.resetExplosionTiles();

			// Levels 1 and 59 use 4 ducks; all others use 8.
			g.nLevelDucks = 8;
			if (g.currentLevel == 1 || g.currentLevel == 59) g.nLevelDucks = 4;

			Door.scanLevel();
			DoorSwitch.scanLevel();
			g.endingLevel = false;
			g.gameOver = false;
			g.pauseMode = false;

			g.fadeout = 0;

			g.krusty.tempsInvulnerable = 0;
			g.money = 0;

			Sound.playContinuousDuckSound(g.sfx.soundDucks1);

			ReplayHelper.resetSnapshot();
			
			// Resets the tutorial step state so each level's hints start from step 0.
			Tutorial.init();

			GC.Collect();
		}

		//---------------------------------------------------------

		private static void createOptimizedLayers() {
			// One LayerBatcher is made per map layer and kept at the same index as in
			// g.map.layerList.
			g.optimizedLayerList = new List<LayerBatcher>();
			for (int i = 0; i < g.map.layerList.Count(); i++) {
				LayerBatcher opt = new LayerBatcher();
				opt.optimizeLayer(g.map.layerList[i]);
				g.optimizedLayerList.Add(opt);
			}
		}

		//---------------------------------------------------------

		private static void createExplosionableTileList() {
			int x, y, i;
			int baseLayer = -1;
			uint explosionAffected;
			List<ExplosionableTileSprite> expTile = new List<ExplosionableTileSprite>();

			for (i = 0; i < g.map.layerList.Count(); i++) {
				TileLayer layer = g.map.layerList[i];

				// Only layers whose speedX and speedY both equal 65536 are scanned; other layers
				// are skipped and never become the base layer.
				if (layer.speedX != 65536 || layer.speedY != 65536)
					continue;

				// baseLayer records the index of the first scanned layer and stays -1 when no
				// layer qualifies.
				if (baseLayer == -1)
					baseLayer = i;

				// Only even x and y are checked, one sample per 2x2 block of tiles; for sizeX 6
				// the columns are 0, 2 and 4. Tiles with a nonzero property 14 are recorded, and
				// tiles from every scanned layer go into one list without their layer index.
				for (y = 0; y < layer.sizeY; y += 2) {
					for (x = 0; x < layer.sizeX; x += 2) {
						explosionAffected = layer.getTileProperty(x, y, 14);
						if (explosionAffected == 0)
							continue;

						ExplosionableTileSprite tile = new ExplosionableTileSprite();
						tile.x = x;
						tile.y = y;
						expTile.Add(tile);
					}
				}
			}

			// When no such tiles are found, the array is null rather than empty, so readers must
			// check for null.
			if (expTile.Count() == 0)
				g.explosionableTileArray = null;
			else
				g.explosionableTileArray = expTile.ToArray();

			g.explosionableBaseLayer = baseLayer;
		}

		//---------------------------------------------------------

		private void objectPostProcessing() { // operations after rading objects from .iof file
			int i;
			// Absorbed objects are collected here and removed only after all loops, because
			// removing from g.gameObjectList inside its own foreach would throw
			// InvalidOperationException. Until the removal, the shop and egg searches still see
			// these objects.
			List<GameObject> toDelete = new List<GameObject>();

			// Shop stock is rebuilt from scratch on each load.
			g.shopObjectList.Clear();
			g.shopMode = false;

			// preconfigure switches
			foreach (GameObject obj in g.gameObjectList) {
				if (obj.objType == ObjectType.SWITCH) {
					// punt holds the switch's target point; the shift by 8 multiplies each
					// coordinate by 256 before the lookup. The target's type is copied into
					// switchObjectType.
					GameObject destObj = gt.getObjectAt(obj.punt[0].x << 8, obj.punt[0].y << 8);
					if (destObj == null)
						Tools.fatalError("Switch has no object associated!");
					obj.switchObjectType = destObj.objType;
				}
			}

			// confirm shop contents
			foreach (GameObject obj in g.gameObjectList) {
				if (obj.objType != ObjectType.SHOP)
					continue;

				// The search area is the object's box: width centred on x, height reaching up from
				// y at the bottom. For example, x 100, width 32, y 200, height 48 gives x 84 to
				// 116 and y 152 to 200. Every other object inside becomes shop stock.
				List<GameObject> objList = gt.getObjectListAt(obj.x - (obj.width >> 1), obj.y - obj.height, obj.x + (obj.width >> 1), obj.y);
				for (i = 0; i < objList.Count(); i++) {
					if (objList[i] == obj)
						continue;
					toDelete.Add(objList[i]);
					g.shopObjectList.Add(objList[i]);
				}
			}

			// confirm egg contents
			foreach (GameObject obj in g.gameObjectList) {
				if (obj.objType != ObjectType.EGG)
					continue;

				// search for another object
				List<GameObject> objList = gt.getObjectListAt(obj.x - (obj.width >> 1), obj.y - obj.height, obj.x + (obj.width >> 1), obj.y);

				// The area must hold exactly two objects, the egg and one prize; the prize is
				// stored in the egg's maleta and removed from the list.
				if (objList.Count() != 2)
					Tools.fatalError("Error: Egg with wrong prize");

				for (i = 0; i < objList.Count(); i++) {
					if (obj == objList[i])
						continue;
					toDelete.Add(objList[i]);
					obj.maleta = objList[i];
				}
			}

			// remove the other object
			foreach (GameObject obj in toDelete)
				g.gameObjectList.Remove(obj);
		}

		//---------------------------------------------------------

		private void loadObjects(string filename) {
			KMLReader kml = new KMLReader();
			int line = 0;
			string section = "";
			KMLReaderStatus status;

			g.gameObjectList.Clear();

			// If the file is missing, the method returns early with an empty object list and no
			// post-processing.
			MemoryStream ms = FileIO.readContentFile(filename);
			if (ms == null)
				return;
			// The object file is gzip-compressed and is read through the decompressed stream.
			ms = GZipTools.getDecompressedStream(ms);

			kml.setInputStream(ms);
			// Section headers are read until the reader stops returning KMLR_OK; only obj sections
			// create objects, and other sections are passed over.
			while ((status = kml.readHeader(ref section, ref line)) == KMLReaderStatus.KMLR_OK) {
				switch (section) {
					case "obj":
						GameObject obj = new GameObject();
						obj.loadFromFile(kml);
						g.gameObjectList.Add(obj);
						break;
					default:
						break;
				}
			}

			// Runs once after all objects are read, because switches, shops and eggs look up other
			// objects by position.
			objectPostProcessing(); // additional processsing of objects
		}
	}
}
