/*
 * Tests of level solutions, bought with hints from the pause menu and replayed from a file. The
 * constructor gives each test a fresh config and progress.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	[Collection("game state")]
	public class SolutionTests
	{
		GameFixture fixture;

		public SolutionTests(GameFixture fixture)
		{
			this.fixture = fixture;
			g.cfg = new GameConfig();
			g.progress = new GameProgress();
		}

		/// <summary>
		/// Pauses, lets the menu draw its buttons, and taps SOLUTION.
		/// </summary>
		void askForSolution()
		{
			g.pauseMode = true;
			// One paused frame lets the menu place its buttons before the tap is handled.
			fixture.game.RunOneFrame();
			GestureManager.gestureList.Add(new GestureSample(GestureType.Tap, System.TimeSpan.Zero, new Vector2(480, 366), Vector2.Zero, Vector2.Zero, Vector2.Zero));
			IngameMenu.update(g.tordeNoTime);
			GestureManager.gestureList.Clear();
		}

		[Fact]
		public void ASolutionSpendsOneHintOnceAndNoneAreLeftAfterTheLast()
		{
			g.cfg.gameHints = 1;
			fixture.play(2);
			askForSolution();
			Assert.True(ReplayHelper.isReplayModeActive());
			Assert.Equal(0, GTools.getRemainingHints());

			// Asking again on the same level keeps the replay running without spending another
			// hint.
			askForSolution();
			Assert.True(ReplayHelper.isReplayModeActive());
			Assert.Equal(0, GTools.getRemainingHints());

			fixture.play(3);
			// With no hints left, level 3 gets no replay and is not marked as bought.
			askForSolution();
			Assert.False(ReplayHelper.isReplayModeActive());
			Assert.False(GTools.isLevelSolutionPurchased(3));
			g.status = FSMStatus.FSM_MENU;
		}

		[Fact]
		public void ASolutionFileReplayedFinishesItsLevel()
		{
			fixture.play(1);
			Assert.True(ReplayHelper.loadFromFile());
			ReplayHelper.startReplay();
			// The replay's frames run without a fixed time step, and the fixed step is turned back
			// on afterwards for later tests.
			fixture.game.IsFixedTimeStep = false;
			bool finished = fixture.runUntil(() => g.endingLevel, 3000);
			fixture.game.IsFixedTimeStep = true;

			Assert.True(finished);
			Assert.False(g.gameOver);
			Assert.Equal(1, g.progress.beatenLevels);
			g.status = FSMStatus.FSM_MENU;
		}
	}
}
