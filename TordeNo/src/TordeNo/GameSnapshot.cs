/*
 * Holds one frame of player input plus the character's position. The constructor copies these from
 * g.keyb and g.krusty, and reproduce writes them back. save and load move them to and from a KML
 * block, with the five buttons packed into one integer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	public class GameSnapshot{
		public float accelerometerNormalizedXAxis;
		public bool left, right, down, jump, action;
		public int krustyX, krustyY;
		
		public GameSnapshot()
		{
			krustyX = g.krusty.x;
			krustyY = g.krusty.y;
			accelerometerNormalizedXAxis = g.keyb.accelerometerNormalizedXAxis;
			left = g.keyb.left;
			right = g.keyb.right;
			down = g.keyb.down;
			jump = g.keyb.jump;
			action = g.keyb.action;
		}

		/// <summary>
		/// Position is restored along with the input rather than derived from it.
		/// </summary>
		public void reproduce()
		{
			g.keyb.accelerometerNormalizedXAxis = accelerometerNormalizedXAxis;
			g.keyb.left = left;
			g.keyb.right = right;
			g.keyb.down = down;
			g.keyb.jump = jump;
			g.keyb.action = action;
			g.krusty.x = krustyX;
			g.krusty.y = krustyY;
		}

        /// <summary>
        /// Bit 0 is left, 1 right, 2 down, 3 jump and 4 action. For example, right and jump held
        /// give 2 + 8 = 10.
        /// </summary>
        int composeBitfield()
        {
            int bf = 0;
            if (left) bf |= (1 << 0);
            if (right) bf |= (1 << 1);
            if (down) bf |= (1 << 2);
            if (jump) bf |= (1 << 3);
            if (action) bf |= (1 << 4);
            return bf;
        }

        /// <summary>
        /// Inverse of composeBitfield; bits above 4 are ignored, so 10 gives right and jump only.
        /// </summary>
        void extractBitfield(int val)
        {
            left = (val & (1 << 0)) != 0;
            right = (val & (1 << 1)) != 0;
            down = (val & (1 << 2)) != 0;
            jump = (val & (1 << 3)) != 0;
            action = (val & (1 << 4)) != 0;
        }

        /// <summary>
        /// The block closes with "/gs", which load uses as its stop marker. Position is written as
        /// a single "x y" string.
        /// </summary>
        public void save(KMLWriter kml)
        {
            kml.writeProperty("gs");
            kml.writeProperty("acc", accelerometerNormalizedXAxis);
            kml.writeProperty("kp", String.Format("{0} {1}", krustyX, krustyY));
            kml.writeProperty("ctrl", composeBitfield());
            kml.writeProperty("/gs");
        }

        /// <summary>
        /// Reads properties until "/gs" and returns false if any header read fails first; fields
        /// read before the failure keep their new values. Unknown names are skipped.
        /// </summary>
        public bool load(KMLReader kml)
        {
            while (true)
            {
                string name;
                KMLReaderStatus status = kml.readHeader(out name);
                if (status != KMLReaderStatus.KMLR_OK)
                    return false;
                if (name == "/gs")
                    break;
                else if (name == "acc")
                {
                    accelerometerNormalizedXAxis = kml.readFloat();
                }
                else if (name == "kp")
                {
                    // Example: "120 48" gives krustyX 120 and krustyY 48.
                    string[] pp = kml.readString().Split(new char[]{' '});
                    krustyX = cpp.atoi(pp[0]);
                    krustyY = cpp.atoi(pp[1]);
                }
                else if (name == "ctrl")
                {
                    extractBitfield(kml.readInteger());
                }
                else
                    kml.skip();
            }
            return true;
        }

    }
}
