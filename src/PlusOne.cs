/* PlusOne script */
using UnityEngine;

public class PlusOne : MonoBehaviour 
{
	public float ttl = 0.75f;
	float t = 0f;

	float period;
	float amplitude = 1.5f;

	void Start()
	{
		Destroy(this.gameObject, ttl);
		period = ttl;
	}

	void FixedUpdate () 
	{
		t += Time.deltaTime;
		// Since period equals ttl, the scale swells twice: it peaks at 1.5 at a quarter and at
		// three quarters of ttl, and touches zero halfway.
		this.transform.localScale = new Vector3(Mathf.Abs(amplitude*Mathf.Sin(2f*Mathf.PI*t/period)), Mathf.Abs(amplitude*Mathf.Sin(2f*Mathf.PI*t/period)), 0);
	}
}
