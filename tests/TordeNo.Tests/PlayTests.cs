/*
 * Starts real levels in the shared game, places the duck-man and runs frames, then checks the map,
 * objects, progress and shop. The constructor clears progress and mutes sound effects before each
 * test.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	[Collection("game state")]
	public class PlayTests
	{
		GameFixture fixture;

		public PlayTests(GameFixture fixture)
		{
			this.fixture = fixture;
			g.progress = new GameProgress();
			g.cfg.sfxVolume = 0;
		}

		/// <summary>
		/// Puts the duck-man at a spot of the level, in pixels, standing, and presses action.
		/// </summary>
		static void actAt(int x, int y)
		{
			// Positions are kept in 1/256 pixel units, so pixel x is stored as x*256.
			g.krusty.x = x * 256;
			g.krusty.y = y * 256;
			g.krusty.setSeq(Anim.Stay);
			g.keyb.action = true;
			g.krusty.controller();
		}

		[Fact]
		public void ALevelLoadsItsMapObjectsAndSpriteSets()
		{
			fixture.play(3);

			// Level 3 has two layers, z 100 then 10, with the first 80 tiles wide, and it starts
			// the duck-man at pixel 56.
			Assert.Equal(new[] { 100, 10 }, g.map.layerList.Select(l => l.zValue));
			Assert.Equal(80, g.map.layerList[0].sizeX);
			Assert.Contains(g.gameObjectList, o => o.objType == ObjectType.BOMB);
			Assert.Single(g.ratHole);
			Assert.Equal(56 * 256, g.krusty.x);
			Assert.NotEmpty(g.optimizedLayerList[0].layersPerBmp[1]);
			Assert.NotNull(g.explosionableTileArray);
			Assert.Equal(10, g.krustyAnimation.seqList.Count);
			Assert.Equal(40, g.objects3Anim.spriteList.Count);

			g.map.layerList[0].speedX = g.map.layerList[0].speedY = 65535;
			fixture.game.RunOneFrame();
			Color[] screen = new Color[g.screenWidth * g.screenHeight];
			g.GraphicsDevice.GetBackBufferData(screen);
			// After a drawn frame, the pixels at rows 300 and 480 of column 480 differ, so the
			// frame is not one flat colour.
			Assert.NotEqual(screen[300 * g.screenWidth + 480], screen[480 * g.screenWidth + 480]);
		}

		[Fact]
		public void FinishingALevelRaisesProgressOnceAndSavesIt()
		{
			for (int time = 0; time < 2; time++)
			{
				fixture.play(1);
				// Counting every duck as out and emptying the list ends the level; doing this
				// twice shows that beatenLevels rises only once.
				g.ratsOut = g.nLevelDucks;
				g.duckList.Clear();
				Assert.True(fixture.runUntil(() => g.status == FSMStatus.FSM_MENU, 200));
				Assert.Equal(1, g.progress.beatenLevels);
			}
			Assert.True(File.Exists(FileIO.documentsRoot + "commonData.kml"));
		}

		[Fact]
		public void LosingTheLastLifeOnSpikesEndsTheLevel()
		{
			fixture.play(5);
			g.krusty.life = 1;
			g.krusty.x = 240 * 256;

			// With one life at pixel 240, the game ends within 30 frames and no level is counted.
			Assert.True(fixture.runUntil(() => g.gameOver, 30));
			Assert.True(fixture.runUntil(() => g.status == FSMStatus.FSM_MENU, 200));
			Assert.Equal(0, g.progress.beatenLevels);
		}

		[Fact]
		public void ASwitchRemovesItsDoorAndABombClearsTheWallBesideIt()
		{
			fixture.play(2);
			actAt(480, 256);
			Assert.DoesNotContain(g.gameObjectList, o => o.objType == ObjectType.DOOR_BLUE);

			fixture.play(3);
			actAt(344, 240);
			Assert.Contains(g.gameObjectList, o => o.objType == ObjectType.BOMB && (o.nSeq == 1 || o.nSeq == 2));
			// The lit bomb turns tiles (44,24) and (47,31) to picture 255 within 300 frames, while
			// (47,32) keeps picture 1.
			Assert.True(fixture.runUntil(() => g.map.layerList[0].getTileAt(44, 24).bmpID == 255, 300));
			Assert.Equal(255, g.map.layerList[0].getTileAt(47, 31).bmpID);
			Assert.Equal(1, g.map.layerList[0].getTileAt(47, 32).bmpID);
		}

		[Fact]
		public void TheShopSellsItsItemOnlyForEnoughCoins()
		{
			fixture.play(4);
			g.money = 2;
			actAt(392, 256);
			Assert.True(g.shopMode);
			Shop.updateShopMenu("item0");
			// Two coins buy nothing; three coins buy the stone, which is held in maleta, spend
			// every coin and close the shop.
			Assert.Null(g.krusty.maleta);

			g.money = 3;
			Shop.updateShopMenu("item0");
			Assert.Equal(ObjectType.PEDRA_AGAFABLE, g.krusty.maleta.objType);
			Assert.Equal(0, g.money);
			Assert.False(g.shopMode);
			// Returns to the menu status so that the shared game leaves the level before the next
			// test.
			g.status = FSMStatus.FSM_MENU;
		}
	}
}
