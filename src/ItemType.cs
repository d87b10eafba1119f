namespace Splash
{
	// Order of TextCode's item names; itemsPrefab[] and itemVoicesEvent[] follow it.
	public enum ItemType
	{
		SUPERBOOST,
		BUBBLEGUN,
		DOUBLEGUN,
		WATERBOMB,
		PUNCHGUN,
		ICEYGUN,
		WATERCANON,
		MIRRORSHIELD,
		SPIKEHELMET,
		SENTIGUN,
		GOLDPACK,
		MEGAGUN,
		HOMINGGUN,
		WATERINGCAN,
		LASERCANON
	}
}
