/*
 * Collects the player's controls for each frame into public flags. live clears the one-frame
 * flags, then either lets ReplayHelper supply them or reads keyboard and pad. It turns a fresh
 * continuousAction into a one-frame action and registers the result with ReplayHelper. releaseJump
 * and releaseDown latch jump and down off until the key is let go. The touch handlers feed the
 * same flags and the virtual pad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;



namespace TordeNo
{
    class PlayerControl
    {
        void handleWP7Accelerometer()
        {
		}
        void handleWP7Touch()
        {
            // Without a connected touch panel, the virtual pad is told no tap happened.
            TouchCollection touches = GestureManager.getTouchState();
            if (!touches.IsConnected)
            {
                g.virtualPad.noTap(g.tordeNoTime);
                return;
            }

            // Reset for each touch frame; any touch on the action area sets it again.
            continuousAction = false;

            foreach (TouchLocation location in touches)
            {
                // Released touches are ignored, and only Pressed counts as a first press.
                if (location.State == TouchLocationState.Pressed || location.State == TouchLocationState.Moved)
                {
                    bool firstPress = location.State == TouchLocationState.Pressed;
                    Vector2 touchPosition = GestureManager.screenPositionToGUI(location.Position);
                    processTouch(touchPosition, firstPress);
                }
            }
            // If no touch refreshed the pad this frame, it is marked as untapped.
            if (!g.virtualPad.informationIsUpToDate(g.tordeNoTime))
                g.virtualPad.noTap(g.tordeNoTime);

            if (g.cfg.controlMethod == ControlMethod.InScreenControls)
            {
                // mix going left and going down on-screen pad
                Vector2 axis = g.virtualPad.getAxis();
                // The sign of the pad's X axis adds left or right to the flags.
                if (axis.X < 0)
                    left = true;
                if (axis.X > 0)
                    right = true;
            }
        }

        void processTouch(Vector2 touchPosition, bool firstPress)
        {
			if (g.game.getActionButtonPlace().Contains((int)touchPosition.X, (int)touchPosition.Y))
                continuousAction = true;

            if (g.game.getJumpButtonPlace().Contains((int)touchPosition.X, (int)touchPosition.Y))
                jump = true;

            // Grab reacts only to a new press, so holding the finger does not repeat down.
            if (firstPress)
            {
                if (g.game.getGrabButtonPlace().Contains((int)touchPosition.X, (int)touchPosition.Y))
                    down = true;
            }

            if (g.cfg.controlMethod == ControlMethod.InScreenControls)
            {
                // Only the left half of the screen drives the virtual pad.
                if (touchPosition.X < g.guiWidth / 2)
                    g.virtualPad.setTap(g.tordeNoTime, touchPosition);

            }
        }

        /// <summary>
        /// While true, holding X gives no jump; handlePad clears it once X is up.
        /// </summary>
        public bool consumedJump = false;
        /// <summary>
        /// Set by releaseJump; Z is ignored until it is released.
        /// </summary>
        public bool lockJump = false;

        void handleKeyboard()
        {
            KeyboardState k = Keyboard.GetState();
            // The keyboard assigns continuousAction, left and right outright, so handlePad, which
            // runs after, can only add to them.
            continuousAction = k.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up);
            left = k.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left);
            right = k.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right);
            if (!lockJump)
                if (k.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Z))
                    jump = true;
            // Example: after releaseJump with Z held, jump stays false each frame until Z is up;
            // the next press then jumps.
            if (lockJump)
            {
                if (!k.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Z))
                    lockJump = false;
                jump = false;
            }
            if (!lockDown)
                if (k.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down))
                    down = true;
            // Releasing Down clears the latch and forces down false.
            if (k.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down) == false)
            {
                if (lockDown)
                    lockDown = false;
                down = false;
            }

            // Keys emulate the tilt axis at a full -1 or +1; right wins when both are held.
            accelerometerNormalizedXAxis = 0.0f;
            if (left)
                accelerometerNormalizedXAxis = -1.0f;
            if (right)
                accelerometerNormalizedXAxis = 1.0f;
        }

        void handlePad()
        {
            if( g.pad.buttonDown( PadKey.Left ) )
                left = true;
            if (g.pad.buttonDown( PadKey.Right ) )
                right = true;
            // Square and O react to a new press only, firing once per press, while Left, Right and
            // X act for as long as they are held.
            if( g.pad.buttonJustPressed( PadKey.Square ) )
                down = true;

			if( g.pad.buttonJustPressed( PadKey.O ) )
				action = true;

			bool xButtonDown = g.pad.buttonDown( PadKey.X );
			if( consumedJump == true && xButtonDown == false )
				consumedJump = false;

			if( xButtonDown == true && consumedJump == false )
				jump = true;
        }

        public bool lockDown = false;

        public bool down = false;
        public bool left = false;
        public bool right = false;
        public bool jump = false;
        public bool action = false;
        public bool continuousAction = false;

        public float accelerometerNormalizedXAxis = 0;

        public void live()
        {
            // Saved before input is read, so action fires only on the frame continuousAction turns
            // on: false then true gives action once.
            bool oldState = continuousAction;
            // continuousAction is not cleared here; handleKeyboard reassigns it.
            down = right = left = action = jump = false;
            // Replay takes over only when not paused; while paused, live input is read.
            if (g.pauseMode == false)
            {
				if( ReplayHelper.isReplayModeActive() )
				{
					ReplayHelper.reproduceControls();
					return;
				}
            }

			handleKeyboard ();
			handlePad ();

            if (continuousAction && oldState == false)
                action = true;

			// Controls are recorded only when no replay is running.
			if( ReplayHelper.isReplayModeActive() == false )
				ReplayHelper.registerControls();
        }

        /// <summary>
        /// The latch is cleared only in handleKeyboard, once the jump key is up.
        /// </summary>
        public void releaseJump()
        {
            jump = false;
            lockJump = true;
        }

        /// <summary>
        /// As with jump, only handleKeyboard clears this latch, once Down is up.
        /// </summary>
        public void releaseDown()
        {
            down = false;
            lockDown = true;
        }

    }
}
