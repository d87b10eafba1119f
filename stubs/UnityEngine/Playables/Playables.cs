// Stands in for UnityEngine.Playables, which the scripts only import.
namespace UnityEngine.Playables
{
	public enum PlayState { Paused, Playing }
}
