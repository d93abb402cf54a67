/*
 * Checks the global game state after startup: the main menu is current, the state machine is in
 * menu status and the GUI is 960 wide. It also tests font character checks and word wrapping, and
 * level locking plus menu navigation driven by simulated taps. Every test reads and writes the
 * static g object inside the shared "game state" collection, which xUnit runs one test at a time,
 * so a test that changes progress or menus puts them back before it ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using TordeNo.Menu;
using Xunit;

namespace TordeNo.Tests
{
	[Collection("game state")]
	public class StartTests
	{
		GameFixture fixture;

		public StartTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void TheGameStartsThroughLoadingToTheMainMenu()
		{
			Assert.IsType<MenuMain>(g.menuManager.getCurrentMenu());
			Assert.Equal(FSMStatus.FSM_MENU, g.status);
			Assert.NotNull(g.game);
			Assert.Equal(960, g.guiWidth);
		}

		[Fact]
		public void TheFontKnowsItsCharactersAndWrapsEveryWord()
		{
			Assert.True(g.ingameFont.allCharactersPrintable("PLAY"));
			Assert.False(g.ingameFont.allCharactersPrintable("PLAY\u4e00"));

			// The width of "WORD" plus one fits one word per line but not two, so the double space
			// splits into exactly two lines with no empty entry between them.
			int oneWord = (int)g.ingameFont.getTextWidth("WORD", PrintFlags.Scale, Vector2.One) + 1;
			Assert.Equal(new[] { "WORD", "WORD" }, g.ingameFont.splitText("WORD  WORD", oneWord, Vector2.One));
			// Two newlines in a row produce an empty line of their own.
			Assert.Equal(new[] { "A", "", "B" }, g.ingameFont.splitText("A\n\nB", 500, Vector2.One));
		}

		/// <summary>
		/// Draws the menu, then updates it with one tap queued in the shared gesture list; clearing
		/// the list before and after stops stray gestures from reaching this update or later ones.
		/// </summary>
		static void tap(GenericMenu menu, Point where)
		{
			menu.Draw(g.tordeNoTime);
			GestureManager.gestureList.Clear();
			GestureManager.gestureList.Add(new GestureSample(GestureType.Tap, System.TimeSpan.Zero, where.ToVector2(), Vector2.Zero, Vector2.Zero, Vector2.Zero));
			menu.Update(g.tordeNoTime);
			GestureManager.gestureList.Clear();
		}

		[Fact]
		public void WorldsAndLevelsOpenWithProgressAndTheDemoStopsAfterTheFifthLevel()
		{
			// With five levels beaten, levels 0 to 5 of world 0 are open, level 6 is locked and
			// world 1 is still closed.
			g.progress.beatenLevels = 5;
			Assert.False(GTools.isLevelLocked(0, 5));
			Assert.True(GTools.isLevelLocked(0, 6));
			Assert.True(GTools.isLevelLocked(1, 0));

			g.menuManager.addMenu(new MenuSelectLevel());
			tap(g.menuManager.getCurrentMenu(), new Point(520, 240));
			Assert.IsType<MenuSelectLevel>(g.menuManager.getCurrentMenu());
			tap(g.menuManager.getCurrentMenu(), new Point(332, 248));
			Assert.IsType<MenuSelectSublevel>(g.menuManager.getCurrentMenu());

			// With the game unpurchased, tapping the level tile opens a popup instead of the
			// level.
			g.cfg.gamePurchased = false;
			tap(g.menuManager.getCurrentMenu(), new Point(390, 370));
			Assert.IsType<MenuPopups>(g.menuManager.getCurrentMenu());

			// Returns to the main menu and resets progress so later tests in the collection start
			// from the startup state.
			while (!(g.menuManager.getCurrentMenu() is MenuMain))
				g.menuManager.back();
			g.progress.beatenLevels = 0;
		}
	}
}
