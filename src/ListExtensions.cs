/*
 * Picks a uniformly random element, since the int Range excludes its upper bound Count.
 */
using System.Collections.Generic;

namespace Splash
{
	public static class ListExtensions
	{
		public static T random<T>(this IList<T> list)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
	}
}
