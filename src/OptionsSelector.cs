/*
 * Moves the selection through a column of OptionItems followed by an apply button. index runs from
 * 0 to options.Length, and the value options.Length stands for the apply button. currentOption
 * follows the selected item but is left unchanged while the button is selected. Left and right
 * only change the selected option's value, Confirm only acts on the button, and the mouse can
 * hover-select either.
 */
using UnityEngine;
using System.Linq;
using System;

namespace Splash{
public class OptionsSelector : MonoBehaviour {

    [SerializeField]
    private ApplyButton applyButton;
    public OptionItem[] options;
    public int index = 0;
    public bool isActive;

    private OptionItem currentOption;

    [SerializeField]
    private MouseCursor mouseCursor;

	// Use this for initialization
	private void Start () {
        // Starts on the first option, matching index 0.
        currentOption = options[0];
	}
	
	// Update is called once per frame
	private void Update () {
        if(isActive){
            if(mouseCursor!=null){
                    if(Singleton<SplashInputManager>.Instance.DidMouseMove() && !mouseCursor.gameObject.activeSelf)
                        mouseCursor.gameObject.SetActive(true);
                    if(mouseCursor.gameObject.activeSelf){
                            mouseCursor.transform.position = Singleton<SplashInputManager>.Instance.GetMousePos();
                            for(int i=0;i<options.Length;i++){
                                    if(options[i].Contains(mouseCursor.point) && i != index){
                                        // If the button held the selection, the button is
                                        // unselected instead of an option.
                                        if(index == options.Length){
                                            applyButton.UnSelect(false);
                                        }else{
                                            options[index].UnSelect(false);
                                        }
                                        options[i].Select(false);
                                        index = i;
                                        currentOption = options[index];
                                        break;
                                    }
                            }
                            // Hovering the button moves the selection past the last option.
                            if(applyButton.Contains(mouseCursor.point) && index != options.Length){
                                options[index].UnSelect(false);
                                index = options.Length;
                                applyButton.Select(false);
                            }
                    }
            }
        }
	}

    public void Confirm(){
        // Only the apply button reacts to Confirm; options change through left and right.
        if (index == options.Length)
            applyButton.ApplySettings ();
    }

    public void MoveDown(){
        // Moving down from the button wraps to the first option. With three options, 2 goes to 3
        // (the button), and 3 goes back to 0.
        if(index == options.Length){
            applyButton.UnSelect(false);
            index = 0;
        }else{
            currentOption.UnSelect(false);
            index++;
        }

        if(index == options.Length){
            applyButton.Select(false);
        }else{
            currentOption = options[index];
            currentOption.Select(false);
        }
    }

    public void MoveLeft(){
        // Left and right are ignored while the button is selected.
        if(index != options.Length){
            currentOption.MoveLeft ();
        }
    }

    public void MoveRight(){
        if(index != options.Length){
            currentOption.MoveRight();
        }
    }

    public void MoveUp(){
        // Moving up from the button goes to the last option, and moving up from the first option
        // wraps to the button.
        if(index == options.Length){
            applyButton.UnSelect(true);
            index = options.Length-1;
        }else{
            currentOption.UnSelect(false);
            index--;
            if(index == -1){
                index = options.Length;
            }
        }

        if(index == options.Length){
            applyButton.Select(false);
        }else{
            currentOption = options[index];
            currentOption.Select(false);
        }
    }

}
}
