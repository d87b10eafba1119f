// Stands in for UnityEngine.Collision2D: what a collision message tells one side about the other.
namespace UnityEngine
{
	public class Collision2D
	{
		internal Collision2D(Collider2D other, Rigidbody2D otherBody)
		{
			collider = other;
			rigidbody = otherBody;
		}

		public Collider2D collider { get; }
		public Rigidbody2D rigidbody { get; }
		// The other side's body object if it has a body, else the other collider's object.
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
	}
}
