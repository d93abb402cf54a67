/*
 * Tests the in-app purchase wrapper against the global config. Each test gets a new config and
 * wrapper, initialises the store through the main state machine and pumps updates. Purchases fail
 * unless the static test flag is set.
 */
using Sce.PlayStation.Core.Services;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	[Collection("game state")]
	public class StoreTests
	{
		public StoreTests(GameFixture fixture)
		{
			g.cfg = new GameConfig();
			g.inAppManager = new InAppWrapper();
			g.mainFSM.initializeStore();
			update();
		}

		/// <summary>
		/// Runs five update rounds, enough in these tests for a started purchase to reach its
		/// outcome before the asserts.
		/// </summary>
		static void update()
		{
			for (int i = 0; i < 5; i++)
				g.inAppManager.update();
		}

		static void buy(string product)
		{
			g.inAppManager.purchaseProduct(product);
			update();
		}

		[Fact]
		public void AnUnpaidPurchaseChangesNothingAndLeavesTheStoreUsable()
		{
			buy("UNLOCK");
			// Consumable products carry a ".n" suffix, and getFirstAvailableOf returns the next
			// unused one.
			buy(g.inAppManager.getFirstAvailableOf("hint5"));

			Assert.False(g.cfg.gamePurchased);
			Assert.Equal(0, g.cfg.boughtHints);
			Assert.False(g.cfg.noAdvertsPurchased);
			// The failed purchase recorded nothing, so index 0 is still offered.
			Assert.Equal("hint5.0", g.inAppManager.getFirstAvailableOf("hint5"));
		}

		[Fact]
		public void APaidPurchaseUnlocksTheGameOrAddsHintsAndRemovesAdverts()
		{
			// The flag is static and shared, so the finally block resets it even if an assert
			// fails.
			InAppPurchaseDialog.PurchasesSucceedForTests = true;
			try
			{
				buy("UNLOCK");
				Assert.True(g.cfg.gamePurchased);
				Assert.False(g.cfg.noAdvertsPurchased);

				// A hint pack adds five hints and also turns adverts off; the unlock above did
				// not.
				buy(g.inAppManager.getFirstAvailableOf("hint5"));
				Assert.Equal(5, g.cfg.boughtHints);
				Assert.True(g.cfg.noAdvertsPurchased);

				buy(g.inAppManager.getFirstAvailableOf("hintInf"));
				// The unlimited pack adds 9999999 to the existing 5.
				Assert.Equal(5 + 9999999, g.cfg.boughtHints);
			}
			finally
			{
				InAppPurchaseDialog.PurchasesSucceedForTests = false;
			}
		}

		[Fact]
		public void ProductLookupsCountUpToTheFirstGapAndKeepTheStoresCase()
		{
			g.inAppManager.addToPurchasedList("hint5.0");
			g.inAppManager.addToPurchasedList("hint5.1");
			g.inAppManager.addToPurchasedList("hint5.3");

			// With .0, .1 and .3 bought, counting stops at the gap after .1, giving 2, and .2 is
			// the next free index.
			Assert.Equal(2, g.inAppManager.countPurchasedItemsStartingWith("hint5"));
			Assert.Equal("hint5.2", g.inAppManager.getFirstAvailableOf("hint5"));
			Assert.Equal("hintInf.0", g.inAppManager.getFirstAvailableOf("hintInf"));
			g.inAppManager.addToPurchasedList("hintInf.0");
			// Once hintInf.0 is bought the lookup returns null, as it does for an unknown product
			// such as "gems".
			Assert.Null(g.inAppManager.getFirstAvailableOf("hintInf"));
			Assert.Null(g.inAppManager.getFirstAvailableOf("gems"));
		}
	}
}
