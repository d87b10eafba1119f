namespace Splash
{
	// CasinoManager.slotProbability and slotEvents follow this order; LENGTH is no result.
	public enum SlotResult
	{
		BONUS,
		HAZARD,
		PLATFORM,
		SUPERBLASTPISTICUFFS,
		NOWIN,
		LENGTH
	}
}
