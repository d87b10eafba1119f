namespace Splash
{
	// The names are the top-level keys of the words file; LENGTH is no saved choice.
	public enum Language
	{
		ENG,
		FR,
		ES,
		DE,
		JP,
		CHI,
		LENGTH
	}
}
