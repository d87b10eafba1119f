/*
 * Selects free-for-all or linked teams. It loads gameData.versusMode as an index at Start and
 * stores the cast index back whenever the text is refreshed.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class VersusModeOptions : GameOptionItem
	{
		public VersusModeOptions ()
		{}

		protected override void Start()
		{
			base.Start();

			selected = true;
			index = (int)menuDataManager.gameData.versusMode;
			
			SetNewText();

		}
		
		public override void SetValue()
		{
			menuDataManager.gameData.versusMode = (VersusMode)index;
		}
		
		public override void UpdateLanguage()
		{
			// The positions are cast to VersusMode, so this order must follow that enum.
			values = new string[]{
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.free_for_all).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.linked_team).ToUpper()
			};
			
			base.UpdateLanguage();
		}
	}
}
