// Stands in for UnityEngine.Joint2D, AnchoredJoint2D and DistanceJoint2D: a distance kept between
// the centres of the joint's body (added with the joint if missing) and the connected body.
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
