/*
 * Reflects water from a player. While a foreign water jet overlaps this child object, it fires
 * water from the parent player in random directions every streamTimer period. Trigger enter sets
 * waterJet and inStream, and trigger exit clears them under the same tests. Update also stops the
 * stream once the jet is destroyed or inactive.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class Mirror : MonoBehaviour
	{
		private void Start()
		{
			// The parent must carry a PlayerCharacter, and that character's PlayerActions is
			// cached for firing.
			this.pChar = base.transform.parent.GetComponent<PlayerCharacter>();
			this.pActions = this.pChar.playerActions;
		}

		private void Update()
		{
			if (this.inStream)
			{
				if (this.waterJet == null || !this.waterJet.activeInHierarchy)
				{
					this.inStream = false;
				}
				this.streamTimer.Update(Time.deltaTime);
				if (this.streamTimer.Over())
				{
					// The direction is a random vector with both parts in [-1, 1], normalised. It
					// is fired as DoubleGun with speed factor 1, which SpawnWater gives zero
					// gravity.
					this.pActions.SpawnWater(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f).normalized, GunMode.DoubleGun, 1f);
					this.streamTimer.Reset();
				}
			}
		}

		private void OnTriggerEnter2D(Collider2D collider)
		{
			// Plain Water counts only when the jet has a parent and the player is neither in a
			// bubble nor icey.
			if (collider.gameObject.layer == LayerMask.NameToLayer("Water") && !this.pChar.isInBubble && !this.pChar.icey)
			{
				Debug.Log("Mirror trigger in");
				this.waterJet = collider.gameObject;
				if (this.waterJet.transform.parent != null)
				{
					this.inStream = true;
				}
			}
			// Other Water-named layers count unless the layer is this player's own, the object is
			// a Bubble or the object has a Wata. The jet must also not be named Contact, and its
			// parent's parent's parent must have a name containing LaserCanon.
			if (LayerMask.LayerToName(collider.gameObject.layer).Contains("Water") && collider.gameObject.layer != LayerMask.NameToLayer("Water" + this.pChar.playerNumber) && collider.gameObject.layer != LayerMask.NameToLayer("Water") && !collider.gameObject.name.Contains("Bubble") && collider.gameObject.GetComponent<Wata>() == null)
			{
				this.waterJet = collider.gameObject;
				if (!this.waterJet.name.Contains("Contact") && this.waterJet.transform.parent != null && this.waterJet.transform.parent.parent.parent.gameObject.name.Contains("LaserCanon"))
				{
					this.inStream = true;
				}
			}
		}

		private void OnTriggerExit2D(Collider2D collider)
		{
			if (collider.gameObject.layer == LayerMask.NameToLayer("Water") && !this.pChar.isInBubble && !this.pChar.icey)
			{
				Debug.Log("Mirror trigger out");
				this.waterJet = collider.gameObject;
				if (this.waterJet.transform.parent != null)
				{
					this.inStream = false;
					this.waterJet = null;
				}
			}
			if (LayerMask.LayerToName(collider.gameObject.layer).Contains("Water") && collider.gameObject.layer != LayerMask.NameToLayer("Water" + this.pChar.playerNumber) && collider.gameObject.layer != LayerMask.NameToLayer("Water") && !collider.gameObject.name.Contains("Bubble") && collider.gameObject.GetComponent<Wata>() == null)
			{
				this.waterJet = collider.gameObject;
				if (!this.waterJet.name.Contains("Contact") && this.waterJet.transform.parent != null && this.waterJet.transform.parent.parent.parent.gameObject.name.Contains("LaserCanon"))
				{
					this.inStream = false;
					this.waterJet = null;
				}
			}
		}

		public PlayerCharacter pChar;

		private PlayerActions pActions;

		public GameObject waterJet;

		public bool inStream;

		private Chronometer streamTimer = new Chronometer(-1f, 0.01f);
	}
}
