using UnityEngine;
using Spine.Unity;

namespace Splash {
    /// <summary>
    /// Base for temporary super forms: reads stick or keyboard input each frame unless AI, feeds
    /// Move, and restores the original player on Finish.
    /// </summary>
    public abstract class Super : MonoBehaviour {
        public InputType m_InputType = InputType.Joystick;
        public ControllerNumber m_JoystickNumber = ControllerNumber.NONE;
        public PlayerNumber m_PlayerNumber = PlayerNumber.NONE;
        public GameObject m_OriginPlayer;
        public int m_TeamNumber;

        protected Vector2 move = Vector2.zero;
        protected Vector2 attack = Vector2.zero;
        protected GameObject pauseScreen;
        protected GameManager m_GameManager;
        protected Chronometer superTimer = new Chronometer(0, 0);

        protected bool m_Right = true;
        protected bool m_Button = false;
        protected SkeletonAnimation m_Anim;

        public SuperCollision collision;
        public bool AI = false;

        public PlayerNumber previousPlayerNumber = PlayerNumber.NONE;

        protected abstract void Move(Vector2 move, Vector2 attack, bool button);

        protected virtual void Start() {
            m_GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            pauseScreen = m_GameManager.view.pauseScreen;
            m_Anim = GetComponent<SkeletonAnimation>();
        }

        protected void Flip() {
            m_Right = !m_Right;
            transform.localScale = new Vector3(-1f * transform.localScale.x, transform.localScale.y,
                transform.localScale.z);
        }

        public float GetSuperPeriod() {
            return superTimer.period;
        }

        protected virtual void StayOnScreen() {
            //Correct the position of the player relatively to the borders of the zone
            //Get position of the player
            float posX = transform.position.x;
            float posY = transform.position.y;
            //newZoneSize.x = originCameraSize.x * 16/9 (Calcul to get the half of the screen width we want to get
            Vector2 newZoneSize = new Vector2(Camera.main.GetComponent<ZoomingCamera>().originCameraSize * 16f / 9f,
                Camera.main.GetComponent<ZoomingCamera>().originCameraSize);

            //Corrige
            if (Camera.main.GetComponent<MovingCamera>()) {
                // Clamping is done relative to the moving camera's offset, then the offset is
                // added back, so the box follows the camera.
                posX -= Camera.main.GetComponent<MovingCamera>().movingPos.x;
                posY -= Camera.main.GetComponent<MovingCamera>().movingPos.y;
            }

            if (posX > newZoneSize.x) posX = newZoneSize.x;
            if (posX < -newZoneSize.x) posX = -newZoneSize.x;
            if (posY > newZoneSize.y) posY = newZoneSize.y;
            if (posY < -newZoneSize.y) posY = -newZoneSize.y;

            //Corrige
            if (Camera.main.GetComponent<MovingCamera>()) {
                posX += Camera.main.GetComponent<MovingCamera>().movingPos.x;
                posY += Camera.main.GetComponent<MovingCamera>().movingPos.y;
            }

            //We replace the player where the script tells us it should be. If the player is in the screen then it is like it was before
            transform.position = new Vector3(posX, posY, 0);
        }

        /// <summary>
        /// Same clamp as StayOnScreen but returns the point instead of moving this object; z is
        /// dropped, so the result lies on z = 0.
        /// </summary>
        protected virtual Vector2 NewPosOnScreen(float x, float y) {
            //Get position of the player
            //newZoneSize.x = originCameraSize.x * 16/9 (Calcul to get the half of the screen width we want to get
            Vector2 newZoneSize = new Vector2(Camera.main.GetComponent<ZoomingCamera>().originCameraSize * 16f / 9f,
                Camera.main.GetComponent<ZoomingCamera>().originCameraSize);

            //Corrige
            if (Camera.main.GetComponent<MovingCamera>()) {
                x -= Camera.main.GetComponent<MovingCamera>().movingPos.x;
                y -= Camera.main.GetComponent<MovingCamera>().movingPos.y;
            }

            //Correct the position of the player relatively to the borders of the zone
            if (x > newZoneSize.x) x = newZoneSize.x;
            if (x < -newZoneSize.x) x = -newZoneSize.x;
            if (y > newZoneSize.y) y = newZoneSize.y;
            if (y < -newZoneSize.y) y = -newZoneSize.y;

            //Corrige
            if (Camera.main.GetComponent<MovingCamera>()) {
                x += Camera.main.GetComponent<MovingCamera>().movingPos.x;
                y += Camera.main.GetComponent<MovingCamera>().movingPos.y;
            }

            //We replace the player where the script tells us it should be. If the player is in the screen then it is like it was before
            Vector2 newPos = new Vector2(x, y);
            return newPos;
        }

        protected virtual void Update() {
            if (!AI) {
                if (m_InputType == InputType.Joystick && m_JoystickNumber != ControllerNumber.NONE) {
                    m_Button = Singleton<SplashInputManager>.Instance.GetButton(m_PlayerNumber,
                        SplashInputManager.ButtonAction.SUPER, SplashInputManager.ButtonStatus.WAS_PRESSED);
                    move = Singleton<SplashInputManager>.Instance.GetStick(m_PlayerNumber,
                        SplashInputManager.StickType.MOVE);
                    attack = Singleton<SplashInputManager>.Instance.GetStick(m_PlayerNumber,
                        SplashInputManager.StickType.SHOOT);
                    if (pauseScreen != null && Singleton<SplashInputManager>.Instance.GetButton(m_PlayerNumber,
                        SplashInputManager.ButtonAction.START, SplashInputManager.ButtonStatus.WAS_PRESSED))
                        pauseScreen.GetComponent<PauseScreen>().Pause(m_PlayerNumber);
                }
                else if (m_InputType == InputType.KeyboardMouse) {
                    if (pauseScreen != null && Input.GetButtonDown("KMConfirm"))
                        pauseScreen.GetComponent<PauseScreen>().Pause(m_PlayerNumber);

                    // Keyboard button is only ever set here; line 614 clears it after each Move so
                    // a press counts once.
                    if (Input.GetButtonDown("KMFire") || Input.GetButtonDown("KMJump")) m_Button = true;
                    // Mouse aim updates only while fire is held; otherwise the last direction is
                    // kept.
                    if (Input.GetButton("KMFire")) {
                        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        attack = pos - transform.position;
                        attack.Normalize();
                    }

                    move = new Vector2(Input.GetAxis("KMHorizontal"), Input.GetAxis("KMVertical"));
                }
            }

            Move(move, attack, m_Button);

            m_Button = false;
        }

        /// <summary>
        /// Order matters: the original is reactivated before UnSuper, and this object is destroyed
        /// last.
        /// </summary>
        protected virtual void Finish() {
            m_OriginPlayer.SetActive(true);
            m_OriginPlayer.GetComponent<PlayerCharacter>().UnSuper();
            Destroy(gameObject);
        }
    }
}
