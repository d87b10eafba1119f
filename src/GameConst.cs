using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
	public static class GameConst
	{
		/// <summary>
		/// The stage scenes in the stage menu's order; the index is also the arcade setup's and
		/// the stage preview's.
		/// </summary>
		public static string[] sceneNames = new string[]
		{
			"Kittymanjaro",
			"DiamondScrapZone",
			"SerengHooty",
			"MorphingMansion",
			"StormTango",
			"TombOfMechanica",
			"LuchaSteps",
			"GambleRumble",
			"TicTocHavoc",
			"CosmicChaos"
		};

		/// <summary>
		/// Team colours, indexed by team number - 1; the names are also skin and animation suffixes.
		/// </summary>
		public static string[] newPlayerColor = new string[] { "blue", "red", "green", "yellow" };

		public static Color[] newPlayerColors = new Color[]
		{
			new Color(0.2f, 0.5f, 1f),
			new Color(1f, 0.25f, 0.25f),
			new Color(0.3f, 0.9f, 0.3f),
			new Color(1f, 0.9f, 0.2f)
		};

		/// <summary>
		/// Display names indexed by CharaName.
		/// </summary>
		public static string[] charactersName = new string[]
		{
			"Cat", "Owl", "Robo", "Lucha", "Shin", "Shinobi", "Luchadette", "Hunter", "Koala", "Moose", "Djinn", "Mechanica", "Random"
		};

		/// <summary>
		/// The characters a demo edition lets players pick.
		/// </summary>
		public static List<CharaName> demoChars = new List<CharaName> { CharaName.CAT, CharaName.OWL, CharaName.ROBO, CharaName.LUCHA };

		/// <summary>
		/// A random playable character that is not in exclude, among the unlocked ones (and the
		/// demo ones in a demo edition).
		/// </summary>
		public static CharaName SelectRandomChar(List<CharaName> exclude)
		{
			List<CharaName> choices = new List<CharaName>();
			for (CharaName chara = 0; chara < CharaName.RANDCHAR; chara++)
			{
				if (!exclude.Contains(chara) && SingletonScriptableObject<CharacterManager>.Instance.characterAvailable.Contains(chara)
					&& (!SingletonScriptableObject<GlobalConfig>.Instance.demoMode || demoChars.Contains(chara)))
				{
					choices.Add(chara);
				}
			}
			return choices.random();
		}
	}
}
