using UnityEngine;

namespace Splash
{
	/// <summary>
	/// The koala rolls around the stage for the super's duration (stick, or toward the nearest
	/// opponent for the AI); its hit zone around it is on the whole time. The button gives a short
	/// burst of speed.
	/// </summary>
	public class SuperKoala : Super
	{
		[SerializeField] private float rollSpeed = 6f;
		[SerializeField] private float superPeriod = 5f;
		private Chronometer m_BurstTimer = new Chronometer(-1f, 0.3f);

		protected override void Start()
		{
			base.Start();
			superTimer.period = superPeriod;
			superTimer.Reset();
		}

		protected override void Update()
		{
			if (AI)
			{
				float distance = -1f;
				foreach (GameObject player in m_GameManager.players)
				{
					PlayerCharacter p = player ? player.GetComponent<PlayerCharacter>() : null;
					if (p && p.teamNumber != m_TeamNumber && !p.isRespawning && !p.isInvincible() && !p.GetComponent<GhostPlayer>().enabled)
					{
						Vector3 toPlayer = p.centerPosition - transform.position;
						if (distance < 0f || toPlayer.magnitude < distance)
						{
							distance = toPlayer.magnitude;
							move = toPlayer.normalized;
						}
					}
				}
			}

			base.Update();
			StayOnScreen();

			superTimer.Update(Time.deltaTime);
			if (superTimer.Over())
			{
				Finish();
			}
		}

		protected override void Move(Vector2 move, Vector2 attack, bool button)
		{
			if (button)
			{
				m_BurstTimer.Reset();
			}
			m_BurstTimer.Update(Time.deltaTime);
			float speed = m_BurstTimer.Over() ? rollSpeed : 2f * rollSpeed;
			transform.position += new Vector3(move.x, move.y, 0f) * speed * Time.deltaTime;
			if (move.x > 0.1f && !m_Right || move.x < -0.1f && m_Right)
			{
				Flip();
			}
		}
	}
}
