/*
 * Drives the level-select menu: the player steps through a row of level entries with left/right
 * input or the mouse, and the preview animator, name label and difficulty stars follow the
 * highlighted entry. Confirming stores the chosen stage in the shared game data and starts loading
 * that scene in the background. levelIndex is the one shared position; it indexes the levels list,
 * the name, text-code and difficulty tables and, for real stages, GameConst.sceneNames. Once async
 * is set, moves, confirm and cancel do nothing, and Update lets the scene activate after the
 * loading timer runs out and the load is nearly done.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Splash
{
    public class LevelCursor : MenuParent
    {
        /// <summary>
        /// Selectable entries in display order. An entry's position is its levelIndex, so it must
        /// line up with the name, text-code and difficulty tables below. In demo mode only the
        /// first four entries and the last one can be selected.
        /// </summary>
        public List<MenuEntry> levels;
        int levelIndex;
        /// <summary>
        /// Only passed to UpdateLevelName, which uses the string just to spot "Tutorial"; the label
        /// text itself comes from levelTextCodes.
        /// </summary>
        string[] levelNames = new string[]{
         "MT. KITTYMANJARO",
         "DIAMOND SCRAP ZONE",
         "SERENG-HOOTY",
         "MORPHING MANSION",
         "STORM TANGO",
         "TOMB OF MECHANICA",
         "DUEL OF SCALES",
         "GAMBLE RUMBLE",
         "TIC TOC HAVOC",
         "COSMIC CHAOS",
         "RANDOM"
        };
        /// <summary>
        /// Localized label for each index, read by UpdateLevelName with levelIndex.
        /// </summary>
        TextCode[] levelTextCodes = new TextCode[]{
         TextCode.mt_kittymanjaro,
         TextCode.diamond_scrap_zone,
         TextCode.sereng_hooty,
         TextCode.morphing_mansion,
         TextCode.storm_tango,
         TextCode.tomb_of_mechanica,
         TextCode.duel_of_scales,
         TextCode.gamble_rumble,
         TextCode.tic_toc_havoc,
         TextCode.cosmic_chaos,
         TextCode.random
        };

        /// <summary>
        /// Star count that HandleDifficulty shows for each index; -1 marks the random entry, which
        /// shows the Random marker instead of stars.
        /// </summary>
        private int[] sceneDifficulty = new int[]
        {
            1,
            1,
            2,
            2,
            2,
            3,
            3,
            3,
            3,
            3,
            -1
        };
        /// <summary>
        /// Set only by SetLevel for the tutorial, so Confirm stores "Tutorial" as the stage instead
        /// of a scene name picked by index.
        /// </summary>
        bool tutorial = false;
        /// <summary>
        /// True for a short span after each step; MoveLeft and MoveRight ignore input until Update
        /// sees transitionTimer run out, which throttles stepping.
        /// </summary>
        private bool transitioning;
        private Chronometer transitionTimer = new Chronometer(-1, 0.1f);
        /// <summary>
        /// Reset by Confirm. Scene activation waits until it is over, and while it runs past 0.1
        /// the loading text is shown.
        /// </summary>
        private Chronometer loadingTransitionTimer = new Chronometer(-1, 1);
        public SoundManager soundManager;
        MenuDataManager menuDataManager;
        public Animator screenLevel;
        public GameObject difficulty;
        [SerializeField]
        private CharaSelectHandler charaSelectHandler;

        /// <summary>
        /// Null until Confirm starts load; once set it blocks further moves, confirms and cancels.
        /// </summary>
        public AsyncOperation async;

        [SerializeField]
        GameObject topUi;
        [SerializeField]
        GameObject levelsParent;
        [SerializeField]
        TextMesh loadingText;
        [SerializeField]
        MouseCursor mouseCursor;

        protected override void Start()
        {
            levelIndex = 0;
            // Needs a scene object named GameData with a MenuDataManager; Confirm and Cancel read
            // and write its gameData.
            menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();

            // Demo mode dims entries from index 4 up to, but not including, the last one (indices
            // 4 to 9 with eleven entries); the navigation code skips the same range.
            if (SingletonScriptableObject<GlobalConfig>.Instance.demoMode)
            {
                for (int i = 4; i < levels.Count - 1; i++)
                {
                    levels[i].GetComponent<SpriteRenderer>().color = Color.white.withAlpha(0.3f);
                }
            }
        }

        public override void SetActive()
        {
            base.SetActive();
            // Refreshes the label for the current index each time the menu becomes active.
            UpdateLevelName(levelNames[levelIndex]);
        }

        public void StopLoading()
        {
        }

        /// <summary>
        /// Rebuilds the star row under difficulty so it shows sceneDifficulty[levelIndex] stars,
        /// reusing existing star children, deleting surplus copies or cloning the template child
        /// named "Star".
        /// </summary>
        void HandleDifficulty()
        {
            int numDifficulty = sceneDifficulty[levelIndex];

            // Random entry: only the Random marker is shown, and every child whose name contains
            // Star is hidden.
            if (numDifficulty == -1)
            {
                difficulty.transform.Find("Random").gameObject.SetActive(true);
                foreach (var item in difficulty.transform)
                {
                    if (((Transform)item).gameObject.name.Contains("Star"))
                        ((Transform)item).gameObject.SetActive(false);
                }

            }
            else
            {
                difficulty.transform.Find("Random").gameObject.SetActive(false);
                // Every star child is enabled and counted first, so difCount is the number of
                // stars present before adjusting.
                int difCount = 0;
                foreach (var item in difficulty.transform)
                {
                    if (((Transform)item).gameObject.name.Contains("Star"))
                    {
                        ((Transform)item).gameObject.SetActive(true);
                        difCount++;
                    }

                }

                // Too many stars: children are walked from the end, destroying copies but never
                // the template named exactly "Star", until the count matches. Destroy is deferred
                // to the end of the frame, so childCount and indices stay stable during the loop,
                // and difCount is decremented by hand.
                if (numDifficulty < difCount)
                {
                    for (int i = difficulty.transform.childCount - 1; i > 0; i--)
                    {
                        if (difficulty.transform.GetChild(i).gameObject.name.Contains("Star") && difficulty.transform.GetChild(i).gameObject.name != "Star")
                        {
                            Destroy(difficulty.transform.GetChild(i).gameObject);
                            difCount--;
                        }

                        if (difCount == numDifficulty)
                            break;
                    }
                }
                else if (numDifficulty > difCount)
                {
                    // Too few stars: the template is cloned once per missing star. Each clone sits
                    // one scaled sprite width further right per position; for example, going from
                    // 1 star to 3 places clones at 1 and 2 widths from the template.
                    GameObject star = difficulty.transform.Find("Star").gameObject;
                    for (int i = 0; i < numDifficulty - difCount; i++)
                    {
                        GameObject newStar = GameObject.Instantiate(star);
                        newStar.transform.position = star.transform.position + (star.GetComponent<SpriteRenderer>().sprite.bounds.size.x * star.transform.localScale.x) * new Vector3(difCount + i, 0, 0);
                        // Parenting after positioning keeps the world position just computed.
                        newStar.transform.parent = difficulty.transform;
                    }

                }
            }
        }

        /// <summary>
        /// Picks a level by scene name and confirms it straight away.
        /// </summary>
        public void SetLevel(string levelName)
        {
            if (Debug.isDebugBuild)
                Debug.Log("LEVEL MENU SET LEVEL: " + levelName);

            // Linear search of GameConst.sceneNames; a name that is not found leaves levelIndex
            // and the animator index unchanged.
            for (int i = 0; i < GameConst.sceneNames.Length; i++)
            {
                if (GameConst.sceneNames[i] == levelName)
                {
                    if (Debug.isDebugBuild)
                        Debug.Log("NEW INDEX: " + i);
                    levelIndex = i;
                    screenLevel.SetInteger("index", i);
                    break;
                }
            }

            // The tutorial reuses index 0 and the Kittymanjaro preview, and sets tutorial so
            // Confirm stores "Tutorial" as the stage.
            if (levelName == "Tutorial")
            {
                levelIndex = 0;
                screenLevel.SetInteger("index", 0);
                screenLevel.Play("Kittymanjaro".ToLower());
                tutorial = true;
            }
            else
            {
                // The animator must have a state named after the lowercased level name.
                screenLevel.Play(levelName.ToLower());
            }

            UpdateLevelName(levelName); 
            // Stars are hidden because the level is confirmed at once instead of browsed.
            difficulty.SetActive(false);

            Confirm();
        }

        /// <summary>
        /// Each frame: advance the timers, allow activation of a pending scene, show the loading
        /// text, run the base menu input, then handle mouse hover.
        /// </summary>
        protected override void Update()
        {
            if (isActive) Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0);

            loadingTransitionTimer.Update(Time.deltaTime);

            if (transitioning)
            {
                transitionTimer.Update(Time.deltaTime);
                if (transitionTimer.Over())
                {
                    transitioning = false;
                }
            }

            if (async != null)
            {
                // Unity holds a load started with allowSceneActivation false at progress 0.9, so
                // above 0.8 only activation is left; activation also waits for the loading timer
                // to run out.
                if (loadingTransitionTimer.Over() && async.progress > 0.8f) async.allowSceneActivation = true;
            }

            // Loading text appears once the timer has run past 0.1 but is not yet over.
            if (!loadingTransitionTimer.Over() && loadingTransitionTimer.Current() > 0.1f)
            {
                loadingText.gameObject.SetActive(true);
            }

            base.Update();

            // The mouse cursor appears on the first mouse movement and then follows the mouse.
            // Hovering an entry selects it through the same steps as MoveLeft and MoveRight, but
            // without their transitioning or async guard.
            if (isActive && mouseCursor != null) 
            {
                if (Singleton<SplashInputManager>.Instance.DidMouseMove() && !mouseCursor.gameObject.activeSelf)
                {
                    mouseCursor.gameObject.SetActive(true);
                }

                if (mouseCursor.gameObject.activeSelf)
                {
                    mouseCursor.transform.position = Singleton<SplashInputManager>.Instance.GetMousePos();
                    for (int i = 0; i < levels.Count; i++)
                    {
                        var charaBack = levels[i];

                        if (charaBack.Contains(mouseCursor.point))
                        {
                            // Hovering the current entry ends the scan; demo-locked entries are
                            // skipped and the scan moves on to the next one.
                            if (i == levelIndex) break;
                            else if (SingletonScriptableObject<GlobalConfig>.Instance.demoMode && i >= 4 && i != levels.Count - 1)
                                continue;

                            levels[levelIndex].UnSelect();
                            levelIndex = i;
                            screenLevel.SetInteger("index", levelIndex);

                            transitioning = true;
                            transitionTimer.Reset();

                            levels[levelIndex].Select();
                            UpdateLevelName(levelNames[levelIndex]);
                            HandleDifficulty();

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per load: with async set, later confirms do nothing.
        /// </summary>
        protected override void Confirm()
        {
            if (async == null)
            {

                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0);
                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start", 0.5f);
                if (Debug.isDebugBuild)
                    Debug.Log("CONFIRM LEVEL MENU: " + levelIndex);
                // Normal stages store the scene name at levelIndex and the tutorial stores
                // "Tutorial". An index one past the last scene name is the random entry; any other
                // index leaves the stored stage as it was.
                if (levelIndex >= 0 && levelIndex < GameConst.sceneNames.Length && !tutorial)
                {
                    menuDataManager.gameData.stage = GameConst.sceneNames[levelIndex];
                }
                else if (tutorial)
                {
                    menuDataManager.gameData.stage = "Tutorial";
                }
                else if (levelIndex == GameConst.sceneNames.Length)
                {
                    if (SingletonScriptableObject<GlobalConfig>.Instance.demoMode)
                    {
                        // Random.Range with int bounds excludes the upper bound, so demo mode
                        // picks from scenes 0 to 3 and full mode from every scene name.
                        menuDataManager.gameData.stage = GameConst.sceneNames[UnityEngine.Random.Range(0, 4)];
                    }
                    else
                    {
                        menuDataManager.gameData.stage = GameConst.sceneNames[UnityEngine.Random.Range(0, GameConst.sceneNames.Length)];
                    }
                }

                // Moves the top UI up and the level row down by 4 units each; nothing in this
                // class moves them back.
                topUi.transform.position += Vector3.up * 4;
                levelsParent.transform.position += Vector3.down * 4;

                // Restarts the wait that Update checks before showing the loading text and
                // activating the scene.
                loadingTransitionTimer.Reset();
                StartCoroutine(load());
            }
        }

        /// <summary>
        /// Loads the stored stage in the background; activation is held back so Update decides when
        /// the new scene takes over.
        /// </summary>
        IEnumerator load()
        {
            async = SceneManager.LoadSceneAsync(menuDataManager.gameData.stage);
            async.allowSceneActivation = false;

            yield return async;
        }

        public void BackToCharaSelect()
        {
            Cancel();
        }

        /// <summary>
        /// Goes back to character select unless a scene load has started. Before switching, each
        /// player slot is put back into a state the character-select screen can show.
        /// </summary>
        protected override void Cancel()
        {
            if (async == null)
            {

                for (int i = 0; i < menuDataManager.gameData.characters.Length; i++)
                {
                    // AI slots are marked random.
                    if (menuDataManager.gameData.ia[i])
                    {
                        menuDataManager.gameData.random[i] = true;
                    }
                    else if (menuDataManager.gameData.characters[i] != CharaName.NONE && !menuDataManager.gameData.random[i])
                    {
                        // Human slot with a fixed character: if its character-select player object
                        // is gone, it is recreated and its square restored with the stored
                        // character.
                        if (charaSelectHandler.players[i] == null)
                        {
                            charaSelectHandler.cursors[i].InstantiateCharaPlayer();
                            charaSelectHandler.SetCharaSquare((PlayerNumber)(i + 1), menuDataManager.gameData.characters[i]);
                        }
                    }
                    else if (menuDataManager.gameData.random[i])
                    {
                        // Random human slot: the stored character is cleared to NONE before the
                        // square is restored, so the slot shows no fixed pick.
                        menuDataManager.gameData.characters[i] = CharaName.NONE;
                        if (charaSelectHandler.players[i] == null)
                        {
                            charaSelectHandler.cursors[i].InstantiateCharaPlayer();
                            charaSelectHandler.SetCharaSquare((PlayerNumber)(i + 1), menuDataManager.gameData.characters[i]);
                        }
                    }
                }

                if (mouseCursor != null)
                {
                    mouseCursor.gameObject.SetActive(false);
                }
                charaSelectHandler.Init();
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CANCEL, SoundManager.PlayerPitch.NONE);
                // The soundManager field only gates the extra mode sound; both sounds play through
                // the SoundManager singleton.
                if (soundManager != null)
                {
                    if (menuDataManager.gameData.versusMode == VersusMode.Versus)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VERSUS, SoundManager.PlayerPitch.NONE);
                    }
                    else if (menuDataManager.gameData.versusMode == VersusMode.TeamVersus)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.TEAMVERSUS, SoundManager.PlayerPitch.NONE);
                    }
                }
                // Switching last means the character-select menu is initialized and restored
                // before it becomes active.
                menuManager.MoveToMenu(charaSelectHandler, MenuManager.TransitionDir.LEFT);
            }
        }

        protected override void MenuButton()
        {

        }

        /// <summary>
        /// Vertical input does nothing on this menu.
        /// </summary>
        protected override void MoveDown()
        {
        }

        protected override void MoveUp()
        {
        }

        /// <summary>
        /// Steps right with wrap-around; ignored while a step is still settling or a load is
        /// running.
        /// </summary>
        protected override void MoveRight()
        {
            if (transitioning || async != null)
                return;

            levels[levelIndex].UnSelect();
            levelIndex++;
            // Stepping past the last entry wraps to 0. In demo mode, landing on index 4 jumps to
            // the last entry and skips the locked ones; with eleven entries that is 3 to 10.
            if (levelIndex == levels.Count)
            {
                levelIndex = 0;
            }

            else if (SingletonScriptableObject<GlobalConfig>.Instance.demoMode && levelIndex == 4)
            {
                levelIndex = levels.Count - 1;
            }

            // Same order as MoveLeft and mouse hover: unselect the old entry, change the index,
            // update the animator, restart the throttle, select the new entry, then refresh the
            // label and stars.
            screenLevel.SetInteger("index", levelIndex);

            transitioning = true;
            transitionTimer.Reset();

            levels[levelIndex].Select();
            UpdateLevelName(levelNames[levelIndex]);
            HandleDifficulty();
        }

        protected override void MoveLeft()
        {
            if (transitioning || async != null)
                return;

            levels[levelIndex].UnSelect();
            levelIndex--;
            // Stepping left from 0 wraps to the last entry.
            if (levelIndex == -1)
            {
                levelIndex = levels.Count - 1;
            }
            // In demo mode, arriving on the second-to-last entry jumps to index 3; with eleven
            // entries, a step left from 10 goes to 3.
            if (SingletonScriptableObject<GlobalConfig>.Instance.demoMode && levelIndex == levels.Count - 2)
            {
                levelIndex = 3;
            }

            screenLevel.SetInteger("index", levelIndex);
            transitioning = true;
            transitionTimer.Reset();

            levels[levelIndex].Select();
            UpdateLevelName(levelNames[levelIndex]);
            HandleDifficulty();
        }

        /// <summary>
        /// Sets the LevelName text under the first child from levelTextCodes at levelIndex, so
        /// levelIndex must be updated first; the argument only matters when it is "Tutorial".
        /// </summary>
        void UpdateLevelName(string levelName)
        {
            TextMesh textlLevelname = transform.GetChild(0).Find("LevelName").GetComponent<TextMesh>();
            textlLevelname.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(levelTextCodes[levelIndex]);
            if (levelName == "Tutorial")
            {
                textlLevelname.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.tutorial).ToUpper();
            }
            // Outlines are rebuilt after each text change so they match the new text.
            TextOutline.UpdateOutlines(textlLevelname);
        }
    }
}
