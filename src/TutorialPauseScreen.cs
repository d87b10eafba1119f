/*
 * Runs the tutorial pause menu: while paused, it merges gamepad input from all players with
 * keyboard axes each frame. Stick pushes step the selection through four items with wraparound,
 * and confirm starts the chosen mode on TutorialGameManager.
 */
using UnityEngine;

namespace Splash {
	public class TutorialPauseScreen : PauseScreen {

		/// <summary>
		/// LENGTH is the item count used to wrap the selection; items must be in enum order with at
		/// least four entries.
		/// </summary>
		public enum TutorialItem { TUTORIAL, SUPER_TRAINING, ITEM_TRAINING, BACK_TO_MENU, LENGTH };
		TutorialItem index;

		[SerializeField] TutorialOptionItem[] items;

		bool confirm;
		bool cancel;
		bool menuButton;
		float vertical;
		/// <summary>
		/// Edge flag so one stick push moves the selection once; the stick must come back inside
		/// the 0.1 dead zone before it moves again.
		/// </summary>
		bool verticalDown;
		float horizontal;
		bool horizontalDown;

		const float deadZone = 0.1f;
		TutorialGameManager tutorialGameManager;

		protected override void Awake() {
			base.Awake ();
			tutorialGameManager = gameManager as TutorialGameManager;
		}

		public override void Init () { }

		protected override void Update () {
			if (gameManager.isPause) {
				confirm = Singleton<SplashInputManager>.Instance.GetButton (PlayerNumber.ALL, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED);
				cancel = Singleton<SplashInputManager>.Instance.GetButton (PlayerNumber.ALL, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED);

				menuButton = Singleton<SplashInputManager>.Instance.GetButton (PlayerNumber.ALL, SplashInputManager.ButtonAction.START, SplashInputManager.ButtonStatus.WAS_PRESSED);
				vertical = Singleton<SplashInputManager>.Instance.GetStick (PlayerNumber.ALL, SplashInputManager.StickType.MOVE).y;
				horizontal = Singleton<SplashInputManager>.Instance.GetStick (PlayerNumber.ALL, SplashInputManager.StickType.MOVE).x;

				confirm |= Input.GetButtonDown ("KMJump");
				cancel |= Input.GetButtonDown ("KMCancel");

				// Keyboard axes add to the stick values, so either source can push past the dead
				// zone.
				vertical += Input.GetAxis ("KMVertical");
				horizontal += Input.GetAxis ("KMHorizontal");

				if (confirm) {
					Confirm ();
				}

				if (cancel) {
					Cancel ();
				}

				if (menuButton) {
					MenuButton ();
				}

				// Negative vertical moves down the list; a stick held at -0.8 moves once, then
				// nothing happens until its value drops below 0.1 in magnitude.
				if (!verticalDown && vertical < -deadZone) {
					MoveDown ();
					verticalDown = true;
				} else if (!verticalDown && vertical > deadZone) {
					MoveUp ();
					verticalDown = true;
				} else if (verticalDown && Mathf.Abs (vertical) < deadZone) {
					verticalDown = false;
				}

				if (!horizontalDown && horizontal < -deadZone) {
					MoveLeft ();
					horizontalDown = true;
				} else if (!horizontalDown && horizontal > deadZone) {
					MoveRight ();
					horizontalDown = true;
				} else if (horizontalDown && Mathf.Abs (horizontal) < deadZone) {
					horizontalDown = false;
				}
			}
		}

		void Confirm() {
			switch (index) {
			// Restarts the guided tutorial from INIT with items off, clearing every player's
			// progress first.
			case TutorialItem.TUTORIAL:
				gameManager.gameData.itemMode = ItemMode.None;
				tutorialGameManager.tutorialPhase = TutorialPhase.INIT;
				tutorialGameManager.ResetTutorial ();
				Play ();
				break;

			// Hides the control hints and opens character select, where players pick characters
			// for the super-training phase.
			case TutorialItem.SUPER_TRAINING:
				gameManager.gameData.itemMode = ItemMode.None;
				tutorialGameManager.tutorialPhase = TutorialPhase.SUPER_MADNESS;
				tutorialGameManager.controls.gameObject.SetActive (false);
				tutorialGameManager.ActivateCharaSelect ();
				Play ();
				break;

			// Turns on madness items with custom timing and hides the control hints, without
			// opening character select.
			case TutorialItem.ITEM_TRAINING:
				gameManager.gameData.itemMode = ItemMode.Madness;
				gameManager.itemTime = 6f;
				gameManager.itemPeriod = 2.5f;
				tutorialGameManager.tutorialPhase = TutorialPhase.ITEM_MADNESS;
				tutorialGameManager.controls.gameObject.SetActive (false);
				Play ();
				break;

			case TutorialItem.BACK_TO_MENU:
				ExitGame ();
				break;
			}
		}

		void Cancel() {

		}

		void MoveUp() {
			items [(int)index].UnSelect (true);

			index--;
			// Stepping up from TUTORIAL gives -1, which wraps to BACK_TO_MENU.
			if ((int)index < 0) {
				index = TutorialItem.BACK_TO_MENU;
			}

			items [(int)index].Select (true);
		}

		void MoveDown() {
			items [(int)index].UnSelect (true);

			index++;
			// Stepping down past BACK_TO_MENU reaches LENGTH, which wraps to TUTORIAL.
			if ((int)index >= (int)TutorialItem.LENGTH) {
				index = TutorialItem.TUTORIAL;
			}

			items [(int)index].Select (true);
		}

		void MenuButton () {
			Play ();
		}

		void MoveRight() {

		}

		void MoveLeft() {

		}
	}
}
