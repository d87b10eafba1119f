/*
 * Hovers a boss above the stage while an arrow marker slides along x to choose where it will drop.
 * Update aims the arrow at players or at the midpoints between them, Move steers and clamps it,
 * Fall replaces the arrow with a straight descent, and Finish runs once the falling timer ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash{
public class SuperLuchaBoss : SuperBoss {
	public float originX;
	private Chronometer m_FallingTimer = new Chronometer(-1.0f, 0.0f);
	[SerializeField] private float fallingPeriod = 3.0f;
	private float amplitude = 8.0f;
	private Chronometer m_PrepTimer = new Chronometer(-1.0f, 3.0f);
	[SerializeField] private float arrowSpeed = 5.0f;
	[SerializeField] private GameObject m_ArrowPrefab;

    private FMOD.Studio.EventInstance luchaSoundEventInstance;
    [FMODUnity.EventRef][SerializeField] string superLuchaDisappearEvent;
    [FMODUnity.EventRef][SerializeField] string superLuchaAttackEvent;

    public GameObject m_Arrow;
	public bool falling;

	protected override void Start() {
		base.Start();
		// Hover height is amplitude plus any moving-camera offset; every frame spent hovering
		// reapplies this.
		transform.position = new Vector3(originX, amplitude, 0f);
		if(Camera.main.GetComponent<MovingCamera>()){
			transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
		}
		m_FallingTimer.period = fallingPeriod;
		m_FallingTimer.Reset();
		m_PrepTimer.Reset();
		m_Arrow = Instantiate(m_ArrowPrefab);
		m_Arrow.transform.position = new Vector3(originX, 5.4f, 0f);
		if(Camera.main.GetComponent<MovingCamera>()){
			m_Arrow.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
		}

        luchaSoundEventInstance = SoundManager.CreateSoundInstance(superLuchaDisappearEvent);
        luchaSoundEventInstance.start();
        luchaSoundEventInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(m_Arrow.transform.position));
    }

	/// <summary>
	/// Candidate drop points are each player plus the midpoint of every pair, so 3 players give 3 +
	/// 3 = 6 points and no players give an empty list.
	/// </summary>
	List<Vector3> GenerateFallingPositions(List<PlayerCharacter> pChars) {
		List<Vector3> returnList = new List<Vector3>();
		if(pChars.Count >= 1) {
			for(int i = 0; i<pChars.Count; i++) {
				returnList.Add(pChars[i].transform.position);
				for(int j = i+1; j<pChars.Count; j++) {
					returnList.Add(((pChars[j].transform.position-pChars[i].transform.position)/2f)
						+pChars[i].transform.position);	
				}
			}
		}
		return returnList;
	}

	protected override void Update() {
		if(!falling) {
			// Only players that are not respawning and have no enabled GhostPlayer are targeted.
			List<PlayerCharacter> players = new List<PlayerCharacter>();
			foreach(GameObject player in m_GameManager.players) {
				if(player) {
					PlayerCharacter p = player.GetComponent<PlayerCharacter>();
					if(p && !p.isRespawning && !p.GetComponent<GhostPlayer>().enabled) {
						players.Add(p);
					}
				}
			}

			//DECISION
			float distance = -1f;
			// distance stays -1 when no candidate exists; otherwise it tracks the nearest
			// horizontal gap to the arrow.
			Vector3 fallingMove = Vector3.zero;
			foreach(Vector3 position in GenerateFallingPositions(players)) {
				Vector3 m = new Vector3(position.x - m_Arrow.transform.position.x, 0f, 0f);
				if(distance < 0f || m.magnitude < distance) {
					fallingMove = m;
					distance = fallingMove.magnitude;
				}
			}
			// Beyond 0.5 units the arrow keeps steering; closer than that, it drops once
			// CurrentTime exceeds 1.
			if(distance > 0.5f) {
				move = fallingMove.normalized;
			} else 
			if(distance > 0f && m_PrepTimer.CurrentTime() > 1f) {
				Fall();
			}
		}

		base.Update();

		if(falling){
			m_FallingTimer.Update(Time.deltaTime);
			// Descends 2·amplitude per fallingPeriod: with 8 and 3 that is about 5.33 units/s, a
			// drop of 16 units over the full period.
			transform.position -= new Vector3(0f, 2*amplitude/fallingPeriod*Time.deltaTime, 0f);
			if(m_FallingTimer.Over()){
				Finish();
			}
		} else {
			// While hovering, the position is rebuilt each frame so it follows the camera.
			transform.position = new Vector3(originX, amplitude, 0f);
			if(Camera.main.GetComponent<MovingCamera>()){
				transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
			}
			m_PrepTimer.Update(Time.deltaTime);
			// Running out of prep time forces the drop even without a target.
			if(m_PrepTimer.Over()){
				Fall();
			}
		}
	}

    protected override void Finish()
    {
		base.Finish();
    }

	private void Fall() {
		// Enables the hit collider, fixes originX at the arrow's x, and stops the looping sound
		// before playing the attack.
		falling = true;
		collision.GetComponent<PolygonCollider2D>().enabled = true;
		originX = m_Arrow.transform.position.x;
		transform.position = new Vector3(originX, amplitude, 0f);
		if(Camera.main.GetComponent<MovingCamera>()){
			transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
		}
		Destroy(m_Arrow);
		m_Arrow = null;

        luchaSoundEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        luchaSoundEventInstance.release();
        SoundManager.PlayOneShot(superLuchaAttackEvent, transform.position);
    }

	protected override void Move(Vector2 move, Vector2 attack, bool button) {
		// Acts only while hovering, since Fall destroys the arrow; the arrow is clamped to x
		// between -6 and 6 and pinned at height 5.4.
		if(!falling) {
			m_Arrow.transform.position += new Vector3(move.x*arrowSpeed*Time.deltaTime, 0f, 0f);
			if(m_Arrow.transform.position.x > 6f) {
				m_Arrow.transform.position = new Vector3(6f, m_Arrow.transform.position.y, m_Arrow.transform.position.z);
			}
			if(m_Arrow.transform.position.x < -6f) {
				m_Arrow.transform.position = new Vector3(-6f, m_Arrow.transform.position.y, m_Arrow.transform.position.z);
			}
			m_Arrow.transform.position = new Vector3(m_Arrow.transform.position.x, 5.4f, 0f);
			if(Camera.main.GetComponent<MovingCamera>()){
				m_Arrow.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
			}
			// Keeps the looping sound positioned on the arrow.
			luchaSoundEventInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(m_Arrow.transform.position));
			if(button) {
				Fall();
			}
		}
	}
}
}
