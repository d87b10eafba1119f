/*
 * Handles trigger contacts between two players' body colliders and passes each one to a handler on
 * the owning PlayerCharacter's playerCollisions. A touching collider counts as a player only if it
 * carries its own BodySide, whose m_Player gives the other player.
 */
using UnityEngine;

namespace Splash
{
    public class BodySide : MonoBehaviour {
        
        public PlayerCharacter m_Player;
        public PlayerNumber otherPlayerNumber = PlayerNumber.NONE;
        void Start () {
            
        }
        
        // Update is called once per frame
        void Update () {
            
        }

        void OnTriggerEnter2D(Collider2D collider) {
            
            PlayerCharacter otherPlayer = null;
            if (collider.gameObject.GetComponent<BodySide>()) {
                otherPlayer = collider.gameObject.GetComponent<BodySide>().m_Player;
            }

            // When this player holds the GoldPack, every other body check is skipped. Only a
            // contact with another GoldPack holder is forwarded, so a GoldPack holder brushing a
            // plain player does nothing from this side.
            if (otherPlayer != null && m_Player.playerItems != null) {
                if (m_Player.playerItems.GoldPack) {
                    if (otherPlayer.playerItems.GoldPack) {
                        m_Player.playerCollisions.ManageDoubleGoldPackCollision(otherPlayer);
                    }
                    return;
                }
            }

            // Collision Checkers
            if (otherPlayer != null && m_Player.m_PlayerPhysics.DoesBodyExist() && otherPlayer.playerNumber != m_Player.playerNumber) {
                if (otherPlayer.playerItems != null && otherPlayer.playerItems.GoldPack) {
                    m_Player.playerCollisions.ManageGoldPackCollision(otherPlayer);
                } else if (!otherPlayer.collided || otherPlayer.playerNumber != m_Player.collidingPlayer) {
                    if (otherPlayer.m_PlayerPhysics.GetVelocityMagnitude() > 5f || m_Player.m_PlayerPhysics.GetVelocityMagnitude() > 5f) {
                        m_Player.playerCollisions.ManageVelocityCollision(otherPlayer);
                    }
                }
            }
            
        }
    }

}
