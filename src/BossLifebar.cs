/*
 * Tracks a boss's remaining life and shows the lost share on a masked bar every frame. Hit lowers
 * currentLife by an amount that depends on the weapon, and UpdateLifebar turns currentLife and
 * totalLife into a mask offset.
 */
using UnityEngine;

namespace Splash
{
	public class BossLifebar : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer lifebar;

		public const float bigBossLife = 150f;
		public const float smallBossLife = 100f;
		public const float smallBossEasyLife = 100f;
		public const float fallLife = 10f;
		public const float wataLife = 1f;
		public const float megaCoeff = 5f;

		public float totalLife;
		public float currentLife;
		
		// Use this for initialization
		void Start ()
		{

		}

		public void Hit (GunMode gunMode)
		{
			// Any gun mode not listed leaves the life unchanged.
			switch (gunMode) {
			case GunMode.NormalGun:
			case GunMode.DoubleGun:
	        case GunMode.HomingGun:
				currentLife--;
				break;
				
			case GunMode.WateringCan:
				currentLife -= 0.05f;
				break;
				
			case GunMode.MegaGun:
	        case GunMode.WaterBombGun:
	        case GunMode.ScatterGun:
			case GunMode.LaserCanon:
				currentLife -= 5;
				break;
			}
		}
		
		
		public void UpdateLifebar()
		{
			// This is the fraction of life lost: a total of 150 with 90 left gives 0.4. The clamp
			// keeps negative life at a full offset of 1.
			float value = 1f - (currentLife / totalLife);

			if(value < 0f)
				value = 0f;
			else if(value > 1f)
				value = 1f;

			if(lifebar.material.HasProperty("_MaskTex"))
			{

				lifebar.material.SetTextureOffset ("_MaskTex", new Vector2(value, 0));
			}
			else
			{
				Debug.LogError("NO MASK PROPERTY O_O ");
			}
		}

		// Update is called once per frame
		void Update ()
		{
			UpdateLifebar();
		}
		

	}
}
