using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Emulate a virtual pad. Much like a keyboard, but a bit better.
	/// Check getAxis() for input.
	/// 
	/// Usage:
	/// setTap() - Tells the pad that it is touched. Sets the "origin" point on the first touch.
	/// noTap() - Tells the pad that it's not touched.
	/// 
	/// getAxis() - X position of your finger, -1 to 1 from the origin.
	/// </summary>
	class VirtualPad
	{
		/// <summary>
		/// Half-width in pixels of the dead zone around the pad center; sensitivity 1 and 2 shrink
		/// it to 64 and 48, so the same finger travel gives a larger axis value.
		/// </summary>
		const float maxDeltaX=80;

		Vector2 firstTapPosition;
		Vector2 baseTapPosition;
		Vector2 currentTapPosition;
		bool holding;
		int lastInfoTimestamp;

		public void setTap(TordeNoTime kgt, Vector2 pos)
		{
			// The first touch after a release anchors the pad; later touches only move the current
			// point, so the origin persists while the finger stays down.
			if (!this.holding) {
				this.firstTapPosition = pos;
				this.baseTapPosition = pos;
				this.currentTapPosition = pos;
				this.holding = true;
			} else {
				this.currentTapPosition = pos;
			}
			this.lastInfoTimestamp = kgt.totalMilis;
		}

		public bool informationIsUpToDate(TordeNoTime kgt)
		{
			// True only when setTap or noTap ran in the same millisecond tick as kgt, letting
			// callers tell fresh touch input from stale state.
			if (kgt.totalMilis == this.lastInfoTimestamp)
				return true;
			else
				return false;
		}

		public void noTap(TordeNoTime kgt)
		{
			this.holding = false;
			this.lastInfoTimestamp = kgt.totalMilis;
		}

		Vector2 axisPosition;

		void calculateAxisPosition()
		{
			float deltaX=0; //This is the value that we will use to push the center (like tank game)
			float myMaxDeltaX = VirtualPad.maxDeltaX;

			if (!this.holding) {
				this.axisPosition =  Vector2.Zero;
				return;
			}

			if (g.cfg.sensitivity == 1) myMaxDeltaX -= 16;
			if (g.cfg.sensitivity == 2) myMaxDeltaX -= 32;

			float dX = this.currentTapPosition.X - this.baseTapPosition.X;
			float absdX=dX;

			// Past the limit the excess drags the center along with the finger, tank style. With
			// limit 80 and dX 100, the axis is 1 and the center moves 20 toward the finger.
			if (absdX > myMaxDeltaX) {
				deltaX = absdX - myMaxDeltaX;
				absdX = myMaxDeltaX;
			}

			if (absdX < -myMaxDeltaX) {
				deltaX = absdX + myMaxDeltaX;
				absdX = -myMaxDeltaX;
			}

			this.axisPosition = new Vector2(absdX/myMaxDeltaX, 0);
			// deltaX is zero while inside the limit, so the center only moves once the finger
			// passes the edge.
			this.baseTapPosition.X += deltaX;
		}

		/// <summary>
		/// Returns the X position, relative to the center of this pad.
		/// </summary>
		/// <returns>
		/// -1 to 1: Horizontal position of your finger.
		/// </returns>
		public Vector2 getAxis()
		{
			// Recomputed on every call, and the computation may move the pad center, so calling it
			// twice in a frame can shift the center again.
			this.calculateAxisPosition();
			return this.axisPosition;
		}

		public Vector2 getPadCenter()
		{
			return this.baseTapPosition;
		}
	}
}
