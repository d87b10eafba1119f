using UnityEngine;

namespace Splash
{
	/// <summary>
	/// A global manager asset, loaded by its type's name on first use and initialised once.
	/// </summary>
	public class SingletonScriptableObject<T> : ScriptableObject where T : SingletonScriptableObject<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load<T>(typeof(T).Name);
					instance.Init();
				}
				return instance;
			}
		}

		public virtual void Init()
		{
		}
	}
}
