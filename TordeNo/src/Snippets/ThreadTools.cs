/*
 * Dispatches actions: runInUIThread calls the action at once on the caller's thread, while
 * runInThreadPool queues it on the .NET thread pool.
 */
using System;
using System.Threading;

namespace Snippets
{
	public static class ThreadTools
	{
		public static void initialize()
		{	
			
		}
		
		public static void runInUIThread(Action act)
		{
			act();
		}

		
		public static void runInThreadPool(Action act)
		{
			// Returns at once, before act runs.
			ThreadPool.QueueUserWorkItem((state) => {act();});
		}
		
		
		
		public delegate void RunOnUIThreadFunc(Action action);
		
		private static RunOnUIThreadFunc uiFunc;
	}
}
