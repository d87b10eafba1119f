/*
 * Base per-player input controller. Update polls SplashInputManager on each unpaused frame and
 * stores move, reactor, aim and button flags, also setting rumble, the arm angle, pause and dash
 * aiming. FixedUpdate forwards these to the enabled GhostPlayer or PlayerCharacter and clears the
 * one-shot flags. Joystick players also listen for controller attach and detach events from Start
 * until OnDestroy: they pause when their own pad is removed and take over a pad when one is
 * attached.
 */
using System;
using UnityEngine;

namespace Splash
{
	[RequireComponent(typeof(Player))]
	public class UserControl : MonoBehaviour
{
	public Vector3 m_Attack = Vector3.zero;

	protected Arm armController;

	/// <summary>
	/// This and m_DashPrep are set on a press in Update and cleared only after FixedUpdate forwards
	/// them, so a press is not lost when several frames pass between physics steps.
	/// </summary>
	protected bool m_Super;

	protected bool m_DashPrep;

	public float m_Reactor;

	public float m_Move;

	public bool m_Jump;

	protected PlayerCharacter dashingTargetPlayer;

	protected bool dashing;

	protected bool isXinput;

	protected GameObject pauseScreen;

	protected GameManager gameManager;

	protected bool confirm;

	protected const float maxDashRange = 4f;

	protected PlayerCharacter pChar;

	protected virtual void Start()
	{
		this.pChar = base.GetComponent<PlayerCharacter>();
		this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		this.pauseScreen = this.gameManager.view.pauseScreen;
		this.armController = base.transform.Find("ArmPivot").GetComponent<Arm>();
		// Only joystick players subscribe. OnDestroy removes the handlers regardless, and removing
		// a handler that was never added leaves the delegate unchanged.
		if (base.GetComponent<Player>().inputType == InputType.Joystick)
		{
			SplashInputManager.OnDeviceDetached += this.ControllerUnplugged;
			SplashInputManager.OnDeviceAttached += this.ControllerPlugged;
		}
	}

	private void OnDestroy()
	{
		SplashInputManager.OnDeviceDetached -= this.ControllerUnplugged;
		SplashInputManager.OnDeviceAttached -= this.ControllerPlugged;
	}

	protected void ControllerUnplugged(SplashInputManager.ControllerID controllerID)
	{
		PlayerNumber playerNumber = base.GetComponent<Player>().playerNumber;
		SplashInputManager.ControllerID playerController = this.gameManager.gameData.controllers[(int)(playerNumber - PlayerNumber.PLAYER1)];
		if (controllerID == null)
		{
			return;
		}
		Debug.Log("Unplugged joystick " + controllerID.guid + " and player GUID: " + playerController.guid);
		// Pauses only when the removed pad is this player's stored controller and the game is not
		// already paused. The pause screen is re-initialised for every non-null controller.
		if (controllerID.guid == playerController.guid && !this.gameManager.isPause)
		{
			this.Pause(playerNumber);
		}
		this.pauseScreen.GetComponent<PauseScreen>().Init();
	}

	protected void ControllerPlugged(SplashInputManager.ControllerID controllerID)
	{
		if (controllerID == null)
		{
			return;
		}
		PlayerNumber playerNumber = base.GetComponent<Player>().playerNumber;
		SplashInputManager.ControllerID playerController = this.gameManager.gameData.controllers[(int)(playerNumber - PlayerNumber.PLAYER1)];
		Debug.Log("Plugged joystick " + controllerID.guid + " and player GUID: " + playerController.guid);
		// A player with no joystick but a stored controller GUID takes the newly attached pad's
		// index, whichever pad it is.
		if (base.GetComponent<Player>().joystickNumber == ControllerNumber.NONE && playerController.guid != Guid.Empty)
		{
			Singleton<SplashInputManager>.Instance.AssignController(playerNumber, controllerID.controllerIndex);
			base.GetComponent<Player>().joystickNumber = controllerID.controllerIndex;
		}
		if (base.GetComponent<PlayerCharacter>())
		{
			// Writes the stored controller's index, not the new pad's, into the control table.
			this.gameManager.gameData.controls[(int)(base.GetComponent<Player>().playerNumber - PlayerNumber.PLAYER1)] = playerController.controllerIndex;
		}
		this.pauseScreen.GetComponent<PauseScreen>().Init();
	}

	protected virtual void Update()
	{
		// While paused nothing is polled, so latched flags wait for FixedUpdate, and move and aim
		// keep their last values.
		if (this.gameManager.isPause)
		{
			return;
		}
		Player player = base.GetComponent<Player>();
		// Joystick players need an assigned pad; keyboard players are always polled.
		if ((player.inputType == InputType.Joystick && player.joystickNumber != ControllerNumber.NONE) || player.inputType == InputType.KeyboardMouse)
		{
			// Rumble strength is 0.7 for strong shaking and 0.35 for slow shaking; otherwise
			// rumble is switched off every frame.
			if (player.isShacking)
			{
				Singleton<SplashInputManager>.Instance.Vibrate(player.playerNumber, 0.7f);
			}
			else if (player.isSlowShacking)
			{
				Singleton<SplashInputManager>.Instance.Vibrate(player.playerNumber, 0.35f);
			}
			else
			{
				Singleton<SplashInputManager>.Instance.Vibrate(player.playerNumber, 0f);
			}
			this.m_Reactor = Singleton<SplashInputManager>.Instance.GetStick(player.playerNumber, SplashInputManager.StickType.MOVE).y;
			// True only on the frame the confirm button goes down; that same press also calls
			// Confirm.
			this.m_Jump = Singleton<SplashInputManager>.Instance.GetButton(player.playerNumber, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED);
			if (this.m_Jump)
			{
				this.Confirm();
			}
			if (Singleton<SplashInputManager>.Instance.GetButton(player.playerNumber, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED))
			{
				this.Cancel();
			}
			Vector2 stick = Singleton<SplashInputManager>.Instance.GetStick(player.playerNumber, SplashInputManager.StickType.SHOOT);
			if (player.inputType == InputType.KeyboardMouse)
			{
				// For keyboard and mouse, the SHOOT value minus the player's 2D position serves as
				// the aim offset. It is reversed for KMInvFire and zero when neither button is
				// held, then clamped to length 1, so (3, 4) becomes (0.6, 0.8).
				if (Input.GetButton("KMFire"))
				{
					stick -= base.transform.position.to2();
				}
				else if (Input.GetButton("KMInvFire"))
				{
					stick -= base.transform.position.to2();
					stick = -stick;
				}
				else
				{
					stick = Vector2.zero;
				}
				if (stick.magnitude > 1f)
				{
					stick.Normalize();
				}
			}
			// Dead zone: at least one component must exceed 0.1 in size, so (0.05, 0.08) clears
			// the aim while (0.2, 0) keeps it.
			if (stick.x > 0.1f || stick.x < -0.1f || stick.y > 0.1f || stick.y < -0.1f)
			{
				this.m_Attack = new Vector3(stick.x, stick.y, 0f);
				float angle = Arm.Attack2Angle(this.m_Attack, base.transform.localScale.x);
				// The arm turns only when no laser is firing, the gun is not the scatter gun or
				// its contactShotGunTimer is over, the Intro flag is off, time is not frozen, and
				// the character is not icey.
				if (this.armController != null && this.armController.laserMode != LaserMode.FIRE && (this.armController.gunMode != GunMode.ScatterGun || this.armController.contactShotGunTimer.Over()) && !this.gameManager.Intro && Time.deltaTime != 0f && (this.pChar == null || !this.pChar.icey))
				{
					this.armController.angle = angle;
				}
			}
			else
			{
				this.m_Attack = Vector3.zero;
			}
			this.m_Move = Singleton<SplashInputManager>.Instance.GetStick(player.playerNumber, SplashInputManager.StickType.MOVE).x;
			if (this.pauseScreen != null && Singleton<SplashInputManager>.Instance.GetButton(player.playerNumber, SplashInputManager.ButtonAction.START, SplashInputManager.ButtonStatus.WAS_PRESSED) && !this.gameManager.Exited)
			{
				this.Pause(player.playerNumber);
			}
			if (Singleton<SplashInputManager>.Instance.GetButton(player.playerNumber, SplashInputManager.ButtonAction.STOMP, SplashInputManager.ButtonStatus.WAS_PRESSED))
			{
				this.m_DashPrep = true;
			}
			// When this controller has dash aiming enabled, a dash toward a valid target replaces
			// move and reactor with the unit vector to that target.
			if (this.pChar != null && this.pChar.dashing && this.gameManager.gameData.controllers[(int)(this.pChar.playerNumber - PlayerNumber.PLAYER1)].dashAim)
			{
				Vector3 dashDirection = this.CheckForDash();
				if (dashDirection != Vector3.zero)
				{
					this.m_Move = dashDirection.x;
					this.m_Reactor = dashDirection.y;
				}
			}
			if (Singleton<SplashInputManager>.Instance.GetButton(player.playerNumber, SplashInputManager.ButtonAction.SUPER, SplashInputManager.ButtonStatus.WAS_PRESSED))
			{
				this.m_Super = true;
			}
		}
	}

	protected virtual void Confirm()
	{
	}

	protected virtual void Cancel()
	{
	}

	protected virtual void Pause(PlayerNumber playerNumber)
	{
		this.pauseScreen.GetComponent<PauseScreen>().Pause(playerNumber);
	}

	/// <summary>
	/// A GhostPlayer takes precedence over the PlayerCharacter, and the one-shot flags are cleared
	/// even when neither is enabled.
	/// </summary>
	public virtual void FixedUpdate()
	{
		if (base.GetComponent<GhostPlayer>() != null && base.GetComponent<GhostPlayer>().enabled)
		{
			base.GetComponent<GhostPlayer>().Move(this.m_Move, this.m_Super, this.m_Reactor, this.m_Attack, this.m_DashPrep, false);
		}
		else if (base.GetComponent<PlayerCharacter>() != null && base.GetComponent<PlayerCharacter>().enabled)
		{
			base.GetComponent<PlayerCharacter>().Move(this.m_Move, this.m_Super, this.m_Reactor, this.m_Attack, this.m_DashPrep, false);
		}
		this.confirm = false;
		this.m_DashPrep = false;
		this.m_Super = false;
	}

	/// <summary>
	/// Finds the nearest enemy that is below the player, more to the side than beneath, and within
	/// 4 units: offset (-3, -1) qualifies at about 3.16, while (1, -2) does not. Returns the unit
	/// offset to that enemy, or zero when none qualifies or Ground or MovingPlatform lies in
	/// between.
	/// </summary>
	protected Vector3 CheckForDash()
	{
		GameObject target = null;
		float closestDistance = -1f;
		foreach (GameObject playerObject in this.pChar.gameManager.players)
		{
			if (!(playerObject == null) && !(playerObject == base.gameObject) && !(playerObject.GetComponent<PlayerCharacter>() == null) && !(playerObject.GetComponent<PlayerPhysics>() == null))
			{
				PlayerCharacter other = playerObject.GetComponent<PlayerCharacter>();
				if (other.enabled && !other.isRespawning && !other.dashed && !other.iceyDashed && !other.spiked && !(other.m_PlayerPhysics == null) && this.pChar.teamNumber != other.teamNumber)
				{
					// A player without items counts as having no SpikeHelmet.
					if (!(other.playerItems != null) || !other.playerItems.SpikeHelmet)
					{
						Vector3 offset = other.transform.position - base.transform.position;
						if (offset.y < 0f && Mathf.Abs(offset.x) > Mathf.Abs(offset.y) && offset.magnitude < 4f && (closestDistance < 0f || offset.magnitude < closestDistance))
						{
							closestDistance = offset.magnitude;
							target = playerObject;
						}
					}
				}
			}
		}
		if (target != null)
		{
			// The target is stored even when the raycast then blocks the dash.
			this.dashingTargetPlayer = target.GetComponent<PlayerCharacter>();
			Vector3 offset = this.dashingTargetPlayer.transform.position - base.transform.position;
			RaycastHit2D[] hits = Physics2D.RaycastAll(base.transform.position, offset, offset.magnitude);
			for (int i = 0; i < hits.Length; i++)
			{
				GameObject hitObject = hits[i].collider.gameObject;
				if (LayerMask.LayerToName(hitObject.layer) == "Ground" || LayerMask.LayerToName(hitObject.layer) == "MovingPlatform")
				{
					return Vector3.zero;
				}
			}
			return offset.normalized;
		}
		return Vector3.zero;
	}
}
}
