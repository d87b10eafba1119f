/*
 * Top-level options menu that moves a highlight among its child entries and opens sub-pages. Start
 * collects each child's MenuEntry in hierarchy order, so child positions must line up with the
 * OptionsEntry values used to index them. Keyboard steps wrap at either end, and hovering the
 * mouse selects the entry under the cursor. Confirming graphics, audio or gameplay resets the
 * shared options page, tells it which section to show and moves down to it. Back and Cancel both
 * return left to the main menu.
 */
namespace Splash{
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

using Splash;


public class OptionsMenuHandler : MenuParent {

    #region Attributes
    private List<MenuEntry> entries;
    /// <summary>
    /// Starts at the enum's zero value and is cast to int to index entries.
    /// </summary>
    private OptionsEntry index;
    public Sprite menuOptions;
    public Sprite menuOptionsSelected;

    [SerializeField]
    private MenuParent mainMenu;
    [SerializeField]
    private GlobalOptionsHandler globalOptions;
    [SerializeField]
    private MouseCursor mouseCursor;
    #endregion

    #region MonoBehaviour
        protected override void Start()
        {
            base.Start();
            entries = new List<MenuEntry>();
            for (int i = 0; i < transform.childCount; i++)
            {
                entries.Add(transform.GetChild(i).GetComponent<MenuEntry>());
            }
        }

        protected override void Update()
        {
            // While inactive nothing runs, not even the base update.
            if (!isActive)
                return;

            base.Update();

            // The cursor is only shown after the mouse moves. Once visible it follows the pointer
            // and drives hover selection.
            if(mouseCursor!=null){
                    if(Singleton<SplashInputManager>.Instance.DidMouseMove() && !mouseCursor.gameObject.activeSelf)
                        mouseCursor.gameObject.SetActive(true);
                    if(mouseCursor.gameObject.activeSelf){
                            mouseCursor.transform.position = Singleton<SplashInputManager>.Instance.GetMousePos();
                            // Selects the first entry from GRAPHICS to BACK that holds the cursor
                            // point and is not already selected.
                            for(OptionsEntry i = OptionsEntry.GRAPHICS; i <= OptionsEntry.BACK; i++){
                                    if(entries[(int)i].Contains(mouseCursor.point) && i != index){
                                            entries[(int)index].UnSelect(true);
                                            entries[(int)i].Select(true);
                                            index = i;
                                            break;
                                    }
                            }
                    }
            }
        }
    #endregion

    #region Utils

        protected override void Confirm()
        {
            // Confirm is ignored during a menu transition, so the sounds below always play when
            // reached.
            if (menuManager.transitioning)
                return;

            switch (index)
            {
                case OptionsEntry.GRAPHICS:
                case OptionsEntry.AUDIO:
                case OptionsEntry.GAMEPLAY:
                    if (!menuManager.transitioning)
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM, SoundManager.PlayerPitch.NONE);
                    // The page is reset before its section index is set and the transition starts.
                    globalOptions.ResetOptions();
                    globalOptions.SetOptionIndex(index);
                    menuManager.MoveToMenu(globalOptions, MenuManager.TransitionDir.DOWN, TopText.TopTextContent.NONE);
                    break;
                case OptionsEntry.BACK:
                    if (!menuManager.transitioning)
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CANCEL, SoundManager.PlayerPitch.NONE);
                    menuManager.MoveToMenu(mainMenu, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.MAINMENU);
                    break;
                default:
                    break;
            }
        }

        protected override void Cancel()
        {
            if (!menuManager.transitioning)
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CANCEL, SoundManager.PlayerPitch.NONE);
            menuManager.MoveToMenu(mainMenu, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.MAINMENU);
        }

        protected override void MenuButton(){ 

        }

        protected override void MoveDown()
        {
            entries[(int)index].UnSelect(true);

            index++;

            // Wraps past the last child; with four children, index 3 steps to 4 and returns to
            // GRAPHICS.
            if ((int)index >= transform.childCount)
            {
                index = OptionsEntry.GRAPHICS;
            }

            entries[(int)index].Select(true);
        }

        protected override void MoveUp()
        {
            entries[(int)index].UnSelect(true);

            index--;

            // Stepping up from the first entry gives -1, which wraps to the last child.
            if (index < 0)
            {
                index = (OptionsEntry)(transform.childCount-1);
            }

            entries[(int)index].Select(true);
        }

        /// <summary>
        /// Left and right have no effect on this menu.
        /// </summary>
        protected override void MoveLeft()
        {
            
        }

        protected override void MoveRight()
        {
            
        }
    #endregion
}

}
