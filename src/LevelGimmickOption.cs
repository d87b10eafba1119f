/*
 * Two-choice selector for level hazards, tied to gameData.levelGimmick, where index 0 is on and 1
 * is off. The flag is rebuilt from the index on each refresh and then stored.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class LevelGimmickOption : GameOptionItem
	{
		bool levelGimmick = true;

		public LevelGimmickOption ()
		{}

		protected override void Start ()
		{
			base.Start ();

			levelGimmick = menuDataManager.gameData.levelGimmick;
			
			if (levelGimmick)
				index = 0;
			else
				index = 1;
			
			SetNewText ();
		}
		
		public override void SetValue ()
		{
			menuDataManager.gameData.levelGimmick = levelGimmick;
		}
		
		public override void SetNewText ()
		{
			// This is set before the base call, whose final SetValue stores the flag; in the other
			// order the stored value would lag one change behind.
			levelGimmick = (index == 0 ? true : false);
			
			base.SetNewText ();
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
