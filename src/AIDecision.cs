/*
 * Six named decisions valued 0 to 5; NONE, being 0, is an unset field's default.
 */
namespace Splash
{
	public enum AIDecision
	{
		NONE,
		PLAYER_TARGET,
		ITEM_TARGET,
		PLAYER_FLEE,
		SUPER_FLEE,
		GIMMICK_FLEE
	}
}
