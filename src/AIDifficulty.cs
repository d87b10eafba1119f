namespace Splash
{
	// AIDifficultyItem's menu order: easy, medium, hard.
	public enum AIDifficulty
	{
		EASY,
		NORMAL,
		HARD
	}
}
