// Stands in for UnityEngine.Input: keys, buttons, axes and the mouse read from the StandIn input state.
namespace UnityEngine
{
	public static class Input
	{
		public static float GetAxis(string axisName) => StandIn.Axis(axisName);
		public static bool GetButton(string buttonName) => StandIn.IsHeld(buttonName);
		public static bool GetButtonDown(string buttonName) => StandIn.WasPressed(buttonName);
		public static bool GetButtonUp(string buttonName) => StandIn.WasReleased(buttonName);
		public static bool GetMouseButton(int button) => StandIn.IsHeld("Mouse" + button);
		public static Vector3 mousePosition => StandIn.Mouse;
		public static string inputString => StandIn.Typed;
	}
}
