/*
 * Scrolls a background down and right at two units per second on each axis. Whenever its Reference
 * child drops below -orthographicSize, it jumps back up-left by backSize from that child, so the
 * scroll loops.
 */
using UnityEngine;

public class MovingBackground : MonoBehaviour
{
	GameObject backgroundRef;

	float backSize;

	// Use this for initialization
	void Start ()
	{
		backgroundRef = transform.Find ("Reference").gameObject;
		backSize = 5.8999996f;
	}
	
	void FixedUpdate ()
	{
		transform.localPosition += new Vector3 (2.0f, -2.0f, 0.0f) * Time.deltaTime;
		if (backgroundRef.transform.position.y < -Camera.main.orthographicSize) {
			transform.localPosition = new Vector3 (backgroundRef.transform.position.x - backSize, backgroundRef.transform.position.y + backSize, 0.0f);
		}
	}
}
