/*
 * Runs the arcade game modes on top of the shared match manager. Start finds the scene's
 * ArcadeManager; most overrides then branch on its mode index and difficulty to set clocks, item
 * lists, music parameters, lives and the boss life bar. Update counts down the timed modes and
 * spawns targets on a chronometer. In the boss mode it also fills the life bar during the intro
 * and plays the two defeat sequences. PlayerFall lowers lives or the boss bar and calls ExitGame,
 * which either ends the match through the base class or, after phase one on NORMAL or HARD,
 * switches to PHASE2 and sets transitioning so Update runs the hand-over. CheckArcadeAchievement
 * runs when a match ends and unlocks characters from the per-player achievement lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using RewiredConsts;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Splash
{    
    /// <summary>
    /// One GameManager subclass holds the state for all arcade modes. Start assigns arcadeManager
    /// before base.Start runs, so any override reached from base.Start can already read the mode
    /// and difficulty.
    /// </summary>
    public class ArcadeGameManager : GameManager
    {
        /// <summary>
        /// Stays NONE, the enum's first value and so the field's default, in every mode except
        /// SPACE_BOSS. ExitGame switches on this field first, so NONE is what sends the other modes
        /// to its default branch.
        /// </summary>
        BossPhase bossPhase;
        public ArcadeManager arcadeManager;
        /// <summary>
        /// Indexed by the difficulty cast to int, so the array order must match the
        /// ArcadeDifficulty values used at run time.
        /// </summary>
        public ArcadeTarget[] targets;
        /// <summary>
        /// Counts the targets spawned so far. In SERENG_TARGET each new target is rotated a further
        /// angularAmplitude degrees, so the spawn points step around a circle.
        /// </summary>
        int targetIndex = 0;
        /// <summary>
        /// Update adds each new target to this list as it spawns it.
        /// </summary>
        public List<ArcadeTarget> currentTargets = new List<ArcadeTarget>();
        /// <summary>
        /// The target modes advance this timer each frame in Update. When it runs out, a target
        /// spawns, the period may change, and the timer is reset.
        /// </summary>
        [SerializeField] Chronometer targetSpawnTimer = new Chronometer(-1, 2);
        /// <summary>
        /// StompTarget compares the stomp count with this value for equality. Later stomps push the
        /// count past 5 and do not repeat the unlock.
        /// </summary>
        const int targetToBeStomped = 5;
        int currentTargetStomped = 0;
        /// <summary>
        /// The base spawn offset is (aspect × 5.4, 5.4). It is rotated about the z axis to place
        /// each target.
        /// </summary>
        const float cameraSize = 5.4f;
        /// <summary>
        /// Degrees between successive SERENG_TARGET spawns. For example, the fourth spawn
        /// (targetIndex 3) sits at 150°.
        /// </summary>
        const float angularAmplitude = 50f;

        #region Space vs Army mode
        /// <summary>
        /// In SPACE_VS_ARMY, InitChara instantiates this prefab for every slot other than P1, and
        /// other than P2 in co-op.
        /// </summary>
        [SerializeField] SpaceArmyCharacter spaceArmyPrefab = default;
        #endregion

        #region Boss of Space mode
        /// <summary>
        /// SetupGame instantiates this for SPACE_BOSS.
        /// </summary>
        [SerializeField] BossLifebar bossLifebarPrefab = default;
        /// <summary>
        /// The live bar instance. InitChara hands it to the boss character, and PlayerFall, Update
        /// and ExitGame read and write its currentLife.
        /// </summary>
        public BossLifebar currentLifeBar;


        /// <summary>
        /// Lives given to AI slots not on team 1 in InitChara's default path. EASY gives 1 (3 in
        /// MORPHING_2V2); NORMAL and HARD give normalLife, which is 3.
        /// </summary>
        const int easyAiLife = 1;
        const int normalLife = 3;
        #endregion

        /// POUR LE MODE BOSS
        /// 
        #region Boss of Space mode

        public enum BossPhase
        {
            /// <summary>
            /// SetupGame sets PHASE1. Only ExitGame sets PHASE2, after phase one's bar empties on
            /// NORMAL or HARD.
            /// </summary>
            NONE,
            PHASE1,
            PHASE2
        }
        /// <summary>
        /// Spawned in place of player 4 when that slot picks DJINN in SPACE_BOSS.
        /// </summary>
        [SerializeField] BossPlayerCharacter bossPrefab = default;
        /// <summary>
        /// True while phase one's defeat hands over to phase two. In that state Update's PHASE2
        /// branch runs the hand-over instead of the empty-bar check until phase1EndTimer runs out.
        /// ExitGame also sets this flag after phase two is beaten.
        /// </summary>
        public bool transitioning;
        /// <summary>
        /// Where the phase-one boss was when it was beaten. Update lerps player 4 from here to the
        /// origin over the first 1.5 s of the defeat animation.
        /// </summary>
        Vector3 bossPhase1AnimPos = Vector3.zero;
        /// <summary>
        /// Clock for the phase-one to phase-two hand-over. ExitGame resets it and freezes time for
        /// its period plus 4.667 s. Update advances it with realtimeDeltaTime, and only while no
        /// explosion or white flash is active.
        /// </summary>
        Chronometer phase1EndTimer = new Chronometer(-1, 3);
        /// <summary>
        /// Update instantiates this prefab when the hand-over reaches the white flash.
        /// </summary>
        [SerializeField] BigBoss bigBossPrefab = default;
        /// <summary>
        /// The phase-two boss. Its transform is where the final explosion plays and its
        /// bossExplosion2Event is the sound used.
        /// </summary>
        public BigBoss currentBigBoss;
        #endregion

        #region MonoBehaviour & Main Logic
        /// <summary>
        /// Order matters here. arcadeManager is found before base.Start. If no object named
        /// ArcadeManager exists, Find returns null and the GetComponent call throws.
        /// </summary>
        protected override void Start()
        {
            arcadeManager = GameObject.Find("ArcadeManager").GetComponent<ArcadeManager>();
            if (arcadeManager.coopMode)
                Camera.main.GetComponent<ZoomingCamera>().lockCamera = true;

            // Only the two target modes, the corridor and the army mode get a 90 s clock. Update
            // counts it down, and the target spawn period is also scaled against 90.
            switch (arcadeManager.arcadeIndex)
            {
                case ArcadeIndex.SERENG_TARGET:
                case ArcadeIndex.STORM_TARGET:
                case ArcadeIndex.MECHANICA_CORRIDOR:
                case ArcadeIndex.SPACE_VS_ARMY:
                    remainingTime = 90;
                    break;
            }
            base.Start();
            // On Init 
            Init();
        }
        /// <summary>
        /// Called once per stomped target. The count only goes up, so the MECHANICA unlock and the
        /// UPGRADE achievement run on the fifth stomp and not on later ones.
        /// </summary>
        public void StompTarget()
        {
            currentTargetStomped++;
            if (currentTargetStomped == targetToBeStomped)
            {
                SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.MECHANICA);
                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.UPGRADE);
            }
        }
        #endregion

        #region Setup Game/Music
        // Init Health Boss
        protected override void SetupGame()
        {
            // For SPACE_BOSS this sets PHASE1 and creates the life bar. For the two target modes
            // it replaces itemsAvailable. Both happen before base.SetupGame continues; every other
            // mode goes straight to the base.
            switch (arcadeManager.arcadeIndex)
            {
                case ArcadeIndex.SPACE_BOSS:
                    bossPhase = BossPhase.PHASE1;
                    currentLifeBar = Instantiate(bossLifebarPrefab);
                    // Each difficulty listed here sets a total of 100. Any other difficulty value
                    // keeps the prefab's own total.
                    switch (arcadeManager.difficulty)
                    {
                        case ArcadeDifficulty.EASY:
                            currentLifeBar.totalLife = 100;
                            break;
                        case ArcadeDifficulty.NORMAL:
                        case ArcadeDifficulty.HARD:
                            currentLifeBar.totalLife = 100;
                            break;
                        default:
                            break;
                    }
                    // The bar is placed 4.13 units below the origin and then parented. Assigning
                    // transform.parent keeps the world position. Being a child of this manager
                    // means the bar is destroyed together with it.
                    currentLifeBar.transform.position = Vector3.up * -4.13f;
                    currentLifeBar.transform.parent = transform;
                    break;
                case ArcadeIndex.SERENG_TARGET:
                case ArcadeIndex.STORM_TARGET:
                    // The target modes draw items from this list of ten types. Update assigns the
                    // same list again when phase two of the boss begins.
                    itemsAvailable = new List<ItemType>
                    {
                        ItemType.DOUBLEGUN,
                        ItemType.GOLDPACK,
                        ItemType.HOMINGGUN,
                        ItemType.LASERCANON,
                        ItemType.MEGAGUN,
                        ItemType.SUPERBOOST,
                        ItemType.WATERBOMB,
                        ItemType.WATERINGCAN,
                        ItemType.SENTIGUN,
                        ItemType.MIRRORSHIELD
                    };
                    break;
                default:
                    break;
            }
            base.SetupGame();
        }
        protected override void SetupMusic()
        {
            // The boss and corridor modes zero the shared transition parameters and then raise
            // only their own to 0.5. Other modes use the base music setup.
            switch (arcadeManager.arcadeIndex)
            {
                case ArcadeIndex.SPACE_BOSS:
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0.0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start", 0.0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0.0f);
                    // Update calls SetupMusic again after spawning the phase-two boss. By then
                    // bossPhase is PHASE2, so Boss 1 is zeroed and Boss 2 raised. With bossPhase
                    // NONE neither boss parameter changes.
                    switch (bossPhase)
                    {
                        case BossPhase.PHASE1:
                            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.5f);
                            break;
                        case BossPhase.PHASE2:
                            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.0f);
                            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 2", 0.5f);
                            break;
                    }
                    break;
                case ArcadeIndex.MECHANICA_CORRIDOR:
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0.0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start", 0.0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0.0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Mechanica", 0.5f);
                    break;
                default:
                    base.SetupMusic();
                    break;
            }
        }
        #endregion

        protected override void Update()
        {
            // The base update runs first. The boss intro and exit animations below run even during
            // Intro or Exited. The per-mode play rules further down run only in play, after the
            // early return.
            base.Update();

            if (arcadeManager.arcadeIndex == ArcadeIndex.SPACE_BOSS)
            {
                if (Intro)
                {
                    switch (state)
                    {
                        case (GameManagerState.INTRO_TRANSITION):
                            switch (bossPhase)
                            {
                                case BossPhase.PHASE1:
                                    // During the intro the bar fills as startingTime falls: life =
                                    // 100·(1 − t/2)². So t = 2 gives 0, t = 1 gives 25 and t = 0
                                    // gives 100.
                                    currentLifeBar.currentLife = 100 * (Mathf.Pow(1 - (view.startingTime / 2), 2));
                                    break;
                                case BossPhase.PHASE2:
                                    // Same curve scaled to 150 for phase two. For example, t = 1
                                    // gives 37.5.
                                    currentLifeBar.currentLife = 150 * (Mathf.Pow(1 - (view.startingTime / 2), 2));
                                    break;
                            }
                            // Clamps the bar to its total. For example, a startingTime of −0.5 in
                            // phase one would give 156.25 and is cut back to 100.
                            if (currentLifeBar.currentLife > currentLifeBar.totalLife)
                                currentLifeBar.currentLife = currentLifeBar.totalLife;
                            break;
                    }
                }
                else if (Exited)
            {
                    // The defeat animation runs against endTimer, which ExitGame resets. It only
                    // runs while the timer is unfinished and the bar is empty.
                    switch (bossPhase)
                    {
                        case BossPhase.PHASE1:
                            // Phase one has three stages. Player 4 glides to the origin for 1.5 s.
                            // Then one explosion starts. Once the ArcadeManager reports the white
                            // flash, the victory scene may activate.
                            if (!endTimer.Over() && currentLifeBar.currentLife <= 0)
                            {
                                // players[3] can be null, because the hand-over in Update destroys
                                // it and nulls the slot. Each branch therefore checks it before
                                // use.
                                if (endTimer.CurrentTime() < 1.5f && players[3] != null)
                                {
                                    Transform trans = players[3].transform;
                                    // Lerp factor: CurrentTime / 1.5. For example, 0.75 s in puts
                                    // the boss halfway between its defeat position and the origin.
                                    trans.position = Vector3.Lerp(bossPhase1AnimPos, Vector3.zero, endTimer.CurrentTime() / 1.5f);
                                }
                                else if (!arcadeManager.exploding && !arcadeManager.white && players[3] != null)
                                {
                                    Transform trans = players[3].transform;
                                    trans.position = Vector3.zero;

                                    // This branch is gated on both exploding and white being
                                    // clear. Once the ArcadeManager raises either flag, later
                                    // frames stop starting new explosions.
                                    SoundManager.PlayOneShot(arcadeManager.bossExplosionEvent, trans.position);
                                    arcadeManager.Explosion(trans.position + Vector3.up * 0.5f);
                                }
                                else if (arcadeManager.white && players[3] != null)
                                {
                                    // Setting allowSceneActivation on the async load lets the
                                    // victory scene activate as soon as it has finished loading.
                                    asyncVictoryTransition.allowSceneActivation = true;
                                }
                            }
                            break;
                        case BossPhase.PHASE2:
                            if (!endTimer.Over() && currentLifeBar.currentLife <= 0)
                            {
                                // In phase two the explosion waits until 3.833 s into endTimer,
                                // which ExitGame sets to 8.5 s. The explosion plays at the big
                                // boss's position, not at player 4's.
                                if (endTimer.CurrentTime() > 3.833f && !arcadeManager.exploding && !arcadeManager.white)
                                {
                                    Transform trans = currentBigBoss.transform;

                                    SoundManager.PlayOneShot(currentBigBoss.bossExplosion2Event, currentBigBoss.transform.position);
                                    arcadeManager.Explosion(trans.position);
                                }
                                else if (arcadeManager.white)
                                {
                                    asyncVictoryTransition.allowSceneActivation = true;
                                }
                            }
                            break;
                    }
                }
            }
            // POUR VERIFIER LE BON DEROULEMENT DU REND
            if (Intro || Exited)
                return;

          

            // Per-mode play rules. CASINO_FFA ends when player 1 has no lives. The corridor, army
            // and target modes count down their clocks, and the target modes also spawn targets.
            // The boss mode watches the life bar.
            switch (arcadeManager.arcadeIndex)
            {
                case ArcadeIndex.CASINO_FFA:
                    // lives[0] is player 1's slot. Reaching exactly 0 ends the match from Update,
                    // whatever caused it.
                    if (lives[0] == 0)
                        ExitGame(null);                    
                    break;
                case ArcadeIndex.MECHANICA_CORRIDOR:
                    remainingTime -= Time.deltaTime;
                    if (remainingTime < 0)
                    {
                        // Marks the corridor as ended by time before ExitGame. ExitGame's default
                        // branch then turns off the corridor music and raises the finish music.
                        arcadeManager.finishMechanicaTime = true;
                        ExitGame(null);
                    }
                    break;
                case ArcadeIndex.SPACE_VS_ARMY:
                    // Whole seconds are taken before and after the decrement. A change means a
                    // second boundary was crossed this frame. For example, 30.02 → 29.99 gives
                    // oldTime 30 and plays the thirty-second voice.
                    int oldTime = (int)remainingTime;

                    remainingTime -= Time.deltaTime;                    
                    if (remainingTime < 0)
                    {                        
                        ExitGame(null);
                    }

                    int newTime = (int)remainingTime;

                    // jouer un son a 30 sec retantissant et a chaque seconde passŽe, un a 5, 4, 3, 2
                    if (newTime != oldTime)
                    {
                        // The cue depends on the second just left. Leaving 5 plays VOICE1 and
                        // leaving 1 plays VOICE5. The int cast truncates toward zero, so −0.2
                        // gives 0 and the last cue still fires on the frame the clock goes
                        // negative.
                        switch (oldTime)
                        {
                            case 30:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICETHIRTYSECONDS);
                                break;
                            case 5:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE1);
                                break;
                            case 4:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE2);
                                break;
                            case 3:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE3);
                                break;
                            case 2:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE4);
                                break;
                            case 1:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE5);
                                break;
                        }
                    }
                    break;
                case ArcadeIndex.SERENG_TARGET:
                case ArcadeIndex.STORM_TARGET:
                    // Spawn step: the timer advances by frame time. When it runs out, one target
                    // for the current difficulty is created, placed, recorded, and the timer
                    // restarts.
                    targetSpawnTimer.Update(Time.deltaTime);
                    if (targetSpawnTimer.Over())
                    {
                        ArcadeTarget newTarget = Instantiate(targets[(int)arcadeManager.difficulty]);
                        // STORM_TARGET places each target at a random angle, while SERENG_TARGET
                        // steps 50° per spawn. Both rotate the same corner offset, so every target
                        // lies on a circle of radius √((aspect·5.4)² + 5.4²), about 11.0 for a
                        // 16:9 camera.
                        if (arcadeManager.arcadeIndex == ArcadeIndex.STORM_TARGET)
                            newTarget.transform.position = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward) * new Vector3(Camera.main.aspect * cameraSize, cameraSize);
                        else
                            newTarget.transform.position = Quaternion.AngleAxis(angularAmplitude * targetIndex, Vector3.forward) * new Vector3(Camera.main.aspect * cameraSize, cameraSize);
                        // When the main camera has a MovingCamera, its movingPos is added so the
                        // circle is centred on the moved view rather than the origin.
                        if (Camera.main.GetComponent<MovingCamera>() != null)
                            newTarget.transform.position += Camera.main.GetComponent<MovingCamera>().movingPos;
                        currentTargets.Add(newTarget);
                        targetIndex++;
                       
                        // Period rules. STORM_TARGET on EASY spawns every second. SERENG_TARGET on
                        // EASY or NORMAL, and STORM_TARGET on HARD, lerp from 2 s down to 1 s as
                        // the 90 s clock runs. Other combinations keep the current period.
                        if (arcadeManager.arcadeIndex == ArcadeIndex.STORM_TARGET && arcadeManager.difficulty == ArcadeDifficulty.EASY)
                        {
                            targetSpawnTimer.period = 1f;
                        }
                        else if (( arcadeManager.arcadeIndex == ArcadeIndex.SERENG_TARGET && arcadeManager.difficulty != ArcadeDifficulty.HARD) 
                            || (arcadeManager.arcadeIndex == ArcadeIndex.STORM_TARGET && arcadeManager.difficulty == ArcadeDifficulty.HARD))
                        {
                            // Worked example: with 45 s left, t = 1 − 45/90 = 0.5, so the period
                            // becomes 1.5 s. Lerp clamps t, so a clock above 90 still gives 2 s.
                            targetSpawnTimer.period =  Mathf.Lerp(2, 1, 1f - (remainingTime / 90));
                        }
                        targetSpawnTimer.Reset();
                    }

                    // Same countdown and voice cues as SPACE_VS_ARMY, run after the spawn step in
                    // the same frame.
                    int oldTimer = (int)remainingTime;

                    remainingTime -= Time.deltaTime;
                    if (remainingTime < 0)
                    {
                        ExitGame(null);
                    }

                    int newTimer = (int)remainingTime;

                    // jouer un son a 30 sec retantissant et a chaque seconde passŽe, un a 5, 4, 3, 2
                    if (newTimer != oldTimer)
                    {
                        switch (oldTimer)
                        {
                            case 30:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICETHIRTYSECONDS);
                                break;
                            case 5:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE1);
                                break;
                            case 4:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE2);
                                break;
                            case 3:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE3);
                                break;
                            case 2:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE4);
                                break;
                            case 1:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE5);
                                break;
                        }
                    }
                    break;
                case ArcadeIndex.SPACE_BOSS:
                    // In phase one, or in phase two after the hand-over, an empty bar zeroes
                    // player 4's lives and ends through ExitGame. ExitGame then decides between
                    // the hand-over and the final victory.
                    switch (bossPhase)
                    {
                        case BossPhase.PHASE1:
                            if (currentLifeBar.currentLife <= 0)
                            {
                                lives[3] = 0;
                                ExitGame(null);
                            }
                            break;
                        case BossPhase.PHASE2:
                            // Hand-over started by ExitGame. Because the timer is paused during
                            // the explosion and white flash, it only measures the glide before
                            // them and the refill after them.
                            if (transitioning)
                            {
                                if (!arcadeManager.exploding && !arcadeManager.white)
                                    phase1EndTimer.Update(realtimeDeltaTime);
                                // When the timer runs out, betweenPhase and transitioning are
                                // cleared and the bar is set to its full 150. From the next frame
                                // the empty-bar check below applies again.
                                if (phase1EndTimer.Over())
                                {
                                    ArcadeManager.instance.betweenPhase = false;
                                    transitioning = false;
                                    currentLifeBar.currentLife = 150;
                                }
                                else
                                {
                                    // In the last 1.5 s the bar refills linearly. For example,
                                    // 0.75 s remaining gives 150 × 0.5 = 75.
                                    if (phase1EndTimer.Remain() < 1.5f)
                                    {
                                        currentLifeBar.currentLife = 150 * (1 - (phase1EndTimer.Remain() / 1.5f));
                                    }

                                    // Same glide as the phase-one exit: player 4 moves from its
                                    // defeat position to the origin over 1.5 s of the timer.
                                    if (phase1EndTimer.CurrentTime() < 1.5f && players[3] != null)
                                    {
                                        Transform trans = players[3].transform;
                                        trans.position = Vector3.Lerp(bossPhase1AnimPos, Vector3.zero, phase1EndTimer.CurrentTime() / 1.5f);
                                    }
                                    else if (!arcadeManager.exploding && !arcadeManager.white && players[3] != null)
                                    {
                                        Transform trans = players[3].transform;
                                        trans.position = Vector3.zero;

                                        // The explosion is centred half a unit above the boss at
                                        // the origin. The exploding and white checks keep it from
                                        // starting again on later frames.
                                        arcadeManager.Explosion(trans.position + Vector3.up * 0.5f);
                                        SoundManager.PlayOneShot(arcadeManager.bossExplosionEvent, trans.position);
                                    } 
                                    else if (arcadeManager.white && players[3] != null)
                                    {
                                        // On the white flash, the scene is swapped for phase two.
                                        // The item list is restored, the big boss is spawned, the
                                        // music is switched, player 4 and its UI are removed, and
                                        // player 1 is moved.
                                        itemsAvailable = new List<ItemType>
                                        {
                                            ItemType.DOUBLEGUN,
                                            ItemType.GOLDPACK,
                                            ItemType.HOMINGGUN,
                                            ItemType.LASERCANON,
                                            ItemType.MEGAGUN,
                                            ItemType.SUPERBOOST,
                                            ItemType.WATERBOMB,
                                            ItemType.WATERINGCAN,
                                            ItemType.SENTIGUN,
                                            ItemType.MIRRORSHIELD
                                        };
                                        currentBigBoss = Instantiate(bigBossPrefab);
                                        // bossPhase is already PHASE2, so this call zeroes Boss 1
                                        // and raises Boss 2.
                                        SetupMusic();

                                        view.GetPlayerUI(PlayerNumber.P4).gameObject.SetActive(false);
                                        GameObject.Destroy(players[3]);
                                        // Nulling the slot means the players[3] checks above fail
                                        // on later frames, so this block runs once.
                                        players[3] = null;

                                        arcadeManager.FadeOut();

                                        // Player 1 is moved to x = −12. It is then passed through
                                        // PlayerFall with noEject, which in this mode respawns it
                                        // at its spawn point without eject effects and without
                                        // setting lostALife.
                                        players[0].transform.position = Vector3.left*12;
                                        PlayerFall(PlayerNumber.P1, true);
                                    }
                                }
                            }
                            else
                            {
                                if (currentLifeBar.currentLife <= 0)
                                {
                                    lives[3] = 0;
                                    ExitGame(null);
                                }
                            }
                            break;
                    }
                    break;
            }
        }

        #region Init Player Characters
        /// <summary>
        /// Three paths. In SPACE_BOSS a DJINN in slot 4 becomes the boss linked to the life bar. In
        /// SPACE_VS_ARMY enemy slots become army characters. Every other mode uses base creation
        /// plus difficulty-based AI lives. Slots that match neither special case reach the base
        /// call at the end through the break.
        /// </summary>
        public override void InitChara(PlayerNumber playerNumber, CharaName charaName)
        {
            switch (arcadeManager.arcadeIndex)
            {
                case ArcadeIndex.SPACE_BOSS:
                    if (playerNumber == PlayerNumber.P4 && charaName == CharaName.DJINN)
                    {
                        BossPlayerCharacter bpc = Instantiate(bossPrefab);
                        // The boss is given the manager's life bar, so currentLifeBar must already
                        // have been created by SetupGame.
                        bpc.bossLifebar = currentLifeBar;
                        InitChara(bpc, playerNumber, charaName);
                        view.GetPlayerUI(playerNumber).life = 0;
                        // The boss slot gets 200 lives while its UI shows 0. Its defeat comes from
                        // the bar, which PlayerFall lowers by 10 per fall.
                        lives[(int)playerNumber - 1] = 200;
                        return;
                    }
                    break;
                case ArcadeIndex.SPACE_VS_ARMY:
                    if (playerNumber != PlayerNumber.P1)
                    {
                        // In co-op, P2 is a second human. It skips this branch and reaches base
                        // creation through the break.
                        if (!(arcadeManager.coopMode && playerNumber == PlayerNumber.P2))
                        {
                            SpaceArmyCharacter spaceArmy = Instantiate(spaceArmyPrefab);
                            InitChara(spaceArmy, playerNumber, charaName);
                            view.GetPlayerUI(playerNumber).life = 0;
                            // Army characters start with 0 lives. Outside Time matches, this sends
                            // their falls in PlayerFall to the branch that destroys and rebuilds
                            // them instead of respawning.
                            lives[(int)playerNumber - 1] = 0;
                            return;
                        }
                    }
                    break;
                default:
                    base.InitChara(playerNumber, charaName);
                    // Only AI slots whose team is not 1 get their lives overridden. Humans and
                    // team 1 AIs keep whatever the base creation gave them.
                    if (gameData.ia[(int)playerNumber - 1])
                    {
                        if (gameData.teamNumber[(int)playerNumber - 1] != 1)
                        {
                            switch (ArcadeManager.instance.difficulty)
                            {
                                case ArcadeDifficulty.EASY:
                                    if (arcadeManager.arcadeIndex == ArcadeIndex.MORPHING_2V2)
                                    {
                                        view.GetPlayerUI(playerNumber).life = normalLife;
                                        lives[(int)playerNumber - 1] = normalLife;
                                    }
                                    else
                                    {
                                        view.GetPlayerUI(playerNumber).life = easyAiLife;
                                        lives[(int)playerNumber - 1] = easyAiLife;
                                    }
                                    break;
                                case ArcadeDifficulty.NORMAL:
                                case ArcadeDifficulty.HARD:
                                    view.GetPlayerUI(playerNumber).life = normalLife;
                                    lives[(int)playerNumber - 1] = normalLife;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    return;
            }
            base.InitChara(playerNumber, charaName);
        }
        #endregion
        #region Setup Team Players
        public override void SetupTeam(PlayerCharacter pChar, int i)
        {
            base.SetupTeam(pChar, i);
        }
        #endregion
        #region OnKill
        public override void PlayerScored(PlayerNumber playerNumber)
        {
            // NONE and ALL have no slot and are ignored. During sudden death the +1 effect still
            // shows, but kill counts and the leader check are skipped.
            if ((playerNumber != PlayerNumber.NONE) && (playerNumber != PlayerNumber.ALL))
            {
                view.PlusOneFX(playerNumber);
                if (!SuddenDeath)
                {
                    // The code treats P1 as value 1, so the array slot is the value minus 1.
                    kill[((int)playerNumber - 1)]++;
                    CheckLeader();
                }
            }
        }
        #endregion
        #region UpdateWataStat
        /// <summary>
        /// Each call counts one event in the player's row: column 0 for created, 1 for touched, 2
        /// for grounded. The flags are tested in the order created, grounded, touched, so only the
        /// first true one counts. A player value at or below 0 returns at once.
        /// </summary>
        public override void UpdateWataStat(PlayerNumber playerNumber, bool created = false, bool grounded = false, bool touched = false)
        {
            if (playerNumber <= 0)
                return;
            else if (created == true)
                autoAimWataStat[((int)playerNumber - 1), 0]++;
            else if (grounded == true)
                autoAimWataStat[((int)playerNumber - 1), 2]++;
            else if (touched == true)
                autoAimWataStat[((int)playerNumber - 1), 1]++;
        }
        #endregion
        public override void PlayerFall(PlayerNumber playerNumber, bool noEject = false)
        {
            // A fall by human player 1, or by player 2 when that slot is filled and not AI, sets
            // lostALife for the no-life-lost awards. Falls with noEject, which are scripted
            // respawns, do not.
            if (playerNumber == PlayerNumber.P1 && !noEject)
            {
                arcadeManager.lostALife = true;
            }
            if (playerNumber == PlayerNumber.P2 && !noEject && !gameData.ia[1] && players[1] != null)
            {
                arcadeManager.lostALife = true;
            }
            #region SPACEBOSS
            // Boss damage runs before the per-mode switch. Each real fall of player 4 costs 10, so
            // a full 100 bar takes 10 falls and phase two's 150 takes 15. If the bar is still
            // above 0, execution continues into the SPACE_BOSS case below, which respawns player
            // 4.
            if (arcadeManager.arcadeIndex == ArcadeIndex.SPACE_BOSS)
            {
                Debug.Log("SPACE BOSS KILL: " + playerNumber);
                if (!already_dead[((int)playerNumber - 1)] && players[((int)playerNumber - 1)] != null)
                {
                    // Falls while the player is already respawning are ignored, so one knock-off
                    // is not counted twice.
                    if (!players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().isRespawning)
                    {
                        Debug.Log("SPACE BOSS KILL: " + playerNumber + " NOT RESDPAWNING OR WHATEFVER");
                        if (playerNumber == PlayerNumber.P4)
                        {
                            currentLifeBar.currentLife -= 10;
                            Debug.Log("SPACE BOSS KILL: " + playerNumber + " LOWER FALLLIFE");
                            if (currentLifeBar.currentLife <= 0)
                            {
                                view.EjectFX(playerNumber);
                                // Marking the boss as respawning makes the check above skip any
                                // further fall calls for it. The bar is not lowered again while
                                // ExitGame runs the phase logic.
                                players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().isRespawning = true;
                                ExitGame(null);
                                return;
                            }
                        }
                    }
                }
            }
            #endregion

            switch (arcadeManager.arcadeIndex)
            {
                case ArcadeIndex.SPACE_VS_ARMY:
                    // Falls after the match has exited are ignored.
                    if (Exited)
                        return;

                    {
                        LevelGimmick levelgimmick = levelGimmick;
                        if (levelgimmick != null)
                            levelgimmick.PlayerFall();
                        // Skips sudden death and any slot already marked dead or respawning.
                        // players[slot] is dereferenced here without a null check, so the slot
                        // must be filled.
                        if (!SuddenDeath && !already_dead[((int)playerNumber - 1)] && !players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().isRespawning)
                        {
                            // While this flag is set, repeated calls for the same slot are stopped
                            // by the guard above.
                            already_dead[((int)playerNumber - 1)] = true;

                            view.stats[((int)playerNumber - 1)].Death();
                            if (GameObject.Find("DeathEffect") != null)
                            {
                                GameObject.Find("DeathEffect").GetComponent<DeathEffect>().Death();
                            }

                            if (!noEject)
                                view.EjectFX(playerNumber);

                            if (gameData.matchMode == MatchMode.Time)
                                CheckLeader();

                            // Recounts the slots with lives above 0, and the teams 1 to 4 that
                            // have at least one living member. CheckExitCondition reads survivor
                            // in the co-op 1v1 modes.
                            survivor = 0;
                            teamSurvivor = 0;
                            foreach (int i in lives)
                            {
                                if (i > 0)
                                    survivor++;
                            }
                            for (int i = 1; i <= 4; i++)
                            {
                                bool oneOfPlayerSurvuved = false;
                                for (int j = 0; j < lives.Length; j++)
                                {
                                    if (gameData.teamNumber[j] == i && lives[j] > 0)
                                    {
                                        oneOfPlayerSurvuved = true;
                                        break;
                                    }
                                }
                                if (oneOfPlayerSurvuved)
                                    teamSurvivor++;
                            }

                            // Outcomes are checked in this order. A human slot out of lives ends
                            // the match. Otherwise a slot with lives left in a PointLimit match,
                            // or any slot in a Time match, respawns. Otherwise an enemy slot is
                            // rebuilt.
                            if (((playerNumber == PlayerNumber.P1) || (arcadeManager.coopMode && playerNumber == PlayerNumber.P2)) && (lives[((int)playerNumber - 1)] == 0))
                            {
                                ExitGame(players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>());
                            }
                            else if ((((gameData.matchMode == MatchMode.PointLimit) && (lives[((int)playerNumber - 1)] > 0)) || (gameData.matchMode == MatchMode.Time)))
                            {
                                if ((gameData.versusMode == VersusMode.FreeForAll) || (gameData.versusMode == VersusMode.UnlinkTeamVersus))
                                {
                                    // Respawn point: the spawn child named Player plus the slot
                                    // number, raised by one unit.
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition = spawn.transform.Find("Player" + ((int)playerNumber)).position + new Vector3(0, 1, 0);
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().Respawn();
                                }
                                else if (gameData.versusMode == VersusMode.TeamVersus)
                                {
                                    // Team play: the couple respawns. Both members share one spawn
                                    // child by pair: slots 1–2 use Player1 and slots 3–4 use
                                    // Player2. For example, P3 has index 2, 2/2 + 1 = 2, so it
                                    // uses Player2. The first member is offset 1 left and the
                                    // second 1 right.
                                    players[((int)playerNumber - 1)].transform.parent.GetComponent<Couple>().Respawn();
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition = spawn.transform.Find("Player" + ((((int)playerNumber - 1) / 2) + 1)).position + new Vector3(0, 1, 0);
                                    if ((((int)playerNumber - 1) % 2) == 0)
                                        players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition -= new Vector2(1, 0);
                                    else
                                        players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition += new Vector2(1, 0);
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().Respawn();

                                    // The partner is then passed through PlayerFall with noEject
                                    // so the pair returns together. The P1↔P2 and P3↔P4 pairing
                                    // matches the spawn split above.
                                    PlayerNumber playerTeam = PlayerNumber.NONE;
                                    if (playerNumber == PlayerNumber.P1)
                                        playerTeam = PlayerNumber.P2;
                                    else if (playerNumber == PlayerNumber.P2)
                                        playerTeam = PlayerNumber.P1;
                                    else if (playerNumber == PlayerNumber.P3)
                                        playerTeam = PlayerNumber.P4;
                                    else if (playerNumber == PlayerNumber.P4)
                                        playerTeam = PlayerNumber.P3;
                                    if (playerTeam != PlayerNumber.NONE)
                                        PlayerFall(playerTeam, true);
                                }
                            }
                            else if ((gameData.versusMode == VersusMode.FreeForAll) || (gameData.versusMode == VersusMode.UnlinkTeamVersus))
                            {
                                // Free-for-all: any slot above P1 is destroyed and rebuilt as a
                                // random character with 1 life. InitChara must refill
                                // players[slot], because the following lines use it.
                                if ((int)playerNumber > 1)
                                {
                                    Destroy(players[((int)playerNumber - 1)]);
                                    gameData.random[(int)playerNumber - 1] = true;
                                    gameData.characters[(int)playerNumber - 1] = CharaName.NONE;
                                    InitChara(playerNumber);
                                    view.GetPlayerUI(playerNumber).life = 0;
                                    // The new character starts with an empty super bar and at y =
                                    // 6, keeping its spawn x.
                                    players[((int)playerNumber - 1)].GetComponent<SuperManager>().m_SuperBar.barFill = 0;
                                    lives[((int)playerNumber - 1)] = 1;
                                    players[((int)playerNumber - 1)].transform.position = players[((int)playerNumber - 1)].transform.position.withY(6);
                                }
                            }
                            else
                            {
                                // Team version of the rebuild. Only slots 3 and 4 are replaced,
                                // which leaves the human pair in slots 1 and 2 untouched.
                                if ((int)playerNumber > 2)
                                {
                                    Destroy(players[((int)playerNumber - 1)]);
                                    gameData.random[(int)playerNumber - 1] = true;
                                    gameData.characters[(int)playerNumber - 1] = CharaName.NONE;
                                    InitChara(playerNumber);
                                    view.GetPlayerUI(playerNumber).life = 0;
                                    players[((int)playerNumber - 1)].GetComponent<SuperManager>().m_SuperBar.barFill = 0;
                                    lives[((int)playerNumber - 1)] = 1;
                                    players[((int)playerNumber - 1)].transform.position = players[((int)playerNumber - 1)].transform.position.withY(6);
                                }
                            }
                        }
                    }
                    break;
                case ArcadeIndex.SERENG_TARGET:
                case ArcadeIndex.STORM_TARGET:
                case ArcadeIndex.MECHANICA_CORRIDOR:
                case ArcadeIndex.SPACE_BOSS:
                    // The target, corridor and boss modes have no sudden-death or survivor
                    // counting. A slot out of lives ends the match; otherwise it respawns.
                    if (Exited)
                        return;

                    if (!already_dead[((int)playerNumber - 1)] && players[((int)playerNumber - 1)] != null)
                    {
                        if (!players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().isRespawning)
                        {
                            already_dead[((int)playerNumber - 1)] = true;

                            view.stats[((int)playerNumber - 1)].Death();
                            if (GameObject.Find("DeathEffect") != null)
                            {
                                GameObject.Find("DeathEffect").GetComponent<DeathEffect>().Death();
                            }

                            if (!noEject)
                                view.EjectFX(playerNumber);
                            if ((gameData.versusMode == VersusMode.FreeForAll) || (gameData.versusMode == VersusMode.UnlinkTeamVersus))
                            {
                                // In solo play, zero or fewer lives ends the match at once, and
                                // the return skips the respawn.
                                if (lives[((int)playerNumber - 1)] <= 0)
                                {
                                    ExitGame(null);
                                    return;
                                }
                                else
                                {
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition = spawn.transform.Find("Player" + ((int)playerNumber)).position + new Vector3(0, 1, 0);
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().Respawn();
                                }
                            }
                            else if (gameData.versusMode == VersusMode.TeamVersus)
                            {
                                // In team play a partner's noEject fall does not end the match,
                                // even at 0 lives. It respawns with the couple instead.
                                if ((lives[((int)playerNumber - 1)] <= 0) && !noEject)
                                {
                                    ExitGame(null);
                                    return;
                                }
                                else
                                {
                                    players[((int)playerNumber - 1)].transform.parent.GetComponent<Couple>().Respawn();
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition = spawn.transform.Find("Player" + ((((int)playerNumber - 1) / 2) + 1)).position + new Vector3(0, 1, 0);
                                    if ((((int)playerNumber - 1) % 2) == 0)
                                        players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition -= new Vector2(1, 0);
                                    else
                                        players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition += new Vector2(1, 0);
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().Respawn();

                                    PlayerNumber playerTeam = PlayerNumber.NONE;
                                    if (playerNumber == PlayerNumber.P1)
                                        playerTeam = PlayerNumber.P2;
                                    else if (playerNumber == PlayerNumber.P2)
                                        playerTeam = PlayerNumber.P1;
                                    else if (playerNumber == PlayerNumber.P3)
                                        playerTeam = PlayerNumber.P4;
                                    else if (playerNumber == PlayerNumber.P4)
                                        playerTeam = PlayerNumber.P3;

                                    if (playerTeam != PlayerNumber.NONE)
                                        PlayerFall(playerTeam, true);
                                }
                            }
                        }
                    }
                    break;
                case ArcadeIndex.CASINO_FFA:
                    // Only co-op enemy slots 3 and 4 use this branch. Every other casino fall goes
                    // to the base handling.
                    if (arcadeManager.coopMode && (int)playerNumber > 2)
                    {
                        if (Exited)
                            return;

                        {
                            LevelGimmick levelgimmick = levelGimmick;
                            if (levelgimmick != null)
                                levelgimmick.PlayerFall();
                            if (!SuddenDeath && !already_dead[((int)playerNumber - 1)] && !players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().isRespawning)
                            {
                                already_dead[((int)playerNumber - 1)] = true;

                                view.stats[((int)playerNumber - 1)].Death();
                                if (GameObject.Find("DeathEffect") != null)
                                {
                                    GameObject.Find("DeathEffect").GetComponent<DeathEffect>().Death();
                                }

                                if (!noEject)
                                    view.EjectFX(playerNumber);

                                if (gameData.matchMode == MatchMode.Time)
                                    CheckLeader();

                                survivor = 0;
                                teamSurvivor = 0;
                                foreach (int i in lives)
                                {
                                    if (i > 0)
                                        survivor++;
                                }
                                for (int i = 1; i <= 4; i++)
                                {
                                    bool oneOfPlayerSurvuved = false;
                                    for (int j = 0; j < lives.Length; j++)
                                    {
                                        if (gameData.teamNumber[j] == i && lives[j] > 0)
                                        {
                                            oneOfPlayerSurvuved = true;
                                            break;
                                        }
                                    }
                                    if (oneOfPlayerSurvuved)
                                        teamSurvivor++;
                                }

                                // Uses the co-op rule in CheckExitCondition below: either human at
                                // 0 lives, or both enemies at 0, ends the match.
                                if (CheckExitCondition())
                                {
                                    ExitGame(players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>());
                                }
                                else if ((((gameData.matchMode == MatchMode.PointLimit) && (lives[((int)playerNumber - 1)] > 0)) || (gameData.matchMode == MatchMode.Time)))
                                {
                                    // In a PointLimit match with lives left, or in any Time match,
                                    // the enemy respawns at its own spawn child.
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition = spawn.transform.Find("Player" + ((int)playerNumber)).position + new Vector3(0, 1, 0);
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().Respawn();
                                }
                                else if (gameData.cloudMode)
                                {
                                    // In cloud mode the respawn height is raised to at least y =
                                    // 2. For example, a spawn at y = 0.5, which becomes 1.5 after
                                    // the lift, is moved to 2.
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition = spawn.transform.Find("Player" + ((int)playerNumber)).position + new Vector3(0, 1, 0);
                                    if (players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition.y < 2)
                                        players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition = new Vector2(players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().respawnPosition.x, 2);
                                    players[((int)playerNumber - 1)].GetComponent<PlayerCharacter>().Respawn();
                                }
                                else 
                                {
                                    // Otherwise the enemy object is destroyed and does not come
                                    // back.
                                    Destroy(players[((int)playerNumber - 1)]);
                                }
                            }
                        }
                    }
                    else
                    {
                        base.PlayerFall(playerNumber, noEject);
                    }
                    break;
                default:
                    base.PlayerFall(playerNumber, noEject);
                    break;
            }             
        }
        #region Exit Game
        public override void ExitGame(PlayerCharacter player)
        {
        
            // Logs only in development builds.
            if (Debug.isDebugBuild)
                Debug.Log("EXIT GAME");
            // Leaving through pause turns off the corridor music and goes straight to the base
            // exit. No boss phase or achievement logic runs.
            if (isPause)
            {
                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Mechanica", 0.0f);
                base.ExitGame(player);
                return;
            }
            // The route depends on bossPhase first. Non-boss modes have NONE and take the default
            // branch.
            switch (bossPhase)
            {
                case BossPhase.PHASE1:
                    switch (arcadeManager.difficulty)
                    {
                        case ArcadeDifficulty.EASY:
                            // On EASY, phase one is the whole fight. A human side at 0 lives
                            // loses. An empty bar plays the victory sequence directly, with no
                            // phase two.
                            if (lives[0] == 0)
                            {
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.0f);
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                                base.ExitGame(null);                                
                            }
                            else if (players[1] != null && lives[1] == 0)
                            {
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.0f);
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                                base.ExitGame(null);
                            }
                            else if (currentLifeBar.currentLife <= 0)
                            {
                                ArcadeManager.instance.betweenPhase = true;
                                // Turns player 4 into a prop. Its physics, collisions, actions, AI
                                // and boss script are removed, and its off-screen icon and clouds
                                // are destroyed. Its skeleton loops the trap animation while
                                // Update moves it to the origin.
                                GameObject thatGuy = players[3];
                                Destroy(thatGuy.GetComponent<Rigidbody2D>());
                                Destroy(thatGuy.GetComponent<PlayerCollisions>());
                                Destroy(thatGuy.GetComponent<PlayerActions>());
                                Destroy(thatGuy.GetComponent<DummyAIControl>());
                                Destroy(thatGuy.GetComponent<BossPlayerCharacter>());
                                Destroy(view.outicons[3].gameObject);
                                Destroy(thatGuy.transform.Find("Clouds").gameObject);
                                thatGuy.GetComponent<PlayerAnim>().skeletonAnim.loop = true;
                                thatGuy.GetComponent<PlayerAnim>().skeletonAnim.AnimationName = "bubbletrap";
                                bossPhase1AnimPos = thatGuy.transform.position;
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.0f);
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.ENDGAME);
                                Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0);
                                itemPeriod = float.PositiveInfinity;
                                itemTime = float.PositiveInfinity;
                                // POUR LE MOMENT C'EST PAS POSSIBLE DE SUPPRIMER TOUT LES OBJETS WATA, IL FAUDRAIT QUE GAMEMANAGER LES GERE. (ET DE PASSER LA MAP A BEBOOSTER)
                                // A CONTRARIO WATA NE PEUT PAS TOUCHER LUI ME (mais bon du coup on a pas changŽ mais apres changement c bon :)
                                FreezeTime(6.167f, 0.5f);
                                // endTimer gets the same 6.167 s as the time freeze. Update's
                                // Exited branch measures the glide and explosion against it.
                                endTimer.period = 6.167f;
                                endTimer.Reset();
                                // Announcing and setting EXITED is what switches Update to its
                                // Exited branch for the exit animation.
                                view.AnnouncingState(GameManagerState.EXITED);
                                state = GameManagerState.EXITED;
                                // Copies each present player's end-game achievements into
                                // achievements. CheckArcadeAchievement reads them right after.
                                for (int i = 0; i < 4; i++)
                                {
                                    if (playerAchievements[i] != null)
                                    {
                                        playerAchievements[i].EndGameCheck();
                                        achievements[i] = playerAchievements[i].achievements;
                                    }
                                }
                                CheckArcadeAchievement();
                                // Sets gravity back to 9.81 downward before the load starts.
                                Physics2D.gravity = new Vector2(0, -9.81f);
                                StartCoroutine(load());
                            }
                            break;
                        case ArcadeDifficulty.NORMAL:
                        case ArcadeDifficulty.HARD:
                            // On NORMAL and HARD an empty bar starts the phase-two hand-over
                            // instead of ending the match. The match state is not changed, so
                            // Update keeps running its play logic, where the PHASE2 transitioning
                            // branch takes over.
                            if (lives[0] == 0)
                            {
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.0f);
                                base.ExitGame(null);                                
                            }
                            else if (players[1] != null && lives[1] == 0)
                            {
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.0f);
                                base.ExitGame(null);
                            }
                            else if (currentLifeBar.currentLife <= 0)
                            {
                                ArcadeManager.instance.betweenPhase = true;
                                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1", 0.0f);
                                bossPhase = BossPhase.PHASE2;
                                // The new 150 total matches the refill target used in Update and
                                // caps the phase-two intro curve.
                                currentLifeBar.totalLife = 150;
                                phase1EndTimer.Reset();
                                transitioning = true;
                                ArcadeManager.instance.betweenPhase = true;
                                // Time is frozen for the hand-over timer's period plus 4.667 s.
                                FreezeTime(phase1EndTimer.period + 4.667f, 0.5f);
                                GameObject thatGuy = players[3];
                                Destroy(thatGuy.GetComponent<Rigidbody2D>());
                                Destroy(thatGuy.GetComponent<PlayerCollisions>());
                                Destroy(thatGuy.GetComponent<PlayerActions>());
                                Destroy(thatGuy.GetComponent<DummyAIControl>());
                                Destroy(thatGuy.GetComponent<BossPlayerCharacter>());
                                Destroy(view.outicons[3].gameObject);
                                thatGuy.GetComponent<PlayerAnim>().skeletonAnim.loop = true;
                                thatGuy.GetComponent<PlayerAnim>().skeletonAnim.AnimationName = "bubbletrap";
                                // The defeat position is stored so the hand-over glide in Update
                                // starts from where the boss was.
                                bossPhase1AnimPos = thatGuy.transform.position;
                            }
                            break;
                    }
                    break;
                case BossPhase.PHASE2:
                    // Phase-two losses mirror phase one but switch off the Boss 2 music.
                    if (lives[0] == 0)
                    {
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 2", 0.0f);
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                        base.ExitGame(null);                        
                    }
                    else if (players[1] != null && lives[1] == 0)
                    {
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 2", 0.0f);
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                        base.ExitGame(null);
                    }
                    else if (currentLifeBar.currentLife <= 0)
                    {
                        // A phase-two win freezes time and sets endTimer to 8.5 s. The explosion
                        // in Update starts at 3.833 s of that.
                        state = GameManagerState.EXITED;
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 2", 0.0f);
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.ENDGAME);
                        Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0);
                        itemPeriod = float.PositiveInfinity;
                        itemTime = float.PositiveInfinity;
                        // POUR LE MOMENT C'EST PAS POSSIBLE DE SUPPRIMER TOUT LES OBJETS WATA, IL FAUDRAIT QUE GAMEMANAGER LES GERE. (ET DE PASSER LA MAP A BEBOOSTER)
                        // A CONTRARIO WATA NE PEUT PAS TOUCHER LUI ME (mais bon du coup on a pas changŽ je pense 
                        FreezeTime(8 + 0.5f, 0.5f);
                        endTimer.period = 8 + 0.5f;

                        endTimer.Reset();
                        view.AnnouncingState(GameManagerState.EXITED);
                        state = GameManagerState.EXITED;
                        for (int i = 0; i < 4; i++)
                        {
                            if (playerAchievements[i] != null)
                            {
                                playerAchievements[i].EndGameCheck();
                                achievements[i] = playerAchievements[i].achievements;
                            }
                        }
                        Physics2D.gravity = new Vector2(0, -9.81f);
                        transitioning = true;
                        CheckArcadeAchievement();
                        StartCoroutine(load());
                    }
                    break;
                default:
                    // Default branch, used by every non-boss mode. The corridor gets its finish
                    // music; the match ends through the base and achievements are checked
                    // afterwards.
                    if (arcadeManager.arcadeIndex == ArcadeIndex.MECHANICA_CORRIDOR)
                    {
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Mechanica", 0.0f);
                        SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                    }
                    base.ExitGame(player);
                    CheckArcadeAchievement();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Reads the per-player achievement lists filled at exit and the ArcadeManager flags. The
        /// checks are independent, so one match can grant several unlocks, and the same unlock can
        /// be requested more than once.
        /// </summary>
        private void CheckArcadeAchievement()
        {
            switch (arcadeManager.arcadeIndex)
            {
                #region KittyVsScales
                case ArcadeIndex.KITTY_1V1:
                case ArcadeIndex.SCALES_1V1:
                    // Slot 4 playing LUCHA and holding a gold star unlocks LUCHADETTE.
                    if (gameData.characters[3] == CharaName.LUCHA && achievements[3].Contains(Achievement.GOLDSTAR))
                    {
                        SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.SISTERLY_LOVE);
                        SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.LUCHADETTE);
                    }
                    // Either ready human slot with PUNCHOUT unlocks HUNTER. If both qualify, the
                    // activation simply runs twice.
                    if (gameData.playerReady[0])
                    {
                        if (achievements[0].Contains(Achievement.PUNCHOUT))
                        {
                            SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.BE_VEWY_VEWY_QUIET);
                            SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.HUNTER);
                        }
                    }
                    if (gameData.playerReady[1])
                    {
                        if (achievements[1].Contains(Achievement.PUNCHOUT))
                        {
                            SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.BE_VEWY_VEWY_QUIET);
                            SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.HUNTER);
                        }
                    }


                    // Gold star rule: in co-op both humans must still have lives and at least one
                    // of them holds the star. Solo play needs player 1 alive and holding it.
                    if (arcadeManager.coopMode)
                    {
                        if (lives[0] > 0 && lives[1] > 0)
                        {
                            if (achievements[0].Contains(Achievement.GOLDSTAR) || achievements[1].Contains(Achievement.GOLDSTAR))
                            {
                                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.SLEEPING_BEAUTY);
                                SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.KOALA);
                            }
                        }
                    }
                    else
                    {
                        if (lives[0] > 0 && achievements[0].Contains(Achievement.GOLDSTAR))
                        {
                            SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.SLEEPING_BEAUTY);
                            SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.KOALA);
                        }
                    }
                    break;
                #endregion
                #region MORPHING & CASINO & ARMY
                // The same PUNCHOUT and gold star rules as above, without the LUCHA check.
                case ArcadeIndex.MORPHING_2V2:
                case ArcadeIndex.CASINO_FFA:
                case ArcadeIndex.SPACE_VS_ARMY:
                    if (gameData.playerReady[0])
                    {
                        if (achievements[0].Contains(Achievement.PUNCHOUT))
                        {
                            SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.BE_VEWY_VEWY_QUIET);
                            SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.HUNTER);
                        }
                    }
                    if (gameData.playerReady[1])
                    {
                        if (achievements[1].Contains(Achievement.PUNCHOUT))
                        {
                            SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.BE_VEWY_VEWY_QUIET);
                            SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.HUNTER);
                        }
                    }
                    if (arcadeManager.coopMode)
                    {
                        if (lives[0] > 0 && lives[1] > 0)
                        {
                            if (achievements[0].Contains(Achievement.GOLDSTAR) || achievements[1].Contains(Achievement.GOLDSTAR))
                            {
                                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.SLEEPING_BEAUTY);
                                SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.KOALA);
                            }
                        }
                    }
                    else
                    {
                        if (lives[0] > 0 && achievements[0].Contains(Achievement.GOLDSTAR))
                        {
                            SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.SLEEPING_BEAUTY);
                            SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.KOALA);
                        }
                    }
                    break;
                #endregion
                #region SPACE
                case ArcadeIndex.SPACE_BOSS:
                    // SPACE_BOSS rewards by difficulty. HARD without a game over unlocks DJINN.
                    // Each difficulty has its own award for finishing without lostALife, which
                    // PlayerFall sets.
                    switch (arcadeManager.difficulty)
                    {
                        case ArcadeDifficulty.HARD:
                            if (!arcadeManager.hadGameOver)
                            {
                                SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.DJINN);
                                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.FIRE_AND_FURY);
                            }
                            if (!arcadeManager.lostALife)
                            {
                                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.TOP_TEN_ANIME_BATTLES);
                            }
                            break;
                        case ArcadeDifficulty.NORMAL:
                            if (!arcadeManager.lostALife)
                            {
                                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.RISING_SUPERSTAR);
                            }
                            break;
                        case ArcadeDifficulty.EASY:
                            if (!arcadeManager.lostALife)
                            {
                                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.PROVING_GROUNDS);
                            }
                            break;
                    }
                    break;
                    #endregion
            }

            #region Unlock Characters

            // AIRHEART wins add to a counter on the ArcadeManager that lasts across matches. In
            // co-op both humans must be alive and either may hold it; solo needs player 1 alive
            // with it.
            if(arcadeManager.coopMode)
            {
                if(lives[0] > 0 && lives[1] > 0)
                {
                    if (achievements[0].Contains(Achievement.AIRHEART) || achievements[1].Contains(Achievement.AIRHEART))
                    {
                        arcadeManager.airHeartNmb++;
                    }
                }                  
            }
            else
            {
                if (lives[0] > 0 && achievements[0].Contains(Achievement.AIRHEART))
                {
                    arcadeManager.airHeartNmb++;
                }                
            }
            // The fourth counted win unlocks MOOSE. Since the test is ≥ 4, every later check
            // activates it again.
            if (arcadeManager.airHeartNmb >= 4)
            {
                Debug.Log("Unlock Moose");
                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.RED_BARON);
                SingletonScriptableObject<CharacterManager>.Instance.UnlockCharacter(CharaName.MOOSE);
            }

            #endregion
        }

        public override void InitTeamVersus()
        {
            // For the listed co-op modes only one couple is made, linking the two humans at spawn
            // child Player1, and the array's second entry stays null. Every other case uses the
            // base pairing.
            if(arcadeManager.coopMode)
            {
                if (arcadeManager.arcadeIndex == ArcadeIndex.SERENG_TARGET || arcadeManager.arcadeIndex == ArcadeIndex.STORM_TARGET || arcadeManager.arcadeIndex == ArcadeIndex.MECHANICA_CORRIDOR || arcadeManager.arcadeIndex == ArcadeIndex.CASINO_FFA || arcadeManager.arcadeIndex == ArcadeIndex.SPACE_VS_ARMY)
                {
                    couples = new GameObject[2];
                    couples[0] = Instantiate(couplePrefab);
                    couples[0].GetComponent<Couple>().chainSprite = chains[0];
                    couples[0].transform.position = spawn.transform.Find("Player" + 1).position;
                }
                else
                    base.InitTeamVersus();
            }
            else
                base.InitTeamVersus();
        }

        protected override bool CheckExitCondition()
        {
            // Co-op overrides. KITTY_1V1 and SCALES_1V1 end as soon as the number of living slots
            // is anything other than 3. CASINO_FFA ends when either human is at 0, or when both
            // enemy slots are. Other cases defer to the base rule.
            if(arcadeManager.coopMode)
            {
                switch(arcadeManager.arcadeIndex)
                {
                    case ArcadeIndex.KITTY_1V1:
                    case ArcadeIndex.SCALES_1V1:
                        return survivor != 3;
                    case ArcadeIndex.CASINO_FFA:
                        if (lives[0] == 0 || lives[1] == 0)
                            return true;
                        if (lives[2] == 0 && lives[3] == 0)
                            return true;
                        return false;
                    default:
                        break;
                }
            }
            return base.CheckExitCondition(); 
        }

        public override void CrowdShout(PlayerNumber killerPlayer, PlayerNumber otherPlayerNumber)
        {
            // Cheers for kills by player 1, or by player 2 in co-op. Any other killer draws boos.
            if (killerPlayer == PlayerNumber.P1 || (arcadeManager.coopMode && killerPlayer == PlayerNumber.P2))
            {                
                SoundManager.PlayOneShot(crowdYeahEvent, Vector3.zero);
            }
            else
            {
                SoundManager.PlayOneShot(crowdBooEvent, Vector3.zero);
            }
        }
    }
}
