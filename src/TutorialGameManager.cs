/*
 * Runs the tutorial as a GameManager whose Update steps a TutorialPhase state machine. In order,
 * every active player must move, shoot, jetpack, stomp and use a super before the phase advances.
 * TutorialPlayerCharacter reports those actions through PlayerMoved and its siblings, which set
 * per-slot flags that CountLivePlayers compares with CountPlayers. ResetTutorial clears the flags
 * and removes AI players. The two madness phases skip the step-by-step checks, and SUPER_MADNESS
 * keeps super bars full; both add an AI fourth player when one or no player is in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;

namespace Splash {
	public class TutorialGameManager : GameManager {
		public TutorialPhase tutorialPhase;
		public LoadController controls;
		public TutorialCharaSelect tutorialCharaSelect;

		/// <summary>
		/// INIT counts this timer only while at least one player is in, and shows the move controls
		/// when it runs out.
		/// </summary>
		Chronometer initTimer = new Chronometer (-1f, 3f);
		/// <summary>
		/// Minimum time in MOVE and SHOOT; it is reset on entering MOVE and again on entering
		/// SHOOT.
		/// </summary>
		Chronometer tutorialPhaseTimer = new Chronometer (-1f, 1f);

		/// <summary>
		/// Handed to the controls display when the MOVE phase starts.
		/// </summary>
		string controllerName = "360";

		/// <summary>
		/// One flag per slot P1 to P4 at index player number minus one; flags stay set until
		/// ResetTutorial replaces the arrays.
		/// </summary>
		bool [] playerMovedValue = new bool[4];
		bool [] playerShootValue = new bool[4];
		bool [] playerJetpackValue = new bool[4];
		bool [] playerStompValue = new bool[4];

		protected override void Start () {
			base.Start ();
			Init ();

			initTimer.Reset ();

			GameObject toDestroy = GameObject.Find ("GameData");
			UnityEngine.Object.Destroy (toDestroy);
		}

		/// <summary>
		/// Every slot starts empty, human-controlled and on its own team, numbered 1 to 4.
		/// </summary>
		protected override void SetupCharacters () {
			for (int i = 0; i < gameData.characters.Length; i++) {
				gameData.characters [i] = CharaName.NONE;
				gameData.ia [i] = false;
				gameData.teamNumber [i] = i+1;

				view.InitPlayerUI ((PlayerNumber)(i + 1), CharaName.NONE, gameData, false);
			}
		}

		public void PlayerMoved (PlayerNumber playerNumber) {
			// Expects P1 to P4; the slot index is the enum value minus one.
			playerMovedValue [(int)playerNumber-1] = true;
		}

		public void PlayerJetpacked (PlayerNumber playerNumber) {
			playerJetpackValue [(int)playerNumber - 1] = true;
		}

		public void PlayerShooted (PlayerNumber playerNumber) {
			playerShootValue [(int)playerNumber - 1] = true;
		}

		public void PlayerStomped (PlayerNumber playerNumber) {
			playerStompValue [(int)playerNumber - 1] = true;
		}

		public int CountPlayers () {
			int value = 0;

			foreach (var player in players) {
				if (player != null && player.GetComponent<PlayerCharacter> () != null) {
					value++;
				}
			}

			return value;
		}

		int CountSuperPlayers () {
			int value = 0;

			foreach (var player in players) {
				if (player != null && player.GetComponent<PlayerAchievement> () != null) {
					if (player.GetComponent<PlayerAchievement> ().superUse > 0) {
						value++;
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Counts the set flags whose player is still in play, so the flag of a player who
		/// cancelled their character does not count.
		/// </summary>
		int CountLivePlayers (bool [] done) {
			int value = 0;

			for (int i = 0; i < done.Length; i++) {
				// Indexes players in step with done, so players must have at least as many entries
				// as done.
				if (done [i] && players [i] != null && players [i].GetComponent<PlayerCharacter> () != null) {
					value++;
				}
			}

			return value;
		}

		int CountMovedPlayer () {
			return CountLivePlayers (playerMovedValue);
		}

		int CountShootPlayer () {
			return CountLivePlayers (playerShootValue);
		}

		int CountJetpackPlayer () {
			return CountLivePlayers (playerJetpackValue);
		}

		int CountStompPlayer () {
			return CountLivePlayers (playerStompValue);
		}

		/// <summary>
		/// With once true, only players who have never used a super get their bar filled, so a
		/// second super is not handed out; with once false, every player is refilled on each call.
		/// </summary>
		void FillSuper (bool once = true) {
			foreach (var player in players) {
				if (player != null && player.GetComponent<PlayerAchievement> () != null) {

					if ((once && player.GetComponent<PlayerAchievement> ().superUse == 0) ||
						!once) {

						if (player.GetComponent<SuperManager> () != null) {
							player.GetComponent<SuperManager> ().m_SuperBar.barFill = 1f;
							player.GetComponent<SuperManager> ().CheckSuper ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Replacing the arrays clears all progress; AI players, such as the fourth player added in
		/// the madness phases, are destroyed and their slot marked human again.
		/// </summary>
		public void ResetTutorial () {
			playerMovedValue = new bool[4];
			playerShootValue = new bool[4];
			playerJetpackValue = new bool[4];
			playerStompValue = new bool[4];

			for (int i = 0; i < 4; i++) {
				if (players [i] != null && gameData.ia [i]) {
					UnityEngine.Object.Destroy (players [i]);
					gameData.ia [i] = false;
				}
			}
		}

		public void ActivateCharaSelect () {
			tutorialCharaSelect.gameObject.SetActive (true);
		}

		protected override void Update () {
			base.Update ();

			if (Exited || Intro) {
				return;
			}

			switch (tutorialPhase) {
			case TutorialPhase.INIT:
				// The start delay only counts while someone has joined.
				if (CountPlayers () > 0) {
					initTimer.Update (Time.deltaTime);

					if (initTimer.Over ()) {
						tutorialPhase = TutorialPhase.MOVE;
						controls.gameObject.SetActive (true);
						controls.controllerName = controllerName;
						controls.SetAnim (LoadControllerState.MOVE);

						tutorialPhaseTimer.Reset ();
					}
				}

				break;

			case TutorialPhase.MOVE:

				tutorialPhaseTimer.Update (Time.deltaTime);

				// With no players, both counts are 0, so the phase can pass on the timer alone.
				if (CountMovedPlayer () == CountPlayers () && tutorialPhaseTimer.Over ()) {
					// The increment relies on the phases being declared in the order MOVE, SHOOT,
					// JETPACK, STOMP, SUPER.
					tutorialPhase++;
					controls.SetAnim (LoadControllerState.SHOOT);

					tutorialPhaseTimer.Reset ();
				}
				break;

			case TutorialPhase.SHOOT:

				tutorialPhaseTimer.Update (Time.deltaTime);

				if (CountShootPlayer () == CountPlayers () && tutorialPhaseTimer.Over ()) {
					tutorialPhase++;
					controls.SetAnim (LoadControllerState.JETPACK);
				}
				break;

			case TutorialPhase.JETPACK:

				// JETPACK and STOMP use no minimum time; they advance as soon as every live player
				// has done the action.
				if (CountJetpackPlayer () == CountPlayers ()) {
					tutorialPhase++;
					controls.SetAnim (LoadControllerState.STOMP);
				}
				break;

			case TutorialPhase.STOMP:

				if (CountStompPlayer () == CountPlayers ()) {
					tutorialPhase++;
					controls.SetAnim (LoadControllerState.SUPER);
				}
				break;

			case TutorialPhase.SUPER:
				FillSuper (true);

				// Ends once each player has used a super and none is still running, then hides the
				// controls and moves to VOILA.
				if (CountSuperPlayers () == CountPlayers () && !SuperRunning ()) {
					ExitGame (null);

					tutorialPhase = TutorialPhase.VOILA;
					controls.gameObject.SetActive (false);
				}
				break;

			case TutorialPhase.ITEM_MADNESS:
			case TutorialPhase.SUPER_MADNESS:


				if (tutorialPhase == TutorialPhase.SUPER_MADNESS) {
					FillSuper (false);
				}

				// With one human in and slot 4 empty, slot 4 becomes a random AI player;
				// CountPlayers then returns 2, so no further AI is added.
				if (CountPlayers () <= 1 && players [3] == null) {
					gameData.ia [3] = true;
					gameData.random [3] = true;
					InitChara (PlayerNumber.P4);

					if (players [3] != null && players [3].GetComponent<PlayerCharacter> () != null) {
						players [3].GetComponent<PlayerCharacter> ().SpawnEndCloud ();
					}
				}
				break;
			}
		}

		/// <summary>
		/// Scoring is ignored in the tutorial.
		/// </summary>
		public override void PlayerScored (PlayerNumber playerNumber) {
		}

		public override void UpdateWataStat (PlayerNumber playerNumber, bool created = false, bool grounded = false, bool touched = false) {
		}
	}
}
