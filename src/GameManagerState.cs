namespace Splash
{
	public enum GameManagerState
	{
		NONE,
		BEGIN,
		INTRO_CHAR,
		INTRO_TRANSITION,
		PLAYING_ROUND,
		SUDDEN_DEATH_TRANSITION,
		SUDDEN_DEATH,
		EXITED
	}
}
