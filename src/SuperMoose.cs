/*
 * Runs a plane super that drops bombs along a horizontal pass. The plane waits at x side * 13 on
 * the origin player's facing side with an arrow marker the move stick slides up and down. The
 * button, or the prep timer running out, calls Dash, which fixes the pass height from the arrow,
 * removes the arrow and enables the collider. While dashing, Update moves the plane across, drops
 * bombs on a timer and finishes when the dash timer is over, while Move bends the height within 4
 * units of the scroll height.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash {

	public class SuperMoose : Super {

		/// <summary>
		/// Pass height, taken from the arrow when the dash starts; deltaY is the stick's
		/// accumulated offset from it.
		/// </summary>
		public float originY;
		private float deltaY = 0f;
		public bool dashing;

		[SerializeField]
		private GameObject m_ArrowPrefab;
		private GameObject m_Arrow;

		[SerializeField]
		private BombWater m_BombWaterPrefab;

		private Chronometer m_DashingTimer = new Chronometer(-1f, 0f);
		[SerializeField]
		private float dashingPeriod = 3f;

		/// <summary>
		/// Half the pass width: during a dash the plane covers 2 * 13 units in dashingPeriod
		/// seconds.
		/// </summary>
		private float amplitude = 13f;

		private Chronometer m_PrepTimer = new Chronometer(-1f, 3f);
		[SerializeField]
		private float arrowSpeed = 5f;

		public int side = 1;

		private float speedY = 8f;
		private float angleDashing = 60f;

		private Chronometer m_BombTimer = new Chronometer(-1f, 0.25f);

		[FMODUnity.EventRef]
		[SerializeField]
		private string fallingBombEvent;
		[FMODUnity.EventRef]
		[SerializeField]
		private string superPlaneEvent;

		public Vector3 currentVelocity = Vector3.zero;

		protected override void Start() {
			base.Start();
			
			// side is 1 or -1 from the sign of the origin player's x scale and picks which half of
			// the screen the plane and arrow use.
			side = (int)Mathf.Sign(m_OriginPlayer.transform.localScale.x);

			transform.position = new Vector3(side * 13f, originY, 0f);

			if (Camera.main.GetComponent<MovingCamera>())
				transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;

			m_DashingTimer.period = dashingPeriod;
			m_DashingTimer.Reset();
			m_PrepTimer.Reset();

			m_Arrow = Instantiate(m_ArrowPrefab);
			m_Arrow.transform.position = new Vector3(side * 6f, originY, 0f);
			
			if (Camera.main.GetComponent<MovingCamera>())
				m_Arrow.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;

			// The skin name combines the player number with the colour of the 1-based team.
			m_Arrow.GetComponent<SkeletonAnimation>().skeleton.SetSkin("p" + (int)m_PlayerNumber + "_" + GameConst.newPlayerColor[(m_TeamNumber - 1)]);
			
			if (side == -1) {
				m_Arrow.GetComponent<SkeletonAnimation>().AnimationName = "moose_superzone_left";
			}
		}
		
		protected override void Move(Vector2 move, Vector2 attack, bool button) {
			if (!dashing) {
				float limit = 4f;
				float scrollY = 0f;

				if (Camera.main.GetComponent<MovingCamera>()) {
					scrollY = Camera.main.GetComponent<MovingCamera>().movingPos.y;
				}

				m_Arrow.transform.position += new Vector3(0f, move.y * arrowSpeed * Time.deltaTime, 0f);
				
				if (m_Arrow.transform.position.y > limit + scrollY)
					m_Arrow.transform.position = new Vector3(m_Arrow.transform.position.x, limit + scrollY, m_Arrow.transform.position.z);
				if (m_Arrow.transform.position.y < -limit + scrollY)
					m_Arrow.transform.position = new Vector3(m_Arrow.transform.position.x, -limit + scrollY, m_Arrow.transform.position.z);

				if (button) {
					Dash();
				}
			} else {
				float moveY = 0f;
				
				if (move.y > 0.1f) {
					moveY = move.y;
				} else if (move.y < -0.1f) {
					moveY = move.y;
				}

				float scrollY = 0f;

				if (Camera.main.GetComponent<MovingCamera>()) {
					scrollY += Camera.main.GetComponent<MovingCamera>().movingPos.y;
				}

				// Steering is refused when it would push further past 4 units above or below the
				// scroll height, and the plane is levelled instead. Tilt, vertical velocity and
				// height change are all scaled by the dash timer's Current().
				if (!(moveY > 0f && originY + deltaY >= scrollY + 4f)
				 && !(moveY < 0f && originY + deltaY <= scrollY - 4f)) {
					transform.eulerAngles = new Vector3(0f, 0f, -side * moveY * angleDashing * m_DashingTimer.Current());
					currentVelocity = currentVelocity.withY(moveY * speedY * m_DashingTimer.Current());
					deltaY += moveY * speedY * Time.deltaTime * m_DashingTimer.Current();
				} else {
					transform.eulerAngles = new Vector3(0f, 0f, 0f);
				}
			}
		}

		/// <summary>
		/// Every player position plus the midpoint of every pair, with no distance limit, so n
		/// players give n + n(n-1)/2 candidates; three players give six.
		/// </summary>
		private System.Collections.Generic.List<Vector3> GenerateFallingPositions(System.Collections.Generic.List<PlayerCharacter> pChars) {
			System.Collections.Generic.List<Vector3> ret = new System.Collections.Generic.List<Vector3>();

			if (pChars.Count >= 1) {
				for (int i = 0; i < pChars.Count; i++) {
					ret.Add(pChars[i].transform.position);

					for (int j = i + 1; j < pChars.Count; j++) {
						ret.Add((pChars[j].transform.position - pChars[i].transform.position) / 2 + pChars[i].transform.position);
					}
				}
			}
			
			return ret;
		}

		protected override void Update() {
			if (AI) {
				System.Collections.Generic.List<PlayerCharacter> pChars = new System.Collections.Generic.List<PlayerCharacter>();

				foreach (GameObject player in m_GameManager.players) {
					if (player) {
						PlayerCharacter pChar = player.GetComponent<PlayerCharacter>();
						if (!!pChar && pChar.playerNumber != m_PlayerNumber && !pChar.isInvincible() && !pChar.isRespawning && !pChar.GetComponent<GhostPlayer>().enabled && !pChar.playerItems.GoldPack && m_TeamNumber != pChar.teamNumber) {
							pChars.Add(pChar);
						}
					}
				}
				
				// Before the dash only candidates on the plane's side count, and only their
				// vertical gap to the arrow matters; the arrow is steered while that gap exceeds
				// 0.5.
				if (!dashing) {
					float minDistance = -1f;
					Vector3 minPos = Vector3.zero;

					foreach (var pos in GenerateFallingPositions(pChars)) {
						if ((pos.x < 0f && side == -1) || (pos.x > 0f && side == 1)) {
							Vector3 tmpDist = new Vector3(0f, pos.y - m_Arrow.transform.position.y, 0f);

							if (minDistance < 0f || tmpDist.magnitude < minDistance) {
								minPos = new Vector3(0f, tmpDist.y, 0f);
								minDistance = tmpDist.magnitude;
							}
						}
					}
					
					if (minDistance > 0.5f) {
						move = minPos.normalized;
					}
				} else {
					// During the dash the full offset from the plane is used, for candidates with
					// x greater than the plane's when side is 1, or smaller when side is -1.
					float minDistance = -1f;
					Vector3 minPos = Vector3.zero;

					foreach (var pos in GenerateFallingPositions(pChars)) {
						if ((pos.x - this.transform.position.x > 0f && side == 1) || (pos.x - this.transform.position.x < 0f && side == -1)) {
							Vector3 tmpDist = pos - this.transform.position;

							if (minDistance < 0f || tmpDist.magnitude < minDistance) {
								minPos = tmpDist;
								minDistance = tmpDist.magnitude;
							}
						}
					}
					
					if (minDistance > 0.5f) {
						move = minPos.normalized;
					}
				}
			}

			base.Update();	//Need to be call after computing the automatic move

			if (dashing) {
				// The bomb timer runs only while dashing; each expiry drops a bomb with zero speed
				// at angle -90 from the plane, tagged with this player's team and water layer,
				// then restarts the timer.
				m_BombTimer.Update(Time.deltaTime);
				
				if (m_BombTimer.Over()) {
					BombWater bomb = Instantiate(m_BombWaterPrefab);
					bomb.playerNumber = m_PlayerNumber;
					bomb.teamNumber = m_TeamNumber;
					bomb.transform.position = transform.position;
					bomb.initSpeed = 0f;
					bomb.initAngle = -90f;

					bomb.isSuper = true;
					bomb.layer = "Water" + bomb.teamNumber;
					
					SoundManager.PlayOneShot(fallingBombEvent, this.transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);

					m_BombTimer.Reset();
				}

				m_DashingTimer.Update(Time.deltaTime);

				// Horizontal speed is side * 2 * amplitude / dashingPeriod: with 13 and 3 that is
				// about 8.67 units per second, so a side 1 plane goes from x 13 to x -13 over the
				// dash. The y is rebuilt from originY + deltaY each frame.
				currentVelocity = currentVelocity.withX(side * 2 * amplitude / dashingPeriod);
				transform.position -= new Vector3(side * 2 * amplitude / dashingPeriod * Time.deltaTime, 0f, 0f);
				transform.position = new Vector3(transform.position.x, originY + deltaY, 0f);
				
				if (m_DashingTimer.Over()) {	//If the dashing is over, finish
					Finish();
				}
			} else {
				// While waiting the plane is held at side * amplitude on x; after 3 s of prep it dashes
				// on its own.
				transform.position = new Vector3(side * amplitude, originY, 0f);
				
				// The position was just reset to absolute coordinates, so the camera scroll is
				// added again to keep the plane with the view.
				if (Camera.main.GetComponent<MovingCamera>())
					transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;

				m_PrepTimer.Update(Time.deltaTime);

				if (m_PrepTimer.Over()) {
					Dash();
				}
			}
		}

		protected override void Finish() {
			// The origin player is moved to its spawn point before the base cleanup runs.
			m_OriginPlayer.transform.position = m_GameManager.spawn.transform.Find("Player" + (int)m_OriginPlayer.GetComponent<PlayerCharacter>().playerNumber).position;
			
			base.Finish();
		}

		private void Dash() {
			// Restarting the bomb timer makes the first bomb fall one interval into the dash.
			m_BombTimer.Reset();
			dashing = true;
			originY = m_Arrow.transform.position.y;
			transform.position = new Vector3(side * amplitude, originY, 0f);
			
			if (Camera.main.GetComponent<MovingCamera>()) {
				transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
			}

			// A side 1 plane travels towards negative x, so its x scale is negated.
			if (side == 1) {
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}

			collision.GetComponent<PolygonCollider2D>().enabled = true;
			
			Destroy(m_Arrow);
			m_Arrow = null;

			SoundManager.PlayOneShot(superPlaneEvent, this.transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);
		}
	}
}// class
