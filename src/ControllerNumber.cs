namespace Splash
{
	// C1..C4 are pad slots 1..4; SplashInputManager.InitControllers walks -1..4 and skips ALL.
	public enum ControllerNumber
	{
		NONE = -2,
		KEYB_MOUSE = -1,
		ALL = 0,
		C1,
		C2,
		C3,
		C4
	}
}
