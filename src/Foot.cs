/*
 * Tracks whether a player's foot touches Ground or MovingPlatform colliders and reacts to what the
 * foot lands on. Landing can cancel a slow dash, and a dash press can work platform buttons.
 * Landing on another player's head or on a bubble is handed to the player's collision handlers.
 * The owning PlayerCharacter is found two levels up the hierarchy, and onTopOf is cleared when the
 * supporting player leaves the ground or the foot leaves that head.
 */
using UnityEngine;

namespace Splash
{
    public class Foot : MonoBehaviour {

        public int foot;
        public bool footActive = true;
        public PlayerCharacter m_Player;

        // Use this for initialization
        void Start () {
            // The foot is expected to be a grandchild of the player's object.
            m_Player = transform.parent.parent.GetComponent<PlayerCharacter>();
        }
        
        // Update is called once per frame
        void Update () {
            // foot counts the ground colliders touched, kept from going below 0, so a foot on two
            // overlapping platforms still reads as grounded after it leaves one of them.
            if (foot < 0)
                foot = 0;
            // A player standing on another player stops being on top of them once that player is
            // no longer grounded.
            if (m_Player.onTopOf != null && !m_Player.onTopOf.m_Player.grounded) {
                m_Player.onTopOf = null;
            }
        }

        /// <summary>
        /// The last platform this foot entered. A repeated enter from the same object is ignored,
        /// so one platform is not counted twice; it is cleared when the foot exits that platform.
        /// </summary>
        GameObject previousPlatform = null;

        void OnTriggerEnter2D(Collider2D collider) 
        {
            if (!footActive)
                return;
            if (LayerMask.LayerToName(collider.gameObject.layer) == "Ground" || collider.gameObject.layer == LayerMask.NameToLayer("MovingPlatform")) {

                if (collider.gameObject == previousPlatform)
                    return;

                foot++;
                // Landing while slowDashTimer is still running ends the slow dash at once by
                // setting its time to -1, and restarts bounceDashTimer.
                if (!m_Player.slowDashTimer.Over()) {
                    m_Player.slowDashTimer.time = -1f;
                    m_Player.bounceDashTimer.Reset();
                }

                // Slot and clock platforms are pressed only when the player lands while dashing or
                // just after a dash.
                if (collider.gameObject.GetComponent<SlotPlatform>() != null) {
                    if (m_Player.dashing || m_Player.dashed) {
                        collider.gameObject.GetComponent<SlotPlatform>().PressButton(m_Player);
                    }
                }
                if (collider.gameObject.GetComponent<ClockPlatform>() != null) {
                    if (m_Player.dashing || m_Player.dashed) {
                        Debug.Log("STOMP CLOCK PLATFORM");
                        collider.gameObject.GetComponent<ClockPlatform>().PressButton();
                    }
                }

                previousPlatform = collider.gameObject;
            }
            // Head colliders are recognised by object name, so the head object must be named
            // exactly "Head".
            if (collider.gameObject.name == "Head") {
                Head otherHead = collider.gameObject.GetComponent<Head>();
                PlayerCharacter otherPlayer = otherHead.m_Player;
                m_Player.playerCollisions.ManageFootOnHeadCollision(otherHead, otherPlayer);
            }
            if (collider.gameObject.name.Contains("Bubble")) {
                // A bubble is stomped only when the player is dashing and the bubble object is not
                // on the default layer 0.
                if (collider.gameObject.layer != 0 && m_Player.dashing) {
                    BubbleWata bubble = collider.gameObject.GetComponent<BubbleWata>();
                    m_Player.playerCollisions.ManageStompBubble(bubble);
                }
            }
        }

        void OnTriggerExit2D(Collider2D collider) 
        {
            if (!footActive)
                return;
            if (LayerMask.LayerToName(collider.gameObject.layer) == "Ground" || collider.gameObject.layer == LayerMask.NameToLayer("MovingPlatform")) {
                foot--;
                if (collider.gameObject == previousPlatform) {
                    previousPlatform = null;
                }
            }
            if (collider.gameObject.name == "Head") {
                Head otherHead = collider.gameObject.GetComponent<Head>();
                // Leaving the head this player stands on clears onTopOf; leaving any other head
                // changes nothing.
                if (m_Player.onTopOf != null && m_Player.onTopOf == otherHead) {
                    m_Player.onTopOf = null;
                }
            }
        }
    }
}
