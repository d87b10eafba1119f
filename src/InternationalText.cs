using UnityEngine;

namespace Splash
{
	/// <summary>
	/// A translated label: the word for textCode in the current language followed by afterChar
	/// (e.g. a player number), redrawn whenever the language changes.
	/// </summary>
	public class InternationalText : MonoBehaviour, ILanguageUpdater
	{
		[SerializeField] private TextCode textCode = TextCode.NOTEXT;
		public string afterChar = "";

		void Start()
		{
			LanguageOption.SubscribeToLanguageUpdate(this);
			UpdateLanguage();
		}

		void OnDestroy()
		{
			LanguageOption.UnsubscribeToLanguageUpdate(this);
		}

		public void UpdateLanguage()
		{
			TextMesh textMesh = GetComponent<TextMesh>();
			textMesh.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(textCode) + afterChar;
			TextOutline.UpdateOutlines(textMesh);
		}
	}
}
