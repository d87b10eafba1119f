/*
 * Lists the resolutions the screen offers and applies the chosen one together with the paired
 * fullscreen option. Init labels each entry with its text up to the "@" and selects the entry that
 * matches the current screen size. SetValue uses fullscreen when fullscreen.index is 0, then
 * starts two-frame countdowns here and on fullscreen so both read the screen again. Update also
 * resyncs the camera aspect.
 */
using UnityEngine;
using System;

namespace Splash{
public class Resolution : OptionItem {
    [SerializeField]
    private Fullscreen fullscreen;

    private const int frameToChange = 2;
    private int frame = -1;

    protected override void Start(){
        base.Start();
        Init();
    }

    protected override void Update () {
        base.Update();
        if(! AspectUtility.IsSync())
            AspectUtility.SetCamera();
        if (frame >= 0)
        {
            frame--;
            if (frame == 0)
                Init();
        }
    }
	
    public override void Init(){
        values = new string[UnityEngine.Screen.resolutions.Length];
        for(int i=0;i<UnityEngine.Screen.resolutions.Length;i++){
            // If no entry matches the screen, index keeps its previous value.
            if(UnityEngine.Screen.resolutions[i].width == UnityEngine.Screen.width && UnityEngine.Screen.resolutions[i].height==UnityEngine.Screen.height)
                index = i;
            values[i] = UnityEngine.Screen.resolutions[i].ToString ().Substring (0, UnityEngine.Screen.resolutions[i].ToString ().IndexOf("@"));
        }
        SetNewText();
    }

    public override void SetValue()
    {
        UnityEngine.Screen.SetResolution(UnityEngine.Screen.resolutions[index].width, UnityEngine.Screen.resolutions[index].height, fullscreen.index == 0);
        frame = frameToChange;
        fullscreen.frame = frameToChange;
        SetNewText();
    }
}
}
