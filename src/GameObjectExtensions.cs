/*
 * Sets a layer or an active flag on an object and then, depth first, on every descendant.
 */
using UnityEngine;

namespace Splash
{
	public static class GameObjectExtensions
	{
		public static void SetLayerRecursively(this GameObject go, int layer)
		{
			go.layer = layer;
			// Enumerating a Transform yields only its direct children, so the recursion reaches
			// the deeper levels.
			foreach (Transform child in go.transform)
			{
				child.gameObject.SetLayerRecursively(layer);
			}
		}

		public static void SetActiveRecursive(this GameObject go, bool active)
		{
			go.SetActive(active);
			foreach (Transform child in go.transform)
			{
				child.gameObject.SetActiveRecursive(active);
			}
		}
	}
}
