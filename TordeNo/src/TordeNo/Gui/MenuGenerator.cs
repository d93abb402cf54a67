/*
 * Builds menus anew each frame and picks an option by pad or by tap. Drawing code places
 * DefaultButton or InvisibleButton items, each of which registers a hit rectangle with
 * MenuGenerator; RtDraw clears that list, so it must run before a frame's buttons are placed.
 * RtUpdate hands the list to MenuPadControl, which moves an animated highlight between option
 * centres with the direction keys and returns an option when X is pressed, and otherwise the first
 * rectangle containing a tap wins. The highlight's position and size live in static interpolators
 * shared by every menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo;
using Microsoft.Xna.Framework.Input.Touch;

namespace TordeNo.Gui
{
	public static class MenuPadControl
	{
		/// <summary>
		/// vPos eases the highlight centre and vSize its width and height; the target of vPos is
		/// taken as the current selection.
		/// </summary>
		static Snippets.VectorInterpolator vPos = new VectorInterpolator();
		static Snippets.VectorInterpolator vSize = new VectorInterpolator();
		/// <summary>
		/// A pending request from setSelectedOption, kept until an option with that id appears in
		/// the list.
		/// </summary>
		static string forcedOption = null;
		static bool forcedImmediateSet = false;

		public static event EventHandler<EventArgs> ChangedSelection;

		/// <summary>
		/// With a handler always attached, retargetMovementIfPossible can raise the event without a
		/// null check.
		/// </summary>
		static MenuPadControl()	{
			//just to initialize it to an empty function
			ChangedSelection += (s, e) => {};
		}

		/// <summary>
		/// A pending forced selection is applied before pad input is read. When the pad chooses an
		/// option it is returned at once and the interpolators are not advanced in that frame.
		/// </summary>
		public static RtMenuOption update (Pad pad, List<RtMenuOption> options)
		{
			if (forcedOption != null) {
				RtMenuOption opt = getMenuOptionByName(options, forcedOption);
				if (opt != null) {
					// A time of 0 makes the highlight land on the option on the next update.
					vPos.setNewTarget(opt.vCenter, forcedImmediateSet ? 0 : 250);
					vSize.setNewTarget(opt.vSize, forcedImmediateSet ? 0 : 250);
					forcedOption = null;
				}
			}
			RtMenuOption chosen = updatePad(pad, options);
			if (chosen != null)
				return chosen;
			// When the highlight has arrived but no option of its size is centred there (for
			// example after the options moved or were rebuilt), it is retargeted to the nearest
			// option over 250 ms.
			if (vPos.isAtTarget()) {
				RtMenuOption nearest = getNearestMenuItem(vPos.currentPosition, options);
				if (nearest != null) {
					Vector2 nearestV = nearest.vCenter;
					if (vPos.currentPosition != nearestV || vSize.getTarget() != nearest.vSize) {
						vPos.setNewTarget(nearestV, 250);
						vSize.setNewTarget(nearest.vSize, 250);
					}
				}
			}
			else
				vPos.update(g.tordeNoTime.milisThisFrame);
			// The size advances every frame, so it finishes even where the position is already
			// at its target.
			vSize.update(g.tordeNoTime.milisThisFrame);
			return null;
		}
		static RtMenuOption getMenuOptionByName (List<RtMenuOption> options, string name)
		{
			for (int n = 0; n < options.Count(); n++) {
				if (options[n].id == name)
					return options[n];
			}
			return null;
		}

		/// <summary>
		/// Every direction key is checked in the same frame from the same starting target, so
		/// pressing Up and Right together computes both moves from the old target and the Right
		/// retarget wins.
		/// </summary>
		static RtMenuOption updatePad (Pad pad, List<RtMenuOption> options)
		{
			Vector2 currentP = vPos.getTarget();
			if (pad.buttonJustPressed(PadKey.Up)) {
				RtMenuOption opt = findOptionInDirection(options, PadKey.Up, currentP);
				retargetMovementIfPossible(opt);
			}
			if (pad.buttonJustPressed(PadKey.Down)) {
				RtMenuOption opt = findOptionInDirection(options, PadKey.Down, currentP);
				retargetMovementIfPossible(opt);
			}
			if (pad.buttonJustPressed(PadKey.Left)) {
				RtMenuOption opt = findOptionInDirection(options, PadKey.Left, currentP);
				retargetMovementIfPossible(opt);
			}
			if (pad.buttonJustPressed(PadKey.Right)) {
				RtMenuOption opt = findOptionInDirection(options, PadKey.Right, currentP);
				retargetMovementIfPossible(opt);
			}

			if (pad.buttonJustPressed(PadKey.X)) {
				// The nearest option to the target, not to the moving highlight, is chosen, so
				// pressing X mid-move selects the destination.
				return getNearestMenuItem(vPos.getTarget(), options);
			}

			return null;
		}
		/// <summary>
		/// Picks the nearest centre strictly beyond pos in the given direction. With
		/// discard45degrees the option must also lie inside the 45-degree cone around that
		/// direction, with exact diagonals kept; from 100,100 pressing Up, 110,50 qualifies but
		/// 200,90 does not. If nothing qualifies it retries once without the cone, then returns
		/// null.
		/// </summary>
		static RtMenuOption findOptionInDirection (List<RtMenuOption> options, PadKey dir, Vector2 pos, bool discard45degrees = true)
		{
			float bestDist = 0.0f;
			int bestIndex = -1;
			for (int n = 0; n < options.Count(); n++) {
				RtMenuOption opt = options[n];
				// The scan stops at the first option with a null id, ignoring all later ones.
				if (opt.id == null)
					break;
				Vector2 v = opt.vCenter;
				if (dir == PadKey.Up)
					if (pos.Y <= v.Y)
						continue;
				if (dir == PadKey.Down)
					if (pos.Y >= v.Y)
						continue;
				if (dir == PadKey.Left)
					if (pos.X <= v.X)
						continue;
				if (dir == PadKey.Right)
					if (pos.X >= v.X)
						continue;
				if (discard45degrees) {
					if (dir == PadKey.Up || dir == PadKey.Down) {
						if (Math.Abs(pos.X - v.X) > Math.Abs(pos.Y - v.Y))
							continue;
					}
					if (dir == PadKey.Left || dir == PadKey.Right) {
						if (Math.Abs(pos.X - v.X) < Math.Abs(pos.Y - v.Y))
							continue;
					}
				}
				float dist = Vector2.Distance(pos, v);
				if (bestIndex == -1 || dist < bestDist) {
					bestIndex = n;
					bestDist = dist;
				}
			}
			if (bestIndex == -1)	{
				if (discard45degrees == false)
					return null;
				return findOptionInDirection(options, dir, pos, false);
			}
			return options[bestIndex];
		}
		/// <summary>
		/// Nothing happens and no event fires when the option is already the target, for example
		/// when pressing toward the current selection.
		/// </summary>
		static void retargetMovementIfPossible (RtMenuOption choosenOption)
		{
			if (choosenOption != null) {
				if (choosenOption.vCenter != vPos.getTarget()) {
					vPos.setNewTarget(choosenOption.vCenter, 250);
					vSize.setNewTarget(choosenOption.vSize, 250);
					ChangedSelection(null, EventArgs.Empty);
				}
			}
		}

		static RtMenuOption getNearestMenuItem (Vector2 p, List<RtMenuOption> options)
		{
			int bestIndex = -1;
			float bestDist = 0.0f;
			for (int n = 0; n < options.Count(); n++) {
				if (options[n].id == null)
					break;
				Vector2 v = options[n].vCenter;
				// Squared distances give the same ordering as true distances without the square
				// root.
				float dist = Tools.sqr(v.X - p.X) + Tools.sqr(v.Y - p.Y);
				if (bestIndex == -1 || dist < bestDist) {
					bestDist = dist;
					bestIndex = n;
				}
			}
			if (bestIndex == -1)
				return null;
			return options[bestIndex];
		}

		public static void setSelectedOption(string option, bool immediateSet = false) {
			forcedOption = option;
			forcedImmediateSet = immediateSet;
		}
		public static Rectangle getMenuPadPosition () {
			// The rectangle is centred on the animated position with the animated size, truncated
			// to integers.
			return new Rectangle((int)(vPos.currentPosition.X - vSize.currentPosition.X/2), (int)(vPos.currentPosition.Y - vSize.currentPosition.Y/2), (int)vSize.currentPosition.X, (int)vSize.currentPosition.Y);
		}
	}

	class DefaultButton {
		static public void drawButtonShape (string menuID, SpriteBatch spr, int x, int y, int width, Color col)
		{
			// Buttons are 32 pixels high, and the registered hit area extends 2 pixels beyond each
			// side.
			RectangleDrawer.draw(spr, new Rectangle(x, y, width, 32), col);
			MenuGenerator.addRectangle(new Rectangle(x - 2, y - 2, width + 4, 32 + 4), menuID);
		}

		static public void drawButton (string menuID, string text, SpriteBatch spr, int x, int y, KFont4 font = null, Color? buttonColor = null, Color? textColor = null, int forcedSize = 0, bool centered = false)
		{
			if (buttonColor == null)
				buttonColor = Color.White;
			if (font == null)
				font = g.defaultFont;
			// The width is the text width plus 36 pixels on each side, unless forcedSize is
			// positive.
			int w = (int)font.getTextWidth(text, PrintFlags.Centered) + (36 * 2);
			if (forcedSize > 0)
				w = forcedSize;
			if (centered)
				x -= w/2;
			drawButtonShape(menuID, spr, x, y, w, buttonColor.Value);
			if (textColor != null)
				font.setDefaultColor(textColor.Value);
			// A font height of 17 gives (29 - 17) / 2 + 6, an offset of 12.
			int verticalOffset = (29 - font.getFontHeight(Vector2.One)) / 2;
			verticalOffset += 6;
			PrintFlags f = PrintFlags.Centered;
			if (textColor != null)
				f |= PrintFlags.Colorize;
			font.print(spr, x + w/2, y + verticalOffset, text, f);
		}
	}

	class InvisibleButton {
		/// <summary>
		/// Registers a hit area; with draw set it is also filled in translucent magenta so it can
		/// be seen.
		/// </summary>
		static public void place (string menuID, SpriteBatch spriteBatch, Rectangle rect, bool draw = false) {
			MenuGenerator.addRectangle(rect, menuID);
			if (draw) {
				RectangleDrawer.draw(spriteBatch, rect, new Color(255, 0, 255, 192));
			}
		}
		static public void place (string menuID, SpriteBatch spriteBatch, int x, int y, int width, int height, bool draw = false) {
			place(menuID, spriteBatch, new Rectangle(x, y, width, height), draw);
		}
	}

	public class RtMenuOption
	{
		public Rectangle rect;
		public string id;
		public Point center {
			get {
				// Integer division, so a width of 5 puts the centre 2 pixels from the left;
				// vCenter rounds the same way.
				return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			}
		}
		public Vector2 vCenter {
			get {
				return new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			}
		}
		public Vector2 vSize {
			get {
				return new Vector2(rect.Width, rect.Height);
			}
		}
	}

	class MenuGenerator
	{
		static public void addRectangle (Rectangle rect, string id)
		{
			RtMenuOption opt = new RtMenuOption();
			opt.rect = rect;
			opt.id = id;
			optionList.Add(opt);
		}
		static List<RtMenuOption> optionList = new List<RtMenuOption>();

		static public void RtDraw ()
		{
			optionList.Clear();
		}
		/// <summary>
		/// Pad selection is tried first. For taps, the first tap gesture with any registered
		/// rectangle containing it wins, rectangles being checked in registration order with all
		/// four edges counted as inside. Returns false and a null id when nothing is chosen.
		/// </summary>
		static public bool RtUpdate (out string choosenOption)
		{
			choosenOption = null;
			RtMenuOption opt = MenuPadControl.update(g.pad, optionList);
			if (opt != null) {
				choosenOption = opt.id;
				return true;
			}

			foreach (GestureSample ges in GestureManager.gestureList) {
				if (ges.GestureType != GestureType.Tap)
					continue;
				foreach (RtMenuOption rt in optionList) {
					if (rt.rect.X > ges.Position.X)
						continue;
					if (rt.rect.Y > ges.Position.Y)
						continue;
					if (rt.rect.X + rt.rect.Width < ges.Position.X)
						continue;
					if (rt.rect.Y + rt.rect.Height < ges.Position.Y)
						continue;
					choosenOption = rt.id;
					return true;
				}
			}
			return false;
		}
	}
}
