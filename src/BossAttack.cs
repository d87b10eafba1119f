namespace Splash
{
	// The first four follow BigBoss.bossAttackProb; SUPER is never drawn.
	public enum BossAttack
	{
		FIRE,
		LASER,
		MOVE,
		GWAHAHA,
		SUPER
	}
}
