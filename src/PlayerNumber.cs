namespace Splash
{
	// Player slots are 1-based; ALL (everyone, or no player such as the stage) is 0, as ControllerNumber.ALL.
	public enum PlayerNumber
	{
		NONE = -1,
		ALL,
		P1,
		P2,
		P3,
		P4,
		PLAYER1 = P1
	}
}
