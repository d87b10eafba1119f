/*
 * A water shot that steers itself. Each step, three times a unit vector toward the nearest
 * eligible opponent is added to its velocity; in arcade modes the pull goes toward the nearest
 * moving target or the boss instead. The velocity is then rescaled to initSpeed, so only its
 * direction changes. A ray along the intended path looks for ground, and a surface within 0.5
 * units turns the shot 90 degrees. Once finish is set, steering stops and only base behaviour
 * runs.
 */
using UnityEngine;

namespace Splash {
	public class HomingWata: Wata {
		public PlayerCharacter target;
		float autoAimFactor = 3;

		protected override void Start() {
			base.Start ();
		}

		protected override void FixedUpdate() {
			if (!finish) {
				Vector2 v = AutoAim ();

				// Keeps the nearest ground or moving-platform hit along the intended path; wallPos
				// stays zero when there is none.
				RaycastHit2D[] hits = Physics2D.RaycastAll (transform.position, m_Rigidbody2D.velocity + v);
				Vector3 wallPos = Vector3.zero;
				foreach (RaycastHit2D hit in hits) {
					GameObject obj = hit.collider.gameObject;
					if (LayerMask.LayerToName (obj.layer) == "Ground" || LayerMask.LayerToName (obj.layer) == "MovingPlatform") {
						Vector3 p = hit.point;
						if (wallPos == Vector3.zero || (p - transform.position).magnitude < (wallPos - transform.position).magnitude) {
							wallPos = hit.point;
						}
					}
				}
				if (wallPos == Vector3.zero || (wallPos - transform.position).magnitude > 0.5f) {
					m_Rigidbody2D.velocity	 += autoAimFactor * v;
				} else {
					m_Rigidbody2D.velocity += autoAimFactor * v;
					// Rotates the velocity 90 degrees counter-clockwise, e.g. (1,0) becomes (0,1).
					m_Rigidbody2D.velocity = new Vector2 (-m_Rigidbody2D.velocity.y, m_Rigidbody2D.velocity.x);//rebond
				}
				// e.g. (3,4) with an initSpeed of 10 becomes (6,8); with no target this only
				// restores the speed.
				m_Rigidbody2D.velocity = m_Rigidbody2D.velocity.normalized * initSpeed;
			}


			base.FixedUpdate ();
		}

		protected override void OnTriggerEnter2D(Collider2D collider){
			base.OnTriggerEnter2D (collider);
		}


		Vector3 AutoAim(){
			PlayerCharacter closest_player = null;
			PlayerNumber isClosest = PlayerNumber.NONE;
			float min_distance = -1;
			int index = 0;

			// Find var of closest player
			foreach (GameObject p in gameManager.players) {
				if (p != null) {
					PlayerCharacter t_PlayerCharacter = p.GetComponent<PlayerCharacter> ();
					if (t_PlayerCharacter == null || t_PlayerCharacter.gameManager == null) {
						continue;
					}

					// Skips players who are trapped in bubbles, frozen, carrying the gold pack, on
					// the shooter's number or team, respawning or invincible. A min_distance of -1
					// means no candidate has been found yet.
					if (!t_PlayerCharacter.isInBubble && !t_PlayerCharacter.icey && !t_PlayerCharacter.playerItems.GoldPack 
						&& t_PlayerCharacter.playerNumber != playerNumber && t_PlayerCharacter.teamNumber != teamNumber 
						&& !t_PlayerCharacter.isRespawning && !t_PlayerCharacter.isInvincible()) {
						float distance = (t_PlayerCharacter.centerPosition - transform.position).magnitude;
						if (min_distance < 0 || min_distance > distance) {
							min_distance = distance;
							isClosest = t_PlayerCharacter.playerNumber;
							closest_player = t_PlayerCharacter;
						}
					}
				}
				index++;
			}

			if (isClosest != PlayerNumber.NONE && closest_player != null) {
				return (closest_player.centerPosition - transform.position).normalized;
			}

			// The arcade fallback runs only when no opponent qualifies. Target modes aim at the
			// nearest target in the MOVING state.
			if (gameManager is ArcadeGameManager) {
				ArcadeManager aManager = gameManager.GetComponent<ArcadeGameManager> ().arcadeManager;
				switch (aManager.arcadeIndex) {
				case ArcadeIndex.SERENG_TARGET:
				case ArcadeIndex.STORM_TARGET:
					ArcadeTarget closestTarget = null;
					float closestDistance = -1f;

					foreach (ArcadeTarget t in gameManager.GetComponent<ArcadeGameManager> ().currentTargets) {
						if (t.state == ArcadeTarget.TargetState.MOVING) {
							Vector3 diff = t.transform.position - transform.position;
							
							if (closestDistance < 0f || diff.magnitude < closestDistance) {
								closestTarget = t;
								closestDistance = diff.magnitude;
							}
						}

					}

					if (closestTarget != null) {
						return (closestTarget.transform.position - transform.position).normalized;
					}
					break;
				case ArcadeIndex.SPACE_BOSS:
					BigBoss boss = gameManager.GetComponent<ArcadeGameManager> ().currentBigBoss;
					if (boss != null) {
						// Unlike the other branches this vector is not normalized, so a distant
						// boss gives a larger pull before the speed is rescaled.
						return boss.transform.position - transform.position;
					}
					break;
				}
			}
			// Zero means no steering; the shot keeps its heading apart from any bounce.
			return Vector3.zero;
		} 
	}
}
