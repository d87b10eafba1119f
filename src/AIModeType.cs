namespace Splash
{
	// AIMode's menu order: all, none, 1, 2.
	public enum AIModeType
	{
		ALL,
		NONE,
		ONE,
		TWO,
		NO_AI = NONE
	}
}
