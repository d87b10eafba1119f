/*
 * Drives the main menu. It collects the child MenuEntry components into a list indexed in
 * MainMenuEntry order and moves the highlight through them with stick, keys or mouse. On confirm
 * it routes to tutorial, arcade, local play, options or credits, or quits the application, and
 * holding cancel long enough loads the TitleScreen scene. Input arrives through MenuParent.Update,
 * which calls the Confirm, Cancel and Move overrides; this class's own Update adds the
 * hold-to-go-back timer and the mouse cursor. Becoming active resets the shared game data and the
 * arcade progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Utils;

namespace Splash
{
    public class MainMenuHandler : MenuParent
    {
        /// <summary>
        /// Values double as indices into entries, so the children under this transform must be in
        /// this order; LENGTH is the count and loop bound, not an entry.
        /// </summary>
        private enum MainMenuEntry
        {
            TUTORIAL,
            ARCADE,
            LOCAL,
            OPTIONS,
            CREDITS,
            QUIT,
            LENGTH
        }

        [SerializeField]
        private Sprite menuOptions;
        [SerializeField]
        private Sprite menuOptionsSelected;
        private MenuDataManager menuDataManager;
        [SerializeField]
        private MenuParent charaSelectMenu;
        [SerializeField]
        private MenuParent onlineMenu;

        private Chronometer arcadeMenuTimer = new Chronometer(-1, 3);
        /// <summary>
        /// Measures how long cancel has been held; BackToTitleScreen runs once Over reports true.
        /// </summary>
        [SerializeField]
        private Chronometer backTitleTimer = new Chronometer(-1, 3);
        private bool backTitle = false;
        private MainMenuEntry index = MainMenuEntry.LOCAL;
        private AsyncOperation async;

        [SerializeField]
        private MouseCursor mouseCursor;

        private List<MenuEntry> entries = new List<MenuEntry>();

        protected override void Start()
        {
            base.Start();
            menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();
            // Direct children only, in hierarchy order; children without a MenuEntry are skipped,
            // so they do not shift the indices.
            foreach (Transform child in transform)
            {
                if (child.GetComponent<MenuEntry>() != null)
                {
                    entries.Add(child.GetComponent<MenuEntry>());
                }
            }
        }

        protected override void Update()
        {
            if (isActive)
            {
                base.Update();

                // Hold detection: the first held frame arms backTitle and restarts the timer, and
                // later held frames advance it by the frame time. Releasing, or the menu being
                // inactive, disarms it and restarts it.
                if (Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.IS_PRESSED))
                {
                    if (backTitle)
                    {
                        backTitleTimer.Update(Time.deltaTime);
                        if (backTitleTimer.Over())
                        {
                            BackToTitleScreen();
                            backTitle = false;
                        }
                    }
                    else
                    {
                        backTitle = true;
                        backTitleTimer.Reset();
                    }
                }
                else
                {
                    backTitle = false;
                    backTitleTimer.Reset();
                }

                // The cursor appears only after the mouse moves while no transition runs, and once
                // visible it follows the mouse each time it moves.
                if (mouseCursor != null)
                {
                    if (!menuManager.transitioning && Singleton<SplashInputManager>.Instance.DidMouseMove())
                    {
                        if (!mouseCursor.gameObject.activeSelf)
                        {
                            mouseCursor.gameObject.SetActive(true);
                        }
                    }

                    if (mouseCursor.gameObject.activeSelf && Singleton<SplashInputManager>.Instance.DidMouseMove())
                    {
                        mouseCursor.transform.position = Singleton<SplashInputManager>.Instance.GetMousePos();

                        // Hit-tests the entries in order and highlights the first one under the
                        // cursor point that differs from the current index; staying over the
                        // current entry changes nothing. This needs at least six entries.
                        for (MainMenuEntry entryIndex = MainMenuEntry.TUTORIAL; entryIndex < MainMenuEntry.LENGTH; entryIndex++)
                        {
                            MenuEntry entry = entries[(int)entryIndex];
                            if (entry.Contains(mouseCursor.point))
                            {
                                if (entryIndex != index)
                                {
                                    entries[(int)index].UnSelect();
                                    entries[(int)entryIndex].Select();
                                    index = entryIndex;
                                    break;
                                }
                            }
                        }
                    }
                }

                
            }
            else
            {
                backTitle = false;
                backTitleTimer.Reset();
            }
        }

        /// <summary>
        /// Loads the title scene asynchronously and lets it activate as soon as it is ready.
        /// </summary>
        IEnumerator load()
        {
            async = SceneManager.LoadSceneAsync("TitleScreen");
            async.allowSceneActivation = true;
            yield return async;
        }

        /// <summary>
        /// Each activation, including the second SetActive that MenuManager makes at the end of a
        /// slide, clears GameData and restarts arcade progress; the ARCADE_MENU slot must hold an
        /// ArcadeScreenMenu for this cast.
        /// </summary>
        public override void SetActive()
        {
            base.SetActive();
            menuDataManager.ResetGameData();

            ((ArcadeScreenMenu)menuManager.GetMenu(MenuManager.StartingMenuIndex.ARCADE_MENU)).arcadeManager.Reset();
        }

        protected override void Confirm()
        {
            switch (index)
            {
                // SetLevel is called after MoveToMenu, on the level select that is sliding in.
                case MainMenuEntry.TUTORIAL:
                    LevelCursor lvl = (LevelCursor)menuManager.GetMenu(MenuManager.StartingMenuIndex.LEVEL_SELECT);
                    menuManager.MoveToMenu(lvl, MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.NONE);
                    lvl.SetLevel("Tutorial");
                    break;
                case MainMenuEntry.ARCADE:
                    // Arcade opens the difficulty menu only outside demo and expo mode, marking
                    // the game data as Arcade first.
                    if (!SingletonScriptableObject<GlobalConfig>.Instance.demoMode
                        && !SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
                    {
                        if (!menuManager.transitioning)
                        {
                            SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM);
                            SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.ARCADE_MODE);
                        }
                        menuDataManager.gameData.gameMode = GameMode.Arcade;
                        menuManager.MoveToMenu(menuManager.GetMenu(MenuManager.StartingMenuIndex.ARCADE_DIFFICULTY_MENU), MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.ARCADE);
                    }
                    // After a MoveToMenu that starts, transitioning is true, so this cancel sound
                    // is heard only when the arcade move did not start, for example in demo or
                    // expo mode.
                    if (!menuManager.transitioning)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CANCEL);
                    }
                    break;
                case MainMenuEntry.LOCAL:
                    // Sounds play only when no transition is running, the same condition under
                    // which MoveToMenu accepts the request.
                    if (!menuManager.transitioning)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM);

                        menuDataManager.gameData.gameMode = GameMode.Local;
                        // The versus mode is read through the character select menu's own
                        // MenuDataManager; both team modes use the same sound.
                        switch(((CharaSelectHandler)charaSelectMenu).menuDataManager.gameData.versusMode)
                        {
                            case VersusMode.Versus:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VERSUS);
                                break;
                            case VersusMode.TeamVersus:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.TEAMVERSUS);
                                break;
                            case VersusMode.UnlinkTeamVersus:
                                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.TEAMVERSUS);
                                break;
                        }
                    }
                    
                    // The top text defaults to NONE, so a versus mode outside these cases leaves
                    // the header unchanged.
                    TopText.TopTextContent TOCharacterSelect = TopText.TopTextContent.NONE;
                    switch(((CharaSelectHandler)charaSelectMenu).menuDataManager.gameData.versusMode)
                    {
                        case VersusMode.Versus:
                            TOCharacterSelect = TopText.TopTextContent.VERSUS;
                            break;
                        case VersusMode.TeamVersus:
                        case VersusMode.UnlinkTeamVersus:
                            TOCharacterSelect = TopText.TopTextContent.TEAMVERSUS;
                            break;
                    }
                    if (mouseCursor != null)
                    {
                        mouseCursor.gameObject.SetActive(false);
                    }
                    menuManager.MoveToMenu(charaSelectMenu, MenuManager.TransitionDir.RIGHT, TOCharacterSelect);
                    break;
                case MainMenuEntry.OPTIONS:
                    if (!menuManager.transitioning)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM);
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.OPTIONS);
                    }

                    menuManager.MoveToMenu(MenuManager.StartingMenuIndex.GLOBAL_OPTIONS, MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.OPTIONS);
                    break;
                case MainMenuEntry.CREDITS:
                    if (!menuManager.transitioning)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM);
                    }
                    menuManager.MoveToMenu(MenuManager.StartingMenuIndex.CREDITS, MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.NONE);
                    break;
                case MainMenuEntry.QUIT:
                    // In expo mode, quit does nothing.
                    if (!SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
                    {
                        Application.Quit();
                    }
                    break;
            }
        }

        void BackToTitleScreen()
        {
            if (!menuManager.transitioning)
            {
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CANCEL);
            }
            // The GameData object carries MenuDataManager, which marks it DontDestroyOnLoad, so it
            // is destroyed here to keep it from surviving the scene load.
            if(GameObject.Find("GameData"))
            {
                Destroy(GameObject.Find("GameData"));
            }
            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0f);
            StartCoroutine(load());
            // Deactivating stops Update from processing the still-held cancel button while the
            // scene loads.
            isActive = false;
        }

        /// <summary>
        /// Called on the press frame from base.Update, before the hold check in Update runs, so it
        /// only restarts the timer; leaving the menu requires holding the button.
        /// </summary>
        protected override void Cancel()
        {
            if (isActive)
            {
                backTitleTimer.Reset();
            }
        }

        protected override void MoveUp()
        {
            entries[(int)index].UnSelect();

            // Decrementing TUTORIAL gives -1, which this check wraps to QUIT.
            index--;
            if (index < 0)
            {
                index = MainMenuEntry.QUIT;
            }

            entries[(int)index].Select();
        }

        protected override void MoveDown()
        {
            entries[(int)index].UnSelect();

            // Going past QUIT reaches LENGTH and wraps to TUTORIAL.
            index++;
            if (index >= MainMenuEntry.LENGTH)
            {
                index = MainMenuEntry.TUTORIAL;
            }
            entries[(int)index].Select();
        }

        protected override void MenuButton()
        {

        }

        protected override void MoveLeft()
        {

        }

        protected override void MoveRight()
        {

        }
    }
}
