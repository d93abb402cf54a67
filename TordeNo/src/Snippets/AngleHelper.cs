using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

using TordeNo;

namespace Snippets
{
    static class AngleHelper
    {
        /// <summary>
        /// Adds or subtracts 2π only once, so input is expected within (-2π, 4π); for example, -π/2
        /// becomes 3π/2.
        /// </summary>
        public static float normalizeAngle_0_2PI(float angle)
        {
            if (angle < 0) angle += MathHelper.TwoPi;
            if (angle >= MathHelper.TwoPi) angle -= MathHelper.TwoPi;
            return angle;
        }

        /// <summary>
        /// Result lies in (-π, π]; for example, 3π/2 becomes -π/2.
        /// </summary>
        public static float normalizeAngle_mPI_PI(float angle)
        {
            angle = normalizeAngle_0_2PI(angle);
            if (angle > MathHelper.Pi) angle -= MathHelper.TwoPi;
            return angle;
        }

        /// <summary>
        /// The sign of rot - tgtRot is flipped when the gap exceeds 180 degrees, so the turn goes
        /// the short way; 350 and 10 give a difference of 340, so the result is false.
        /// </summary>
        public static bool mustRotateRight(float rot, float tgtRot)
        {
            bool res = false;
            rot = MathHelper.ToDegrees(rot);
            tgtRot = MathHelper.ToDegrees(tgtRot);

            float difference = rot - tgtRot;
            if (difference > 0) res = true;
            else res = false;


            if (difference > 180 || difference < -180) res = !res;

            return res;
        }

        /// <summary>
        /// atan2(cross, dot) gives the signed angle from v1 to v2 in (-π, π]; (1,0) to (0,1) gives
        /// +π/2.
        /// </summary>
        public static float getSignedAngleBetweenVector2AsRadians(Vector2 v1, Vector2 v2)
        {
            return (float)Math.Atan2(v1.X * v2.Y - v1.Y * v2.X, v1.X * v2.X + v1.Y * v2.Y);
        }

        public static float getSignedAngleBetweenVector2AsDegrees(Vector2 v1, Vector2 v2)
        {
            return MathHelper.ToDegrees((float)Math.Atan2(v1.X * v2.Y - v1.Y * v2.X, v1.X * v2.X + v1.Y * v2.Y));
        }

        // Rota el vector "center-v" alrededor de center.
        public static Vector2 rotate2DAngleAroundCenter(Vector2 v, Vector2 center, float angle)
        {
            // Shifts to the origin, rotates, then shifts back; this order is needed for the
            // rotation to be about center.
            v -= center;
            v = rotate2DAngle(v, angle);
            v += center;
            return v;
        }

        // Rota el Vector2 (x,y) alrededor del (0,0) en sentido
        // CONTRARIO a las agujas del reloj, también en XNA, que
        // sigue la convención de "y" crece hacia abajo y
        // los ángulos se miden en sentido contrario a las agujas del reloj.
        public static Vector2 rotate2DAngle(Vector2 v, float angle)
        {
            // http://en.wikipedia.org/wiki/Rotation_matrix#In_two_dimensions
            Vector2 res = new Vector2
            {
                X = (float)(v.X * Math.Cos(angle) + v.Y * Math.Sin(angle) ),
                Y = (float)(v.Y * Math.Cos(angle) - v.X * Math.Sin(angle) )
            };

            return res;
        }
        /*El complejo equivalente


          x' = x * cosH + y * sinH
          y' = y * cosH - x * sinH
        
 
        sea z0 en el plano complejo y rotamos hacia el sentido de las agujas del reloj
        como en XNA el sentido de rotación es, por defecto, en sentido contrario a las agujas del reloj (triginométrico), 
        
        tenemos q
        z0*e-i*H = x0 + y0*i
        */

		// Solo una copia de la anterior, por cuestión de comodidad.
        public static Vector2 rotate2DAngle(float x, float y, float angle)
        {
            return rotate2DAngle( new Vector2(x,y), angle);
        }

        // Devuelve el vector reflejado en el vector wall.
        public static Vector2 reflectVector(Vector2 vector, Vector2 wall)
        {
            // The formula assumes wall is a unit normal; (1,-1) against (0,1) gives (1,1).
            float dot = Vector2.Dot(vector, wall);
            // Utilizamos la fórmula: newVector = -2 * normal * dot(normal, vector) + vector
            // http://stackoverflow.com/questions/573084/how-to-calculate-bounce-angle
            Vector2 reflected = -2 * dot * wall + vector;
            return reflected;
        }
    }
}
