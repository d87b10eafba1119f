using UnityEngine;

namespace Splash
{
	/// <summary>
	/// The stream between two cannon shots: a line from this shot to the one fired after it
	/// (leftWata), drawn while the two are close enough to read as one stream.
	/// </summary>
	public class LeftWata : MonoBehaviour
	{
		public CanonWater leftWata;

		private LineRenderer line;

		void Start()
		{
			line = GetComponent<LineRenderer>();
		}

		void LateUpdate()
		{
			line.enabled = leftWata != null && (leftWata.transform.position - transform.position).magnitude < CanonWater.maxDistance;
			if (line.enabled)
			{
				line.SetPosition(0, transform.position);
				line.SetPosition(1, leftWata.transform.position);
			}
		}
	}
}
