/*
 * Keeps the mapping between physical input devices and players for up to four InControl gamepads
 * plus one keyboard-and-mouse entry, and answers stick, button and vibration queries by player
 * number or by controller number. Each gamepad lives in one of four ControllerID slots, where
 * controller number n sits in slot n-1, while the keyboard-and-mouse entry is held apart. Start
 * fills the slots from the devices attached at that moment, and AssignController and
 * UnassignController then bind or free player numbers. InControl's attach and detach callbacks
 * keep each slot's GUID, device and index in step with the device list and raise this class's own
 * attach and detach events.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;
using System;

namespace Splash
{
    public class SplashInputManager : Singleton<SplashInputManager>
    {
        /// <summary>
        /// Per-device record. The GUID survives unplugging, so a reconnected pad can be matched
        /// back to its slot. controllerIndex drops to NONE while the pad is disconnected, and
        /// playerNumber stays NONE until AssignController binds it.
        /// </summary>
        [System.Serializable]
        public class ControllerID
        {
            public System.Guid guid = new System.Guid();
            public ControllerNumber controllerIndex = ControllerNumber.NONE;
            public PlayerNumber playerNumber = PlayerNumber.NONE;
            /// <summary>
            /// Holds a reference to the static default dictionary, not a copy, so every
            /// ControllerID shares one layout and editing any entry changes it for all controllers.
            /// </summary>
            public Dictionary<ButtonAction, List<InControl.InputControlType>> controlLayout = SplashInputManager.defaultControlLayout;
            public InputDevice inputDevice = null;
            public bool dashAim = false;
            
        }

        /// <summary>
        /// Any of these three controls counts as START, so a pad that exposes any one of them can
        /// trigger it.
        /// </summary>
        public static List<InControl.InputControlType> startButtons = new List<InControl.InputControlType>() { InControl.InputControlType.Start, InControl.InputControlType.Options, InControl.InputControlType.Menu };
        /// <summary>
        /// Keyboard and mouse mapping by Unity Input Manager button names. CheckButton ORs every
        /// name listed for an action, so SUPER and OPTIONS both fire on KMSuper, and the bump
        /// actions, whose lists are empty, never register.
        /// </summary>
        public static Dictionary<ButtonAction, List<string>> keyMouseControlLayout = new Dictionary<ButtonAction, List<string>>()
        {
            { ButtonAction.CANCEL, new List<string>() { "KMCancel", "KMInvFire" } },
            { ButtonAction.CONFIRM, new List<string>() { "KMJump", "KMFire" } },
            { ButtonAction.STOMP, new List<string>() { "KMStomp" } },
            { ButtonAction.SUPER, new List<string>() { "KMSuper" } },
            { ButtonAction.START, new List<string>() { "KMConfirm" } },
            { ButtonAction.OPTIONS, new List<string>() { "KMSuper" } },
            { ButtonAction.RIGHT_BUMP, new List<string>() },
            { ButtonAction.LEFT_BUMP, new List<string>() },
        };
        /// <summary>
        /// Gamepad mapping used by every ControllerID. An action is active when any of its listed
        /// controls is, so either trigger gives STOMP. START reuses the startButtons list object
        /// itself.
        /// </summary>
        public static Dictionary<ButtonAction, List<InControl.InputControlType>> defaultControlLayout = new Dictionary<ButtonAction, List<InControl.InputControlType>>()
        {
            { ButtonAction.CANCEL, new List<InControl.InputControlType>() { InControl.InputControlType.Action2 } },
            { ButtonAction.CONFIRM, new List<InControl.InputControlType>() { InControl.InputControlType.Action1 } },
            { ButtonAction.STOMP, new List<InControl.InputControlType>() { InControl.InputControlType.RightTrigger, InControl.InputControlType.LeftTrigger } },
            { ButtonAction.SUPER, new List<InControl.InputControlType>() { InControl.InputControlType.Action3 } },
            { ButtonAction.START, SplashInputManager.startButtons },
            { ButtonAction.OPTIONS, new List<InControl.InputControlType>() { InControl.InputControlType.Action3 } },
            { ButtonAction.LEFT_BUMP, new List<InControl.InputControlType>() { InControl.InputControlType.LeftBumper } },
            { ButtonAction.RIGHT_BUMP, new List<InControl.InputControlType>() { InControl.InputControlType.RightBumper } },
        };

        public enum ButtonStatus { WAS_PRESSED, IS_PRESSED, WAS_RELEASED };
        public enum ButtonAction { CONFIRM, CANCEL, START, STOMP, SUPER, OPTIONS, RIGHT_BUMP, LEFT_BUMP };
        public enum StickType { MOVE, SHOOT }

        /// <summary>
        /// Gamepad slots, where slot i belongs to controller number i+1. InitControllers replaces
        /// the array, and ControllerPlugged fills null or empty slots.
        /// </summary>
        [SerializeField] private SplashInputManager.ControllerID[] controllers = new SplashInputManager.ControllerID[4];
        /// <summary>
        /// Separate entry for keyboard and mouse, created by InitController(KEYB_MOUSE).
        /// AssignController dereferences it without a null check, so it must exist first.
        /// </summary>
        [SerializeField] private SplashInputManager.ControllerID keyMouseController = null;


        private const int maxPlayerCount = 4;

        // Events
        public static event System.Action<ControllerID> OnDeviceAttached; // OnDeviceConnection Event
        /// <summary>
        /// Both events are static and fire from the InControl device callbacks. OnDeviceDetached
        /// fires before the slot's index is cleared and may pass null for a device no slot knew,
        /// while OnDeviceAttached always passes a ControllerID.
        /// </summary>
        public static event System.Action<ControllerID> OnDeviceDetached; // OnDeviceConnection Event

        private float mouseMovMagnitude;
        /// <summary>
        /// World-space mouse position stored at the end of each frame by LateUpdate, which
        /// DidMouseMove compares against.
        /// </summary>
        private Vector3 previousMousePos = Vector3.zero;

        // Use this for initialization
        public void Start()
        {
            // Sets the singleton instance directly, so callers reach this component as soon as
            // Start runs.
            Singleton<SplashInputManager>._instance = this;

            // InputManager's events are static, so these subscriptions outlive this object unless
            // OnDestroy removes them.
            InputManager.OnDeviceDetached += ControllerUnplugged;
            InputManager.OnDeviceAttached += ControllerPlugged;


            // Slots are only filled in play mode, from whatever devices InControl has attached at
            // that moment.
            if (Application.isPlaying)
            {
                InitControllers();
            }
        }

        public override void OnDestroy()
        {
            // Removes the handlers added in Start so InControl stops calling into a destroyed
            // component.
            InputManager.OnDeviceDetached -= ControllerUnplugged;
            InputManager.OnDeviceAttached -= ControllerPlugged;
        }

        public void InitControllers()
        {
            // Discards all slots, and with them every player assignment, before rebuilding.
            this.controllers = new ControllerID[4];

            // Walks the integer values from -1 through maxPlayerCount and skips the value of ALL.
            // Every other value goes to InitController, which refuses numbers past the attached
            // device count.
            for (int i = -1; i < maxPlayerCount + 1; i++)
            {
                if (i == (int)ControllerNumber.ALL) continue;
                InitController((ControllerNumber)i);
            }
        }

        private void LateUpdate()
        {
            // Runs after all Update calls, so a DidMouseMove call made during Update compares
            // against the position recorded at the end of the previous frame.
            previousMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public bool DidMouseMove()
        {
            // Reports any movement in world space since the last LateUpdate. A camera move also
            // changes the result even if the cursor stays still.
            return !Mathf.Approximately((Camera.main.ScreenToWorldPoint(Input.mousePosition) - previousMousePos).magnitude, 0f);
        }

        public Vector3 GetMousePos()
        {
            return Camera.main.ScreenToWorldPoint(Input.mousePosition).withZ(0f);
        }

        public ControllerID GetControllerFromIndex(ControllerNumber controlNmb)
        {
            // Keyboard-and-mouse returns its own entry, and NONE and ALL return null. Any other
            // number n returns slot n-1, which may itself be null.
            if (controlNmb == ControllerNumber.KEYB_MOUSE)
            {
                return keyMouseController;
            }
            else
            {
                if (controlNmb == ControllerNumber.NONE || controlNmb == ControllerNumber.ALL)
                {
                    return null;
                }
                else
                {
                    return controllers[((int)controlNmb) - 1];
                }
            }
        }

        public static int MaxPlayerCount
        {
            get { return maxPlayerCount; }
        }

        public bool IsPlayerAssigned(PlayerNumber playerNumber)
        {
            // Only connected gamepads count here: a slot whose controllerIndex is NONE is skipped,
            // and the keyboard entry is never checked.
            foreach (var controller in this.controllers)
            {
                if (controller != null && controller.controllerIndex != ControllerNumber.NONE)
                {
                    if (controller.playerNumber == playerNumber)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsControllerAssigned(ControllerNumber controllerNumber)
        {
            foreach (var controller in this.controllers)
            {
                if (controller != null && controller.controllerIndex == controllerNumber && controller.playerNumber != PlayerNumber.NONE)
                {
                    return true;
                }
            }

            // Unlike IsPlayerAssigned, this includes the keyboard entry. A disconnected gamepad's
            // controllerIndex is NONE, so it is never matched by its old number.
            if (keyMouseController != null && keyMouseController.controllerIndex == controllerNumber && keyMouseController.playerNumber != PlayerNumber.NONE)
            {
                return true;
            }
            return false;
        }

        public string GetControllerName(PlayerNumber playerNumber)
        {
            // GetControlIndex also matches NONE against unassigned controllers, which is why the
            // check below repeats playerNumber != NONE.
            ControllerNumber i = GetControlIndex(playerNumber);
            if (i == ControllerNumber.KEYB_MOUSE)
            {
                return "KeybMouse";
            }

            if (
                playerNumber != PlayerNumber.NONE &&
                i != ControllerNumber.NONE &&
                controllers[((int)i) - 1] != null &&
                controllers[((int)i) - 1].controllerIndex != ControllerNumber.NONE)
            {
                // The name comes from the slot's stored inputDevice, not from a position in
                // InControl's device list.
                InputDevice inputDevice = controllers[((int)i) - 1].inputDevice;
                return inputDevice.Name;
            }
            else
            {
                return string.Empty;
            }
        }

        public ControllerNumber GetControlIndexFromGuid(System.Guid guid)
        {
            foreach (var controller in controllers)
            {
                if (controller != null && controller.guid == guid)
                {
                    return controller.controllerIndex;
                }
            }
            return ControllerNumber.NONE;
        }

        public ControllerNumber GetControlIndex(PlayerNumber playerNumber)
        {
            // Gamepads are searched first and the first match wins. The keyboard entry is only
            // consulted when no slot matches, and a disconnected gamepad still returns its NONE
            // index.
            foreach (var controller in this.controllers)
            {
                if (controller != null && controller.playerNumber == playerNumber)
                {
                    return controller.controllerIndex;
                }
            }

            if (keyMouseController != null && keyMouseController.playerNumber == playerNumber)
            {
                return ControllerNumber.KEYB_MOUSE;
            }

            return ControllerNumber.NONE;
        }

        public void Vibrate(ControllerID controller, float intensity)
        {
            if (controller == null || controller.inputDevice == null) { return; }

            controller.inputDevice.Vibrate(intensity);

        }

        public void Vibrate(PlayerNumber playerNumber, float intensity)
        {

            if (playerNumber == PlayerNumber.ALL)
            {

                // ALL rumbles every device InControl lists, whether assigned or not.
                foreach (var inputDevice in InputManager.Devices)
                {
                    inputDevice.Vibrate(intensity);
                }
                return;
            }

            ControllerNumber i = GetControlIndex(playerNumber);

            // Keyboard-and-mouse has no rumble, so only gamepad numbers reach a slot.
            if (i != ControllerNumber.NONE && i != ControllerNumber.KEYB_MOUSE)
            {
                Vibrate(controllers[((int)i) - 1], intensity);
            }
        }

        private Vector2 CheckStick(InputDevice device, SplashInputManager.StickType stickType)
        {
            if (device == null) return Vector2.zero;

            switch (stickType)
            {
                case SplashInputManager.StickType.MOVE:
                    // The left stick and D-pad are added, not clamped: both pushed fully right
                    // gives (2, 0).
                    return device.LeftStick.Value + device.DPad.Value;
                case SplashInputManager.StickType.SHOOT:
                    return device.RightStick.Value;
            }

            return Vector2.zero;
        }

        public Vector2 GetStickFromIndex(ControllerNumber controllerIndex, SplashInputManager.StickType stickType)
        {
            if (controllerIndex == ControllerNumber.KEYB_MOUSE)
            {
                switch (stickType)
                {
                    case SplashInputManager.StickType.MOVE:
                        return new Vector2(Input.GetAxis("KMHorizontal"), Input.GetAxis("KMVertical"));
                    case SplashInputManager.StickType.SHOOT:

                        // For the mouse, SHOOT is the cursor's world position rather than a
                        // direction. The z part is dropped when converting to Vector2.
                        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    default:
                        return Vector2.zero;
                }
            }
            else if ((int)controllerIndex - 1 >= InputManager.Devices.Count || controllerIndex == ControllerNumber.NONE)
            {
                return Vector2.zero;
            }

            // Reads the device by its position in InControl's list rather than through a slot, so
            // this works for controllers that have no ControllerID.
            InputDevice device = InputManager.Devices[(int)controllerIndex - 1];

            if (device != null)
            {
                return CheckStick(device, stickType);
            }

            return Vector2.zero;
        }

        public Vector2 GetStick(ControllerID controller, SplashInputManager.StickType stickType)
        {
            // controller must not be null. A missing inputDevice yields a zero vector through
            // CheckStick.
            InputDevice device = controller.inputDevice;
            return CheckStick(device, stickType);
        }

        public Vector2 GetStick(PlayerNumber playerNumber, SplashInputManager.StickType stickType)
        {
            if (playerNumber == PlayerNumber.ALL)
            {
                Vector2 acc = Vector2.zero;

                foreach (var controller in InputManager.Devices)
                {
                    acc += CheckStick(controller, stickType);
                }

                if (stickType == SplashInputManager.StickType.MOVE)
                {
                    // Keyboard axes join only the MOVE sum, and the mouse adds nothing to SHOOT
                    // for ALL.
                    acc += new Vector2(Input.GetAxis("KMHorizontal"), Input.GetAxis("KMVertical"));
                }
                return acc;
            }

            ControllerNumber index = GetControlIndex(playerNumber);

            // NONE covers both an unknown player and a disconnected gamepad, giving zero input.
            switch (index)
            {
                case (ControllerNumber.NONE):
                    return Vector2.zero;
                case (ControllerNumber.KEYB_MOUSE):
                    return GetStickFromIndex(index, stickType);
                default:
                    return GetStick(controllers[(int)index - 1], stickType);
            }
        }

        private bool CheckButton(ControllerID controller, ButtonAction button, ButtonStatus status)
        {
            // A disconnected gamepad keeps its slot but has controllerIndex NONE, so all its
            // buttons read false until it is plugged back in.
            if (controller == null || controller.controllerIndex == ControllerNumber.NONE)
            {
                return false;
            }

            var device = controller.inputDevice;

            // The keyboard entry has no InControl device, so only gamepads need one.
            if (device == null && controller.controllerIndex != ControllerNumber.KEYB_MOUSE)
            {
                return false;
            }

            switch (status)
            {
                case ButtonStatus.IS_PRESSED:
                    bool isPressed = false;

                    switch (controller.controllerIndex)
                    {
                        case ControllerNumber.KEYB_MOUSE:
                            // Any mapped Input Manager button held this frame makes the action
                            // pressed.
                            foreach (var key in keyMouseControlLayout[button])
                            {
                                isPressed |= Input.GetButton(key);
                            }
                            break;
                        default:
                            // ORs over all controls mapped to the action. With the default layout,
                            // holding either trigger makes STOMP pressed.
                            foreach (var key in controller.controlLayout[button])
                            {
                                isPressed |= device.GetControl(key).IsPressed;
                            }
                            break;
                    }
                    return isPressed;
                case ButtonStatus.WAS_PRESSED:
                    // WasPressed and WasReleased are true only on the frame of the change,
                    // matching GetButtonDown and GetButtonUp on the keyboard side.
                    bool wasPressed = false;

                    switch (controller.controllerIndex)
                    {
                        case ControllerNumber.KEYB_MOUSE:
                            foreach (var key in keyMouseControlLayout[button])
                            {
                                wasPressed |= Input.GetButtonDown(key);
                            }
                            break;
                        default:
                            foreach (var key in controller.controlLayout[button])
                            {
                                wasPressed |= device.GetControl(key).WasPressed;
                            }
                            break;
                    }
                    return wasPressed;
                case ButtonStatus.WAS_RELEASED:
                    bool wasReleased = false;

                    switch (controller.controllerIndex)
                    {
                        case ControllerNumber.KEYB_MOUSE:
                            foreach (var key in keyMouseControlLayout[button])
                            {
                                wasReleased |= Input.GetButtonUp(key);
                            }
                            break;
                        default:
                            foreach (var key in controller.controlLayout[button])
                            {
                                wasReleased |= device.GetControl(key).WasReleased;
                            }
                            break;
                    }

                    return wasReleased;
            }
            return false;
        }


        public ControllerID GetControllerFromInputDevice(InputDevice inputDevice)
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                // Matches by object reference, so only a device that InitController or
                // ControllerPlugged stored is found.
                if (controllers[i] != null && controllers[i].inputDevice == inputDevice)
                {
                    return controllers[i];
                }
            }
            return null;
        }

        public bool GetButtonFromIndex(ControllerNumber controlIndex, ButtonAction button, ButtonStatus status)
        {
            if (controlIndex == ControllerNumber.NONE || controlIndex == ControllerNumber.ALL)
            {
                return false;
            }

            if (controlIndex == ControllerNumber.KEYB_MOUSE)
            {
                return CheckButton(keyMouseController, button, status);
            }

            // Slot n-1 may be null when no device was ever seen at that number, and that reads as
            // not pressed.
            ControllerID controller = controllers[(int)controlIndex - 1];

            if (controller != null)
            {
                return CheckButton(controller, button, status);
            }

            return false;

        }

        public bool GetButton(PlayerNumber playerNumber, ButtonAction buttonAction, ButtonStatus status)
        {
            if (playerNumber == PlayerNumber.ALL)
            {

                bool isPressed = false;
                foreach (var controller in this.controllers)
                {
                    // CheckButton rejects null and disconnected entries, so empty slots simply add
                    // false to the OR.
                    isPressed |= CheckButton(controller, buttonAction, status);
                }
                isPressed |= CheckButton(keyMouseController, buttonAction, status);

                return isPressed;
            }

            ControllerNumber i = GetControlIndex(playerNumber);

            return GetButtonFromIndex(i, buttonAction, status);

        }

        public void InitController(ControllerNumber controlIndex)
        {
            // The entry is built before the checks but is only stored if they pass.
            ControllerID controllerId = new ControllerID();

            controllerId.controllerIndex = controlIndex;

            foreach (var controller in controllers)
            {
                if (controller != null)
                {
                    // A number already held by a slot is left alone, keeping its player binding.
                    if (controlIndex != ControllerNumber.NONE && controller.controllerIndex == controlIndex)
                    {
                        return;
                    }
                }
            }

            // Refuses gamepad numbers past the attached device count: number 3 with two devices
            // gives 2 >= 2 and returns.
            if ((int)controlIndex - 1 >= InputManager.Devices.Count)
            {
                return;
            }

            if (controlIndex != ControllerNumber.KEYB_MOUSE)
            {
                // Binds the device at position n-1 of InControl's list to slot n-1 and records its
                // GUID, so plug events can later find this slot.
                controllerId.inputDevice = InputManager.Devices[(int)controlIndex - 1];
                controllerId.guid = controllerId.inputDevice.GUID;
                controllers[(int)controlIndex - 1] = controllerId;
            }
            else
            {
                // Replaces any existing keyboard entry, dropping its player binding.
                keyMouseController = controllerId;
            }
        }

        public ControllerID AssignController(PlayerNumber playerNumber, ControllerNumber controlIndex)
        {

            // Refuses a player already bound to a gamepad slot by returning null. A player held by
            // the keyboard entry is not checked, and passing NONE is refused whenever any slot is
            // unassigned.
            foreach (var controller in controllers)
            {
                if (controller != null)
                {
                    if (controller.playerNumber == playerNumber)
                    {
                        return null;
                    }
                }
            }

            if (controlIndex != ControllerNumber.KEYB_MOUSE)
            {
                // A gamepad number needs an attached device at that position and an existing slot.
                // The slot's device and GUID are kept, and only playerNumber changes.
                if ((int)controlIndex - 1 >= InputManager.Devices.Count || controllers[((int)controlIndex) - 1] == null)
                {
                    return null;
                }

                Debug.Log("Assign controller: " + controlIndex + " player: " + playerNumber);

                controllers[(int)controlIndex - 1].playerNumber = playerNumber;
                return controllers[(int)controlIndex - 1];
            }
            else
            {

                // Assumes InitController already created the keyboard entry. Any previous player
                // on it is overwritten.
                keyMouseController.playerNumber = playerNumber;
                return keyMouseController;
            }

        }

        public void UnassignController(PlayerNumber playerNumber)
        {
            // Clears every entry bound to this player, gamepads and keyboard alike, while leaving
            // the devices in their slots.
            foreach (var controller in controllers)
            {
                if (controller != null && controller.playerNumber == playerNumber)
                {
                    controller.playerNumber = PlayerNumber.NONE;
                }
            }

            if (keyMouseController != null && keyMouseController.playerNumber == playerNumber)
            {
                keyMouseController.playerNumber = PlayerNumber.NONE;
            }
        }

        public PlayerNumber FindUnassignedPlayerNumber(GameMode gameMode = GameMode.Local)
        {
            // Returns the lowest player number held by no gamepad slot and not by the keyboard
            // entry: with P1 and P3 taken, P2 comes back. NONE means every number up to
            // maxPlayerCount is in use.
            for (var playerNum = PlayerNumber.P1; playerNum < (PlayerNumber)maxPlayerCount + 1; playerNum++)
            {
                bool assigned = false;
                for (var controlNmb = ControllerNumber.C1; controlNmb < (ControllerNumber)maxPlayerCount + 1; controlNmb++)
                {
                    if (controllers[((int)controlNmb) - 1] != null && controllers[((int)controlNmb) - 1].playerNumber == playerNum)
                    {
                        assigned = true;
                        break;
                    }
                }

                if (keyMouseController != null && keyMouseController.playerNumber == playerNum)
                {
                    assigned = true;
                }

                if (!assigned)
                {
                    return playerNum;
                }
            }

            return PlayerNumber.NONE;
        }

        private void CorrectControllerIndex(ControllerID controllerId)
        {
            // The keyboard entry has no GUID in InControl's list, so it keeps its number.
            if (controllerId == null || controllerId.controllerIndex == ControllerNumber.KEYB_MOUSE)
            {
                return;
            }
            for (var i = 0; i < InputManager.Devices.Count; i++)
            {
                // InControl's device list shifts when a device is added or removed, so positions
                // there are not used: a GUID found anywhere in the list gives the slot's own
                // controller number. Empty GUIDs are skipped, and an entry whose device is
                // absent keeps its old number.
                if (InputManager.Devices[i].GUID != System.Guid.Empty && controllerId.guid == InputManager.Devices[i].GUID)
                {
                    controllerId.controllerIndex = (ControllerNumber)(Array.IndexOf(controllers, controllerId) + 1);
                }
            }
        }

        protected void ControllerUnplugged(InputDevice device)
        {
            ControllerID unplugged = null;
            // Only slots that remember a GUID take part. Each one's index is refreshed until the
            // unplugged GUID is found, after which the loop stops.
            foreach (var controller in controllers)
            {
                if (controller != null && controller.guid != System.Guid.Empty)
                {
                    Debug.Log("Unplugged Device: " + device.GUID + " Current Device: " + controller.guid);

                    CorrectControllerIndex(controller);

                    if (controller.guid == device.GUID)
                    {
                        unplugged = controller;
                        break;
                    }
                }
            }

            // Listeners run before the index is cleared, so they still see the number the device
            // had. They receive null if no slot knew the device.
            if (OnDeviceDetached != null)
            {
                OnDeviceDetached.Invoke(unplugged);
            }

            if (unplugged != null)
            {
                // The slot keeps its GUID and player, so a later ControllerPlugged call with the
                // same device restores both.
                unplugged.controllerIndex = ControllerNumber.NONE;
            }

        }

        protected void ControllerPlugged(InputDevice pluggedDevice)
        {
            // First tries to reattach a known pad by GUID, then falls back to a free slot.
            ControllerID plugged = null;
            for (int i = 0; i < maxPlayerCount; i++)
            {
                ControllerID controller = controllers[i];

                if (controller != null && controller.guid != System.Guid.Empty)
                {
                    Debug.Log("Plugged Device: " + pluggedDevice.GUID + " Current Device: " + controller.guid);

                    CorrectControllerIndex(controller);

                    if (controller.guid == pluggedDevice.GUID)
                    {
                        Debug.Log("Plugged Device Found");
                        plugged = controller;
                        plugged.inputDevice = pluggedDevice;
                        // After reattaching, the index is set to the slot number i+1, whether or
                        // not CorrectControllerIndex already did so.
                        plugged.controllerIndex = (ControllerNumber)i + 1;
                        break;
                    }
                }
            }

            // For an unknown device, a new entry is placed in the first null slot, or else in the
            // first slot with no index and no GUID.
            if (plugged == null)
            {
                Debug.Log("Plugged Device Not Found");
                plugged = new ControllerID();
                plugged.inputDevice = pluggedDevice;
                plugged.guid = pluggedDevice.GUID;

                for (int i = 0; i < controllers.Length; i++)
                {
                    if (controllers[i] == null)
                    {
                        plugged.controllerIndex = (ControllerNumber)i + 1;
                        controllers[i] = plugged;
                        break;
                    }
                    else if (controllers[i] != null)
                    {
                        // Slots that still hold a GUID are kept for their unplugged devices, so a
                        // new pad never takes over another pad's remembered slot.
                        if (controllers[i].controllerIndex == ControllerNumber.NONE && controllers[i].guid == System.Guid.Empty)
                        {
                            plugged.controllerIndex = (ControllerNumber)i + 1;
                            controllers[i] = plugged;
                            break;
                        }
                    }
                }
            }

            // Fires even when all four slots were taken and the new entry was not stored. Such an
            // entry keeps controllerIndex NONE.
            if (OnDeviceAttached != null)
            {
                OnDeviceAttached.Invoke(plugged);
            }
        }
    }
}
