/*
 * Converts strings to and from Base64 through cpp's byte conversions; dec returns null on failure,
 * and tryDec returns its input unchanged instead.
 */
using System;

namespace Snippets
{
	public static class B64
	{
		public static string enc(string str)
		{
			return Convert.ToBase64String(cpp.stringToBytes(str));
		}
		
		public static string dec(string str, bool convertBackslashes=false)
		{
			try {
				string r=cpp.bytesToString(Convert.FromBase64String(str));
				// Turns literal backslash escapes into control characters, so a decoded "\n" pair
				// becomes a newline.
				if (convertBackslashes)
				{
					r=r.Replace("\\n","\n");
					r=r.Replace("\\r","\r");
					r=r.Replace("\\t","\t");
				}
				return r;
			} catch {
				return null;
			}			
		}
		
		public static string tryDec(string str, bool convertBackslashes=false)
		{
			string r=dec(str,convertBackslashes);
			if (r==null) return str;
			return r;
		}
	}
}
