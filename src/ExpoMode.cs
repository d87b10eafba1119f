/*
 * Option item that toggles GlobalConfig's expo mode, with index 1 meaning on and 0 off: Start
 * reads the current flag and shows it, and SetValue writes the choice back, shows a saving
 * indicator, starts the config write coroutine and updates the expo-mode label.
 */
using UnityEngine;

namespace Splash
{
    public class ExpoMode : OptionItem
    {
        MenuDataManager gameData;
        protected override void Start()
        {
            base.Start();

            // SetValue depends on this lookup.
            gameData = GameObject.Find("GameData").GetComponent<MenuDataManager>();

            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                this.index = 1;
            }
            else
            {
                this.index = 0;
            }

            this.SetNewText();

        }

        public override void SetValue()
        {
            SingletonScriptableObject<GlobalConfig>.Instance.expoMode = (this.index == 1);
            Singleton<LoadingWidget>.Instance.EnableLoading(TextCode.saving_data + "...");
            StartCoroutine(SingletonScriptableObject<GlobalConfig>.Instance.WriteCoroutine());
            gameData.SetExpoModeView(SingletonScriptableObject<GlobalConfig>.Instance.expoMode);
        }
    }
}
