// Stands in for UnityEngine.CircleCollider2D: taken as the box around the circle.
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		// The radius grows with the larger of the x and y scales, as the engine does.
		internal override void WorldBox(out Vector2 min, out Vector2 max)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector2 c = t.position + Quaternion.Euler(t.eulerAngles) * Vector3.Scale(offset, s);
			float r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
			min = c - new Vector2(r, r);
			max = c + new Vector2(r, r);
		}
	}
}
