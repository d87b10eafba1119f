// Stands in for UnityEngine.Transform and RectTransform: position, rotation and scale in a parent/child hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp;
		Rot lr = Rot.identity;
		Vector3 ls = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (ReferenceEquals(p, _parent) || (p != null && p.IsUnder(this)))
				return;
			Vector3 wp = position, ws = lossyScale;
			Rot wr = WorldRot();
			bool wasActive = go.activeInHierarchy;
			Attach(p);
			if (worldPositionStays)
			{
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				SetWorld(wp, wr, new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)));
			}
			if (wasActive != go.activeInHierarchy)
				Engine.Refresh(go);
		}

		internal void Attach(Transform p)
		{
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
		}

		bool IsUnder(Transform t)
		{
			for (Transform k = this; k != null; k = k._parent)
				if (ReferenceEquals(k, t))
					return true;
			return false;
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		// Finds a child by name, or a descendant by path ("Child/Grandchild"); inactive ones too.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		// Counts the moves made through position and localPosition, so physics can tell a body a script moved.
		internal int moves;

		public Vector3 localPosition
		{
			get { return lp; }
			set { lp = value; moves++; }
		}

		public Vector3 position
		{
			get { return _parent == null ? lp : _parent.TransformPoint(lp); }
			set { lp = _parent == null ? value : _parent.InverseTransformPoint(value); moves++; }
		}

		public Vector3 localScale
		{
			get { return ls; }
			set { ls = value; }
		}

		/// <summary>
		/// This stub multiplies the scales down the parent chain and ignores rotation, while Unity
		/// derives lossyScale from the world matrix, so the two differ under rotated parents with
		/// uneven scale.
		/// </summary>
		public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

		public Vector3 localEulerAngles
		{
			get { return lr.ToEuler(); }
			set { lr = Rot.Euler(value); }
		}

		public Vector3 eulerAngles
		{
			get { return WorldRot().ToEuler(); }
			set { SetWorldRot(Rot.Euler(value)); }
		}

		internal Rot WorldRot() => _parent == null ? lr : _parent.WorldRot() * lr;

		void SetWorldRot(Rot w)
		{
			lr = _parent == null ? w : _parent.WorldRot().Inverse() * w;
		}

		internal void SetWorld(Vector3 pos, Rot rot, Vector3 scale)
		{
			ls = scale;
			SetWorldRot(rot);
			position = pos;
		}

		internal void CopyLocal(Transform t)
		{
			lp = t.lp;
			lr = t.lr;
			ls = t.ls;
		}

		// Takes the place of another transform of the same object (a RectTransform replacing a Transform).
		internal void TakeOver(Transform old)
		{
			CopyLocal(old);
			_parent = old._parent;
			if (_parent != null)
				_parent.children[_parent.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (Transform c in children)
				c._parent = this;
			old.children.Clear();
			old._parent = null;
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = lp + lr.Rotate(Vector3.Scale(ls, p));
			return _parent == null ? q : _parent.TransformPoint(q);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
			q = lr.Inverse().Rotate(q - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Here anchoredPosition is simply localPosition's x and y; in Unity it is measured from
		/// the anchors' reference point, so it can differ from localPosition.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	// A rotation as a unit quaternion in doubles; Euler angles in the engine's order (z, then x, then y).
	internal struct Rot
	{
		public double x, y, z, w;

		public static readonly Rot identity = new Rot { w = 1 };

		public static Rot operator *(Rot a, Rot b)
		{
			return new Rot
			{
				w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
				x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			};
		}

		public Rot Inverse() => new Rot { x = -x, y = -y, z = -z, w = w };

		public static Rot Euler(Vector3 e)
		{
			return Axis(e.y, 0, 1, 0) * Axis(e.x, 1, 0, 0) * Axis(e.z, 0, 0, 1);
		}

		static Rot Axis(double degrees, double ax, double ay, double az)
		{
			double h = degrees * Math.PI / 360.0, s = Math.Sin(h);
			return new Rot { x = ax * s, y = ay * s, z = az * s, w = Math.Cos(h) };
		}

		public Vector3 Rotate(Vector3 v)
		{
			if (x == 0 && y == 0 && z == 0)
				return v;
			double tx = 2 * (y * v.z - z * v.y), ty = 2 * (z * v.x - x * v.z), tz = 2 * (x * v.y - y * v.x);
			return new Vector3(
				(float)(v.x + w * tx + (y * tz - z * ty)),
				(float)(v.y + w * ty + (z * tx - x * tz)),
				(float)(v.z + w * tz + (x * ty - y * tx)));
		}

		public Vector3 ToEuler()
		{
			double r12 = 2 * (y * z - x * w);
			double ax = Math.Asin(Math.Clamp(-r12, -1.0, 1.0)), ay, az;
			if (Math.Abs(r12) < 0.999999)
			{
				ay = Math.Atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
				az = Math.Atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
			}
			else
			{
				ay = Math.Atan2(-2 * (x * z - y * w), 1 - 2 * (y * y + z * z));
				az = 0;
			}
			return new Vector3(Deg(ax), Deg(ay), Deg(az));
		}

		static float Deg(double radians)
		{
			double d = radians * 180.0 / Math.PI % 360.0;
			if (d < 0)
				d += 360.0;
			float f = (float)d;
			return f >= 360f || f == 0f ? 0f : f;
		}
	}
}
