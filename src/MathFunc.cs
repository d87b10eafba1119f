using UnityEngine;

namespace Splash
{
	public static class MathFunc
	{
		/// <summary>
		/// Eases t from 0 to 1, fast at first and slowing down; k = 1 is linear, a larger k eases more.
		/// </summary>
		public static float Grow(float t, float k)
		{
			return 1f - Mathf.Pow(1f - t, k);
		}
	}
}
