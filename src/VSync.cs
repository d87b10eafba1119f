/*
 * Sets QualitySettings.vSyncCount straight from the chosen index, 0, 1 or 2, with three translated
 * labels. After SetValue, a two-frame countdown runs Init again, which reads vSyncCount back and
 * shows it.
 */
using UnityEngine;
using System;

namespace Splash{
public class VSync : OptionItem {

    private const int frameToChange = 2;
    private int frame = -1;

    protected override void Start () {
        base.Start();
    }

    protected override void Update () {
        base.Update();
        if(frame >= 0){
            frame--;
            if(frame==0)
                Init();
        }
	}
    public override void Init(){
        index = QualitySettings.vSyncCount;
        SetNewText();
    }

    public override void SetValue()
    {
        QualitySettings.vSyncCount = index;
        frame = frameToChange;
    }

    public override void UpdateLanguage(){
        // The labels are rebuilt before the base call, so the shared update works on the new
        // values.
        values = new string[]{SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.notsync).ToUpper(), SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.blank1).ToUpper(), SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.blank2).ToUpper()};
        base.UpdateLanguage();
    }

}
}
