using UnityEngine;

namespace Splash{

public class ScoreFX : MonoBehaviour {

	Vector3 originPos;
	float time;
	float amplitude = 1.5f;

	// Use this for initialization
	void Start () {
		// Lifetime is 0.5 seconds, matching the half sine period used for the bob below.
		Destroy (gameObject, 0.5f);
		originPos = this.transform.position;
	}
	
	// Update is called once per frame
	void Update () {

		time += Time.deltaTime;

		// Scale grows by a factor of about 1 + 1.1*dt each frame, which comes to roughly 1.7x over
		// the 0.5 second life.
		transform.localScale *= (1.0f + Time.deltaTime*1.1f) ;

		// Rises by up to one unit and falls back: sin(pi*t/0.5) peaks at t = 0.25 and returns to 0
		// at t = 0.5.
		transform.position = originPos + Vector3.up * Mathf.Sin (Mathf.PI*time/0.5f);
		
	}
}
}
