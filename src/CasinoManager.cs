/*
 * Runs the casino stage's slot machine. ActivateSlotMachine starts a 3-second spin, during which
 * Update cycles the text colour. When the spin ends, Update draws a weighted result and plays the
 * matching Spine win animation. Once the win animation's length has passed, Update applies the
 * effect: gifts, a random hazard, full super bars, a platform shuffle or nothing. It then turns
 * the spotlights off and re-arms slotPlatform. Hazards and the shuffle run later in Update through
 * their own Chronometer timers, so they keep going alongside new spins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using Splash;
using System;
using Spine.Unity;

namespace Splash
{
    public class CasinoManager : LevelGimmick
    {
        [Serializable]
        public struct PlatformPositions
        {
            public Vector3[] positions;
        }

        // Text related variables.
        public TextMesh slotText;
        /// <summary>
        /// LENGTH means no hazard has been drawn yet.
        /// </summary>
        HazardType hazard = HazardType.LENGTH;

        // Pipe
        public PipeManager pipeManager;
        /// <summary>
        /// The pipe, fireball and bomb timers start with their own settings and only begin counting
        /// down when Reset is called, which happens when a hazard is drawn.
        /// </summary>
        Chronometer pipeTimer = new Chronometer(-1, 5);

        // Fireball
        public Fireball fireballPrefab;
        public GameObject fireballBG;
        Chronometer fireballTimer = new Chronometer(-1, 5);

        // Bombs
        public BombWater bombWaterPrefab;
        Chronometer bombTimer = new Chronometer(-1, 4f);
        /// <summary>
        /// Interval between falling bombs while the bomb hazard lasts.
        /// </summary>
        Chronometer bombThrowTimer = new Chronometer(-1, 0.333f);

        SlotResult slotResult;
        /// <summary>
        /// Its period is set in Start to the length of the "win_prize" animation, and that length
        /// is used as the reveal delay for every result.
        /// </summary>
        Chronometer slotResultTimer = new Chronometer(-1, 0);
        bool waitingResult = false;
        public SkeletonAnimation slotMachine;
        public SlotPlatform slotPlatform;

        /// <summary>
        /// Colours that the slot text steps through every flashTimer period while spinning.
        /// </summary>
        Color[] m_FlashColorList = {
                    new Color(1.0f, 0.0f, 0.0f),
                    new Color(1.0f, 0.0f, 1.0f),
                    new Color(0.0f, 0.0f, 1.0f),
                    new Color(0.0f, 1.0f, 1.0f),
                    new Color(0.0f, 1.0f, 0.0f),
                    new Color(1.0f, 1.0f, 0.0f),
                };
        bool spinning = false;
        int color_index = 0;
        Chronometer flashTimer = new Chronometer(0.05f, 0.05f);
        Chronometer spinningTimer = new Chronometer(-1, 3f); // (period in seconds, not flashing time but slotmachines spinning time)
        /// <summary>
        /// Relative weights indexed by (int)SlotResult. They are not required to sum to 1, because
        /// the draw is scaled by their total.
        /// </summary>
        public float[] slotProbability = new float[]{0.25f, 0.25f, 0.125f, 0.25f, 0.125f};

        // Platforms
        float platformDisappearPeriod;
        /// <summary>
        /// Both periods are read from the first platform's animations. The shuffle logic in Update
        /// uses them to time the disappear and reappear phases.
        /// </summary>
        float platformReappearPeriod;
        Chronometer changingPlatformsTimer = new Chronometer(-1, 0.5f);
        bool changingPlatforms = false;
        /// <summary>
        /// The index into positions of the layout in use. It starts at 0, so the first shuffle
        /// never picks layout 0.
        /// </summary>
        int platformIndex = 0;
        public GameObject[] platforms;
        public GameObject spawnRoot;
        /// <summary>
        /// Each entry is one platform layout. Its positions array needs one point per platform,
        /// indexed like platforms and like spawnRoot's children.
        /// </summary>
        public List<PlatformPositions> positions = new List<PlatformPositions>();

        public SkeletonAnimation[] frontSpots;

        [EventRef]
        [SerializeField] string startSlotEvent = null;
        [EventRef]
        [SerializeField] string spinningSlotEvent = null;
        [EventRef]
        [SerializeField] string[] slotEvents = new string[4];

        protected override void Start()
        {
            base.Start();

            slotResultTimer.period = slotMachine.GetAnimDuration("win_prize");
            platformDisappearPeriod = platforms[0].GetComponent<SkeletonAnimation>().GetAnimDuration("disappear");
            platformReappearPeriod = platforms[0].GetComponent<SkeletonAnimation>().GetAnimDuration("reappear");

            // Colours exactly four platforms. In team versus they alternate between the first two
            // colours by index parity. Otherwise, a platform takes its player's team colour when
            // the team number is non-zero, with team numbers counted from 1.
            for (int i = 0; i < 4; i++)
            {
                if (gameManager.gameData.versusMode == VersusMode.TeamVersus)
                {
                    platforms[i].GetComponent<SkeletonAnimation>().skeleton.SetSkin(GameConst.newPlayerColor[i%2]);
                }
                else if(gameManager.gameData.teamNumber[i] != 0)
                {
                    platforms[i].GetComponent<SkeletonAnimation>().skeleton.SetSkin(GameConst.newPlayerColor[gameManager.gameData.teamNumber[i] - 1]);
                }
            }

            // With level gimmicks switched off, weight 1 becomes zero, so that result can never be
            // drawn.
            if(!gameManager.gameData.levelGimmick)
                slotProbability[1] = 0;

            slotText.text = TextLanguages.Instance.GetWord(TextCode.casino_ready_to_spin);
        }

        IEnumerator PlaySoundAfter(SlotResult slotResult, float time)
        {
            yield return new WaitForSeconds(time);
            PlaySound(slotResult);
            yield return null;
        }

        void PlaySound(SlotResult slotResult)
        {
            // LENGTH is used as a no-sound marker.
            if (slotResult == SlotResult.LENGTH)
                return;

            SoundManager.PlayOneShot(slotEvents[(int)slotResult], Vector3.zero, SoundManager.maxVolume);
        }

        void Update()
        {
            pipeTimer.Update(Time.deltaTime);
            if (pipeManager.gameObject.activeSelf)
            {
                // Current() is compared with 0.05 and 0.95 and multiplied by period in these
                // blocks, so it is treated as a fraction. In the first 5% of the pipe timer the
                // pipe scales down 0.3 toward 1, and in the last 5% it scales back up toward 1.3.
                if (pipeTimer.Current() < 0.05f)
                {
                    if (pipeManager.transform.localScale.x > 1f)
                    {
                        pipeManager.transform.localScale -= new Vector3(0.3f * Time.deltaTime / (pipeTimer.period * 0.05f), 0.3f * Time.deltaTime / (pipeTimer.period * 0.05f), 0);
                    }
                }

                if (pipeTimer.Current() > 0.95f)
                {
                    if (pipeManager.transform.localScale.x < 1.3f)
                    {
                        pipeManager.transform.localScale += new Vector3(0.3f * Time.deltaTime / (pipeTimer.period * 0.05f), 0.3f * Time.deltaTime / (pipeTimer.period * 0.05f), 0);
                    }
                }
            }

            bombTimer.Update(Time.deltaTime);
            // Bombs spawn only while the bomb timer is still running, which is 4 seconds after
            // Reset.
            if (!bombTimer.Over())
            {
                bombThrowTimer.Update(Time.deltaTime);
                if (bombThrowTimer.Over())
                {
                    BombWater bb = Instantiate(bombWaterPrefab);
                    // The x position is random within the camera's half-width minus a 2-unit
                    // margin on each side. Bombs spawn at height 5.4, and that height is raised by
                    // the camera's y when the camera has a MovingCamera.
                    bb.transform.position = new Vector3(UnityEngine.Random.Range(-UnityEngine.Camera.main.orthographicSize * UnityEngine.Camera.main.aspect + 2, UnityEngine.Camera.main.orthographicSize * UnityEngine.Camera.main.aspect - 2), 5.4f, 0);
                    if (UnityEngine.Camera.main.GetComponent<MovingCamera>() != null)
                    {
                        bb.transform.position += new Vector3(0, UnityEngine.Camera.main.transform.position.y, 0);
                    }

                    // The launch angle is within 15 degrees of -90.
                    bb.initAngle = UnityEngine.Random.Range(-105f, -75f);
                    bb.initSpeed = 4;
                    bb.fallingBomb = true;
                    bb.playerNumber = PlayerNumber.ALL;
                    bombThrowTimer.Reset();
                }
            }

            fireballTimer.Update(Time.deltaTime);
            if (!fireballTimer.Over())
            {
                // In the first 5% of the timer the backdrop rises 4 units to -5.4, clamped. In the
                // last 5% it sinks back to -9.4. With a period of 5, each slide takes 0.25 s.
                if (fireballTimer.Current() < 0.05f)
                {
                    if (fireballBG.transform.position.y < -5.4f)
                    {
                        fireballBG.transform.position += new Vector3(0, 4f * Time.deltaTime / (fireballTimer.period * 0.05f), 0);
                        if (fireballBG.transform.position.y > -5.4f)
                        {
                            fireballBG.transform.position = new Vector3(0, -5.4f, 0);
                        }
                    }
                }

                if (fireballTimer.Current() > 0.95f)
                {
                    if (fireballBG.transform.position.y + 4f > -5.4f)
                    {
                        fireballBG.transform.position -= new Vector3(0, 4f * Time.deltaTime / (fireballTimer.period * 0.05f), 0);
                        if (fireballBG.transform.position.y + 4f < -5.4f)
                        {
                            fireballBG.transform.position = new Vector3(0, -9.4f, 0);
                        }
                    }
                }
            }

            if(changingPlatforms)
            {
                changingPlatformsTimer.Update(Time.deltaTime);
                // Current() × period is used as elapsed time here. Checking for the "idle"
                // animation means the disappear animation is started only once.
                if (changingPlatformsTimer.Current() * changingPlatformsTimer.period < platformDisappearPeriod && platforms[0].GetComponent<SkeletonAnimation>().AnimationName == "idle")
                {
                    foreach(GameObject p in platforms)
                    {
                        p.GetComponent<SkeletonAnimation>().loop = false;
                        p.GetComponent<SkeletonAnimation>().AnimationName = "disappear";
                    }
                }

                // After the disappear animation, the platforms are hidden and moved in a single
                // frame. The activeSelf check keeps this to one pass, and setting the animation to
                // "reappear" below makes the phases run in order.
                if (changingPlatformsTimer.Current() * changingPlatformsTimer.period > platformDisappearPeriod && changingPlatformsTimer.time > platformReappearPeriod
                    && platforms[0].activeSelf)
                {
                    int newIndex;
                    // Picks a layout different from the current one, so positions needs at least
                    // two entries for this loop to end.
                    do
                    {
                        newIndex = UnityEngine.Random.Range(0, positions.Count);
                    } while (newIndex == platformIndex);
                    platformIndex = newIndex;

                    int i = 0;
                    foreach (GameObject p in platforms)
                    {
                        p.SetActive(false);
                        p.transform.parent.position = positions[newIndex].positions[i];
                        // Each platform's spawn point goes 1 unit above its new position.
                        spawnRoot.transform.GetChild(i).position = positions[newIndex].positions[i] + new Vector3(0, 1, 0);
                        i++;
                    }
                }

                // Brings the platforms back with their reappear animation once the time check
                // passes.
                if(changingPlatformsTimer.time < platformReappearPeriod && !platforms[0].activeSelf)
                {
                    foreach (GameObject p in platforms)
                    {
                        p.SetActive(true);
                        p.GetComponent<SkeletonAnimation>().loop = false;
                        p.GetComponent<SkeletonAnimation>().AnimationName = "reappear";
                    }

                    gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
                }

                // The shuffle ends with every platform active and idle. changingPlatforms is not
                // cleared here.
                if (changingPlatformsTimer.Over())
                {
                    foreach (GameObject p in platforms)
                    {
                        p.SetActive(true);
                        p.GetComponent<SkeletonAnimation>().loop = false;
                        p.GetComponent<SkeletonAnimation>().AnimationName = "idle";
                    }
                }
            }

            if (waitingResult)
            {
                // The text fallbacks below give a fixed word whenever the localised text is empty.
                slotMachine.loop = true;
                slotResultTimer.Update(Time.deltaTime);
                if (slotResultTimer.Over())
                {
                    waitingResult = false;

                    if (slotResult == SlotResult.BONUS)
                    {

                    	var slot_prizes_text = TextLanguages.Instance.GetWord(TextCode.casino_prizes);
    					if (string.IsNullOrEmpty(slot_prizes_text))
    					{
    						slot_prizes_text = "PRIZES";
    					}
    					slotText.text = slot_prizes_text;
    					TextOutline.UpdateOutlines(slotText);
                        slotMachine.AnimationName = "stop_prize";
                        foreach(GameObject player in gameManager.players)
                        {
                            // Null slots and players whose GhostPlayer is enabled are skipped,
                            // both here and for the super result.
                            if (player == null || player.GetComponent<GhostPlayer>().enabled)
                                continue;
                            player.GetComponent<PlayerItems>().Gift();
                        }
                    }
                    else if (slotResult == SlotResult.HAZARD)
                    {

                    	var slot_hazard_text = TextLanguages.Instance.GetWord(TextCode.casino_hazard);
    					if (string.IsNullOrEmpty(slot_hazard_text))
    					{
    						slot_hazard_text = "HAZARD";
    					}
    					slotText.text = slot_hazard_text;
    					TextOutline.UpdateOutlines(slotText);
                        slotMachine.AnimationName = "stop_hazard";
                        // The integer overload excludes the upper bound, so only the first three
                        // HazardType values can be drawn.
                        hazard = (HazardType)(UnityEngine.Random.Range(0, 3));
                        if (hazard == HazardType.FIREBALL)
                        {
                            fireballTimer.Reset();
                            for (int i = 0; i < 5; i++)
                            {
                                Fireball f = Instantiate(fireballPrefab);
                                // Five fireballs start at x = -4, -2, 0, 2 and 4 and at y = -7,
                                // each with a random sideways drift.
                                float posX = (i - 2) * 2;
                                f.transform.position = new Vector3(posX, -7f, 0.0f);
                                f.direction = f.direction.withX(UnityEngine.Random.Range(-0.5f, 0.5f));
                                float endY = -3.9f + UnityEngine.Random.Range(-0.5f, 0.5f);
                                // The amplitude is the distance from this object's y to a target
                                // height between -4.4 and -3.4.
                                f.amplitude = Mathf.Abs(transform.position.y - endY);
                            }
                        }
                        else if (hazard == HazardType.PIPE)
                        {
                            pipeTimer.Reset();
                            pipeManager.Splash();
                        }
                        else if (hazard == HazardType.BOMBS)
                        {
                            bombTimer.Reset();
                        }
                    }
                    else if (slotResult == SlotResult.PLATFORM)
                    {

                    	var slot_platform_text = TextLanguages.Instance.GetWord(TextCode.casino_platform);
    					if (string.IsNullOrEmpty(slot_platform_text))
    					{
    						slot_platform_text = "PLATFORM";
    					}
    					slotText.text = slot_platform_text;
    					TextOutline.UpdateOutlines(slotText);
                        slotMachine.AnimationName = "stop_platform";
                        // Starts the four-phase shuffle handled earlier in Update.
                        changingPlatforms = true;
                        changingPlatformsTimer.Reset();
                    }
                    else if (slotResult == SlotResult.SUPERBLASTPISTICUFFS)
                    {

                    	var slot_sbp_text = TextLanguages.Instance.GetWord(TextCode.casino_super);
    					if (string.IsNullOrEmpty(slot_sbp_text))
    					{
    						slot_sbp_text = "SUPER";
    					}
    					slotText.text = slot_sbp_text;
    					TextOutline.UpdateOutlines(slotText);
                        slotMachine.AnimationName = "stop_sbp";
                        foreach (GameObject player in gameManager.players)
                        {
                            if (player == null || player.GetComponent<GhostPlayer>().enabled)
                                continue;
                            // Fills the super bar completely, then calls CheckSuper on the
                            // SuperManager.
                            player.GetComponent<SuperManager>().m_SuperBar.barFill = 1f;
                            player.GetComponent<SuperManager>().CheckSuper();
                        }
                    }
                    else if (slotResult == SlotResult.NOWIN)
                    {
                    	var slot_win_text = TextLanguages.Instance.GetWord(TextCode.casino_nothing);
    					if (string.IsNullOrEmpty(slot_win_text))
    					{
    						slot_win_text = "NOTHING!";
    					}
    					slotText.text = slot_win_text;
    					TextOutline.UpdateOutlines(slotText);
                        slotMachine.AnimationName = "stop_nowin";
                    }

                    foreach(SkeletonAnimation s in frontSpots)
                    {
                        s.AnimationName = "off";
                    }
                    // Re-arms the platform so that another spin can be started.
                    slotPlatform.ActivateButton();
                }
            }

            if(spinning)
            {		
                flashTimer.Update(Time.deltaTime);
                if (flashTimer.Over())
                {
                    color_index++;
                    // Wraps the colour index with a modulo, so the colours cycle 0 to 5 and then
                    // back to 0.
                    color_index = color_index % (m_FlashColorList.Length);
                    slotText.color = m_FlashColorList[color_index];
                    flashTimer.Reset();
                }

                spinningTimer.Update(Time.deltaTime);
                if (spinningTimer.Over())
                {
                    slotText.color = UnityEngine.Color.white;
                    slotText.text = TextLanguages.Instance.GetWord(TextCode.casino_results_are);
                    TextOutline.UpdateOutlines(slotText);

                    float totalProbability = 0.0f;
                    foreach (float f in slotProbability)
                    {
                        totalProbability += f;
                    }

                    // A weighted draw. For example, with the default weights summing to 1 and a
                    // draw of 0.6, the cumulative bounds are 0.25, 0.5 and then 0.625, so index 2
                    // is chosen.
                    float resultProbability = UnityEngine.Random.Range(0, totalProbability);
                    for (int i = 0; i < slotProbability.Length; i++)
                    {
                        float sumCum = 0f;
                        for (int j = 0; j < i; j++)
                        {
                            sumCum += slotProbability[j];
                        }

                        if (resultProbability < (slotProbability[i] + sumCum))
                        {
                            slotResult = (SlotResult)i;
                            break;
                        }
                    }

                    // Stops looping so that the win animation plays once. slotResultTimer then
                    // waits for the same length of time before the result is applied.
                    slotMachine.loop = false;
                    slotResultTimer.Reset();
                    switch (slotResult)
                    {
                        case SlotResult.BONUS:
                            slotMachine.AnimationName = "win_prize";
                            break;
                        case SlotResult.HAZARD:
                            slotMachine.AnimationName = "win_hazard";
                            break;
                        case SlotResult.PLATFORM:
                            slotMachine.AnimationName = "win_platform";
                            break;
                        case SlotResult.SUPERBLASTPISTICUFFS:
                            slotMachine.AnimationName = "win_sbp";
                            break;
                        case SlotResult.NOWIN:
                            slotMachine.AnimationName = "win_nowin";
                            break;
                    }
                    // The result sound plays one second after the reveal starts.
                    StartCoroutine(PlaySoundAfter(slotResult, 1f));
                    waitingResult = true;
                    spinning = false;
                }
            }
        }

        /// <summary>
        /// Starts a spin and turns the front spotlights on. Spinning and spinningTimer drive the
        /// rest of the sequence from Update.
        /// </summary>
        public void ActivateSlotMachine()
        {
            SoundManager.PlayOneShot(startSlotEvent, transform.position, SoundManager.maxVolume);
            SoundManager.PlayOneShot(spinningSlotEvent, new Vector3(0, 0, 0), SoundManager.maxVolume);
            slotMachine.loop = true;
            slotMachine.AnimationName = "spinning";

            slotText.text = TextLanguages.Instance.GetWord(TextCode.casino_spinning);
            TextOutline.UpdateOutlines(slotText);
            spinning = true;
            spinningTimer.Reset();
            foreach (SkeletonAnimation s in frontSpots)
            {
                s.AnimationName = "on";
            }
        }
    }
}
