/*
 * Holds advert text with a fallback default. getAdvertString returns the set string, or the
 * default while none is set, and setAdvertString reports whether it changed the effective value.
 */
namespace Snippets
{
    public class AdvertManagerConfiguration
    {
        public string defaultAdvertString;
        public string advertString;
        public AdvertManagerConfiguration()
        {
        }

        public void setDefaultAdvertString(string _defaultAdvertString)
        {
            this.defaultAdvertString = _defaultAdvertString;
        }

        /// <summary>
        /// Returns true only on a real change: with default "A" and nothing set, passing "A"
        /// returns false because it already matches the effective string.
        /// </summary>
        public bool setAdvertString(string _adString)
        {
            if (string.IsNullOrWhiteSpace(_adString))
            {
                return false;
            }
            else if (_adString == this.getAdvertString())
            {
                return false;
            }
            else
            {
                this.advertString = _adString;
                return true;
            }
        }

        public string getAdvertString()
        {
            if (string.IsNullOrEmpty(this.advertString))
            {
                return this.defaultAdvertString;
            }
            else
            {
                return this.advertString;
            }
        }
    }
}
