namespace Splash
{
	// CasinoManager draws 0..2; LENGTH is no hazard.
	public enum HazardType
	{
		FIREBALL,
		PIPE,
		BOMBS,
		LENGTH
	}
}
