using Snippets;

namespace Snippets
{
	/// <summary>
	/// Fixed answers for the PSM build; nothing here queries the device.
	/// </summary>
	public static class PlatformInfo
	{
		public static GamePlatformEnum getPlatform()
		{
			return GamePlatformEnum.PSM;
		}

		public static string getPlatformSmallName()
		{
			return "psm";
		}

		/// <summary>
		/// Gets the API appstore small name.
		/// iOS = "itunes".
		/// WindowsPhone = "wp8".
		/// Windows = "windows".
		/// Android (external link) = "android". "googleplay". "othermarket".
		/// PSM (external link) = "psm".
		/// Ouya = "ouya".
		/// Android (internal app/Amazon) = "kindle".
		/// </summary>
		/// <returns>
		/// The store small name.
		/// </returns>
		public static string getStoreSmallName()
		{
			// Also picks the built-in ad file, "defaultOwnAds_psm.kml".
			return "psm";
		}

		/// <summary>
		/// Determines whether this instance is windows phone.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is windows phone; otherwise, <c>false</c>.
		/// </returns>
		public static bool isWindowsPhone()
		{
			// Always false in this build because getPlatform is fixed to PSM.
			return getPlatform() == GamePlatformEnum.WindowsPhone;
		}

		public static int getOSMajorVersion()
		{
			return 0;
		}

		public static string getOSVersion()
		{
			// Gives "psm 0".
			string s = "psm " + getOSMajorVersion().ToString();
			return s;
		}		

		/// <summary>
		/// Return identification of the device
		/// </summary>
		public static string getHardwareUniqueID()
		{
			// Device details are not reported on this build, so callers get "?".
			return "?";
		}

		public static string getGPU()
		{
			return "?"; // No GPU.
		}

		public static string getPhoneManufacturer()
		{
			return "?";
		}

		public static string getPhoneModel()
		{
			string s = "?";
			return s;
		}

		public static string getPhoneCodename()
		{
			string s = "?";
			return s;
		}

		/// <summary>
		/// English = "en"
		/// Portuguese = "pt"
		/// Chinese (simplified) = "zh"
		/// French = "fr"
		/// Italian = "it"
		/// German = "de"
		/// Spanish = "es"
		/// Russian = "ru"
		/// Korean = "ko"
		/// Japanese = "ja"
		/// other = "en"
		/// </summary>
		/// <returns>
		/// The two letter language.
		/// </returns>
		public static string getTwoLetterLanguage()
		{
			// Always English, whatever the device language.
			return "en";
		}
	}
}
