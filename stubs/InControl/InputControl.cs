// Stands in for InControl's controls and control names: each reads the stand-in input state ("P<n>.<control name>").
using UnityEngine;

namespace InControl
{
    public enum InputControlType
    {
        None,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4,
        Back, Start, Select, Command, Options, Menu
    }

    public class OneAxisInputControl
    {
        readonly string control;

        public OneAxisInputControl(string control)
        {
            this.control = control;
        }

        public bool IsPressed
        {
            get { return StandIn.IsHeld(control); }
        }

        public bool WasPressed
        {
            get { return StandIn.WasPressed(control); }
        }

        public bool WasReleased
        {
            get { return StandIn.WasReleased(control); }
        }

        public float Value
        {
            get { return IsPressed ? 1f : 0f; }
        }
    }

    public class InputControl : OneAxisInputControl
    {
        public InputControl(string control) : base(control)
        {
        }
    }

    // A stick or pad built from its four directions, each 1 when held.
    public class TwoAxisInputControl
    {
        readonly InputControl left, right, up, down;

        public TwoAxisInputControl(InputControl left, InputControl right, InputControl up, InputControl down)
        {
            this.left = left;
            this.right = right;
            this.up = up;
            this.down = down;
        }

        public Vector2 Value
        {
            get { return new Vector2(right.Value - left.Value, up.Value - down.Value); }
        }
    }
}
