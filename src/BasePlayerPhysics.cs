namespace Splash
{
	/// <summary>
	/// Names of PlayerPhysics request priorities.
	/// </summary>
	public static class BasePlayerPhysics
	{
		public static class VelocityChangeType
		{
			// The priority of a bounce off a stomped head (Head sets its bounce at 3 too).
			public const int SetY = 3;
		}
	}
}
