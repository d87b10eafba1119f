using UnityEngine;

namespace Splash
{
	/// <summary>
	/// Resolves contacts between two players, reported by this player's Head, BodySide and Foot
	/// triggers. Each side reacts for its own player, so a contact seen by both sides is handled
	/// once per player.
	/// </summary>
	public class PlayerCollisions : MonoBehaviour
	{
		private PlayerCharacter pChar;

		void Awake()
		{
			pChar = GetComponent<PlayerCharacter>();
		}

		/// <summary>
		/// Two bodies bump. A player being launched hard (bombed, mega-hit, stomped, spiked or
		/// bumped hard itself) passes the blow on: this player flies off along the other's path and
		/// the other is credited for a fall. Otherwise the two trade speeds, as equal bodies do.
		/// Velocities are read before either side's request is applied in FixedUpdate.
		/// </summary>
		public void ManageVelocityCollision(PlayerCharacter other)
		{
			pChar.collided = true;
			pChar.collidedTimer.Reset();
			pChar.collidingPlayer = other.playerNumber;

			if (other.HardCollision() && !pChar.HardCollision())
			{
				pChar.hardCollided = true;
				pChar.collidedDir = other.m_PlayerPhysics.GetVelocity().normalized;
				pChar.killerPlayer = other.playerNumber;
				pChar.m_DeathStatCollisionTimer.Reset();
				pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.COLLISION);
				pChar.playerFX.impactHardFX((pChar.centerPosition + other.centerPosition) / 2f);
			}
			else
			{
				pChar.m_PlayerPhysics.SetVelocity(other.m_PlayerPhysics.GetVelocity(), 3);
			}
		}

		/// <summary>
		/// A gold-pack player rams this one: this player is thrown away from it (GoldPacked) and the
		/// rammer bounces back.
		/// </summary>
		public void ManageGoldPackCollision(PlayerCharacter other)
		{
			if (other.teamNumber == pChar.teamNumber)
			{
				return;
			}
			Vector2 dir = (pChar.centerPosition - other.centerPosition).normalized;
			pChar.m_GoldPackedDir = dir;
			pChar.GoldPacked();
			pChar.killerPlayer = other.playerNumber;
			pChar.m_DeathStatCollisionTimer.Reset();
			other.RecoilGoldpack(-dir);
			pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.COLLISION);
			pChar.playerFX.impactHardFX(pChar.centerPosition);
		}

		/// <summary>
		/// Two gold packs meet: this one bounces off the other.
		/// </summary>
		public void ManageDoubleGoldPackCollision(PlayerCharacter other)
		{
			pChar.RecoilGoldpack((pChar.centerPosition - other.centerPosition).normalized);
			pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.COLLISION);
			pChar.playerFX.SpawnStar();
		}

		/// <summary>
		/// A stomping player lands on this player's head: this player is dazed and driven down
		/// (dashed; twice in a row is a double stomp), and the stomper bounces off.
		/// </summary>
		public void ManageStompToHead(PlayerCharacter other)
		{
			pChar.doubleDashed = pChar.dashed && !pChar.dashedTimer.Over();
			pChar.dashed = true;
			pChar.dashedTimer.Reset();
			pChar.m_DeathStatDashedTimer.Reset();
			pChar.killerPlayer = other.playerNumber;
			pChar.hasPrep = false;
			pChar.skwish = true;
			pChar.skwishTimer.Reset();
			pChar.armController.stopLaserPrep();

			other.StompFX();
			other.FinishStomp(PlayerCharacter.FinishStompType.BOUNCE);
			if (other.playerAchievement != null)
			{
				other.playerAchievement.currentStompNumber += 1;
			}
		}

		/// <summary>
		/// This player's foot is on another player's head: it stands there until it leaves the head
		/// or the other player leaves the ground (Foot clears it). A stomp is handled by the head.
		/// </summary>
		public void ManageFootOnHeadCollision(Head otherHead, PlayerCharacter otherPlayer)
		{
			if (otherPlayer == null || otherPlayer == pChar || pChar.dashing)
			{
				return;
			}
			pChar.onTopOf = otherHead;
		}

		/// <summary>
		/// A stomp on a bubble drives it straight down; whoever is inside counts this player as the
		/// one who sent it off.
		/// </summary>
		public void ManageStompBubble(BubbleWata bubble)
		{
			if (bubble == null || bubble.stuckPlayer == pChar)
			{
				return;
			}
			bubble.Dash();
			if (bubble.stuckPlayer != null)
			{
				bubble.stuckPlayer.killerPlayer = pChar.playerNumber;
			}
			pChar.StompFX();
			pChar.FinishStomp(PlayerCharacter.FinishStompType.BOUNCE);
		}
	}
}
