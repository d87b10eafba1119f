// Stands in for UnityEngine.Application, Screen, Resolution, QualitySettings and Debug.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Unlike Unity, which closes the running player, this stub only sets a flag and prints a
		/// line, so the caller keeps running.
		/// </summary>
		public static void Quit()
		{
			StandIn.QuitRequested = true;
			StandIn.Print("[quit]");
		}

		// The data folder: $SPLASH_DATA_DIR, else ~/.splash.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("SPLASH_DATA_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".splash") : dir;
			}
		}

		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>
		/// Fixed at true here; Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		static readonly (int w, int h)[] sizes = { (1280, 720), (1366, 768), (1600, 900), (1920, 1080) };

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static Resolution[] resolutions
		{
			get { return Array.ConvertAll(sizes, s => new Resolution { width = s.w, height = s.h, refreshRate = 60 }); }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset() => SetResolution(1920, 1080, true);
	}

	public static class QualitySettings
	{
		static int level = 5;

		public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static int vSyncCount { get; set; } = 1;
		public static int GetQualityLevel() => level;

		public static void SetQualityLevel(int index)
		{
			level = Math.Clamp(index, 0, names.Length - 1);
		}

		internal static void Reset()
		{
			level = 5;
			vSyncCount = 1;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;

		public static void Log(object message) => StandIn.Print("[log] " + Text(message));
		public static void LogWarning(object message) => StandIn.Print("[warn] " + Text(message));
		public static void LogError(object message) => StandIn.Print("[error] " + Text(message));

		static string Text(object message) => message == null ? "Null" : message.ToString();
	}
}
