// Stands in for UnityEngine.Collider2D: the base of the 2-D colliders, each taken as an axis-aligned box in world space.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public bool usedByEffector { get; set; }

		// The first body on this object or above it.
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		// The box in the collider's own space (offset included), before the transform's scale and rotation.
		internal virtual void LocalBox(out Vector2 min, out Vector2 max)
		{
			min = offset - new Vector2(0.5f, 0.5f);
			max = offset + new Vector2(0.5f, 0.5f);
		}

		// The world-space box around the transformed local box.
		internal virtual void WorldBox(out Vector2 min, out Vector2 max)
		{
			Transform t = transform;
			Vector3 p = t.position, s = t.lossyScale;
			Quaternion r = Quaternion.Euler(t.eulerAngles);
			LocalBox(out Vector2 a, out Vector2 b);
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			for (int i = 0; i < 4; i++)
			{
				Vector3 c = new Vector3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, 0f);
				Vector3 w = p + r * Vector3.Scale(c, s);
				min = new Vector2(System.Math.Min(min.x, w.x), System.Math.Min(min.y, w.y));
				max = new Vector2(System.Math.Max(max.x, w.x), System.Math.Max(max.y, w.y));
			}
		}
	}
}
