namespace Splash
{
	// Order of BigBoss.supers.
	public enum BossSuper
	{
		LUCHA,
		LUCHADETTE,
		SHINOBI
	}
}
