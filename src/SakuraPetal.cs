/*
 * Gives each petal a random spin between -180 and 180 degrees per second and a random starting
 * offset of up to one unit on x and y.
 */
using UnityEngine;

public class SakuraPetal : MonoBehaviour 
{
	float rotationSpeed;
	const float offset = 1f;

	void Start () 
	{
		rotationSpeed = UnityEngine.Random.Range(-180f, 180f);
		transform.position += new Vector3(UnityEngine.Random.Range(-1f,1f), UnityEngine.Random.Range(-1f,1f), 0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.eulerAngles += new Vector3(0, 0, rotationSpeed*Time.deltaTime);
	}
}
