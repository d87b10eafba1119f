using UnityEngine;

namespace Splash
{
	/// <summary>
	/// A scene component found or made once and reached through Instance.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		public virtual void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
