namespace Splash
{
	// NONE is the finished laser (OVER) as PlayerItems reads it.
	public enum LaserMode
	{
		IDLE,
		PREP,
		FIRE,
		OVER,
		NONE = OVER
	}
}
