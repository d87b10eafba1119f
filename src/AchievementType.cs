/*
 * Three values; NONE is 0 and so an unset field's default.
 */
namespace Splash
{
	public enum AchievementType
	{
		NONE,
		STALEMATE,
		LEADING
	}
}
