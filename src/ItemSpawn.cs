/*
 * Selector for item spawning. It reads gameData.itemMode into the index at Start and stores the
 * cast index each time the shown text changes.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class ItemSpawn : GameOptionItem
	{
		public ItemSpawn ()
		{}

		protected override void Start()
		{
			base.Start();

			index = (int)menuDataManager.gameData.itemMode;
			
			SetNewText();
			
		}
		
		public override void SetValue()
		{
			menuDataManager.gameData.itemMode = (ItemMode)index;
		}

		//The localizing
		public override void UpdateLanguage()
		{
			// The positions map to ItemMode by cast, so none, default and madness must follow its
			// declaration order.
			values = new string[]{
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.none).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.default_txt).ToUpper(),
				SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.madness).ToUpper()
			};
			
			base.UpdateLanguage();
		}
	}
}
