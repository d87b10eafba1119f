using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Splash
{
	/// <summary>
	/// Global settings kept across runs in a plain key=value file in the data folder: expo mode,
	/// play data, the player names and the unlocked characters. loading is true while a load or a
	/// save runs. demoMode marks a demo edition: it stays as the asset has it and is not saved.
	/// </summary>
	[CreateAssetMenu(fileName = "GlobalConfig", menuName = "Singleton/GlobalConfig")]
	public class GlobalConfig : SingletonScriptableObject<GlobalConfig>
	{
		public bool expoMode;
		public bool usePlayData;
		public bool demoMode;
		public bool loading;
		public List<string> playerNames = new List<string>();

		private const string fileName = "config.txt";

		public override void Init()
		{
			Load();
		}

		public IEnumerator LoadCoroutine()
		{
			loading = true;
			Load();
			yield return null;
			loading = false;
		}

		public IEnumerator WriteCoroutine()
		{
			loading = true;
			Write();
			yield return null;
			loading = false;
		}

		/// <summary>
		/// The saved values by key; empty when nothing was saved yet.
		/// </summary>
		public Dictionary<string, string> ReadFile()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			string path = Path.Combine(Application.persistentDataPath, fileName);
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int separator = line.IndexOf('=');
					if (separator > 0)
					{
						values[line.Substring(0, separator)] = line.Substring(separator + 1);
					}
				}
			}
			return values;
		}

		/// <summary>
		/// Saves the settings and the characters available now.
		/// </summary>
		public void Write()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(Path.Combine(Application.persistentDataPath, fileName), new string[] {
				"expoMode=" + (expoMode ? "true" : "false"),
				"usePlayData=" + (usePlayData ? "true" : "false"),
				"playerNames=" + string.Join(",", playerNames),
				"unlocked=" + string.Join(",", CharacterManager.Instance.characterAvailable)
			});
		}

		private void Load()
		{
			Dictionary<string, string> values = ReadFile();
			string value;
			expoMode = values.TryGetValue("expoMode", out value) && value == "true";
			usePlayData = values.TryGetValue("usePlayData", out value) && value == "true";
			playerNames = new List<string>();
			if (values.TryGetValue("playerNames", out value) && value != "")
			{
				playerNames.AddRange(value.Split(','));
			}
		}
	}
}
