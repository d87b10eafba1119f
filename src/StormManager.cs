/*
 * Runs a storm level with background thunder and a periodic wind gust. FixedUpdate steps a
 * three-state cycle: BETWEEN waits on betweenAlertTimer. ANNOUNCE picks a random wind direction,
 * starts the storm sound and blinks the alert on the upwind side. BLOWING pushes every player, and
 * moving arcade targets, downwind while spawning water effects until alertTimer returns it to
 * BETWEEN. Independently, and even during the intro, a timer with a random 3 to 5 period flashes
 * one cloud to thunder and back. The four side platforms take team colours in Start and play a
 * blow animation during a gust.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

using FMOD;
using FMOD.Studio;

namespace Splash
{
    public class StormManager : LevelGimmick
    {
        /// <summary>
        /// Cycles BETWEEN, ANNOUNCE, BLOWING, then BETWEEN again; isBlowing exposes the last state.
        /// </summary>
        private enum AlertState
        {
            BETWEEN,
            ANNOUNCE,
            BLOWING,
        }

        public BackgroundFiller[] clouds;
        public BackgroundFiller waves;
        [SerializeField] Chronometer m_StormTimer = new Chronometer(-1, 4);
        [SerializeField] Chronometer m_StormAnimTimer = new Chronometer(-1, .1f);
        /// <summary>
        /// Cloud last struck, kept so the same cloud is set back to idle.
        /// </summary>
        private int stormIndex = 0;

        public SkeletonAnimation[] platforms;
        public GameObject alert;
        /// <summary>
        /// Being const, this is fixed in code at 10 and not serialized.
        /// </summary>
        [SerializeField] public const float windForce = 10f;

        /// <summary>
        /// index is 0 or 1 and picks the blow animation in sides; windDir is index * 2 - 1, so 0
        /// gives -1 with blowleft and 1 gives +1 with blowright.
        /// </summary>
        private int index;
        private int windDir;

        private Chronometer wataDropTimer = new Chronometer(-1, 0.03f);


        [SerializeField] private WataEffect waterParticulePrefab;

        [SerializeField] private AlertState alertState = AlertState.BETWEEN;

        string[] sides = { "blowleft", "blowright" };


        Chronometer alertAnnounceTimer = new Chronometer(-1, 3f);
        Chronometer alertTimer = new Chronometer(-1, 4f);
        Chronometer betweenAlertTimer = new Chronometer(25, 15);

        /// <summary>
        /// Every water effect spawned during the current gust, destroyed together when it ends.
        /// </summary>
        List<WataEffect> fxList = new List<WataEffect>(50);

        [FMODUnity.EventRef]
        [SerializeField] string stormPrepEvent;

        [FMODUnity.EventRef]
        [SerializeField] string stormEvent;
        FMOD.Studio.EventInstance stormInstance;

        [FMODUnity.EventRef]
        [SerializeField] string thunderEvent;

        protected override void Start()
        {
            base.Start();
            // Requires platforms to hold at least four entries, one per player slot.
            for(int i = 0; i < 4; ++i)
            {
                // In team versus, even slots take the first colour and odd slots the second;
                // otherwise a slot with teamNumber 0 keeps its skin and team n takes colour n - 1.
                if (gameManager.gameData.versusMode == VersusMode.TeamVersus)
                {
                    string str = GameConst.newPlayerColor[(i % 2 == 0 ? 0 : 1)].ToUpper();
                    // The colour is upper-cased, then every letter after the first lowered, so
                    // "red" becomes "Red".
                    platforms[i].skeleton.SetSkin(str[0] + str.Substring(1).ToLower());
                }
                else
                {
                    if (gameManager.gameData.teamNumber[i] != 0)
                    {
                        string str = GameConst.newPlayerColor[gameManager.gameData.teamNumber[i] - 1].ToUpper();
                        platforms[i].skeleton.SetSkin(str[0] + str.Substring(1).ToLower());
                    }
                }
            }
        }

        void OnDestroy()
        {
            // Stops a storm sound still playing when the level is torn down.
            if (stormInstance != null)
            {
                stormInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                stormInstance.release();
            }
        }

        public int GetWindDir()
        {
            // 0 until the first announce, then -1 or 1.
            return windDir;
        }

        public bool isBlowing()
        {
            return alertState == AlertState.BLOWING;
        }

        void FixedUpdate()
        {
            if (!gameManager.Intro && isActive)
            {
                if(alertState == AlertState.BETWEEN)
                {
                    betweenAlertTimer.Update(Time.deltaTime);
                    if (betweenAlertTimer.Over())
                    {
                        Camera.main.GetComponent<ZoomingCamera>().ResetUnFocusTimer();
                        alertState = AlertState.ANNOUNCE;
                        SoundManager.PlayOneShot(stormPrepEvent, new Vector3(-windDir, 0, 0), SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
                        alertAnnounceTimer.Reset();
                        index = Random.Range(0, 2);
                        windDir = index * 2 - 1;
                        // The alert sits 8 units out on the side the wind comes from: windDir 1
                        // puts it at x -8.
                        alert.transform.position = new Vector3(8 * -windDir, 0, 0);
                        // Placed at the alert and released right after start, which in FMOD frees
                        // the instance once it stops; the stop at the end of BLOWING fades it out.
                        stormInstance = SoundManager.CreateSoundInstance(stormEvent);
                        stormInstance.set3DAttributes(RuntimeUtils.To3DAttributes(alert.transform.position));
                        stormInstance.setVolume(SoundManager.maxVolume);
                        stormInstance.start();
                        stormInstance.release();

                    }

                }
                else if(alertState == AlertState.ANNOUNCE)
                {
                    alertAnnounceTimer.Update(Time.deltaTime);
                    if(alertAnnounceTimer.Over())
                    {
                        alertState = AlertState.BLOWING;
                        alertTimer.Reset();
                        alert.SetActive(false);
                        // Platforms take the animation for the chosen side only when the gust
                        // actually starts.
                        foreach (var platform in platforms)
                        {
                            platform.AnimationName = sides[index];
                        }
                    }
                    else
                    {
                        // Blinks with a 0.5 cycle, shown in the second half of each: time 0.3
                        // shows the alert, 0.6 hides it.
                        if (alertAnnounceTimer.time % 0.5f > 0.25f)
                        {
                            alert.SetActive(true);
                        }
                        else
                        {

                            alert.SetActive(false);
                        }
                    }
                }
                else if(alertState == AlertState.BLOWING)
                {
                    foreach(var player in gameManager.players)
                    {
                        if(player != null && player.GetComponent<PlayerCharacter>() != null)
                        {
                            // Reapplied every physics step while blowing; windDir 1 gives (10, 0).
                            player.GetComponent<PlayerPhysics>().AddForce(new Vector2(windDir * windForce, 0), 0);
                        }
                    }
                    if(gameManager is ArcadeGameManager)
                    {
                        ArcadeGameManager aGM = gameManager.GetComponent<ArcadeGameManager>();
                        foreach (var target in aGM.currentTargets)
                        {
                            if(target.state == ArcadeTarget.TargetState.MOVING)
                            {
                                // Arcade targets in the MOVING state are pushed three times
                                // harder, 30 along the wind.
                                target.GetComponent<Rigidbody2D>().AddForce(windForce * 3 * Vector2.right * windDir);
                            }
                        }
                    }
                    wataDropTimer.Update(Time.deltaTime);
                    if(wataDropTimer.Over())
                    {
                        wataDropTimer.Reset();
                        WataEffect fx = Instantiate(waterParticulePrefab);
                        // Drops start at the upwind edge, x 9.6 * -windDir, at a random height
                        // from -5.4 to 5.4; initAngle is -180 for index 0 and 0 for index 1.
                        fx.transform.position = new Vector3(9.6f * -windDir, Random.Range(-5.4f, 5.4f), 0);
                        fx.initAngle = 180f * (index - 1);
                        fxList.Add(fx);
                    }
                    alertTimer.Update(Time.deltaTime);
                    // Ending a gust resets the platforms, clears the effects and restarts the wait
                    // before the next announce.
                    if (alertTimer.Over())
                    {
                        foreach(var sKelMa in platforms)
                        {
                            sKelMa.AnimationName = "idle";
                        }
                        alertState = AlertState.BETWEEN;
                        foreach (var fx in fxList)
                        {
                            if (fx != null)
                            {
                                Destroy(fx.gameObject);
                            }
                        }
                        fxList.Clear();
                        betweenAlertTimer.Reset();
                        stormInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                        stormInstance.release();
                    }
                }

            }
            // Outside the gimmick check, so thunder also plays during the intro and while
            // inactive.
            m_StormTimer.Update(Time.deltaTime);
            if (m_StormTimer.Over())
            {
                // Cloud 0 is paired with the waves, which flash with it.
                stormIndex = UnityEngine.Random.Range(0, clouds.Length);
                clouds[stormIndex].SetAnimation("thunder");
                SoundManager.PlayOneShot(thunderEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
                if (stormIndex == 0)
                {
                    waves.SetAnimation("thunder");
                }
                m_StormAnimTimer.Reset();
                // Each strike draws a new wait between 3 and 5 before resetting, so strikes come
                // at irregular intervals.
                m_StormTimer.period = UnityEngine.Random.Range(3f, 5f);
                m_StormTimer.Reset();
            }

            m_StormAnimTimer.Update(Time.deltaTime);
            // Sets the struck cloud, and the waves for cloud 0, back to idle after the flash.
            if (m_StormAnimTimer.Over())
            {
                clouds[stormIndex].SetAnimation("idle");
                if (stormIndex == 0)
                {
                    waves.SetAnimation("idle");
                }
            }

        }

    }
}
