/*
 * Abstract contract for one advert provider: identification, configuration by key, per-frame
 * update and draw, and starting ads in a rectangle or stopping them. setOwner stores the managing
 * AdvertManager3Base for subclasses, and initializeAdvertSpace and pauseManager do nothing unless
 * overridden.
 */
using Microsoft.Xna.Framework;

namespace Snippets
{
    abstract class AdvertManagerImplementation3
	{
		protected AdvertManager3Base owner;

        public abstract string getManagerID();
        public abstract void setConfiguration(string key, string configuration);
        public abstract bool update();
        public abstract void draw();
        public abstract void startServingAds(Rectangle rect);
        public abstract void stopServingAds();

        public void setOwner(AdvertManager3Base _owner)
		{
			this.owner = _owner;
		}

		public virtual void initializeAdvertSpace()
		{
		}

		public virtual void pauseManager(bool pause)
		{ }

		protected AdvertManagerImplementation3()
		{
		}
	}
}
