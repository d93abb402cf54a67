/*
 * Provides 2D line helpers built on GLine2D, a point plus a direction. They find which side of a
 * line a point lies on, the distance to the infinite line or to the segment pos..pos+dir, and
 * whether a point is inside a triangle by a barycentric test. Every distance variant goes through
 * pointToLineDistanceSquared, which also yields the projection parameter mu.
 */
using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
    /// <summary>
    /// dir is not normalized and its length matters: segment helpers end at pos + dir, and mu is
    /// measured in units of dir.
    /// </summary>
    public struct GLine2D
    {
        public Vector2 pos;
        public Vector2 dir;

        public GLine2D(Vector2 _pos, Vector2 _dir)
        {
            this.pos = _pos;
            this.dir = _dir;
        }
    }


    public static class Geom2D
    {
        public static int sideOfALine(GLine2D line, Vector2 point)
        {
            // Sign of the cross product of dir and point - pos. With pos (0,0), dir (1,0) and
            // point (0,1) it is 1, giving -1; points exactly on the line give 1.
            bool U = (line.dir.X * (point.Y - line.pos.Y) - line.dir.Y * (point.X - line.pos.X)) > 0;
            if (U)
                return -1;
            return 1;
        }

        public static float pointToLineDistance(Vector2 point, GLine2D line)
        {
            float mu;
            return pointToLineDistance(point, line, out mu);
        }

        public static float pointToLineDistanceSquared(Vector2 point, GLine2D line)
        {
            float mu;
            return pointToLineDistanceSquared(point, line, out mu);
        }

        public static float pointToSegmentDistance(Vector2 point, GLine2D line, out float mu)
        {
            float distSq = pointToSegmentDistanceSquared(point, line, out mu);
            return (float)Math.Sqrt(distSq);
        }

        public static float pointToSegmentDistanceSquared(Vector2 point, GLine2D line, out float mu)
        {
            float distSq = pointToLineDistanceSquared(point, line, out mu);

            // Clamps to the segment ends: with pos (0,0), dir (2,0) and point (5,0), mu is 2.5, so
            // it becomes 1 and the result is the distance squared to (2,0), which is 9.
            if (mu < 0)
            {
                mu = 0;
                return Vector2.DistanceSquared(point, line.pos);
            }
            else if (mu > 1)
            {
                mu = 1;
                return Vector2.DistanceSquared(point, line.pos+line.dir);
            }

            return distSq;
        }

        public static float pointToLineDistance(Vector2 point, GLine2D line, out float mu)
        {
            float distSq = pointToLineDistanceSquared(point, line, out mu);
            return (float)Math.Sqrt(distSq);
        }

        public static float pointToLineDistanceSquared(Vector2 point, GLine2D line, out float mu)
        {
            float a = line.dir.X;
            float b = line.dir.Y;
            float c = line.pos.X;
            float d = line.pos.Y;
            float x0 = point.X;
            float y0 = point.Y;


            float div = (a * a + b * b);
            float mult = -d * b + y0 * b - c * a + x0 * a;
            // mu is the dot product of point - pos with dir, divided by dir's squared length. For
            // dir (2,0), pos (0,0) and point (1,3), mu is 0.5, the nearest point is (1,0) and the
            // distance squared is 9; dir must be non-zero.
            mu = mult / div;

            Vector2 nearestPoint = line.pos + line.dir * mu;
            return Vector2.DistanceSquared(point, nearestPoint);
        }

        public static bool isPointInsideTriangle(Vector2 point, Vector2 pt1, Vector2 pt2, Vector2 pt3, out float coefU, out float coefV)
        {
            coefU = 0;
            coefV = 0;
            Vector2 v0 = pt3 - pt1, v1 = pt2 - pt1, v2 = point - pt1;

            float dot00 = Vector2.Dot(v0, v0);
            float dot01 = Vector2.Dot(v0, v1);
            float dot02 = Vector2.Dot(v0, v2);
            float dot11 = Vector2.Dot(v1, v1);
            float dot12 = Vector2.Dot(v1, v2);

            // coefV weights pt3 - pt1 and coefU weights pt2 - pt1. The strict < 1 leaves the edge
            // from pt2 to pt3 outside, while the two edges through pt1 count as inside.
            float invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
            coefV = (dot11 * dot02 - dot01 * dot12) * invDenom;
            coefU = (dot00 * dot12 - dot01 * dot02) * invDenom;
            return (coefU >= 0) && (coefV >= 0) && (coefU + coefV < 1);
        }

    }
}
