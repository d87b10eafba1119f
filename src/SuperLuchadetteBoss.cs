/*
 * Steers two target zones, one per half of the stage, then slaps at both. In PREP, Update aims the
 * left zone with move and the right zone with attack toward players and may set the button. Move
 * applies those vectors; on prep timeout or an accepted button it hides the zones, enables their
 * colliders, shows both slap objects and enters SLAP. In SLAP, Move waits out the slap timer, and
 * then Finish destroys every spawned object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash{
public class SuperLuchadetteBoss : SuperBoss {
	private Chronometer m_PrepTimer = new Chronometer(-1.0f, 3.0f);
	private Chronometer m_SlapTimer = new Chronometer(-1.0f, 0.0f);
	[SerializeField] private GameObject slapPrefab;
	[SerializeField] private GameObject superZonePrefab;

	private GameObject m_LeftSlap;
	private GameObject m_RightSlap;

	public GameObject m_LeftSuperZone;
	public GameObject m_RightSuperZone;
	private float superZoneSpeed = 5f;

	private enum SuperState {
		PREP,
		SLAP
	}

	private SuperState state;

    private FMOD.Studio.EventInstance luchadetteSoundEventInstance;
    [FMODUnity.EventRef][SerializeField] string superLuchadetteWaitEvent;
    [FMODUnity.EventRef][SerializeField] string superLuchadetteSlapEvent;

	protected override void Start() {
		base.Start();
        luchadetteSoundEventInstance = SoundManager.CreateSoundInstance(superLuchadetteWaitEvent);
        luchadetteSoundEventInstance.start();
        m_LeftSlap = Instantiate(slapPrefab);
		m_RightSlap = Instantiate(slapPrefab);
		// The left slap is the right one mirrored by negating its x scale.
		m_LeftSlap.transform.localScale = new Vector3(-m_RightSlap.transform.localScale.x, m_RightSlap.transform.localScale.y, m_RightSlap.transform.localScale.z);
		m_LeftSlap.SetActive(false);
		m_RightSlap.SetActive(false);
		// The slap phase is timed to the luchadette_slap animation's duration.
		m_SlapTimer.period = m_LeftSlap.GetComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(false).FindAnimation("luchadette_slap").duration;
		m_LeftSuperZone = Instantiate(superZonePrefab);
		m_RightSuperZone = Instantiate(superZonePrefab);
		// Both zones point back at this boss through their SuperBossCollision.
		m_LeftSuperZone.GetComponent<SuperBossCollision>().super = this;
		m_RightSuperZone.GetComponent<SuperBossCollision>().super = this;
		float originY = 0f;
		if(Camera.main.GetComponent<MovingCamera>()){
			originY = Camera.main.GetComponent<MovingCamera>().movingPos.y;
		}
		// Zones start 5 units to either side of centre, at the camera's height.
		m_LeftSuperZone.transform.position = new Vector3(-5f, originY, 0f);
		m_RightSuperZone.transform.position = new Vector3(5f, originY, 0f);
		m_PrepTimer.Reset();
	}

	/// <summary>
	/// Each player plus the midpoint of every pair closer than 6 units: two players 8 apart give 2
	/// points, and 4 apart give 3.
	/// </summary>
	List<Vector3> GenerateFallingPositions(List<PlayerCharacter> pChars) {
		List<Vector3> returnList = new List<Vector3>();
		if(pChars.Count >= 1) {
			for(int i = 0; i<pChars.Count; i++) {
				returnList.Add(pChars[i].transform.position);
				for(int j = i+1; j<pChars.Count; j++) {
					if(((pChars[j].transform.position-pChars[i].transform.position).magnitude < 6.0f)) {
						returnList.Add(((pChars[j].transform.position-pChars[i].transform.position)/2f)
						+pChars[i].transform.position);
					}
				}
			}
		}
		return returnList;
	}

	protected override void Update() {
		if(state != SuperState.SLAP) {
			//CHEATY BIT
			int aliveP = 0;
			// aliveP counts the same players that are gathered as targets.
			List<PlayerCharacter> players = new List<PlayerCharacter>();
			foreach(GameObject player in m_GameManager.players) {
				if(player) {
					PlayerCharacter p = player.GetComponent<PlayerCharacter>();
					if(p && !p.isRespawning && !p.GetComponent<GhostPlayer>().enabled) {
						aliveP++;
						players.Add(p);
					}
				}
			}
			float leftDistance = -1f;
			float rightDistance = -1f;
			Vector3 fallingMoveLeft = Vector3.zero;
			Vector3 fallingMoveRight = Vector3.zero;
			// Targets with negative x go to the left zone and the rest to the right; each side
			// keeps its nearest target, with -1 meaning none.
			foreach(Vector3 position in GenerateFallingPositions(players)) {
				if(position.x < 0f) {
					Vector3 m = position - m_LeftSuperZone.transform.position;
					if(leftDistance < 0f || m.magnitude < leftDistance) {
						fallingMoveLeft = m;
						leftDistance = fallingMoveLeft.magnitude;
					}
				} else {
					Vector3 m = position - m_RightSuperZone.transform.position;
					if(rightDistance < 0f || m.magnitude < rightDistance) {
						fallingMoveRight = m;
						rightDistance = fallingMoveRight.magnitude;
					}
				}
			}
			// Zones farther than 1.5 units from their target keep moving toward it.
			if(leftDistance > 1.5f) {
				move = fallingMoveLeft.normalized;
			}
			// The else pairs only with this right-side check. The button is set when the right
			// zone is near or has no target, and either one live player has a target on any side
			// or several players have targets on both sides.
			if(rightDistance > 1.5f) {
				attack = fallingMoveRight.normalized;
			} else 
			if((aliveP == 1 && (leftDistance > 0f || rightDistance > 0f)) || (aliveP > 1 && (leftDistance > 0f && rightDistance > 0f))) {
				m_Button = true;
			}
		}
		
		// Both timers advance every frame, whatever the state.
		m_PrepTimer.Update(Time.deltaTime);
		m_SlapTimer.Update(Time.deltaTime);
		base.Update();
		// Steering vectors are cleared after Move, so each frame's values must be set anew; the
		// base clears the button.
		move = Vector3.zero;
		attack = Vector3.zero;
	}

	/// <summary>
	/// Cleans up every spawned slap and zone before the base destroys this object.
	/// </summary>
	protected override void Finish() {
		Destroy(m_LeftSlap);
		Destroy(m_RightSlap);
		Destroy(m_LeftSuperZone);
		Destroy(m_RightSuperZone);
        base.Finish();
	}
	

	protected override void Move(Vector2 move, Vector2 attack, bool button) {
		if(state == SuperState.SLAP) {
			// While period - time exceeds 2/15 (about 0.133), the zone colliders are switched off.
			if(m_SlapTimer.period-m_SlapTimer.time > 2f/15f) {
				m_LeftSuperZone.GetComponent<CircleCollider2D>().enabled = false;
				m_RightSuperZone.GetComponent<CircleCollider2D>().enabled = false;
			}
			if(m_SlapTimer.Over()) {
				Finish();
			}
		} else if(state == SuperState.PREP) {
			float originY = 0f;
			if(Camera.main.GetComponent<MovingCamera>()){
				originY = Camera.main.GetComponent<MovingCamera>().movingPos.y;
			}
			// Inputs of magnitude 0.1 or less are ignored; zones move at 5 units/s.
			if(move.magnitude > 0.1f) {
				m_LeftSuperZone.transform.position += superZoneSpeed*new Vector3(move.x, move.y, 0f) * Time.deltaTime;
				// The left zone stays in x from -10 to -1.5 and within 5 units of the camera
				// height; the right zone mirrors this on x from 1.5 to 10.
				if(m_LeftSuperZone.transform.position.x < -10f) {
					m_LeftSuperZone.transform.position = new Vector3(-10f, m_LeftSuperZone.transform.position.y, 0f);
				}
				if(m_LeftSuperZone.transform.position.x > -1.5f) {
					m_LeftSuperZone.transform.position = new Vector3(-1.5f, m_LeftSuperZone.transform.position.y, 0f);
				}
				if(m_LeftSuperZone.transform.position.y > 5f + originY) {
					m_LeftSuperZone.transform.position = new Vector3(m_LeftSuperZone.transform.position.x, 5f + originY, 0f);
				}
				if(m_LeftSuperZone.transform.position.y < -5f + originY) {
					m_LeftSuperZone.transform.position = new Vector3(m_LeftSuperZone.transform.position.x, -5f + originY, 0f);
				}
			}
			if(attack.magnitude > 0.1f) {
				m_RightSuperZone.transform.position += superZoneSpeed*new Vector3(attack.x, attack.y, 0f) * Time.deltaTime;
				if(m_RightSuperZone.transform.position.x > 10f) {
					m_RightSuperZone.transform.position = new Vector3(10f, m_RightSuperZone.transform.position.y, 0f);
				}
				if(m_RightSuperZone.transform.position.x < 1.5f) {
					m_RightSuperZone.transform.position = new Vector3(1.5f, m_RightSuperZone.transform.position.y, 0f);
				}
				if(m_RightSuperZone.transform.position.y > 5f + originY) {
					m_RightSuperZone.transform.position = new Vector3(m_RightSuperZone.transform.position.x, 5f + originY, 0f);
				}
				if(m_RightSuperZone.transform.position.y < -5f + originY) {
					m_RightSuperZone.transform.position = new Vector3(m_RightSuperZone.transform.position.x, -5f + originY, 0f);
				}
			}
			// A button press counts only after CurrentTime passes 1, so the slap cannot fire at
			// once.
			if(m_PrepTimer.Over() || (button && m_PrepTimer.CurrentTime() > 1f)) {
				m_PrepTimer.time = -1f;
				m_LeftSuperZone.GetComponent<MeshRenderer>().enabled = false;
				m_RightSuperZone.GetComponent<MeshRenderer>().enabled = false;
				m_LeftSuperZone.GetComponent<CircleCollider2D>().enabled = true;
				m_RightSuperZone.GetComponent<CircleCollider2D>().enabled = true;
				// Slaps appear where the now hidden zones were.
				m_LeftSlap.transform.position = m_LeftSuperZone.transform.position;
				m_RightSlap.transform.position = m_RightSuperZone.transform.position;
				m_LeftSlap.SetActive(true);
				m_RightSlap.SetActive(true);
				m_SlapTimer.Reset();
                // Stops the waiting loop and plays the slap one-shot at the boss position.
                luchadetteSoundEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                luchadetteSoundEventInstance.release();
                SoundManager.PlayOneShot(superLuchadetteSlapEvent, transform.position);
                state = SuperState.SLAP;
			}
		}
	}

}
}
