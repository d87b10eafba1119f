/*
 * Drives a sentry that orbits its owner, either a PlayerCharacter or a Super, for a limited
 * lifetime and fires water projectiles at nearby enemies. Start scales the lifetime by the game's
 * item duration setting, schedules destruction and starts a looping sound that OnDestroy stops.
 * Each FixedUpdate removes the sentry if its owner is gone, spawns sparkles early on, blinks near
 * the end, then calls Move, AutoAim and Shoot in that order. AutoAim returns a unit firing
 * direction, or zero when there is no target. Shoot turns that direction into a cannon angle and a
 * spawned Wata that carries the owner's player and team numbers.
 */
using UnityEngine;

namespace Splash
{
    public class SentiGun : MonoBehaviour
    {
        public Wata wataPrefab;
        /// <summary>
        /// Owner when the sentry belongs to a player. When this is null, super is used instead, and
        /// the sentry removes itself if both are absent.
        /// </summary>
        public PlayerCharacter pChar;
        public Super super;

        /// <summary>
        /// Seconds per full orbit around the owner, used in Move.
        /// </summary>
        public float period = 2.0f;

        protected GameObject canon;

        [SerializeField]
        protected MeshRenderer meshRenderer;
        protected MeshRenderer canonMeshRenderer;

        protected Spine.Unity.SkeletonAnimation m_Anim;

        /// <summary>
        /// Minimum spacing between shots: Shoot resets it, and FixedUpdate fires only once it is
        /// over.
        /// </summary>
        protected Chronometer attackTimer = new Chronometer(-1f, 0.2f);

        /// <summary>
        /// Age in seconds, advanced each FixedUpdate; it drives the orbit angle and the end-of-life
        /// blink.
        /// </summary>
        public float time = 0.0f;
        /// <summary>
        /// Constant phase offset added to time in the orbit formula, so sentries with different
        /// values sit at different points on the same circle.
        /// </summary>
        public float deltaTime = 0.0f;
        protected GameManager gameManager;
        /// <summary>
        /// Range in world units, used for both player and arcade targets.
        /// </summary>
        private const float shootingMagnitude = 9.6f;

        public GameObject sparklePrefab;
        /// <summary>
        /// Remaining time for spawning sparkles. It counts down from one second, so sparkles appear
        /// only just after spawning.
        /// </summary>
        protected float sparklePeriod = 1.0f;
        protected Chronometer sparkleTimer = new Chronometer(-1f, 0.1f);
        /// <summary>
        /// Orbit radius in world units.
        /// </summary>
        public float amplitude = 1.0f;
        /// <summary>
        /// Lifetime in seconds before Start's scaling: 10 becomes 5 with Half and 20 with Twice.
        /// </summary>
        public float ttl = 10.0f;

        public int teamNumber;

        public bool isMoving = true;

        public PlayerNumber playerNumber = PlayerNumber.NONE;

        [FMODUnity.EventRef]
        [SerializeField]
        string sentiShootEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        string sentiLoopEvent;

        FMOD.Studio.EventInstance sentiLoopSound;

        /// <summary>
        /// How long the shoot animation is held before FixedUpdate switches back to the looping
        /// idle animation.
        /// </summary>
        protected Chronometer shootTimer = new Chronometer(-1f, 0.233f);

        // Use this for initialization
        protected virtual void Start()
        {
            // The result is dereferenced at once, so an object named GameManager must exist.
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

            if (gameManager.gameData.itemDuration == ItemDuration.Half)
            {
                ttl = ttl / 2;
            }
            else if (gameManager.gameData.itemDuration == ItemDuration.Twice)
            {
                ttl = ttl * 2;
            }

            // Destruction is scheduled once here. The blink below starts one second before ttl.
            Destroy(gameObject, ttl);
            // The Canon child is required: Shoot rotates it and spawns projectiles at it, and
            // AutoAim measures player distances from it.
            canon = transform.Find("Canon").gameObject;

            if(meshRenderer == null)
                meshRenderer = gameObject.GetComponent<MeshRenderer>();
            canonMeshRenderer = canon.GetComponent<MeshRenderer>();
            m_Anim = canon.GetComponent<Spine.Unity.SkeletonAnimation>();

            if(!string.IsNullOrEmpty(sentiLoopEvent))
            {
                sentiLoopSound = SoundManager.CreateSoundInstance(sentiLoopEvent);
                sentiLoopSound.start();
                // Attached with the sentry's Rigidbody2D so the loop follows the orbiting sentry.
                FMODUnity.RuntimeManager.AttachInstanceToGameObject(sentiLoopSound, this.transform, this.GetComponent<Rigidbody2D>());
            }
        }

        private void OnDestroy()
        {
            if (sentiLoopSound != null)
            {
                sentiLoopSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                sentiLoopSound.release();
            }
        }

        protected virtual void FixedUpdate()
        {
            // A missing or respawning player owner ends the sentry at once, but only when super is
            // null; a Super-owned sentry is never removed here.
            if ((pChar == null || pChar.GetComponent<PlayerCharacter>().isRespawning) && super == null)
            {
                Destroy(gameObject);
                return;
            }

            if (sparklePeriod > 0)
            {
                if (sparkleTimer.Over())
                {
                    GameObject sparkle = Instantiate(sparklePrefab);
                    sparkle.transform.position = transform.position;
                    sparkleTimer.Reset();
                }
                else
                {
                    sparkleTimer.Update(Time.deltaTime);
                }
                sparklePeriod -= Time.deltaTime;
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed timestep, so time advances in fixed
            // steps.
            time += Time.deltaTime;

            // In the last second of its lifetime the sentry blinks in 0.15 s off and 0.15 s on
            // phases to warn that it is about to vanish.
            if(time > ttl - 1.0f)
            {
                // For example with ttl 10, at time 9.1 the remainder is about 0.1 so both
                // renderers are hidden, and at 9.2 it is about 0.2 so they show again.
                if((time % 0.3f) < 0.15f)
                {
                    meshRenderer.enabled = false;
                    canonMeshRenderer.enabled = false;
                }
                else
                {
                    meshRenderer.enabled = true;
                    canonMeshRenderer.enabled = true;
                }
            }

            // Move runs before AutoAim so aiming uses this tick's cannon position.
            Move();

            Vector3 attack = AutoAim();
            attackTimer.Update(Time.deltaTime);
            // A zero vector from AutoAim means there is no target.
            if(attack != Vector3.zero && attackTimer.Over())
            {
                Shoot(attack);
            }

            shootTimer.Update(Time.deltaTime);

            // Once shootTimer is over, the idle loop is reassigned on every tick until the next
            // shot.
            if(shootTimer.Over())
            {
                m_Anim.loop = true;
                m_Anim.AnimationName = "idle";
            }
        }

        protected virtual void Move()
        {
            Vector3 characterPosition = Vector3.zero;

            if (pChar != null)
            {
                // Player and team numbers are copied from the owner every tick, so Shoot tags
                // projectiles with the owner's current values.
                playerNumber = pChar.playerNumber;
                teamNumber = pChar.teamNumber;
                characterPosition = pChar.centerPosition;
            }
            else if(super != null)
            {
                playerNumber = super.m_PlayerNumber;
                teamNumber = super.m_TeamNumber;
                characterPosition = super.transform.position;
            }

            if (isMoving == true)
            {
                // Places the sentry on a circle of radius amplitude around the owner. With period
                // 2 and time plus deltaTime equal to 0.5, the angle is π/2, which puts the sentry
                // amplitude units straight above; a full turn takes period seconds.
                transform.position = characterPosition + amplitude * new Vector3(Mathf.Cos(2.0f * Mathf.PI * (time + deltaTime) / period), Mathf.Sin(2.0f * Mathf.PI * (time + deltaTime) / period), 0.0f);
            }
        }

        protected virtual void Shoot(Vector3 attack)
        {
            Vector3 unit = attack;

            // need a normalized unit vector
            float angle = Mathf.Acos(unit.x * 1.0f / Mathf.Sqrt(unit.x * unit.x + unit.y * unit.y)) / Mathf.PI * 180.0f;

            // angle must be in [0,180] because unit vector normalized
            angle %= 180.0f;

            // Acos yields only 0 to 180 degrees, so a downward direction flips the sign: (0.6,
            // -0.8) gives acos(0.6) ≈ 53.13, which becomes -53.13.
            if (unit.y < 0.0f)
            {
                angle = -angle;
            }

            canon.transform.eulerAngles = new Vector3(0.0f, 0.0f, angle);

            Wata wata = Instantiate(wataPrefab);
            // The layer name is Water followed by the team number, so team 2 gives Water2.
            wata.layer = "Water" + teamNumber;

            if(super != null)
            {
                wata.isSuper = true;
            }

            wata.originPlayerNumber = playerNumber;
            wata.playerNumber = playerNumber;
            wata.teamNumber = teamNumber;
            wata.isSenti = true;
            wata.initAngle = angle;
            wata.transform.position = canon.transform.position;
            // Both timers restart here: attackTimer gates the next shot, and shootTimer holds the
            // shoot animation before idle returns.
            attackTimer.Reset();

            SoundManager.PlayOneShot(sentiShootEvent, transform.position);
            shootTimer.Reset();
            m_Anim.loop = false;
            m_Anim.AnimationName = "shoot";
            m_Anim.ResetAnimation();
        }

        protected virtual Vector3 AutoAim()
        {
            if (pChar == null && super == null)
            {
                return Vector3.zero;
            }


            float v0 = 20; // initial projectile speed
            float g = 9.81f; // gravity value. tune it to pace the projectile fall better

            // Effective gravity is 9.81 × 0.8 = 7.848.
            g *= 0.8f;

            float minMagnitude = -1;
            Vector3 minAttack = Vector3.zero;
            Vector3 somePosition = canon.transform.position;


            GameObject minMagnitudePlayer = null;

            foreach (GameObject go in gameManager.players)
            {


                if (go == null || go.GetComponent<PlayerCharacter>() == null)
                {
                    continue;
                }

                if (pChar != null)
                {
                    int teamGo = go.GetComponent<PlayerCharacter>().teamNumber;
                    if (teamGo == pChar.teamNumber)
                    {
                        continue;
                    }
                }
                else if (super != null)
                {
                    int teamGo = go.GetComponent<PlayerCharacter>().teamNumber;
                    // Integer halving groups teams in pairs. With m_TeamNumber 1 the right side is
                    // 0, so players on teams 0 and 1 are skipped; with m_TeamNumber 3 it is 1,
                    // which skips teams 2 and 3.
                    if ((teamGo / 2) == ((super.m_TeamNumber - 1) / 2))
                    {
                        continue;
                    }
                }

                // The owner itself is excluded. Remaining candidates need an enabled
                // PlayerCharacter within shootingMagnitude of the cannon, and the closest one
                // wins.
                if ((pChar != null && go != pChar.gameObject) || (super != null && go != super.m_OriginPlayer))
                {
                    if (go != null)
                    {
                        Vector3 vectorDistance = go.transform.position - somePosition;
                        if (go.GetComponent<PlayerCharacter>() != null && go.GetComponent<PlayerCharacter>().enabled && vectorDistance.magnitude < shootingMagnitude)
                        {
                            if (minMagnitude < 0 || vectorDistance.magnitude < minMagnitude)
                            {
                                minMagnitudePlayer = go;
                                minMagnitude = vectorDistance.magnitude;
                                minAttack = vectorDistance;
                            }
                        }
                    }
                }
            }

            if (minMagnitudePlayer != null)
            {
                Vector3 returnVal = Vector3.zero;
                // Flight time is approximated as straight-line distance over launch speed,
                // ignoring the arc.
                float timeMin = minMagnitude / v0;

                Vector2 vectorVelocity = Vector3.zero;

                // Only the nearest player is considered, so if it lacks a Rigidbody2D nothing is
                // fired, even when a farther valid player exists.
                if (minMagnitudePlayer.GetComponent<Rigidbody2D>() == null)
                {
                    return Vector3.zero;
                }

                vectorVelocity = minMagnitudePlayer.GetComponent<Rigidbody2D>().velocity;

                float attackAngle = 0;

                if (vectorVelocity.magnitude < 1)
                {
                    // Solves for the launch angle whose vertical travel v0·t·sin(angle), minus the
                    // fall 0.5·g·t², equals the height difference. A still target 8 units right at
                    // the same height gives t = 0.4, a fall of about 0.628, a sine of 0.628 / 8 ≈
                    // 0.0785 and an angle of about 4.5 degrees.
                    attackAngle = Mathf.Asin((minMagnitudePlayer.transform.position.y - somePosition.y + (0.5f * g * Mathf.Pow(timeMin, 2)))/(v0*timeMin))/Mathf.PI*180.0f;

                    // Asin of a value outside [-1, 1] gives NaN, and every comparison with NaN is
                    // false, so this test rejects targets out of reach; finite results lie within
                    // ±90.
                    if (!(attackAngle < 360 && attackAngle > -360))
                    {
                        return Vector3.zero;
                    }
                }

                else
                {
                    // A target moving at speed 1 or more has its height led by vy·t; horizontal
                    // motion is not led.
                    attackAngle = Mathf.Asin((minMagnitudePlayer.transform.position.y + vectorVelocity.y*timeMin - somePosition.y + (0.5f * g * Mathf.Pow(timeMin, 2))) / (v0 * timeMin)) / Mathf.PI * 180.0f;

                    if (!(attackAngle < 360 && attackAngle > -360))
                    {
                        return Vector3.zero;
                    }
                }

                returnVal = new Vector3(Mathf.Cos(attackAngle * Mathf.PI / 180.0f), Mathf.Sin(attackAngle * Mathf.PI / 180.0f));

                // The angle is solved for a rightward shot, so a target to the left mirrors the x
                // component.
                if (minMagnitudePlayer.transform.position.x - somePosition.x < 0)
                {
                    returnVal = new Vector3(-returnVal.x, returnVal.y, 0);
                }

                return returnVal.normalized;
            }
            // Faire ce qu'il faut pour le mode arcade
            else if (gameManager is ArcadeGameManager)
            {
                Debug.Log("SENTI GUN ARCADE");
                // Arcade aiming runs only when no player target was found, and it aims straight at
                // the target with no ballistic correction.
                ArcadeManager arcadeManager = gameManager.GetComponent<ArcadeGameManager>().arcadeManager;
                switch (arcadeManager.arcadeIndex)
                {
                    case ArcadeIndex.SERENG_TARGET:
                    case ArcadeIndex.STORM_TARGET:
                        ArcadeTarget minTarget = null;
                        float minMagnitudeTarget = -1.0f;

                        foreach (ArcadeTarget target in gameManager.GetComponent<ArcadeGameManager>().currentTargets)
                        {
                            Debug.Log("SENTI GUN ARCADE TARGET: " + target);
                            if (target != null && target.state == ArcadeTarget.TargetState.MOVING)
                            {
                                // Distances here are measured from the sentry's own position, not
                                // from the cannon as in the player search.
                                Vector3 deltaPos = target.transform.position - transform.position;
                                Debug.Log("SENTI GUN ARCADE DELTAPOS: " + deltaPos + " " + shootingMagnitude);
                                // A target is kept only when it is both closer than the current
                                // best and inside range, so the result is the nearest moving
                                // target within shootingMagnitude.
                                if (minMagnitudeTarget < 0.0f || deltaPos.magnitude < minMagnitudeTarget)
                                {
                                    if (deltaPos.magnitude < shootingMagnitude)
                                    {
                                        minTarget = target;
                                        minMagnitudeTarget = deltaPos.magnitude;
                                    }
                                }
                            }
                        }

                        if (minTarget != null)
                        {
                            return (minTarget.transform.position - transform.position).normalized;
                        }
                        break;

                    // Aims at the boss only when it is within range; other arcade modes fall
                    // through and return zero.
                    case ArcadeIndex.SPACE_BOSS:
                        BigBoss boss = gameManager.GetComponent<ArcadeGameManager>().currentBigBoss;

                        if (boss != null)
                        {
                            Vector3 delta = boss.transform.position - transform.position;
                            if (delta.magnitude < shootingMagnitude)
                            {
                                return delta.normalized;
                            }
                        }
                        break;
                }
            }

            return Vector3.zero;
        }
    }
}
