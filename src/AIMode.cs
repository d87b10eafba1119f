/*
 * Shows and stores the AI setting in the shared game data. Start loads gameData.aiMode as an
 * index, and each text refresh writes the index back through SetValue.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class AIMode : GameOptionItem
	{
		public AIMode ()
		{}

		protected override void Start()
		{
			base.Start();

			index = (int)menuDataManager.gameData.aiMode;
			
			SetNewText();
		}
		
		public override void SetValue()
		{
			Debug.Log("SET NEW VALUE AI");
			menuDataManager.gameData.aiMode = (AIModeType)index;
		}
		
		public override void SetNewText()
		{
			Debug.Log("SET NEW TEXT AI");
			base.SetNewText();
		}

		//the localizing
		public override void UpdateLanguage()
		{
			// The position in this list is cast straight to AIModeType, so the entries must keep
			// that enum's order; the last two entries are plain digits with no translation.
			values = new string[]{
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.all).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.none).ToUpper(),
				"1","2"
			};

			base.UpdateLanguage();
		}
	}
}
