using UnityEngine;

namespace Splash
{
	/// <summary>
	/// Keeps the main camera's view at the game's aspect ratio whatever the screen's size.
	/// </summary>
	public static class AspectUtility
	{
		private const float wantedAspectRatio = 16f / 9f;
		private static int screenWidth;
		private static int screenHeight;

		public static bool IsSync()
		{
			return Camera.main == null || (Camera.main.aspect == wantedAspectRatio && Screen.width == screenWidth && Screen.height == screenHeight);
		}

		public static void SetCamera()
		{
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			Camera.main.aspect = wantedAspectRatio;
		}
	}
}
