/*
 * Easing curves that map progress t to an eased value, mostly within 0..1.
 */
using Microsoft.Xna.Framework;

namespace Snippets
{
    public static class InterpolatorFunc
    {
        static float sqr(float v)
        {
            return v * v;
        }

        public static float linear(float t)
        {
            return t;
        }

        public static float fastStartStep(float t)
        {
            if (t < 0) return 0;
            if (t >= 1) return 1;
            // Eases out: t = 0.5 gives 0.75, and values outside 0..1 are clamped.
            return 1 - (1 - t) * (1 - t);
        }

        public static float slowStartStep(float t)
        {
            if (t < 0) return 0;
            if (t >= 1) return 1;
            // Eases in: t = 0.5 gives 0.25.
            return t * t;
        }

        public static float smoothStep(float t)
        {
            return MathHelper.SmoothStep(0, 1, t);
        }

        public static float spring(float t)
        {
            // After scaling, t = 1 falls in the last piece, where 8*(1.1226 - 1.0435)^2 + 0.95 is
            // about 1.0. The pieces meet near 1 at each boundary and dip to 0.7, 0.9 and 0.95,
            // which makes three shrinking bounces.
            t *= 1.1226f;
            if (t < 0.3535f)
                return 8 * sqr(t);
            else
                if (t < 0.7408f)
                    return 8 * sqr(t - 0.54719f) + 0.7f;
                else
                    if (t < 0.9644f)
                        return 8 * sqr(t - 0.8526f) + 0.9f;
                    else
                        return 8 * sqr(t - 1.0435f) + 0.95f;
        }
    }
}
