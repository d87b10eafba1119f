/*
 * Drives one hand of a boss as a state machine. SetNextAttack starts a fire, laser or super
 * sequence, and Update, timed by stateTimer, moves the hand from an opening clip into summoning
 * and shooting, then back to idle through ResetToIdle. The fire attack fires boss fireballs on a
 * fan of angles. The laser attack first turns the hand toward the first player, then replaces a
 * summon effect with a Spine laser that plays begin, middle and end clips. The super attack phases
 * the hand out with its collider and renderer off until UnSuper phases it back in. Death stops
 * Update and removes the hand with the lasers and fireballs it still tracks, and hits from other
 * teams' water are passed on to bigBoss.
 */
using FMODUnity;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Splash {
    public class BigBossHand : MonoBehaviour {

        [SerializeField] private BigBoss bigBoss;

        /// <summary>
        /// Times the current state. Each transition resets it with a new period, either the length
        /// of the clip being played or a fixed period, and Update advances it once per frame before
        /// the state switch.
        /// </summary>
        private Chronometer stateTimer = new Chronometer(-1f, 0f);
        /// <summary>
        /// Disabled while the hand is phased out or dead, so water cannot hit it then; Start and
        /// UnSuper turn it back on.
        /// </summary>
        private CircleCollider2D handCollider;

        public BossHandState bossHandState;

        private SkeletonAnimation m_Anim;
        private MeshRenderer m_Renderer;

        /// <summary>
        /// Sub-state of LASER_SHOOT that picks which laser clip plays; it is NONE outside a laser
        /// shot.
        /// </summary>
        public enum LaserFireMode {SHOOTING_BEGIN, SHOOTING, SHOOTING_END, NONE}
        private LaserFireMode laserFireMode = LaserFireMode.NONE;

        /// <summary>
        /// Seconds the hand spends turning toward the player in LASER_SUMMON before firing; the
        /// shot itself then lasts laserShootPeriod.
        /// </summary>
        private const float laserSummonPeriod = 3f;
        private const float laserShootPeriod = 0.5f;
        [SerializeField] private GameObject laserPrefab;
        private GameObject laser;
        [SerializeField] private SkeletonAnimation laserWataPrefab;
        [SerializeField] private SkeletonAnimation laserWata;
        /// <summary>
        /// Top turning speed in degrees per second while the laser aims.
        /// </summary>
        private const float handDeltaAngle = 100f;
        /// <summary>
        /// Angle in degrees from straight up for the next fireball; each shot adds deltaAngle to
        /// it.
        /// </summary>
        private float shootingAngle;


        private const float deltaAngle = 35f;
        private const float fireSummonPeriod = 7f;
        /// <summary>
        /// Spaces out the fireballs; it is only advanced during FIRE_SUMMON.
        /// </summary>
        private Chronometer fireShootTimer = new Chronometer(-1f, .2f);
        private const float fireballScale = 0.7f;
        /// <summary>
        /// Fireballs spawn this far from the hand, along their direction of travel.
        /// </summary>
        private const float fireballOriginPosOffset = 0.7f;
        [SerializeField] private Fireball fireballPrefab;
        /// <summary>
        /// Fireballs this hand has fired, kept so that Death can remove them; destroyed ones are
        /// dropped each Update.
        /// </summary>
        private List<Fireball> balls = new List<Fireball>();

        private bool dead = false;

        [EventRef] [SerializeField] private string laserShoot;

        void Start() {
            m_Renderer = GetComponent<MeshRenderer>();
            m_Anim = GetComponent<SkeletonAnimation>();

            handCollider = GetComponent<CircleCollider2D>();
            handCollider.enabled = true;
        }

        /// <summary>
        /// Each case sets the state, sets stateTimer to the length of a one-shot opening clip and
        /// plays that clip, so Update moves on when the clip ends. Any other value changes nothing.
        /// </summary>
        public void SetNextAttack(BossAttack nextAttack) {
            switch (nextAttack) {
                case BossAttack.FIRE:
                    bossHandState = BossHandState.HAND_OPEN;
                    stateTimer.period = m_Anim.GetAnimDuration("hand_open");
                    stateTimer.Reset();
                    m_Anim.loop = false;
                    m_Anim.AnimationName = "hand_open";
                    break;
                case BossAttack.LASER:
                    bossHandState = BossHandState.LASER_OPEN;
                    stateTimer.period = m_Anim.GetAnimDuration("laser_open");
                    stateTimer.Reset();
                    m_Anim.loop = false;
                    m_Anim.AnimationName = "laser_open";
                    break;
                case BossAttack.SUPER:
                    bossHandState = BossHandState.PHASE_OUT;
                    // Phasing out stops water hits at once; the renderer is hidden only when the
                    // clip ends.
                    handCollider.enabled = false;
                    stateTimer.period = m_Anim.GetAnimDuration("phaseOut");
                    stateTimer.Reset();
                    m_Anim.loop = false;
                    m_Anim.AnimationName = "phaseOut";
                    break;
            }
        }

        /// <summary>
        /// Ends any attack: it destroys the laser objects, clears the laser sub-state, loops the
        /// idle clip and removes the aim rotation that the laser phase added.
        /// </summary>
        public void ResetToIdle() {
            if(laserWata != null)
                Destroy(laserWata.gameObject);
            if(laser != null)
                Destroy(laser);
            laserFireMode = LaserFireMode.NONE;
            m_Anim.loop = true;
            m_Anim.AnimationName = "idle";
            bossHandState = BossHandState.IDLE;
            transform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Angle 0 points straight up, and positive angles turn toward the side the hand faces,
        /// mirrored by the sign of localScale.x. For example, 90 degrees with a negative x scale
        /// gives the direction (-1, 0).
        /// </summary>
        void ShootFireball() {
            Fireball ball = Instantiate(fireballPrefab);
            ball.IsBoss = true;
            ball.direction = new Vector2(Mathf.Sign(transform.localScale.x) * Mathf.Sin(shootingAngle * Mathf.Deg2Rad), Mathf.Cos(shootingAngle * Mathf.Deg2Rad));
            ball.transform.position = transform.position.to2() + ball.direction * fireballOriginPosOffset;
            ball.transform.localScale = Vector3.one * fireballScale;
            ball.speed = 4f;
            balls.Add(ball);
        }

        /// <summary>
        /// Plays the one-shot death clip and destroys the hand 0.667 s later. Setting dead stops
        /// Update at once, and the lasers and every fireball still alive are destroyed now instead
        /// of with the hand.
        /// </summary>
        public void Death() {
            m_Anim.loop = false;
            m_Anim.AnimationName = "Death";
            Destroy(gameObject, 0.667f);
            dead = true;
            handCollider.enabled = false;
            if (laser != null) {
                Destroy(laser);
                laser = null;
            }
            if (laserWata != null) {
                Destroy(laserWata.gameObject);
                laserWata = null;
            }
            foreach (Fireball ball in balls) {
                if (ball != null)
                    Destroy(ball.gameObject);
            }
        }

        void Update() {

            if (dead)
                return;

            // Destroyed fireballs compare equal to null in Unity, so only live ones stay in the
            // list.
            balls.RemoveAll((Fireball f) => f == null);

            // Advanced here once for every state; the cases below only check it.
            stateTimer.Update(Time.deltaTime);
            switch (bossHandState) {
                case BossHandState.HAND_OPEN:
                    if (stateTimer.Over()) {
                        // Opening clip finished: the summon loop plays for fireSummonPeriod
                        // seconds while fireballs are fired.
                        bossHandState = BossHandState.FIRE_SUMMON;
                        m_Anim.loop = true;
                        m_Anim.AnimationName = "Fireball_Summon";
                        stateTimer.period = fireSummonPeriod;
                        stateTimer.Reset();
                    }
                    break;
                case BossHandState.FIRE_SUMMON:
                    if (stateTimer.Over()) {
                        ResetToIdle();
                    }
                    else {
                        // Fireballs are fired only while the summon period runs. After each shot
                        // the angle steps by 35 degrees, for example 0, 35, 70, 105.
                        fireShootTimer.Update(Time.deltaTime);
                        if (fireShootTimer.Over()) {
                            ShootFireball();
                            shootingAngle += deltaAngle;
                            fireShootTimer.Reset();
                        }
                    }
                    break;
                case BossHandState.LASER_OPEN:
                    if (stateTimer.Over()) {
                        bossHandState = BossHandState.LASER_SUMMON;
                        m_Anim.loop = true;
                        m_Anim.AnimationName = "Laser_summon";
                        stateTimer.period = laserSummonPeriod;
                        stateTimer.Reset();
                        // The summon effect is parented to the hand and pinned to the BN_summon
                        // bone without the bone's rotation, then turned 90 degrees toward the side
                        // the hand faces.
                        laser = Instantiate(laserPrefab);
                        laser.transform.parent = transform;
                        laser.AddComponent<BoneFollower>();
                        laser.GetComponent<BoneFollower>().skeletonRenderer = m_Anim;
                        laser.GetComponent<BoneFollower>().boneName = "BN_summon";
                        laser.GetComponent<BoneFollower>().followBoneRotation = false;
                        laser.GetComponent<BoneFollower>().Initialize();
                        laser.transform.localEulerAngles = Vector3.forward * Mathf.Sign(transform.localScale.x) * 90f;
                        laser.GetComponent<SpriteRenderer>().sortingOrder = 2;
                    }
                    break;
                case BossHandState.LASER_SUMMON:
                    if (stateTimer.Over()) {
                        m_Anim.loop = true;
                        m_Anim.AnimationName = "Laser_shooting";
                        // Summon over. The summon effect is replaced by the laser skeleton, which
                        // is pinned to the same bone, placed on the BossLaser layer and given the
                        // Lava skin; the shot then runs for laserShootPeriod.
                        Destroy(laser);
                        SoundManager.PlayOneShot(laserShoot, transform.position);
                        laserWata = Instantiate(laserWataPrefab);
                        laserWata.gameObject.SetActiveRecursive(true);
                        laserWata.name = "LaserCanonWata";
                        laserWata.transform.parent = transform;
                        laserWata.gameObject.SetLayerRecursively(LayerMask.NameToLayer("BossLaser"));
                        laserWata.gameObject.AddComponent<BoneFollower>();
                        laserWata.GetComponent<BoneFollower>().skeletonRenderer = m_Anim;
                        laserWata.GetComponent<BoneFollower>().boneName = "BN_summon";
                        laserWata.GetComponent<BoneFollower>().followBoneRotation = false;
                        laserWata.GetComponent<BoneFollower>().Initialize();
                        laserWata.transform.localEulerAngles = Vector3.zero;
                        laserWata.GetComponent<MeshRenderer>().sortingOrder = 2;
                        laserWata.skeleton.SetSkin("Lava");
                        laserFireMode = LaserFireMode.SHOOTING_BEGIN;
                        laserWata.AnimationName = "shooting_begin";
                        bossHandState = BossHandState.LASER_SHOOT;
                        stateTimer.period = laserShootPeriod;
                        stateTimer.Reset();
                    } else {
                        // While summoning, the hand turns toward the first player. from is the
                        // hand's up direction at its current z rotation, to points at the player,
                        // and targetAngle is the signed angle between them in degrees, positive
                        // when the player is counter-clockwise.
                        Vector2 from = new Vector2(-Mathf.Sin(transform.localEulerAngles.z / 180 * Mathf.PI), Mathf.Cos(transform.localEulerAngles.z / 180 * Mathf.PI));

                        Vector2 to = (bigBoss.gameManager.players[0].transform.position - transform.position).to2();
                        float targetAngle = Mathf.Acos(Vector2.Dot(from.normalized, to.normalized)) / Mathf.PI * 180 * Mathf.Sign(Vector3.Cross(from.normalized, to.normalized).z);
                        // Within 45 degrees the turning speed scales with the angle, so 22.5
                        // degrees gives 50 degrees per second. Beyond that the hand turns at the
                        // full 100 degrees per second toward the target's side.
                        if (Mathf.Abs(targetAngle) < 45f) {
                            transform.localEulerAngles += Vector3.forward * handDeltaAngle * Time.deltaTime * targetAngle / 45f;
                        }
                        else {
                            transform.localEulerAngles += Vector3.forward * handDeltaAngle * Time.deltaTime * Mathf.Sign(targetAngle);
                        }
                    }
                    break;
                case BossHandState.LASER_SHOOT:
                    if (stateTimer.Over()) {
                        ResetToIdle();
                    } else {
                        switch(laserFireMode) {
                            case LaserFireMode.SHOOTING_BEGIN:
                                // Switches to the looping middle clip once Remain() falls below
                                // the period minus the length of the begin clip. With a 0.2 s
                                // begin clip the threshold is 0.3.
                                if(stateTimer.Remain() < laserShootPeriod - laserWata.GetAnimDuration("shooting_begin")) {
                                    laserWata.AnimationName = "shooting_mid";
                                    laserFireMode = LaserFireMode.SHOOTING;
                                }
                                break;
                            case LaserFireMode.SHOOTING:
                                // Plays the end clip once Remain() drops below that clip's length.
                                // SHOOTING_END then waits for the timer to run out and for
                                // ResetToIdle.
                                if(stateTimer.Remain() < laserWata.GetAnimDuration("shooting_end")) {
                                    laserWata.AnimationName = "shooting_end";
                                    laserFireMode = LaserFireMode.SHOOTING_END;
                                }
                                break;
                        }
                    }
                    break;
                case BossHandState.PHASE_OUT:
                    // Phase-out clip finished: the hand stays hidden and inactive in SUPER until
                    // UnSuper is called.
                    if (stateTimer.Over()) {
                        bossHandState = BossHandState.SUPER;
                        m_Renderer.enabled = false;
                    }
                    break;
                case BossHandState.SUPER:
                    break;
                case BossHandState.PHASE_IN:
                    if (stateTimer.Over()) {
                        ResetToIdle();
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores the collider and renderer and plays the phase-in clip; Update returns the hand
        /// to idle when that clip ends.
        /// </summary>
        public void UnSuper() {
            bossHandState = BossHandState.PHASE_IN;
            handCollider.enabled = true;
            stateTimer.period = m_Anim.GetAnimDuration("phaseIn");
            stateTimer.Reset();
            m_Anim.loop = false;
            m_Anim.AnimationName = "phaseIn";
            m_Renderer.enabled = true;
        }
        /// <summary>
        /// Only objects on a layer whose name contains Water count. This boss team's own Water
        /// layer and the plain Water layer are excluded, and so is anything whose name contains
        /// Bubble. Each remaining object goes to all three bigBoss handlers, and each handler
        /// decides whether it applies.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collision) {
            var layerMask = collision.gameObject.layer;
            var nameMask = LayerMask.LayerToName(layerMask);
            if (nameMask.Contains("Water") &&
                layerMask != LayerMask.NameToLayer($"Water{bigBoss.teamNumber}") &&
                layerMask != LayerMask.NameToLayer("Water") &&
                !collision.gameObject.name.Contains("Bubble")) {
                bigBoss.ManageLaserCanonCollision(collision.gameObject);
                bigBoss.ManagePunchCollision(collision.gameObject);
                bigBoss.ManageWataCollision(collision.gameObject);
            }
        }
    }
}
