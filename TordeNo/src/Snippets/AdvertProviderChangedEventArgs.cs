/*
 * Event data carrying the identifier of the newly selected advert provider as a string.
 */
using System;

namespace Snippets
{
    public class AdvertProviderChangedEventArgs : EventArgs
    {
        string am;
        public string providerID { set { am = value; } get { return am; } }

        public AdvertProviderChangedEventArgs(string newProviderID)
        {
            this.providerID = newProviderID;
        }
    }
}
