/*
 * Handles the local player's collisions on top of PlayerCharacter. A dash that lands on Ground or
 * MovingPlatform ends the dash, plays the landing sound and a half-second landing effect, and
 * knocks nearby grounded players away. On Ground it also presses slot and clock platform buttons
 * and starts the squish. Enter and exit callbacks track the TangoPlatform and MovingPlatform
 * currently touched, and SetGhostMode hands the player's identity to a GhostPlayer.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class LocalPlayerCharacter : PlayerCharacter
	{
		protected override void Start()
		{
			base.Start();
		}

		protected override void Update()
		{
			base.Update();
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();
			// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so these timers
			// advance at the physics rate.
			this.m_DeathStatDashedTimer.Update(Time.deltaTime);
			this.m_DeathStatDashing.Update(Time.deltaTime);
		}

		protected override void OnCollisionEnter2D(Collision2D collider)
		{
			// While the player is respawning, no collision is processed, so platform references
			// stay as they were and dash landings do nothing.
			if (this.isRespawning)
			{
				return;
			}
			if (LayerMask.LayerToName(collider.gameObject.layer) == "Ground")
			{
				if (collider.gameObject.GetComponent<TangoPlatform>() != null)
				{
					this.tangoPlatform = collider.gameObject.GetComponent<TangoPlatform>();
				}
				if (this.dashing)
				{
					if (collider.gameObject.GetComponent<SlotPlatform>() != null)
					{
						collider.gameObject.GetComponent<SlotPlatform>().PressButton(this);
					}
					if (collider.gameObject.GetComponent<ClockPlatform>() != null)
					{
						collider.gameObject.GetComponent<ClockPlatform>().PressButton();
					}
					this.soundManager.PlaySound(PlayerSoundManager.PlayerSound.DASHLAND, false, 1f, SoundManager.PlayerPitch.NONE);
					GameObject landingEffect = UnityEngine.Object.Instantiate<GameObject>(this.landingFX);
					landingEffect.transform.position = base.transform.position;
					this.dashing = false;
					this.skwish = true;
					this.skwishTimer.Reset();
					Destroy(landingEffect, 0.5f);
					this.DashGroundAttack();
				}
			}
			// This is checked separately from the Ground branch. A dash landing here skips the
			// buttons and the squish, and platform is set on every contact, to null when the
			// object has no MovingPlatform.
			if (collider.gameObject.layer == LayerMask.NameToLayer("MovingPlatform"))
			{
				if (this.dashing)
				{
					GameObject landingEffect = UnityEngine.Object.Instantiate<GameObject>(this.landingFX);
					landingEffect.transform.position = base.transform.position;
					Destroy(landingEffect, 0.5f);
					this.soundManager.PlaySound(PlayerSoundManager.PlayerSound.DASHLAND, false, 1f, SoundManager.PlayerPitch.NONE);
					this.dashing = false;
					this.DashGroundAttack();
				}
				this.platform = collider.gameObject.GetComponent<MovingPlatform>();
			}
		}

		protected override void OnCollisionExit2D(Collision2D collider)
		{
			if (LayerMask.LayerToName(collider.gameObject.layer) == "Ground")
			{
				if (collider.gameObject.GetComponent<TangoPlatform>() != null)
				{
					// The reference is cleared on leaving any Ground object that carries a
					// TangoPlatform, not only the stored one.
					this.tangoPlatform = null;
				}
			}
			if (collider.gameObject.layer == LayerMask.NameToLayer("MovingPlatform"))
			{
				this.platform = null;
			}
		}

		protected override void OnTriggerEnter2D(Collider2D collider)
		{
			if (this.playerItems == null)
			{
				// playerItems is fetched here when still null, before the base trigger handler
				// runs.
				this.playerItems = base.GetComponent<PlayerItems>();
			}
			base.OnTriggerEnter2D(collider);
		}

		public override void GoldPacked()
		{
			this.m_GoldPackedTimer.Reset();
		}

		private void DashGroundAttack()
		{
			// Every other grounded PlayerCharacter within radius 1 is pushed straight away from
			// this player with force 500 and gets a hard impact effect. A target one unit to the
			// right gets a push of (500, 0).
			Collider2D[] array = Physics2D.OverlapCircleAll(base.transform.position, 1f);
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].gameObject.GetComponent<PlayerCharacter>() != null)
				{
					PlayerCharacter component = array[i].gameObject.GetComponent<PlayerCharacter>();
					if (component != this && component.grounded)
					{
						component.m_PlayerPhysics.AddForce((component.transform.position - base.transform.position).normalized * dashGroundForce, 3);
						this.playerFX.impactHardFX(component.transform.position, true);
					}
				}
			}
		}

		public override void RecoilGoldpack(Vector2 recoilDir)
		{
			this.goldpackRecoilDir = recoilDir;
			this.goldpackRecoil = true;
			this.goldpackRecoilTimer.Reset();
		}

		public override void SetGhostMode()
		{
			this.shadow.SetActive(false);
			this.clouds.gameObject.SetActive(true);
			if (this.gameManager == null)
			{
				// When no GameManager is assigned, it is found by the object name GameManager.
				this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
			}
			// playerNumber is 1-based, so player 2 reads index 1 of the characters and controls
			// lists.
			base.GetComponent<GhostPlayer>().charaName = this.gameManager.gameData.characters[(int)this.playerNumber - 1];
			base.GetComponent<GhostPlayer>().playerNumber = this.playerNumber;
			base.GetComponent<GhostPlayer>().teamNumber = this.teamNumber;
			base.GetComponent<GhostPlayer>().joystickNumber = this.gameManager.gameData.controls[(int)this.playerNumber - 1];
			base.GetComponent<GhostPlayer>().inputType = this.inputType;
			base.GetComponent<GhostPlayer>().enabled = true;
			// The GhostPlayer is enabled before the super manager, the collisions component and
			// this component are destroyed. Unity removes them at the end of the frame.
			Destroy(this.superManager);
			Destroy(this.playerCollisions);
			Destroy(this);
		}

		public Chronometer againstRightTimer = new Chronometer(-1f, 1.5f);

		public Chronometer againstLeftTimer = new Chronometer(-1f, 1.5f);

		public LayerMask m_WhatIsGround;

		private const float k_GroundedRadius = 0.2f;

		public float bounceDashForce;

		private const float dashGroundForce = 500f;

		public GameObject landingFX;

		public int[] ImpactStats;
	}
}
