/*
 * Drives the character-select screen. Each frame it lets idle controllers join as new players,
 * tracks the hold-to-go-back and hold-to-open-options gestures with their progress displays,
 * chains team partners together, counts ready players, and shows or hides the press-start
 * animation once enough are ready. Picks made through cursor presses are written into the
 * menuDataManager.gameData arrays, indexed by player number minus one. Podiums, cursors and
 * CharaSquare icons are kept in step with those arrays. Init numbers podiums and teams and runs
 * before SetActive's podium pass, and MenuButton only moves on to the level or arcade menu while
 * Update has set readyToStart.
 */
using UnityEngine;
using System.Linq;
using Spine.Unity;

namespace Splash
{
    public class CharaSelectHandler : MenuParent
    {
        /// <summary>
        /// Its period is set to the length of the Disappear animation before each reset. Once it
        /// runs out while readyToStart is false, Update hides the press-start object.
        /// </summary>
        protected Chronometer pressStartAnimTimer = new Chronometer(-1.0f, 0.0f);
        /// <summary>
        /// Length of the OPTIONS hold needed to open game options; its progress drives the
        /// m_LoadingX skin shown as a percentage.
        /// </summary>
        protected Chronometer loadingGameOptionsTimer = new Chronometer(-1.0f, 1.0f);
        /// <summary>
        /// Counts idle time in expo mode only. Every input handler resets it, and when it runs out
        /// Update starts the trailer.
        /// </summary>
        protected Chronometer inactiveTimer = new Chronometer(-1.0f, 30.0f);
        /// <summary>
        /// Length of the CANCEL hold needed to return to the main menu; Start raises its period
        /// from 1 to 3 seconds in expo mode.
        /// </summary>
        protected Chronometer expoBackButtonTimer = new Chronometer(-1.0f, 1.0f);

        public PlayerCursor[] cursors;
        [SerializeField]
        protected CharaSquare[] charaSquares = null;
        [SerializeField]
        protected Podium[] podiums = null;
        [SerializeField]
        protected MenuParent mainMenu = null;
        [SerializeField]
        protected SkeletonAnimation pressStartAnim = null;
        private TextMesh pressStartTextMesh = null;
        [SerializeField]
        protected GameOptionsHandler gameOptionsHandler = null;
        public LevelCursor levelHandler = null;

        [SerializeField]
        protected GameObject m_CouplePrefab = null;
        [SerializeField]
        protected Sprite[] m_ChainColor = null;
        /// <summary>
        /// Two slots; slot i links players[2i] and players[2i+1] under one couple object in team
        /// versus.
        /// </summary>
        protected GameObject[] couples = null;


        /// <summary>
        /// Four slots indexed by player number minus one. Empty slots are null and are skipped
        /// everywhere they are iterated.
        /// </summary>
        public MenuPlayerCharacter[] players;
        public MenuDataManager menuDataManager;

        [SerializeField]
        protected bool readyToStart = false;

        [SerializeField]
        protected GameOptionsButton gameOptionsButton;

        /// <summary>
        /// Recomputed every Update from gameData.playerReady and reused by MenuButton to size the
        /// match.
        /// </summary>
        protected int nmbPlayerReady;
        /// <summary>
        /// Derived in Update as aiMode's integer value minus one, or 4 when there is no AI, so that
        /// its sum with ready humans can reach the start thresholds.
        /// </summary>
        protected int aiNumber;


        [SerializeField]
        protected SkeletonAnimation m_LoadingX = null;

        /// <summary>
        /// True while OPTIONS is held; the loading bar only advances while it is set.
        /// </summary>
        protected bool loadingGameOption;
        [SerializeField]
        protected ExpoModeVideo videoHandler = null;

        /// <summary>
        /// True while CANCEL is held. It also keeps the press-start animation from appearing and
        /// withdraws it if already shown.
        /// </summary>
        protected bool expoBackButton = false;

        [SerializeField] private ArcadeManager arcadeManager = null;
        [SerializeField] private ArcadeScreenMenu arcadeMenu = null;

        [SerializeField] private BackButton backButton = null;

        /// <summary>
        /// The arrays are allocated here, so players and couples are empty until Start runs. Init
        /// then configures the screen, and the expo-mode period change is applied after Init.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            couples = new GameObject[2];
            players = new MenuPlayerCharacter[4];

            // Found by object name at start, which replaces any reference assigned in the
            // inspector.
            arcadeManager = GameObject.Find("ArcadeManager").GetComponent<ArcadeManager>();
            pressStartTextMesh = pressStartAnim.transform.Find("PressStartText").GetComponent<TextMesh>();

            Init();

            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                expoBackButtonTimer.period = 3.0f;
            }
        }

        /// <summary>
        /// Returns the screen to a blank state after leaving for the main menu: podiums go back to
        /// idle with instructions shown, player characters are destroyed, cursors lose their
        /// controller and squares lose their icons. RemovePlayerSelect with ALL drops one icon per
        /// square per call.
        /// </summary>
        public void Reset()
        {
            arcadeManager.Reset();
            arcadeMenu.Reset();

            foreach (Podium currentPodium in podiums)
            {
                currentPodium.SetUnready();

                currentPodium.SetInactive();
                currentPodium.podiumAnim.ResetAnimation(true);
                
                currentPodium.podiumAnim.AnimationName = "idle";
                currentPodium.transform.Find("Instructions").gameObject.SetActive(true);
            }

            foreach (MenuPlayerCharacter player in players)
            {
                if (player != null)
                {
                    // After Destroy the slot still holds the destroyed object, which Unity's null
                    // checks then report as null.
                    Destroy(player.gameObject);
                }
            }

            foreach(PlayerCursor cursor in cursors)
            {
                cursor.control = ControllerNumber.NONE;
            }

            foreach (CharaSquare currentSquare in charaSquares)
            {
                currentSquare.RemovePlayerSelect(PlayerNumber.ALL);
            }
        }

        public virtual void Init()
        {
            // Arcade hides the game-options button and Local shows it; any other mode leaves the
            // button as it was.
            switch (menuDataManager.gameData.gameMode)
            {
                case GameMode.Arcade:
                    gameOptionsButton.transform.gameObject.SetActive(false);
                    break;
                case GameMode.Local:
                    gameOptionsButton.transform.gameObject.SetActive(true);
                    break;
            }

            foreach (PlayerCursor cursor in cursors)
            {
                cursor.Init();
            }
            foreach (CharaSquare square in charaSquares)
            {
                square.Init();
            }
            foreach (MenuPlayerCharacter currentPlayer in players)
            {
                if (currentPlayer)
                {
                    currentPlayer.Init();
                }
            }

            // Podium i belongs to player i + 1. Team versus puts indices 0 and 1 in team 1 and
            // indices 2 and 3 in team 2 (i / 2 + 1). Free-for-all gives each player a team of
            // their own. Unlinked teams keep a stored nonzero team; otherwise only the podium gets
            // the paired default and gameData is left untouched.
            for (int i = 0; i < podiums.Length; ++i)
            {
                podiums[i].playerNumber = (PlayerNumber)i + 1;

                if (menuDataManager.gameData.versusMode == VersusMode.TeamVersus)
                {
                    podiums[i].teamNumber = i / 2 + 1;
                    SetTeamNumber((PlayerNumber)i + 1, i / 2 + 1);
                }
                else if (menuDataManager.gameData.versusMode == VersusMode.FFAVersus)
                {
                    podiums[i].teamNumber = i + 1;
                    SetTeamNumber((PlayerNumber)i + 1, i + 1);
                }
                else if (menuDataManager.gameData.versusMode == VersusMode.UnlinkTeamVersus)
                {

                    if (menuDataManager.gameData.teamNumber[i] != 0)
                    {
                        SetTeamNumber((PlayerNumber)i + 1, menuDataManager.gameData.teamNumber[i]);
                    }
                    else
                    {
                        podiums[i].teamNumber = i / 2 + 1;
                    }
                }

                    

                podiums[i].menu = this;
            }
            gameOptionsHandler.Init();

            // Restarting the idle countdown here means entering the screen does not carry over
            // time toward the expo trailer.
            inactiveTimer.Reset();

            if (Debug.isDebugBuild)
                Debug.Log("Stocks after Init: " + menuDataManager.gameData.stockNumber);
        }

        /// <summary>
        /// Writes the team into gameData and mirrors it on the podium and cursor at the same index.
        /// playerNumber minus one must be a valid index into all three arrays.
        /// </summary>
        public void SetTeamNumber(PlayerNumber playerNumber, int teamNumber)
        {
            menuDataManager.gameData.teamNumber[(int)playerNumber - 1] = teamNumber;

            podiums[(int)playerNumber - 1].SetTeamNumber(teamNumber);
            cursors[(int)playerNumber - 1].SetTeamNumber(teamNumber);
        }

        /// <summary>
        /// Freezes input on every player character and cursor while the menu is hidden; null
        /// entries are skipped.
        /// </summary>
        public override void SetInactive()
        {
            base.SetInactive();

            foreach (MenuPlayerCharacter currentPlayer in players)
            {
                if (currentPlayer != null)
                {
                    currentPlayer.isActive = false;
                }
            }

            foreach (PlayerCursor cursor in cursors)
            {
                if (cursor != null)
                {
                    cursor.isActive = false;
                }
            }
        }

        public override void SetActive()
        {
            base.SetActive();

            // During a menu transition only the base activation runs, so Init and the podium pass
            // are skipped.
            if (menuManager.transitioning)
                return;

            Init();

            foreach (MenuPlayerCharacter currentPlayer in players)
            {
                if (currentPlayer != null)
                {
                    currentPlayer.isActive = true;
                }
            }

            foreach (PlayerCursor cursor in cursors)
            {
                if (cursor != null)
                {
                    cursor.isActive = true;
                }
            }

            // Decides each podium's state from gameData. A slot that is not ready and has neither
            // a character nor random chosen, or is flagged AI, becomes an open podium. A ready
            // slot shows as ready. An unready slot that kept a human choice is set with
            // SetActive(false). Any other slot has its character cleared and goes inactive.
            for (int i = 0; i < podiums.Length; ++i)
            {
                if (menuDataManager.gameData.aiMode == AIModeType.NO_AI && (!menuDataManager.gameData.playerReady[i]))
                {
                    if ((menuDataManager.gameData.characters[i] == CharaName.NONE && menuDataManager.gameData.random[i] != true) || menuDataManager.gameData.ia[i])
                    {
                        podiums[i].SetActive(true);
                        continue;
                    }
                }

                // 4 - (1 + aiMode - 2) equals 4 minus aiNumber, so this selects the last aiNumber
                // podiums. For an aiMode whose integer is 3, aiNumber is 2 and indices 2 and 3 are
                // opened.
                if ((4 - (1 + (int)menuDataManager.gameData.aiMode - 2)) <= i &&
                    (!menuDataManager.gameData.playerReady[i]))
                {
                    if((menuDataManager.gameData.characters[i] == CharaName.NONE && menuDataManager.gameData.random[i] != true) || menuDataManager.gameData.ia[i])
                    {
                        podiums[i].SetActive(true);
                        continue;
                    }
                }

                if (menuDataManager.gameData.playerReady[i])
                {
                    podiums[i].SetReady((PlayerNumber)(i + 1));
                }
                else
                {
                    // A human choice that survived an unready is kept, and the podium is shown
                    // without the ready state.
                    if ((menuDataManager.gameData.characters[i] != CharaName.NONE || menuDataManager.gameData.random[i]) && !menuDataManager.gameData.ia[i])
                    {
                        podiums[i].SetActive(false);
                        continue;
                    }

                    menuDataManager.gameData.characters[i] = CharaName.NONE;
                    podiums[i].SetInactive();
                }
            }

            gameOptionsButton.UpdateCurrentMatchType(menuDataManager.gameData.matchMode);
        }

        protected virtual void SwitchToGameOption()
        {
            /** Sound: game options **/
            if(!menuManager.transitioning)
            {
                // Sounds only play when no transition is already running, so repeated calls during
                // a move stay silent.
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM, SoundManager.PlayerPitch.NONE);
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.GAMEOPTIONS, SoundManager.PlayerPitch.NONE);
            }

            // Characters and cursors stop taking input before the move down to the options menu.
            foreach (MenuPlayerCharacter currentPlayer in players)
            {
                if (currentPlayer != null)
                {
                    currentPlayer.isActive = false;
                }
            }

            foreach (PlayerCursor cursor in cursors)
            {
                if (cursor != null)
                {
                    cursor.isActive = false;
                }
            }

            menuManager.MoveToMenu(gameOptionsHandler, MenuManager.TransitionDir.DOWN, TopText.TopTextContent.GAMEOPTIONS);
        }

        protected virtual void GoBackToMainMenu()
        {
            menuManager.MoveToMenu(mainMenu, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.MAINMENU);
        }

        void PressStartAppear()
        {
            pressStartTextMesh.gameObject.SetActive(true);
        }

        void PressStartDisappear()
        {
            pressStartTextMesh.gameObject.SetActive(false);
        }

        protected override void Update()
        {
            base.Update();

            if (isActive && !menuManager.transitioning)
            {
                // Holding CANCEL fills the back bar. When the timer finishes, cursors are frozen,
                // the menu moves left to the main menu and Reset clears the session. The return
                // then skips the rest of this frame.
                if (expoBackButton)
                {
                    expoBackButtonTimer.Update(Time.deltaTime);
                    backButton.SetBarValue(expoBackButtonTimer.Current());
                    if (expoBackButtonTimer.Over())
                    {
                        foreach (PlayerCursor cursor in cursors)
                        {
                            if (cursor != null)
                            {
                                cursor.isActive = false;
                            }
                        }
                        expoBackButton = false;
                        backButton.SetInactive();
                        expoBackButtonTimer.Reset();
                        GoBackToMainMenu();
                        Reset();
                        return;
                    }
                }

                if (loadingGameOption)
                {
                    loadingGameOptionsTimer.Update(Time.deltaTime);
                    // Progress becomes a skin name rounded down to tens. A progress of 0.47 gives
                    // 47, then 40, which selects the "40 percent" skin.
                    int barValue = (int) (loadingGameOptionsTimer.Current() * 100);
                    m_LoadingX.skeleton.SetSkin((((barValue / 10) * 10).ToString()) + " percent");
                    // In Arcade the bar can fill, but game options never open.
                    if (loadingGameOptionsTimer.Over() && menuDataManager.gameData.gameMode != GameMode.Arcade)
                    {
                        SwitchToGameOption();
                        loadingGameOption = false;
                        m_LoadingX.skeleton.SetSkin("0 percent");
                        return;
                    }
                }

                // Slot i pairs players[2i] and players[2i+1]; for i = 1 that is players 2 and 3
                // with chain sprite m_ChainColor[1]. A couple is built once both partners exist
                // and destroyed when either is gone. Any survivor is first moved back under the
                // Cursors child so it is not destroyed along with its parent couple.
                if (menuDataManager.gameData.versusMode == VersusMode.TeamVersus)
                {
                    for (int i = 0; i < couples.Length; ++i)
                    {
                        if (players[i * 2] && players[i * 2 + 1] && !couples[i])
                        {
                            couples[i] = Instantiate(m_CouplePrefab);
                            couples[i].GetComponent<MenuCouple>().chainSprite = m_ChainColor[i];
                            couples[i].transform.parent = this.transform;
                            players[i * 2].transform.parent = couples[i].transform;
                            players[i * 2 + 1].transform.parent = couples[i].transform;
                        }
                        if (couples[i])
                        {
                            if (!players[i * 2] || !players[i * 2 + 1])
                            {
                                if (players[i * 2])
                                {
                                    players[i * 2].transform.parent = this.transform.Find("Cursors");
                                }
                                if (players[i * 2 + 1])
                                {
                                    players[i * 2 + 1].transform.parent = this.transform.Find("Cursors");
                                }
                                Destroy(couples[i]);
                            }
                        }
                    }
                }
                else if (menuDataManager.gameData.versusMode == VersusMode.FFAVersus)
                {
                    // Switching to free-for-all dissolves every existing couple the same way,
                    // returning its players to Cursors.
                    for (int i = 0; i < couples.Length; ++i)
                    {
                        if (couples[i])
                        {
                            if (players[i * 2])
                            {
                                players[i * 2].transform.parent = this.transform.Find("Cursors");
                            }
                            if (players[i * 2 + 1])
                            {
                                players[i * 2 + 1].transform.parent = this.transform.Find("Cursors");
                            }
                            Destroy(couples[i]);
                        }
                    }
                }
                // Holding CANCEL on any player starts the back timer once; releasing it cancels
                // the hold and hides the bar.
                if (Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.IS_PRESSED))
                {
                    if (!expoBackButton)
                    {
                        expoBackButton = true;
                        expoBackButtonTimer.Reset();
                        backButton.SetActive();
                    }
                }
                else
                {
                    expoBackButton = false;
                    backButton.SetInactive();
                }

                // The same hold pattern applies to OPTIONS, and releasing it resets the loading
                // skin to zero.
                if (Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.OPTIONS, SplashInputManager.ButtonStatus.IS_PRESSED))
                {
                    if (!loadingGameOption)
                    {
                        loadingGameOption = true;
                        loadingGameOptionsTimer.Reset();
                    }
                }
                else
                {
                    loadingGameOption = false;
                    if (m_LoadingX != null)
                    {
                        m_LoadingX.skeleton.SetSkin("0 percent");
                    }
                }

                // Controller assignment
                for (int i = -1; i < 5; i++)
                {
                    // Controller indices from -1 to 4 are polled, and any index that casts to NONE
                    // is skipped.
                    ControllerNumber controllerNumber = (ControllerNumber)i;

                    if (controllerNumber == ControllerNumber.NONE)
                        continue;

                    if (!Singleton<SplashInputManager>.Instance.IsControllerAssigned(controllerNumber))
                    {
                        // An unassigned controller joins on movement-stick input past deadZone, a
                        // CONFIRM press, or, for keyboard and mouse, a mouse move. The shoot stick
                        // is not checked for keyboard and mouse.
                        if (Singleton<SplashInputManager>.Instance.GetStickFromIndex(controllerNumber, SplashInputManager.StickType.MOVE).magnitude > deadZone
                            || (controllerNumber != ControllerNumber.KEYB_MOUSE && Singleton<SplashInputManager>.Instance.GetStickFromIndex(controllerNumber, SplashInputManager.StickType.SHOOT).magnitude > deadZone)
                            || Singleton<SplashInputManager>.Instance.GetButtonFromIndex(controllerNumber, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED)
                            || (controllerNumber == ControllerNumber.KEYB_MOUSE && Singleton<SplashInputManager>.Instance.DidMouseMove()))
                        {
                            PlayerNumber newPlayer = Singleton<SplashInputManager>.Instance.FindUnassignedPlayerNumber(GameMode.Local);
                            // Arcade admits only P1 and P2, so further controllers are ignored; a
                            // NONE result means no free slot.
                            if (menuDataManager.gameData.gameMode == GameMode.Arcade && newPlayer != PlayerNumber.P1 && newPlayer != PlayerNumber.P2)
                                continue;
                            if (newPlayer != PlayerNumber.NONE)
                            {
                                AssigningNewPlayer(newPlayer, controllerNumber);
                            }
                        }
                    }
                }

                // Counts ready slots among the four before deriving aiNumber from aiMode.
                nmbPlayerReady = 0;
                aiNumber = 0;
                for (int i = 0; i < 4; ++i)
                {
                    if (menuDataManager.gameData.playerReady[i])
                    {
                        nmbPlayerReady++;
                    }
                }

                aiNumber = (int)(menuDataManager.gameData.aiMode - 1);
                if (menuDataManager.gameData.aiMode == AIModeType.NO_AI)
                {
                    aiNumber = 4;
                }

                if (menuDataManager.gameData.gameMode != GameMode.Online)
                {
                    // Local play needs at least one ready human, and ready humans plus aiNumber
                    // must reach 2 for free-for-all and unlinked teams or 4 for team versus. With
                    // no AI, aiNumber is 4, so one ready player is enough. Arcade needs P1 alone
                    // ready or exactly two ready. Online never shows the prompt here.
                    if ((menuDataManager.gameData.gameMode == GameMode.Local
                            && ((menuDataManager.gameData.versusMode == VersusMode.FFAVersus
                                    && nmbPlayerReady >= 1
                                    && (nmbPlayerReady + aiNumber) >= 2)
                                || (menuDataManager.gameData.versusMode == VersusMode.TeamVersus
                                    && nmbPlayerReady >= 1
                                    && (nmbPlayerReady + aiNumber) >= 4)
                                || (menuDataManager.gameData.versusMode == VersusMode.UnlinkTeamVersus
                                    && nmbPlayerReady >= 1
                                    && (nmbPlayerReady + aiNumber) >= 2)
                               )
                        )
                        ||
                        (
                            (menuDataManager.gameData.gameMode == GameMode.Arcade
                                && nmbPlayerReady == 1
                                && menuDataManager.gameData.playerReady[0]) // Player 1 is mandatory
                            || (menuDataManager.gameData.gameMode == GameMode.Arcade
                                && nmbPlayerReady == 2)
                        )
                    )
                    {
                        /** Condition for this screen transition to appear: minimum 2 characters selected **/
                        if (!pressStartAnim.gameObject.activeSelf && !expoBackButton)
                        {
                            // The Appear animation plays once, and the text itself is revealed 0.3
                            // s later through Invoke of PressStartAppear.
                            readyToStart = true;

                            pressStartAnim.loop = false;
                            pressStartAnim.AnimationName = "Appear";
                            pressStartAnim.gameObject.SetActive(true);

                            Invoke("PressStartAppear", .3f);
                        }
                        else if (pressStartAnim.gameObject.activeSelf && expoBackButton)
                        {
                            // A back hold while the prompt is up withdraws it: Disappear plays for
                            // its own length and the text hides at once.
                            readyToStart = false;

                            pressStartAnimTimer.period = pressStartAnim.GetAnimDuration("Disappear");
                            pressStartAnim.AnimationName = "Disappear";

                            pressStartAnimTimer.Reset();
                            PressStartDisappear();
                        }
                    }
                    else if (readyToStart)
                    {
                        // The ready rule no longer holds after having been met, so the prompt is
                        // withdrawn the same way.
                        readyToStart = false;

                        pressStartAnimTimer.period = pressStartAnim.GetAnimDuration("Disappear");
                        pressStartAnim.AnimationName = "Disappear";

                        pressStartAnimTimer.Reset();
                        PressStartDisappear();
                    }

                    // Runs every frame. The object is only deactivated once the Disappear duration
                    // has elapsed and readiness was not regained.
                    pressStartAnimTimer.Update(Time.deltaTime);
                    if (pressStartAnimTimer.Over() && !readyToStart)
                    {
                        pressStartAnim.gameObject.SetActive(false);
                    }
                }
                
                
                if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
                {
                    // Only expo mode counts idle time. The trailer starts once the 30-second
                    // period is over, and input handlers reset the timer.
                    inactiveTimer.Update(Time.deltaTime);
                    if (inactiveTimer.Over())
                    {
                        videoHandler.PlayTrailer();
                    }
                }
            }
        }

        /// <summary>
        /// Binds the controller to the player slot in the input manager and registers the returned
        /// id with menuDataManager. It then gives the cursor at player number minus one that
        /// controller and shows it.
        /// </summary>
        protected virtual void AssigningNewPlayer(PlayerNumber newPlayer, ControllerNumber controlIndex)
        {
            if (Debug.isDebugBuild)
                Debug.Log("NEW PLAYER UNASSIGNED FOUND: " + newPlayer);

            SplashInputManager.ControllerID id = Singleton<SplashInputManager>.Instance.AssignController(newPlayer, controlIndex);
            menuDataManager.AssignNewPlayer(id, newPlayer);
            cursors[(int)newPlayer - 1].control = controlIndex;

            cursors[(int)newPlayer - 1].gameObject.SetActive(true);
        }

        /// <summary>
        /// Finds the first square that holds a character or is marked random, is not full and
        /// contains the press point. The choice is stored for the cursor's player, with random also
        /// setting the random flag. An icon is added, the podium is set ready and the player is
        /// flagged ready. A press outside every eligible square does nothing.
        /// </summary>
        public void CursorPress(Vector3 point, PlayerCursor cursor)
        {
            /** Sounds played in CharaSquare **/
            foreach (CharaSquare currentSquare in charaSquares)
            {
                if (currentSquare.charaName != CharaName.NONE || currentSquare.random)
                {
                    if (!currentSquare.isFull() && currentSquare.Contains(point))
                    {
                        menuDataManager.gameData.characters[(int)cursor.playerNumber - 1] = currentSquare.charaName;

                        if (currentSquare.random)
                        {
                            menuDataManager.gameData.random[(int)cursor.playerNumber - 1] = true;
                        }

                        currentSquare.AddPlayerSelect(cursor.playerNumber);

                        foreach (Podium currentPodium in podiums)
                        {
                            if (currentPodium.playerNumber == cursor.playerNumber)
                            {
                                currentPodium.SetActive(false);
                                break;
                            }
                        }

                        cursor.CharConfirmed();
                        podiums[(int)cursor.playerNumber - 1].SetReady(cursor.playerNumber);
                        SetPlayerReady(cursor.playerNumber);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds an icon for the player to each square whose name matches and whose random flag
        /// equals the player's stored flag. This restores a selection display without touching the
        /// ready state.
        /// </summary>
        public void SetCharaSquare(PlayerNumber playerNumber, CharaName charaName)
        {
            foreach (CharaSquare currentSquare in charaSquares)
            {
                if (currentSquare.charaName == charaName && currentSquare.random == menuDataManager.gameData.random[(int)playerNumber - 1])
                {
                    currentSquare.AddPlayerSelect(playerNumber);
                }
            }
        }

        public virtual void CharaSelect(CharaName charaName)
        {

        }

        public virtual void CharaUnselect()
        {

        }

        public virtual void SetPlayerReady(PlayerNumber playerNumber)
        {
            menuDataManager.gameData.playerReady[(int)playerNumber - 1] = true;
        }

        public bool GetPlayerReady(PlayerNumber playerNumber)
        {
            return menuDataManager.gameData.playerReady[(int)playerNumber - 1];
        }

        /// <summary>
        /// Only podiums whose GameObject is active and which belong to the player are unreadied,
        /// through the index overload.
        /// </summary>
        public virtual void SetPlayerUnready(PlayerNumber playerNumber)
        {
            /** Find podium **/
            for (int i = 0; i < podiums.Length; ++ i)
            {
                if (podiums[i] != null && podiums[i].gameObject.activeSelf == true
                    && podiums[i].playerNumber == playerNumber)
                {
                    SetPlayerUnready(i);
                }
            }
        }

        /// <summary>
        /// The podium index doubles as the gameData index, so both are cleared in step.
        /// </summary>
        public virtual void SetPlayerUnready(int podiumIndex)
        {
            menuDataManager.gameData.playerReady[podiumIndex] = false;

            podiums[podiumIndex].SetUnready();
        }

        /// <summary>
        /// Undoes a player's pick. It finds the player's podium index, which stays 0 if none
        /// matches, then repositions and shows the cursor and reopens or deactivates the podium by
        /// the AI rule. Finally it clears the character and random flag and removes the icon from
        /// the first square holding it.
        /// </summary>
        public void CharPlayerUnselect(PlayerNumber playerNumber, bool expo = false, bool toOrigin = false, Transform trans = null)
        {
            /** Re-enable active on CharaSelectCursor **/
            /** Reactivate podium with generic colour **/
            int index = 0;
            for(int i = 0; i < podiums.Length; i++)
            {
                if (podiums[i] != null && podiums[i].playerNumber == playerNumber)
                {
                    index = i;
                    break;
                }
            }

            if (trans != null)
            {
                cursors[index].transform.position = trans.position;
            }

            // Applied after trans, so toOrigin wins when both are given.
            if (toOrigin)
            {
                cursors[index].transform.position = cursors[index].originPos;
            }

            cursors[index].gameObject.SetActive(true);

            // Same split as SetActive: with no AI every podium reopens; otherwise only the last
            // aiNumber podiums reopen and the rest go inactive.
            if (menuDataManager.gameData.aiMode == AIModeType.NO_AI)
            {
                podiums[index].SetActive(true);
            }
            else if ((4 - (1 + (int)menuDataManager.gameData.aiMode - 2)) <= index)
            {
                podiums[index].SetActive(true);
            }
            else
            {
                podiums[index].SetInactive();
            }

            menuDataManager.gameData.characters[index] = CharaName.NONE;
            menuDataManager.gameData.random[index] = false;

            /** After char is unpicked, remove playerselect from charasquare **/
            foreach (CharaSquare currentSquare in charaSquares)
            {
                if (currentSquare.Contains(playerNumber))
                {
                    // With expo set, the cursor's unselect targets its origin position rather than
                    // the square it left.
                    if(expo)
                    {
                        cursors[index].CharUnselect(cursors[index].originPos);
                    }
                    else
                    {
                        cursors[index].CharUnselect(currentSquare.transform.position);
                    }  
                    currentSquare.RemovePlayerSelect(playerNumber);
                    break;
                }
            }
        }

        /// <summary>
        /// Any confirm counts as activity: the idle countdown restarts and, in expo mode, a running
        /// trailer stops. Cancel and the four Move handlers below do the same.
        /// </summary>
        protected override void Confirm()
        {
            inactiveTimer.Reset();

            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                videoHandler.StopTrailer();
            }
        }

        protected override void Cancel()
        {
            inactiveTimer.Reset();

            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                videoHandler.StopTrailer();
            }
        }

        protected override void MenuButton()
        {
            switch (menuDataManager.gameData.gameMode)
            {
                case GameMode.Local:
                case GameMode.Online:
                    if(readyToStart)
                    {
                        foreach (MenuPlayerCharacter currentPlayer in players)
                        {
                            if (currentPlayer != null)
                            {
                                currentPlayer.isActive = false;
                            }
                        }

                        foreach (PlayerCursor cursor in cursors)
                        {
                            if (cursor != null)
                            {
                                cursor.isActive = false;
                            }
                        }

                        // Match size is ready humans plus AI, capped at 4. With no AI and 2 ready,
                        // 2 + 4 = 6 becomes 4.
                        int nmbPlayer = nmbPlayerReady + aiNumber;
                        if (nmbPlayer > 4)
                            nmbPlayer = 4;

                        menuDataManager.playersNumber = nmbPlayer;

                        if(!menuManager.transitioning)
                        {
                            SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM, SoundManager.PlayerPitch.NONE);
                            SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.LEVELSELECT, SoundManager.PlayerPitch.NONE);
                        }
                            
                        menuManager.MoveToMenu(levelHandler, MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.NONE);
                    }

                    // The activity reset happens whether or not the screen advanced.
                    inactiveTimer.Reset();
                    if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
                    {
                        videoHandler.StopTrailer();
                    }
                    break;
                case GameMode.Arcade:
                    if (readyToStart)
                    {
                        // Co-op is turned on when both P1 and P2 are ready; otherwise coopMode
                        // keeps its previous value.
                        if (menuDataManager.gameData.playerReady[0] && menuDataManager.gameData.playerReady[1])
                        {
                            arcadeManager.coopMode = true;
                        }
                        menuManager.MoveToMenu(arcadeMenu, MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.NONE);
                    }
                    break;
            }
        }

        protected override void MoveDown()
        {
            inactiveTimer.Reset();
            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                videoHandler.StopTrailer();
            }
        }

        protected override void MoveLeft()
        {
            inactiveTimer.Reset();
            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                videoHandler.StopTrailer();
            }
        }

        protected override void MoveRight()
        {
            inactiveTimer.Reset();
            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                videoHandler.StopTrailer();
            }
        }

        protected override void MoveUp()
        {
            inactiveTimer.Reset();
            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                videoHandler.StopTrailer();
            }
        }

        /** Makes the TextMesh components in this menu appear **/
        public void ActivateTextMeshes()
        {
            // Passing true includes inactive children, so hidden text objects are found as well.
            Component[] childTextMesh = GetComponentsInChildren(typeof(TextMesh), true);
            foreach (Component currentComponent in childTextMesh)
            {
                currentComponent.gameObject.SetActive(true);
            }
        }

        /** Makes the TextMesh components in this menu disappear **/
        public void DeactivateTextMeshes()
        {
            Component[] childTextMesh = GetComponentsInChildren(typeof(TextMesh), true);
            foreach (Component currentComponent in childTextMesh)
            {
                currentComponent.gameObject.SetActive(false);
            }
        }
    }
}
