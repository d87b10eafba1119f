/* Clouds script */

using UnityEngine;

public class CloudEnd : MonoBehaviour
{
	float speed = 1f;
	public float ttl = 0.5f;
	float time = 0f;

	public Vector3 direction;
	
	void Start () 
	{
		Destroy(this.gameObject, ttl);

		// A zero direction stays zero, so the sprite spins in place.
		if(direction != Vector3.zero)
		{
			direction = direction.normalized;
		}
	}
	
	void FixedUpdate () 
	{
		time += Time.deltaTime;
		this.transform.localPosition += direction*speed*Time.deltaTime;
		// Mirrored sprites (negative x scale) spin the other way, at 180° per second.
		if(this.transform.localScale.x > 0f)
		{
			this.transform.localEulerAngles += new Vector3(0, 0, 180f*Time.deltaTime);
		}
		else
		{
			this.transform.localEulerAngles -= new Vector3(0, 0, 180f*Time.deltaTime);
		}

		// Alpha drops by 4 per second after half of ttl. With ttl 0.5 the fade starts at 0.25 s
		// and reaches 0 at 0.5 s, just as the object is destroyed.
		if(time > ttl/2f)
		{
			this.GetComponent<SpriteRenderer>().color -= new Color(0,0,0,4f*Time.deltaTime);
		}
	}
}
