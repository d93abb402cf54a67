/*
 * Converts between XNA Color bytes and HSV packed in a Vector3 as (hue in degrees, saturation
 * 0..1, value 0..1). rgbToHsv scales the channels to 0..1, takes value as the largest, divides by
 * it to get saturation, then stretches the channels to 0..1 to place the hue inside a 60-degree
 * sector. hsvToRgb wraps the hue into [0,360), picks one of six sectors and rebuilds the bytes
 * through Clamp. The two share no state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/**
	 * ColorRGB provides free conversion functions to transform between
	 * the RGB and HSV color systems.
	 */

	public static class ColorRGB
	{
        /// <summary>
        /// On ties the later argument is returned, which has the same value, so equal channels
        /// still give the right min and max.
        /// </summary>
        static double MIN3(double x, double y, double z) { if (((x) < (y) && (x) < (z))) return (x); else if ((((y) < (z)))) return (y); else return (z); }
        static double MAX3(double x, double y, double z) { if (((x) > (y) && (x) > (z))) return (x); else if ((((y) > (z)))) return (y); else return (z); }

		/// <summary>
		/// Example: orange (255,128,0) gives r=1, g≈0.502, b=0; value 1, saturation 1, red is
		/// largest, so the hue is 60*0.502≈30.1 and the result is (30.1, 1, 1).
		/// </summary>
		public static Vector3 rgbToHsv(Color col)
		{
			hsv_color hsv = new hsv_color();
			rgb_color rgb = new rgb_color();

			rgb.r = col.R / 255.0f;
			rgb.g = col.G / 255.0f;
			rgb.b = col.B / 255.0f;

			double cmin, cmax;
			cmin = MIN3(rgb.r, rgb.g, rgb.b);
			cmax = MAX3(rgb.r, rgb.g, rgb.b);

			hsv.val = cmax;

			// Black has no defined hue or saturation, and the division by value below would yield
			// NaN, so all zeros are returned.
			if ( hsv.val == 0.0 )
			{
				return new Vector3(0, 0, 0);
			}

			// After this division the largest channel is 1, so the saturation below equals 1 -
			// min/max.
			rgb.r = rgb.r / hsv.val;
			rgb.g = rgb.g / hsv.val;
			rgb.b = rgb.b / hsv.val;
			cmin = MIN3(rgb.r, rgb.g, rgb.b);
			cmax = MAX3(rgb.r, rgb.g, rgb.b);

			hsv.sat = cmax - cmin;

			// Grays have equal channels and the stretch below would divide by zero, so the hue is
			// fixed at 0.
			if ( hsv.sat == 0 )
			{
				hsv.hue = 0;
	            return new Vector3((float)hsv.hue, (float)hsv.sat, (float)hsv.val);
			}

			// Maps the smallest channel to 0 and the largest to 1, so the middle channel gives the
			// fraction within the sector.
			rgb.r = (rgb.r - cmin) / (cmax - cmin);
			rgb.g = (rgb.g - cmin) / (cmax - cmin);
			rgb.b = (rgb.b - cmin) / (cmax - cmin);

			cmin = MIN3(rgb.r, rgb.g, rgb.b);
			cmax = MAX3(rgb.r, rgb.g, rgb.b);

			// Ties take the first branch: yellow (r=g=1, b=0) gives 60*(1-0)=60. In the red branch
			// g-b can be negative, e.g. (255,0,128) gives -30.1, wrapped to 329.9.
			if (cmax == rgb.r)
			{
				hsv.hue = 0.0 + 60.0 * (rgb.g - rgb.b);
				if (hsv.hue < 0.0)
				{
					hsv.hue = hsv.hue + 360.0;
				}
			}
			else if ( cmax == rgb.g )
			{
				hsv.hue = 120.0 + 60.0 * ( rgb.b - rgb.r );
			}
			else
			{
				hsv.hue = 240.0 + 60.0 * ( rgb.r - rgb.g );
			}

            return new Vector3((float)hsv.hue, (float)hsv.sat, (float)hsv.val);
		}

		/// <summary>
		/// Keeps each truncated channel in byte range: v above 1 can push a channel past 255, and s
		/// above 1 makes pv negative.
		/// </summary>
		private static int Clamp(int i)
		{
			if (i < 0) return 0;
			else if (i > 255) return 255;
			else return i;
		}

        public static Color hsvToRgb(Vector3 hsv)
        {
            int r,
            g,
            b;

            double h = hsv.X;
            double s = hsv.Y;
            double v = hsv.Z;
  
            while (h < 0)
            {
                h += 360.0;
            }

            while (h >= 360.0)
            {
                h -= 360.0;
            }

            double rr, gg, bb;

            // Whatever the hue, v at or below zero gives black and s at or below zero gives a gray
            // of brightness v.
            if (v <= 0.0)
            {
                rr = gg = bb = 0;
            }
            else if (s <= 0.0)
            {
                rr = gg = bb = v;
            }
            else
            {
                // i is the sector, 0 to 5 after the wrap, and f the fraction through it. Example:
                // h=30, s=1, v=1 gives i=0, f=0.5, pv=0, qv=0.5, tv=0.5, so case 0 yields (1, 0.5,
                // 0).
                double hf = h / 60.0;
                int i = (int)Math.Floor(hf);
                double f = hf - i;
                double pv = v * (1 - s);
                double qv = v * (1 - s * f);
                double tv = v * (1 - s * (1 - f));

                switch (i)
                {
                    // Red is the dominant color

                    case 0:
                        rr = v;
                        gg = tv;
                        bb = pv;
                        break;

                    // Green is the dominant color

                    case 1:
                        rr = qv;
                        gg = v;
                        bb = pv;
                        break;
                    case 2:
                        rr = pv;
                        gg = v;
                        bb = tv;
                        break;

                    // Blue is the dominant color

                    case 3:
                        rr = pv;
                        gg = qv;
                        bb = v;
                        break;
                    case 4:
                        rr = tv;
                        gg = pv;
                        bb = v;
                        break;

                    // Red is the dominant color

                    case 5:
                        rr = v;
                        gg = pv;
                        bb = qv;
                        break;

                    // Just in case we overshoot on our math by a little, we put these here. Since its a switch it won't slow us down at all to put these here.

                    case 6:
                        rr = v;
                        gg = tv;
                        bb = pv;
                        break;
                    case -1:
                        rr = v;
                        gg = pv;
                        bb = qv;
                        break;

                    // The color is not defined.

                    default:
                        rr = gg = bb = v; // Just pretend its black/white
                        break;
                }
            }

            // Channels are scaled and truncated, not rounded, so 0.5 becomes 127 and the example
            // above returns (255,127,0).
            r = (Clamp((int)(rr * 255.0)));
            g = (Clamp((int)(gg * 255.0)));
            b = (Clamp((int)(bb * 255.0)));

            return new Color(r, g, b);
        }
	}
}
