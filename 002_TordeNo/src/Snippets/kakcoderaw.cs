using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Sce.PlayStation.Core.Services;
using TordeNo;
using Snippets;
using System.Linq;

namespace Snippets
{
	/// <summary>
	/// Detects and converts gzip data held in memory.
	/// </summary>
	public static class GZipTools
	{
		/// <summary>
		/// This buffer is shared and static, so concurrent calls would overwrite each other's
		/// header bytes.
		/// </summary>
		static byte[] header = new byte[3];
		public static bool isCompressedStream(MemoryStream ms)
		{
			if (ms == null)
				return (false);
			// The stream is rewound before and after reading, so callers always get it back at
			// position 0.
			ms.Seek(0,SeekOrigin.Begin);
			Array.Clear(header,0,3);
			ms.Read(header,0,3);
			ms.Seek(0,SeekOrigin.Begin);
			// The check requires the gzip magic bytes 31, 139 followed by method 8 (deflate).
			if (header[0]!=31)
				return(false);
			if (header[1]!=139)
				return(false);
			if (header[2]!=8)
				return(false);
			return (true);
		}
		public static MemoryStream getCompressedStream(MemoryStream ms, bool throwOnError = false)
		{
			// Data that is already gzip is returned unchanged, so it is never compressed twice.
			if (isCompressedStream(ms))
				return (ms);
			MemoryStream msRet = new MemoryStream();
			try
			{
				ms.Seek(0,SeekOrigin.Begin);
				// Disposing the GZipStream flushes the gzip trailer, so msRet is copied only after
				// the using block ends.
				using (var gs = new Ionic.Zlib.GZipStream(msRet,Ionic.Zlib.CompressionMode.Compress))
				{
					ms.CopyTo(gs);
				}
				return (new MemoryStream(msRet.ToArray()));
			}
			catch (Exception)
			{
				// On failure the uncompressed input is returned and throwOnError is ignored here.
				return (ms);
			}
		}
		
		/// <summary>
		/// Input without a gzip header is returned as it is.
		/// </summary>
		public static MemoryStream getDecompressedStream(MemoryStream ms, bool throwOnError = false)
		{
			if (!isCompressedStream(ms))
				return (ms);
			MemoryStream msRet = new MemoryStream();
			try
			{
				ms.Seek(0,SeekOrigin.Begin);
				using (var gs = new Ionic.Zlib.GZipStream(ms,Ionic.Zlib.CompressionMode.Decompress,true))
				{
					gs.CopyTo(msRet);
				}
				return (new MemoryStream(msRet.ToArray()));
			}
			catch (Exception)
			{
				if (throwOnError)
					throw new Exception("Wrong uncompressiong");
				// Unless throwOnError is set, a decompression failure hands back the original,
				// still compressed stream.
				return (ms);
			}
		}
	}
}

namespace Snippets {
	/// <summary>
	/// Store wrapper driven by a state machine. update() must be called every frame to advance the
	/// asynchronous dialog calls.
	/// </summary>
	public class InAppWrapper : InAppWrapperBase
	 { 
		// objecte SCE del diàleg per controlar in apps
	    private InAppPurchaseDialog iapSCEDialog;
		InAppErrorMessageCallback errorCallback;
		// Estats del FSM per comprar InApps
		enum InAppStatus
		{
			NotInitializedYet,
			Initialize,
			GetProductInfo,
			GetTicketInfo,
			ProcessingData,
			Ready,
			PurchasingItem,
			Failed
		};
		
		/// <summary>
		/// Nothing happens until initialize() moves the state out of NotInitializedYet.
		/// </summary>
		InAppStatus status = InAppStatus.NotInitializedYet;
		
		// initialize the InAppPurchaseDialog obj
		public override void initialize(InAppErrorMessageCallback _errorCallback, InAppPurchasesRefreshedCallback _inAppRefresh, bool logErrors, bool logAll)
		{
			this.logErrors = logErrors;
			this.logAll = logAll;
			
			errorCallback = _errorCallback;
			inAppRefresh = _inAppRefresh;
			isAvailable = false;
					
			iapSCEDialog = new InAppPurchaseDialog();
			status = InAppStatus.Initialize;
			return;
		}
		
		// update the FSM to get the latest results
		public void update()
		{
			// Any exception from the state machine is swallowed, so the state stays where it was
			// and the step is retried on the next update.
			try
			{
				inAppFSM();
			}
			catch (Exception ex)
			{
				cpp.unused(ex);
			}
		}
		
		// FSM to get the results of the current execution
		private void inAppFSM()
		{
			if (status == InAppStatus.NotInitializedYet)
				return;
			// Failed is terminal: a product or ticket query error stops the store until
			// initialize() is called again.
			if (status == InAppStatus.Failed)
			{
				// do nothing, it's over.
				return;
			}
			switch (status)
			{
				case InAppStatus.Initialize:
					// first thing we need to do is obtain the store data
					status = InAppStatus.GetProductInfo;
					iapSCEDialog.GetProductInfo(null);
					break;
				case InAppStatus.GetProductInfo:
					if (iapSCEDialog.State == Sce.PlayStation.Core.Environment.CommonDialogState.Finished)
					{
						if (iapSCEDialog.Result != Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							status = InAppStatus.Failed;
							break;
						}
						if (iapSCEDialog.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// continue with the next step
							status = InAppStatus.GetTicketInfo;
							iapSCEDialog.GetTicketInfo();
						}
						else
						{
						}
					}
					else
					{
						// still pending
					}
					break;
				case InAppStatus.GetTicketInfo:
					if (iapSCEDialog.State == Sce.PlayStation.Core.Environment.CommonDialogState.Finished)
					{
						if (iapSCEDialog.Result != Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							status = InAppStatus.Failed;
							break;
						}
						if (iapSCEDialog.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// continue with the next step
							status = InAppStatus.ProcessingData;
						}
						else
						{
						}
					}
					else
					{
						// still pending
					}
					break;
				case InAppStatus.ProcessingData:
					processRetrievedData();
					status = InAppStatus.Ready;	
					break;
				case InAppStatus.PurchasingItem:
					if (iapSCEDialog.State == Sce.PlayStation.Core.Environment.CommonDialogState.Finished)
					{
						if (iapSCEDialog.Result != Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// A cancelled or failed purchase returns to Ready, so a new purchase
							// can be tried.
							status = InAppStatus.Ready; // revert back to ready such that it can work.
							break;
						}
						if (iapSCEDialog.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// update as needed
							status = InAppStatus.ProcessingData;
						}
						else
						{
						}
					}
					else
					{
						// State is still pending.
					}
					break;
			}
		}
		
		// proces the results of the data.
		// if the data is incomplete, we need to start over.
		private void processRetrievedData()
		{
			// Incomplete product or ticket info restarts the whole query from Initialize.
			if (iapSCEDialog.IsProductInfoComplete == false || iapSCEDialog.IsTicketInfoComplete == false)
			{
				status = InAppStatus.Initialize;
				return;
			}
			updateListingAndPurchasedItems();
		}
		// function that updates the state of listing based in what we received from the SCE Services Dialog
		private void updateListingAndPurchasedItems()
		{
			// The list is built separately and then swapped in, so readers never see a partial
			// list. Purchased IDs are only ever added, never removed.
			List<InAppInfo> inAppListTmp = new List<InAppInfo>();
			
			foreach (InAppPurchaseProduct inapp in iapSCEDialog.ProductList)
			{
				InAppInfo newIn = new InAppInfo();
				newIn.formattedPrice = inapp.Price;
				newIn.name = inapp.Name;
				newIn.product = inapp;
				newIn.productID = inapp.Label;
				inAppListTmp.Add(newIn);
				if (inapp.IsTicketValid)
				{
					addToPurchasedList(inapp.Label);
				}
			}
			inAppList = inAppListTmp;
			
			// isAvailable must be set before refreshPurchasedItems, because that method only fires
			// the callback when the store is available.
			isAvailable = true;
			refreshPurchasedItems();
		}
		
		public void close()
		{
		}
		
		// lets try to PURCHASE a product.
		public override string purchaseProduct(string productName)
		{
			// Aqui farà que passi l'estat a Purchase item i que dispari l'acció
			// de comprar el producte passat.
			if (status == InAppStatus.Ready)
			{
				// Purchase requests are ignored unless the state is Ready. The empty return value
				// carries no status.
				status = InAppStatus.PurchasingItem;
			    iapSCEDialog.Purchase(productName);
			}
			return ("");
		}
        public override void refreshPurchasedItems()
        {
			if (inAppRefresh != null && isAvailable == true)
	            inAppRefresh();
        }
	}
 }

namespace TordeNo {
	/// <summary>
	/// Some values repeat (Kick and disappear are both 8) and the BOMB_ names reuse 0 to 3, so a
	/// value alone does not identify the name.
	/// </summary>
	internal enum Anim {
		Stay = 0,
		Walk = 1,
		jump = 2,
		Fall = 3,
		borde = 4,
		endLevel = 5,
		Fly = 6,
		Transport = 7,
		Kick = 8,
		disappear = 8,
		duckAppear = 9,
		BOMB_EXPAND = 0,
		BOMB_EXPLOS1 = 1,
		BOMB_EXPLOS2 = 2,
		BOMB_STAY = 3,
	}

	public enum ControlMethod {
		InScreenControls = 1,
		Keyboard = 2,
		Pad = 3
	}

	internal enum FSMStatus
	{
		FSM_INITIALIZE_LOADING_THREAD = 0,
		FSM_START_MENU = 1,
		FSM_INIT_GAME = 2,
		FSM_GAME_LOADING_REPLAY = 3,
		FSM_FIRST_LOAD = 4,
		FSM_LOAD_CONFIGURATION = 5,
		FSM_SECOND_LOAD = 6,
		FSM_WAIT_END_SECOND_LOAD = 7,
		FSM_THIRD_LOAD = 8,
		FSM_MENU = 9,
		FSM_LOAD_LEVEL = 10,
		FSM_LOAD_LEVEL_WAIT_THREAD = 11,
		FSM_PLAYING = 12
	}
	
	public enum ObjectType {
		PEDRA_AGAFABLE,
		PLAYER_START,
		RAT_START,
		RAT_END,
		TELEPORT,
		
		UL_TUBE,
		UR_TUBE,
		DL_TUBE,
		DR_TUBE,
		
		LIFT1,
		
		THROW_UP,
		THROW_RIGHT,
		THROW_DOWN,
		THROW_LEFT,
		BOMB,
		
		SWITCH,
		DOOR_BLUE,
		DOOR_RED,
		DOOR_GREEN,
		NOTIFY,
		
		VERTICAL_TUBE,
		HORIZONTAL_TUBE,
		
		PEDRA_NO_AGAFABLE,
		CARGOL,
		SHOP,
		ENEMY1,
		ENEMY2,
		EGG
	}

	internal struct Punt2D {
		public int x;
		public int y;
	}
	
	public enum TileProp
	{
		SOLID = 0,
		TRANSPARENCY = 1,
		VERTICAL_PASSAGE = 3,
		LAUNCH_UP = 4,
		LAUNCH_RIGHT = 5,
		LAUNCH_DOWN = 6,
		LAUNCH_LEFT = 7,
		HORIZONTAL_RAT_PASSAGE = 8,
		VERTICAL_RAT_PASSAGE = 9,
		RAT_PASSAGE_UP_LEFT = 10,
		RAT_PASSAGE_UP_RIGHT = 11,
		RAT_PASSAGE_DOWN_LEFT = 12,
		RAT_PASSAGE_DOWN_RIGHT = 13,
		DESTRUCTIBLE = 14,
		DAMAGE_ON_WALK = 15,
		DOOR_GENERATOR = 16,
		DOOR_SWITCH = 17,
		COMPLETE = SOLID,
		PUSH_BACK = 2,
		USABLE = LAUNCH_UP,
		LAUNCHER = LAUNCH_UP,
		RAT_PASSAGE = HORIZONTAL_RAT_PASSAGE,
		DAMAGE = DAMAGE_ON_WALK,
	};
}

namespace TordeNo.Menu {
	enum MenuPopupType
	{
		AskRateUs = 0,
		GameIsLocked
	}
}

namespace TordeNo.Networking {
	/// <summary>
	/// These are bit flags meant to be combined; 0x02 is not used.
	/// </summary>
	public enum NetFlags {
		IsImportant = 0x01,
		DownloadFile = 0x04,
		MinimizeDataSent = 0x08,
		FirstInLine = 0x10
	}
}

namespace Snippets
{
	public enum FetchStatus         // Ad fetch status codes              
	{
		Initializing = 0,           // No fetch has actually occurred    
		Fetching,                   // Fetching an ad                   
		Fetched,                    // Ad is fetched                    
		NoAd,                       // Fetch error: no ad is available    
		Served,                     // Ad is being presented to the user   
		Dismissed,                  // Ad has been dismissed at user request 
	};

	struct FrameData
	{
		public int nSprite;
		public int timeToNext;
		public int flags;
	}

	public enum GamePlatformEnum {
		WindowsPhone,
		Windows,
		WindowsRT,
		IPhone,
		Android,
		PSM
	}

	public delegate void InAppErrorMessageCallback(string msg);
	public delegate void InAppPurchasesRefreshedCallback();

	public delegate void KThreadStart();

	public enum PadKey{Up,Down,Left,Right,Square,X,O,Triangle,L1,L2,R1,R2,Start,Select};

	/// <summary>
	/// These are bit flags; 16 is not used.
	/// </summary>
	public enum PrintFlags
	{
		None = 0,
		Centered = 1,
		Colorize = 2,
		Alpha = 4,
		RightAlign = 8,
		Scale = 32,
		FixedFont = 64,
		hCenter = Centered,
		ScaleDiv2 = 128,
		NoZoom = 256,
		Shadow = 512,
		vCenter = 1024
	}

	public enum SetAdConf
	{
		Delayed = 0,					// Set the ad configuration at start time 
		SetConfigurationImmediately		// Configure as soon as we get a response 
	}

	struct Texture2DWithIndex
	{
		public Texture2D tex;
		public int batchTexIndex;
		public string filename;
	}

	struct TileData
	{
		public byte flags;
		public byte bmpID;
		public ushort index;
	}

	struct TileListItem
	{
		public int nLayer;
		public int posX;
		public int posY;
	}

	struct hsv_color
	{
		public double hue;   /* angle in degrees */
		public double sat;   /* a fraction between 0 and 1 */
		public double val;   /* a fraction between 0 and 1 */
	}

	struct rgb_color
	{
		public double r;   /* a fraction between 0 and 1 */
		public double g;   /* a fraction between 0 and 1 */
		public double b;   /* a fraction between 0 and 1 */
	}
}
