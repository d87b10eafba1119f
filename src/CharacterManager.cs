using System;
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
	/// <summary>
	/// Which characters can be picked. The ones the arcade ladder unlocks (ArcadeGameManager) are
	/// locked at first; every other one is there from the start. An unlock is saved through
	/// GlobalConfig and remembered (charaUnlocked, isCharaUnlocked) until the unlock screen has
	/// shown it.
	/// </summary>
	[CreateAssetMenu(fileName = "CharacterManager", menuName = "Singleton/CharacterManager")]
	public class CharacterManager : SingletonScriptableObject<CharacterManager>
	{
		private static readonly List<CharaName> lockedAtStart = new List<CharaName> {
			CharaName.MECHANICA, CharaName.LUCHADETTE, CharaName.HUNTER, CharaName.KOALA, CharaName.DJINN, CharaName.MOOSE
		};

		public List<CharaName> characterAvailable = new List<CharaName>();
		public CharaName charaUnlocked = CharaName.NONE;
		public bool isCharaUnlocked;

		public override void Init()
		{
			characterAvailable = new List<CharaName>();
			foreach (CharaName chara in Enum.GetValues(typeof(CharaName)))
			{
				if (chara != CharaName.NONE && !lockedAtStart.Contains(chara))
				{
					characterAvailable.Add(chara);
				}
			}
			string saved;
			if (GlobalConfig.Instance.ReadFile().TryGetValue("unlocked", out saved))
			{
				foreach (string name in saved.Split(','))
				{
					CharaName chara;
					if (Enum.TryParse(name, out chara) && !characterAvailable.Contains(chara))
					{
						characterAvailable.Add(chara);
					}
				}
			}
		}

		public void UnlockCharacter(CharaName chara)
		{
			if (characterAvailable.Contains(chara))
			{
				return;
			}
			characterAvailable.Add(chara);
			charaUnlocked = chara;
			isCharaUnlocked = true;
			GlobalConfig.Instance.Write();
		}
	}
}
