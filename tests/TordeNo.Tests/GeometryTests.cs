/*
 * Checks the numeric results of the rotation, ray distance and spring easing helpers.
 */
using Microsoft.Xna.Framework;
using Snippets;
using Xunit;

namespace TordeNo.Tests
{
	public class GeometryTests
	{
		[Fact]
		public void RotationRayDistanceAndSpringKeepTheirGeometricValues()
		{
			Assert.Equal(new Vector2(1, 2), AngleHelper.rotate2DAngle(new Vector2(1, 2), 0));
			// The point (2,1), turned a quarter turn around (1,1), lands on (1,0).
			Vector2 turned = AngleHelper.rotate2DAngleAroundCenter(new Vector2(2, 1), new Vector2(1, 1), MathHelper.PiOver2);
			Assert.Equal(1, turned.X, 4);
			Assert.Equal(0, turned.Y, 4);

			Ray ray = new Ray(Vector3.Zero, new Vector3(2, 0, 0));
			// The ray's direction is not of unit length, yet (4,3) still comes out 3 away from it.
			Assert.Equal(3, Geom.pointRayDistance(new Vector3(4, 3, 0), ray).Value, 4);

			Assert.Equal(1, InterpolatorFunc.spring(1), 2);
			Assert.InRange(InterpolatorFunc.spring(0.35f), 0, 1);
		}
	}
}
