/*
 * Base class for every menu screen. While the menu is active and its MenuManager is not
 * transitioning, Update polls the input manager for all players and Unity's KM buttons and axes
 * each frame. It turns them into calls to the abstract Confirm, Cancel, MenuButton and Move
 * handlers and the optional SelectLeft and SelectRight. Stick movement is edge-triggered per axis,
 * so holding a direction moves one step.
 */
using UnityEngine;

namespace Splash {
    public abstract class MenuParent : MonoBehaviour
    {
        protected bool confirm;
        protected bool cancel;
        protected bool menuButton;
        protected bool verticalDown;
        protected bool horizontalDown;
        protected float vertical;
        protected float horizontal;

        /// <summary>
        /// Stick magnitude that a direction must pass to count as pushed, and drop below to count
        /// as released.
        /// </summary>
        [SerializeField]
        protected float deadZone = 0.3f;

        public Vector3 originPos;
        /// <summary>
        /// Assigned by MenuManager.Start for each menu in its array; Update reads transitioning
        /// from it.
        /// </summary>
        public MenuManager menuManager;

        /// <summary>
        /// Serialized, so a menu can start active from the inspector; SetActive and SetInactive
        /// change it.
        /// </summary>
        [SerializeField]
        protected bool isActive = false;

        protected virtual void Start()
        {

        }

        public bool GetActive()
        {
            return isActive;
        }

        public virtual void SetActive()
        {
            Debug.Log("Menu SET ACTIVE: " + this);
            isActive = true;
        }

        public virtual void SetInactive()
        {
            Debug.Log("Menu SET INACTIVE: " + this);
            isActive = false;
        }

        protected virtual void Update()
        {
            // The input fields keep their last values while the menu is inactive or a transition
            // runs.
            if (isActive && !menuManager.transitioning)
            {
                confirm = Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED);
                cancel = Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED);
                menuButton = Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.START, SplashInputManager.ButtonStatus.WAS_PRESSED);
                vertical = Singleton<SplashInputManager>.Instance.GetStick(PlayerNumber.ALL, SplashInputManager.StickType.MOVE).y;
                horizontal = Singleton<SplashInputManager>.Instance.GetStick(PlayerNumber.ALL, SplashInputManager.StickType.MOVE).x;
                bool selectLeft = Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.LEFT_BUMP, SplashInputManager.ButtonStatus.WAS_PRESSED);
                bool selectRight = Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.RIGHT_BUMP, SplashInputManager.ButtonStatus.WAS_PRESSED);

                // Keyboard and mouse input is merged in: the KM axis is added to the stick value,
                // so the sum can exceed 1.
                confirm = confirm || Input.GetButtonDown("KMJump");
                cancel = cancel || Input.GetButtonDown("KMCancel");
                vertical += Input.GetAxis("KMVertical");
                horizontal += Input.GetAxis("KMHorizontal");

                // Handlers fire in this fixed order within a frame, so a confirm and a cancel
                // pressed together both run, confirm first.
                if (confirm)
                    Confirm();

                if (cancel)
                    Cancel();

                if (selectLeft)
                    SelectLeft();

                if (selectRight)
                    SelectRight();

                if (menuButton)
                    MenuButton();

                // Latch per axis: e.g. vertical -0.5 calls MoveDown once and sets verticalDown,
                // and staying at -0.5 does nothing. Only a value between -0.3 and 0.3 (the default
                // deadZone) clears the latch for the next step.
                if (!verticalDown && vertical < -deadZone)
                {
                    MoveDown();
                    verticalDown = true;
                }
                else if (!verticalDown && vertical > deadZone)
                {
                    MoveUp();
                    verticalDown = true;
                }
                else if (verticalDown && Mathf.Abs(vertical) < deadZone)
                {
                    verticalDown = false;
                }

                if (!horizontalDown && horizontal < -deadZone)
                {
                    MoveLeft();
                    horizontalDown = true;
                }
                else if (!horizontalDown && horizontal > deadZone)
                {
                    MoveRight();
                    horizontalDown = true;
                }
                else if (horizontalDown && Mathf.Abs(horizontal) < deadZone)
                {
                    horizontalDown = false;
                }
                
            } 
        }

        /// <summary>
        /// Empty by default; override to react to the bumpers.
        /// </summary>
        protected virtual void SelectRight()
        {

        }

        protected virtual void SelectLeft()
        {

        }

        protected abstract void Confirm();
        protected abstract void Cancel();
        protected abstract void MenuButton();
        protected abstract void MoveLeft();
        protected abstract void MoveRight();
        protected abstract void MoveUp();
        protected abstract void MoveDown();
    }
}
