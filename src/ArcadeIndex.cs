namespace Splash
{
	// The arcade ladder, in play order; LENGTH ends the run.
	public enum ArcadeIndex
	{
		KITTY_1V1,
		SERENG_TARGET,
		STORM_TARGET,
		MECHANICA_CORRIDOR,
		SCALES_1V1,
		MORPHING_2V2,
		CASINO_FFA,
		SPACE_VS_ARMY,
		SPACE_BOSS,
		LENGTH
	}
}
