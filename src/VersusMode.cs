namespace Splash 
{
	//The order of this enum MUST match the order of entires in the .csv file
	public enum VersusMode
	{
		Versus = 0,
		TeamVersus,
		UnlinkTeamVersus,
		SoloVersus = Versus, FreeForAll = Versus, FFAVersus = Versus, FFA = Versus
	}
}
