using System;
using System.Text;
using System.Threading;

namespace Snippets
{
	/// <summary>
	/// Helpers kept from the C++ side of the code, so shared code reads the same in both.
	/// </summary>
	public static class cpp
	{
		/// <summary>
		/// Marks code that exists only in the C# side.
		/// </summary>
		public class CSharpOnlyAttribute : Attribute
		{
		}

		static Random random = new Random();

		/// <summary>
		/// Like C's atoi: the leading integer of the text, 0 when there is none.
		/// </summary>
		public static int atoi(string str)
		{
			return atoi(str, 0);
		}

		public static int atoi(string str, int def)
		{
			if (str == null)
				return def;
			str = str.Trim();
			int end = 0;
			if (end < str.Length && (str[end] == '-' || str[end] == '+'))
				end++;
			while (end < str.Length && char.IsDigit(str[end]))
				end++;
			int ret;
			if (!int.TryParse(str.Substring(0, end), System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out ret))
				return def;
			return ret;
		}

		public static float atof(string str, float def)
		{
			float ret;
			if (str == null || !float.TryParse(str.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret))
				return def;
			return ret;
		}

		public static int abs(int val)
		{
			return Math.Abs(val);
		}

		public static int rand()
		{
			lock (random) return random.Next();
		}

		/// <summary>
		/// From min up to max, max excluded.
		/// </summary>
		public static int randBetween(int min, int max)
		{
			lock (random) return random.Next(min, max);
		}

		public static float fRandBetween(float min, float max)
		{
			lock (random) return min + (float)random.NextDouble() * (max - min);
		}

		/// <summary>
		/// True with the given percent chance.
		/// </summary>
		public static bool chance(int percent)
		{
			return randBetween(0, 100) < percent;
		}

		public static void sleep(int ms)
		{
			Thread.Sleep(ms);
		}

		public static byte[] stringToBytes(string str)
		{
			return Encoding.UTF8.GetBytes(str);
		}

		public static string bytesToString(byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		public static void unused(object obj)
		{
		}
	}
}
