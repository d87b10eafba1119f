// Stands in for UnityEngine.RaycastHit2D: one hit of a Physics2D ray query.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}
}
