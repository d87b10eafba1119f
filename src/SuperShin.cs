/*
 * Runs a dashing super that drifts at normal speed and dashes at enemies. It ends when the super
 * animation's duration elapses or when the third dash finishes. When not dashing, Move takes
 * AutoAim's direction to an enemy within aimRange and starts a dash at once. Otherwise it follows
 * input, where the button starts a dash; with no input it follows a random direction that
 * FocusDirectionOnCenter turns back at the screen edges. A dash lasts 0.5 s and ramps from
 * normalSpeed to targetSpeed over its first 0.1 s. Finish stops and releases the sound instance
 * started in Start.
 */
using UnityEngine;

namespace Splash
{
    public class SuperShin : Super
    {
        /// <summary>
        /// An enemy's center must be closer than this for AutoAim to return a direction.
        /// </summary>
        public float				aimRange = 1.0f;

        [SerializeField]
        private float				normalSpeed = 5;
        [SerializeField]
        private float				targetSpeed = 20;
        /// <summary>
        /// Wander direction used when there is no input; it is picked once when input stops and
        /// mirrored at the screen edges.
        /// </summary>
        private UnityEngine.Vector3	randomDirection = UnityEngine.Vector3.zero;
        //wasMoving permet de savoir si le joueur a bougé avant
        private bool				wasMoving = true;
        private UnityEngine.Vector3 targetDirection;
        private bool				targeting;

        /// <summary>
        /// Each dash lasts 0.5 s, and targetTimer restarts on every dash.
        /// </summary>
        private Chronometer targetTimer = new Chronometer(-1, 0.5f);
        /// <summary>
        /// Time over which dash speed ramps linearly from normalSpeed to targetSpeed.
        /// </summary>
        private float		targetingAccelerationPeriod = 0.1f;
        /// <summary>
        /// Dashes started so far; reaching targetMaxNmb ends the super once the last dash's timer
        /// is over.
        /// </summary>
        private int			targetDashNmb;
        private const int	targetMaxNmb = 3;

		private FMOD.Studio.EventInstance shinSoundEventInstance;
		[FMODUnity.EventRef]
		[SerializeField]
		private string			superShinEvent;

        protected override void Start()
        {
            base.Start();

			// The instance is kept so that Finish can stop and release it.
			this.shinSoundEventInstance = SoundManager.CreateSoundInstance(this.superShinEvent);
			this.shinSoundEventInstance.start();

            superTimer.period = m_Anim.skeletonDataAsset.GetSkeletonData(false).FindAnimation("super").duration;
			superTimer.Reset();
        }

        protected override void Update()
        {
            // The AI only re-steers while not dashing, toward the nearest eligible enemy of
            // another team.
            if (AI && !targeting)
            {
                float min = -1;
                Vector3 dir = Vector3.zero;
                foreach (GameObject go in m_GameManager.players)
                {
                    if (go)
                    {
                        var player = go.GetComponent<PlayerCharacter>();
                        if (player)
                        {
                            if (player.playerNumber != m_PlayerNumber && !player.isInvincible() && !player.isRespawning && !player.GetComponent<GhostPlayer>().enabled && !player.playerItems.GoldPack)
                            {
                                if (m_TeamNumber == player.teamNumber)
                                continue;
                                if (min < 0 || (player.transform.position - this.transform.position).magnitude < min)
                                {
                                    dir = player.transform.position - this.transform.position;
                                    min = dir.magnitude;
                                }
                            }
                        }
                    }
                }
                if (min > 0)
                {
                    this.move = dir.normalized;
                }
            }
            base.Update();

			if (AI)
			{
				// Steering is cleared after use, so an AI without a target passes no input.
				this.move = Vector3.zero;
			}

            superTimer.Update(Time.deltaTime);
            // Ends either on the super timer or once the third dash has run its 0.5 s.
            if ((superTimer.Over() || (targetDashNmb == targetMaxNmb && targetTimer.Over())))
            {
                Finish();
            }
            // Clamps the position first, then bounces the wander direction off the screen bounds.
            StayOnScreen();
            FocusDirectionOnCenter();
        }

        protected void FocusDirectionOnCenter()
        {
            // The bounds are the original camera size in height and 16/9 of it in width, centered
            // on the moving camera's offset when present. Example: size 9 gives x within ±8 and y
            // within ±4.5.
            Vector2 screenSize = new Vector2(Camera.main.GetComponent<ZoomingCamera>().originCameraSize * 16f / 9f, Camera.main.GetComponent<ZoomingCamera>().originCameraSize);
            Vector3 offset = Vector3.zero;
            Vector3 playerPos = transform.position;
            if (Camera.main.GetComponent<MovingCamera>())
            {
                offset = Camera.main.GetComponent<MovingCamera>().movingPos;
            }
            float temX = randomDirection.x, temY = randomDirection.y;
            // A component flips only while the body is outside the bound and still heading
            // outward, so it is not flipped back on the way in. Example: at x 8.2 with temX 0.5
            // and bound 8, temX becomes -0.5.
            if ((((playerPos.x > screenSize.x / 2 + offset.x) && (temX > 0)) || ((playerPos.x < -screenSize.x / 2 + offset.x) && (temX < 0))))
            {
                temX = -temX;
            }
            if ((((playerPos.y > screenSize.y / 2 + offset.y) && (temY > 0)) || ((playerPos.y < -screenSize.y / 2 + offset.y) && (temY < 0))))
            {
                temY = -temY;
            }
            randomDirection = new Vector3(temX, temY);
        }

        protected override void Move(Vector2 move, Vector2 attack, bool button)
        {
            float spdTmp = 0f;
            Vector3 tmpMove = Vector3.zero;

            if (targeting)
            {
                targetTimer.Update(Time.deltaTime);
                if (targetTimer.Over())
                {
                    // The dash still moves on the frame its timer ends, and the next Move goes
                    // back to aiming.
                    targeting = false;
                }
                tmpMove = targetDirection;
                if (targetTimer.Current() * targetTimer.period < targetingAccelerationPeriod)
                {
                    // Linear ramp: with the default speeds, when Current() times period is 0.05,
                    // speed is 5 + 15·0.05/0.1 = 12.5.
                    spdTmp = normalSpeed + (targetSpeed - normalSpeed) * ((targetTimer.Current() * targetTimer.period) / targetingAccelerationPeriod);
                }
                else
                {
                    // Same ramp computed from the timer's time, reaching full targetSpeed after
                    // 0.1.
                    if (targetTimer.time < targetingAccelerationPeriod)
                        spdTmp = normalSpeed + (targetSpeed - normalSpeed) * ((targetTimer.time) / targetingAccelerationPeriod);
                    else
                        spdTmp = targetSpeed;
                }
            }
            else
            {
                // An enemy within aimRange starts a dash in its direction at once, and this first
                // frame still moves at normalSpeed.
                tmpMove = AutoAim();
                if (tmpMove == Vector3.zero)
                {
                    if (move != Vector2.zero)
                    {
                        wasMoving = true;
                        tmpMove = move;
                        // The button starts a manual dash along the input, which counts toward the
                        // three-dash limit.
                        if (button)
                        {
                            targetDirection = tmpMove;
                            targeting = true;
                            targetTimer.Reset();
                            targetDashNmb++;
                        }
                    }
                    else
                    {
                        // wasMoving makes the random direction get picked once per stop rather
                        // than every frame.
                        if (wasMoving)
                        {
                            randomDirection = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0).normalized;
                            wasMoving = false;
                        }
                        tmpMove = randomDirection;
                    }
                }
                else
                {
                    targetDirection = tmpMove;
                    targeting = true;
                    targetTimer.Reset();
                    targetDashNmb++;
                }
                spdTmp = normalSpeed;
            }
            tmpMove.Normalize();

			// rotation by absolut
            float orientation = 0f;
            if (tmpMove.x < 0)
            {
                // For leftward motion the angle of the reversed vector is used, which keeps
                // rotation within [-90, 90] while Flip handles facing. Example: (-1, 0) gives 0
                // degrees and a flip to the left.
                orientation = Mathf.Atan2(-tmpMove.y, -tmpMove.x) / Mathf.PI * 180;
            }
            else
            {
                orientation = Mathf.Atan2(tmpMove.y, tmpMove.x) / Mathf.PI * 180;
            }
            transform.eulerAngles = new Vector3(0, 0, orientation);

            transform.position += tmpMove * spdTmp * Time.deltaTime;

            // Flips when m_Right disagrees with the horizontal direction; a zero x leaves facing
            // unchanged.
            if (tmpMove.x < 0 && m_Right)
            {
                Flip();
            }
            else if (tmpMove.x > 0 && !m_Right)
            {
                Flip();
            }
        }

        protected override void Finish()
        {
			// Stops the sound immediately and releases the instance created in Start.
			this.shinSoundEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			this.shinSoundEventInstance.release();

            // The origin player reappears where the super ended.
            m_OriginPlayer.transform.position = transform.position;
            base.Finish();
        }

        private Vector3 AutoAim()
        {
            PlayerNumber player = PlayerNumber.NONE;
            float min = -1;
            foreach (GameObject p in m_GameManager.players)
            {
                if (p != null && p.activeSelf)
                {
                    var pc = p.GetComponent<PlayerCharacter>();
                    if (pc == null || pc.gameManager == null)
                    continue;
                    if (pc.teamNumber == m_TeamNumber)
                    continue;
                    if (!pc.playerItems.GoldPack && pc.playerNumber != m_PlayerNumber && !pc.isRespawning && !pc.isInvincible() && !pc.GetComponent<GhostPlayer>().enabled)
                    {
                        // Distance is measured to each enemy's centerPosition.
                        float dist = (pc.centerPosition - transform.position).magnitude;
                        if (min < 0 || min > dist)
                        {
                            min = dist;
                            player = pc.playerNumber;
                        }
                    }
                }
            }

            // Relies on player number n being stored at index n-1 of players; a nearest enemy at
            // or beyond aimRange gives zero.
            if (player != PlayerNumber.NONE && min < aimRange && m_GameManager.players[(int)player - 1].GetComponent<PlayerCharacter>() != null)
            {
                return (m_GameManager.players[(int)player - 1].GetComponent<PlayerCharacter>().centerPosition - transform.position).normalized;
            }
            return Vector3.zero;
        }
    }
}
