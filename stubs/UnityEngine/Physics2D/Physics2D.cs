// Stands in for UnityEngine.Physics2D: global gravity, ray and overlap queries over the collider boxes,
// and the plain physics step the engine loop runs once per fixed step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Physics2D
	{
		// Colliders closer than this count as touching, as the engine's contact offset does.
		const float Skin = 0.01f;

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		sealed class Body
		{
			public Rigidbody2D rb;
			public Vector2 pos, start, vel;
			public float z, invMass, angle, invInertia;
			public bool dynamic, pinned;
		}

		sealed class Col
		{
			public Collider2D c;
			public Rigidbody2D rb;
			public Body body;
			public Vector2 min, max;
			public bool trigger, oneWay;
			public Vector2 Min => body == null ? min : min + body.pos - body.start;
			public Vector2 Max => body == null ? max : max + body.pos - body.start;
		}

		sealed class Contact
		{
			public Collider2D a, b;
			public Rigidbody2D ra, rb;
			public bool trigger;
		}

		sealed class PairComparer : IEqualityComparer<Contact>
		{
			public bool Equals(Contact x, Contact y) =>
				(ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
			public int GetHashCode(Contact c) => RuntimeHelpers.GetHashCode(c.a) ^ RuntimeHelpers.GetHashCode(c.b);
		}

		static List<Contact> touching = new List<Contact>();

		static bool Live(Behaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy;

		// The enabled colliders of active objects whose body (if any) is simulated, in creation order.
		static List<Col> Gather(Dictionary<Rigidbody2D, Body> bodies)
		{
			List<Col> cols = new List<Col>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!Live(c))
					continue;
				Rigidbody2D rb = c.attachedRigidbody;
				if (rb != null && !rb.simulated)
					continue;
				Col col = new Col { c = c, rb = rb, trigger = c.isTrigger };
				if (rb != null && bodies != null)
					bodies.TryGetValue(rb, out col.body);
				if (c.usedByEffector)
				{
					PlatformEffector2D e = c.GetComponent<PlatformEffector2D>();
					col.oneWay = e != null && e.enabled;
				}
				c.WorldBox(out col.min, out col.max);
				cols.Add(col);
			}
			return cols;
		}

		// One step: integrate the bodies, push dynamic bodies out of solid colliders, keep the joints'
		// distances, then send the trigger and collision messages.
		public static void Simulate(float step)
		{
			List<Body> bodies = new List<Body>();
			Dictionary<Rigidbody2D, Body> map = new Dictionary<Rigidbody2D, Body>(ReferenceEqualityComparer.Instance);
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
			{
				if (rb == null || !rb.simulated || !rb.gameObject.activeInHierarchy)
					continue;
				Vector3 p = rb.transform.position;
				Body b = new Body { rb = rb, pos = p, start = p, z = p.z, vel = rb.velocity, dynamic = !rb.isKinematic };
				if (b.dynamic)
				{
					// A body that a script moved since the last step, and gave no velocity, starts this step from rest.
					if (rb.stepped >= 0 && !rb.velocitySet && rb.transform.moves != rb.stepped)
						b.vel = Vector2.zero;
					b.invMass = 1f / rb.mass;
					b.vel += (gravity * rb.gravityScale + rb.force * b.invMass) * step;
				}
				// A hinge to no other body holds its body where it is; the body only turns.
				HingeJoint2D hinge = rb.GetComponent<HingeJoint2D>();
				if (b.dynamic && Live(hinge) && hinge.connectedBody == null)
				{
					b.pinned = true;
					b.invMass = 0f;
					b.vel = Vector2.zero;
				}
				b.angle = rb.transform.eulerAngles.z;
				if (b.dynamic && !rb.freezeRotation)
					b.invInertia = 1f / rb.inertia;
				rb.force = Vector2.zero;
				bodies.Add(b);
				map[rb] = b;
			}
			List<Col> cols = Gather(map);

			foreach (Body b in bodies)
			{
				Vector2 d = b.vel * step;
				if (!b.dynamic || b.pinned)
				{
					b.pos += d;
					continue;
				}
				// Fast bodies move in sub-steps no longer than half their smallest box, so they don't pass through thin colliders.
				float half = float.MaxValue;
				foreach (Col c in cols)
					if (c.body == b && !c.trigger)
						half = Math.Min(half, Math.Min(c.max.x - c.min.x, c.max.y - c.min.y) * 0.5f);
				float move = Math.Max(Math.Abs(d.x), Math.Abs(d.y));
				int n = half <= 0f || half == float.MaxValue ? 1 : Math.Clamp((int)Math.Ceiling(move / half), 1, 8);
				for (int i = 0; i < n; i++)
				{
					b.pos += d / n;
					Resolve(b, cols, step / n);
				}
			}

			SolveJoints(map, step);
			foreach (Body b in bodies)
				if (b.dynamic && !b.pinned)
					Resolve(b, cols, 0f);

			foreach (Body b in bodies)
			{
				if (b.pos != b.start)
					b.rb.transform.position = new Vector3(b.pos.x, b.pos.y, b.z);
				Vector3 e = b.rb.transform.eulerAngles;
				if (b.angle != e.z)
					b.rb.transform.eulerAngles = new Vector3(e.x, e.y, b.angle);
				b.rb.Stepped(b.vel);
			}

			SendContacts(cols);
		}

		// Pushes the dynamic body's solid colliders out of the other solid colliders along the axis of least
		// overlap and takes away the velocity into them (shared by mass with another dynamic body).
		static void Resolve(Body b, List<Col> cols, float dt)
		{
			foreach (Col a in cols)
			{
				if (a.body != b || a.trigger)
					continue;
				foreach (Col o in cols)
				{
					if (o.body == b || o.trigger)
						continue;
					Vector2 amin = a.Min, amax = a.Max, omin = o.Min, omax = o.Max;
					float ox = Math.Min(amax.x - omin.x, omax.x - amin.x);
					float oy = Math.Min(amax.y - omin.y, omax.y - amin.y);
					if (ox <= 0f || oy <= 0f)
						continue;
					Vector2 ov = o.body != null ? o.body.vel : Vector2.zero;
					Vector2 n;
					float depth;
					if (o.oneWay)
					{
						// A one-way platform only stops a body coming down onto its top.
						depth = omax.y - amin.y;
						if (b.vel.y > ov.y + 1E-04f || depth > Math.Max(0f, (ov.y - b.vel.y) * dt) + 0.05f)
							continue;
						n = Vector2.up;
					}
					else if (ox < oy)
					{
						n = amin.x + amax.x < omin.x + omax.x ? Vector2.left : Vector2.right;
						depth = ox;
					}
					else
					{
						n = amin.y + amax.y < omin.y + omax.y ? Vector2.down : Vector2.up;
						depth = oy;
					}
					float wo = o.body != null && o.body.dynamic ? o.body.invMass : 0f;
					float share = b.invMass / (b.invMass + wo);
					b.pos += n * depth * share;
					float vr = Vector2.Dot(b.vel - ov, n);
					if (vr < 0f)
						b.vel -= n * vr * share;
					if (wo > 0f)
					{
						o.body.pos -= n * depth * (1f - share);
						if (vr < 0f)
							o.body.vel += n * vr * (1f - share);
					}
				}
			}
		}

		// Keeps each distance joint's bodies at (or, with maxDistanceOnly, within) its distance.
		static void SolveJoints(Dictionary<Rigidbody2D, Body> map, float step)
		{
			List<(DistanceJoint2D j, Body a, Body b)> joints = new List<(DistanceJoint2D, Body, Body)>();
			foreach (DistanceJoint2D j in Object.FindObjectsOfType<DistanceJoint2D>())
			{
				Rigidbody2D ra = Live(j) ? j.GetComponent<Rigidbody2D>() : null;
				if (ra == null || j.connectedBody == null || !map.TryGetValue(ra, out Body a) || !map.TryGetValue(j.connectedBody, out Body b))
					continue;
				if (j.autoConfigureDistance && !j.configured)
				{
					j.distance = (b.pos + Anchor(j, b) - a.pos).magnitude;
					j.configured = true;
				}
				joints.Add((j, a, b));
			}
			Dictionary<Body, Vector2> held = new Dictionary<Body, Vector2>();
			foreach ((DistanceJoint2D j, Body a, Body b) in joints)
			{
				held[a] = a.pos;
				held[b] = b.pos;
			}
			for (int it = 0; it < 8; it++)
			{
				foreach ((DistanceJoint2D j, Body a, Body b) in joints)
				{
					Vector2 r = Anchor(j, b);
					Vector2 d = b.pos + r - a.pos;
					float len = d.magnitude;
					float err = len - j.distance;
					if (len < 1E-06f)
						continue;
					Vector2 n = d / len;
					// A connected anchor off the centre turns the connected body as well as moving it.
					float cr = r.x * n.y - r.y * n.x;
					float w = a.invMass + b.invMass + b.invInertia * cr * cr;
					if (w == 0f || (j.maxDistanceOnly && err <= 0f))
						continue;
					a.pos += n * err * a.invMass / w;
					b.pos -= n * err * b.invMass / w;
					b.angle -= b.invInertia * cr * err / w * Mathf.Rad2Deg;
				}
			}
			// A body the joints moved keeps moving that way, as the joint's impulse would have it: the
			// velocity that took it past the distance is gone, and a hanging chain does not keep falling.
			foreach (KeyValuePair<Body, Vector2> h in held)
				h.Key.vel += (h.Key.pos - h.Value) / step;
		}

		// The joint's point on the connected body from its centre: the connected anchor turned with the body, when it is set by hand.
		static Vector2 Anchor(DistanceJoint2D j, Body b)
		{
			return j.autoConfigureConnectedAnchor ? Vector2.zero : (Vector2)(Quaternion.Euler(0f, 0f, b.angle) * (Vector3)j.connectedAnchor);
		}

		// Finds the touching pairs and sends exit messages for pairs that parted, then enter or stay for the others.
		static void SendContacts(List<Col> cols)
		{
			List<Contact> now = new List<Contact>();
			for (int i = 0; i < cols.Count; i++)
			{
				Col a = cols[i];
				Vector2 amin = a.Min, amax = a.Max;
				for (int k = i + 1; k < cols.Count; k++)
				{
					Col b = cols[k];
					if (a.rb == null ? b.rb == null : ReferenceEquals(a.rb, b.rb))
						continue;
					bool trigger = a.trigger || b.trigger;
					if (!trigger && !(a.body != null && a.body.dynamic) && !(b.body != null && b.body.dynamic))
						continue;
					Vector2 bmin = b.Min, bmax = b.Max;
					if (amin.x > bmax.x + Skin || bmin.x > amax.x + Skin || amin.y > bmax.y + Skin || bmin.y > amax.y + Skin)
						continue;
					if (!trigger && ((a.oneWay && bmin.y < amax.y - Skin) || (b.oneWay && amin.y < bmax.y - Skin)))
						continue;
					now.Add(new Contact { a = a.c, b = b.c, ra = a.rb, rb = b.rb, trigger = trigger });
				}
			}
			PairComparer cmp = new PairComparer();
			HashSet<Contact> before = new HashSet<Contact>(touching, cmp), after = new HashSet<Contact>(now, cmp);
			List<Contact> prev = touching;
			touching = now;
			foreach (Contact c in prev)
				if (!after.Contains(c))
					Send(c, "Exit");
			foreach (Contact c in now)
				Send(c, before.Contains(c) ? "Stay" : "Enter");
		}

		static void Send(Contact c, string kind)
		{
			string name = (c.trigger ? "OnTrigger" : "OnCollision") + kind + "2D";
			Deliver(c.a, c.ra, name, c.trigger ? c.b : new Collision2D(c.b, c.rb));
			Deliver(c.b, c.rb, name, c.trigger ? c.a : new Collision2D(c.a, c.ra));
		}

		// To the collider's object, and to its body's object when that is another one.
		static void Deliver(Collider2D self, Rigidbody2D body, string name, object arg)
		{
			if (self == null)
				return;
			GameObject go = self.gameObject;
			if (go.activeInHierarchy)
				go.SendMessage(name, arg);
			if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
				body.gameObject.SendMessage(name, arg);
		}

		// Every collider box the ray meets within the distance, nearest first; one the ray starts in is met at distance 0.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
		{
			Vector2 dir = direction.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			if (dir == Vector2.zero)
				return hits.ToArray();
			foreach (Col c in Gather(null))
			{
				float tmin = 0f, tmax = distance;
				Vector2 normal = -dir;
				bool miss = false;
				for (int axis = 0; axis < 2 && !miss; axis++)
				{
					float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
					float lo = axis == 0 ? c.min.x : c.min.y, hi = axis == 0 ? c.max.x : c.max.y;
					if (Math.Abs(d) < 1E-09f)
					{
						miss = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2)
						(t1, t2) = (t2, t1);
					if (t1 > tmin)
					{
						tmin = t1;
						normal = axis == 0 ? new Vector2(-Math.Sign(d), 0f) : new Vector2(0f, -Math.Sign(d));
					}
					tmax = Math.Min(tmax, t2);
					miss = tmin > tmax;
				}
				if (!miss)
					hits.Add(new RaycastHit2D { collider = c.c, point = origin + dir * tmin, normal = normal, distance = tmin });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Every collider box that meets the circle.
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Col c in Gather(null))
			{
				float dx = point.x - Math.Clamp(point.x, c.min.x, c.max.x), dy = point.y - Math.Clamp(point.y, c.min.y, c.max.y);
				if (dx * dx + dy * dy <= radius * radius)
					found.Add(c.c);
			}
			return found.ToArray();
		}
	}
}
