/*
 * Drives one platform that can fade out into a passable ghost state and light back up again. A
 * manager calls TurnOff and TurnOn. Each sets flags, resets a timer and starts a transition
 * animation. Update then advances the fade or lighting timer every frame, switches the collider,
 * spotlight and sprite colour, and settles on a looping "lit" or "unlit" animation. The trigger
 * callbacks keep a list of players whose Foot touches the platform, so those players can be told
 * to drop their footing once it has fully vanished. Update does nothing during the intro or while
 * level gimmicks are off.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

namespace Splash
{
    public class GhostPlatform : MonoBehaviour {
        // Use this for initialization
        [SerializeField]
        private Sprite[] platformsImgs;
        /// <summary>
        /// playerNumber is 1-based. In team versus the sprite alternates by player slot: players 1
        /// and 3 use platformsImgs[0], and players 2 and 4 use platformsImgs[1]. Otherwise the
        /// slot's team number picks the sprite, so team 2 gives index 1, and team 0 keeps the
        /// sprite set in the scene.
        /// </summary>
        void Start() {
            playersOnTop = new List<PlayerCharacter>();
            platformRenderer = GetComponent<SpriteRenderer>();
            // Both the animation and the light are looked up under a child named torch, so Start
            // throws if that child is missing.
            m_Anim = transform.Find("torch").GetComponent<Spine.Unity.SkeletonAnimation>();
            spotlight = transform.Find("torch").Find("Spotlight").GetComponent<Light>();
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            if (gameManager.gameData.versusMode == VersusMode.TeamVersus) {
                platformRenderer.sprite = platformsImgs[(playerNumber - 1) % 2];
            } else {
                if (gameManager.gameData.teamNumber[playerNumber - 1] != 0) {
                    platformRenderer.sprite = platformsImgs[gameManager.gameData.teamNumber[playerNumber - 1] - 1];
                }
            }
        }

        // Update is called once per frame
        void Update() {
            if (gameManager.Intro || !gameManager.gameData.levelGimmick)
            {
                return;
            }
            if (turningOff)
            {
                if (!turnOffTimer.Over()) {
                    // Collision is switched off on every fade frame, so players can fall through
                    // from the first frame after TurnOff.
                    GetComponent<PlatformEffector2D>().enabled = false;
                    GetComponent<BoxCollider2D>().enabled = false;
                    // Spotlight and sprite colour both scale with 1 - Current(). For example,
                    // Current() of 0.25 gives intensity 3 and 0.75 on every colour channel, alpha
                    // included.
                    spotlight.intensity = SPOT_INTENCITY * (1f - turnOffTimer.Current());
                    platformRenderer.color = new Color(1 - turnOffTimer.Current(),
                                                         1 - turnOffTimer.Current(),
                                                         1 - turnOffTimer.Current(),
                                                         1 - turnOffTimer.Current());

                    turnOffTimer.Update(Time.deltaTime);
                }
                else {
                    // Standing players are notified only once the fade has completed. The list is
                    // filled by the trigger callbacks below.
                    foreach (PlayerCharacter pc in playersOnTop) {
                        pc.RemoveFoot();
                    }
                    m_Anim.loop = true;
                    m_Anim.AnimationName = "unlit";
                    platformRenderer.color = new Color(0, 0, 0, 0);
                    spotlight.intensity = 0;
                    turningOff = false;
                }
            }

            // These checks, together with the one at the end of Update, reapply the steady loop
            // every frame once the matching timer has run out. They also replace the non-looping
            // transition animation after it ends.
            if (ghost && turnOffTimer.Over()) {
                m_Anim.loop = true;
                m_Anim.AnimationName = "unlit";
            }

            if (turningOn) {
                if (!turnOnTimer.Over()) {
                    turnOnTimer.Update(Time.deltaTime);
                }
                else {
                    m_Anim.loop = true;
                    m_Anim.AnimationName = "lit";
                    turningOn = false;
                }
            }

            if (!ghost && turnOnTimer.Over())
            {
                m_Anim.loop = true;
                m_Anim.AnimationName = "lit";
            }

        }

        /// <summary>
        /// Calling this on a platform that is already a ghost restarts the fade and the dying
        /// animation but skips the sound.
        /// </summary>
        public void TurnOff() {
            if(!ghost)
                SoundManager.PlayOneShot(platformOutEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE);
            turningOff = true;
            turnOffTimer.Reset();
            m_Anim.loop = false;
            m_Anim.AnimationName = "dying";
            ghost = true;
        }

        public void TurnOn() {
            // Any fade in progress is cancelled. Collider, effector, light and colour are restored
            // at once, before the lighting-up animation finishes, so the platform is solid
            // immediately. A platform that was not a ghost only gets its lit loop reapplied.
            turningOff = false;
            if (ghost) {
                GetComponent<BoxCollider2D>().enabled = true;
                GetComponent<PlatformEffector2D>().enabled = true;
                spotlight.intensity = SPOT_INTENCITY;
                platformRenderer.color = new Color(1, 1, 1, 1);
                turningOn = true;
                turnOnTimer.Reset();
                m_Anim.loop = false;
                m_Anim.AnimationName = "lighting_up";
                SoundManager.PlayOneShot(platformInEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE);
            } else {
                m_Anim.loop = true;
                m_Anim.AnimationName = "lit";
            }
            ghost = false;
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            // The Foot's m_Player is stored rather than the collider, and the Contains check keeps
            // each player in the list at most once.
            if (collider.gameObject.GetComponent<Foot>() != null) //to make sure it's a player
            {
                if(!playersOnTop.Contains(collider.gameObject.GetComponent<Foot>().m_Player))
                    playersOnTop.Add(collider.gameObject.GetComponent<Foot>().m_Player);
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.gameObject.GetComponent<Foot>() != null) //to make sure it's a player
            {
                if (playersOnTop.Contains(collider.gameObject.GetComponent<Foot>().m_Player))
                    playersOnTop.Remove(collider.gameObject.GetComponent<Foot>().m_Player);
            }
        }

        [SerializeField]
        int playerNumber;
        private const float SPOT_INTENCITY = 4f;
        public bool ghost;
        Spine.Unity.SkeletonAnimation m_Anim;
        Light spotlight;
        SpriteRenderer platformRenderer;
        List<PlayerCharacter> playersOnTop;
        /// <summary>
        /// Lighting up uses a period of 0.8 and fading out uses 1.0.
        /// </summary>
        Chronometer turnOnTimer = new Chronometer(-1f, 0.8f);
        Chronometer turnOffTimer = new Chronometer(-1f, 1.0f);
        bool turningOn;
        bool turningOff;
        GameManager gameManager;
        [FMODUnity.EventRef]
        [SerializeField] string platformInEvent;
        [FMODUnity.EventRef]
        [SerializeField] string platformOutEvent;
    }
}
