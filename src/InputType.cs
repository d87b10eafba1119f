/*
 * Two values; KeyMouse and MouseKeyboard are aliases equal to KeyboardMouse.
 */
namespace Splash
{
	public enum InputType
	{
		Joystick,
		KeyboardMouse,
		KeyMouse = KeyboardMouse,
		MouseKeyboard = KeyboardMouse
	}
}
