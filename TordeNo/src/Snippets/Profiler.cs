/*
 * Offers stopwatch and diagnostics entry points whose bodies do nothing here, so timing calls can
 * stay in place, and both value queries return zero.
 */
using System;

namespace Snippets
{
	public static class Profiler
	{
		public static void startStopwatch(int id)
		{
		}

		public static void stopStopwatch(int id)
		{
		}

		public static void stopStopwatch(int id, bool optimize)
		{
		}

		public static void diagnostics(int dummyValue = 0)
		{
		}

		/// <summary>
		/// Diagnostics for each ID and average for all calls.
		/// </summary>
		public static void diagnosticsPerStopwatch(int x = 256)
		{
		}

		public static int getStopwatchValue(int index)
		{
			return 0;
		}

		public static TimeSpan getGlobalStopwatchValue()
		{
			// default(TimeSpan) is TimeSpan.Zero.
			return default(TimeSpan);
		}
	}
}
