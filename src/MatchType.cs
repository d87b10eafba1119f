/*
 * Selects stocks or time as the match mode, stores it in gameData.matchMode, and makes the linked
 * MatchValue reload its count and label for the new mode.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class MatchType : GameOptionItem
	{
		[SerializeField] private MatchValue matchValue;

		public MatchType ()
		{}

		protected override void Start()
		{
			base.Start();

			selected = true;
			index = (int)menuDataManager.gameData.matchMode;
			
			SetNewText();

		}

		public override void SetNewText()
		{
			base.SetNewText();
			
			// Runs after the base has stored the new mode, so the rerun Start of MatchValue reads
			// it.
			matchValue.Init();
		}
		
		public override void SetValue()
		{
			menuDataManager.gameData.matchMode = (MatchMode)index;
		}
		
		public override void UpdateLanguage()
		{
			values = new string[]{
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.stocks).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.time).ToUpper(),
			};
			
			base.UpdateLanguage();
		}
	}
}
