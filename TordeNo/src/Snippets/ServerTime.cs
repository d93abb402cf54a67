using System;
using System.Globalization;

namespace Snippets
{
	/**
	 * Manages access to a valid time across the game.
	 * 
	 * It ensures that time flows even when the game is in the background or the phone is locked.
	 * It also prevents the phones from being able to alter the displayed time
	 * It evens prevents many networking errors by keeping track of the server time, as it is evolving.
	 */
	public static class ServerTime
	{

		private static bool initialized=false;
		
		/// <summary>
		/// The estimate is serverStartTime plus the phone time elapsed since
		/// phoneRelativeStartTime, so these two fields must always be set together.
		/// </summary>
		private static DateTime serverStartTime;
		private static DateTime phoneRelativeStartTime;
		
		/**
		* Returns whereter any comunication with the server has been estableshed at any time.
		*/
		public static bool isServerTimeSet()
		{
			return initialized;
		}
		
		/**
		 * Should be called usually at loadTime, so at least one server time is set.
		 */
		public static void setServerTime(string serverTime)
		{
			try
			{
				// If parsing throws, nothing is changed and initialized keeps its value. Only the
				// exact form yyyy-MM-dd HH:mm:ss is accepted.
				serverStartTime=DateTime.ParseExact(serverTime,"yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture);
			}
			catch
			{
				// Do nothing, this could fail in poor connection
				return;
			}
			
			// The phone clock is read only after a successful parse, so both anchors refer to the
			// same moment.
			phoneRelativeStartTime=DateTime.Now;
			
			initialized=true;
		}
		
		public static void updateTimeIfNeeded(string serverTime)
		{
			if (!initialized)
			{
				setServerTime(serverTime);
			}
			else
			{
				/***
				 * We have an update time. 
				 * If it is valid and in the future with respecto to what we currently use, 
				 * then we update the internal time. 
				 * Othrwise (can be in the past due to a latency) we ignore it.
				 */
				DateTime newStart;
				try
				{
					newStart=DateTime.ParseExact(serverTime,"yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture);
				}
				catch 
				{
					return;
				}
				
				DateTime currServerTime =  getServerTime();
				// The time only moves forward. A value not later than the current estimate, for
				// example one delayed by latency, is dropped.
				if (newStart > currServerTime)
				{
					serverStartTime=newStart;
					phoneRelativeStartTime=DateTime.Now;
				}
				// else, ignore the new value.
			}
		}
		
		/**
		 * Returns our best idea for the current server time!
		 */
		public static DateTime getServerTime()
		{
			if (!initialized) return DateTime.Now;			
			
			TimeSpan diff=DateTime.Now.Subtract(phoneRelativeStartTime);
			DateTime time=serverStartTime.Add(diff); 
			
			return time;
		}
		
		/**
		 * Returns our best idea for the current server time!
		 */
		public static string getServerTimeAsSQLString()
		{
			TimeSpan diff=DateTime.Now.Subtract(phoneRelativeStartTime);
			DateTime time=serverStartTime.Add(diff);
			
			// Before any server time is set, the phone clock is used instead of the partly
			// computed value.
			if (!initialized) time=DateTime.Now;			
			
			// The output uses '/' between date parts, unlike the '-' form that setServerTime
			// parses.
			string t=String.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}",time.Year,time.Month,time.Day,time.Hour,time.Minute,time.Second);
			

			return t;
		}
		
		
		
		public static int getSecondsSinceMidnight()
		{
			DateTime time=getServerTime();
			// 13:05:09 gives 13*3600 + 5*60 + 9 = 47109. The range is 0..86399.
			return time.Hour * 60 * 60 + time.Minute * 60 + time.Second;
		}
	}
}
