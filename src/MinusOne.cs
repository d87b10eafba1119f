/* MinusOne script */
using UnityEngine;

public class MinusOne : MonoBehaviour 
{
	public float ttl = 0.75f;
	float t = 0f;
	float speed = 2f;
	
	Vector3 originPos;

	void Start()
	{
		Destroy(this.gameObject, ttl);
		originPos = this.transform.position;
	}

	void FixedUpdate () 
	{
		t += Time.deltaTime;
		// Height follows -8t² + 2t. It peaks at t = 0.125 s, 0.125 units up, and is 3 units below
		// the start at the 0.75 s ttl, while x moves 1 unit per second.
		this.transform.position = originPos + (-8f*Mathf.Pow(t,2) + speed*t)*new Vector3(0, 1, 0) + t*new Vector3(1, 0, 0);
		this.transform.eulerAngles -= new Vector3(0,0,90f*Time.deltaTime);
	}
}
