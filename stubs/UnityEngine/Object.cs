// Stands in for UnityEngine.Object: the base of what the engine owns; a destroyed object equals null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		static bool Dead(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = Dead(a), bn = Dead(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !Dead(o);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			if (Dead(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g)
				return Clone(g, new Dictionary<Object, Object>()) as T;
			if (original is Component c)
			{
				var map = new Dictionary<Object, Object>();
				Clone(c.gameObject, map);
				return (T)map[c];
			}
			// This copies field values only, so arrays, lists and [Serializable] objects stay
			// shared with the original; Unity's Instantiate gives the copy its own serialized
			// data.
			Object copy = (Object)original.MemberwiseClone();
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject so)
				Engine.scriptables.Add(so);
			return (T)copy;
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			Engine.Destroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (Dead(go))
				return;
			if (go.transform.parent != null)
				StandIn.Print("[warn] DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else
				go.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || go.IsAsset || !go.activeInHierarchy)
					continue;
				if (go is T tg)
					found.Add(tg);
				foreach (Component c in go.components)
					if (c is T t && !c.destroyed)
						found.Add(t);
			}
			foreach (ScriptableObject so in Engine.scriptables)
				if (so is T t && !so.destroyed)
					found.Add(t);
			return found.ToArray();
		}

		// Instantiate: copies the hierarchy, then the serialized fields, pointing references inside it at the copies.
		static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
		{
			var made = new List<MonoBehaviour>();
			GameObject root = CloneTree(src, null, map, made);
			root.name = src.name + "(Clone)";
			root.transform.SetWorld(src.transform.position, src.transform.WorldRot(), src.transform.localScale);
			foreach (var pair in map)
				if (pair.Key is Component sc && !(sc is Transform))
					CopyFields(sc, pair.Value, map, 0);
			Engine.Awaken(made);
			return root;
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<MonoBehaviour> made)
		{
			var go = new GameObject(src.name);
			go.SetActiveFlag(src.activeSelf);
			go.layer = src.layer;
			go.tag = src.tag;
			if (src.transform is RectTransform)
				go.MakeRect();
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform);
			if (parent != null)
				go.transform.Attach(parent.transform);
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				Component copy = Engine.Attach(go, c.GetType());
				map[c] = copy;
				if (copy is MonoBehaviour mb)
					made.Add(mb);
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, go, map, made);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
				return cached;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour))
					continue;
				bool engine = t.Assembly == engineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType, 0))
						continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						list.Add(f);
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		// The field types the engine stores with an object: plain values, engine structs, objects, [Serializable] types, arrays and lists of them.
		static bool Serializable(Type t, int depth)
		{
			// Decimal counts as stored here, though Unity's serializer does not store decimal
			// fields.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsValueType && t.Assembly == engineAssembly)
				return true;
			if (depth == 0 && t.IsArray && t.GetArrayRank() == 1)
				return Serializable(t.GetElementType(), 1);
			if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0], 1);
			if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Remap(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				// A null stays null in the copy; Unity's serializer gives a null serialized array,
				// list or [Serializable] class field an empty instance instead.
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object copy) ? copy : o;
				case string _:
					return value;
				case Array a:
					Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
						arr.SetValue(Remap(a.GetValue(i), map, depth), i);
					return arr;
				case IList list when value.GetType().IsGenericType:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
						newList.Add(Remap(item, map, depth));
					return newList;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t.Assembly == engineAssembly || depth > 7)
				return value;
			// A [Serializable] class or struct of the game's is stored by value, as the engine does.
			object clone = memberwiseClone.Invoke(value, null);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, Remap(f.GetValue(src), map, depth));
		}
	}
}
