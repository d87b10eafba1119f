// Stands in for UnityEngine.GameObject: a named, tagged, layered holder of components in the transform hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform tr;
		bool active = true;
		internal bool asset, keep;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			Engine.objects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => active;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parent)
					if (!t.gameObject.active)
						return false;
				return true;
			}
		}

		internal bool IsAsset
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parent)
					if (t.gameObject.asset)
						return true;
				return false;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			Engine.Refresh(this);
		}

		internal void SetActiveFlag(bool value)
		{
			active = value;
		}

		// A UI object carries a RectTransform in place of its Transform.
		internal void MakeRect()
		{
			if (tr is RectTransform)
				return;
			var r = new RectTransform();
			r.go = this;
			r.TakeOver(tr);
			tr.destroyed = true;
			components[0] = r;
			tr = r;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
				return tr;
			if (type == typeof(RectTransform))
			{
				MakeRect();
				return tr;
			}
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
				if (req.m_Type0 != null && !req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			Component c = Engine.Attach(this, type);
			if (c is MonoBehaviour mb)
				Engine.Awaken(new List<MonoBehaviour> { mb });
			return c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			foreach (Component c in GetComponentsInChildren(typeof(Component), includeInactive))
				if (c is T t)
					return t;
			return default(T);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			if (includeInactive || activeInHierarchy)
				Collect(this, type, includeInactive, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(Component), includeInactive))
				if (c is T t)
					found.Add(t);
			return found.ToArray();
		}

		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			foreach (Component c in go.components)
				if (type.IsInstanceOfType(c))
					found.Add(c);
			foreach (Transform child in go.tr.children)
				if (includeInactive || child.gameObject.active)
					Collect(child.gameObject, type, includeInactive, found);
		}

		// Finds an active object by name, or by path ("Root/Child") from a root object.
		public static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || go.name != first || !go.activeInHierarchy || go.IsAsset)
					continue;
				if (slash < 0)
				{
					if (name.StartsWith("/") && go.tr.parent != null)
						continue;
					return go;
				}
				if (go.tr.parent != null)
					continue;
				Transform t = go.tr.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		// Calls the named method on every enabled MonoBehaviour of this object, whatever its access.
		public void SendMessage(string methodName, object value = null)
		{
			// A message that no behaviour takes passes silently here, whereas Unity's default
			// RequireReceiver option logs an error.
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !mb.enabled || mb.destroyed)
					continue;
				MethodInfo m = Engine.MessageWithArg(mb.GetType(), methodName, value?.GetType());
				if (m != null)
					Engine.Invoke(m, mb, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}
}
