namespace Splash
{
	// NONE is index -1 (no choice); the real characters index the prefab arrays, RANDCHAR comes after them.
	public enum CharaName
	{
		NONE = -1,
		CAT,
		OWL,
		ROBO,
		LUCHA,
		SHIN,
		SHINOBI,
		LUCHADETTE,
		HUNTER,
		KOALA,
		MOOSE,
		DJINN,
		MECHANICA,
		RANDCHAR
	}
}
