/*
 * Five values, with MOVE as 0 and so an unset field's default.
 */
namespace Splash
{
	// LoadController.animName order.
	public enum LoadControllerState
	{
		MOVE,
		JETPACK,
		SHOOT,
		STOMP,
		SUPER
	}
}
