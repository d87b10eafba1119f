/*
 * Fires water for the PlayerCharacter on the same object and bends the aim toward enemies.
 * SpawnWater picks a prefab by gun mode, tags the shot with player, team and layer, and places it
 * just ahead of the gun. Watering cans spawn three drops, and water canon shots are chained
 * through previousWata. AutoAim picks the nearest enemy in a cone, solves a ballistic elevation,
 * turns the arm and returns a unit direction.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class PlayerActions : MonoBehaviour
	{
		protected virtual void Start()
		{
			// pChar stays null until Start runs, and SpawnWater does nothing before then.
			this.pChar = base.GetComponent<PlayerCharacter>();
		}

		private void Update()
		{
			
		}

		/// <summary>
		/// Scatter and icey guns fire nothing here; angle is the aim angle in degrees in (-180, 180].
		/// </summary>
		public virtual void SpawnWater(Vector3 attack, GunMode gunMode, float speedFactor)
		{
			if (this.pChar == null || gunMode == GunMode.ScatterGun || gunMode == GunMode.IceyGun)
			{
				return;
			}
			// Converts radians to degrees. Aiming at (0, -1) gives -90 and (-1, 0) gives 180.
			float angle = Mathf.Atan2(attack.y, attack.x) / Mathf.PI * 180f;
			if (gunMode == GunMode.WateringCan)
			{
				float speedStep = 3f;
				Wata[] drops = new Wata[3];
				for (int i = 0; i < 3; i++)
				{
					Wata drop = UnityEngine.Object.Instantiate<Wata>(this.wataPrefab);
					drop.playerGunMode = gunMode;
					drop.layer = "Water" + this.pChar.teamNumber;
					drop.originPlayerNumber = this.pChar.playerNumber;
					drop.playerNumber = this.pChar.playerNumber;
					drop.teamNumber = this.pChar.teamNumber;
					// The object layer uses the player number, while the layer string uses the
					// team number.
					drop.gameObject.layer = LayerMask.NameToLayer("Water" + (int)this.pChar.playerNumber);
					drop.setLayer(this.pChar.playerNumber);
					drop.initAngle = angle;
					// Drop i starts at speed 3i + 1 with up to 0.5 of jitter, so roughly 1, 4 and
					// 7, which spreads the arcs.
					drop.initSpeed = speedStep * (float)i + 1f + UnityEngine.Random.Range(-0.5f, 0.5f);
					drop.transform.localScale = Vector3.one * 0.5f;
					// Each drop is placed 2 × deltaPos, which is 0.5 units, along the aim from the
					// gun.
					drop.transform.position = this.pChar.armController.gun.transform.position + 2f * new Vector3(this.deltaPos * Mathf.Cos(angle / 180f * Mathf.PI), this.deltaPos * Mathf.Sin(angle / 180f * Mathf.PI), 0f);
					drops[i] = drop;
				}
				return;
			}
			float positionFactor = 1f;
			Wata wata = null;
			if (gunMode == GunMode.MegaGun)
			{
				wata = UnityEngine.Object.Instantiate<Wata>(this.megaWataPrefab);
			}
			else if (gunMode == GunMode.WaterBombGun)
			{
				wata = (UnityEngine.Object.Instantiate<Wata>(this.bombWataPrefab) as BombWater);
				((BombWater)wata).playerNumber = this.pChar.playerNumber;
				((BombWater)wata).playerVelocity = base.GetComponent<Rigidbody2D>().velocity;
			}
			else if (gunMode == GunMode.BubbleGun)
			{
				wata = (UnityEngine.Object.Instantiate<Wata>(this.bubblePrefab) as BubbleWata);
				((BubbleWata)wata).playerVelocity = base.GetComponent<Rigidbody2D>().velocity;
			}
			else if (gunMode == GunMode.HomingGun)
			{
				wata = (UnityEngine.Object.Instantiate<Wata>(this.homingPrefab) as HomingWata);
			}
			else if (gunMode == GunMode.WaterCanon)
			{
				wata = (UnityEngine.Object.Instantiate<Wata>(this.canonPrefab) as CanonWater);
				// A speedFactor of 0 gives gravityScale 1 and speed 10. A factor of 0.5 gives 0.5
				// and 15, and a factor of 1 gives no gravity and speed 20.
				wata.GetComponent<Rigidbody2D>().gravityScale = 1f - speedFactor;
				wata.initSpeed = 20f * Mathf.Lerp(0.5f, 1f, speedFactor);
				// The canon shot starts 2.5 × 0.25 = 0.625 units ahead of the gun.
				positionFactor = 2.5f;
				// Each new shot becomes leftWata of the previous shot and of that shot's
				// betweenWata. The previous shot becomes the new shot's rightWata, then the new
				// shot becomes previousWata. Unity's null test is also true for a destroyed
				// object, so the chain starts over once the stored shot is gone.
				if (this.previousWata == null)
				{
					this.previousWata = (CanonWater)wata;
				}
				else
				{
					this.previousWata.leftWata = (wata as CanonWater);
					this.previousWata.betweenWata.leftWata = this.previousWata.leftWata;
					(wata as CanonWater).rightWata = this.previousWata;
					this.previousWata = (CanonWater)wata;
				}
			}
			else
			{
				wata = UnityEngine.Object.Instantiate<Wata>(this.wataPrefab);
				if (gunMode == GunMode.DoubleGun)
				{
					// Double gun shots fly without gravity, and the default prefab's initSpeed is
					// scaled by speedFactor.
					wata.GetComponent<Rigidbody2D>().gravityScale = 0f;
				}
				wata.initSpeed *= speedFactor;
			}
			wata.playerGunMode = gunMode;
			wata.layer = "Water" + this.pChar.teamNumber;
			wata.originPlayerNumber = base.GetComponent<PlayerCharacter>().playerNumber;
			wata.playerNumber = this.pChar.playerNumber;
			wata.teamNumber = this.pChar.teamNumber;
			wata.gameObject.layer = LayerMask.NameToLayer(wata.layer);
			wata.setLayer(this.pChar.playerNumber);
			wata.initAngle = angle;
			wata.transform.position = this.pChar.armController.gun.transform.position + positionFactor * new Vector3(this.deltaPos * Mathf.Cos(angle / 180f * Mathf.PI), this.deltaPos * Mathf.Sin(angle / 180f * Mathf.PI), 0f);
			if (gunMode == GunMode.WaterBombGun)
			{
				// Bombs aimed within angleRange of straight down or up are shifted by
				// bombDeltaYPos to clear the body; angle is negative when aiming down, so it is
				// wrapped into [0, 360) for the 270 test.
				if ((angle + 360f) % 360f > 270f - this.angleRange && (angle + 360f) % 360f < 270f + this.angleRange)
				{
					// Aiming at (0, -1) gives -90, which wraps to 270 and lies inside 240 to 300,
					// so the bomb moves down 0.7.
					wata.transform.position -= new Vector3(0f, this.bombDeltaYPos, 0f);
				}
				else if (angle % 360f > 90f - this.angleRange && angle % 360f < 90f + this.angleRange)
				{
					wata.transform.position += new Vector3(0f, this.bombDeltaYPos, 0f);
				}
			}
			else if (gunMode == GunMode.BubbleGun)
			{
				// Bubbles override the placement with deltaBubblePos, 0.5 units along the aim,
				// with no positionFactor or bomb shift.
				wata.transform.position = this.pChar.armController.gun.transform.position + new Vector3(this.deltaBubblePos * Mathf.Cos(angle / 180f * Mathf.PI), this.deltaBubblePos * Mathf.Sin(angle / 180f * Mathf.PI));
			}
		}

		public virtual Vector3 AutoAim(Vector3 attack, float autoAimDelta = 0.3f, bool AI = false)
		{
			PlayerCharacter character = base.GetComponent<PlayerCharacter>();
			// For a human player, the listed gun modes, a missing character or a zero aim return
			// the aim unchanged. Correction therefore applies to other modes, such as NormalGun,
			// DoubleGun and MegaGun.
			if (!AI && (character == null || character.playerItems.gunMode == GunMode.HomingGun || character.playerItems.gunMode == GunMode.LaserCanon || character.playerItems.gunMode == GunMode.WaterBombGun || character.playerItems.gunMode == GunMode.BubbleGun || character.playerItems.gunMode == GunMode.ScatterGun || character.playerItems.gunMode == GunMode.WaterCanon || character.playerItems.gunMode == GunMode.WateringCan || character.playerItems.gunMode == GunMode.IceyGun || attack == Vector3.zero))
			{
				return attack;
			}
			if (AI && character.gameManager != null && character.gameManager.Intro)
			{
				return attack;
			}
			// Only AI reaches this point with LaserCanon, and a firing laser keeps its aim.
			if (character.playerItems.gunMode == GunMode.LaserCanon && character.armController.laserMode == LaserMode.FIRE)
			{
				return attack;
			}
			// shotSpeed is the assumed projectile speed and gravity the gravity used in the ballistic
			// solve.
			float shotSpeed = 20f;
			if (character.playerItems.gunMode == GunMode.MegaGun)
			{
				shotSpeed = 15f;
			}
			float gravity = 9.81f;
			// With firstShots at 0, NormalGun assumes gravity 7.848. With firstShots above 0, and
			// for DoubleGun, the solve assumes a straight line.
			if (character.playerItems.gunMode == GunMode.NormalGun && character.firstShots == 0)
			{
				gravity *= 0.8f;
			}
			else if (character.playerItems.gunMode == GunMode.DoubleGun || (character.playerItems.gunMode == GunMode.NormalGun && character.firstShots > 0))
			{
				gravity = 0f;
			}
			float closestDistance = -1f;
			Vector3 aimDirection = attack.normalized;
			Vector3 closestOffset = Vector3.zero;
			GameObject target = null;
			if (character.gameManager == null)
			{
				// Without a GameManager, a zero vector is returned rather than the input aim.
				return Vector3.zero;
			}
			foreach (GameObject player in character.gameManager.players)
			{
				if (!(player == null) && !(player == character.gameObject) && !(player.GetComponent<PlayerCharacter>() == null) && character.teamNumber != player.GetComponent<PlayerCharacter>().teamNumber)
				{
					Vector3 offset = player.transform.position - base.transform.position;
					if (player.GetComponent<PlayerCharacter>() != null && player.GetComponent<PlayerCharacter>().enabled && offset.magnitude < 9.6f)
					{
						// This tests the gap between unit vectors. A gap below 0.3 means the enemy
						// lies within about 17 degrees of the aim, since the chord is 2
						// sin(angle/2).
						if ((offset.normalized - aimDirection).magnitude < autoAimDelta)
						{
							// Keeps the closest enemy inside the cone. The first match is taken
							// while closestDistance is still -1.
							if (closestDistance < 0f || offset.magnitude < closestDistance)
							{
								target = player;
								closestDistance = offset.magnitude;
								closestOffset = offset;
							}
						}
					}
				}
			}
			if (target != null)
			{
				Vector3 direction = Vector3.zero;
				// flightTime is flight time estimated as distance over speed; for example 10 units at 20
				// gives 0.5 s.
				float flightTime = closestDistance / shotSpeed;
				Vector2 targetVelocity = Vector3.zero;
				if (target.GetComponent<Rigidbody2D>() == null)
				{
					return attack;
				}
				targetVelocity = target.GetComponent<Rigidbody2D>().velocity;
				float aimAngle = 0f;
				// A slow target is aimed at where it is; a faster one at its predicted height
				// after flightTime seconds.
				if (targetVelocity.magnitude < 1f)
				{
					// Solves sin(a) = (dy + g t²/2) / (v t). For dy 0, distance 10, speed 20 and
					// gravity 9.81, t is 0.5 and a is about 7 degrees. When the ratio leaves [-1,
					// 1], Asin returns NaN, which fails the range test below, and the input aim is
					// returned.
					aimAngle = Mathf.Asin((target.transform.position.y - base.transform.position.y + 0.5f * gravity * Mathf.Pow(flightTime, 2f)) / (shotSpeed * flightTime)) / Mathf.PI * 180f;
					if (aimAngle < 360f && aimAngle > -360f)
					{
						float armAngle = aimAngle;
						// The arm angle is mirrored when the character's x scale is negative.
						if (base.transform.localScale.x < 0f)
						{
							armAngle = -armAngle;
						}
						if (!AI || character.playerItems.gunMode != GunMode.LaserCanon || character.armController.laserMode != LaserMode.FIRE || !character.gameManager.Intro || Time.deltaTime != 0f)
						{
							character.armController.angle = armAngle;
						}
					}
					else
					{
						return attack;
					}
				}
				else
				{
					// Adds the target's vertical velocity times flightTime to its height.
					// Horizontal velocity is not used.
					aimAngle = Mathf.Asin((target.transform.position.y + targetVelocity.y * flightTime - base.transform.position.y + 0.5f * gravity * Mathf.Pow(flightTime, 2f)) / (shotSpeed * flightTime)) / Mathf.PI * 180f;
					if (aimAngle < 360f && aimAngle > -360f)
					{
						float armAngle = aimAngle;
						if (base.transform.localScale.x < 0f)
						{
							armAngle = -armAngle;
						}
						if (!AI || character.playerItems.gunMode != GunMode.LaserCanon || character.armController.laserMode != LaserMode.FIRE || !character.gameManager.Intro || Time.deltaTime != 0f)
						{
							character.armController.angle = armAngle;
						}
					}
					else
					{
						return attack;
					}
				}
				// Builds the direction from the elevation and flips x when the target is to the
				// left.
				direction = new Vector3(Mathf.Cos(aimAngle * Mathf.PI / 180f), Mathf.Sin(aimAngle * Mathf.PI / 180f));
				if (target.transform.position.x - base.transform.position.x < 0f)
				{
					direction = new Vector3(-direction.x, direction.y, 0f);
				}
				return direction.normalized;
			}
			return attack;
		}

		protected PlayerCharacter pChar;

		public Wata wataPrefab;

		public Wata megaWataPrefab;

		public Wata bombWataPrefab;

		public Wata bubblePrefab;

		public Wata homingPrefab;

		public Wata canonPrefab;

		protected CanonWater previousWata;

		protected float deltaPos = 0.25f;

		protected float deltaBubblePos = 0.5f;

		protected float deltaAngle = 10f;

		/// <summary>
		/// At 30 degrees, bombs aimed between 240 and 300, or between 60 and 120, are shifted
		/// vertically.
		/// </summary>
		protected float angleRange = 30f;

		protected float bombDeltaYPos = 0.7f;

		protected float scatterAngle = 10f;
	}
}
