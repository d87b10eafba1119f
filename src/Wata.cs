using UnityEngine;

namespace Splash
{
	/// <summary>
	/// A water shot. Start launches it at initAngle (degrees) with initSpeed and puts it on the
	/// water layer named in layer; it carries its shooter, team and gun for whoever it hits. Ground
	/// and platforms make it splash, the game limit removes it, and a hit target calls Finish.
	/// </summary>
	public class Wata : MonoBehaviour
	{
		public Rigidbody2D m_Rigidbody2D;
		public GameManager gameManager;

		public PlayerNumber originPlayerNumber = PlayerNumber.NONE;
		public PlayerNumber playerNumber = PlayerNumber.NONE;
		public int teamNumber;
		public GunMode playerGunMode = GunMode.NormalGun;
		/// <summary>
		/// Name of the collision layer, "Water" plus the team (or player) number.
		/// </summary>
		public string layer;

		public float initAngle;
		public float initSpeed = 15f;

		public bool isSuper;
		public bool isRain;
		public bool isSenti;
		public bool isMega;
		public bool isLevelGimmick;

		/// <summary>
		/// True once launched: from then on the body's velocity gives the shot's direction.
		/// </summary>
		public bool ready;
		public bool finish;

		protected virtual void Start()
		{
			if (gameManager == null && GameObject.Find("GameManager") != null)
			{
				gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
			}
			// Shooters that only name the layer leave the object's layer to the shot.
			if (!string.IsNullOrEmpty(layer))
			{
				gameObject.layer = LayerMask.NameToLayer(layer);
			}
			m_Rigidbody2D = GetComponent<Rigidbody2D>();
			m_Rigidbody2D.velocity = new Vector2(initSpeed * Mathf.Cos(initAngle / 180f * Mathf.PI), initSpeed * Mathf.Sin(initAngle / 180f * Mathf.PI));
			transform.eulerAngles = new Vector3(0f, 0f, initAngle);
			ready = true;
		}

		/// <summary>
		/// The shot turns to face where it flies.
		/// </summary>
		protected virtual void FixedUpdate()
		{
			if (!finish && m_Rigidbody2D != null && m_Rigidbody2D.velocity.magnitude > 0f)
			{
				transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(m_Rigidbody2D.velocity.y, m_Rigidbody2D.velocity.x) / Mathf.PI * 180f);
			}
		}

		/// <summary>
		/// Players, targets and bosses react to the shot themselves and call Finish.
		/// </summary>
		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			string hitLayer = LayerMask.LayerToName(collider.gameObject.layer);
			if (hitLayer == "GameLimit")
			{
				Destroy(gameObject);
			}
			else if (hitLayer == "Ground" || hitLayer == "MovingPlatform")
			{
				Finish();
			}
		}

		/// <summary>
		/// Splashes once: the shot stops and is removed at the end of the frame.
		/// </summary>
		public virtual void Finish()
		{
			if (finish)
			{
				return;
			}
			finish = true;
			if (m_Rigidbody2D != null)
			{
				m_Rigidbody2D.velocity = Vector2.zero;
			}
			Destroy(gameObject);
		}

		/// <summary>
		/// Like the arm, the shot is drawn 10 sorting orders higher per player number, so each
		/// player's water layers with that player.
		/// </summary>
		public void setLayer(PlayerNumber playerNumber)
		{
			Renderer shotRenderer = GetComponent<Renderer>();
			if (shotRenderer != null)
			{
				shotRenderer.sortingOrder += (int)playerNumber * 10;
			}
		}
	}
}
