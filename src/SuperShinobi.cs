/*
 * Runs a two-shuriken super in two phases. Start spawns two aim zones tilted +30 and -30 degrees,
 * and during TARGETING player input, or the AI block in Update, rotates them. A button press or
 * the prep timer running out calls Attack, which launches one shuriken along each zone, destroys
 * the zones and switches to SHURIKEN. In that phase petals trail both shurikens until the shuriken
 * timer ends and Finish returns the player to its spawn point.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class SuperShinobi : Super
{
	[SerializeField]
	private GameObject superZonePrefab;

    public GameObject shurikenPrefab;

    [SerializeField]
	private GameObject sakuraPetalPrefab;

	public GameObject superZoneLeft;

	public GameObject superZoneRight;

	private float superZoneLeftY;

	private float superZoneRightY;

	private const float moveSpeed = 4f;

	private const float rotateSpeed = 50f;

	private GameObject shurikenLeft;

	private GameObject shurikenRight;

	private Chronometer m_PrepTimer = new Chronometer(-1f, 3f);

	private Chronometer m_ShurikenTimer = new Chronometer(-1f, 0.7f);

	private Chronometer m_PetalTimer = new Chronometer(-1f, 0.025f);

	public SuperState state;

	/// <summary>
	/// Attack divides this by the shuriken timer's period, giving a speed of 52 units per period.
	/// </summary>
	private float shurikenVelocity = 52f;

	[SerializeField]
	[FMODUnity.EventRef]
	private string superShurikenEvent;

	protected override void Start()
	{
		this.superZoneLeft = UnityEngine.Object.Instantiate<GameObject>(this.superZonePrefab);
		this.superZoneLeft.transform.position = Vector3.zero;
		this.superZoneLeft.transform.eulerAngles = new Vector3(0f, 0f, 30f);
		this.superZoneRight = UnityEngine.Object.Instantiate<GameObject>(this.superZonePrefab);
		this.superZoneRight.transform.position = Vector3.zero;
		this.superZoneRight.transform.eulerAngles = new Vector3(0f, 0f, -30f);
		if (Camera.main.GetComponent<MovingCamera>() != null)
		{
			this.superZoneLeft.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
			this.superZoneRight.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
		}
		this.m_PrepTimer.Reset();
		base.Start();
	}

	private void Attack()
	{
		this.state = SuperState.SHURIKEN;
		this.m_ShurikenTimer.Reset();
		this.shurikenLeft = UnityEngine.Object.Instantiate<GameObject>(this.shurikenPrefab);
		this.shurikenLeft.GetComponent<SuperCollision>().super = this;
		// The left shuriken starts 13 units behind its zone along the zone's angle and flies
		// forward. For a 30-degree zone it starts at the zone position minus (11.26, 6.5) and
		// moves along (0.866, 0.5).
		this.shurikenLeft.transform.position = new Vector3(-Mathf.Cos(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, -Mathf.Sin(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, 0f) + this.superZoneLeft.transform.position;
		this.shurikenLeft.GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Cos(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI), Mathf.Sin(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI)) * this.shurikenVelocity / this.m_ShurikenTimer.period;
		this.shurikenRight = UnityEngine.Object.Instantiate<GameObject>(this.shurikenPrefab);
		this.shurikenRight.GetComponent<SuperCollision>().super = this;
		// The right shuriken mirrors this: it starts 13 units along its zone's angle and flies
		// back, so at -30 degrees it starts at plus (11.26, -6.5) and moves along (-0.866, 0.5).
		this.shurikenRight.transform.position = new Vector3(Mathf.Cos(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, Mathf.Sin(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, 0f) + this.superZoneRight.transform.position;
		this.shurikenRight.GetComponent<Rigidbody2D>().velocity = new Vector2(-Mathf.Cos(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI), -Mathf.Sin(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI)) * this.shurikenVelocity / this.m_ShurikenTimer.period;
		SoundManager.PlayOneShot(this.superShurikenEvent, base.transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);
		UnityEngine.Object.Destroy(this.superZoneLeft);
		UnityEngine.Object.Destroy(this.superZoneRight);
	}

	/// <summary>
	/// Returns the flight direction Attack gives the chosen shuriken from its zone's current angle,
	/// or zero once that zone has been destroyed.
	/// </summary>
	public Vector3 GetShurikenDirection(bool left)
	{
		if (left)
		{
			if (this.superZoneLeft != null)
			{
				return new Vector2(Mathf.Cos(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI), Mathf.Sin(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI));
			}
		}
		else if (this.superZoneRight != null)
		{
			return new Vector2(-Mathf.Cos(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI), -Mathf.Sin(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI));
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Returns the launch point Attack uses for the chosen shuriken, 13 units from its zone, or
	/// zero once the zone is gone.
	/// </summary>
	public Vector3 GetShurikenPosition(bool left)
	{
		if (left)
		{
			if (this.superZoneLeft != null)
			{
				return new Vector3(-Mathf.Cos(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, -Mathf.Sin(this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, 0f) + this.superZoneLeft.transform.position;
			}
		}
		else if (this.superZoneRight != null)
		{
			return new Vector3(Mathf.Cos(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, Mathf.Sin(this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI) * 13f, 0f) + this.superZoneRight.transform.position;
		}
		return Vector3.zero;
	}

	protected override void Update()
	{
		// For each zone, the AI picks the eligible enemy with the smallest signed angle to the
		// zone's aim, then sets move, attack and button before base.Update runs.
		if (this.AI && this.state == SuperState.TARGETING)
		{
            /** Deciding where to aim with both Shurikens */

			ShinobiAIMovement leftMovement = ShinobiAIMovement.None;
			ShinobiAIMovement rightMovement = ShinobiAIMovement.None;
			float leftBestAngle = -1f;
			float rightBestAngle = -1f;
			foreach (GameObject playerObject in this.m_GameManager.players)
			{
				if (playerObject)
				{
					PlayerCharacter target = playerObject.GetComponent<PlayerCharacter>();
					// Eligible targets are other players on another team who are not invincible,
					// respawning, in ghost form or carrying a GoldPack. The ghost check assumes
					// every player has a GhostPlayer component.
					if (target && target.playerNumber != this.m_PlayerNumber && !target.isInvincible() && !target.isRespawning && !target.GetComponent<GhostPlayer>().enabled && !target.playerItems.GoldPack && this.m_TeamNumber != target.teamNumber)
					{
						float leftRadians = this.superZoneLeft.transform.eulerAngles.z / 180f * Mathf.PI;
						float rightRadians = this.superZoneRight.transform.eulerAngles.z / 180f * Mathf.PI;
						Vector3 toTarget = target.transform.position - this.superZoneLeft.transform.position;
						Vector3 leftAim = 10f * new Vector3(Mathf.Cos(leftRadians), Mathf.Sin(leftRadians), 0f);
						Vector3 rightAim = 10f * new Vector3(Mathf.Cos(rightRadians), Mathf.Sin(rightRadians), 0f);
						// The sign of the cross product's z makes the angle positive when the
						// target lies counter-clockwise of the left zone's aim.
						float leftAngle = Vector3.Angle(toTarget, leftAim) * Mathf.Sign(Vector3.Cross(leftAim, toTarget).z);
						float rightAngle = Vector3.Angle(rightAim, toTarget) * Mathf.Sign(Vector3.Cross(toTarget, rightAim).z);
						if (!leftMovement.targeting || Mathf.Abs(leftBestAngle) > Mathf.Abs(leftAngle))
						{
							leftMovement.targeting = true;
							leftMovement.nextAngle = leftAngle;
							leftBestAngle = leftAngle;
						}
						if (!rightMovement.targeting || Mathf.Abs(rightBestAngle) > Mathf.Abs(rightAngle))
						{
							rightMovement.targeting = true;
							rightMovement.nextAngle = rightAngle;
							rightBestAngle = rightAngle;
						}
					}
				}
			}
			if (leftMovement.targeting)
			{
				// Because nextAngle always equals the best angle, this fires only for angles
				// strictly between 0 and 5 degrees: 3 fires, -3 does not.
				if (Mathf.Abs(leftMovement.nextAngle) < 5f && leftBestAngle > 0f)
				{
					this.m_Button = true;
				}
				// In Move a positive move.x increases the left zone's angle, so a positive target
				// angle turns the zone counter-clockwise toward the target. Mathf.Sign(0) is 1, so
				// the zone still turns when the angle is exactly zero.
				this.move = new Vector2(Mathf.Sign(leftMovement.nextAngle), 0f).normalized;
			}
			if (rightMovement.targeting)
			{
				if (Mathf.Abs(rightMovement.nextAngle) < 5f && rightBestAngle > 0f)
				{
					this.m_Button = true;
				}
				// Move subtracts the right zone's rotation, hence the negated sign here.
				this.attack = new Vector2(-Mathf.Sign(rightMovement.nextAngle), 0f).normalized;
			}
		}
		base.Update();
		if (this.state == SuperState.TARGETING)
		{
			this.m_PrepTimer.Update(Time.deltaTime);
			if (this.m_PrepTimer.Over())
			{
				this.Attack();
			}
			// Each frame the zones are re-anchored at x = 0 and their stored heights, plus the
			// camera offset, so camera motion carries them along.
			this.superZoneLeft.transform.position = new Vector3(0f, this.superZoneLeftY, 0f);
			this.superZoneRight.transform.position = new Vector3(0f, this.superZoneRightY, 0f);
			if (Camera.main.GetComponent<MovingCamera>())
			{
				this.superZoneLeft.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
				this.superZoneRight.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
				return;
			}
		}
		else if (this.state == SuperState.SHURIKEN)
		{
			this.m_PetalTimer.Update(Time.deltaTime);
			if (this.m_PetalTimer.Over())
			{
				// The timer's time is read before Reset and added back after it, carrying the
				// excess into the next interval so the petal rate stays even across frames. Each
				// petal is destroyed after 0.2 seconds.
				float overflow = this.m_PetalTimer.time;
				this.m_PetalTimer.Reset();
				this.m_PetalTimer.time += overflow;
				GameObject leftPetal = UnityEngine.Object.Instantiate<GameObject>(this.sakuraPetalPrefab);
				leftPetal.transform.position = this.shurikenLeft.transform.position;
				UnityEngine.Object.Destroy(leftPetal, 0.2f);
				GameObject rightPetal = UnityEngine.Object.Instantiate<GameObject>(this.sakuraPetalPrefab);
				rightPetal.transform.position = this.shurikenRight.transform.position;
				UnityEngine.Object.Destroy(rightPetal, 0.2f);
			}
			this.m_ShurikenTimer.Update(Time.deltaTime);
			if (this.m_ShurikenTimer.Over())
			{
				this.Finish();
			}
		}
	}

	protected override void Finish()
	{
		// Sends the origin player to the spawn child named "Player" plus its numeric player
		// number, then removes both shurikens before the base cleanup.
		this.m_OriginPlayer.transform.position = this.m_GameManager.spawn.transform.Find("Player" + (int)this.m_OriginPlayer.GetComponent<PlayerCharacter>().playerNumber).position;
		UnityEngine.Object.Destroy(this.shurikenLeft);
		UnityEngine.Object.Destroy(this.shurikenRight);
		base.Finish();
	}

	/// <summary>
	/// Acts only while targeting: a button press fires at once, and horizontal move and attack
	/// input rotate the left and right zones at 50 degrees per second in opposite senses.
	/// </summary>
	protected override void Move(Vector2 move, Vector2 attack, bool button)
	{
		if (this.state == SuperState.TARGETING)
		{
			if (button)
			{
				this.Attack();
			}
			this.superZoneLeft.transform.eulerAngles += new Vector3(0f, 0f, 50f * move.x * Time.deltaTime);
			this.superZoneRight.transform.eulerAngles -= new Vector3(0f, 0f, 50f * attack.x * Time.deltaTime);
		}
	}

	/// <summary>
	/// Per-zone AI result: the chosen signed angle and whether any target was found.
	/// </summary>
	private struct ShinobiAIMovement
	{
		public float nextAngle;

		public bool targeting;

		public ShinobiAIMovement(float angle, bool targeting = true)
		{
			this.nextAngle = angle;
			this.targeting = targeting;
		}

		/// <summary>
		/// A static struct value; assigning it to a local copies it, so the AI's edits never change
		/// None.
		/// </summary>
		public static ShinobiAIMovement None = new ShinobiAIMovement(0f, false);
	}

	public enum SuperState
	{
		TARGETING,
		SHURIKEN
	}
}
}
