/*
 * Music volume on a scale of 0 to 10, in tenths of full volume. Every redraw already sets the
 * volume, so each left or right step can be heard before SetValue runs.
 */
using UnityEngine;

namespace Splash{
public class MusicVolume : OptionItem {

    protected override void Start () {
        base.Start();
    }

    public override void Init(){
        index = Mathf.RoundToInt(SingletonScriptableObject<MusicManager>.Instance.maxVolume*10f);
        SetNewText();
    }

    public override void SetNewText(){
        SingletonScriptableObject<MusicManager>.Instance.SetVolume(index/10f);
        base.SetNewText();
    }

    public override void SetValue()
    {
        SingletonScriptableObject<MusicManager>.Instance.SetVolume(index/10f);
    }
}
}
