using Microsoft.Xna.Framework.Graphics;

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
