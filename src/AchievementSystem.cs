using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Splash
{
	/// <summary>
	/// Records each global achievement the first time it is earned, one name a line in a file in
	/// the data folder, and announces it.
	/// </summary>
	[CreateAssetMenu(fileName = "AchievementSystem", menuName = "Singleton/AchievementSystem")]
	public class AchievementSystem : SingletonScriptableObject<AchievementSystem>
	{
		private const string fileName = "achievements.txt";
		private List<string> earned = new List<string>();

		public override void Init()
		{
			string path = Path.Combine(Application.persistentDataPath, fileName);
			earned = new List<string>();
			if (File.Exists(path))
			{
				earned.AddRange(File.ReadAllLines(path));
			}
		}

		public void ActivateAchievement(GlobalAchievement achievement)
		{
			string name = achievement.ToString();
			if (earned.Contains(name))
			{
				return;
			}
			earned.Add(name);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.AppendAllText(Path.Combine(Application.persistentDataPath, fileName), name + "\n");
			Debug.Log("Achievement: " + name);
		}
	}
}
