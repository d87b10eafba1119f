/*
 * Runs the arcade mode's persistent state and its boss-explosion white flash, keeping one instance
 * alive across scene loads. Other code reads and writes the public fields (score, difficulty, mode
 * flags) and calls Reset between runs. Explosion starts a Spine animation whose length sets a
 * timer; Update fades a white screen in over that animation's last moments and then holds it fully
 * white. FadeOut then fades the screen back out. Both timers advance on unscaled real time, so the
 * sequence runs at the same speed whatever Time.timeScale is.
 */
using FMODUnity;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Splash
{
    public class ArcadeManager : MonoBehaviour
    {
        public static ArcadeManager instance = null;

        public ArcadeIndex arcadeIndex;
        public ArcadeDifficulty difficulty = ArcadeDifficulty.NONE;
        [SerializeField]
        private ArcadeGameManager gameManagerPrefab;

        public int score = 0;

        public int targetCount = 0;

        public bool hadGameOver = false;
        public bool lostALife = false;

        public SpriteRenderer whiteScreen;
        Chronometer whiteScreenFadeTimer = new Chronometer(-1, 0.5f);
        public bool fadingOut = false;

        public bool coopMode = false;

        public int airHeartNmb = 0;

        [SerializeField]
        SkeletonAnimation bossExplosionPrefab;
        SkeletonAnimation bossExplosion;
        Chronometer bossExplosionTimer = new Chronometer(-1, 0);
        public bool exploding = false;
        public bool white = false;

        public bool betweenPhase = false;

        float realtimeDeltaTime;
        float timeLastFrame;

        public bool finishMechanicaTime = false;

        public float remainingTime = -1;

        [EventRef]
        public string bossExplosionEvent;

        void Awake()
        {
            // Only the first instance is kept; any later one destroys itself, so instance always
            // points at the original.
            if (instance != null)
            {
                gameObject.name = "ArcacadeManager";
                Destroy(gameObject);
                return;
            }
            instance = this;
        }

        void Start()
        {
            // Keeps the manager, and its explosion children, alive through scene changes so arcade
            // progress carries over.
            DontDestroyOnLoad(gameObject);
        }

        // Update is called once per frame
        void Update()
        {
            // Measured from realtimeSinceStartup rather than Time.deltaTime, so the timers below
            // keep running when the game is slowed or paused through timeScale.
            realtimeDeltaTime = Time.realtimeSinceStartup - timeLastFrame;
            timeLastFrame = Time.realtimeSinceStartup;

            if (exploding)
            {
                bossExplosionTimer.Update(realtimeDeltaTime);
                if (bossExplosionTimer.Over())
                {
                    exploding = false;
                    white = true;
                    whiteScreen.color = whiteScreen.color.withAlpha(1);
                    Destroy(bossExplosion.gameObject);
                }
                else if (bossExplosionTimer.Remain() < whiteScreenFadeTimer.period)
                {
                    whiteScreen.gameObject.SetActive(true);
                    whiteScreen.color = whiteScreen.color.withAlpha(1 - bossExplosionTimer.Remain() / whiteScreenFadeTimer.period);
                }
            }

            if (fadingOut)
            {
                whiteScreenFadeTimer.Update(realtimeDeltaTime);

                if (whiteScreenFadeTimer.Over())
                {
                    whiteScreen.gameObject.SetActive(false);
                    white = false;
                    fadingOut = false;
                }
                else
                {
                    whiteScreen.color = whiteScreen.color.withAlpha(1 - whiteScreenFadeTimer.Current());
                }
            }
        }

        /// <summary>
        /// arcadeIndex goes back to KITTY_1V1, but fields such as targetCount, remainingTime and
        /// betweenPhase are left unchanged.
        /// </summary>
        public void Reset()
        {
            difficulty = ArcadeDifficulty.NONE;
            arcadeIndex = ArcadeIndex.KITTY_1V1;
            score = 0;
            finishMechanicaTime = false;
            hadGameOver = false;
            lostALife = false;
            coopMode = false;
            airHeartNmb = 0;
        }

        public GameManager SpawnGameManager()
        {
            return Instantiate(gameManagerPrefab);
        }

        /// <summary>
        /// Only effective once the screen is white; Update then lowers alpha from the fade timer
        /// until it ends and hides the screen.
        /// </summary>
        public void FadeOut()
        {
            fadingOut = true;
            whiteScreenFadeTimer.Reset();
        }

        public void Explosion(Vector3 position)
        {
            // A second call while an explosion is playing is ignored, so only one explosion object
            // exists at a time.
            if (!exploding)
            {
                betweenPhase = false;
                exploding = true;
                bossExplosion = Instantiate(bossExplosionPrefab);
                // Cancels the global time scale for this animation; at Time.timeScale 0.5 it plays
                // at 2, so it runs at real-time speed like its timer.
                bossExplosion.timeScale = 1 / Time.timeScale;
                bossExplosion.transform.parent = transform;
                bossExplosion.transform.position = position;
                // The timer period matches the "Explode" animation length, so the flash reaches
                // full white when the animation ends.
                bossExplosionTimer.period = bossExplosion.GetAnimDuration("Explode");
                bossExplosionTimer.Reset();
            }
        }
    }
}
