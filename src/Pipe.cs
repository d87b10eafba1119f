/*
 * Controls one water-jet pipe through PipeState. BeginSplash puts the pipe in ALERT, and Update
 * then walks ALERT → SHOOTING_BEGIN → SHOOTING → SHOOTING_END → IDLE, with each step waiting on
 * its own timer. Splash handles the entry into shooting and EndSplash the return to idle, each
 * switching animations on the pipe and on the serialized water-jet object. The shooting timers
 * take their periods from the jet's animation lengths, so phase changes line up with the
 * animations. direction is computed once in Start when updatePipeDir is set.
 */
using UnityEngine;
using FMODUnity;

namespace Splash
{
    public class Pipe : MonoBehaviour
    {
        Chronometer alertTimer = new Chronometer(-1, 1f);
        Chronometer shootingBeginTimer = new Chronometer(-1, 1f);
        Chronometer shootingTimer = new Chronometer(-1, 1f);
        Chronometer shootingEndTimer = new Chronometer(-1, 0.3f);
        [SerializeField]
        Spine.Unity.SkeletonAnimation m_WaterJetAnim;
        Spine.Unity.SkeletonAnimation m_PipeAnimation;
        public PipeState m_PipeState;
        public Vector2 direction;
        GameManager gameManager;
        public bool updatePipeDir;

        [EventRef]
        [SerializeField] string laserShotEvent;

        // Use this for initialization
        void Start()
        {
            m_PipeAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
            // Animation lengths are read only once, here, so changing the animations later does
            // not change the timer periods.
            shootingBeginTimer.period = m_WaterJetAnim.GetAnimDuration("shooting_begin");
            shootingEndTimer.period = m_WaterJetAnim.GetAnimDuration("shooting_end");
            shootingTimer.period = m_WaterJetAnim.GetAnimDuration("shooting_mid");
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            // The default direction is up, and down when the pipe is flipped vertically. Any z
            // rotation then overrides both; for example, 90° turns up into (-1, 0).
            if (updatePipeDir) {
                direction = Vector2.up;
                if (transform.localScale.y < 0) {
                    direction = Vector2.down;
                }
                if (transform.eulerAngles.z != 0) {
                    direction = Quaternion.AngleAxis(transform.eulerAngles.z, Vector3.forward) * Vector3.up;
                }
            }

        }

        // Update is called once per frame
        void Update()
        {
            switch (m_PipeState)
            {
                // IDLE is left only through BeginSplash.
                case PipeState.IDLE:
                    break;
                case PipeState.ALERT:
                    alertTimer.Update(Time.deltaTime);
                    if (alertTimer.Over()) {
                        // The jet's first child is switched on here and switched off again when
                        // the mid phase ends, so it is active only during shooting_begin and
                        // shooting_mid.
                        m_WaterJetAnim.transform.GetChild(0).gameObject.SetActive(true);
                        Splash();
                    }
                    break;
                case PipeState.SHOOTING_BEGIN:
                    shootingBeginTimer.Update(Time.deltaTime);
                    if (shootingBeginTimer.Over())
                    {
                        m_PipeState = PipeState.SHOOTING;
                        shootingTimer.Reset();
                        m_WaterJetAnim.AnimationName = "shooting_mid";
                    }
                    break;
                case PipeState.SHOOTING:
                    shootingTimer.Update(Time.deltaTime);
                    if (shootingTimer.Over())
                    {
                        m_PipeState = PipeState.SHOOTING_END;
                        shootingEndTimer.Reset();
                        m_WaterJetAnim.AnimationName = "shooting_end";
                        m_WaterJetAnim.transform.GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case PipeState.SHOOTING_END:
                    shootingEndTimer.Update(Time.deltaTime);
                    if (shootingEndTimer.Over())
                    {
                        EndSplash();
                    }
                    break;
            }
        }

        /// <summary>
        /// The non-looping idle animation restarts from its first frame, and the whole jet object
        /// is hidden.
        /// </summary>
        void EndSplash() {
            m_PipeAnimation.loop = false;
            m_PipeAnimation.AnimationName = "idle";
            m_PipeAnimation.ResetAnimation(true);
            m_WaterJetAnim.gameObject.SetActive(false);
            m_PipeState = PipeState.IDLE;
        }

        /// <summary>
        /// Reached only from ALERT. It resets the begin timer, shows the jet, restarts it on the
        /// non-looping begin animation and plays the shot sound.
        /// </summary>
        void Splash() {
            shootingBeginTimer.Reset();
            m_PipeAnimation.loop = false;
            m_PipeAnimation.AnimationName = "shooting";
            m_WaterJetAnim.gameObject.SetActive(true);
            m_WaterJetAnim.ResetAnimation(true);
            m_WaterJetAnim.loop = false;
            m_WaterJetAnim.AnimationName = "shooting_begin";
            SoundManager.PlayOneShot(laserShotEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE);
            m_PipeState = PipeState.SHOOTING_BEGIN;
        }

        /// <summary>
        /// Does nothing when level gimmicks are off. A negative alertTime, the default, makes the
        /// alert last exactly one play of the pipe's alert animation. Calling this while the pipe
        /// is already shooting restarts it from ALERT.
        /// </summary>
        public void BeginSplash(float alertTime = -1)
        {
            if (!gameManager.gameData.levelGimmick)
                return;
            if(alertTime < 0) {
                alertTimer.period = m_PipeAnimation.GetAnimDuration("alert");
            } else {
                alertTimer.period = alertTime;
            }
            alertTimer.Reset();
            m_PipeAnimation.AnimationName = "alert";
            m_PipeState = PipeState.ALERT;
        }

        public enum PipeState
        {
            IDLE,
            SHOOTING_BEGIN,
            SHOOTING,
            SHOOTING_END,
            ALERT
        }
    }
}
