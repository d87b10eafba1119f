/*
 * Nine states; IDLE is 0 and so an unset field's default.
 */
namespace Splash
{
	public enum BossHandState
	{
		IDLE,
		HAND_OPEN,
		FIRE_SUMMON,
		LASER_OPEN,
		LASER_SUMMON,
		LASER_SHOOT,
		PHASE_OUT,
		SUPER,
		PHASE_IN
	}
}
