// Stands in for what the engine's editor and player do around the scripts: scenes, prefabs, the frame loop, output and input state.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class StandIn
	{
		// ---- scenes and prefabs ----

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		internal static bool HasScene(string name) => name != null && scenes.ContainsKey(name);
		internal static Action Builder(string name) => scenes[name];

		public static string ActiveScene { get; internal set; }

		public static GameObject MakePrefab(GameObject go)
		{
			go.asset = true;
			return go;
		}

		// ---- the player loop ----

		public static void Frame()
		{
			Engine.Frame();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++)
				Engine.Frame();
		}

		/// <summary>The project setting that runs a script type's messages before (negative) or after (positive) the others.</summary>
		public static void SetExecutionOrder(Type script, int order) => Engine.executionOrder[script] = order;

		/// <summary>Adds an asset that Resources.Load(path) hands back, as the project's asset folders would.</summary>
		public static void AddResource(string path, Object asset) => Resources.assets[path] = asset;

		public static bool QuitRequested { get; internal set; }
		public static int FrameCount => Time.frames;

		public static void Reset()
		{
			Engine.Reset();
			Random.InitState(12345);
			ActiveScene = null;
			QuitRequested = false;
			held.Clear();
			last.Clear();
			down.Clear();
			up.Clear();
			typed = typedNext = "";
			mouse = Vector3.zero;
			for (int i = 1; i < pads.Length; i++)
				pads[i] = true;
			Physics2D.gravity = new Vector2(0f, -9.81f);
			PlayerPrefs.Unload();
			Screen.Reset();
			QualitySettings.Reset();
		}

		// ---- output ----

		public static TextWriter Output { get; set; } = Console.Out;

		public static void Print(string line)
		{
			Output.WriteLine(line);
		}

		// ---- input ----

		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> last = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> up = new HashSet<string>();
		static string typed = "", typedNext = "";
		static readonly bool[] pads = { false, true, true, true, true };
		static Vector3 mouse;

		public static void Hold(string control) => held.Add(control);
		public static void Release(string control) => held.Remove(control);
		public static bool IsHeld(string control) => held.Contains(control);
		public static bool WasPressed(string control) => down.Contains(control);
		public static bool WasReleased(string control) => up.Contains(control);

		public static void Type(string chars)
		{
			typedNext += chars;
		}

		internal static string Typed => typed;

		/// <summary>Puts the mouse at a screen position in pixels, where it stays until moved again.</summary>
		public static void SetMouse(float x, float y) => mouse = new Vector3(x, y, 0f);
		internal static Vector3 Mouse => mouse;

		public static void SetPad(int pad, bool attached)
		{
			if (pad < 1 || pad >= pads.Length || pads[pad] == attached)
				return;
			pads[pad] = attached;
			PadChanged?.Invoke(pad, attached);
		}

		public static bool IsPadAttached(int pad) => pad >= 1 && pad < pads.Length && pads[pad];

		public static event Action<int, bool> PadChanged;

		public static float Axis(string axisName)
		{
			return (IsHeld(axisName + "+") ? 1f : 0f) - (IsHeld(axisName + "-") ? 1f : 0f);
		}

		// What went down or up since the last frame, and the characters typed for this one.
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (string c in held)
				if (!last.Contains(c))
					down.Add(c);
			foreach (string c in last)
				if (!held.Contains(c))
					up.Add(c);
			last.Clear();
			last.UnionWith(held);
			typed = typedNext;
			typedNext = "";
		}
	}
}
