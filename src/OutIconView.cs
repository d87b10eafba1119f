/*
 * Shows an edge-of-screen marker for a player whose tracked position lies outside the main
 * camera's view, with the player's circle, a character head and an arrow turned toward that
 * position. Callers feed the position through setPosition or hide the marker with setInactive.
 * FixedUpdate then clamps the marker inside the view borders and points the arrow. It keeps the
 * object active only if clamping was needed and the ZoomingCamera is not in focus.
 */
using UnityEngine;

namespace Splash
{
	public class OutIconView : MonoBehaviour
	{
		public Sprite[] heads;
		public Sprite[] circles;

		public PlayerNumber playerNumber = PlayerNumber.NONE;
		
		public bool active = false;
		
		private SpriteRenderer m_Circle;
		private SpriteRenderer m_Head;
		private GameObject m_Arrow;

		private Vector3 target;

		public CharaName charaName;

		// Use this for initialization
		void Start ()
		{
			m_Arrow = transform.Find ("Arrow").gameObject;
			m_Circle = transform.Find ("Circle").gameObject.GetComponent<SpriteRenderer> ();
			m_Head = transform.Find ("Head").gameObject.GetComponent<SpriteRenderer> ();
			// Starts hidden; an inactive object gets no FixedUpdate, and setPosition reactivates
			// it only when active is false.
			gameObject.SetActive (false);
		}

		void FixedUpdate ()
		{
			bool _active = false;
			// circles is indexed from player one at slot zero, while heads uses the character
			// value directly.
			m_Circle.sprite = circles [(int)playerNumber - 1];
			m_Head.sprite = heads [(int)charaName];
			
			Vector3 borders = new Vector3 (Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize);
			float height = borders.y;
			float yOfCamera = 0.0f;
			yOfCamera = Camera.main.transform.position.y;
			float xOfCamera = 0.0f;
			xOfCamera = Camera.main.transform.position.x;
			float width = borders.x;
			
			// Example: a camera at the origin with orthographicSize 5 and aspect 16/9 gives a
			// width of 8.89, so a target at (12, 2) puts the marker at (8.14, 2).
			if (target.x > width + xOfCamera) {
				transform.position = new Vector3 (width - 0.75f + xOfCamera, target.y);
				_active = true;
			} else if (target.x < -width + xOfCamera) {
				transform.position = new Vector3 (-width + 0.75f + xOfCamera, target.y);
				_active = true;
			}
			if (target.y > height + yOfCamera) {
				transform.position = new Vector3 (target.x, height - 1.3f + yOfCamera);
				_active = true;
			} else if (target.y < -height + yOfCamera) {
				transform.position = new Vector3 (target.x, 1.0f - height + yOfCamera);
				_active = true;
			}
			// This second pass clamps against the position already set, so a target beyond a
			// corner ends with both coordinates inside the view.
			if (transform.position.x > width + xOfCamera) {
				transform.position = new Vector3 (width - 0.75f + xOfCamera, transform.position.y);
				_active = true;
			} else if (target.x < -width + xOfCamera) {
				transform.position = new Vector3 (-width + 0.75f + xOfCamera, transform.position.y);
				_active = true;
			}
			if (target.y > height + yOfCamera) {
				transform.position = new Vector3 (transform.position.x, height - 1.3f + yOfCamera);
				_active = true;
			} else if (target.y < -height + yOfCamera) {
				transform.position = new Vector3 (transform.position.x, 1.0f - height + yOfCamera);
				_active = true;
			}
			Vector3 vect = target - transform.position;
			// Gives the angle from the marker to the target in degrees: acos yields 0 to 180 from
			// the x axis, and the sign of the y difference extends the range to -180 to 180.
			float angle = Mathf.Acos(vect.x * 1.0f / Mathf.Sqrt(vect.x*vect.x+vect.y*vect.y)) / Mathf.PI * 180.0f;
			if (vect.y < 0) {
				angle = -angle;
			}
			m_Arrow.transform.localEulerAngles = new Vector3 (0.0f, 0.0f, angle);
			gameObject.SetActive (_active);
			if (Camera.main.GetComponent<ZoomingCamera>().focus) {
				gameObject.SetActive (false);
			}
			active = gameObject.activeSelf;
		}

		public void setPosition (Vector3 position)
		{
			if (!active) {
				gameObject.SetActive (true);
			}
			active = true;
			target = position;
		}
		
		public void setInactive ()
		{
			if (active) {
				gameObject.SetActive (false);
			}
			active = false;
		}
	}
}
