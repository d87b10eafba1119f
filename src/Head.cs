/*
 * Reacts to things landing on a player's head. Another player's foot can trigger a GoldPack clash,
 * a spiked-helmet bounce, a dash stomp or a speed-based collision, and a falling IceyBlock can
 * slam the player downward. Players in a bubble, respawning, invincible, preparing a super or icey
 * are ignored entirely. The owning PlayerCharacter is found two levels up the hierarchy.
 */
using UnityEngine;

namespace Splash
{
    public class Head : MonoBehaviour {
        
        public PlayerCharacter m_Player;

        // Use this for initialization
        void Start () {
            m_Player = transform.parent.parent.GetComponent<PlayerCharacter>();
        }

        void OnTriggerEnter2D(Collider2D collider) 
        {
            if (m_Player == null || m_Player.isInBubble || m_Player.isRespawning || m_Player.isInvincible() || m_Player.superPrep || m_Player.icey)
                return;
            
            
            // Foot colliders are recognised by the object name "Foot"; the foot's own
            // PlayerCharacter is the one landing on this head.
            if (collider.gameObject.name == "Foot") {
                PlayerCharacter otherPlayer = collider.gameObject.GetComponent<Foot>().m_Player;
                if (m_Player.playerItems != null) {
                    // A GoldPack holder ignores head contacts, except that two GoldPack holders
                    // trigger the double-GoldPack handler.
                    if (m_Player.playerItems.GoldPack) {
                        if (otherPlayer.playerItems != null && otherPlayer.playerItems.GoldPack) {
                            m_Player.playerCollisions.ManageDoubleGoldPackCollision(otherPlayer);
                        }
                        return;
                    }
                }
                // Teammates landing on each other's heads have no effect.
                if (m_Player.teamNumber == otherPlayer.teamNumber)
                    return;
                
                // A spiked helmet turns the landing around. The lander is spiked and launched
                // upward at 30, keeping this player's horizontal speed. A dashing lander also
                // breaks the helmet. Invincible landers, landers in a bubble, landers preparing a
                // super and GoldPack holders are exempt.
                if (m_Player.playerItems != null && m_Player.playerItems.SpikeHelmet) {
                    // Get hit by helmet
                    if (otherPlayer != m_Player && !otherPlayer.isInvincible() && otherPlayer.bubble == null && otherPlayer.superPrep == false && !otherPlayer.playerItems.GoldPack) {
                        if (otherPlayer.dashing) {
                            m_Player.playerItems.BreakHelmet();
                            m_Player.soundManager.PlaySound(PlayerSoundManager.PlayerSound.SPIKE_HELMET_STOMP);
                        } else {
                            m_Player.soundManager.PlaySound(PlayerSoundManager.PlayerSound.SPIKE_HELMET_NORMAL);
                        }
                        m_Player.playerFX.SpawnStar();
                        m_Player.playerFX.impactHardFX(transform.position);
                        Camera.main.GetComponent<ZoomingCamera>().SpawnBigStar(transform.position);
                        otherPlayer.spiked = true;
                        otherPlayer.spikeTimer.Reset();
                        otherPlayer.armController.stopLaserPrep();

                        otherPlayer.m_PlayerPhysics.SetVelocity(new Vector2(m_Player.m_PlayerPhysics.GetVelocity().x, 30), 3);
                    }
                } else if (otherPlayer.dashing && otherPlayer != m_Player) {
                    // Players Head Stomps other player
                    m_Player.playerCollisions.ManageStompToHead(otherPlayer);

                } else if (m_Player.m_PlayerPhysics.DoesBodyExist() && otherPlayer.m_PlayerPhysics.DoesBodyExist() && otherPlayer.playerNumber != m_Player.playerNumber) {
                    if (otherPlayer.playerItems != null && otherPlayer.playerItems.GoldPack) {
                        m_Player.playerCollisions.ManageGoldPackCollision(otherPlayer);
                    } else if (!otherPlayer.collided) {
                        if (otherPlayer.m_PlayerPhysics.GetVelocityMagnitude() > 5f || m_Player.m_PlayerPhysics.GetVelocityMagnitude() > 5f) {
                            m_Player.playerCollisions.ManageVelocityCollision(otherPlayer);
                        }
                    }
                }
            }

            if (collider.gameObject.GetComponent<IceyBlock>() != null) {
                
                // Repeats the entry guard for the block case.
                if (m_Player.isInBubble || m_Player.isRespawning || m_Player.isInvincible() || m_Player.superPrep || m_Player.icey)
                    return;

                IceyBlock block = collider.gameObject.GetComponent<IceyBlock>();
                // A block slams the player only if it falls faster than 5 downward, or if the
                // player's centre is more than 2 below the block. A slow block above the centre is
                // ignored.
                if (block.GetVelocity().y > -5f) {
                    if (m_Player.centerPosition.y > block.transform.position.y - 2f) {
                        return;
                    }
                }
                // Slam down
                m_Player.killerPlayer = block.playerNumber;
                m_Player.iceyDashed = true;
                m_Player.iceyDashedTimer.Reset();
                m_Player.skwish = true;
                m_Player.skwishTimer.Reset();
                m_Player.armController.stopLaserPrep();
                m_Player.m_PlayerPhysics.SetVelocity(new Vector2(0, -30), 3);
                m_Player.killerPlayer = block.playerNumber;

            }
        }

        void OnTriggerExit2D(Collider2D collider) 
        {
            
        }
    }

}
