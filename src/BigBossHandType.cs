/*
 * Two values, with LEFT as 0 and RIGHT as 1.
 */
namespace Splash
{
	public enum BigBossHandType
	{
		LEFT,
		RIGHT
	}
}
