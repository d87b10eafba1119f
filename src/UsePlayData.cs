/*
 * Two-state toggle in which index 1 means play data is used and 0 means it is not. Start reads the
 * flag from GlobalConfig once base setup is done. SetValue stores the flag, shows a loading widget
 * and starts a coroutine that writes the config.
 */
using UnityEngine;

namespace Splash{
using Splash;

public class UsePlayData : OptionItem
{
        protected override void Start()
        {
            base.Start();
            if (SingletonScriptableObject<GlobalConfig>.Instance.usePlayData)
                index = 1;
            else
                index = 0;
            SetNewText();
        }

        public override void SetValue()
        {
            SingletonScriptableObject<GlobalConfig>.Instance.usePlayData = index == 1;
            Singleton<LoadingWidget>.Instance.EnableLoading(TextCode.saving_data+"...");
            StartCoroutine(SingletonScriptableObject<GlobalConfig>.Instance.WriteCoroutine());
        }
}
}
