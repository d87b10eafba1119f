// Stands in for UnityEngine.ForceMode2D and UnityEngine.CollisionDetectionMode2D.
namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
}
