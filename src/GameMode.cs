/*
 * Three modes; Local is 0 and so an unset field's default.
 */
namespace Splash
{
	public enum GameMode
	{
		Local,
		Online,
		Arcade
	}
}
