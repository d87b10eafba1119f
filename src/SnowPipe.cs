/*
 * Holds a pipe's particle systems, its collider and its idle and shoot periods, and loads those
 * inspector periods into two timers at start.
 */
using UnityEngine;

namespace Splash{
public class SnowPipe : MonoBehaviour {

	private enum PipeState
	{
		IDLE, SHOOT
	}

	[SerializeField] ParticleSystem[] iceyParticules;
	[SerializeField] PolygonCollider2D m_Collider;

	[SerializeField] float idlePeriod=.0f;
	[SerializeField] float shootPeriod=1.0f;
	Chronometer idleTimer = new Chronometer (-1.0f, 0.0f);
	Chronometer shootTimer = new Chronometer (-1.0f, 0.0f);


	// Use this for initialization
	void Start () {
		// Field initializers cannot read other instance fields, so the periods are copied here.
		idleTimer.period = idlePeriod;
		shootTimer.period = shootPeriod;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
}
