namespace Splash
{
	// Order of the options menu's entries.
	public enum OptionsEntry
	{
		GRAPHICS,
		AUDIO,
		GAMEPLAY,
		BACK
	}
}
