/*
 * Runs a seesaw gimmick. When either balance sinks below minLimit after the cooldown, a large head
 * opens its mouth, fires fireballs from under the other balance, then closes and restarts the
 * cooldown. FixedUpdate advances all timers and drives the MouthState machine (IDLE → OPENING →
 * OPEN → CLOSING → IDLE), with each step waiting for its timer and setting the next animation. The
 * anchor Rigidbody2D has its rotation frozen while firing and is eased back to level afterwards
 * before being freed. A glow object slides up and down with the mouth phases, and random smoke
 * puffs play independently.
 */
using UnityEngine;
using Spine.Unity;
namespace Splash {
    public class LuchaManager : LevelGimmick {
        private enum MouthState {
            IDLE,
            OPENING,
            OPEN,
            CLOSING
        }

        /// <summary>
        /// Indices 0 and 1 are read directly: 0 is treated as the left balance and 1 as the right.
        /// </summary>
        [SerializeField]
        GameObject[] luchaBalances;
        /// <summary>
        /// minLeft and minRight record the lowest y each balance has reached, but only once it goes
        /// below the starting value of 0.
        /// </summary>
        public float minLeft = 0;
        public float minRight = 0;
        public float minLimit = -3.9f;
        Chronometer coolDownTimer = new Chronometer(-1, 10);
        Chronometer openMouthTimer = new Chronometer(-1, 1.1f);
        Chronometer openedMouthTimer = new Chronometer(-1, 4.0f);
        Chronometer closingMouthTimer = new Chronometer(-1, 1.0f);
        Chronometer fireBallTimer = new Chronometer(-1, 1.0f);
        Chronometer smokeTimer = new Chronometer(-1, 1.0f);
        Chronometer anchorBalancedTimer = new Chronometer(-1, 1.0f);
        float deltaGlow = 3;
        bool fireMode;
        bool left;
        public bool isSuper;
        MouthState mouthState;
        SkeletonAnimation bigHead;
        [SerializeField]
        Rigidbody2D m_Anchor;
        [SerializeField]
        Fireball m_FireballPrefab;
        [SerializeField]
        GameObject superGlow;
        SkeletonAnimation[] m_SmokeFX;
        // Use this for initialization
        protected override void Start() {
            bigHead = GetComponent<SkeletonAnimation>();
            // There is one entry per direct child, and the children are collected before
            // base.Start runs.
            m_SmokeFX = new SkeletonAnimation[transform.childCount];
            for (int i = 0; i < transform.childCount; i ++) {
                m_SmokeFX[i] = transform.GetChild(i).GetComponent<SkeletonAnimation>();
            }
            base.Start();

        }
        void FixedUpdate() {
            coolDownTimer.Update(Time.deltaTime);
            openMouthTimer.Update(Time.deltaTime);
            openedMouthTimer.Update(Time.deltaTime);
            closingMouthTimer.Update(Time.deltaTime);
            fireBallTimer.Update(Time.deltaTime);
            anchorBalancedTimer.Update(Time.deltaTime);

            if(minLeft > luchaBalances[0].transform.position.y) {
                minLeft = luchaBalances[0].transform.position.y;
            }
            if (minRight > luchaBalances[1].transform.position.y) {
                minRight = luchaBalances[1].transform.position.y;
            }

            // isActive gates only the trigger, so a firing sequence already under way still
            // finishes.
            if (coolDownTimer.Over() && !fireMode && isActive) {
                // The anchor stays frozen until the leveling period after the last firing has run
                // out.
                if (anchorBalancedTimer.Over())
                    m_Anchor.freezeRotation = false;
                // The loop does not break, so if both balances are low in the same step, index 1
                // is handled last and left ends up false.
                for (int i = 0; i < luchaBalances.Length; i++) {
                    if (luchaBalances[i].transform.position.y < minLimit) {
                        fireMode = true;
                        openMouthTimer.Reset();
                        bigHead.loop = false;
                        bigHead.AnimationName = "opening";
                        mouthState = MouthState.OPENING;
                        foreach (GameObject balance in luchaBalances) {
                            balance.transform.GetChild(0).GetComponent<SkeletonAnimation>().loop = true;
                            balance.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationName = "unlock";
                        }
                        m_Anchor.freezeRotation = true;
                        if (i == 0) {
                            left = true;
                        } else {
                            left = false;
                        }
                    }
                }
            }

            if (fireMode) {
                // Because this is an else-if chain, at most one mouth transition happens per
                // physics step. A state entered in this step is not advanced again until the next
                // step.
                if (mouthState == MouthState.CLOSING && closingMouthTimer.Over()) {
                    bigHead.loop = true;
                    bigHead.AnimationName = "closed";
                    coolDownTimer.Reset();
                    fireMode = false;
                    foreach (GameObject balance in luchaBalances) {
                        balance.transform.GetChild(0).GetComponent<SkeletonAnimation>().loop = true;
                        balance.transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationName = "idle";
                    }
                    mouthState = MouthState.IDLE;
                    anchorBalancedTimer.Reset();

                } else if (mouthState == MouthState.OPEN && openedMouthTimer.Over()) {
                    bigHead.loop = false;
                    bigHead.AnimationName = "closing";
                    closingMouthTimer.Reset();
                    mouthState = MouthState.CLOSING;

                } else if (mouthState == MouthState.OPENING && openMouthTimer.Over()) {
                    bigHead.loop = true;
                    bigHead.AnimationName = "open";
                    openedMouthTimer.Reset();
                    mouthState = MouthState.OPEN;
                }

                if(mouthState == MouthState.OPEN && fireBallTimer.Over()) {
                    Fireball firballInst = Instantiate(m_FireballPrefab);
                    float posX = 0.0f;
                    // Fireballs rise under the balance that did not trigger. A low balance 0 sets
                    // left, and the fireball then uses the x position of balance 1.
                    if (!left) {
                        posX = luchaBalances[0].transform.position.x;
                    } else {
                        posX = luchaBalances[1].transform.position.x;
                    }
                    firballInst.transform.position = new Vector3(posX, -7.0f, 0.0f);
                    firballInst.direction = firballInst.direction.withX(Random.Range(-0.5f, 0.5f));
                    // amplitude is the vertical distance from the head to a point near -3.9,
                    // jittered by ±0.5. For example, a head at y = 2 with zero jitter gives 5.9.
                    float y = -3.9f + Random.Range(-0.5f, 0.5f);
                    firballInst.amplitude = Mathf.Abs(transform.position.y - y);
                    fireBallTimer.Reset();
                }

                // The glow moves up during OPENING and during OPEN once openedMouthTimer.time
                // exceeds half its period. It moves down during the rest of OPEN and during
                // CLOSING. With deltaGlow at 3, it rises at 3 / (1.1 + 2.0) ≈ 0.97 units per
                // second and falls at 3 / (1.0 + 2.0) = 1 unit per second, about 3 units each way.
                if (mouthState == MouthState.OPENING || (mouthState == MouthState.OPEN && openedMouthTimer.time > openedMouthTimer.period / 2)) {
                    superGlow.transform.position += new Vector3(0, (deltaGlow / (openMouthTimer.period + openedMouthTimer.period / 2)) * Time.deltaTime, 0);
                } else if ((mouthState == MouthState.OPEN && openedMouthTimer.time < openedMouthTimer.period / 2) || mouthState == MouthState.CLOSING) {
                    superGlow.transform.position -= new Vector3(0, (deltaGlow / (closingMouthTimer.period + openedMouthTimer.period / 2)) * Time.deltaTime, 0);
                }


            }

            smokeTimer.Update(Time.deltaTime);
            // One smoke animation restarts each time, at intervals redrawn between 0.5 and 2
            // seconds.
            if (smokeTimer.Over()) {
                m_SmokeFX.random().ResetAnimation(true);
                smokeTimer.period = Random.Range(0.5f, 2);
                smokeTimer.Reset();
            }
            if (!anchorBalancedTimer.Over()) {
                float angle = m_Anchor.transform.eulerAngles.z;
                // The angle is mapped into -180..180 so the correction takes the short way round.
                // For example, 350° becomes -10°, and each step adds 10 * deltaTime degrees, so
                // the tilt shrinks in proportion to what is left.
                if (angle > 180) {
                    angle -= 360;
                }
                m_Anchor.transform.eulerAngles -= new Vector3(0, 0, angle * Time.deltaTime);
            }
        }
    }
}
