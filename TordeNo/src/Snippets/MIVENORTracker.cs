using System;
using System.Text;
using System.Net;
using System.IO;

namespace Snippets
{
	/**
	 * Requiered by:
	 * 	Classes: none
	 *  Enums: none
	 * 	Data fields:
	 * 		tracker := mivenor tracker.
	 * 
	 */ 
	public class MIVENORTracker
	{
		/// <summary>
		///  Creates a tracker that will send log messages to the logging server
		/// </summary>
		/// <param name="_userID">
		/// playerID (must not be 0)
		/// </param>
		/// <param name="_platform">
		/// enum constants 
		/// PLATFORM_ANDROID = 1, PLATFORM_IDEVICE = 2, PLATFORM_FLASH = 3
		/// </param>
		/// <param name="_exitApp">
		/// function that returns true, when we should exit app
		/// </param>
		public MIVENORTracker(int _userID, int _platform, int _gameID, string _version, CheckExitAppFunc _exitApp)
		{
			userID = _userID;
			platform = _platform;
			gameID = _gameID;
			version = _version;
			exitApp=_exitApp;
		}
		
		/// <summary>
		/// The request arrives as AsyncState, passed at BeginGetResponse. One byte is read to
		/// finish the exchange, and the content is ignored.
		/// </summary>
		[cpp.CSharpOnly()]
		void dummyResponse (IAsyncResult res) 
		{
			if (exitApp()) return;
			
			HttpWebRequest req = res.AsyncState as HttpWebRequest;
			if (req==null) return;
			
			try {
		        using (WebResponse webRes = req.EndGetResponse (res))
				{
		            Stream s = webRes.GetResponseStream();
					s.ReadByte();
				}
			} catch (Exception e) 
			{
				cpp.unused(e);
			}
        }
		
		public void track(string msg)
		{
			// msg is base64 converted to prevent messing up things in UTF-8 conversion
			msg=String.Format("userID {0}\ntimestamp{1}\n{2}",this.userID,ServerTime.getServerTimeAsSQLString(),msg);
			byte[] msgAsb64=System.Text.Encoding.UTF8.GetBytes(msg);
			// The whole message is sent as UTF-8 bytes encoded in Base64, escaped for the data query value.
			string str=Uri.EscapeDataString(Convert.ToBase64String(msgAsb64));
			
			// b is always 0, and os comes from osVersion, which stays "0".
			string url = String.Format(webServiceAddress+"?p={0}&g={1}&v={2}&os={3}&b=0&data={4}",platform,gameID,version,osVersion,str);
	        HttpWebRequest req = (HttpWebRequest) WebRequest.Create (url);

        	req.Method = "GET";
        	req.BeginGetResponse(dummyResponse, req);		
		}
		
		public void track(string msg, byte[] data, int nBytes=-1)
		{
			// -1 means the whole array. Otherwise only the first nBytes are encoded, so nBytes
			// must not exceed data.Length.
			if (nBytes==-1) nBytes=data.Length;
			
			
			string str=Convert.ToBase64String(data,0,nBytes);
			
			
			// The binary is Base64 here and the full message is encoded again in track: 3 bytes
			// become 4 characters, then more.
			this.track(msg+"\nbindata:"+str);
		}
		
		
		// class variables
		private int userID;
		private int platform;
		private int gameID;  
		private string version;

		private string osVersion = "0";
		private string webServiceAddress = "http://online.sylavex.com/logs/log.php";
		
        public delegate bool CheckExitAppFunc();
        private CheckExitAppFunc exitApp;
	}

}
