// Stands in for the engine's player loop (messages, coroutines, Invoke, destruction, scene loading), Time and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Each frame moves game time on by exactly this much times timeScale in this stub. Unity
		/// instead sets a frame's deltaTime from how long the frame really took.
		/// </summary>
		internal const double Frame = 1.0 / 60.0;
		// Real time runs at a display's 59.94 Hz: a wall clock is never in exact step with the
		// frames, and on an exact one the arcade's 3 s phase-2 timer stops exactly on its 1.5 s
		// middle, where neither of its halves runs and the big boss comes in with no life.
		internal const double RealFrame = 1.0 / 59.94;
		internal static double timeD, fixedTimeD, realD;
		internal static float frameDelta;
		internal static int frames;

		public static float deltaTime => Engine.inFixed ? fixedDeltaTime : frameDelta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time => (float)(Engine.inFixed ? fixedTimeD : timeD);
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// Here unscaledDeltaTime is always one nominal 1/60 s frame, or 0 before the first frame.
		/// Unity instead reports the measured real time of the last frame.
		/// </summary>
		public static float unscaledDeltaTime => frames > 0 ? (float)Frame : 0f;
		public static float realtimeSinceStartup => (float)realD;

		internal static void Reset()
		{
			timeD = fixedTimeD = realD = 0;
			frameDelta = 0f;
			frames = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSecondsRealtime(float time)
		{
			seconds = time;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Time, Realtime, Fixed, EndOfFrame, Operation, Child }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal Wait wait;
		internal double until;
		internal int mark;
		internal AsyncOperation operation;
		internal Coroutine child;
		internal List<Coroutine> waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		internal bool sync;

		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>();
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
		internal static bool inFrame, inFixed;
		static int building, fixedSteps;
		static double accumulator;

		internal readonly struct Pending
		{
			public readonly MonoBehaviour owner;
			public readonly string method;
			public readonly double due;

			public Pending(MonoBehaviour owner, string method, double due)
			{
				this.owner = owner;
				this.method = method;
				this.due = due;
			}
		}

		// ---- the frame ----

		internal static void Frame()
		{
			inFrame = true;
			try
			{
				StandIn.BeginFrame();
				Time.frames++;
				Time.realD += Time.RealFrame;
				double dt = Time.Frame * Time.timeScale;
				Time.frameDelta = (float)dt;
				Time.timeD += dt;
				accumulator += dt;
				double step = Time.fixedDeltaTime;
				while (step > 0 && accumulator >= step - 1e-9)
				{
					accumulator -= step;
					Time.fixedTimeD += step;
					inFixed = true;
					RunStarts();
					Pass("FixedUpdate");
					Physics2D.Simulate((float)step);
					fixedSteps++;
					Resume(Coroutine.Wait.Fixed);
					inFixed = false;
				}
				RunStarts();
				Pass("Update");
				RunInvokes();
				Resume(Coroutine.Wait.Frame);
				Pass("LateUpdate");
				Resume(Coroutine.Wait.EndOfFrame);
				RunDestroys();
				RunSceneOps();
			}
			finally
			{
				inFrame = false;
				inFixed = false;
			}
		}

		static void RunStarts()
		{
			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (!mb.on || mb.started || mb.destroyed)
						continue;
					mb.started = true;
					any = true;
					Call(mb, "Start");
				}
				if (!any)
					break;
			}
		}

		// The project's script execution order: scripts of a type (or of a type derived from it) with
		// a lower number run first; the others keep their creation order at 0.
		internal static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();

		static int Order(MonoBehaviour mb)
		{
			for (Type t = mb.GetType(); t != null; t = t.BaseType)
				if (executionOrder.TryGetValue(t, out int order))
					return order;
			return 0;
		}

		static void Pass(string message)
		{
			behaviours.RemoveAll(b => b.destroyed);
			// As in the engine, a behaviour switched on during a pass gets its message from the next pass.
			IEnumerable<MonoBehaviour> ordered = behaviours.Where(b => b.on && b.started);
			ordered = executionOrder.Count == 0 ? ordered.ToArray() : ordered.OrderBy(Order).ToArray();
			foreach (MonoBehaviour mb in ordered)
				if (mb.on && mb.started && !mb.destroyed)
					Call(mb, message);
		}

		static void RunInvokes()
		{
			foreach (Pending p in invokes.ToArray())
			{
				if (p.due > Time.timeD + 1e-9)
					continue;
				invokes.Remove(p);
				if (p.owner.destroyed)
					continue;
				MethodInfo m = Message(p.owner.GetType(), p.method);
				if (m == null)
					StandIn.Print("[error] Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
				else
					Invoke(m, p.owner, null);
			}
		}

		// ---- components' lives ----

		internal static Component Attach(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			c.Added();
			if (c is MonoBehaviour mb)
			{
				mb.deferred = true;
				behaviours.Add(mb);
			}
			return c;
		}

		// New behaviours wake now, or when the scene builder has finished.
		internal static void Awaken(List<MonoBehaviour> made)
		{
			if (building > 0)
			{
				deferred.AddRange(made);
				return;
			}
			foreach (MonoBehaviour mb in made)
				mb.deferred = false;
			foreach (MonoBehaviour mb in made)
				Reconcile(mb);
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's state.
		internal static void Reconcile(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.deferred || mb.gameObject.IsAsset)
				return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed)
					return;
				active = mb.gameObject.activeInHierarchy;
			}
			bool want = active && mb.enabledFlag && mb.awoken;
			if (want && !mb.on)
			{
				mb.on = true;
				Call(mb, "OnEnable");
			}
			else if (!want && mb.on)
			{
				mb.on = false;
				Call(mb, "OnDisable");
			}
			if (!active)
				mb.StopAll();
		}

		internal static void Refresh(GameObject go)
		{
			foreach (MonoBehaviour mb in Behaviours(Tree(go)))
				Reconcile(mb);
		}

		static List<GameObject> Tree(GameObject go)
		{
			var list = new List<GameObject> { go };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].transform.children)
					list.Add(c.gameObject);
			return list;
		}

		static List<MonoBehaviour> Behaviours(List<GameObject> gos)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject g in gos)
				foreach (Component c in g.components)
					if (c is MonoBehaviour mb)
						list.Add(mb);
			return list;
		}

		// ---- destruction ----

		internal static void Destroy(Object obj, float delay)
		{
			if ((object)obj == null || obj.destroyed)
				return;
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null && go.IsAsset)
			{
				StandIn.Print("[error] Destroying assets is not permitted to avoid data loss.");
				return;
			}
			destroys.Add((obj, Time.timeD + delay));
		}

		static void RunDestroys()
		{
			for (int round = 0; round < 100; round++)
			{
				var due = new List<Object>();
				destroys.RemoveAll(d =>
				{
					if (d.due > Time.timeD + 1e-9)
						return false;
					due.Add(d.obj);
					return true;
				});
				if (due.Count == 0)
					break;
				foreach (Object o in due)
					DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed)
				return;
			switch (o)
			{
				case GameObject g:
					DestroyTree(g);
					break;
				case Transform _:
					StandIn.Print("[error] Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component c:
					if (c is MonoBehaviour mb)
						Bury(new List<MonoBehaviour> { mb });
					c.gameObject.components.Remove(c);
					c.destroyed = true;
					c.Removed();
					break;
				case ScriptableObject so:
					Call(so, "OnDisable");
					Call(so, "OnDestroy");
					so.destroyed = true;
					scriptables.Remove(so);
					break;
				default:
					o.destroyed = true;
					break;
			}
		}

		static void DestroyTree(GameObject root)
		{
			List<GameObject> gos = Tree(root);
			Bury(Behaviours(gos));
			root.transform.Attach(null);
			foreach (GameObject g in gos)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
				{
					c.destroyed = true;
					c.Removed();
				}
			}
		}

		static void Bury(List<MonoBehaviour> mbs)
		{
			foreach (MonoBehaviour mb in mbs)
				if (mb.on)
				{
					mb.on = false;
					Call(mb, "OnDisable");
				}
			foreach (MonoBehaviour mb in mbs)
			{
				if (mb.awoken)
					Call(mb, "OnDestroy");
				mb.StopAll();
			}
		}

		// ---- scenes ----

		internal static void RequestScene(AsyncOperation op)
		{
			// A synchronous load asked for outside a frame runs at once in this stub. Unity's
			// SceneManager.LoadScene does not finish until the next frame.
			if (op.sync && !inFrame)
				LoadScene(op);
			else
				sceneOps.Add(op);
		}

		static void RunSceneOps()
		{
			foreach (AsyncOperation op in sceneOps.ToArray())
				if (op.sync)
				{
					sceneOps.Remove(op);
					LoadScene(op);
				}
			while (sceneOps.Count > 0)
			{
				AsyncOperation op = sceneOps[0];
				op.progress = 0.9f;
				if (!op.allowSceneActivation)
					break;
				sceneOps.RemoveAt(0);
				LoadScene(op);
			}
		}

		static void LoadScene(AsyncOperation op)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.asset && !go.keep)
					DestroyTree(go);
			objects.RemoveAll(g => g.destroyed);
			StandIn.ActiveScene = op.scene;
			StandIn.Print("[scene] " + op.scene);
			op.progress = 1f;
			op.isDone = true;
			building++;
			try
			{
				StandIn.Builder(op.scene)();
			}
			finally
			{
				if (--building == 0)
				{
					List<MonoBehaviour> wake = new List<MonoBehaviour>(deferred);
					deferred.Clear();
					Awaken(wake);
				}
			}
			RunDestroys();
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null)
					DestroyTree(go);
			foreach (ScriptableObject so in scriptables.ToArray())
				DestroyNow(so);
			objects.Clear();
			behaviours.Clear();
			scriptables.Clear();
			coroutines.Clear();
			invokes.Clear();
			sceneOps.Clear();
			deferred.Clear();
			destroys.Clear();
			building = fixedSteps = 0;
			accumulator = 0;
			Time.Reset();
		}

		// ---- coroutines ----

		internal static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Report(e);
				more = false;
			}
			if (!more || co.done)
			{
				Finish(co);
				return;
			}
			object y = co.routine.Current;
			co.mark = Time.frames;
			co.child = null;
			co.operation = null;
			switch (y)
			{
				case WaitForSeconds w:
					co.wait = Coroutine.Wait.Time;
					co.until = Time.timeD + w.seconds;
					break;
				case WaitForSecondsRealtime r:
					co.wait = Coroutine.Wait.Realtime;
					co.until = Time.realD + r.seconds;
					break;
				case WaitForFixedUpdate _:
					co.wait = Coroutine.Wait.Fixed;
					co.mark = fixedSteps;
					break;
				case WaitForEndOfFrame _:
					co.wait = Coroutine.Wait.EndOfFrame;
					break;
				case AsyncOperation op:
					co.wait = Coroutine.Wait.Operation;
					co.operation = op;
					break;
				case Coroutine c when !c.done:
					co.wait = Coroutine.Wait.Child;
					co.child = c;
					(c.waiters ??= new List<Coroutine>()).Add(co);
					break;
				case IEnumerator e:
					var nested = new Coroutine(co.owner, e);
					coroutines.Add(nested);
					co.wait = Coroutine.Wait.Child;
					co.child = nested;
					nested.waiters = new List<Coroutine> { co };
					Step(nested);
					break;
				default:
					co.wait = Coroutine.Wait.Frame;
					break;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			if (co.waiters == null)
				return;
			foreach (Coroutine w in co.waiters)
				if (!w.done && w.child == co)
					Step(w);
		}

		static void Resume(Coroutine.Wait phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (Ready(co, phase))
					Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine co, Coroutine.Wait phase)
		{
			switch (co.wait)
			{
				case Coroutine.Wait.Fixed:
					return phase == Coroutine.Wait.Fixed && fixedSteps > co.mark;
				case Coroutine.Wait.EndOfFrame:
					return phase == Coroutine.Wait.EndOfFrame;
				case Coroutine.Wait.Child:
					return false;
			}
			if (phase != Coroutine.Wait.Frame || Time.frames <= co.mark)
				return false;
			switch (co.wait)
			{
				case Coroutine.Wait.Time:
					return Time.timeD + 1e-9 >= co.until;
				case Coroutine.Wait.Realtime:
					return Time.realD + 1e-9 >= co.until;
				case Coroutine.Wait.Operation:
					return co.operation.isDone;
				default:
					return true;
			}
		}

		// ---- calling scripts by name ----

		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> withArg = new Dictionary<(Type, string, Type), MethodInfo>();
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Message(Type type, string name)
		{
			if (messages.TryGetValue((type, name), out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethod(name, Any, null, Type.EmptyTypes, null);
			return messages[(type, name)] = m;
		}

		// A method taking one argument the value fits, else one taking none.
		internal static MethodInfo MessageWithArg(Type type, string name, Type argType)
		{
			if (withArg.TryGetValue((type, name, argType), out MethodInfo found))
				return found;
			MethodInfo none = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Any))
				{
					if (m.Name != name)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType)))
					{
						found = m;
						break;
					}
					if (ps.Length == 0 && none == null)
						none = m;
				}
			return withArg[(type, name, argType)] = found ?? none;
		}

		internal static void Call(object target, string name)
		{
			MethodInfo m = Message(target.GetType(), name);
			if (m != null)
				Invoke(m, target, null);
		}

		internal static void Invoke(MethodInfo m, object target, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Report(e);
				return;
			}
			if (result is IEnumerator routine && target is MonoBehaviour mb)
				mb.StartCoroutine(routine);
		}

		// Prints a script's exception as the engine's console does, naming the game method it came from.
		internal static void Report(Exception e)
		{
			MethodBase site = null;
			foreach (StackFrame f in new StackTrace(e, false).GetFrames())
			{
				MethodBase m = f.GetMethod();
				Assembly a = m?.DeclaringType?.Assembly;
				if (a == null)
					continue;
				site ??= m;
				if (a != typeof(Engine).Assembly && !a.GetName().Name.StartsWith("System"))
				{
					site = m;
					break;
				}
			}
			string at = "";
			if (site != null)
			{
				Type t = site.DeclaringType;
				string method = site.Name;
				if (t.Name.StartsWith("<") && t.DeclaringType != null)
				{
					method = t.Name.Substring(1, t.Name.IndexOf('>') - 1);
					t = t.DeclaringType;
				}
				string type = t.Name;
				int tick = type.IndexOf('`');
				at = " (at " + (tick < 0 ? type : type.Substring(0, tick)) + "." + method + ")";
			}
			StandIn.Print("[error] " + e.GetType().Name + ": " + e.Message + at);
		}
	}
}
