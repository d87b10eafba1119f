// Stands in for the engine's script attributes and for Resources (blank placeholders by name).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	public static class Resources
	{
		internal static readonly System.Collections.Generic.Dictionary<string, Object> assets = new System.Collections.Generic.Dictionary<string, Object>();

		// The assets the start adds come back as added; other art and data assets as blank
		// placeholders; scene objects cannot be loaded.
		public static T Load<T>(string path) where T : Object
		{
			if (assets.TryGetValue(path, out Object added) && added is T found)
				return found;
			if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
				return (T)(Object)ScriptableObject.CreateInstance(typeof(T));
			if (typeof(GameObject).IsAssignableFrom(typeof(T)) || typeof(Component).IsAssignableFrom(typeof(T)) || typeof(T).IsAbstract)
				return null;
			T asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = path.Substring(path.LastIndexOf('/') + 1);
			return asset;
		}
	}
}
