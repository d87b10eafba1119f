namespace Splash 
{
	//The order of this enum MUST match the order of entires in the .csv file
	public enum TutorialPhase
	{
		INIT = 0,
		MOVE,
		SHOOT,
		JETPACK,
		STOMP,
		SUPER,
		VOILA,
		ITEM_MADNESS,
		SUPER_MADNESS,
	}
}
