/*
 * Menu option that cycles the AI difficulty through easy, medium and hard. Start loads the stored
 * aiDifficulty into index, and SetValue writes index back.
 */
using UnityEngine;

namespace Splash
{
    public class AIDifficultyItem : GameOptionItem {
    	protected override void Start()
    	{
    		base.Start();
            index = (int)menuDataManager.gameData.aiDifficulty;
            SetNewText();
        }

        public override void SetValue()
        {
            Debug.Log("SET NEW VALUE AI");
    		menuDataManager.gameData.aiDifficulty = (AIDifficulty) index;
    	}

    	public override void SetNewText()
    	{
            Debug.Log("SET NEW TEXT AI");
            base.SetNewText();
        }

    	public override void UpdateLanguage()
    	{
            // The order must follow the AIDifficulty values, because SetValue casts index
            // directly.
            values = new string[]
            {
                SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.easy).ToUpper(),
                SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.medium).ToUpper(),
                SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.hard).ToUpper()
            };
    		base.UpdateLanguage();
    	}
    }
}
