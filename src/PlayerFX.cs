using UnityEngine;

namespace Splash
{
	/// <summary>
	/// Spawns the player's visual effects. Each effect is an object named after it at the given
	/// place, removed after a short time; the super boost flies to the player's panel and the item
	/// text shows the item's name.
	/// </summary>
	public class PlayerFX : MonoBehaviour
	{
		private GameObject dashEffect;

		public void SpawnStar() { Spawn("Star", transform.position); }

		/// <summary>
		/// Callers that play their own impact sound pass false.
		/// </summary>
		public void impactHardFX(Vector3 position, bool playSound = false)
		{
			Spawn("ImpactHard", position);
			if (playSound)
			{
				GetComponent<PlayerCharacter>().soundManager.PlaySound(PlayerSoundManager.PlayerSound.IMPACT4);
			}
		}

		public void impactFX(int resistancePhase, Vector3 position) { Spawn("Impact" + resistancePhase, position); }

		public void sparkleFX() { Spawn("Sparkle", transform.position); }

		public void dustFX() { Spawn("Dust", transform.position); }

		public void LandingFX() { Spawn("Landing", transform.position); }

		public void endCloudFX() { Spawn("EndCloud", transform.position); }

		public void superFX(Vector3 position) { Spawn("Super", position); }

		public void reloadedFX(Vector3 position) { Spawn("Reloaded", position); }

		public void getItemFX(Vector3 position) { Spawn("GetItem", position); }

		public void jetburstFX(int teamNumber) { Spawn("JetBurst" + teamNumber, transform.position); }

		public void SpawnJetPack(int teamNumber, bool goldPack) { Spawn((goldPack ? "GoldJetPack" : "JetPack") + teamNumber, transform.position, 0.2f); }

		/// <summary>
		/// The angle is in radians, along the player's flight.
		/// </summary>
		public void ejectCloudFX(Vector3 position, float angle, int teamNumber)
		{
			Spawn("EjectCloud" + teamNumber, position).transform.eulerAngles = new Vector3(0f, 0f, angle / Mathf.PI * 180f);
		}

		/// <summary>
		/// The dash trail stays on the player until the stomp ends.
		/// </summary>
		public void dashPrepFX()
		{
			FinishDashEffect(true);
			dashEffect = Spawn("DashEffect", transform.position, 0f);
			dashEffect.transform.parent = transform;
		}

		public void FinishDashEffect(bool immediate)
		{
			if (dashEffect != null)
			{
				Destroy(dashEffect, immediate ? 0f : 0.1f);
				dashEffect = null;
			}
		}

		/// <summary>
		/// A boost flies from the player to its panel and fills the super bar when it arrives.
		/// </summary>
		public void superBoost(Vector3 position, PlayerUI playerStat, SuperManager superManager)
		{
			SuperBoost boost = Spawn("SuperBoost", position, 0f).AddComponent<SuperBoost>();
			boost.playerStat = playerStat;
			boost.superManager = superManager;
		}

		/// <summary>
		/// The item's name pops up where it was picked.
		/// </summary>
		public void getItemTextFX(Vector3 position, ItemType itemType)
		{
			TextCode word;
			switch (itemType)
			{
				case ItemType.SUPERBOOST: word = TextCode.super_boost; break;
				case ItemType.BUBBLEGUN: word = TextCode.bubble_gun; break;
				case ItemType.DOUBLEGUN: word = TextCode.machine_gun; break;
				case ItemType.WATERBOMB: word = TextCode.water_bombs; break;
				case ItemType.PUNCHGUN: word = TextCode.punch_gun; break;
				case ItemType.ICEYGUN: word = TextCode.ice_gun; break;
				case ItemType.WATERCANON: word = TextCode.water_canon; break;
				case ItemType.MIRRORSHIELD: word = TextCode.mirror_shiled; break;
				case ItemType.SPIKEHELMET: word = TextCode.spike_helmet; break;
				case ItemType.SENTIGUN: word = TextCode.sentinel; break;
				case ItemType.GOLDPACK: word = TextCode.goldpack; break;
				case ItemType.MEGAGUN: word = TextCode.mega_gun; break;
				case ItemType.HOMINGGUN: word = TextCode.homing_gun; break;
				case ItemType.WATERINGCAN: word = TextCode.watering_can; break;
				default: word = TextCode.laser_canon; break;
			}
			GameObject textObject = Spawn("ItemText", position, 0f);
			textObject.AddComponent<TextMesh>();
			textObject.AddComponent<TextItem>().text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(word).ToUpper();
		}

		/// <summary>
		/// A named placeholder for the effect at the position, removed after ttl seconds (kept when
		/// ttl is 0: the effect removes itself).
		/// </summary>
		private GameObject Spawn(string effectName, Vector3 position, float ttl = 0.5f)
		{
			GameObject effect = new GameObject(effectName);
			effect.transform.position = position;
			if (ttl > 0f)
			{
				Destroy(effect, ttl);
			}
			return effect;
		}
	}
}
