/*
 * Moves a player's cursor on the tutorial character select. In IDLE it follows its controller,
 * stays inside the camera view, and sends its top-right corner to TutorialCharaSelect.CursorPress
 * on confirm. Cancel releases the controller and hides the cursor. CharConfirmed and CharUnselect
 * start a timed glide, back to originPos or to a given square, and Update returns the cursor to
 * IDLE when the timer runs out.
 */
using UnityEngine;

namespace Splash {
	public class TutorialPlayerCursor : MonoBehaviour {

		public PlayerNumber playerNumber;

		public ControllerNumber control = ControllerNumber.NONE;

		TextMesh playerText;
		Bounds cursorBounds;
		/// <summary>
		/// Top-right corner of the sprite, recomputed each frame from position plus bounds extents.
		/// </summary>
		Vector3 point;

		/// <summary>
		/// Local position captured in Awake, used as the home position for gliding back and for
		/// resetting after cancel.
		/// </summary>
		public Vector3 originPos;

		[SerializeField] TutorialCharaSelect charaSelectMenu;

		[SerializeField] float speed = 5f;

		public enum CursorState { IDLE, TO_CHAR, TO_SQUARE };
		public CursorState state;
		Chronometer transitionTimer = new Chronometer (-1f, 0.2f);
		float transitionSpeed = 10f;
		Vector3 transitionDir = Vector3.zero;

		public int teamNumber;

		void Awake () {
			cursorBounds = GetComponent<SpriteRenderer>().sprite.bounds;
			playerText = transform.Find("PlayerName").GetComponent<TextMesh>();
			originPos = transform.localPosition;
		}

		void Start () {

		}

		public void CharConfirmed () {
			state = CursorState.TO_CHAR;

			transitionDir = originPos - transform.localPosition;
			// Speed equals distance over the timer period, so the glide takes one period; for
			// example, 2 units with a period of 0.2 gives 10 units per second.
			transitionSpeed = transitionDir.magnitude / transitionTimer.period;
			transitionDir.Normalize();

			transitionTimer.Reset ();
		}

		public void CharUnselect (Vector3 position) {
			state = CursorState.TO_SQUARE;

			transitionDir = position - transform.localPosition;
			transitionSpeed = transitionDir.magnitude / transitionTimer.period;
			transitionDir.Normalize();

			transitionTimer.Reset ();
		}

		void Update () {
			point = transform.position + cursorBounds.extents;

			switch (state)
			{
			case CursorState.IDLE:
				// Find associated controller number to enable controller input only
				control = Singleton<SplashInputManager>.Instance.GetControlIndex (playerNumber);

				// With no controller, the cursor hides itself, and since inactive objects get no
				// Update, it stays hidden until something else activates it.
				if (control == ControllerNumber.NONE) {
					gameObject.SetActive (false);
				} else if (control != ControllerNumber.NONE) {

					// A slot that already has a character hides its cursor.
					if (charaSelectMenu.gameManager.players[(int)playerNumber-1] != null) {
						gameObject.SetActive (false);
						return;
					}

					// Cancel releases the controller and clears the slot's entry in gameData
					// controls.
					if (Singleton<SplashInputManager>.Instance.GetButton (playerNumber, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED)) {
						Singleton<SplashInputManager>.Instance.UnassignController (playerNumber);

						gameObject.SetActive (false);
						transform.localPosition = originPos;

						control = ControllerNumber.NONE;
						charaSelectMenu.gameManager.gameData.controls [(int)playerNumber - 1] = ControllerNumber.NONE;
						return;
					}

					// Keyboard/mouse controls cursor differently
					if (control != ControllerNumber.KEYB_MOUSE) {
						// Stick value times deltaTime times speed, so a full tilt moves 5 units
						// per second by default.
						Vector3 moveVector = ((Vector3)Singleton<SplashInputManager>.Instance.GetStick (playerNumber, SplashInputManager.StickType.MOVE) * Time.deltaTime * speed);
						transform.position += moveVector;
					} else {
						// For keyboard and mouse, the SHOOT stick value is used directly as the
						// world position.
						transform.position = Singleton<SplashInputManager>.Instance.GetStick (playerNumber, SplashInputManager.StickType.SHOOT);
					}

					// Clamps to the orthographic view, half-width aspect times size and
					// half-height size, inset by the sprite extents; for example, size 5 at 16:9
					// keeps x within about 8.89 minus the extent, and z is set to 0.
					if (transform.position.x > Camera.main.aspect * Camera.main.orthographicSize - cursorBounds.extents.x) {
						transform.position = new Vector3 (Camera.main.aspect * Camera.main.orthographicSize - cursorBounds.extents.x, transform.position.y, 0);
					}

					if (transform.position.x < -Camera.main.aspect * Camera.main.orthographicSize + cursorBounds.extents.x) {
						transform.position = new Vector3 (-Camera.main.aspect * Camera.main.orthographicSize + cursorBounds.extents.x, transform.position.y, 0);
					}

					if (transform.position.y > Camera.main.orthographicSize - cursorBounds.extents.y) {
						transform.position = new Vector3 (transform.position.x, Camera.main.orthographicSize - cursorBounds.extents.y, 0);
					}

					if (transform.position.y < -Camera.main.orthographicSize + cursorBounds.extents.y) {
						transform.position = new Vector3 (transform.position.x, -Camera.main.orthographicSize + cursorBounds.extents.y, 0);
					}

					if (Singleton<SplashInputManager>.Instance.GetButton (playerNumber, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED)) {
						charaSelectMenu.CursorPress (point, this);
					}
				}

				break;
			case CursorState.TO_CHAR:
			case CursorState.TO_SQUARE:
				// Shared glide for both transitions; the cursor leaves IDLE only after the timer
				// runs out.
				transitionTimer.Update (Time.deltaTime);
				transform.localPosition += transitionDir * transitionSpeed * Time.deltaTime;
				if (transitionTimer.Over ()) {
					state = CursorState.IDLE;
				}
				break;
			}
		}
	}
}
