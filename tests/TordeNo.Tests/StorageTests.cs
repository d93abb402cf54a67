/*
 * Sends all file access to a fresh temporary folder for each test, saves and reloads settings and
 * progress, and checks that a corrupted save loads as defaults. Dispose deletes that folder,
 * restores the real documents root and replaces g.cfg and g.progress with new objects.
 */
using System;
using System.IO;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	[Collection("game state")]
	public class StorageTests : IDisposable
	{
		/// <summary>
		/// The field initializer captures the real root before the constructor overwrites it.
		/// </summary>
		string gameRoot = FileIO.documentsRoot;

		public StorageTests()
		{
			// The trailing slash is needed because paths are built by plain concatenation, as with
			// commonData.kml below.
			FileIO.documentsRoot = Directory.CreateTempSubdirectory("tordeno").FullName + "/";
			g.loadPassed = true;
		}

		public void Dispose()
		{
			Directory.Delete(FileIO.documentsRoot, true);
			FileIO.documentsRoot = gameRoot;
			g.cfg = new GameConfig();
			g.progress = new GameProgress();
		}

		[Fact]
		public void SettingsAndProgressSurviveASaveAndLoad()
		{
			g.cfg.musicVolume = 0.33f;
			g.cfg.purchasedLevelList.Add(3);
			g.progress.beatenLevels = 4;
			GameStorage.saveData();
			// New objects guarantee that the asserted values can only come from the file.
			g.cfg = new GameConfig();
			g.progress = new GameProgress();

			GameStorage.loadData();

			Assert.Equal(0.33f, g.cfg.musicVolume);
			Assert.Equal(new[] { 3 }, g.cfg.purchasedLevelList);
			Assert.Equal(4, g.progress.beatenLevels);
			Assert.True(FileIO.eraseLocalFile("commonData.kml"));
			Assert.False(FileIO.localFileExists("commonData.kml"));
		}

		[Fact]
		public void ADamagedSaveGivesTheDefaults()
		{
			g.progress.beatenLevels = 4;
			GameStorage.saveData();
			byte[] saved = File.ReadAllBytes(FileIO.documentsRoot + "commonData.kml");
			// Flipping one bit in the middle byte is enough for loading to fall back to a default
			// progress of zero levels.
			saved[saved.Length / 2] ^= 1;
			File.WriteAllBytes(FileIO.documentsRoot + "commonData.kml", saved);

			GameStorage.loadData();

			Assert.Equal(0, g.progress.beatenLevels);
		}
	}
}
