using UnityEngine;

namespace Splash
{
	/// <summary>
	/// The hunter's sight: it moves with the stick (the AI drives it to its prey) and locks on the
	/// opponent nearest to it (targetPlayer). On the button, or when aiming runs out, the shot
	/// lands on the sight for a moment and the super ends.
	/// </summary>
	public class SuperHunter : Super
	{
		[SerializeField] private float sightSpeed = 8f;
		private Chronometer m_AimTimer = new Chronometer(-1f, 3f);
		private Chronometer m_ShotTimer = new Chronometer(-1f, 0.2f);
		private bool shooting;

		public PlayerCharacter targetPlayer;

		protected override void Start()
		{
			base.Start();
			m_AimTimer.Reset();
		}

		protected override void Update()
		{
			if (!shooting)
			{
				targetPlayer = null;
				float distance = -1f;
				foreach (GameObject player in m_GameManager.players)
				{
					PlayerCharacter p = player ? player.GetComponent<PlayerCharacter>() : null;
					if (p && p.teamNumber != m_TeamNumber && !p.isRespawning && !p.isInvincible() && !p.GetComponent<GhostPlayer>().enabled)
					{
						float d = (p.centerPosition - transform.position).magnitude;
						if (distance < 0f || d < distance)
						{
							distance = d;
							targetPlayer = p;
						}
					}
				}
				if (AI && targetPlayer != null)
				{
					move = (targetPlayer.centerPosition - transform.position).normalized;
					// Fires once the prey is in the sight.
					m_Button = distance < 0.3f;
				}
			}

			base.Update();
			StayOnScreen();

			if (shooting)
			{
				m_ShotTimer.Update(Time.deltaTime);
				if (m_ShotTimer.Over())
				{
					Finish();
				}
			}
			else
			{
				m_AimTimer.Update(Time.deltaTime);
				if (m_AimTimer.Over())
				{
					Shoot();
				}
			}
		}

		private void Shoot()
		{
			shooting = true;
			collision.GetComponent<Collider2D>().enabled = true;
			m_ShotTimer.Reset();
		}

		protected override void Move(Vector2 move, Vector2 attack, bool button)
		{
			if (shooting)
			{
				return;
			}
			transform.position += new Vector3(move.x, move.y, 0f) * sightSpeed * Time.deltaTime;
			if (button)
			{
				Shoot();
			}
		}
	}
}
