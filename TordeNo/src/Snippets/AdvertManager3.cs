/*
 * Advert manager that hands its configuration to the base class; cleanup does nothing.
 */
using Microsoft.Xna.Framework;

namespace Snippets
{
    class AdvertManager3 : AdvertManager3Base
    {
        public AdvertManager3(ref AdvertManagerConfiguration _cfg) : base(_cfg)
        {
        }

        public void cleanup()
        {
        }
    }
}
