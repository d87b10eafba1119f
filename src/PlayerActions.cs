using System;
using UnityEngine;

namespace Splash
{
	public class PlayerActions : MonoBehaviour
	{
		protected virtual void Start()
		{
			this.pChar = base.GetComponent<PlayerCharacter>();
		}

		private void Update()
		{
			
		}

		/// <summary>
		/// Scatter and icey guns fire nothing here; num is the aim angle in degrees in (-180, 180].
		/// </summary>
		public virtual void SpawnWater(Vector3 attack, GunMode gunMode, float speedFactor)
		{
			if (this.pChar == null || gunMode == GunMode.ScatterGun || gunMode == GunMode.IceyGun)
			{
				return;
			}
			Vector3 vector = attack;
			float num = Mathf.Atan2(vector.y, vector.x) / 3.14159274f * 180f;
			// Watering can drops three small drops at increasing speeds, about 1, 4 and 7, each
			// with ±0.5 jitter.
			if (gunMode == GunMode.WateringCan)
			{
				float num2 = 3f;
				Wata[] array = new Wata[3];
				for (int i = 0; i < 3; i++)
				{
					Wata component = UnityEngine.Object.Instantiate<Wata>(this.wataPrefab);
					component.playerGunMode = gunMode;
					component.layer = "Water" + this.pChar.teamNumber;
					component.originPlayerNumber = this.pChar.playerNumber;
					component.playerNumber = this.pChar.playerNumber;
					component.teamNumber = this.pChar.teamNumber;
					// Drops use the per-player water layer, unlike single shots below, which use
					// the team layer string.
					component.gameObject.layer = LayerMask.NameToLayer("Water" + (int)this.pChar.playerNumber);
					component.setLayer(this.pChar.playerNumber);
					component.initAngle = num;
					component.initSpeed = num2 * (float)i + 1f + UnityEngine.Random.Range(-0.5f, 0.5f);
					component.transform.localScale = Vector3.one * 0.5f;
					component.transform.position = this.pChar.armController.gun.transform.position + 2f * new Vector3(this.deltaPos * Mathf.Cos(num / 180f * 3.14159274f), this.deltaPos * Mathf.Sin(num / 180f * 3.14159274f), 0f);
					array[i] = component;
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
				// Lower speedFactor means a slower, more arcing cannon shot: at 0, gravity 1 and
				// speed 10; at 1, no gravity and speed 20.
				wata = (UnityEngine.Object.Instantiate<Wata>(this.canonPrefab) as CanonWater);
				wata.GetComponent<Rigidbody2D>().gravityScale = 1f - speedFactor;
				wata.initSpeed = 20f * Mathf.Lerp(0.5f, 1f, speedFactor);
				positionFactor = 2.5f;
				// Consecutive cannon shots are chained into a linked list through leftWata and
				// rightWata.
				if (this.previousWata == null)
				{
					this.previousWata = (CanonWater)wata;
				}
				else
				{
					this.previousWata.leftWata = (wata as CanonWater);
					// Assumes previousWata's betweenWata is set; a destroyed previous shot would
					// break this step.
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
			wata.initAngle = num;
			wata.transform.position = this.pChar.armController.gun.transform.position + positionFactor * new Vector3(this.deltaPos * Mathf.Cos(num / 180f * 3.14159274f), this.deltaPos * Mathf.Sin(num / 180f * 3.14159274f), 0f);
			if (gunMode == GunMode.WaterBombGun)
			{
				// Bombs aimed within angleRange of straight down or up are shifted by
				// bombDeltaYPos to clear the body; num is negative when aiming down, so it is
				// wrapped into [0, 360) for the 270 test.
				if ((num + 360f) % 360f > 270f - this.angleRange && (num + 360f) % 360f < 270f + this.angleRange)
				{
					wata.transform.position -= new Vector3(0f, this.bombDeltaYPos, 0f);
				}
				else if (num % 360f > 90f - this.angleRange && num % 360f < 90f + this.angleRange)
				{
					wata.transform.position += new Vector3(0f, this.bombDeltaYPos, 0f);
				}
			}
			else if (gunMode == GunMode.BubbleGun)
			{
				// Bubbles spawn at a fixed offset, ignoring positionFactor.
				wata.transform.position = this.pChar.armController.gun.transform.position + new Vector3(this.deltaBubblePos * Mathf.Cos(num / 180f * 3.14159274f), this.deltaBubblePos * Mathf.Sin(num / 180f * 3.14159274f));
			}
		}

		/// <summary>
		/// Returns a unit direction toward the nearest enemy within 9.6 units whose direction
		/// differs from the aim by less than autoAimDelta; otherwise attack is returned unchanged.
		/// </summary>
		public virtual Vector3 AutoAim(Vector3 attack, float autoAimDelta = 0.3f, bool AI = false)
		{
			PlayerCharacter component2 = base.GetComponent<PlayerCharacter>();
			// Non-AI callers skip assist for guns without a straight ballistic shot, and for zero
			// input.
			if (!AI && (component2 == null || component2.playerItems.gunMode == GunMode.HomingGun || component2.playerItems.gunMode == GunMode.LaserCanon || component2.playerItems.gunMode == GunMode.WaterBombGun || component2.playerItems.gunMode == GunMode.BubbleGun || component2.playerItems.gunMode == GunMode.ScatterGun || component2.playerItems.gunMode == GunMode.WaterCanon || component2.playerItems.gunMode == GunMode.WateringCan || component2.playerItems.gunMode == GunMode.IceyGun || attack == Vector3.zero))
			{
				return attack;
			}
			if (AI && component2.gameManager != null && component2.gameManager.Intro)
			{
				return attack;
			}
			if (component2.playerItems.gunMode == GunMode.LaserCanon && component2.armController.laserMode == LaserMode.FIRE)
			{
				return attack;
			}
			// num is the assumed projectile speed and num2 the gravity used in the ballistic
			// solve.
			float num = 20f;
			if (component2.playerItems.gunMode == GunMode.MegaGun)
			{
				num = 15f;
			}
			float num2 = 9.81f;
			if (component2.playerItems.gunMode == GunMode.NormalGun && component2.firstShots == 0)
			{
				num2 *= 0.8f;
			}
			else if (component2.playerItems.gunMode == GunMode.DoubleGun || (component2.playerItems.gunMode == GunMode.NormalGun && component2.firstShots > 0))
			{
				num2 = 0f;
			}
			float num3 = -1f;
			Vector3 vector = attack.normalized;
			Vector3 vector2 = Vector3.zero;
			GameObject gameObject = null;
			if (component2.gameManager == null)
			{
				// Without a game manager the result is zero, not the input.
				return Vector3.zero;
			}
			foreach (GameObject gameObject2 in component2.gameManager.players)
			{
				if (!(gameObject2 == null) && !(gameObject2 == component2.gameObject) && !(gameObject2.GetComponent<PlayerCharacter>() == null) && component2.teamNumber != gameObject2.GetComponent<PlayerCharacter>().teamNumber)
				{
					Vector3 vector3 = gameObject2.transform.position - base.transform.position;
					if (gameObject2.GetComponent<PlayerCharacter>() != null && gameObject2.GetComponent<PlayerCharacter>().enabled && vector3.magnitude < 9.6f)
					{
						if ((vector3.normalized - vector).magnitude < autoAimDelta)
						{
							if (num3 < 0f || vector3.magnitude < num3)
							{
								gameObject = gameObject2;
								num3 = vector3.magnitude;
								vector2 = vector3;
							}
						}
					}
				}
			}
			if (gameObject != null)
			{
				Vector3 vector4 = Vector3.zero;
				// num4 is flight time estimated as distance over speed; for example 10 units at 20
				// gives 0.5 s.
				float num4 = num3 / num;
				Vector2 zero = Vector3.zero;
				if (gameObject.GetComponent<Rigidbody2D>() == null)
				{
					return attack;
				}
				zero = gameObject.GetComponent<Rigidbody2D>().velocity;
				float num5 = 0f;
				// A slow target is aimed at where it is; a faster one at its predicted height
				// after num4 seconds.
				if (zero.magnitude < 1f)
				{
					// Asin yields NaN when its argument leaves [-1, 1]; the range check then fails
					// and the original aim is kept.
					num5 = Mathf.Asin((gameObject.transform.position.y - base.transform.position.y + 0.5f * num2 * Mathf.Pow(num4, 2f)) / (num * num4)) / 3.14159274f * 180f;
					if (num5 < 360f && num5 > -360f)
					{
						float num6 = num5;
						// The arm angle is mirrored when the character faces left.
						if (base.transform.localScale.x < 0f)
						{
							num6 = -num6;
						}
						if (!AI || component2.playerItems.gunMode != GunMode.LaserCanon || component2.armController.laserMode != LaserMode.FIRE || !component2.gameManager.Intro || Time.deltaTime != 0f)
						{
							component2.armController.angle = num6;
						}
					}
					else
					{
						return attack;
					}
				}
				else
				{
					num5 = Mathf.Asin((gameObject.transform.position.y + zero.y * num4 - base.transform.position.y + 0.5f * num2 * Mathf.Pow(num4, 2f)) / (num * num4)) / 3.14159274f * 180f;
					if (num5 < 360f && num5 > -360f)
					{
						float num7 = num5;
						if (base.transform.localScale.x < 0f)
						{
							num7 = -num7;
						}
						if (!AI || component2.playerItems.gunMode != GunMode.LaserCanon || component2.armController.laserMode != LaserMode.FIRE || !component2.gameManager.Intro || Time.deltaTime != 0f)
						{
							component2.armController.angle = num7;
						}
					}
					else
					{
						return attack;
					}
				}
				vector4 = new Vector3(Mathf.Cos(num5 * 3.14159274f / 180f), Mathf.Sin(num5 * 3.14159274f / 180f));
				// The x component is flipped for targets on the left, since Asin only gives angles
				// facing right.
				if (gameObject.transform.position.x - base.transform.position.x < 0f)
				{
					vector4 = new Vector3(-vector4.x, vector4.y, 0f);
				}
				return vector4.normalized;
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

		protected float angleRange = 30f;

		protected float bombDeltaYPos = 0.7f;

		protected float scatterAngle = 10f;
	}
}
