namespace Splash
{
	// Ordered as the items that give each gun (TextCode's item names); guns[], bullets[] and gunsIcon[] follow it.
	public enum GunMode
	{
		NormalGun,
		ScatterGun,
		DoubleGun,
		BubbleGun,
		WaterBombGun,
		IceyGun,
		WaterCanon,
		MegaGun,
		HomingGun,
		WateringCan,
		LaserCanon,
		PunchGun,
		Bazooka
	}
}
