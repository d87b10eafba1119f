/*
 * Super attack for the shinobi boss. Start spawns two aiming zones at 30° and -30°, offset by the
 * moving camera if there is one. During TARGETING, Move turns them from input. Attack fires once
 * m_PrepTimer is over, or on a button press after at least a second of prep. It launches a
 * shuriken along each zone, destroys both zones and switches to SHURIKEN. There, petals trail the
 * shurikens until m_ShurikenTimer ends and Finish destroys them.
 */
using FMODUnity;
using Spine.Unity;
using UnityEngine;
namespace Splash
{
    public class SuperShinobiBoss : SuperBoss
    {
        /// <summary>
        /// Pairs a target angle with a targeting flag; None holds angle 0 with targeting off.
        /// </summary>
        struct ShinobiAIMovement
        {
            public float nextAngle;
            public bool targeting;

            public ShinobiAIMovement(float angle, bool targeting = true) {
                nextAngle = angle;
                this.targeting = targeting;
            }
            public static ShinobiAIMovement None = new ShinobiAIMovement(0.0f, false);
        }

        [SerializeField] GameObject superZonePrefab = null;
        public GameObject shurikenPrefab;
        [SerializeField] GameObject sakuraPetalPrefab = null;

        public GameObject superZoneLeft;
        public GameObject superZoneRight;

        float superZoneLeftY;
        float superZoneRightY;

        /// <summary>
        /// Degrees per second that Move turns a zone per unit of input.
        /// </summary>
        const float moveSpeed = 4f;
        const float rotateSpeed = 50f;

        GameObject shurikenLeft;
        GameObject shurikenRight;

        public enum SuperState { TARGETING, SHURIKEN};
        public SuperState state;
        Chronometer m_PrepTimer = new Chronometer(-1, 3);
        Chronometer m_ShurikenTimer = new Chronometer(-1, 0.7f);
        Chronometer m_PetalTimer = new Chronometer(-1, 0.025f);
        /// <summary>
        /// Distance each shuriken covers over one period of m_ShurikenTimer.
        /// </summary>
        float shurikenVelocity = 52f;
        [EventRef, SerializeField] string shinobiAttackEvent;

        protected override void Start() {
            superZoneLeft = GameObject.Instantiate(superZonePrefab);
            superZoneLeft.transform.position = Vector3.zero;
            superZoneLeft.transform.eulerAngles = new Vector3(0, 0, 30);
            superZoneRight = GameObject.Instantiate(superZonePrefab);
            superZoneRight.transform.position = Vector3.zero;
            superZoneRight.transform.eulerAngles = new Vector3(0, 0, -30);

            if (Camera.main.GetComponent<MovingCamera>()) {
                superZoneLeft.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
                superZoneRight.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
            }

            m_PrepTimer.Reset();

            base.Start();
        }

        void Attack() {
            // A button press in the first second of prep is ignored.
            if (m_PrepTimer.CurrentTime() < 1f) {
                return;
            }
            state = SuperState.SHURIKEN;
            m_ShurikenTimer.Reset();
            shurikenLeft = GameObject.Instantiate(shurikenPrefab);
            shurikenLeft.GetComponent<SuperBossCollision>().super = this;
            // The shuriken starts 13 units behind the zone's center, against its direction.
            // Example: a left zone at 30° starts at (-11.26, -6.5) from its center and flies along
            // (0.866, 0.5).
            shurikenLeft.transform.position = new Vector3(-Mathf.Cos(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI) * 13,
                                                          -Mathf.Sin(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI) * 13, 0) + superZoneLeft.transform.position;
            SoundManager.PlayOneShot(shinobiAttackEvent, shurikenLeft.transform.position);
            // The unit direction is scaled by shurikenVelocity / period, so the shuriken covers 52
            // units in one period of the timer.
            shurikenLeft.GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Cos(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI),
                                                                            Mathf.Sin(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI)) * shurikenVelocity / m_ShurikenTimer.period;


            shurikenRight = GameObject.Instantiate(shurikenPrefab);
            shurikenRight.GetComponent<SuperBossCollision>().super = this;
            // eulerAngles reports -30° as 330°, whose cosine and sine are (0.866, -0.5). The right
            // shuriken therefore starts at (11.26, -6.5) from its center and flies along (-0.866,
            // 0.5), mirroring the left one.
            shurikenRight.transform.position = new Vector3(Mathf.Cos(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI) * 13,
                                                            Mathf.Sin(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI) * 13, 0) + superZoneRight.transform.position;
            SoundManager.PlayOneShot(shinobiAttackEvent, shurikenRight.transform.position);
            shurikenRight.GetComponent<Rigidbody2D>().velocity = new Vector2(-Mathf.Cos(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI),
                                                                             -Mathf.Sin(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI)) * shurikenVelocity / m_ShurikenTimer.period;

            // Both zones are destroyed here, after their angles have been read.
            Destroy(superZoneLeft);
            Destroy(superZoneRight);
        }

        /// <summary>
        /// Gives the same launch direction that Attack uses for each side. It reads the zone
        /// transforms, which exist only until Attack runs.
        /// </summary>
        public Vector3 GetShurikenDirection(bool left) {
            if (left) {
                return new Vector2(Mathf.Cos(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI),
                                   Mathf.Sin(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI));
            } else {
                return new Vector2(-Mathf.Cos(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI),
                                   -Mathf.Sin(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI));
            }
        }

        /// <summary>
        /// Gives the same start point that Attack uses, 13 units behind each zone.
        /// </summary>
        public Vector3 GetShurikenPosition(bool left) {
            if (left) {
                return new Vector3(-Mathf.Cos(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI) * 13,
                                   -Mathf.Sin(superZoneLeft.transform.eulerAngles.z / 180 * Mathf.PI) * 13, 0) + superZoneLeft.transform.position;
            } else {
                return new Vector3(Mathf.Cos(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI) * 13,
                                   Mathf.Sin(superZoneRight.transform.eulerAngles.z / 180 * Mathf.PI) * 13, 0) + superZoneRight.transform.position;
            }
        }





        protected override void Update() {
            // In TARGETING, move and attack are set to these values before base.Update runs.
            if (state == SuperState.TARGETING) {
                move = Vector2.right;
                attack = Vector2.left;
            }
            base.Update();


            if (state == SuperState.TARGETING) {
                m_PrepTimer.Update(Time.deltaTime);

                if (m_PrepTimer.Over()) {
                    Attack();
                }


                // Each frame the zones are put back to x 0 at their stored heights, plus the
                // camera offset below. This way they follow a moving camera without drifting.
                superZoneLeft.transform.position = new Vector3(0, superZoneLeftY, 0);
                superZoneRight.transform.position = new Vector3(0, superZoneRightY, 0);


                if (Camera.main.GetComponent<MovingCamera>()) {
                    superZoneLeft.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
                    superZoneRight.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
                }
            } else if (state == SuperState.SHURIKEN) {
                m_PetalTimer.Update(Time.deltaTime);
                if (m_PetalTimer.Over()) {
                    // The time from before the reset is added back afterwards, so spawning keeps
                    // to the timer's cadence when a frame is longer than the period.
                    float remains = m_PetalTimer.time;
                    m_PetalTimer.Reset();
                    m_PetalTimer.time += remains;

                    GameObject sakura = GameObject.Instantiate(sakuraPetalPrefab);
                    sakura.transform.position = shurikenLeft.transform.position;
                    sakura.GetComponent<SkeletonAnimation>().loop = false;
                    sakura.GetComponent<SkeletonAnimation>().AnimationName = "jetfuse_neutral";
                    // Each petal plays jetfuse_neutral once and is destroyed when the animation
                    // ends.
                    Destroy(sakura, sakura.GetComponent<SkeletonAnimation>().GetAnimDuration("jetfuse_neutral"));

                    GameObject sakura2 = GameObject.Instantiate(sakuraPetalPrefab);
                    sakura2.transform.position = shurikenRight.transform.position;
                    sakura2.GetComponent<SkeletonAnimation>().loop = false;
                    sakura2.GetComponent<SkeletonAnimation>().AnimationName = "jetfuse_neutral";
                    Destroy(sakura2, sakura2.GetComponent<SkeletonAnimation>().GetAnimDuration("jetfuse_neutral"));
                }



                m_ShurikenTimer.Update(Time.deltaTime);
                if (m_ShurikenTimer.Over()) {
                    Finish();
                }
            }
        }
        /// <summary>
        /// Destroys both shurikens before the base class finishes the super.
        /// </summary>
        protected override void Finish() {
            Destroy(shurikenLeft);
            Destroy(shurikenRight);
            base.Finish();
        }

        /// <summary>
        /// Only works while targeting. A button press tries Attack, and the left zone turns by
        /// move.x and the right zone by attack.x, in opposite senses at rotateSpeed degrees per
        /// second.
        /// </summary>
        protected override void Move(Vector2 move, Vector2 attack, bool button) {
            if (state == SuperState.TARGETING) {
                if (button) {
                    Attack();
                }

                superZoneLeft.transform.eulerAngles += new Vector3(0, 0, rotateSpeed * move.x * Time.deltaTime);
                superZoneRight.transform.eulerAngles -= new Vector3(0, 0, rotateSpeed * attack.x * Time.deltaTime);
            }
        }
    }
}
