// Stands in for UnityEngine.Joint2D, AnchoredJoint2D, DistanceJoint2D and HingeJoint2D: a distance kept
// between the centres of the joint's body (added with the joint if missing) and the connected body, or
// the connected anchor when it is set by hand; a hinge to the world.
namespace UnityEngine
{
	[RequireComponent(typeof(Rigidbody2D))]
	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public bool autoConfigureConnectedAnchor { get; set; } = true;
		// In the connected body's own space; used when autoConfigureConnectedAnchor is off.
		public Vector2 connectedAnchor { get; set; }
	}

	// With no connected body, holds its body where it is and lets it turn.
	public class HingeJoint2D : AnchoredJoint2D
	{
	}

	public class DistanceJoint2D : AnchoredJoint2D
	{
		internal bool configured;

		public bool autoConfigureDistance { get; set; } = true;
		public float distance { get; set; } = 1f;
		// Only a maximum: the bodies may come closer than the distance.
		public bool maxDistanceOnly { get; set; }
	}
}
