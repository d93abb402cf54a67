using System;
using System.Net;
using System.IO;

namespace Snippets
{
	/// <summary>
	/// Sends hits to the Measurement Protocol endpoint. Nothing is sent while disabled or while
	/// userID is null or empty.
	/// </summary>
	public class GoogleTracker
	{
		private string userID;
		private string appName;
		private string appVersion;
		private string trackingID;
		private bool disabled;
		private string webServiceAddress = "https://www.google-analytics.com/collect";
		
		public delegate bool CheckExitAppFunc();
		private CheckExitAppFunc exitApp;
		
		public delegate int GetTimeInMilisFunc();
		private GetTimeInMilisFunc getTimeInMilis;
		
		
		public GoogleTracker(string _trackingID, string _appName, string _version, CheckExitAppFunc _exitApp, GetTimeInMilisFunc _getTimeInMilisFunc)
		{
			string impressions_id="UA-00000001";
			string cyvivel_id="UA-00000002";
			// The constructor throws for tracking IDs starting with either of these two prefixes.
			if (_trackingID.StartsWith(impressions_id) || _trackingID.StartsWith(cyvivel_id))
				throw new Exception("Error: Si no es android, els IDs no poden començar per UA-0000... o sino tindras problemes amb google");
			trackingID=_trackingID;
			appName=_appName;
			appVersion=_version;
			userID = null;
			exitApp=_exitApp;
			getTimeInMilis = _getTimeInMilisFunc;
			disabled=false;
		}
		
		public void setDisabled(bool disabled)
		{
			this.disabled=disabled;
		}
		
		public void setUserID(string _userID)
		{
			userID = _userID;
		
		}
		
		/// <summary>
		/// This starts far in the past, so the first requiresKeepAlive call returns true.
		/// </summary>
		int lastCommsMilis=-999999;
		
		public bool requiresKeepAlive()
		{
			int now = getTimeInMilis();
			// 30*6*1000 = 180000 ms, which is three minutes.
			if ((now-lastCommsMilis) > 30*6 * 1000)
				return true;
			return false;				
		}
		
		public void keepAlive(string pageName)
		{
			// The timestamp is set here even when no hit is sent, because trackPage can still drop
			// it for a missing userID.
			lastCommsMilis = getTimeInMilis();
			trackPage(pageName);
		}
		
		private void trackPage(string pageName)
		{
			if (disabled) return;
			// disabled is checked only when the hit is queued, not when it is sent.
			ThreadTools.runInThreadPool(() => {_trackPage_UI_Blocking(pageName);});
		}
		
		private void _trackPage_UI_Blocking(string pageName)
		{
			// An empty userID makes the method return before lastCommsMilis is updated.
			if (string.IsNullOrEmpty(userID)) 
				return;
			
			string url = webServiceAddress;
			var httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
			httpWebRequest.Method="POST";
			// The chain is: get the request stream, write the body, then get the response. exitApp
			// is checked between steps so pending hits stop once the app is exiting.
			httpWebRequest.BeginGetRequestStream((ar) =>
			{
				// if it is finished, just exit
				try 
				{
					if (exitApp()) return;
					
					Stream postStream = httpWebRequest.EndGetRequestStream(ar);
					using (StreamWriter streamWriter = new StreamWriter(postStream))
					{
						/*
						 Event ticker
						 Measurement protocol parameters
						 Parameter 	Value 		General
						 v 		1 				Version. Must be 1.
						 */
						
						string str=String.Format("v={0}","1");
						str+=String.Format("&tid={0}",this.trackingID);
						/* Client­generated id for a user/device (see cid above) */
						str+=String.Format("&cid={0}",userID);
						
						/*
						  Application Name. 	Contains the application name (to be ignored by Analytics)
						   See Field Reference for details.
						*/
						str+=String.Format("&an={0}",appName);
						
						// on ios/android should be "event"
						str+=String.Format("&t={0}","appview");
						
						// cd carries the screen name for the appview hit.
						str+=String.Format("&cd={0}",Uri.EscapeDataString(pageName));
						
						/*
						Application Version.
						Specifies the application version (to be ignored by Analytics)
						See Field Reference for details.
						*/
						str+=String.Format("&av={0}",appVersion);
						
						// z is the Measurement Protocol cache-busting parameter.
						str+=String.Format("&z={0}",cpp.rand());
						
						streamWriter.Write(str);
					}
					
					if (exitApp()) return;					
					httpWebRequest.BeginGetResponse((a) =>
					{
						try {
							if (exitApp()) return;
							
		                    // The response body is not read. The stream is closed so the
		                    // connection is released.
		                    var response = httpWebRequest.EndGetResponse(a);
		                    var responseStream = response.GetResponseStream();
		                    using (var streamReader = new StreamReader(responseStream))
		                    {
		                    }
		                    responseStream.Close();
						} catch (Exception e) 
						{
							// All failures are swallowed, so a lost hit leaves no trace.
							cpp.unused(e);
						}
					},null);
				} catch (Exception e)
				{
					cpp.unused(e);
				}
			},null);
			
			// This runs as soon as the request is started, not when it completes or succeeds.
			lastCommsMilis = getTimeInMilis();
		}

		public void trackEvent(string category, string action, string label="")
		{
			if (disabled) return;
			ThreadTools.runInThreadPool(() => {_trackEvent_UI_Blocking(category, action, label);});
		}
		
		private void _trackEvent_UI_Blocking(string category, string action, string label)
		{
			if (string.IsNullOrEmpty(userID)) 
				return;
			
			string url = webServiceAddress;
			var httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
			httpWebRequest.Method="POST";
			httpWebRequest.BeginGetRequestStream((ar) =>
			{
				if (exitApp()) return;
				
				try {
					Stream postStream = httpWebRequest.EndGetRequestStream(ar);
					using (StreamWriter streamWriter = new StreamWriter(postStream))
					{
						
						/*
						 Event ticker
						 Measurement protocol parameters
						 Parameter 	Value 		General
						 v 		1 				Version. Must be 1.
						 */
						
						string str=String.Format("v={0}","1");
						str+=String.Format("&tid={0}",this.trackingID);
						/* Client­generated id for a user/device (see cid above) */
						str+=String.Format("&cid={0}",userID);
						
						/*
						  Application Name. 	Contains the application name (to be ignored by Analytics)
						   See Field Reference for details.
						*/
						str+=String.Format("&an={0}",appName);
						
						
						
						
						// on ios/android should be "event"
						str+=String.Format("&t={0}","event");
						
						/* Contacte ec   is the event category,
						* ea is the event action
						* el is an event label, which is optional
						*/
						str+=String.Format("&ec={0}",Uri.EscapeDataString(category));
						str+=String.Format("&ea={0}",Uri.EscapeDataString(action));
						// label defaults to "", so el is always sent, possibly empty.
						str+=String.Format("&el={0}",Uri.EscapeDataString(label));

						/*
						Application Version.
						Specifies the application version (to be ignored by Analytics)
						See Field Reference for details.
						*/
						str+=String.Format("&av={0}",appVersion);
						
						str+=String.Format("&z={0}",cpp.rand());
						
						streamWriter.Write(str);
					}
				
					if (exitApp()) return;					
					httpWebRequest.BeginGetResponse((a) =>
					{
						if (exitApp()) return;
						
						try {
							
		                    var response = httpWebRequest.EndGetResponse(a);
		                    var responseStream = response.GetResponseStream();
		                    using (var streamReader = new StreamReader(responseStream))
		                    {
		                    }
		                    responseStream.Close();
						} catch (Exception e) 
						{
							cpp.unused(e);
						}
					},null);
				} catch (Exception e)
				{					
					cpp.unused(e);
				}
			},null);
			
			lastCommsMilis = getTimeInMilis();
		}
		
		public void trackStart()
		{
			if (disabled) return;
			// Start and end send the same appview hit, differing only in the sc value.
			ThreadTools.runInThreadPool(() => {_trackStartFunc_UI_Blocking(true);});
		}

		public void trackEnd()
		{
			if (disabled) return;
			ThreadTools.runInThreadPool(() => {_trackStartFunc_UI_Blocking(false);});
		}
		
		private void _trackStartFunc_UI_Blocking(bool isStart)
		{
			if (string.IsNullOrEmpty(userID)) 
			{
				return;
			}

			// Only this sender also guards WebRequest.Create. Unlike the page and event senders,
			// it never updates lastCommsMilis.
			try 
			{
				string url = webServiceAddress;
				var httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
				httpWebRequest.Method="POST";
				httpWebRequest.BeginGetRequestStream((ar) =>
				{
					// if it is finished, just exit
					if (exitApp()) return;
					
					try {
						Stream postStream = httpWebRequest.EndGetRequestStream(ar);
						using (StreamWriter streamWriter = new StreamWriter(postStream))
						{
							/*
							 Event ticker
							 Measurement protocol parameters
							 Parameter 	Value 		General
							 v 		1 				Version. Must be 1.
							 */
							
							string str=String.Format("v={0}","1");
							str+=String.Format("&tid={0}",this.trackingID);
							/* Client­generated id for a user/device (see cid above) */
							str+=String.Format("&cid={0}",userID);
							
							/*
							  Application Name. 	Contains the application name (to be ignored by Analytics)
							   See Field Reference for details.
							*/
							str+=String.Format("&an={0}",appName);
							
							// on ios/android should be "event"
							str+=String.Format("&t={0}","appview");
							
							
							/*
							Application Version.
							Specifies the application version (to be ignored by Analytics)
							See Field Reference for details.
							*/
							str+=String.Format("&av={0}",appVersion);
							

							// sc is the session control parameter: start opens a session and end
							// closes it.
							str+=String.Format("&sc={0}",isStart?"start":"end");
							
							
							str+=String.Format("&z={0}",cpp.rand());

							streamWriter.Write(str);
						}
						
						if (exitApp()) return;
						
						httpWebRequest.BeginGetResponse((a) =>
						{
							try {
								if (exitApp()) return;
								
			                    var response = httpWebRequest.EndGetResponse(a);
			                    var responseStream = response.GetResponseStream();
			                    using (var streamReader = new StreamReader(responseStream))
			                    {
			                    }
			                    responseStream.Close();
							} catch (Exception e) 
							{
								cpp.unused(e);
							}
						},null);
					} catch (Exception e)
					{
						cpp.unused(e);
					}
				},null);
			} catch {	}   // Just ignore errors to avoid interferring with app flow
		}

	}
}
