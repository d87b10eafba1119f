namespace Splash
{
	/// <summary>
	/// Text that refreshes itself when LanguageOption changes the language.
	/// </summary>
	public interface ILanguageUpdater
	{
		void UpdateLanguage();
	}
}
