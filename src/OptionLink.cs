/*
 * Holds a target scene name, two sprites and a selection flag; Start and Update do nothing.
 */
using UnityEngine;

namespace Splash{
public class OptionLink : MonoBehaviour {
    public string nextScene;
    [SerializeField]
    private Sprite selected;
    [SerializeField]
    private Sprite unselected;
    public bool isSelected;

    private void Start () {}
	
    private void Update () {}
}
}
