/*
 * Holds the item ID of one shop purchase.
 */
namespace TordeNo
{
	class ShopPurchase
	{
		public int itemID;

		public ShopPurchase()
		{

		}
	}
}
