using UnityEngine;

namespace Splash
{
	public static class CameraExtensions
	{
		/// <summary>
		/// Half the width and half the height of the orthographic view, in world units.
		/// </summary>
		public static Vector2 Size(this Camera camera)
		{
			return new Vector2(camera.orthographicSize * camera.aspect, camera.orthographicSize);
		}
	}
}
