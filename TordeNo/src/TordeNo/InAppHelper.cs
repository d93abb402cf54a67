/*
 * Sends in-app purchase messages to the debug log, either one at a time or joined into batches,
 * using static fields that persist between calls. It also recomputes the config's hint count and
 * its ad-free and unlocked flags from what the purchase manager reports.
 */
using System;

using TordeNo.Networking;
using Snippets;


namespace TordeNo
{
	static class InAppHelper
	{
		
		static string accumulatedString = "";
		static int accumulatedCount = 0;
		
		public static void inAppErrorCallback(String msg)
		{
			// With a threshold of 3, messages gather one per line and go out together on the third
			// call, then the buffer clears.
			if (g.cfg.iapAcumulateErrors > 1)
			{
				accumulatedString += ServerTime.getServerTimeAsSQLString() + "  ->  " + msg + "\r\n";
				accumulatedCount++;
				if (accumulatedCount >= g.cfg.iapAcumulateErrors)
				{
					NetSend.debugLog(-1, accumulatedString, "DEBUG_LOG");
					accumulatedCount = 0;
					accumulatedString = "";
				}
			}
			else
				NetSend.debugLog(-1, ServerTime.getServerTimeAsSQLString() + "  ->  " + msg, "DEBUG_LOG");
		}

		public static void inAppStatusChanged()
		{
			if (g.cfg.iapLogAll)
				inAppErrorCallback("inAppStatusChanged called");
			// here we set our game config that current player can skip ads
			g.cfg.noAdvertsPurchased = false;
			int countBought = 0;

			int i = g.inAppManager.countPurchasedItemsStartingWith("hint5");
			// Each hint5 item adds 5 and each hintInf adds 9999999, e.g. two hint5 items give 10.
			countBought += i * 5;
			i = g.inAppManager.countPurchasedItemsStartingWith("hintInf");
			countBought += i * 9999999;
			if (countBought > 0)
				g.cfg.noAdvertsPurchased = true;

			g.cfg.boughtHints = countBought;
			if (g.cfg.iapLogAll)
				inAppErrorCallback(String.Format("inAppStatus changed ended: td {0}  ads {1}", countBought, g.cfg.noAdvertsPurchased));
			g.cfg.gamePurchased = g.inAppManager.isPurchased("UNLOCK");
		}
	}
}
