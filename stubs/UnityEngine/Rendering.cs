// Stands in for the engine's renderers, camera, light, animator, audio, text mesh, particles and art assets: they hold data and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mat;
		[NonSerialized] bool ownMaterial;
		bool sized;
		Vector3 size;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		// Reading the material gives this renderer its own copy, as the engine does.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					mat = mat != null ? new Material(mat) : new Material();
					ownMaterial = true;
				}
				return mat;
			}
			set
			{
				mat = value;
				ownMaterial = true;
			}
		}

		// Centred on the object; a unit box scaled with it unless a size was set.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, sized ? size : Abs(DefaultSize())); }
			set
			{
				size = value.size;
				sized = true;
			}
		}

		internal virtual Vector3 DefaultSize() => transform.lossyScale;

		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Vector3 DefaultSize() => sprite != null ? Vector3.Scale(sprite.bounds.size, transform.lossyScale) : base.DefaultSize();
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class TrailRenderer : Renderer
	{
		public void Clear()
		{
		}
	}

	public class ParticleSystem : Component
	{
		bool playing = true;

		public bool isPlaying => playing && gameObject.activeInHierarchy;
		public bool isStopped => !isPlaying;
		public void Play() => playing = true;
		public void Stop() => playing = false;
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float orthographicSize { get; set; } = 5f;
		public float aspect { get; set; } = 16f / 9f;

		internal override void Added() => cameras.Add(this);
		internal override void Removed() => cameras.Remove(this);

		// The first live enabled camera tagged MainCamera, else the first live enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in cameras)
				{
					if (!c.enabled || c.destroyed || !c.gameObject.activeInHierarchy || c.gameObject.IsAsset)
						continue;
					if (c.gameObject.tag == "MainCamera")
						return c;
					first ??= c;
				}
				return first;
			}
		}

		// An orthographic view: screen pixels to world units around the camera's position.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			float x = (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
			float y = (position.y / Screen.height * 2f - 1f) * orthographicSize;
			return new Vector3(p.x + x, p.y + y, p.z + position.z);
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		string state;

		public void SetInteger(string name, int value) => integers[name] = value;
		public void Play(string stateName) => state = stateName;
	}

	public class AudioSource : Behaviour
	{
		bool playing;

		public void Play() => playing = true;
	}

	public class AudioClip : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Sprite : Object
	{
		// A blank placeholder: a unit square unless the builder sets another size.
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
	}

	public class Material : Object
	{
		// The shader properties: the usual two, and whatever the scene gave it.
		readonly HashSet<string> properties = new HashSet<string> { "_MainTex", "_Color" };
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			properties.UnionWith(source.properties);
			foreach (var pair in source.values)
				values[pair.Key] = pair.Value;
		}

		public bool HasProperty(string name) => properties.Contains(name);
		public void SetTexture(string name, Texture value) => Set(name, value);
		public void SetColor(string name, Color value) => Set(name, value);
		public void SetTextureOffset(string name, Vector2 value) => Set(name + "_ST", value);

		void Set(string key, object value)
		{
			properties.Add(key.EndsWith("_ST") ? key.Substring(0, key.Length - 3) : key);
			values[key] = value;
		}
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = (Vector3[])value.Clone(); }
		}

		public void RecalculateBounds()
		{
		}
	}

	public class MeshFilter : Component
	{
		Mesh m;

		public Mesh mesh => m ??= new Mesh();
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public class TextMesh : Component
	{
		string _text = "";

		public float characterSize { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public int fontSize { get; set; }

		public string text
		{
			get { return _text; }
			set { _text = Shown.Set(this, _text, value); }
		}
	}

	// Prints a text that changes where it can be seen: "[text] Path/To/Object: the text".
	internal static class Shown
	{
		internal static string Set(Component c, string old, string value)
		{
			if (value != old && c.gameObject != null && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset && !c.destroyed)
				StandIn.Print("[text] " + Path(c.transform) + ": " + (value ?? "").Replace("\r", "").Replace("\n", "\\n"));
			return value;
		}

		static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
