using UnityEngine;

namespace Splash
{
	/// <summary>
	/// The ice block around a frozen player. The block falls on its own body and carries the
	/// player; it thaws after meltPeriod, and it takes the player out when it falls past the game
	/// limit. Once the player is let go (thaw or respawn) the block breaks.
	/// </summary>
	public class IceyBlock : MonoBehaviour
	{
		/// <summary>
		/// Who froze the player, credited for a fall; NONE for pipe ice.
		/// </summary>
		public PlayerNumber playerNumber = PlayerNumber.NONE;
		public PlayerCharacter pChar;

		[SerializeField] private float meltPeriod = 3f;
		private Chronometer meltTimer;
		private PlayerCharacter frozenPlayer;
		private Vector3 playerOffset;

		void Start()
		{
			meltTimer = new Chronometer(meltPeriod, meltPeriod);
		}

		public Vector2 GetVelocity()
		{
			return GetComponent<Rigidbody2D>().velocity;
		}

		void FixedUpdate()
		{
			if (pChar == null)
			{
				// Deiceyed has let the player go; its animation was stopped when it froze.
				if (frozenPlayer != null)
				{
					frozenPlayer.playerAnim.skeletonAnim.timeScale = 1f;
				}
				Destroy(gameObject);
				return;
			}
			if (frozenPlayer == null)
			{
				frozenPlayer = pChar;
				playerOffset = pChar.transform.position - transform.position;
			}
			pChar.transform.position = transform.position + playerOffset;

			meltTimer.Update(Time.deltaTime);
			if (meltTimer.Over())
			{
				pChar.Deiceyed();
			}
		}

		/// <summary>
		/// The frozen player's own box is off, so the block reports the game limit for it.
		/// </summary>
		void OnTriggerEnter2D(Collider2D collider)
		{
			if (pChar != null && collider.gameObject.layer == LayerMask.NameToLayer("GameLimit"))
			{
				pChar.ManageGameLimitCollision(collider.gameObject);
			}
		}
	}
}
