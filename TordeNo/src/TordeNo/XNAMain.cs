/*
 * Configures the concrete game. It records the instance before the base constructor continues, so
 * getGameComponent can return it. After construction it sets landscape orientations, a 960 by 544
 * back buffer, a visible mouse and a fixed 30 frames-per-second step that replaces the base's
 * variable 60 setting.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using TordeNo.Networking;


namespace TordeNo
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class XNAMain : BaseXNAMain
	{
        public const int gameVersion = 1;
        public static XNAMain instance;

		public override void preConstructor()
        {
            instance = this;
        }

		public override void postConstructor()
        {
            g.graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft|DisplayOrientation.LandscapeRight;            
            g.graphics.PreferredBackBufferWidth  = 960;
            g.graphics.PreferredBackBufferHeight = 544;

            this.IsFixedTimeStep = true;
            this.TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 30.0);
            
            this.IsMouseVisible = true;
        }

        public static Game getGameComponent()
        {
            return instance;
        }

        public static string getGoogleTrackerID()
        {
            return "UA-00000000-0";
        }
	}
}
