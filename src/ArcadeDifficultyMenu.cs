/*
 * Drives the arcade difficulty screen with four child MenuEntry rows whose list positions must
 * match the ArcadeDifficultyEntry values, since index is cast to int to reach them. MoveUp,
 * MoveDown and mouse hovering in Update each unselect the current row before selecting the new one
 * and storing it in index. Confirm on a difficulty writes it to the ArcadeManager, sets team
 * versus in the shared game data and moves right to character select. Confirm on BACK, or Cancel,
 * moves left to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    public class ArcadeDifficultyMenu : MenuParent
    {
        [SerializeField]
        private CharaSelectHandler charaSelect;
        [SerializeField]
        private MainMenuHandler mainMenu;
        [SerializeField]
        private MouseCursor mouseCursor;
        /// <summary>
        /// Highlighted row. It starts at EASY, the default enum value, and is cast to int to index
        /// entries.
        /// </summary>
        private ArcadeDifficultyMenu.ArcadeDifficultyEntry index;
        private MenuDataManager menuDataManager;
        private ArcadeManager arcadeManager;
        /// <summary>
        /// Filled once in Start. Position 0 must be the EASY row and position 3 the BACK row.
        /// </summary>
        private List<MenuEntry> entries = new List<MenuEntry>();

        protected override void Start()
        {
            base.Start();
            this.menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();
            this.arcadeManager = ArcadeManager.instance;
            // Children without a MenuEntry are skipped, so entries follows the order of the
            // MenuEntry children only.
            foreach (Transform child in this.transform)
            {
                if (child.GetComponent<MenuEntry>() != null)
                {
                    this.entries.Add(child.GetComponent<MenuEntry>());
                }
            }
        }

        protected override void Cancel()
        {
            // Ignored while inactive or while a transition runs, so a second MoveToMenu is not
            // started mid-transition.
            if (!this.isActive || this.menuManager.transitioning)
                return;
            this.menuManager.MoveToMenu(this.mainMenu, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.MAINMENU);
        }

        protected override void Confirm()
        {
            if (!this.isActive)
                return;
            switch (this.index)
            {
                case ArcadeDifficultyMenu.ArcadeDifficultyEntry.EASY:
                case ArcadeDifficultyMenu.ArcadeDifficultyEntry.MEDIUM:
                case ArcadeDifficultyMenu.ArcadeDifficultyEntry.HARD:
                    // Only the sound is gated on the transition; the difficulty, mode and menu
                    // move below run either way.
                    if (!this.menuManager.transitioning)
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM, SoundManager.PlayerPitch.NONE);
                    // The cast keeps the numeric value, so EASY 0, MEDIUM 1 and HARD 2 become the
                    // ArcadeDifficulty members with those values.
                    this.arcadeManager.difficulty = (ArcadeDifficulty)this.index;
                    // The shared game data gets team versus, which character select then reads
                    // from MenuDataManager.
                    this.menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
                    this.menuManager.MoveToMenu(this.charaSelect, MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.NONE);
                    // The cursor is hidden on leaving. Update shows it again once the mouse moves
                    // while this menu is active.
                    if (mouseCursor != null)
                    {
                        mouseCursor.gameObject.SetActive(false);
                    }
                    break;
                case ArcadeDifficultyMenu.ArcadeDifficultyEntry.BACK:
                    if (this.menuManager.transitioning)
                        break;
                    this.menuManager.MoveToMenu(this.mainMenu, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.MAINMENU);
                    break;
            }
        }

        protected override void Update()
        {
            base.Update();
            if (!isActive)
                return;
            if (mouseCursor != null)
            {
                if (Singleton<SplashInputManager>.Instance.DidMouseMove() && !mouseCursor.gameObject.activeSelf)
                {
                    // Once shown here, the next check is also true in the same frame, so the
                    // cursor is placed at once.
                    mouseCursor.gameObject.SetActive(true);
                }
                if (mouseCursor.gameObject.activeSelf && Singleton<SplashInputManager>.Instance.DidMouseMove())
                {
                    mouseCursor.transform.position = Singleton<SplashInputManager>.Instance.GetMousePos();
                    // The first row containing the cursor point wins. Hovering the already
                    // selected row changes nothing.
                    for (ArcadeDifficultyMenu.ArcadeDifficultyEntry b = ArcadeDifficultyMenu.ArcadeDifficultyEntry.EASY; b < ArcadeDifficultyMenu.ArcadeDifficultyEntry.LENGTH; b++)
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

        protected override void MenuButton()
        {
        }

        protected override void MoveDown()
        {
            this.entries[(int)this.index].UnSelect(true);
            this.index = (ArcadeDifficultyEntry)((int)this.index + 1);
            // Wraps past the end: from BACK (3), 3 + 1 = 4 reaches the limit and the index returns
            // to EASY.
            if ((int)this.index >= 4)
                this.index = ArcadeDifficultyMenu.ArcadeDifficultyEntry.EASY;
            this.entries[(int)this.index].Select(true);
        }

        protected override void MoveLeft()
        {
        }

        protected override void MoveRight()
        {
        }

        protected override void MoveUp()
        {
            this.entries[(int)this.index].UnSelect(true);
            this.index = (ArcadeDifficultyEntry)((int)this.index - 1);
            // Wraps past the start: from EASY (0), 0 - 1 = -1 selects BACK.
            if ((int)this.index < 0)
                this.index = ArcadeDifficultyMenu.ArcadeDifficultyEntry.BACK;
            this.entries[(int)this.index].Select(true);
        }

        /// <summary>
        /// Order matters because the values index entries and map to difficulty levels. LENGTH
        /// bounds the hover loop.
        /// </summary>
        private enum ArcadeDifficultyEntry
        {
            EASY,
            MEDIUM,
            HARD,
            BACK,
            LENGTH,
        }
    }
}
