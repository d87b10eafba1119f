// Stands in for UnityEngine.BoxCollider2D: a box of the given size around the offset.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		internal override void LocalBox(out Vector2 min, out Vector2 max)
		{
			min = offset - size * 0.5f;
			max = offset + size * 0.5f;
		}
	}
}
