/*
 * Picks one of the engine's quality levels and labels each one with a translated word where one
 * exists. The labels come from consecutive text codes starting at TextCode.low, and an empty
 * translation falls back to the level's own QualitySettings name. SetValue applies the level and
 * starts a two-frame countdown, after which Update reads the level back through Init.
 */
using UnityEngine;
using System;

namespace Splash{
public class QualityOverall : OptionItem {
    private const int frameToChange = 2;
    private int frame = -1;

    protected override void Start () {
        base.Start();
    }

    protected override void Update () {
        base.Update();
        // A value of -1 means idle. Set to 2, the countdown reaches 0 on the second Update and
        // runs Init once, then drops to -1 and stops.
        if(frame >= 0){
            frame--;
            if(frame==0)
                Init();
        }
	}

    public override void UpdateLanguage(){
        base.UpdateLanguage();
        values = new string[QualitySettings.names.Length];
        for(int i=0;i<values.Length;i++){
            string currentText = SingletonScriptableObject<TextLanguages>.Instance.GetWord((TextCode)((int)TextCode.fastest + i)).ToUpper();
            if(string.IsNullOrEmpty(currentText)){
                values[i] = QualitySettings.names[i];
            }else{
                values[i] = currentText;
            }
        }
    }

    public override void Init(){
        index = QualitySettings.GetQualityLevel();
        UpdateLanguage();
        SetNewText();
    }

    public override void SetNewText(){
        valueText.text= values[index].ToUpper();
        TextOutline.UpdateOutlines(valueText);
    }

    public override void SetValue()
    {
        QualitySettings.SetQualityLevel(index);
        frame = frameToChange;
    }
}
}
