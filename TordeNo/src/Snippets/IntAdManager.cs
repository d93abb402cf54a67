using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo.Networking;

namespace Snippets
{
    /// Manages the choice of interstitial advert provider between the registered
    /// IntAdManagerImplementation3 classes
    class IntAdManager : IntAdManagerBase
    {
        /// <summary>
        /// The configuration is passed by ref, but the base class keeps its own copy of the
        /// reference.
        /// </summary>
        public IntAdManager(ref AdvertManagerConfiguration _cfg) : base(_cfg)
        {
            
        }
    }
}
