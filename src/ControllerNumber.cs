namespace Splash
{
	// C1..C4 are pad slots 1..4. CharaSelectHandler and PlayerUI walk -1..4 skipping NONE, and
	// SplashInputManager.InitControllers walks the same range skipping ALL: both stand at 0.
	public enum ControllerNumber
	{
		KEYB_MOUSE = -1,
		NONE = 0,
		ALL = NONE,
		C1,
		C2,
		C3,
		C4
	}
}
