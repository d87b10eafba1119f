namespace Splash
{
	// ArcadeDifficultyMenu's order: easy, medium, hard.
	public enum ArcadeDifficulty
	{
		EASY,
		NORMAL,
		HARD,
		NONE
	}
}
