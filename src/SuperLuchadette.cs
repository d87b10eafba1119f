/*
 * Runs a two-zone slap super: in a prep phase the move stick steers one zone held to the left half
 * and the attack stick one held to the right half, and when the prep timer ends or the button is
 * pressed both zones turn into slaps that last one slap animation before the super finishes. Start
 * builds the slaps, zones and waiting sound. Update fills in the sticks and button for an AI
 * before calling the base update, and Move drives the one-way change from PREP to SLAP.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Splash {
	public class SuperLuchadette : Super {

		private enum SuperState { PREP, SLAP };
		private SuperState state = SuperState.PREP;

		[SerializeField]
		private GameObject slapPrefab;
		[SerializeField]
		private GameObject superZonePrefab;

		private GameObject m_LeftSlap;
		private GameObject m_RightSlap;

		public GameObject m_LeftSuperZone;
		public GameObject m_RightSuperZone;

		private FMOD.Studio.EventInstance luchadetteSoundEventInstance;

		[FMODUnity.EventRef]
		[SerializeField]
		private string superLuchadetteWaitEvent;
		[FMODUnity.EventRef]
		[SerializeField]
		private string superLuchadetteSlapEvent;

		private Chronometer m_PrepTimer = new Chronometer(-1f, 3f);
		/// <summary>
		/// Start replaces this period with the duration of the luchadette_slap animation, so SLAP
		/// lasts one playthrough of that animation.
		/// </summary>
		private Chronometer m_SlapTimer = new Chronometer(-1f, 0f);

		private float superZoneSpeed = 5f;
		
		protected override void Start() {
			base.Start();

			luchadetteSoundEventInstance = SoundManager.CreateSoundInstance(superLuchadetteWaitEvent);
			
			luchadetteSoundEventInstance.start();

			// Both slaps come from the same prefab; the left one gets the negated x scale so it
			// mirrors the right one.
			m_LeftSlap = Instantiate(slapPrefab);
			m_RightSlap = Instantiate(slapPrefab);
			
			m_LeftSlap.transform.localScale = new Vector3(-m_RightSlap.transform.localScale.x, m_RightSlap.transform.localScale.y, m_RightSlap.transform.localScale.z);
			
			m_LeftSlap.SetActive(false);
			m_RightSlap.SetActive(false);
			
			m_SlapTimer.period = m_LeftSlap.GetComponent<SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(false).FindAnimation("luchadette_slap").duration;

			m_LeftSuperZone = Instantiate(superZonePrefab);
			m_RightSuperZone = Instantiate(superZonePrefab);

			m_LeftSuperZone.GetComponent<SuperCollision>().super = this;
			m_RightSuperZone.GetComponent<SuperCollision>().super = this;

			// Zones start 5 units either side of centre at the camera's scroll height, or at y 0
			// when the camera has no MovingCamera.
			float scrollY = 0f;

			if (Camera.main.GetComponent<MovingCamera>())
				scrollY = Camera.main.GetComponent<MovingCamera>().movingPos.y;

			m_LeftSuperZone.transform.position = new Vector3(-5f, scrollY, 0f);
			m_RightSuperZone.transform.position = new Vector3(5f, scrollY, 0f);

			m_PrepTimer.Reset();
		}
		
		/// <summary>
		/// Candidate targets are every player position plus the midpoint of each pair closer than 6
		/// units, so one slap can catch two players. Example: players at (-2,0) and (2,0) are 4
		/// apart, giving (-2,0), (2,0) and (0,0). An empty list gives an empty result.
		/// </summary>
		private List<Vector3> GenerateFallingPositions(List<PlayerCharacter> pChars) {
			List<Vector3> ret = new List<Vector3>();

			if (pChars.Count >= 1) {
				for (int i = 0; i < pChars.Count; i++) {
					ret.Add(pChars[i].transform.position);

					for (int j = i + 1; j < pChars.Count; j++) {
						if ((pChars[j].transform.position - pChars[i].transform.position).magnitude < 6f) {
							ret.Add((pChars[j].transform.position - pChars[i].transform.position) / 2 + pChars[i].transform.position);
						}
					}
				}
			}
			
			return ret;
		}
		
		protected override void Update() {
			// The AI only acts in PREP. Targets are players that are not this one, not invincible,
			// not respawning, not ghosts, without a gold pack and on another team.
			if (AI && state != SuperState.SLAP) {
				int nbPlayer = 0;
				List<PlayerCharacter> pChars = new List<PlayerCharacter>();

				foreach (GameObject player in m_GameManager.players) {
					if (player) {
						PlayerCharacter pChar = player.GetComponent<PlayerCharacter>();
						if (!!pChar && pChar.playerNumber != m_PlayerNumber && !pChar.isInvincible() && !pChar.isRespawning && !pChar.GetComponent<GhostPlayer>().enabled && !pChar.playerItems.GoldPack && pChar.teamNumber != m_TeamNumber) {
							nbPlayer++;
							pChars.Add(pChar);
						}
					}
				}

				// -1 means no candidate on that side. Candidates with x below 0 go to the left
				// zone and the rest to the right, keeping the nearest offset per side.
				float leftDistance = -1f;
				float rightDistance = -1f;

				Vector3 leftPos = Vector3.zero;
				Vector3 rightPos = Vector3.zero;

				foreach (var pos in GenerateFallingPositions(pChars)) {
					if (pos.x < 0f) {
						Vector3 tmpDist = pos - m_LeftSuperZone.transform.position;

						if (leftDistance < 0f || tmpDist.magnitude < leftDistance) {
							leftPos = tmpDist;
							leftDistance = tmpDist.magnitude;
						}
					} else {
						Vector3 tmpDist = pos - m_RightSuperZone.transform.position;

						if (rightDistance < 0f || tmpDist.magnitude < rightDistance) {
							rightPos = tmpDist;
							rightDistance = tmpDist.magnitude;
						}
					}
				}
				
				if (leftDistance > 1.5f) {
					move = leftPos.normalized;
				}
				if (rightDistance > 1.5f) {
					attack = rightPos.normalized;
				} else if ((nbPlayer == 1 && (leftDistance > 0f || rightDistance > 0f)) || ((nbPlayer > 1) && leftDistance > 0f && rightDistance > 0f)) {
					switch (m_GameManager.gameData.aiDifficulty) {
						case AIDifficulty.HARD:
							m_Button = true;
							break;
						case AIDifficulty.NORMAL:
							if (m_PrepTimer.Current() > 0.5f) {
								m_Button = true;
							}
							break;
					}
				}
			}
			
			m_PrepTimer.Update(Time.deltaTime);
			m_SlapTimer.Update(Time.deltaTime);

			base.Update();	//Need to be call after computing the automatic move

			// move and attack are only written when a target is far enough away, so clearing them
			// stops an old direction from carrying into the next AI frame.
			if (AI) {
				move = Vector3.zero;
				attack = Vector3.zero;
			}
		}

		protected override void Finish() {
			m_OriginPlayer.transform.position = m_GameManager.spawn.transform.Find("Player" + (int)m_OriginPlayer.GetComponent<PlayerCharacter>().playerNumber).position;

			base.Finish();
			// The slaps and zones were instantiated with no parent, so they are destroyed here
			// rather than along with this object.
			Destroy(m_LeftSlap);
			Destroy(m_RightSlap);
			Destroy(m_LeftSuperZone);
			Destroy(m_RightSuperZone);
		}

		protected override void Move(Vector2 move, Vector2 attack, bool button) {
			if (state == SuperState.SLAP) {
				// While more than 0.2/1.5 (about 0.133) of the slap period remains, both zone
				// colliders are switched off.
				if (m_SlapTimer.period - m_SlapTimer.time > 0.2f / 1.5f) {
					m_LeftSuperZone.GetComponent<CircleCollider2D>().enabled = false;
					m_RightSuperZone.GetComponent<CircleCollider2D>().enabled = false;
				}

				if (m_SlapTimer.Over()) {
					Finish();
				}
			} else if (state == SuperState.PREP) {
				float scrollY = 0f;

				if (Camera.main.GetComponent<MovingCamera>()) {
					scrollY = Camera.main.GetComponent<MovingCamera>().movingPos.y;
				}

				if (move.magnitude > 0.1f) {
					// Example: left zone at x -1.6, stick x 1 and a 0.1 s frame give x -1.1, which
					// the clamp returns to -1.5. The left zone stays within x -10 to -1.5, the
					// right within 1.5 to 10, both within 5 units of the scroll height.
					m_LeftSuperZone.transform.position += superZoneSpeed * new Vector3(move.x, move.y, 0f) * Time.deltaTime;

					if (m_LeftSuperZone.transform.position.x < -10f)
						m_LeftSuperZone.transform.position = new Vector3(-10f, m_LeftSuperZone.transform.position.y, 0f);
					if (m_LeftSuperZone.transform.position.x > -1.5f)
						m_LeftSuperZone.transform.position = new Vector3(-1.5f, m_LeftSuperZone.transform.position.y, 0f);
					if (m_LeftSuperZone.transform.position.y > 5f + scrollY)
						m_LeftSuperZone.transform.position = new Vector3(m_LeftSuperZone.transform.position.x, 5f + scrollY, 0f);
					if (m_LeftSuperZone.transform.position.y < -5f + scrollY)
						m_LeftSuperZone.transform.position = new Vector3(m_LeftSuperZone.transform.position.x, -5f + scrollY, 0f);
				}

				if (attack.magnitude > 0.1f) {
					m_RightSuperZone.transform.position += superZoneSpeed * new Vector3(attack.x, attack.y, 0f) * Time.deltaTime;

					if (m_RightSuperZone.transform.position.x > 10f)
						m_RightSuperZone.transform.position = new Vector3(10f, m_RightSuperZone.transform.position.y, 0f);
					if (m_RightSuperZone.transform.position.x < 1.5f)
						m_RightSuperZone.transform.position = new Vector3(1.5f, m_RightSuperZone.transform.position.y, 0f);
					if (m_RightSuperZone.transform.position.y > 5f + scrollY)
						m_RightSuperZone.transform.position = new Vector3(m_RightSuperZone.transform.position.x, 5f + scrollY, 0f);
					if (m_RightSuperZone.transform.position.y < -5f + scrollY)
						m_RightSuperZone.transform.position = new Vector3(m_RightSuperZone.transform.position.x, -5f + scrollY, 0f);
				}

				// Runs once: the zones hide their meshes but enable their colliders, the slaps
				// appear on them, the waiting sound is stopped and released, and the prep time
				// returns to -1, its constructed value.
				if (m_PrepTimer.Over() || button) {
					m_PrepTimer.time = -1f;

					m_LeftSuperZone.GetComponent<MeshRenderer>().enabled = false;
					m_RightSuperZone.GetComponent<MeshRenderer>().enabled = false;

					m_LeftSuperZone.GetComponent<CircleCollider2D>().enabled = true;
					m_RightSuperZone.GetComponent<CircleCollider2D>().enabled = true;

					m_LeftSlap.transform.position = m_LeftSuperZone.transform.position;
					m_RightSlap.transform.position = m_RightSuperZone.transform.position;

					m_LeftSlap.SetActive(true);
					m_RightSlap.SetActive(true);

					m_SlapTimer.Reset();

					luchadetteSoundEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
					luchadetteSoundEventInstance.release();
					SoundManager.PlayOneShot(superLuchadetteSlapEvent, this.transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);

					state = SuperState.SLAP;
				}
			}
		}
	}
}// class
