/*
 * Abstract base holding a player's number, team, input type, controller, shake flags and
 * character. Subclasses implement Move from movement, aim and button inputs.
 */
using UnityEngine;

namespace Splash
{
	public abstract class Player : MonoBehaviour
	{
		public abstract void Move(float move, bool superButton, float reactor, Vector3 attack, bool dashPrepButton, bool jump);

		public PlayerNumber playerNumber;

		public int teamNumber;

		public InputType inputType = InputType.Joystick;

		public ControllerNumber joystickNumber = ControllerNumber.NONE;

		public bool isShacking;

		public bool isSlowShacking;

		public CharaName charaName;
	}
}
