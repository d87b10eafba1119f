/*
 * Base for a menu row that cycles through a fixed list of value strings. Start finds the "Value"
 * and "Text" child meshes before it calls Init, so subclasses can use valueText inside Init.
 * MoveLeft and MoveRight wrap index past either end and redraw, and subclasses apply the choice in
 * SetValue.
 */
using UnityEngine;

namespace Splash{
public abstract class OptionItem: MenuEntry {
    [SerializeField]
    protected string[] values;
    
    public int index = 0;

    protected TextMesh valueText;

    [SerializeField]
    protected TextMesh valueTextMesh;

    protected override void Start () {
        base.Start();
        valueText = transform.Find("Value").GetComponent<TextMesh>();
        buttonTextMesh = transform.Find("Text").GetComponent<TextMesh>();
        Init();
    }

    public virtual void Init(){
        if(buttonTextMesh != null)
           UpdateLanguage();
	}

    protected virtual void Update () {
		
	}

    public virtual void MoveLeft(){
        index--;
        // Wraps to the last entry; with three values, moving left from 0 gives 2.
        if(index <= -1){
            index = values.Length-1;
        }	
        SetNewText();
    }

    public virtual void MoveRight(){
        index++;
        if(index >= values.Length){
            index = 0;
        }
        SetNewText();
    }

    public virtual void SetNewText(){
        valueText.text= values[index];
        TextOutline.UpdateOutlines(valueText);
    }

    public abstract void SetValue();
}
}
