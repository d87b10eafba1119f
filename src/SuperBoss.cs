/*
 * Base for a temporary boss form. Each frame Update hands the pending move, attack and button
 * input to the overridable Move and then clears the button; Finish destroys this object and
 * reactivates the big boss.
 */
using UnityEngine;

namespace Splash{
public class SuperBoss : MonoBehaviour {
	public BigBoss bigBoss;
	protected ArcadeGameManager m_GameManager;
	protected bool m_Button;

	public SuperBossCollision collision;

	protected Vector2 move = Vector2.zero;
	protected Vector2 attack = Vector2.zero;

	protected virtual void Start() {
		m_GameManager = GameObject.Find("GameManager").GetComponent<ArcadeGameManager>();
	}

	protected virtual void Update() {
		Move(move, attack, m_Button);
		m_Button = false;
	}

	protected virtual void Move(Vector2 move, Vector2 attack, bool button){
	}

	protected virtual void Finish(){
		Destroy(gameObject);
		bigBoss.gameObject.SetActive(true);
		bigBoss.UnSuper();
	}
}
}
