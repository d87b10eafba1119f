/*
 * Runs the normal Move, then reports to TutorialGameManager whichever action the current phase
 * asks for, once the input clears the walk dead zone.
 */
using UnityEngine;

namespace Splash
{
	public class TutorialPlayerCharacter : PlayerCharacter {
		TutorialGameManager tutorialGameManager;

		/// <summary>
		/// Jetpack only counts after the reactor input stays past the dead zone for this timer's
		/// period; any frame below it resets the timer.
		/// </summary>
		Chronometer jetpackTimer = new Chronometer (-1f, 0.6f);

		protected override void Start () {
			base.Start ();

			tutorialGameManager = gameManager.GetComponent<TutorialGameManager> ();
		}

		public override void Move (float move, bool superButton, float reactor, Vector3 attack, bool dashPrepButton, bool jump) {
			base.Move (move, superButton, reactor, attack, dashPrepButton, jump);

			switch (tutorialGameManager.tutorialPhase) {
			case TutorialPhase.MOVE:
				if (Mathf.Abs (move) > m_WalkDeadZone) {
					tutorialGameManager.PlayerMoved ( playerNumber );
				}
				break;

			case TutorialPhase.SHOOT:
				if (attack.magnitude > m_WalkDeadZone) {
					tutorialGameManager.PlayerShooted (playerNumber);
				}
				break;

			case TutorialPhase.JETPACK:
				if (reactor > m_WalkDeadZone) {
					jetpackTimer.Update (Time.deltaTime);
					if (jetpackTimer.Over()) {
						tutorialGameManager.PlayerJetpacked (playerNumber);
					}
				} else {
					jetpackTimer.Reset ();
				}
				break;

			case TutorialPhase.STOMP:
				// Stomp counts on any frame the character is dashing.
				if (dashing) {
					tutorialGameManager.PlayerStomped (playerNumber);
				}
				break;
			}
		}
	}
}
