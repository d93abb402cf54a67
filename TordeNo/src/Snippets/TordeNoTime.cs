using System;

namespace Snippets
{
	/// <summary>
	/// The frame clock handed to every Update and Draw.
	/// </summary>
	public class TordeNoTime
	{
		public int totalMilis;
		public int milisThisFrame;
		public float secondsThisFrame;

		public void getDataFromTimespans(TimeSpan elapsed, TimeSpan total, bool isUpdate)
		{
			totalMilis = (int)total.TotalMilliseconds;
			milisThisFrame = (int)elapsed.TotalMilliseconds;
			secondsThisFrame = (float)elapsed.TotalSeconds;
		}

		/// <summary>
		/// Caps this frame's step, so a long pause counts as at most maxMilis.
		/// </summary>
		public void limitTo(int maxMilis)
		{
			if (milisThisFrame <= maxMilis)
				return;
			milisThisFrame = maxMilis;
			secondsThisFrame = maxMilis / 1000f;
		}
	}
}
