// Stands in for UnityEngine.PolygonCollider2D: taken as the box around its points (a unit square by default).
namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } =
			{ new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		internal override void LocalBox(out Vector2 min, out Vector2 max)
		{
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector2 p in points)
			{
				min = new Vector2(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y));
				max = new Vector2(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y));
			}
			min += offset;
			max += offset;
		}
	}
}
