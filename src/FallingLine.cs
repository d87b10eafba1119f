/*
 * Scrolls each child sprite downward at its own random speed, picked once between 3 and 8 units
 * per second. A child wraps back to the top once it is fully past the bottom of the main camera's
 * view.
 */
using UnityEngine;

namespace Splash
{
	public class FallingLine : MonoBehaviour
	{
		float[] speeds;
		
		// Use this for initialization
		void Start ()
		{
			speeds = new float[transform.childCount];
			
			for (int i = 0; i < speeds.Length; i++)
				speeds [i] = Random.Range (3f, 8f);
		}

		void FixedUpdate ()
		{
			for (int i = 0; i < transform.childCount; i++) {
				SpriteRenderer sr = transform.GetChild (i).GetComponent<SpriteRenderer> ();

				transform.GetChild (i).localPosition -= new Vector3 (0, speeds [i] * Time.deltaTime, 0);
				
				// With orthographicSize 5 and a sprite 2 tall, the child resets once y drops below
				// -6 and is placed at y 6, x 0, z 143.
				if (transform.GetChild (i).localPosition.y < -Camera.main.orthographicSize - sr.sprite.bounds.size.y / 2f) {
					transform.GetChild (i).localPosition = new Vector3 (0, Camera.main.orthographicSize + sr.sprite.bounds.size.y / 2f, 143f);
				}
			}
		}
	}
}
