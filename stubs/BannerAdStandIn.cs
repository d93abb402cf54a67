// Stand-in for the banner ad networks, which are not here: a provider that draws a blank banner
// in the rectangle it is given. It is registered with the banner manager (AdvertManager3) under
// the id "1" that its configuration names ("adOrder 1:1").
using Microsoft.Xna.Framework;
using TordeNo;

namespace Snippets
{
	class BannerAdStandIn : AdvertManagerImplementation3
	{
		Rectangle place;
		bool serving = false;

		public override string getManagerID()
		{
			return "1";
		}

		public override void setConfiguration(string key, string configuration)
		{
		}

		public override bool update()
		{
			return true;
		}

		public override void draw()
		{
			if (serving)
				RectangleDrawer.draw(g.guiSpriteBatch, place, new Color(200, 200, 200, 255), -1f);
		}

		public override void startServingAds(Rectangle rect)
		{
			place = rect;
			serving = true;
		}

		public override void stopServingAds()
		{
			serving = false;
		}
	}
}
