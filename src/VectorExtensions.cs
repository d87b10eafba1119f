/*
 * Returns copies of a Vector2 or Vector3 with one component replaced, offset or scaled, or with
 * all three multiplied pairwise; the receiver is a struct passed by value, so it is never changed.
 */
using UnityEngine;

namespace Splash
{
	public static class VectorExtensions
	{
		public static Vector3 withX(this Vector3 v, float x)
		{
			return new Vector3(x, v.y, v.z);
		}

		public static Vector3 withY(this Vector3 v, float y)
		{
			return new Vector3(v.x, y, v.z);
		}

		public static Vector3 withZ(this Vector3 v, float z)
		{
			return new Vector3(v.x, v.y, z);
		}

		public static Vector3 plusY(this Vector3 v, float y)
		{
			return new Vector3(v.x, v.y + y, v.z);
		}

		public static Vector3 plusZ(this Vector3 v, float z)
		{
			return new Vector3(v.x, v.y, v.z + z);
		}

		public static Vector3 timesX(this Vector3 v, float x)
		{
			return new Vector3(v.x * x, v.y, v.z);
		}

		public static Vector3 timesY(this Vector3 v, float y)
		{
			return new Vector3(v.x, v.y * y, v.z);
		}

		/// <summary>
		/// Pairwise product, e.g. (2, 3, 4) times (1, 0, -1) gives (2, 0, -4).
		/// </summary>
		public static Vector3 times(this Vector3 v, Vector3 w)
		{
			return new Vector3(v.x * w.x, v.y * w.y, v.z * w.z);
		}

		/// <summary>
		/// Drops z: (1, 2, 5) becomes (1, 2).
		/// </summary>
		public static Vector2 to2(this Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static Vector2 withX(this Vector2 v, float x)
		{
			return new Vector2(x, v.y);
		}

		public static Vector2 timesY(this Vector2 v, float y)
		{
			return new Vector2(v.x, v.y * y);
		}
	}
}
