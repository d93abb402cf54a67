/*
 * Game base class that forwards initialization, content loading, activation, update and draw to
 * g.mainFSM. Subclasses adjust setup through preConstructor and postConstructor, which bracket the
 * constructor body. Each update and draw first loads the frame time into g.tordeNoTime and clamps
 * it with limitTo. Exceptions from either are reported and tolerated up to a shared limit. Device
 * resets are only flagged by the event and handled at the start of the next draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Snippets;
using TordeNo.Networking;

namespace TordeNo
{
    public class BaseXNAMain : Microsoft.Xna.Framework.Game
    {
        public GameTime xnaGameTime;

        /// <summary>
        /// Runs before the graphics manager exists; XNAMain uses it to record its instance.
        /// </summary>
        public virtual void preConstructor() { }

        /// <summary>
        /// Runs last, so settings made here, such as XNAMain's fixed 30 fps step, override the
        /// defaults set above.
        /// </summary>
        public virtual void postConstructor() { }

        bool deviceResetFlag = false;

        /// <summary>
        /// Shared by Update and Draw and never reset: the first three exceptions are reported and
        /// swallowed, and the fourth exits the state machine and rethrows.
        /// </summary>
        int crashCount = 0;

        public BaseXNAMain()
        {
            preConstructor();
            Initialization.preInitialize();
            g.graphics = new GraphicsDeviceManager(this);

            g.graphics.PreferMultiSampling = false;
            Content.RootDirectory = "Content";

            IsFixedTimeStep = false;
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60.0);

            // The handler only sets deviceResetFlag; Draw2 calls mainFSM.OnDeviceReset at the
            // start of the next frame drawn.
            g.graphics.DeviceReset += OnDeviceReset;

            g.mainFSM = new MainFSM(() => { this.Exit(); });

            postConstructor();
        }

        protected override void Initialize()
        {
            g.mainFSM.Initialize();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            g.GraphicsDevice = GraphicsDevice;
            g.Content = Content;
            g.mainFSM.LoadContent();
        }

        protected override void UnloadContent()
        {
        }

        protected int updateLimitMilis = 50;
        protected int drawLimitMilis = 100;

        private void OnDeviceReset(object sender, EventArgs e)
        {
            deviceResetFlag = true;
        }

        public int activations = 0;
        public int lastActivationTimestamp = 0;
        protected override void OnActivated(object sender, EventArgs args)
        {
            this.activations++;
            this.lastActivationTimestamp = g.tordeNoTime.totalMilis;
            
            g.mainFSM.OnActivated();

            // At most once every 180 minutes of activations, the hello is re-sent and the
            // interstitial shown-ad counters are cleared so capped providers can serve again.
            if (DateTime.Now.Subtract(g.sentHelloTimestamp).TotalMinutes > 180)
            {
                g.sentHelloTimestamp = DateTime.Now;
                NetSend.hello();
                if (g.intAdManager != null) g.intAdManager.resetAdvertCounters();
            }
            
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            g.mainFSM.OnDeactivated();
            base.OnDeactivated(sender, args);
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            g.mainFSM.OnExiting();
            base.OnExiting(sender, args);
        }

        protected override void Update(GameTime gameTime)
        {
            try
            {
                Update2(gameTime);
            }
            catch (Exception ex)
            {
                crashCount++;
                CrashReportHelper.reportUnhandledException(ex);
                if (crashCount > 3)
                {
                    g.mainFSM.Exit();
                    throw;
                }
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            try
            {
                Draw2(gameTime);
            }
            catch (Exception ex)
            {
                crashCount++;
                CrashReportHelper.reportUnhandledException(ex);
                if (crashCount > 3)
                {
                    g.mainFSM.Exit();
                    throw;
                }
            }
        }

        private void Update2(GameTime gameTime)
        {
            xnaGameTime = gameTime;

            g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime, true);
            
            // Update time is clamped with updateLimitMilis (50), while drawing uses drawLimitMilis
            // (100).
            g.tordeNoTime.limitTo(this.updateLimitMilis);
            
            g.mainFSM.Update(g.tordeNoTime);

            base.Update(gameTime);

        }


        private void Draw2(GameTime gameTime)
        {
            
            xnaGameTime = gameTime;
            
            // The viewport is stored before clearing so other code can read the current one during
            // this frame.
            g.lastViewport = g.GraphicsDevice.Viewport;
            g.GraphicsDevice.Clear(Color.Black);
            if (deviceResetFlag)
            {
                deviceResetFlag = false;
                g.mainFSM.OnDeviceReset();
            }
            
            // these proragate the delta time and derived values to all classes
            g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime, false);
            
            g.tordeNoTime.limitTo(this.drawLimitMilis);

            // Frames whose time is 0.001 seconds or less are cleared but not drawn by the state
            // machine.
            if (g.tordeNoTime.secondsThisFrame > 0.001f)
                g.mainFSM.Draw(g.tordeNoTime);


            base.Draw(gameTime);            
        }
    }
}
