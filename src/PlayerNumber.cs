namespace Splash
{
	// Player slots are 1-based; NONE and ALL sit where SoundManager.PlayerPitch has NONE and RANDOM.
	public enum PlayerNumber
	{
		NONE,
		P1,
		P2,
		P3,
		P4,
		ALL,
		PLAYER1 = P1
	}
}
