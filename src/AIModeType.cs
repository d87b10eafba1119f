namespace Splash
{
	// AIMode's menu order: all, none, 1, 2. CharaSelectHandler counts NO_AI as four AI filling
	// every free slot, which is the menu's "all".
	public enum AIModeType
	{
		ALL,
		NONE,
		ONE,
		TWO,
		NO_AI = ALL
	}
}
