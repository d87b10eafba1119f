/*
 * Holds a world offset that SuperShinobi adds to its aim zone positions.
 */
using UnityEngine;

namespace Splash
{
	public class MovingCamera : MonoBehaviour
{
	public Vector3 movingPos;
}
}
