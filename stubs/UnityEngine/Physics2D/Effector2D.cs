// Stands in for UnityEngine.Effector2D and PlatformEffector2D: a platform effector makes the
// colliders of its object marked usedByEffector one-way (bodies pass up through them).
namespace UnityEngine
{
	public class Effector2D : Behaviour
	{
	}

	public class PlatformEffector2D : Effector2D
	{
	}
}
