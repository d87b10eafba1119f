/*
 * Maps keyboard and mouse input on each physics step: jump sets the super flag, the vertical axis
 * sets the reactor, and fire aims from the player toward the cursor. The result goes straight to
 * Player.Move rather than through the base forwarding.
 */
using UnityEngine;

namespace Splash
{
	[RequireComponent(typeof(Player))]
	public class KeyMouseControl : UserControl
{
	public override void FixedUpdate()
	{
		Debug.Log(Input.GetButton("KMJump"));
		if (Input.GetButton("KMJump"))
		{
			this.m_Super = true;
		}
		else
		{
			this.m_Super = false;
		}
		this.m_Reactor = Input.GetAxis("KMVertical");
		if (Input.GetButton("KMFire"))
		{
			Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			this.m_Attack = mouseWorld - base.transform.position;
			// Acos of x over the 2D length yields 0 to 180 degrees, and the sign flip below covers
			// aims under the player, so (0, -1) gives -90. A player facing left (negative x scale)
			// mirrors the angle, turning 30 into 150.
			float angle = Mathf.Acos(this.m_Attack.x * 1f / Mathf.Sqrt(this.m_Attack.x * this.m_Attack.x + this.m_Attack.y * this.m_Attack.y)) / Mathf.PI * 180f;
			if (this.m_Attack.y < 0f)
			{
				angle = -angle;
			}
			if (base.transform.localScale.x < 0f)
			{
				angle = 180f - angle;
			}
			if (this.armController != null && this.armController.laserMode != LaserMode.FIRE && (this.armController.gunMode != GunMode.ScatterGun || this.armController.contactShotGunTimer.Over()))
			{
				this.armController.angle = angle;
			}
		}
		else
		{
			this.m_Attack = Vector3.zero;
		}
		float move = Input.GetAxis("KMHorizontal");
		base.GetComponent<Player>().Move(move, this.m_Super, this.m_Reactor, this.m_Attack, false, false);
	}
}
}
