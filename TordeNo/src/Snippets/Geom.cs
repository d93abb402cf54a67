using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
    /// <summary>
    /// 3D geometry helpers on XNA vector types.
    /// </summary>
    public class Geom
    {

        /// <summary>
        /// Returns distance from 3D point from ray
        /// </summary>
        /// <param name="point">Point to calc distance</param>
        /// <param name="ray">Ray to calc distance</param>
        /// <returns>Distance between point and ray</returns>
        public static float? pointRayDistance(Vector3 point, Ray ray)
        {
            // Returns null when the ray does not reach the plane through the point normal to the
            // ray, that is when the point lies behind the ray's origin.
            float? distance;
            //Normalize just in case
            Vector3 rayDirection = ray.Direction;
            // The direction is normalized so that the returned intersection distance is in world
            // units.
            rayDirection.Normalize();
            //Rotate our plane so it's always normal to our ray
            Plane testPlane = new Plane(-rayDirection, Vector3.Dot(rayDirection, point));
            //Our ray will intersect at one point
            distance = new Ray(ray.Position, rayDirection).Intersects(testPlane);

            if (distance == null)
                return null;

            //We've moved along the ray line this direction, distance units.
            Vector3 moveVector = ray.Position + rayDirection * (float)distance;
            Vector3 diffVector = point - moveVector;
            return diffVector.Length();
        }

        /// <summary>
        /// Calculates the intersection of a line with the plane through three points.
        /// Returns null if the line is parallel to the plane; otherwise returns the
        /// intersection point, and lambda receives the line parameter where it occurs.
        /// </summary>
        public static Vector3? linePlaneCollision(Vector3 puntPla0, Vector3 puntPla1, Vector3 puntPla2, Vector3 puntRecta, Vector3 vectorRecta, out float lambda)
        {
            // lambda stays -1 when the line is parallel, which is the case where the method
            // returns null.
            lambda = -1;
            Vector3 v1 = puntPla1 - puntPla0;
            Vector3 v2 = puntPla2 - puntPla0;
            // e is the plane normal; a zero dot with the line direction means the line is
            // parallel.
            Vector3 e = Vector3.Cross(v1, v2);
            float denominador;
            float numerador;
            denominador = Vector3.Dot(e, vectorRecta);
            if (denominador == 0)
                return null;
            numerador = Vector3.Dot(e, puntPla2 - puntRecta);
            lambda = numerador / denominador;
            return puntRecta + (lambda) * vectorRecta;
        }

        /// <summary>
        /// Barycentric test. Points exactly on the v0/v1 edges count as inside, but not those on
        /// the opposite edge, where u+v equals 1. A degenerate triangle divides by zero.
        /// </summary>
        public static bool isPointInsideTriangle(Vector3 point, Vector3 pt1, Vector3 pt2, Vector3 pt3, out float coefU, out float coefV)
        {
            coefU = 0;
            coefV = 0;
            Vector3 v0 = pt3 - pt1, v1 = pt2 - pt1, v2 = point - pt1;

            float dot00 = Vector3.Dot(v0, v0);
            float dot01 = Vector3.Dot(v0, v1);
            float dot02 = Vector3.Dot(v0, v2);
            float dot11 = Vector3.Dot(v1, v1);
            float dot12 = Vector3.Dot(v1, v2);

            float invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
            coefV = (dot11 * dot02 - dot01 * dot12) * invDenom;
            coefU = (dot00 * dot12 - dot01 * dot02) * invDenom;
            return (coefU >= 0) && (coefV >= 0) && (coefU + coefV < 1);
        }

    }
}
