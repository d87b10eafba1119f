/*
 * Returned by AStarGeneratePath: SUCCESS once a path reaches the goal, else FAILURE.
 */
namespace Splash
{
	public enum PathfindingStatus
	{
		SUCCESS,
		FAILURE
	}
}
