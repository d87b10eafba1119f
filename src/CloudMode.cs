/*
 * Two-choice selector for clouds, tied to gameData.cloudMode, where index 0 means on and index 1
 * means off.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class CloudMode : GameOptionItem
	{
		bool cloudMode = true;

		public CloudMode ()
		{}

		protected override void Start()
		{
			base.Start();

			// Runs after base.Start, which finds the MenuDataManager that this line reads.
			cloudMode = menuDataManager.gameData.cloudMode;

			if(cloudMode)
				index = 0;
			else
				index = 1;

			SetNewText();
		}
		
		public override void SetValue()
		{
			menuDataManager.gameData.cloudMode = cloudMode;
		}
		
		public override void SetNewText()
		{
			// This must come before base.SetNewText, because the base ends by calling SetValue,
			// which stores this field; in the other order the previous choice would be saved.
			cloudMode = (index == 0 ? true : false);

			base.SetNewText();
			
		}

		//the localizing
		public override void UpdateLanguage()
		{
			values = new string[]{
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.use).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.dont_use).ToUpper()
			};
			
			base.UpdateLanguage();
		}
	}
}
