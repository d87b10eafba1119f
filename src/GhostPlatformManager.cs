/*
 * Periodically reshuffles which child platforms are ghosts, and plays a boo warning just before
 * each reshuffle. Start collects one GhostPlatform per direct child. While the level is active and
 * not in the intro, Update advances the tick and boo timers. When the tick is over, Update turns
 * each platform on or off at random and draws the next interval.
 */
using UnityEngine;

namespace Splash {
    public class GhostPlatformManager : LevelGimmick {
        GhostPlatform[] platforms;
        Chronometer ghostTick = new Chronometer(5, 5);
        Chronometer booTimer = new Chronometer(-1, 2.683f);
        [SerializeField]
        Spine.Unity.SkeletonAnimation m_SkeletonBoo;
        bool boo;
        // Use this for initialization
        protected override void Start() {
            base.Start();
            platforms = new GhostPlatform[transform.childCount];
            int i = 0;
            // Child order fixes array order, and a child without a GhostPlatform leaves a null
            // entry.
            foreach (Transform child in transform) {
                platforms[i] = child.gameObject.GetComponent<GhostPlatform>();
                i++;
            }
        }

        // Update is called once per frame
        protected void Update() {
            if (gameManager.Intro || !isActive)
                return;

            ghostTick.Update(Time.deltaTime);
            booTimer.Update(Time.deltaTime);

            // The boo flag stops the animation from restarting every frame while ghostTick.time
            // stays under 0.5.
            if (ghostTick.time < 0.5f && !boo) {
                boo = true;
                m_SkeletonBoo.AnimationName = "boo";
                booTimer.Reset();
            }

            if (boo) {
                if (booTimer.Over()) {
                    boo = false;
                    m_SkeletonBoo.AnimationName = "hidden";
                }
            }

            if (ghostTick.Over()) {
                int ghostNumber = 0;
                foreach(GhostPlatform platForm in platforms) {
                    // Each platform has an even chance of being a ghost. ghostNumber counts every
                    // ghost chosen in this pass, including platforms that already were ghosts.
                    if(Random.value > 0.5f) {
                        if (!platForm.ghost) {
                            platForm.TurnOff();
                        }
                        ghostNumber++;
                    } else {
                        if (platForm.ghost) {
                            platForm.TurnOn();
                        }
                    }
                }
                // When exactly four ghosts are chosen, one random platform is relit. That pick may
                // be a platform that was kept on, in which case TurnOn only reapplies its lit
                // loop.
                if(ghostNumber == 4) {
                    platforms[Random.Range(0, platforms.Length)].TurnOn();
                }
                // The next reshuffle comes after 5 to 7.5 seconds.
                ghostTick.period = Random.Range(5.0f, 7.5f);
                ghostTick.Reset();
            }
        }
    }
}
