/*
 * Changes how water shots hit this player character. ManageWataCollision reads a Wata shot and
 * sets hitDirection, lastTypeWater, resistancePhase and hitTimer; while that timer runs,
 * ManageHitDirection turns those shared fields into a force on m_PlayerPhysics.
 */
using UnityEngine;

namespace Splash{
public class SpaceArmyCharacter : PlayerCharacter {

	protected override void Start ()
	{
		base.Start ();

		if(!gameManager.Intro)
		{
			clouds.SetActive(false);
		}

	}

	protected override void ManageHitDirection ()
	{

		if (!hitTimer.Over ()) {
		
			// Force is applied only in the last hitEffectPeriod before period.
			if (hitTimer.time > hitTimer.period - hitEffectPeriod) {
				if (grounded && hitDirection.y < m_WalkDeadZone) {
					// Grounded heavy hits aimed below the dead zone are lifted: a downward
					// direction is mirrored upward at 90%, and any other direction gets y 0.2.
					if ((resistancePhase >= 3 || lastTypeWater == HitType.MEGA || lastTypeWater == HitType.BOMB)) {

						Debug.Log ("Mega HitDirection on Update, m_Grounded: " + hitDirection + " Chara" + charaName);


						if(hitDirection.y < 0.0f)
						{
							hitDirection = new Vector2(hitDirection.x, -hitDirection.y * 0.9f).normalized;
						}
						else
						{
							hitDirection = new Vector2(hitDirection.x, 0.2f).normalized;
						}
					}
				}


				Vector2 hitForce=Vector2.zero;
				float hitForceAmount = 0.0f;
				int forceMode = 2;            

				// Other water types keep an amount of 0 and so push nothing.
				if (lastTypeWater == HitType.DEFAULT) {
					hitForceAmount = 140.0f;
				} else if (lastTypeWater == HitType.MEGA || lastTypeWater == HitType.BOMB) {
					hitForceAmount = m_MegaForce;
					forceMode = 3;
					hasPrep = false;
                    stompPrepTimer.time = -1;
				}

				// The multiplier is e^-1 ≈ 0.37 at the window's start and 1 when time reaches
				// period. A default hit at phase 2 with multiplier 1 pushes 140 × 2 = 280 along
				// hitDirection.
				float magMultiplier = Mathf.Abs (Mathf.Exp (-(hitTimer.period - hitTimer.time) / hitEffectPeriod));

				hitForce = hitDirection  * hitForceAmount * resistancePhase *magMultiplier;

				m_PlayerPhysics.AddForce (hitForce, forceMode);

			} 

			hitTimer.Update (Time.deltaTime);
		}

	}

	protected override void ManageWataCollision (GameObject collidingObject)
	{
		Wata collideWata = collidingObject.GetComponent<Wata> ();

		if (collideWata == null) {

			return;
		}

		// Before the shot is ready, the direction is rebuilt from initSpeed and initAngle in
		// degrees; angle 90 with a positive speed gives (0, 1).
		if(collideWata.ready && collideWata.m_Rigidbody2D != null)
			hitDirection = collideWata.m_Rigidbody2D.velocity.normalized;
		else
		{
			hitDirection = (Vector2)new Vector3(collideWata.initSpeed*Mathf.Cos(collideWata.initAngle/180.0f*Mathf.PI), collideWata.initSpeed*Mathf.Sin (collideWata.initAngle/180.0f*Mathf.PI), 0.0f).normalized;
		}

		if (collideWata.isSuper) {
			touchedBySuperRobo = true;
		} else {
			touchedBySuperRobo = false;
		}

		// Rain only records its direction; canon water plays impact effect 2 and restarts the hit
		// timer.
		if (collideWata.isRain) {
			touchedByRain = true;
			hitRainDirection = hitDirection;
		} else if (collidingObject.GetComponent<CanonWater>() != null) {
			touchedByCanon = true;
			playerFX.impactFX(2,collidingObject.transform.position);
			hitTimer.Reset();
		} else {


			if (collideWata.isMega) {

				// Two mega hits in a row set phase 3; a first one sets phase 2.
				if (lastTypeWater == HitType.MEGA) {
					resistancePhase = 3;
				} else {
					lastTypeWater = HitType.MEGA;
					resistancePhase = 2;
				}

				if (grounded) {
					// A low shot on the ground is turned sideways along the sign of its x.
					if (hitDirection.normalized.y < m_WalkDeadZone) {

						if (resistancePhase >= 3)
						{
							hitDirection = new Vector2(Mathf.Sign (hitDirection.x), m_WalkDeadZone).normalized;
						}
						else
						{
							hitDirection = new Vector2(Mathf.Sign (hitDirection.x), 0.4f).normalized;
						}
					} 
				}
				hitWataType = collideWata.playerGunMode;
				hasPrep = false;
				waggle.gameObject.SetActive (false);

			} else {
				// A normal shot during a mega or bomb hit window returns early and keeps
				// lastTypeWater.
				if (!hitTimer.Over ()) {
					//allready hit but not mega water
					if (lastTypeWater == HitType.MEGA || lastTypeWater == HitType.BOMB) {
						//dont do anything if has allready been hit by mega water
						return;

					} 

				}
				lastTypeWater = HitType.DEFAULT;
				hitWataType = collideWata.playerGunMode;
			}

			//add hit effect
			playerFX.impactFX((int)resistancePhase,collidingObject.transform.position);

			// Picks IMPACT1 + phase - 1, so phase 1 plays IMPACT1; above 3 it stays at IMPACT3.
			if(resistancePhase > 3)
			{
				soundManager.PlaySound(PlayerSoundManager.PlayerSound.IMPACT3);
			}
			else
			{
				soundManager.PlaySound ((PlayerSoundManager.PlayerSound)(int)((int)PlayerSoundManager.PlayerSound.IMPACT1 + resistancePhase-1));
			}

			if (collideWata.originPlayerNumber != PlayerNumber.NONE) {
				if (gameManager != null) {

					gameManager.UpdateWataStat (collideWata.originPlayerNumber - 1, false, false, true);

					GetComponent<PlayerAchievement> ().wataHit++;


					// Calls Shoot on the shooter's SuperManager unless the shooter is this player
					// or is already in super mode.
					if(gameManager.players[(int)collideWata.originPlayerNumber-1] != null && gameManager.players[(int)collideWata.originPlayerNumber-1].GetComponent<SuperManager>() != null && collideWata.originPlayerNumber != playerNumber && !gameManager.players[(int)collideWata.originPlayerNumber-1].GetComponent<SuperManager>().superMode)
					{
						gameManager.players[(int)collideWata.originPlayerNumber-1].GetComponent<SuperManager>().Shoot(collideWata.playerGunMode);
					}
				}

				if( superManager!=null)
				{
					superManager.Hit(collideWata.playerGunMode);
				}
			}

			if (!hitTimer.Over ()) {

				//second hit
				killerPlayer = collideWata.playerNumber;

			}

			// Each accepted hit raises resistancePhase by one and restarts the hit window; bomb
			// water is not finished.
			resistancePhase++;
			hitTimer.Reset ();

			if(collidingObject.gameObject.GetComponent<BombWater>() == null)
				collideWata.Finish ();

		}

	}

}

}
