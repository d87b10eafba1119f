namespace Splash
{
	// ItemSpawn's menu order: none, default, madness.
	public enum ItemMode
	{
		None,
		Default,
		Madness,
		NONE = None
	}
}
