/*
 * Sound-effect volume on a scale of 0 to 10, in tenths. Init reads the static
 * SoundManager.maxVolume. Each left or right step plays the blast GUI sound after the redraw.
 * SetNewText has already set the new volume by then, so the player hears a sample at that level.
 */
using UnityEngine;

namespace Splash{
public class SoundVolume : OptionItem {

        protected override void Start()
        {
            base.Start();
        }

        public override void Init()
        {
            index = Mathf.RoundToInt(SoundManager.maxVolume*10f);
            SetNewText();
        }

        public override void MoveLeft()
        {
            base.MoveLeft();
            SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.BLAST, SoundManager.PlayerPitch.NONE);
        }

        public override void MoveRight()
        {
            base.MoveRight();
            SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.BLAST, SoundManager.PlayerPitch.NONE);
        }

        public override void SetNewText()
        {
            SingletonScriptableObject<SoundManager>.Instance.SetVolume(index / 10f);
            base.SetNewText();
        }

        public override void SetValue()
        {
            SingletonScriptableObject<SoundManager>.Instance.SetVolume(index / 10f);
        }
}
}
