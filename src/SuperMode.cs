namespace Splash
{
	// SuperModeItem's menu order: none, default, double gain.
	public enum SuperMode
	{
		Off,
		Default,
		DoubleGain
	}
}
