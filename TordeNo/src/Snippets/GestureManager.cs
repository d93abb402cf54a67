/*
 * Collects touch gestures once per frame and converts screen coordinates into GUI coordinates.
 * Update empties gestureList, drains the TouchPanel gesture queue into it with positions
 * transformed, and stores the raw touch state. gestureList therefore holds only the current
 * frame's gestures and must be read after Update. The transform is a translation by
 * guiTransformPosition followed by a scale by guiTransformZoom, both set through
 * setGUITransformationParameters.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using TordeNo;

namespace Snippets
{
    // Actualiza los estados de todos los dispositivos y recoge los gestos.

    static class GestureManager
    {
        public static List<GestureSample> gestureList = new List<GestureSample>();

        static TouchCollection currentTouchState;

        static Vector2 guiTransformPosition = Vector2.Zero;
        static Vector2 guiTransformZoom = Vector2.One;

        /// <summary>
        /// When non-zero, this replaces the origin passed to setGUITransformationParameters, but
        /// only from the next call of that method on, so set it first.
        /// </summary>
        static Vector2 forcedGuiOffset = Vector2.Zero;

        static int extraYOffset = 0;

        public static void setupOffsetWindowsPhone(string screenType, int majorVersion)
        {
        }

        public static void setGUITransformationParameters(
            int startX, int startY,
            float zoomX, float zoomY)
        {
            guiTransformPosition = new Vector2(startX, startY);
            guiTransformZoom = new Vector2(zoomX, zoomY);

            if(forcedGuiOffset!=Vector2.Zero)
                guiTransformPosition = forcedGuiOffset;
        }

        public static void setForcedGUITransformOffset(Vector2 offset)
        {
            forcedGuiOffset = offset;
        }

        public static Vector2 screenPositionToGUI(Vector2 screenPos)
        {
            // Subtracts the origin, then scales: with origin (80,0), zoom (0.5,0.5) and screen
            // (180,100), the result is (50,50).
            Vector2 res = new Vector2(
            (-guiTransformPosition.X + screenPos.X) * guiTransformZoom.X,
            (-guiTransformPosition.Y + screenPos.Y) * guiTransformZoom.Y);
            return res;
        }

        public static Rectangle screenRectToGUI(Rectangle rect)
        {
            Vector2 tl = screenPositionToGUI(new Vector2(rect.X, rect.Y)),
                    br = screenPositionToGUI(new Vector2(rect.X+rect.Width, rect.Y+rect.Height));

            int x = (int)tl.X;
            int y = (int)tl.Y;
            // Width and height come from the difference of the transformed corners and are
            // truncated to integers.
            int w = (int)(br.X - tl.X);
            int h = (int)(br.Y - tl.Y);

            return new Rectangle(x, y, w, h);
        }

        static Vector2 screenDeltaToGame(Vector2 screenPos)
        {
            // A delta is only scaled, because moving the origin does not change a difference of
            // two positions.
            Vector2 res = new Vector2(
                    screenPos.X * guiTransformZoom.X,
                    screenPos.Y * guiTransformZoom.Y);
            return res;
        }

        public static void ClearGestures()
        {
            // Drains queued gestures without storing them, so they never reach gestureList.
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();
            }
        }

        static void receiveTouchPanelGestures()
        {
            while (TouchPanel.IsGestureAvailable)
            {
                // Only the first position goes through the GUI transform; the second position just
                // gets the Y offset, and the deltas are copied unchanged.
                GestureSample gesture = TouchPanel.ReadGesture();

                // Ajustamos los valores de acuerdo a las posiciones de la pantalla.
                // http://msdn.microsoft.com/pt-br/library/bb203920(v=xnagamestudio.41).aspx
                gesture = new GestureSample(gesture.GestureType, gesture.Timestamp, screenPositionToGUI(new Vector2(gesture.Position.X, gesture.Position.Y)) + new Vector2(0, extraYOffset), gesture.Position2 + new Vector2(0, extraYOffset), gesture.Delta, gesture.Delta2);
                gestureList.Add(gesture);
            }
        }

        static void updateForTouchControl()
        {
            receiveTouchPanelGestures();
            currentTouchState = TouchPanel.GetState();
        }

        public static void Update(TordeNoTime gt)
        {
            try
            {
                // Any exception while reading is swallowed, leaving the list with whatever was
                // added before it.
                gestureList.Clear();
                updateForTouchControl();
            }
            catch { }
        }

        public static TouchCollection getTouchState()
        {
            return currentTouchState;
        }
    }
}
