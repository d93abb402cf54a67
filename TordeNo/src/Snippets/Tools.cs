/*
 * Gathers static helpers used across the game: asset loaders with retry and fallback, clamping and
 * interpolation math, byte-array packing of floats and vectors, and conversion between the fixed
 * GUI coordinate space and the current viewport. Most loaders try once, retry once at once, and on
 * the second failure log through NetSend, then return a blank texture or null, or end the game
 * through forceExit. forceExit and beginGuiSpriteBatch keep static state, a one-shot exit flag and
 * a crash counter, that lasts for the whole process. The GUI helpers take their scale from
 * TordeNo.g.lastViewport against guiWidth and guiHeight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo.Networking;
using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Ionic.Zlib;

namespace Snippets
{
    /// <summary>
    /// Static helpers shared across the game; most of them read global state from TordeNo.g,
    /// so they must only be called once that object and its GraphicsDevice exist.
    /// </summary>
    internal static class Tools
    {
        public static bool isDebugMode()
        {
            return false;
        }

        static int asyncMessageBoxes = 0;

        static void asyncMessageBoxCallback(IAsyncResult r)
        {
            if (r.IsCompleted)
                asyncMessageBoxes--;
        }

        public static void asyncMessageBox(string title, string message)
        {
            title = TordeNo.g.t(title);
            message = TordeNo.g.t(message);
        }

        public static void asyncMessageQuestion(string title, string message, string option1, string option2, Action<bool> callbackFunc, object userObject = null)
        {
        }

        /// <summary>
        /// Set by the first forceExit call and never cleared, so every later call returns at once.
        /// </summary>
        static bool exitAlreadyBeingForced = false;

        /// <summary>
        /// Last-resort fallback for safeLoadTexture2D: returns a new 8x8 texture, and if even that
        /// throws, ends the game through fatalError and returns null.
        /// </summary>
        private static Texture2D createDummyTexture(string fn)
        {
            try
            {
                Texture2D tex = new Texture2D(TordeNo.g.GraphicsDevice, 8, 8);
                return tex;
            }
            catch
            {
                Tools.fatalError("Error creating dummy texture as a last resort: " + fn);
                return null;
            }
        }

        /// <summary>
        /// A failed first load is retried once; a success on the retry is logged as a debug
        /// warning, and a second failure is logged as a crash before falling back to the 8x8
        /// texture, so load errors do not reach the caller.
        /// </summary>
        public static Texture2D safeLoadTexture2D(string fn)
        {
            try
            {
                Texture2D rtex = TordeNo.g.Content.Load<Texture2D>(fn);
                return rtex;
            }
            catch
            {
            }

            try
            {
                Texture2D rtex = TordeNo.g.Content.Load<Texture2D>(fn);
                NetSend.debugLog(-1, "Warning: Error loading texture " + fn + " but loaded on second try", "DEBUG_LOG");
                return rtex;
            }
            catch
            {
                NetSend.logCrash("Warning: Error loading texture " + fn);
            }

            return createDummyTexture(fn);
        }

        /// <summary>
        /// Makes a single decode attempt from the stream; on failure returns a blank 32x32 texture,
        /// or null if even that throws. The stream is not disposed here.
        /// </summary>
        public static Texture2D safeLoadFromStream(MemoryStream ms)
        {
            try
            {
                Texture2D tex = Texture2D.FromStream(TordeNo.g.GraphicsDevice, ms);
                return tex;
            }
            catch
            {
            }

            try
            {
                Texture2D tex = new Texture2D(TordeNo.g.GraphicsDevice, 32, 32);
                return tex;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the image bytes through FileIO.readContentFile instead of the content pipeline,
        /// and the retry reads the file again. The final 32x32 fallback is created outside any try,
        /// so an exception there does reach the caller.
        /// </summary>
        public static Texture2D safeLoadRawTexture2D(string fn)
        {
            try
            {
                MemoryStream ms = FileIO.readContentFile(fn);
                Texture2D rtex = Texture2D.FromStream(TordeNo.g.GraphicsDevice, ms);
                return rtex;
            }
            catch
            {
            }

            try
            {
                MemoryStream ms = FileIO.readContentFile(fn);
                Texture2D rtex = Texture2D.FromStream(TordeNo.g.GraphicsDevice, ms);
                NetSend.debugLog(-1, "Warning: Error loading raw texture " + fn + " but loaded on second try", "DEBUG_LOG");
                return rtex;
            }
            catch
            {
                NetSend.logCrash("Warning: Error loading texture " + fn);
                return new Texture2D(TordeNo.g.GraphicsDevice, 32, 32);
            }
        }


        /// <summary>
        /// After two failures a debug line is logged and null is returned, so callers must handle a
        /// null sound effect.
        /// </summary>
        public static SoundEffect safeLoadSoundEffect(string fn)
        {
            try
            {
                SoundEffect sfx = TordeNo.g.Content.Load<SoundEffect>(fn);
                return sfx;
            }
            catch
            {
            }

            try
            {
                SoundEffect sfx = TordeNo.g.Content.Load<SoundEffect>(fn);
                NetSend.debugLog(-1, "Warning: Error loading sfx " + fn + " but loaded on second try", "DEBUG_LOG");
                return sfx;
            }
            catch
            {
                NetSend.debugLog(-1, "Warning: Error loading sfx " + fn, "DEBUG_LOG");
                return null;
            }
        }

        /// <summary>
        /// A second failure ends the game through forceExit with the stack trace appended, and null
        /// is returned to the caller.
        /// </summary>
        public static Model safeLoadModel(string fn)
        {
            try
            {
                Model mdl = TordeNo.g.Content.Load<Model>(fn);
                return mdl;
            }
            catch (Exception)
            {
            }

            try
            {
                Model mdl = TordeNo.g.Content.Load<Model>(fn);
                NetSend.debugLog(-1, "Warning: Error loading model " + fn + " but loaded on second try", "DEBUG_LOG");
                return mdl;
            }
            catch (Exception e)
            {
                Tools.forceExit("Error loading model " + fn + "  \n" + CrashReportHelper.getStackTrace(e));
                return null;
            }
        }

        /// <summary>
        /// A null name returns null without any load attempt.
        /// </summary>
        public static Song safeLoadSong(string fn)
        {
            if (fn == null)
                return null;

            Song dummy = TordeNo.g.Content.Load<Song>(fn);	// crashes on purpose when the song cannot be loaded, even in release mode

            try
            {
                Song song = TordeNo.g.Content.Load<Song>(fn);
                return song;
            }
            catch (Exception)
            {
            }

            try
            {
                Song song = TordeNo.g.Content.Load<Song>(fn);
                NetSend.debugLog(-1, "Warning: Error loading song " + fn + " but loaded on second try", "DEBUG_LOG");
                return song;
            }
            catch (Exception e)
            {
                forceExit("Error loading song " + fn, e);
                return null;
            }
        }

        /// <summary>
        /// Reading MediaPlayer.GameHasControl can throw; any exception counts as the game not
        /// having control.
        /// </summary>
        public static bool gameHasMediaPlayerControl()
        {
            try
            {
                return MediaPlayer.GameHasControl;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The three clamp variants behave alike: below min returns min, above max returns max,
        /// otherwise the value; e.g. clamp(300, 0, 255) gives 255.
        /// </summary>
        public static float clampF(float value, float min, float max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static double clampD(double value, double min, double max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static int clamp(int value, int min, int max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static float sqr(float x)
        {
            return x * x;
        }

        public static int sqr(int x)
        {
            return x * x;
        }

        public static void swap<T>(ref T x, ref T y)
        {
            T temp = x;
            x = y;
            y = temp;
        }

        /// <summary>
        /// Sums the UTF-8 bytes, each shifted left by its index mod 8 bits, and keeps the low 24
        /// bits. Example: "AB" gives 65&lt;&lt;0 + 66&lt;&lt;1 = 65 + 132 = 197, and an empty
        /// string gives 0.
        /// </summary>
        public static int checksum24bits(string str)
        {
            byte[] bytes = UTF8Encoding.UTF8.GetBytes(str);

            int res = 0;
            for (int i = 0; i < str.Length; i++)
            {
                int v = bytes[i];
                res = res + (v << (i % 8));
            }

            return res & 0x00ffffff;
        }

        /// <summary>
        /// Opens the link the way the system opens one; on Linux .NET hands it to xdg-open.
        /// </summary>
        public static void openBrowser(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                NetSend.logCrash("Warning: Error opening " + url + ": " + e.Message);
            }
        }

        public static void rateGame(string appID = "")
        {
        }

        public static void openMarketplace(string gameID)
        {
        }

        public static void openOurGames(int gameID, int onlineID, string storeGameID = null)
        {
            // The doubled braces make string.Format emit the literal tags {gameID} and {userID};
            // the two lines are then Base64-encoded from their UTF-8 bytes.
            string str = string.Format("{{gameID}}{0}\r\n{{userID}}{1}\r\n", gameID, onlineID);
            string crypted = Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(str));
        }

        public static void fatalError(string errorMessage, Exception e = null)
        {
            forceExit(errorMessage, e);
        }

        public static void throwErrorOnDebug(string errorMessage)
        {
        }

        /// <summary>
        /// Only the first call acts: it passes the message to throwErrorOnDebug and then asks
        /// TordeNo.g.mainFSM to exit.
        /// </summary>
        public static void forceExit(string errorMessage, Exception e = null)
        {
            if (exitAlreadyBeingForced == true)
                return;
            exitAlreadyBeingForced = true;
	
            Tools.throwErrorOnDebug(errorMessage);

            TordeNo.g.mainFSM.Exit();
        }

        public static bool isAppPinned(string title)
        {
            return false;
        }

        public static void pinToStart(string title, string backgroundImage = "/Background.png")
        {
        }

        public static void int3()
        {
        }

        /// <summary>
        /// The thread keeps its default settings, so it is a foreground thread and keeps the
        /// process alive until func returns; no handle is kept, so the caller cannot join it.
        /// </summary>
        public static void launchThread(ThreadStart func)
        {
            var t = new Thread(func);
            t.Start();
        }

        /// <summary>
        /// The prefix checks are case-sensitive for the two spellings given: "Player2" and "user"
        /// count as unset, while "PLAYER1" and "Bob" do not.
        /// </summary>
        public static bool isUnsetPlayerName(string playerName)
        {
            if (string.IsNullOrEmpty(playerName))
                return true;
            if (playerName.StartsWith("user") || playerName.StartsWith("User"))
                return true;
            if (playerName.StartsWith("player") || playerName.StartsWith("Player"))
                return true;
            return false;
        }

        public static string getUserAgent()
        {
            return "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Win64; x64; Trident/6.0)";
        }

        public static string getAnid2FromAnid(string anid)
        {
            return anid;
        }

        /// <summary>
        /// Path.GetExtension returns an empty string when there is no extension, so the name comes
        /// back whole; for a null path it returns null, and null is returned. Example:
        /// "music/theme.xnb" gives "music/theme".
        /// </summary>
        public static string removeExtension(string filename)
        {
            string ext = Path.GetExtension(filename);
            if (ext == null)
                return filename;

            return filename.Substring(0, filename.Length - ext.Length);
        }

        /// <summary>
        /// Both version strings are "1", so this gives "1 _ 1".
        /// </summary>
        public static string getGameExtendedVersion()
        {
            return getGameVersionString(true) + " _ " + getGameVersionString(false);
        }

        public static string getGameVersionString(bool fullVersion)
        {
            return 1.ToString();
        }

        public static string dorrarenEncFunc(string str)
        {
            StringBuilder sb = new StringBuilder(str.Length + 1);
            for (int i = 0; i < str.Length; i++)
            {
                if ((i % 2) == 0)
                {
                    int ch = (int)str[i];
                }
                else
                {
                }

            }

            return str;
        }

        public static string dorrarenDecFunc(string str)
        {
            return str;
        }

        /// <summary>
        /// Copies the floats' raw memory, 4 bytes each in the machine's byte order; toFloatArray
        /// reverses it.
        /// </summary>
        public static byte[] toByteArray(float[] arr)
        {
            byte[] ret = new byte[arr.Length * sizeof(float)];
            Buffer.BlockCopy(arr, 0, ret, 0, ret.Length);
            return ret;
        }

        public static float[] toFloatArray(byte[] arr)
        {
            // Trailing bytes beyond a multiple of 4 are dropped: 10 bytes give 2 floats.
            float[] fret = new float[arr.Length / sizeof(float)];
            Buffer.BlockCopy(arr, 0, fret, 0, fret.Length * sizeof(float));
            return fret;
        }

        /// <summary>
        /// BinaryWriter writes each float as 4 little-endian bytes, so every vector takes 12 bytes
        /// in X, Y, Z order.
        /// </summary>
        public static byte[] toByteArray(Vector3[] arr)
        {
            var mem = new MemoryStream();
            var writer = new BinaryWriter(mem);

            for (int i = 0; i < arr.Length; i++)
            {
                writer.Write(arr[i].X);
                writer.Write(arr[i].Y);
                writer.Write(arr[i].Z);
            }

            return mem.ToArray();
        }


        public static Vector3[] toVector3Array(byte[] arr)
        {
            var reader = new BinaryReader(new MemoryStream(arr));

            // One vector per full 12 bytes, and any remainder is ignored: 30 bytes give 2 vectors.
            Vector3[] ret = new Vector3[arr.Length / 12];
            for (int i = 0; i < arr.Length / 12; i++)
            {
                ret[i].X = reader.ReadSingle();
                ret[i].Y = reader.ReadSingle();
                ret[i].Z = reader.ReadSingle();
            }

            return ret;
        }

        /// <summary>
        /// Maps value from the source range onto the destination range and extrapolates outside it:
        /// lerp(0, 100, 10, 20, 15) gives weight 0.5 and returns 50, while 25 returns 150.
        /// sourceVal1 and sourceVal2 must differ, or the float division gives an infinite or NaN
        /// weight.
        /// </summary>
        public static float lerp(float destinationVal1, float destinationVal2, float sourceVal1, float sourceVal2, float value)
        {
            float weigth = (value - sourceVal1) / (sourceVal2 - sourceVal1);
            return lerp(destinationVal1, destinationVal2, weigth);
        }

        public static float lerpWithSaturation(float destinationVal1, float destinationVal2, float sourceVal1, float sourceVal2, float value)
        {
            float weigth = (value - sourceVal1) / (sourceVal2 - sourceVal1);
            return lerpWithSaturation(destinationVal1, destinationVal2, weigth);
        }

        public static float lerp(float val1, float val2, float weigth)
        {
            return val1 + (val2 - val1) * weigth;
        }

        /// <summary>
        /// Clamping the weight to [0,1] keeps the result between val1 and val2; in the example
        /// above, 25 returns 100.
        /// </summary>
        public static float lerpWithSaturation(float val1, float val2, float weigth)
        {
            if (weigth < 0)
                weigth = 0;
            if (weigth > 1)
                weigth = 1;
            return val1 + (val2 - val1) * weigth;

        }

        public static Vector2 lerp(Vector2 destinationVal1, Vector2 destinationVal2, float sourceVal1, float sourceVal2, float value)
        {
            float weigth = (value - sourceVal1) / (sourceVal2 - sourceVal1);
            return lerp(destinationVal1, destinationVal2, weigth);
        }

        public static Vector2 lerpWithSaturation(Vector2 destinationVal1, Vector2 destinationVal2, float sourceVal1, float sourceVal2, float value)
        {
            float weigth = (value - sourceVal1) / (sourceVal2 - sourceVal1);
            return lerpWithSaturation(destinationVal1, destinationVal2, weigth);
        }

        public static Vector2 lerp(Vector2 val1, Vector2 val2, float weigth)
        {
            return val1 + (val2 - val1) * weigth;
        }

        public static Vector2 lerpWithSaturation(Vector2 val1, Vector2 val2, float weigth)
        {
            if (weigth < 0.0f)
                weigth = 0.0f;
            if (weigth > 1.0f)
                weigth = 1.0f;
            return val1 + (val2 - val1) * weigth;
        }

        /// <summary>
        /// Steps currentValue toward targetValue by maxDelta without passing it: target 10, current
        /// 7 and maxDelta 5 give 10, while maxDelta 2 gives 9. This holds for a non-negative
        /// maxDelta.
        /// </summary>
        public static float moveTo(float targetValue, float currentValue, float maxDelta)
        {
            if (targetValue < currentValue)
            {
                currentValue -= maxDelta;
                if (currentValue < targetValue)
                    currentValue = targetValue;
            }
            else
            {
                currentValue += maxDelta;
                if (currentValue > targetValue)
                    currentValue = targetValue;
            }
            return currentValue;
        }

        /// <summary>
        /// Counts failed Begin calls for the whole process, so only the first and the tenth are
        /// reported.
        /// </summary>
        static int beginCrashCount = 0;

        public static void beginGuiSpriteBatch(
            SpriteSortMode sortMode = SpriteSortMode.Deferred,
            BlendState blendState = null,
            SamplerState samplerState = null,
            DepthStencilState depthStencilState = null,
            RasterizerState rasterizerState = null)
        {
            // Scales GUI coordinates to the viewport: a 1280x720 GUI on a 1920x1080 viewport
            // scales by 1.5 on both axes, the same factor guiToScreen uses.
            Matrix spriteTransform = Matrix.Identity;
            spriteTransform *= Matrix.CreateScale(new Vector3((float)TordeNo.g.lastViewport.Width / TordeNo.g.guiWidth,
                (float)TordeNo.g.lastViewport.Height / TordeNo.g.guiHeight, 1f));

            if (blendState == null)
                blendState = BlendState.NonPremultiplied;
            if (samplerState == null)
                samplerState = SamplerState.LinearClamp;
            if (depthStencilState == null)
                depthStencilState = DepthStencilState.None;
            if (rasterizerState == null)
                rasterizerState = RasterizerState.CullNone;

            // Exceptions from Begin are caught so a failed frame does not end the game; in that
            // case the batch has not begun.
            try
            {
                TordeNo.g.guiSpriteBatch.Begin(
                    sortMode,
                    blendState,
                    samplerState,
                    depthStencilState,
                    rasterizerState,
                    null,
                    spriteTransform);
            }
            catch (System.Exception e)
            {
                ++beginCrashCount;
                if (beginCrashCount == 10 || beginCrashCount == 1)
                    CrashReportHelper.reportUnhandledException(e,
                        string.Format("Crashed BeginGuiSpriteBatch. Crash count={0}", beginCrashCount));
            }
        }

        public static Vector2 guiToScreen(Vector2 gui)
        {
            return new Vector2()
            {
                X = gui.X * TordeNo.g.lastViewport.Width / TordeNo.g.guiWidth,
                Y = gui.Y * TordeNo.g.lastViewport.Height / TordeNo.g.guiHeight,
            };
        }

        /// <summary>
        /// Converts both corners and takes the size from their difference, truncating each to int:
        /// (10,10,100,50) at scale 1.5 gives corners (15,15) and (165,90), so (15,15,150,75).
        /// </summary>
        public static Rectangle guiToScreen(Rectangle gui)
        {
            var tl = guiToScreen(new Vector2(gui.X, gui.Y));
            var br = guiToScreen(new Vector2(gui.X + gui.Width, gui.Y + gui.Height));

            gui.X = (int)tl.X;
            gui.Y = (int)tl.Y;
            gui.Width = (int)(br.X - tl.X);
            gui.Height = (int)(br.Y - tl.Y);

            return gui;
        }

        /// <summary>
        /// Inverse of the Vector2 guiToScreen: screen point (150,75) at scale 1.5 gives GUI point
        /// (100,50).
        /// </summary>
        public static Vector2 screenToGui(Vector2 screen)
        {
            return new Vector2()
            {
                X = screen.X * TordeNo.g.guiWidth / TordeNo.g.lastViewport.Width,
                Y = screen.Y * TordeNo.g.guiHeight / TordeNo.g.lastViewport.Height,
            };
        }

    }
}
