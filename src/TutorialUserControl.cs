/*
 * Tutorial input handler: Confirm does nothing, and Cancel, only in the super-training phase, asks
 * the character select to cancel this player's character.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash {
	public class TutorialUserControl : UserControl {

		TutorialGameManager tutorialGameManager;

		protected override void Start () {
			base.Start ();
			tutorialGameManager = gameManager as TutorialGameManager;
		}

		protected override void Confirm () { }

		protected override void Cancel () {
			switch (tutorialGameManager.tutorialPhase) {
			case TutorialPhase.SUPER_MADNESS:
				tutorialGameManager.tutorialCharaSelect.CancelCharacter(pChar.playerNumber, transform);
				break;
			}
		}
	}
}
