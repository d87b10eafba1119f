using UnityEngine;

namespace Splash
{
	/// <summary>
	/// The wrestler leaps off screen; an arrow marker slides along the top (stick, or toward the
	/// nearest opponent for the AI), then the wrestler drops onto the arrow's x, on the button or
	/// when the preparation runs out.
	/// </summary>
	public class SuperLucha : Super
	{
		[SerializeField] private GameObject m_ArrowPrefab;
		[SerializeField] private float arrowSpeed = 5f;
		[SerializeField] private float fallingPeriod = 1.5f;
		private const float amplitude = 8f;
		private Chronometer m_PrepTimer = new Chronometer(-1f, 3f);
		private Chronometer m_FallingTimer = new Chronometer(-1f, 1.5f);

		public GameObject m_Arrow;
		public bool falling;

		protected override void Start()
		{
			base.Start();
			m_Arrow = Instantiate(m_ArrowPrefab);
			m_Arrow.transform.position = new Vector3(transform.position.x, 5.4f, 0f) + ScrollOffset();
			transform.position = new Vector3(transform.position.x, amplitude, 0f) + ScrollOffset();
			m_FallingTimer.period = fallingPeriod;
			m_PrepTimer.Reset();
		}

		private Vector3 ScrollOffset()
		{
			return Camera.main.GetComponent<MovingCamera>() ? Camera.main.GetComponent<MovingCamera>().movingPos : Vector3.zero;
		}

		protected override void Update()
		{
			if (AI && !falling)
			{
				float distance = -1f;
				foreach (GameObject player in m_GameManager.players)
				{
					PlayerCharacter p = player ? player.GetComponent<PlayerCharacter>() : null;
					if (p && p.teamNumber != m_TeamNumber && !p.isRespawning && !p.isInvincible() && !p.GetComponent<GhostPlayer>().enabled)
					{
						float dx = p.transform.position.x - m_Arrow.transform.position.x;
						if (distance < 0f || Mathf.Abs(dx) < distance)
						{
							distance = Mathf.Abs(dx);
							move = new Vector2(Mathf.Sign(dx), 0f);
						}
					}
				}
				// Close enough after a second of aiming: drop.
				if (distance >= 0f && distance < 0.5f)
				{
					move = Vector2.zero;
					m_Button = m_PrepTimer.CurrentTime() > 1f;
				}
			}

			base.Update();

			if (falling)
			{
				m_FallingTimer.Update(Time.deltaTime);
				transform.position -= new Vector3(0f, 2f * amplitude / fallingPeriod * Time.deltaTime, 0f);
				if (m_FallingTimer.Over())
				{
					Finish();
				}
			}
			else
			{
				m_PrepTimer.Update(Time.deltaTime);
				if (m_PrepTimer.Over())
				{
					Fall();
				}
			}
		}

		private void Fall()
		{
			falling = true;
			collision.GetComponent<Collider2D>().enabled = true;
			transform.position = new Vector3(m_Arrow.transform.position.x, amplitude, 0f) + ScrollOffset();
			Destroy(m_Arrow);
			m_Arrow = null;
			m_FallingTimer.Reset();
		}

		protected override void Finish()
		{
			if (m_Arrow != null)
			{
				Destroy(m_Arrow);
			}
			base.Finish();
		}

		protected override void Move(Vector2 move, Vector2 attack, bool button)
		{
			if (falling)
			{
				return;
			}
			// The arrow stays on the top edge, its x within -6..6 of the view.
			float x = System.Math.Clamp(m_Arrow.transform.position.x - ScrollOffset().x + move.x * arrowSpeed * Time.deltaTime, -6f, 6f);
			m_Arrow.transform.position = new Vector3(x, 5.4f, 0f) + ScrollOffset();
			if (button)
			{
				Fall();
			}
		}
	}
}
