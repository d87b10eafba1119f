namespace Splash
{
	// ItemDurationItem's menu order: half, default, twice.
	public enum ItemDuration
	{
		Half,
		Default,
		Twice
	}
}
