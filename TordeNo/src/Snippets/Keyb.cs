/*
 * Tracks keyboard and gamepad input as two snapshots: each update moves the current state into the
 * previous slot and reads a fresh one, and the queries compare the two to report held,
 * just-pressed and just-released keys or buttons. update must run once per frame before the
 * queries, or edges are missed or reported on two frames. CharacterInfo is a separate plain data
 * holder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace Snippets
{
	public class Keyb
	{
		KeyboardState lastKeyboardState;
		KeyboardState currentKeyboardState;

		/// <summary>
		/// Both snapshots start from the same reading, so a key already held at construction never
		/// counts as pressed on the first frame.
		/// </summary>
		public Keyb()
		{
			lastKeyboardState = Keyboard.GetState();
			currentKeyboardState = Keyboard.GetState();
		}

		public void update()
		{
			lastKeyboardState = currentKeyboardState;
			currentKeyboardState = Keyboard.GetState();
		}

		public bool isKeyDown(Keys key)
		{
			return currentKeyboardState.IsKeyDown(key);
		}

		/// <summary>
		/// True only on the frame the key goes from up to down; false for as long as it stays held.
		/// </summary>
		public bool isKeyPressed(Keys key)
		{
			if (!currentKeyboardState.IsKeyDown(key))
				return false;
			if (!lastKeyboardState.IsKeyDown(key))
				return true;
			return false;
		}

		public bool isKeyReleased(Keys key)
		{
			if (currentKeyboardState.IsKeyDown(key))
				return false;
			if (lastKeyboardState.IsKeyDown(key))
				return true;
			return false;
		}

		public Keys[] getPressedKeys()
		{
			return currentKeyboardState.GetPressedKeys();
		}
	}

	public class Pad
	{
		GamePadState lastPadState;
		GamePadState currentPadState;

		PlayerIndex playerIndex;

		public Pad(PlayerIndex _playerIndex)
		{
			playerIndex = _playerIndex;
			lastPadState = GamePad.GetState(playerIndex);
			currentPadState = GamePad.GetState(playerIndex);
		}

		public void update()
		{
			lastPadState = currentPadState;
			currentPadState = GamePad.GetState(playerIndex);
		}

		/// <summary>
		/// Maps console-style names to XNA buttons: Square to X, X to A, O to B, Triangle to Y,
		/// Select to Back; L1 and L2 both read LeftShoulder, and R1 and R2 both read RightShoulder.
		/// Any other key reads as up. The state is passed by ref so the struct is not copied on
		/// each call.
		/// </summary>
		bool buttonDown(ref GamePadState state, PadKey key)
		{
			switch (key)
			{
			case PadKey.Up:
				return state.DPad.Up == ButtonState.Pressed;

			case PadKey.Down:
				return state.DPad.Down == ButtonState.Pressed;

			case PadKey.Left:
				return state.DPad.Left == ButtonState.Pressed;

			case PadKey.Right:
				return state.DPad.Right == ButtonState.Pressed;

			case PadKey.Square:
				return state.Buttons.X == ButtonState.Pressed;
			case PadKey.X:
				return state.Buttons.A == ButtonState.Pressed;
			case PadKey.O:
				return state.Buttons.B == ButtonState.Pressed;
			case PadKey.Triangle:
				return state.Buttons.Y == ButtonState.Pressed;
			case PadKey.L1:
				return state.Buttons.LeftShoulder == ButtonState.Pressed;
			case PadKey.L2:
				return state.Buttons.LeftShoulder == ButtonState.Pressed;
			case PadKey.R1:
				return state.Buttons.RightShoulder == ButtonState.Pressed;
			case PadKey.R2:
				return state.Buttons.RightShoulder == ButtonState.Pressed;
			case PadKey.Start:
				return state.Buttons.Start == ButtonState.Pressed;
			case PadKey.Select:
				return state.Buttons.Back == ButtonState.Pressed;
			default:
				return false;
			}
		}



		public bool buttonDown(PadKey key)
		{
			return buttonDown(ref currentPadState, key);
		}

		public bool buttonJustPressed(PadKey key)
		{
			if (buttonDown(ref currentPadState, key) && !buttonDown(ref lastPadState, key))
				return true;
			return false;
		}

		public bool buttonJustReleased(PadKey key)
		{
			if (!buttonDown(ref currentPadState, key) && buttonDown(ref lastPadState, key))
				return true;
			return false;
		}

	}

	[System.Diagnostics.DebuggerDisplayAttribute("{rect}")]
	public class CharacterInfo
	{
	    public Rectangle rect;
	    public int deltaY = 0;
	    public int shadowX1, shadowX2;
	    public int leftDelta = 0;
	    public int rightDelta = 0;
	}
}
