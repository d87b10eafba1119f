/*
 * Ten states; IDLE is 0 and so an unset field's default.
 */
namespace Splash
{
	public enum BossState
	{
		IDLE,
		LEFT,
		RIGHT,
		ATTACKING,
		HIT,
		GWAHAHA,
		SUPER_OUT,
		SUPER,
		SUPER_IN,
		DEATH
	}
}
