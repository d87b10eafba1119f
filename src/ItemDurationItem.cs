/*
 * Selector for item duration. It loads gameData.itemDuration as an index after base.Start finds
 * the data manager, and writes the cast index back on every text refresh.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class ItemDurationItem : GameOptionItem
	{
		public ItemDurationItem ()
		{}

		protected override void Start()
		{
			base.Start();

			index = (int)menuDataManager.gameData.itemDuration;
			
			SetNewText();
		}
		
		public override void SetValue()
		{
			menuDataManager.gameData.itemDuration = (ItemDuration)index;
		}

		//the localizing
		public override void UpdateLanguage()
		{
			// SetValue casts the position directly to ItemDuration, so this order must match that
			// enum.
			values = new string[]{
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.half).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.default_txt).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.twice).ToUpper()
			};

			base.UpdateLanguage();
		}
	}
}
