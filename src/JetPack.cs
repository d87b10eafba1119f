/*
 * Makes the object sink by a random amount each physics step, about half a unit per second on
 * average, and destroys it after timeToLive seconds.
 */
using UnityEngine;

namespace Splash {
public class JetPack : MonoBehaviour
{
	public float initAngle = 20f;
	public float initSpeed = 5f;
	public float timeToLive = 1.5f;
	
	bool mouseAlreadyDown = false;

	void Start () 
	{
		GameObject.Destroy(this.gameObject, timeToLive);
	}
	
	void FixedUpdate () 
	{
		transform.position += new Vector3(0, -1f*Random.value*Time.fixedDeltaTime, 0);
	}
}
}
