using UnityEngine;

namespace Splash
{
	/// <summary>
	/// An axis-aligned area of the stage plane, given by its center and full size.
	/// </summary>
	public struct Box
	{
		public static Box None = new Box(Vector3.zero, Vector3.zero);

		public Vector3 center;
		public Vector3 size;

		public Box(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public bool posInBox(Vector3 pos)
		{
			return Mathf.Abs(pos.x - center.x) < size.x / 2f && Mathf.Abs(pos.y - center.y) < size.y / 2f;
		}
	}
}
