/*
 * A super form that dashes across the arena to a red marker. The player or the AI steers the
 * marker while the cat waits, and after the attack timer runs out or the button is pressed, the
 * cat rushes to the marker. Update fills move for the AI, lets the base read input and call Move,
 * then runs the rush. Move places the marker and stores the rush direction, angle and distance.
 * After attackNmb rushes, Finish moves the origin player to the cat, destroys the marker and ends
 * the super.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

namespace Splash {
    public class SuperCat : Super {
        [SerializeField] private GameObject m_RedButtonPrefab;

        public GameObject m_RedButton;

        /// <summary>
        /// Rushes remaining; the super finishes when this count reaches zero after a rush.
        /// </summary>
        [SerializeField] private int attackNmb = 2;
        /// <summary>
        /// Wait before a rush triggers on its own; a button press in Move sets its time to -1.
        /// </summary>
        private Chronometer m_AttackTimer = new Chronometer(2, 1);
        /// <summary>
        /// Marker speed in units per second at full stick.
        /// </summary>
        private float m_RedSpeed = 10f;
        /// <summary>
        /// While true, Move ignores input and Update moves the cat each frame.
        /// </summary>
        public bool rushing = false;
        [SerializeField] [EventRef] private string superCatGrowEvent;
        [SerializeField] [EventRef] private string superCatAttackEvent;

        private Chronometer
            m_RushTimer = new Chronometer(-1, 0.5f); //juste mettre un period pour definir le temps en scd qu'il faut pour passer a l'autre bout de l'arene

        /// <summary>
        /// Unit vector, length and angle in degrees from the cat to the marker, stored by Move
        /// before each rush and left unchanged while rushing.
        /// </summary>
        private Vector3 direction = Vector3.zero;
        private float distance;
        private float angle;

        protected override void Start() {
            base.Start();

            SoundManager.PlayOneShot(
                superCatGrowEvent,
                transform.position,
                SoundManager.maxVolume,
                SoundManager.PlayerPitch.NONE
            );

            m_RedButton = Instantiate(m_RedButtonPrefab);
            // The marker starts 3.5 units from the origin, on the side opposite the cat; a cat at
            // (2,0) gives (-3.5,0), and a cat at the origin gives the origin.
            m_RedButton.transform.position = -transform.position.normalized * 3.5f;
            //Corrige
            if (Camera.main.GetComponent<MovingCamera>()) {
                m_RedButton.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
            }
        }


        protected override void Update() {
            // The AI only steers the marker between rushes.
            if (AI && !rushing) {
                List<Vector3> enemyDistances = new List<Vector3>();
                foreach (GameObject go in m_GameManager.players) {
                    if (go) {
                        PlayerCharacter pChar = go.GetComponent<PlayerCharacter>();
                        // Skips the cat itself, teammates, and invincible, respawning, ghost and
                        // gold-pack players.
                        if (pChar && pChar.playerNumber != m_PlayerNumber &&
                            !pChar.isInvincible() &&
                            !pChar.isRespawning && !pChar.GetComponent<GhostPlayer>().enabled &&
                            !pChar.playerItems.GoldPack && pChar.teamNumber != m_TeamNumber) {
                            // If the marker is farther from the cat than the enemy is, the entry
                            // is the step from the marker to its projection onto the cat-to-enemy
                            // line; otherwise it is the step from the marker to the enemy.
                            Vector3 distBetRedAndSuper = m_RedButton.transform.position - transform.position;
                            Vector3 distBetPlayerAndSuper = pChar.transform.position - transform.position;
                            if (distBetRedAndSuper.magnitude > distBetPlayerAndSuper.magnitude)
                                enemyDistances.Add(
                                    Vector3.Project(distBetRedAndSuper, distBetPlayerAndSuper) - distBetRedAndSuper);
                            else
                                enemyDistances.Add(distBetPlayerAndSuper - distBetRedAndSuper);
                        }
                    }
                }

                if (enemyDistances.Count > 0) {
                    float minDist = -1;
                    Vector3 minVect = Vector3.zero;
                    // Keeps the shortest step; a minDist of -1 means none has been chosen yet.
                    foreach (Vector3 distV in enemyDistances) {
                        if (minDist < 0 || distV.magnitude < minDist) {
                            minDist = distV.magnitude;
                            minVect = distV;
                        }
                    }

                    // Within 0.5 units the AI leaves move unchanged; otherwise easy moves at half
                    // speed, normal at three quarters, and any other difficulty at full speed.
                    if (minVect.magnitude > 0.5f) {
                        move = minVect.normalized;
                        switch (m_GameManager.gameData.aiDifficulty) {
                            case AIDifficulty.EASY: {
                                move *= 0.5f;
                                break;
                            }
                            case AIDifficulty.NORMAL: {
                                move *= 0.75f;
                                break;
                            }
                        }
                    }
                }
            }

            // base.Update reads input only when AI is false, and in either case calls Move.
            base.Update();

            // Clearing move keeps an old AI direction from driving the marker on a frame with no
            // valid target.
            if (AI)
                move = Vector2.zero;

            // Once the timer is over and no rush is running, a rush starts with its sound, the
            // rush animation and a fresh rush timer.
            m_AttackTimer.Update(Time.deltaTime);

            //Trigger rush attack
            if (m_AttackTimer.Over() && !rushing) {
                SoundManager.PlayOneShot(
                    superCatAttackEvent,
                    transform.position,
                    SoundManager.maxVolume,
                    SoundManager.PlayerPitch.NONE
                );

                m_Anim.AnimationName = "super rush";
                rushing = true;
                m_RushTimer.Reset();
            }

            //Rush attack
            if (rushing) {
                transform.eulerAngles = new Vector3(0, 0, angle);
                // Each frame moves distance times deltaTime divided by the period along direction,
                // so the cat covers the cat-to-marker distance in one rush period; 6 units over
                // 0.5 s is 12 units per second.
                m_RushTimer.Update(Time.deltaTime);

                //Movement
                transform.position += (direction * Time.deltaTime / m_RushTimer.period * distance);

                if (m_RushTimer.Over()) {
                    // A finished rush uses up one attack and clears the rotation.
                    attackNmb--;
                    transform.eulerAngles = new Vector3(0, 0, 0);

                    if (attackNmb == 0) {
                        Finish();
                        return;
                    }
                    else {
                        // Next marker goes opposite the cat about the origin, or with a moving
                        // camera, opposite the cat about the camera centre.
                        m_RedButton.transform.position = -transform.position.normalized * 3.5f;
                        //Corrige
                        if (Camera.main.GetComponent<MovingCamera>()) {
                            m_RedButton.transform.position =
                                -new Vector3(transform.position.x,
                                    transform.position.y - Camera.main.GetComponent<MovingCamera>().movingPos.y, 0)
                                .normalized * 3.5f
                                + Camera.main.GetComponent<MovingCamera>().movingPos;
                        }

                        // Resetting the timer and clearing rushing hands control back to Move for
                        // the next aim.
                        m_AttackTimer.Reset();
                        m_Anim.AnimationName = "super";
                        rushing = false;
                    }
                }
            }

            //Flip
            if (direction.x < 0 && m_Right) {
                // Facing follows the sign of direction.x; a zero value leaves it as it is.
                Flip();
            }
            else if (direction.x > 0 && !m_Right) {
                Flip();
            }
        }

        /// <summary>
        /// The marker moves at m_RedSpeed times the stick, then is clamped to the screen by
        /// NewPosOnScreen.
        /// </summary>
        protected override void Move(Vector2 move, Vector2 attack, bool button) {
            if (!rushing) {
                //Move red square with inputs
                m_RedButton.transform.position += new Vector3(move.x, move.y, 0) * (m_RedSpeed * Time.deltaTime);
                m_RedButton.transform.position =
                    NewPosOnScreen(m_RedButton.transform.position.x, m_RedButton.transform.position.y);

                //Calculate the direction of the attack
                Vector2 newDirection = (m_RedButton.transform.position - transform.position).normalized;
                angle = Mathf.Atan2(newDirection.y, newDirection.x) / Mathf.PI * 180;
                // When the x scale is negative, 180 degrees is added so the rush rotation matches
                // the flipped sprite.
                if (transform.localScale.x < 0f) angle += 180;
                direction = newDirection;
                distance = (m_RedButton.transform.position - transform.position).magnitude;

                // A press sets the attack timer's time to -1, ahead of the Over check in Update.
                if (button) m_AttackTimer.time = -1;
            }
        }

        protected override void Finish() {
            // The origin player reappears where the cat ended, and the marker is destroyed before
            // base.Finish destroys the cat.
            m_OriginPlayer.transform.position = transform.position;
            Destroy(m_RedButton);
            base.Finish();
        }
    }
}
