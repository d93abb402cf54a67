using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Counts drawn frames over each second of game time.
	/// </summary>
	static class FramerateCalculator
	{
		public static int framesPerSecond = 0;
		static int framesThisSecond = 0;
		static int secondStartMilis = 0;

		public static void newFrame(TordeNoTime time)
		{
			framesThisSecond++;
			if (time.totalMilis - secondStartMilis < 1000)
				return;
			framesPerSecond = framesThisSecond;
			framesThisSecond = 0;
			secondStartMilis = time.totalMilis;
		}
	}
}
