/* Clouds script that lives for a bit*/

using UnityEngine;

namespace Splash {
public class Dust : MonoBehaviour 
{
	float liveTime = 0f;
	public float livePeriod = 1f;
	float speed = 0.2f;

	Vector3 direction;

	void Start () 
	{
		Destroy(this.gameObject, livePeriod);
		direction = new Vector3(Random.Range(-1f,1f), Random.Range(0.5f,1f), 0f).normalized;
	}
	
	void FixedUpdate () 
	{
		liveTime += Time.deltaTime;
		// Speed decays as e^(-t). Over the default 1 s life the dust moves about 0.2 × (1 −
		// e^(-1)) ≈ 0.13 units, mostly upward because y is drawn from 0.5 to 1.
		transform.position += Mathf.Exp(-liveTime)*direction*Time.deltaTime*speed;
	}
}
}
