using System;
using System.Globalization;

namespace TordeNo.Networking
{
    static class CountryHelper
    {
        /// <summary>
        /// The English name of a two-letter country code; the code itself when it is unknown.
        /// </summary>
        public static string getCountryName(string code)
        {
            try
            {
                return new RegionInfo(code).EnglishName;
            }
            catch (ArgumentException)
            {
                return code;
            }
        }
    }
}
