/*
 * Owns the menus and slides between them. MoveToMenu places the target one screen away from the
 * current menu and starts a timed transition. Update eases both menus across and, when the timer
 * is over, parks the old menu off screen, centres and activates the new one and sets the header.
 * Start hands itself to every menu and picks the first screen. While transitioning is true,
 * MenuParent skips input and MoveToMenu ignores requests.
 */
using UnityEngine;

namespace Splash
{
    public class MenuManager : MonoBehaviour
    {
        public enum TransitionDir { DOWN, UP, LEFT, RIGHT };
        /// <summary>
        /// Indices into menus, so the inspector array must follow this order; LENGTH is a count.
        /// </summary>
        public enum StartingMenuIndex
        {
            MAIN_MENU,
            GLOBAL_OPTIONS,
            OPTIONS,
            CHARA_SELECT,
            GAME_OPTIONS,
            LEVEL_SELECT,
            VICTORY_MANAGER,
            ARCADE_MENU,
            CREDITS,
            ARCADE_DIFFICULTY_MENU,
            CHARA_UNLOCK_SCREEN,
            LENGTH
        }

        /// <summary>
        /// Ordered to match TransitionDir, which is cast to index this array.
        /// </summary>
        public static Vector3[] directions = new Vector3[] {Vector3.down, Vector3.up, Vector3.left, Vector3.right};

        [SerializeField]
        private MenuParent[] menus;
        public MenuParent currentMenu;
        [SerializeField]
        private TopText topText;
        [SerializeField]
        private MenuParent toMenuTransition;

        public float deltaDist;

        /// <summary>
        /// Starts true, so no menu reads input and MoveToMenu refuses requests until the first
        /// transition's timer is over.
        /// </summary>
        public bool transitioning = true;

        private TransitionDir transitionDir = TransitionDir.RIGHT;
        private TopText.TopTextContent newTopText = TopText.TopTextContent.MAINMENU;
        private Chronometer transitionTimer = new Chronometer(0.5f, 0.5f);


        private void Start()
        {
            Physics2D.gravity = new Vector2(0f, -9.81f);
            foreach (MenuParent menu in menus)
            {
                menu.menuManager = this;
            }

            Singleton<LoadingWidget>.Instance.DisableLoading();

            // World width of the screen, e.g. orthographicSize 5 and aspect 16/9 give 2 × 5 × 16/9
            // ≈ 17.8.
            deltaDist = 2 * Camera.main.orthographicSize * Camera.main.aspect;

            // After an unlock, the unlock screen is set as both the current and the incoming menu,
            // starting at y -10.8 with a vertical slide; the end of the transition in Update snaps
            // it to the origin.
            if (SingletonScriptableObject<CharacterManager>.Instance.isCharaUnlocked)
            {
                CharaUnlockMenu unlockMenu = GetMenu(StartingMenuIndex.CHARA_UNLOCK_SCREEN) as CharaUnlockMenu;
                unlockMenu.UpdateCharacter(SingletonScriptableObject<CharacterManager>.Instance.charaUnlocked);
                toMenuTransition = unlockMenu;
                transitionDir = TransitionDir.DOWN;
                currentMenu = unlockMenu;
                deltaDist = 2 * Camera.main.orthographicSize;
                unlockMenu.originPos = new Vector3(0f, -10.8f, 0f);

                Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0f);
            }
            else
            {
                TranstionWithGameManager();
            }
        }


        /// <summary>
        /// Chooses the screen shown on return from a match, based on the component on the object
        /// named GameManager. A local match shows the victory screen and an arcade match the arcade
        /// screen. A tutorial destroys that object and resets game data, and anything else goes to
        /// the main menu. With transition false, it sets up the slide from below instead of calling
        /// MoveToMenu.
        /// </summary>
        public void TranstionWithGameManager(bool transition = false)
        {
            if (GameObject.Find("GameManager") != null && GameObject.Find("GameManager").GetComponent<LocalGameManager>() != null)
            {
                // menus[0] is MAIN_MENU and menus[6] is VICTORY_MANAGER in StartingMenuIndex.
                menus[0].SetInactive();

                VictoryManager victoryManager = menus[6].GetComponent<VictoryManager>();
                if (transition)
                {
                    MoveToMenu((MenuParent)victoryManager, TransitionDir.DOWN);
                } else
                {
                    toMenuTransition = victoryManager;
                    currentMenu = victoryManager;
                    transitionDir = TransitionDir.DOWN;
                    victoryManager.originPos = new Vector3(0f, -10.8f, 0f);
                    deltaDist = 2 * Camera.main.orthographicSize;
                }
                
                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0.5f);
                victoryManager.ManageVictory();
                Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0f);
            }

            // This check starts a separate chain, so a scene with a LocalGameManager also reaches
            // the final else below.
            if (GameObject.Find("GameManager") != null && GameObject.Find("GameManager").GetComponent<ArcadeGameManager>() != null)
            {
                menus[0].SetInactive();
                // menus[7] is ARCADE_MENU.
                ArcadeScreenMenu arcadeMenu = menus[7].GetComponent<ArcadeScreenMenu>();
                arcadeMenu.ManageArcade();

                if (arcadeMenu.charaCinematic != ArcadeScreenMenu.CharaCinematic.GAME_OVER)
                {
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0.5f);
                }

                if (transition)
                {
                    arcadeMenu.activated = false;
                    MoveToMenu((MenuParent)arcadeMenu, TransitionDir.DOWN);
                }
                else
                {
                    toMenuTransition = arcadeMenu;
                    currentMenu = arcadeMenu;
                    transitionDir = TransitionDir.DOWN;
                    deltaDist = 2 * Camera.main.orthographicSize;
                    arcadeMenu.originPos = new Vector3(0f, -10.8f, 0f);
                }

                Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0f);
            }
            else if (GameObject.Find("GameManager") != null && GameObject.Find("GameManager").GetComponent<TutorialGameManager>() != null)
            {
                Destroy(GameObject.Find("GameManager"));
                (GetMenu(StartingMenuIndex.CHARA_SELECT) as CharaSelectHandler).menuDataManager.ResetGameData();
                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0f);
                SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0.5f);
            }             
            else
            {
                // MoveToMenu ignores this while transitioning is still true.
                MoveToMenu(StartingMenuIndex.MAIN_MENU, TransitionDir.DOWN);
            }
        }

        private void Update()
        {
            // End of a transition: the old menu is moved off screen along the direction, and the
            // incoming one becomes current at the origin and gets SetActive again. The header
            // changes only if a text other than NONE was requested.
            if (transitioning && transitionTimer.Over())
            {
                transitioning = false;
                if (currentMenu != null)
                    currentMenu.transform.position = directions[(int)transitionDir].times(new Vector3(Camera.main.aspect * Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2));
                currentMenu = toMenuTransition;
                currentMenu.transform.position = Vector3.zero;
                currentMenu.SetActive();
                if (newTopText != TopText.TopTextContent.NONE)
                {
                    topText.SetText(newTopText);
                }
            }
            
            if (transitioning)
            {
                transitionTimer.Update(Time.deltaTime);
                // Ease term: at timer time 0 the sine is 1 and deltaMenu equals deltaDist, at half
                // a period it is deltaDist/2, and at a full period it is 0; both menus sit that
                // far from their originPos, against the transition direction.
                float deltaMenu = (Mathf.Sin((2*Mathf.PI/(2*transitionTimer.period)) * ((transitionTimer.period/2) + transitionTimer.time)) + 1) / 2 * deltaDist;

                if (currentMenu != null)
                    currentMenu.transform.position = currentMenu.originPos - directions[(int)transitionDir] * deltaMenu;

                toMenuTransition.transform.position = toMenuTransition.originPos - directions[(int)transitionDir] * deltaMenu;
            }
        }

        public MenuParent GetMenu(StartingMenuIndex menuIndex)
        {
            return menus[(int)menuIndex];
        }

        public void MoveToMenu(StartingMenuIndex menuIndex, TransitionDir dir, TopText.TopTextContent newTopText = TopText.TopTextContent.NONE)
        {
            MoveToMenu(menus[(int)menuIndex], dir, newTopText);
        }

        public void MoveToMenu(MenuParent toMenu, TransitionDir dir, TopText.TopTextContent newTopText = TopText.TopTextContent.NONE)
        {
            Debug.Log("Move To Menu: " + toMenu + " from " + currentMenu);
            // Requests made during a slide are dropped, not queued.
            if (transitioning)
                return;

            // The target's origin is the current position plus one screen width or height in dir,
            // and deltaDist is that same distance, so an offset of deltaDist puts the target where
            // the current menu was.
            currentMenu.originPos = currentMenu.transform.position;
            transitionDir = dir;
            switch (dir)
            {
                case TransitionDir.DOWN:
                    toMenu.originPos = currentMenu.transform.position + new Vector3(0, -2 * Camera.main.orthographicSize);
                    deltaDist = 2 * Camera.main.orthographicSize;
                    break;
                case TransitionDir.LEFT:
                    toMenu.originPos = currentMenu.transform.position + new Vector3(-2 * Camera.main.orthographicSize * Camera.main.aspect, 0);
                    deltaDist = 2 * Camera.main.orthographicSize * Camera.main.aspect;
                    break;
                case TransitionDir.RIGHT:
                    toMenu.originPos = currentMenu.transform.position + new Vector3(2 * Camera.main.orthographicSize * Camera.main.aspect, 0);
                    deltaDist = 2 * Camera.main.orthographicSize * Camera.main.aspect;
                    break;
                case TransitionDir.UP:
                    toMenu.originPos = currentMenu.transform.position + new Vector3(0, 2 * Camera.main.orthographicSize);
                    deltaDist = 2 * Camera.main.orthographicSize;
                    break;
            } 
            transitioning = true;
            transitionTimer.Reset();
            // The target is activated now, but it reads no input until transitioning clears, and
            // Update calls SetActive on it again at that point.
            currentMenu.SetInactive();
            toMenu.SetActive();
            toMenuTransition = toMenu;
            this.newTopText = newTopText;
        }

        /// <summary>
        /// Sets the header immediately, without a transition.
        /// </summary>
        public void SetTopText(TopText.TopTextContent content)
        {
            newTopText = content;
            topText.SetText(newTopText);
        }
    }
}
