// Stands in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

		// Hooks for engine components that keep their own registries.
		internal virtual void Added()
		{
		}

		internal virtual void Removed()
		{
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				if (this is MonoBehaviour mb)
					Engine.Reconcile(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake ran; on: OnEnable ran without OnDisable since; started: Start ran; deferred: waits for the scene builder.
		internal bool awoken, on, started, deferred;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				StandIn.Print("[error] Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			Engine.Step(co);
			return co;
		}

		internal void StopAll()
		{
			foreach (Coroutine co in Engine.coroutines)
				if (co.owner == this)
					co.done = true;
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Pending(this, methodName, Time.timeD + time));
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.scriptables.Add(so);
			Engine.Call(so, "Awake");
			Engine.Call(so, "OnEnable");
			return so;
		}
	}
}
