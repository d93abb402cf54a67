/*
 * Plays background music through MediaPlayer, acting only when the game has playback control
 * (stopSong excepted). Effective volume is the song's own level times the configured music volume,
 * clamped to 0..1.
 */
using Snippets;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace TordeNo
{
    static class Music
	{		
		static float musicVolume = 0.5f;

        public static void loadNextSong()
		{
			if (!MediaPlayer.GameHasControl)
				return;

			MediaPlayer.Stop();
			g.currentSong = Tools.safeLoadSong("music/DST-ArcOfDawn");
			// Example: with a configured volume of 0.5, the player volume becomes 0.7 × 0.5 =
			// 0.35.
			musicVolume = 0.7f;
			changeSongVolume ();
		}

		static void playCurrentSong(bool noStop = false)
		{
			if (!MediaPlayer.GameHasControl)
				return;

			// With noStop set, a zero configured volume does not stop playback here.
			if (!noStop)
				if( g.cfg.musicVolume <= 0 )
			{
				MediaPlayer.Stop();
				return;
			}

			try {
				System.TimeSpan timeSpan = MediaPlayer.PlayPosition;
				// Play starts only when the position's seconds and milliseconds components are
				// both zero.
				if (timeSpan.Milliseconds == 0 && timeSpan.Seconds == 0)
				{
					if (g.currentSong != null)
					{
						MediaPlayer.Play(g.currentSong);
						MediaPlayer.IsRepeating = true;
					}
				}
			} catch (System.Exception) {/* triggered on LG Optimus 3D originally, but maybe could also happen somewhere else, treat silently*/ }
		}

		public static void stopSong()
		{
            MediaPlayer.Stop();
		}

		public static void changeSongVolume()
		{
            float volumeTotal = Tools.clampF(musicVolume * g.cfg.musicVolume, 0, 1);
            // The song is started if idle, then the clamped volume is applied.
            playCurrentSong(true);
            MediaPlayer.Volume = volumeTotal;
        }

	}
}
