/*
 * Exposes child point transforms and a targeting flag, also in edit mode.
 */
using UnityEngine;

namespace Splash{

[ExecuteInEditMode]
public class PipeMaze : MonoBehaviour {

	public Transform[] childPoints;

	public bool targeting = false;

	Vector3 targetPosition = Vector3.zero;

	void Start () {

	}
}
}
