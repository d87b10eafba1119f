/*
 * Runs the post-match choices of rematch, level select and character select. Their rows are this
 * object's children, indexed by the VictoryEntry value in index. VictoryManager forwards MoveUp,
 * MoveDown and Confirm here, and mouse hovering in Update selects rows the same way. SwitchToScene
 * hands the GameManager's game data to the MenuDataManager, destroys the GameManager object, sets
 * music parameters and moves the VictoryManager's menu manager to stage select or character
 * select. In expo mode, m_LevelSwitchTimer counts while the screen is active, is reset by any
 * move, and forces character select when it runs out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    public class VictoryOptions : MonoBehaviour
    {
        /// <summary>
        /// Expo idle countdown. MoveUp and MoveDown reset it, and Update advances it only in expo
        /// mode.
        /// </summary>
        public Chronometer m_LevelSwitchTimer = new Chronometer(30f, 30f);
        private GameManager gameManager;
        private MenuDataManager menuDataManager;
        private VictoryEntry index;
        private MenuEntry[] entries;
        public Sprite selected;
        public Sprite unselected;
        public List<AudioClip> titleTheme;
        public VictoryManager victoryManager;
        [SerializeField]
        private MouseCursor mouseCursor;

        private void Start()
        {
            // Both objects are looked up once, by name; the GameManager is the one left from the
            // finished match.
            if (GameObject.Find("GameManager") != null)
            {
                gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            }
            if (GameObject.Find("GameData") != null)
            {
                menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();
            }
            // One entry per child, in child order, so option rows must be ordered like
            // VictoryEntry.
            entries = new MenuEntry[transform.childCount];
            for (int index = 0; index < transform.childCount; ++index)
                entries[index] = transform.GetChild(index).GetComponent<MenuEntry>();
        }

        private void SwitchToScene(VictoryEntry switchIndex)
        {
            Debug.Log("Switching to Scene: " + switchIndex);
            // Assigned before the Destroy below, so the match settings stay reachable through
            // MenuDataManager.
            menuDataManager.gameData = gameManager.gameData;
            Debug.Log("Stocks: " + menuDataManager.gameData.stockNumber);
            // Player names come from GlobalConfig only when an object named GlobalConfig exists in
            // the scene.
            if (GameObject.Find("GlobalConfig") != null)
            {
                menuDataManager.availableNames = SingletonScriptableObject<GlobalConfig>.Instance.playerNames;
            }
            // Unity's Destroy takes effect at frame end, so the character select branch can still
            // read gameManager.gameData below.
            Destroy(gameManager.gameObject);
            switch (switchIndex)
            {
                case VictoryEntry.REMATCH:
                    // Every choice zeroes Transition Finish and Transition Victory. Rematch sets
                    // Transition Start to 0.5, and the other two set Transition Title.
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start", 0.5f);
                    // Rematch preselects the last stage before showing stage select; level select
                    // opens the same menu without SetLevel.
                    victoryManager.stageSelectMenu.SetLevel(menuDataManager.gameData.stage);
                    victoryManager.menuManager.MoveToMenu(victoryManager.stageSelectMenu, MenuManager.TransitionDir.DOWN, TopText.TopTextContent.NONE);
                    break;
                case VictoryEntry.LEVEL_SELECT:
                    SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.LEVELSELECT, SoundManager.PlayerPitch.NONE);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0.5f);
                    victoryManager.menuManager.MoveToMenu(victoryManager.stageSelectMenu, MenuManager.TransitionDir.DOWN, TopText.TopTextContent.NONE);
                    break;
                case VictoryEntry.CHARA_SELECT:
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0f);
                    SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0.5f);

                    // AI slots are cleared. Human slots with a fixed pick get their character and
                    // square rebuilt and keep their ready state. Random picks are cleared to NONE
                    // first, then rebuilt the same way. Empty human slots are left alone.
                    for (int i = 0; i < menuDataManager.gameData.characters.Length; i++)
                    {
                        if (menuDataManager.gameData.ia[i])
                        {
                            menuDataManager.gameData.characters[i] = CharaName.NONE;
                        }
                        else if (menuDataManager.gameData.characters[i] != CharaName.NONE && !menuDataManager.gameData.random[i])
                        {
                            victoryManager.charaSelectMenu.cursors[i].InstantiateCharaPlayer();
                            victoryManager.charaSelectMenu.SetCharaSquare((PlayerNumber)(i + 1), menuDataManager.gameData.characters[i]);
                            menuDataManager.gameData.playerReady[i] = gameManager.gameData.playerReady[i];
                        }
                        else if (menuDataManager.gameData.random[i])
                        {
                            menuDataManager.gameData.characters[i] = CharaName.NONE;
                            victoryManager.charaSelectMenu.cursors[i].InstantiateCharaPlayer();
                            victoryManager.charaSelectMenu.SetCharaSquare((PlayerNumber)(i + 1), menuDataManager.gameData.characters[i]);
                            menuDataManager.gameData.playerReady[i] = gameManager.gameData.playerReady[i];
                        }
                    }
                    // Init runs after every slot is set up, just before moving to character
                    // select.
                    victoryManager.charaSelectMenu.Init();
                    victoryManager.menuManager.MoveToMenu(victoryManager.charaSelectMenu, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.NONE);
                    break;
            }
        }

        public void MoveDown()
        {
            // Any navigation restarts the expo countdown.
            m_LevelSwitchTimer.Reset();
            this.entries[(int)this.index].UnSelect(true);
            this.index = (VictoryEntry)((int)this.index + 1);
            // Wraps by child count: with three children, 2 + 1 = 3 returns to REMATCH.
            if ((int)this.index >= this.transform.childCount)
                this.index = VictoryEntry.REMATCH;
            this.entries[(int)this.index].Select(true);
        }

        public void MoveUp()
        {
            m_LevelSwitchTimer.Reset();
            this.entries[(int)this.index].UnSelect(true);
            this.index = (VictoryEntry)((int)this.index - 1);
            // From the first row, -1 wraps to childCount - 1, the last row.
            if ((int)this.index < 0)
                this.index = (VictoryEntry)(this.transform.childCount - 1);
            this.entries[(int)this.index].Select(true);
        }

        public void Confirm()
        {
            Debug.Log("Switching to: " + this.index);
            this.SwitchToScene(this.index);
        }

        private void Update()
        {
            // Nothing runs while victoryManager.GetActive() is false, so the expo countdown pauses
            // too.
            if (!this.victoryManager.GetActive())
                return;
            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                m_LevelSwitchTimer.Update(Time.deltaTime);
                if (m_LevelSwitchTimer.Over())
                {
                    // Before forcing character select, the match data is set to no AI mode and
                    // plain versus, which SwitchToScene then hands to MenuDataManager.
                    this.gameManager.gameData.aiMode = AIModeType.NONE;
                    this.gameManager.gameData.versusMode = VersusMode.Versus;
                    this.SwitchToScene(VictoryEntry.CHARA_SELECT);
                }
            }
            if (mouseCursor != null)
            {
                if (Singleton<SplashInputManager>.Instance.DidMouseMove() && !mouseCursor.gameObject.activeSelf)
                {
                    mouseCursor.gameObject.SetActive(true);
                }
                if (mouseCursor.gameObject.activeSelf && Singleton<SplashInputManager>.Instance.DidMouseMove())
                {
                    mouseCursor.transform.position = Singleton<SplashInputManager>.Instance.GetMousePos();
                    // Hover checks only the first three rows. The first one containing the cursor
                    // that is not already selected takes the highlight.
                    for (VictoryEntry b = VictoryEntry.REMATCH; (int)b < 3; b++)
                    {
                        MenuEntry entry = entries[(int)b];
                        if (entry.Contains(mouseCursor.point) && b != index)
                        {
                            entries[(int)index].UnSelect(true);
                            entries[(int)b].Select(true);
                            index = b;
                            break;
                        }
                    }
                }
            }
        }
    }
}
