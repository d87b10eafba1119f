/* Clouds script */

using UnityEngine;

public class Cloud : MonoBehaviour 
{
	[SerializeField]
	private float minSpeed = 0.1f;
	[SerializeField]
	private float maxSpeed = 0.4f;

	private float speed;
	
	void Start () 
	{
		// Each cloud gets its own speed between minSpeed and maxSpeed.
		speed = UnityEngine.Random.Range(minSpeed, maxSpeed);
	}
	
	void FixedUpdate () 
	{
		this.transform.localPosition += new Vector3(speed*Time.deltaTime, 0, 0);
		// Past x = 12 the cloud wraps to x = -12, keeping its height and depth.
		if(this.transform.localPosition.x > 12f)
		{
			this.transform.localPosition = new Vector3(-12f, this.transform.localPosition.y, this.transform.localPosition.z);
		}
	}
}
