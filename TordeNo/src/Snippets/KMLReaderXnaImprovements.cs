/*
 * Extension methods read XNA vectors, quaternions and matrices stored as binary float arrays in
 * KML trees and readers. Each one fetches the bytes, converts them with Tools.toFloatArray and
 * checks the float count. A tree property that is absent, or has the wrong count, yields the
 * caller's default, or Matrix.Identity for matrices. The reader variants have no default argument
 * and fall back to zero or identity. Component order matches what KMLWriterXnaImprovements writes.
 */
using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class KMLReaderXnaImprovements
	{
		private static Vector3 vec3FromByteArray(byte[] data, Vector3 defaultValue)
		{
			float[] floats = Tools.toFloatArray(data);
			
			if (floats.Length != 3)
				return defaultValue;
			
			return new Vector3(floats[0], floats[1], floats[2]);
		}

		private static Vector2 vec2FromByteArray(byte[] data, Vector2 defaultValue)
		{
			float[] floats = Tools.toFloatArray(data);
			
			if (floats.Length != 2)
				return defaultValue;
			
			return new Vector2(floats[0], floats[1]);
		}
		
		private static Quaternion quatFromByteArray(byte[] data, Quaternion defaultValue)
		{
			float[] floats = Tools.toFloatArray(data);
			
			if (floats.Length != 4)
				return defaultValue;
			
			return new Quaternion(floats[0], floats[1], floats[2], floats[3]);
		}	
		
		/// <summary>
		/// Expects 16 floats filled row by row, M11 to M14 first; any other count yields identity
		/// rather than a partial matrix.
		/// </summary>
		private static Matrix matrixFromByteArray(byte[] data)
		{
			float[] floats = Tools.toFloatArray(data);
			
			if (floats.Length != 16)
				return Matrix.Identity;
			
			Matrix mat = new Matrix();
			
			mat.M11 = floats[0];
			mat.M12 = floats[1];
			mat.M13 = floats[2];
			mat.M14 = floats[3];

			mat.M21 = floats[4];
			mat.M22 = floats[5];
			mat.M23 = floats[6];
			mat.M24 = floats[7];

			mat.M31 = floats[8];
			mat.M32 = floats[9];
			mat.M33 = floats[10];
			mat.M34 = floats[11];
			
			mat.M41 = floats[12];
			mat.M42 = floats[13];
			mat.M43 = floats[14];
			mat.M44 = floats[15];
			
			return mat;
		}		
		
		public static Vector3 getVector3(this KMLTree tree, String propName, Vector3 defaultValue)
		{
			byte[] data = tree.getBytes(propName);
			
			if (data == null)
				return defaultValue;
			
			return vec3FromByteArray(data, defaultValue);
		}
		
		public static Vector2 getVector2(this KMLTree tree, String propName, Vector2 defaultValue)
		{
			byte[] data = tree.getBytes(propName);
			
			if (data == null)
				return defaultValue;
			
			return vec2FromByteArray(data, defaultValue);
		}
		
		public static Quaternion getQuaternion(this KMLTree tree, String propName, Quaternion defaultValue)
		{
			byte[] data = tree.getBytes(propName);
			
			if (data == null)
				return defaultValue;
			
			return quatFromByteArray(data, defaultValue);
		}
		
		public static Matrix getMatrix(this KMLTree tree, String propName)
		{
			byte[] data = tree.getBytes(propName);

			if (data == null)
				return Matrix.Identity;

			return matrixFromByteArray(data);
		}
		
		/// <summary>
		/// A payload that is not exactly two floats reads as Vector2.Zero.
		/// </summary>
		public static Vector2 readVector2(this KMLReader reader)
		{
			byte[] data = reader.readBinaryData();
			return vec2FromByteArray(data, Vector2.Zero);
		}
		
		public static Vector3 readVector3(this KMLReader reader)
		{
			byte[] data = reader.readBinaryData();
			return vec3FromByteArray(data, Vector3.Zero);
		}	
		
		public static Matrix readMatrix(this KMLReader reader)
		{
			byte[] data = reader.readBinaryData();
			return matrixFromByteArray(data);
		}	
	}
}
