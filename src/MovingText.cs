/*
 * Scrolls a row of banner sprites along the direction from the second child to the first. Each
 * sprite that fully leaves the left side of the view is recycled by placing it behind its
 * predecessor, one unit past its own width.
 */
using UnityEngine;

namespace Splash
{
	public class MovingText : MonoBehaviour
	{
		Vector3 direction;
		float speed = 1.0f;

		// Use this for initialization
		void Start ()
		{
			direction = (transform.GetChild (0).localPosition - transform.GetChild (1).localPosition).normalized;
		}
		
		void FixedUpdate ()
		{
			for (int i = 0; i < transform.childCount; i++) {
				GameObject txt = transform.GetChild (i).gameObject;
				txt.transform.localPosition += direction * speed * Time.deltaTime;
				if (txt.transform.position.x < -txt.GetComponent<SpriteRenderer> ().bounds.size.x / 2.0f - (Camera.main.orthographicSize * Camera.main.aspect)) {
					int index = i - 1;
					// Child 0 wraps to the last child, so the banners form a ring.
					if (index == -1) {
						index = transform.childCount - 1;
					}
					txt.transform.position = transform.GetChild (index).position - direction * (txt.GetComponent<SpriteRenderer> ().bounds.size.x + 1.0f);
				}
			}
		}
	}
}
