/*
 * Stores XNA vectors, quaternions and matrices under a key as binary float arrays. The order is X,
 * Y, Z, W for vectors and quaternions, and row by row for matrices.
 */
using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class KMLWriterXnaImprovements
	{
		public static void writeProperty(this KMLWriter writer, String key, Vector2 vect)
		{
			float[] values = new float[] {vect.X, vect.Y};
			writer.writeBinaryProperty(key, values);
		}
		
		public static void writeProperty(this KMLWriter writer, String key, Vector3 vect)
		{
			float[] values = new float[] {vect.X, vect.Y, vect.Z};
			writer.writeBinaryProperty(key, values);				
		}

		public static void writeProperty(this KMLWriter writer, String key, Quaternion quat)
		{
			float[] values = new float[] { quat.X, quat.Y, quat.Z, quat.W };
			writer.writeBinaryProperty(key, values);
		}
		
		/// <summary>
		/// Written row by row, M11 to M44, the same order the reader's matrix conversion expects,
		/// so a stored matrix reads back unchanged.
		/// </summary>
		public static void writeProperty(this KMLWriter writer, String key, Matrix mat)
		{
			float[] values = new float[16];
			
			values[0] = mat.M11;
			values[1] = mat.M12;
			values[2] = mat.M13;
			values[3] = mat.M14;
			
			values[4] = mat.M21;
			values[5] = mat.M22;
			values[6] = mat.M23;
			values[7] = mat.M24;
			
			values[8] = mat.M31;
			values[9] = mat.M32;
			values[10] = mat.M33;
			values[11] = mat.M34;
			
			values[12] = mat.M41;
			values[13] = mat.M42;
			values[14] = mat.M43;
			values[15] = mat.M44;
			
			writer.writeBinaryProperty(key, values);
		}				
	}
}
