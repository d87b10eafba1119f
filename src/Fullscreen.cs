/*
 * Option item that shows whether the game runs fullscreen: Init maps Screen.fullScreen to index 0
 * (yes) or 1 (no), matching the word order UpdateLanguage builds, and Update can rerun Init after
 * a frame countdown.
 */
using UnityEngine;

namespace Splash
{
    public class Fullscreen : OptionItem
    {
        private const int frameToChange = 2;
        public int frame = -1;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            // Countdown: frame 2 becomes 1 on one Update, then 0 on the next, which calls Init,
            // and then it stops at -1; a value of 0 or -1 never calls Init.
            if(frame >= 0)
            {
                frame--;
                if(frame == 0)
                {
                    Init();
                }
            }
        }

        public override void Init()
        {
            if (Screen.fullScreen)
            {
                index = 0;
            }
            else
            {
                index = 1;
            }

            SetNewText();
        }

        public override void SetValue()
        {
        }

        public override void UpdateLanguage()
        {
            values = new string[2] { SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.yes).ToUpper(), SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.no).ToUpper() };
            base.UpdateLanguage();
        }
    }
}
