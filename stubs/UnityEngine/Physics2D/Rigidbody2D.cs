// Stands in for UnityEngine.Rigidbody2D: a body moved by Physics2D.Simulate.
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		float m_Mass = 1f;
		Vector2 m_Velocity;
		internal Vector2 force;
		// The transform's move count when the last physics step left the body, and whether a script has set its velocity since.
		internal int stepped = -1;
		internal bool velocitySet;

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; velocitySet = true; }
		}
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool simulated { get; set; } = true;
		public bool freezeRotation { get; set; }
		// Resists turning by a joint's pull off the centre; nothing else turns a body.
		public float inertia { get; set; } = 1f;
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }

		// The engine keeps the mass above a small minimum.
		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = value < 0.0001f ? 0.0001f : value; }
		}

		public Vector2 position => transform.position;

		// Ends a physics step: the body's velocity as the step left it.
		internal void Stepped(Vector2 v)
		{
			m_Velocity = v;
			velocitySet = false;
			stepped = transform.moves;
		}

		// A force acts over the next physics step; an impulse changes the velocity at once.
		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse)
				velocity += f / m_Mass;
			else
				force += f;
		}

		// A force turns no body (only a joint pulling off its centre does), so the point of application is dropped.
		public void AddForceAtPosition(Vector2 f, Vector2 point, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);
	}
}
