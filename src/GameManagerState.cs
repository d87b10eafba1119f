/*
 * Eight states; INTRO_CHAR, not NONE, is 0 and so the default.
 */
namespace Splash
{
	public enum GameManagerState
	{
		INTRO_CHAR,
		NONE,
		BEGIN,
		INTRO_TRANSITION,
		PLAYING_ROUND,
		SUDDEN_DEATH_TRANSITION,
		SUDDEN_DEATH,
		EXITED
	}
}
