/*
 * A cloud-like ghost form that a player takes. Start removes the normal character parts and makes
 * the body kinematic. Move then drives the body by velocity within the camera view and rains water
 * drops from a reserve that drains while attacking and refills when idle. Emptying the reserve
 * forces a lockout period before rain can fall again.
 */
using UnityEngine;
using System;
using Spine.Unity;

namespace Splash
{
    public class GhostPlayer : Player {

        private Rigidbody2D m_Rigidbody2D;

        [SerializeField] private float m_MaxSpeed = 5;

        public Wata wataPrefab;
        /// <summary>
        /// waterPeriod is the minimum gap between rain bursts. waterReserve is the full rain time
        /// in seconds, and waterFilling is the lockout after the reserve is emptied.
        /// </summary>
        private float waterPeriod = 0.03f;
        private float waterTime = 0.03f;
        private float waterReserve = 3f;
        private float waterFilling = 1.5f;
        private float waterShootTime;
        bool filling;

        public PlayerSoundManager soundManager;

        float scaleMax = 1.5f;
        float scaleMin = 1.3f;
        
        // Use this for initialization
        void Start () {
            // Start turns the player object into the ghost by destroying its character and physics
            // components and the body part. It also removes the arm's first child, disables arm
            // aiming with the arm turned to -90 degrees, and makes the rigidbody kinematic with
            // its box collider off.
            waterShootTime = waterReserve;
            Destroy(GetComponent<PlayerCharacter>());
            Destroy(GetComponent<PlayerPhysics>());
            Destroy(transform.Find("BodyPart").gameObject);

            Destroy(transform.Find("ArmPivot").Find("RightArm").GetChild(0).gameObject);
            transform.Find("ArmPivot").GetComponent<Arm>().enabled = false;
            transform.Find("ArmPivot").transform.localEulerAngles = new Vector3(0f, 0f, -90f);

            m_Rigidbody2D = GetComponent<Rigidbody2D>();
            m_Rigidbody2D.isKinematic = true;
            GetComponent<BoxCollider2D>().enabled = false;

            transform.Find("Anim").GetComponent<Spine.Unity.SkeletonAnimation>().loop = false;

            // The ghost never starts lower than local y = 2.
            if (transform.localPosition.y < 2f) {
                transform.localPosition = new Vector3(transform.localPosition.x, 2f, transform.localPosition.z);
            }

            transform.Find("Anim").localScale = Vector3.one;
            transform.Find("Anim").localEulerAngles = new Vector3(0f, 0f, 0f);
            transform.Find("Anim").GetComponent<TrailRenderer>().enabled = false;
        }

        
        // Update is called once per frame
        void FixedUpdate () {
            
        }

        public override void Move(float move, bool super, float reactor, Vector3 attack, bool dashPrepButton, bool jump) {
            float realX = move;
            // Inputs between -0.1 and 0.1 count as zero, a dead zone against stick drift.
            if (move < 0.1f && move > -0.1f) {
                realX = 0;
            }
            float camHeight = Camera.main.orthographicSize;
            float camOffset = 0f;

            float camWidth = camHeight * Camera.main.aspect;

            // Only a MovingCamera shifts the vertical bounds by the camera's height; otherwise
            // they stay centred on y = 0. The horizontal bounds always assume a camera centred at
            // x = 0.
            if (Camera.main.GetComponent<MovingCamera>()) {
                camOffset = Camera.main.transform.position.y;
            }

            // Horizontal motion toward an edge stops within 0.5 of the visible width. Upward
            // motion stops 1 below the top, and downward motion stops at the bottom.
            if (realX > 0.1f) {
                if (transform.position.x > camWidth - 0.5f) {
                    realX = 0;
                }
            }
            if (realX < -0.1f) {
                if (transform.position.x < -camWidth + 0.5f) {
                    realX = 0;
                }
            }

            float realY = reactor;
            if (realY > 0.1f) {
                if (transform.position.y > camHeight - 1f + camOffset) {
                    realY = 0;
                }
            }
            if (realY < -0.1f) {
                if (transform.position.y < -camHeight + camOffset) {
                    realY = 0;
                }
            }

            // Move the character by finding the target velocity
            m_Rigidbody2D.velocity = new Vector2(m_MaxSpeed * realX, m_MaxSpeed * realY);

            // Drops are emitted in bursts at most every waterPeriod. Each burst spawns
            // (int)(3*ratio+1) drops, where ratio is the remaining reserve over waterReserve: a
            // full reserve gives 4 drops, half gives 2 (2.5 truncated), and under a third gives 1.
            if (!filling) {
                if (waterTime < waterPeriod) {
                    waterTime += Time.deltaTime;
                } else if (attack.y < 0) {
                    soundManager.PlaySound(PlayerSoundManager.PlayerSound.RAIN);
                    // Sets Animation
                    
                    if ((int)(3 * (waterShootTime / waterReserve) + 1f) <= 1) {
                        transform.Find("Clouds").GetComponent<SkeletonAnimation>().AnimationName = "cloud_rain_low";
                        transform.Find("Clouds").GetComponent<SkeletonAnimation>().loop = true;

                        transform.Find("Clouds").localScale = new Vector3(scaleMin, scaleMin, 1f);
                    } else {
                        transform.Find("Clouds").GetComponent<SkeletonAnimation>().AnimationName = "cloud_rain";
                        transform.Find("Clouds").GetComponent<SkeletonAnimation>().loop = true;

                        if ((int)(3 * (waterShootTime / waterReserve) + 1f) <= 2) {
                            transform.Find("Clouds").localScale = new Vector3(scaleMin, scaleMin, 1f);
                        } else {
                            transform.Find("Clouds").localScale = new Vector3(scaleMax, scaleMax, 1f);
                        }
                    }


                    for (int i = 0; i < (int)(3 * (waterShootTime / waterReserve) + 1f); ++i) {
                        Wata newWata = Instantiate(wataPrefab);
                        // Each drop is tagged with this player's team and number and uses the
                        // team's water layer name.
                        newWata.layer = "Water" + teamNumber;
                        newWata.isRain = true;
                        newWata.initAngle = -90f;
                        newWata.teamNumber = teamNumber;
                        newWata.originPlayerNumber = playerNumber;
                        newWata.transform.position = transform.Find("Clouds").position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, 0);

                        waterTime = 0f;
                    }
                } else {
                    transform.Find("Clouds").GetComponent<SkeletonAnimation>().AnimationName = "cloud_idle";
                    transform.Find("Clouds").GetComponent<SkeletonAnimation>().loop = true;
                }

                // Holding attack drains the reserve at 1 per second, so a full reserve lasts 3
                // seconds. Releasing refills it at half speed, so refilling from empty takes 6
                // seconds, capped at waterReserve.
                if (attack.y < 0f) {
                    waterShootTime -= Time.deltaTime;
                    if (waterShootTime < 0f) {
                        // When the reserve runs out, waterShootTime is reused as a 1.5-second
                        // lockout countdown.
                        filling = true;
                        waterShootTime = waterFilling;
                    }
                } else {
                    waterShootTime += (Time.deltaTime / 2f);
                    if (waterShootTime > waterReserve)
                        waterShootTime = waterReserve;
                }
            } else {
                // During the lockout no drops spawn. When the countdown passes zero the reserve is
                // full again and the cloud returns to large scale.
                transform.Find("Clouds").GetComponent<SkeletonAnimation>().AnimationName = "cloud_rain_low";
                transform.Find("Clouds").GetComponent<SkeletonAnimation>().loop = true;
                waterShootTime -= Time.deltaTime;
                if (waterShootTime < 0)  {
                    filling = false;
                    waterShootTime = waterReserve;
                    transform.Find("Clouds").localScale = new Vector3(scaleMax, scaleMax, 1f);
                }
            }


            // After moving, the height is clamped between 2 + camOffset and camHeight + camOffset.
            if (transform.localPosition.y < 2f + camOffset) {
                transform.localPosition = new Vector3(transform.localPosition.x, 2f + camOffset, transform.localPosition.z);
            } else if (transform.position.y > camHeight + camOffset) {
                transform.localPosition = new Vector3(transform.localPosition.x, camHeight + camOffset, transform.localPosition.z);
            }

        }
    }


}
