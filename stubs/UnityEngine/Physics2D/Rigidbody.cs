// Stands in for UnityEngine.Rigidbody (3-D): only ever passed as a typed null.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
	}
}
