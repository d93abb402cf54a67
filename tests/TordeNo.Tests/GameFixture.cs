using System;
using System.IO;
using Snippets;
using TordeNo.Menu;
using Xunit;

namespace TordeNo.Tests
{
	/// <summary>
	/// The real game, started once for the tests that need it (under Xvfb where there is no
	/// display), with its saves in a folder of its own.
	/// </summary>
	public class GameFixture : IDisposable
	{
		internal XNAMain game;

		/// <summary>
		/// The game's network thread talks to this machine only, on a port where nothing listens.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void pointTheServerAtThisMachine()
		{
			Environment.SetEnvironmentVariable("TORDENO_SERVER", "http://127.0.0.1:9/");
		}

		public GameFixture()
		{
			FileIO.documentsRoot = Directory.CreateTempSubdirectory("tordeno").FullName + "/";
			game = new XNAMain();
			runUntil(() => g.menuManager.getCurrentMenu() is MenuMain, 300);
		}

		/// <summary>
		/// Runs frames until the condition holds; false if it never does within maxFrames.
		/// </summary>
		internal bool runUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
				game.RunOneFrame();
			return condition();
		}

		/// <summary>
		/// Starts a level of world 1 as its menu slot does, and runs its first frame.
		/// </summary>
		internal void play(int level)
		{
			g.currentWorld = 0;
			g.currentSubLevel = level - 1;
			g.mainFSM.initGame();
			game.RunOneFrame();
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}

	[CollectionDefinition("game state")]
	public class GameStateCollection : ICollectionFixture<GameFixture>
	{
	}
}
