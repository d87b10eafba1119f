/*
 * Returns a copy of a colour with only its alpha replaced.
 */
using UnityEngine;

namespace Splash
{
	public static class ColorExtensions
	{
		public static Color withAlpha(this Color c, float a)
		{
			return new Color(c.r, c.g, c.b, a);
		}
	}
}
