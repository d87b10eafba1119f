/*
 * Selector for super attacks, tied to gameData.superMode. Start loads the enum as an index, and
 * each refresh turns the index back into the enum and stores it.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class SuperModeItem : GameOptionItem
	{
		private SuperMode superMode = SuperMode.Default;
		
		public SuperModeItem ()
		{}
		
		protected override void Start ()
		{
			base.Start ();
			
			superMode = menuDataManager.gameData.superMode;
			
			index = (int)superMode;
			
			SetNewText ();
		}
		
		public override void SetValue ()
		{
			menuDataManager.gameData.superMode = superMode;
		}
		
		public override void SetNewText ()
		{
			// This is set before the base call, because the base ends in SetValue, which writes
			// this field to the game data.
			superMode = (SuperMode)index;
			
			base.SetNewText ();
		}
		
		//the localizing
		public override void UpdateLanguage()
		{
			// The order of none, default and double gain must match SuperMode, since the index is
			// cast to it.
			values = new string[]{
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.none).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.default_txt).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.double_gain).ToUpper()
			};
			
			
			base.UpdateLanguage();
		}
	}
}
