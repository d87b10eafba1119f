/*
 * Reads one player's controller or keyboard-and-mouse input each frame and feeds it to the sibling
 * MenuPlayerCharacter on each physics step. Update stores stick and button states in fields, turns
 * the arm, and handles cancel (unready, unselect and destroy), team cycling, an expo-mode idle
 * timeout, and a directional input sequence that ends in SetRandomChar. FixedUpdate passes the
 * stored values to Move and clears the one-shot dash flag. Start needs the character's
 * "Anim/ArmPivot" children to exist already.
 */
using UnityEngine;

namespace Splash
{
    public class MenuUserControl : MonoBehaviour
    {
        protected Arm armController;

        private MenuPlayerCharacter charPlayer;

        /// <summary>
        /// Stick values at or below 0.1 in size count as idle, both for the input sequence and for
        /// resetting the idle timer.
        /// </summary>
        private float m_DeadZone = 0.1f;

        /// <summary>
        /// Set on a stomp press in Update and cleared after FixedUpdate hands it to Move, so each
        /// press reaches Move once.
        /// </summary>
        protected bool m_DashPrep = false;

        /// <summary>
        /// The vertical axis of the move stick; besides driving the reactor, it supplies the up and
        /// down steps of the input sequence.
        /// </summary>
        public float m_Reactor;
        public float m_Move;
        protected Vector3 m_Attack;

        public ControllerNumber control = ControllerNumber.NONE;

        /// <summary>
        /// Used only in expo mode: 30 s with no stick movement past the dead zone removes the
        /// player.
        /// </summary>
        private Chronometer m_InactiveTimer = new Chronometer(-1.0f, 30.0f);

        // Konami code
        private KonamiState konamiState = KonamiState.DEFAULT;
        /// <summary>
        /// Set after the last directional step; while true, a cancel press feeds the sequence
        /// instead of leaving the selection.
        /// </summary>
        private bool isKonaming = false;
        /// <summary>
        /// Each step of the sequence must follow the previous one within 0.5 s.
        /// </summary>
        private Chronometer konamiTimer = new Chronometer(-1f, .5f);
        /// <summary>
        /// Forces the stick back to neutral between two presses in the same direction (up, up and
        /// down, down).
        /// </summary>
        private bool wasDown = false;

        enum KonamiState
        {
            DEFAULT,
            UP1,
            UP2,
            DOWN1,
            DOWN2,
            LEFT1,
            RIGHT1,
            LEFT2,
            RIGHT2,
            B,
            SELECTED,
        }

        /// <summary>
        /// transform.Find returns null when a child is missing, so the chained lookup needs the
        /// "Anim" and "ArmPivot" objects built by the character's Init.
        /// </summary>
        private void Start()
        {
            charPlayer = GetComponent<MenuPlayerCharacter>();
            // The controls list is indexed by playerNumber - 1.
            control = charPlayer.menu.menuDataManager.gameData.controls[(int)charPlayer.playerNumber - 1];
            armController = transform.Find("Anim").Find("ArmPivot").GetComponent<Arm>();

            if (GlobalConfig.Instance.expoMode == true)
            {
                m_InactiveTimer.Reset();
            }
        }

        // For states update like player menu information, etc.
        private void Update()
        {
            // While the player or the menu is inactive no input is read, but FixedUpdate still
            // passes the last stored values to Move.
            if (!charPlayer.isActive || !charPlayer.menu.GetActive())
            {
                return;
            }

            if (GlobalConfig.Instance.expoMode == true)
            {
                m_InactiveTimer.Update(Time.deltaTime);
                // On timeout the player is unreadied if needed, unselected and destroyed, and
                // nothing else runs this frame.
                if (m_InactiveTimer.Over())
                {
                    // Unready player
                    if (charPlayer.menu.GetPlayerReady(this.charPlayer.playerNumber))
                    {
                        charPlayer.menu.SetPlayerUnready(this.charPlayer.playerNumber);
                    }

                    // Unselect player
                    charPlayer.menu.CharPlayerUnselect(charPlayer.playerNumber, true, true);

                    // Destory object
                    Destroy(this.gameObject);
                    return;
                }
            }

            bool confirmPressed = false;
            bool cancelPressed = false;

            // If controller is assigned
            if ((int)control > 0 || control == ControllerNumber.KEYB_MOUSE)
            {
                // Vibration if it shakes
                if (charPlayer.isShacking)
                {
                    // Vibration is 0.7 for a strong shake, 0.35 for a slow shake, and off
                    // otherwise.
                    SplashInputManager.Instance.Vibrate(charPlayer.playerNumber, 0.7f);
                }
                else if (charPlayer.isSlowShacking)
                {
                    SplashInputManager.Instance.Vibrate(charPlayer.playerNumber, 0.35f);
                }
                else
                {
                    SplashInputManager.Instance.Vibrate(charPlayer.playerNumber, 0.0f);
                }

                // Reactor configuration
                m_Reactor = SplashInputManager.Instance.GetStick(charPlayer.playerNumber, SplashInputManager.StickType.MOVE).y;
                if (Mathf.Abs(m_Reactor) > m_DeadZone) m_InactiveTimer.Reset();

                // Cancel was pressed, unready
                if (SplashInputManager.Instance.GetButton(charPlayer.playerNumber, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED))
                {
                    // During the sequence, cancel is only recorded, for the step after the last
                    // right.
                    if (isKonaming) cancelPressed = true;
                    else
                    {
                        // Otherwise cancel unreadies, unselects and destroys this player, and the
                        // return skips the rest of the frame.
                        charPlayer.menu.SetPlayerUnready(this.charPlayer.playerNumber);
                        charPlayer.menu.CharPlayerUnselect(this.charPlayer.playerNumber, false, false, this.transform);
                        Destroy(this.gameObject);
                        return;
                    }
                }

                // Stomp button, dash
                if (SplashInputManager.Instance.GetButton(charPlayer.playerNumber, SplashInputManager.ButtonAction.STOMP, SplashInputManager.ButtonStatus.WAS_PRESSED))
                {
                    m_DashPrep = true;
                }

                confirmPressed = SplashInputManager.Instance.GetButton(charPlayer.playerNumber, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED);

                // Arm rotate configuration and move settings, also apply for keyboard support
                Vector2 inVec = SplashInputManager.Instance.GetStick(charPlayer.playerNumber, SplashInputManager.StickType.SHOOT);
                if (control == ControllerNumber.KEYB_MOUSE)
                {
                    // For keyboard and mouse, the player's position is subtracted from the SHOOT
                    // stick value to get a direction from the player; inverse fire flips it and no
                    // fire button gives zero. For example, a value (3, 1) with the player at (1,
                    // 1) gives (2, 0), which is clamped to (1, 0).
                    if (Input.GetButton("KMFire"))
                    {
                        inVec -= transform.position.to2();
                    }
                    else if (Input.GetButton("KMInvFire"))
                    {
                        inVec -= transform.position.to2();
                        inVec = -inVec;
                    }
                    else
                    {
                        inVec = Vector2.zero;
                    }

                    if (inVec.magnitude > 1f) inVec.Normalize();
                }
                // Each axis has its own 0.1 threshold; when both are inside it, the attack is zero
                // and the arm keeps its angle.
                if (inVec.x > 0.1 || inVec.x < -0.1 || inVec.y > 0.1 || inVec.y < -0.1)
                {
                    m_Attack = new Vector3(inVec.x, inVec.y, 0);
                    if (m_Attack.magnitude > m_DeadZone) m_InactiveTimer.Reset();
                    float adAngle = Arm.Attack2Angle(m_Attack, transform.localScale.x);

                    // The arm does not turn while a laser is firing or while the scatter gun's
                    // contact timer is still running.
                    if (armController != null && armController.laserMode != LaserMode.FIRE)
                    {
                        if (armController.gunMode != GunMode.ScatterGun || armController.contactShotGunTimer.Over())
                        {
                            armController.angle = adAngle;
                        }
                    }
                }
                else
                {
                    m_Attack = Vector3.zero;
                }

                m_Move = SplashInputManager.Instance.GetStick(charPlayer.playerNumber, SplashInputManager.StickType.MOVE).x;
                if (Mathf.Abs(m_Move) > m_DeadZone) m_InactiveTimer.Reset();

                // Team change in unlinked mode
                if (charPlayer.menu.menuDataManager.gameData.versusMode == VersusMode.UnlinkTeamVersus)
                {
                    // Team change
                    if (SplashInputManager.Instance.GetButton(charPlayer.playerNumber, SplashInputManager.ButtonAction.RIGHT_BUMP, SplashInputManager.ButtonStatus.WAS_PRESSED))
                    {
                        // Teams wrap within 1 to 4: 4 + 1 becomes 1 and 1 - 1 becomes 4, which
                        // keeps the colour index in SetTeamNumber between 0 and 3.
                        charPlayer.teamNumber += 1;
                        if (charPlayer.teamNumber > 4) charPlayer.teamNumber = 1;
                        charPlayer.SetTeamNumber();
                    }
                    if (SplashInputManager.Instance.GetButton(charPlayer.playerNumber, SplashInputManager.ButtonAction.LEFT_BUMP, SplashInputManager.ButtonStatus.WAS_PRESSED))
                    {
                        charPlayer.teamNumber -= 1;
                        if (charPlayer.teamNumber <= 0) charPlayer.teamNumber = 4;
                        charPlayer.SetTeamNumber();
                    }
                }
            }

            // Konami code special selection
            konamiTimer.Update(Time.deltaTime);
            // Any 0.5 s pause resets the sequence, except once SELECTED is reached, which stays
            // for the life of this object.
            if (konamiTimer.Over() && konamiState != KonamiState.SELECTED)
            {
                wasDown = false;
                isKonaming = false;
                konamiState = KonamiState.DEFAULT;
            }
            switch (konamiState)
            {
                case KonamiState.DEFAULT:
                    // The sequence can only start for a slot whose random flag is set;
                    // SetRandomChar clears that flag.
                    if (m_Reactor > m_DeadZone && charPlayer.menu.menuDataManager.gameData.random[(int)charPlayer.playerNumber - 1])
                    {
                        konamiState = KonamiState.UP1;
                        wasDown = true;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.UP1:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    if (wasDown)
                    {
                        // The second up counts only after the stick has dropped back below the
                        // dead zone.
                        if (m_Reactor < m_DeadZone) wasDown = false;
                    }

                    if (m_Reactor > m_DeadZone && !wasDown)
                    {
                        konamiState = KonamiState.UP2;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.UP2:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    if (m_Reactor < -m_DeadZone)
                    {
                        konamiState = KonamiState.DOWN1;
                        wasDown = true;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.DOWN1:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    if (wasDown)
                    {
                        if (m_Reactor > -m_DeadZone) wasDown = false;
                    }

                    if (m_Reactor < -m_DeadZone && !wasDown)
                    {
                        konamiState = KonamiState.DOWN2;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.DOWN2:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    // Left and right alternate, so these steps need no return to neutral in
                    // between.
                    if (m_Move < -m_DeadZone)
                    {
                        konamiState = KonamiState.LEFT1;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.LEFT1:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    if (m_Move > m_DeadZone)
                    {
                        konamiState = KonamiState.RIGHT1;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.RIGHT1:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    if (m_Move < -m_DeadZone)
                    {
                        konamiState = KonamiState.LEFT2;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.LEFT2:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    if (m_Move > m_DeadZone)
                    {
                        konamiState = KonamiState.RIGHT2;
                        isKonaming = true;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.RIGHT2:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    // cancelPressed can only be true while isKonaming, so this step cannot be
                    // skipped by an ordinary cancel.
                    if (cancelPressed)
                    {
                        konamiState = KonamiState.B;
                        konamiTimer.Reset();
                    }
                    break;
                case KonamiState.B:
                    Debug.Log("KONAMI STATE: " + konamiState);
                    if (confirmPressed)
                    {
                        konamiState = KonamiState.SELECTED;
                        isKonaming = false;
                        // The sequence ends here: isKonaming is cleared and the random character's
                        // super-prep animation starts.
                        charPlayer.SetRandomChar();
                        AchievementSystem.Instance.ActivateAchievement(GlobalAchievement.RANDMAN);
                    }
                    break;
            }
        }

        private void FixedUpdate()
        {
            // Super and jump are always passed as false from this control.
            charPlayer.Move(m_Move, false, m_Reactor, m_Attack, m_DashPrep, false);

            m_DashPrep = false;
        }
    }
}
