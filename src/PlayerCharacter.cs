//fmod
using FMODUnity;

using Spine;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace Splash{
/// <summary>
/// Base class for playable fighters, built on Player. It holds per-character state: Chronometer
/// timers, flags for dashes, hits, bubbles, ice and respawn, and references to sibling components
/// that Init looks up. Trigger callbacks record hits as flags, timer resets and a direction.
/// FixedUpdate ticks the timers and turns the running ones into forces, visuals and sound stops.
/// Move, fed by input, runs the walking, jetpack, stomp, velocity-cap and shooting steps in a fixed
/// order.
/// </summary>
public abstract class PlayerCharacter : Player {
    //logic
    public Arm armController;
    /// <summary>
    /// Player credited if this one dies. Hits, bubbles, ice blocks, supers and lasers set it, and
    /// UpdateDeathStat reads it. Many reads index gameManager.players with (int)killerPlayer - 1,
    /// so P1 maps to slot 0. Several paths test for NONE or ALL before indexing, and scoring resets
    /// it to ALL.
    /// </summary>
    public PlayerNumber killerPlayer;
    public GameManager gameManager;
    public bool isRespawning = false;
    /// <summary>
    /// Transform position raised by 0.4. Init sets it and every FixedUpdate recomputes it. It is
    /// the origin for eject clouds, super FX, ice block placement, super and laser push directions,
    /// and the dash raycast.
    /// </summary>
    public Vector3 centerPosition;
    /// <summary>
    /// Used only by UnSuper in team mode: its offset to this character is added to the couple's
    /// link objects and to the partner.
    /// </summary>
    public GameObject couplePartner;

    //components
    public PlayerItems playerItems;
    public PlayerAnim playerAnim;
    public PlayerFX playerFX;
    public PlayerPhysics m_PlayerPhysics;
    public PlayerActions playerActions;
    public PlayerCollisions playerCollisions;
    public PlayerAchievement playerAchievement;
    public SuperManager superManager;
    /// <summary>
    /// Trail on the skeleton object. Stomping turns it on, and every stomp exit, respawn, bubble
    /// and ice path turns it off.
    /// </summary>
    protected TrailRenderer m_Trail;
    [SerializeField]
    protected OutIconView m_OutIcon;
    protected MouseCursor mouseCursor;

    public GameObject clouds = null;
    public GameObject mirror = null;
    public GameObject goldGlow = null;

    //forces
    protected const float m_WalkDeadZone = 0.1f;

    /// <summary>
    /// Force magnitudes handed to m_PlayerPhysics.AddForce. Hit forces are further multiplied by
    /// resistancePhase and a decay factor, so a mega hit at phase 3 starts at 400 * 3 = 1200.
    /// </summary>
    protected const float m_InAirForce = 20f;
    protected const float m_WaterForce = 140f;
    protected const float m_MegaForce = 400f;
    protected const float m_RainForce = 45f;
    protected const float m_AttackForce = 5f;
    /// <summary>
    /// Scales the grounded gun recoil, and also serves as the extra margin below the camera in the
    /// off-screen test of FixedUpdate.
    /// </summary>
    protected const float m_RecoilGroundFactor = 0.6f;

    /// <summary>
    /// m_WalkSpeed is the grounded target speed. m_MaxSpeed is the per-axis cap in
    /// CapVelocityUpdate and the "fast" threshold for eject clouds, isShacking and HardCollision.
    /// </summary>
    protected const float m_WalkSpeed = 5f;
    protected const float m_MaxSpeed = 8f;
    /// <summary>
    /// Used as a speed, not a force, by water jets, lasers and sudden-death pushes: those set the
    /// velocity to a direction times 50.
    /// </summary>
    protected const float m_CapMoveForce = 50f;
    protected const float m_WetCapMoveForce = 20f;

    protected const float m_ReactorForce = 22f;
    /// <summary>
    /// Turned into a jump speed through m_PlayerPhysics.ForceToSpeed, both in the jump gate of
    /// JetpackUpdate and as the target in JetBurst.
    /// </summary>
    protected const float m_JumpForce = 320f;

    /// <summary>
    /// Tilt in degrees given to the skeleton while airborne. The hit wobble at phases 1 and 2 adds
    /// its oscillation on top of it.
    /// </summary>
    protected float moveAngle;

    protected GameObject m_BodyPart;
    /// <summary>
    /// Filled in Init from the "BodyPart" child. m_Foot.foot counts ground contacts, and
    /// FixedUpdate treats any value above 0 as grounded.
    /// </summary>
    protected BodySide m_Right;
    protected BodySide m_Left;
    protected Foot m_Foot;

    //respawn
    protected const float respawnPausePeriod = 0.5f;
    protected const float respawnMovePeriod = 1f;
    /// <summary>
    /// Public, because a respawn with lives left gives the static phase this length, while zero
    /// lives gives it 0.
    /// </summary>
    public const float respawnStaticPeriod = 2f;
    /// <summary>
    /// Target the respawn glide ends on. Respawn derives respawnDelta from it and the current
    /// position.
    /// </summary>
    public Vector2 respawnPosition;
    protected Vector2 respawnDelta;
    /// <summary>
    /// Countdowns consumed in order by Respawning: pause, then move, then static. Respawn reloads
    /// them from the constants above.
    /// </summary>
    public float respawnPauseTime = 1f;
    public float respawnMoveTime = respawnMovePeriod;
    public float respawnStaticTime = respawnStaticPeriod;

    //status
    public bool m_FacingRight = true;

    /// <summary>
    /// Invulnerability length copied into currentInvincible after Despawn and UnSuper.
    /// currentInvincible starts at -0.1, so a fresh character is not invincible.
    /// </summary>
    public float invincible = 2f;
    protected float currentInvincible = -0.1f;

    /// <summary>
    /// Consumed once by Despawn in Time matches with cloud mode, where it sends the character to
    /// ghost mode and is cleared.
    /// </summary>
    public bool cloudRespawn = false;

    /// <summary>
    /// Set by GoOut. While set, Move ignores input, and FixedUpdate drifts the character outward
    /// and destroys it once it leaves the camera bounds.
    /// </summary>
    protected bool goOut = false;

    //super
    protected Chronometer superTimer = new Chronometer(-1f, 0f);
    /// <summary>
    /// True from the super trigger in SuperPrepUpdate until superTimer runs out. While true, Move
    /// exits early and dash, spike and hit timers are cleared every frame.
    /// </summary>
    public bool superPrep = false;

    //hit
    public Vector2 hitDirection;
    /// <summary>
    /// Runs for the current water, punch, bomb or laser hit (period 1.5). Every new hit resets it,
    /// and many checks treat "not over" as "still being knocked back".
    /// </summary>
    public Chronometer hitTimer = new Chronometer(-1f, 1.5f);
    /// <summary>
    /// Knockback multiplier, normally 1 to 3. Repeated hits within hitTimer raise it,
    /// ManageHitDirection puts it back to 1 when hitTimer ends, and canon water sets 3 * initSpeed
    /// / 20, which can be fractional.
    /// </summary>
    public float resistancePhase = 1f;
    /// <summary>
    /// Kind of the latest hit. MEGA and BOMB count as hard hits: they block walking control, jumps,
    /// stomps and the velocity cap while hitTimer runs.
    /// </summary>
    protected PlayerCharacter.HitType lastTypeWater = PlayerCharacter.HitType.DEFAULT;
    /// <summary>
    /// Gun mode of the latest hit. UpdateDeathStat reports it as the death index and uses it to
    /// pick which kill counter to raise.
    /// </summary>
    protected GunMode hitWataType = GunMode.NormalGun;
    protected Vector2 hitRainDirection;
    /// <summary>
    /// Window in which impulse-style forces apply. Hit, canon, spike and dash forces fire only
    /// while their timer's time is within 0.02 of its period, and exponential factors decay over
    /// this same length.
    /// </summary>
    protected const float hitEffectPeriod = 0.02f;

    //water
    public Chronometer reserveWaterTimer = new Chronometer(4f, 4f);
    /// <summary>
    /// Opening burst of normal-gun shots. Each is spawned as DoubleGun water and makes the reserve
    /// timer advance five times faster. The count goes back to 3 when the reserve refills.
    /// </summary>
    public int firstShots = 3;
    /// <summary>
    /// Set in FixedUpdate when reserveWaterTimer is over with the normal gun. It zeroes normal-gun
    /// attacks in WaterGunUpdate until the reserve time climbs past its period again.
    /// </summary>
    protected bool reload;
    public bool isWata;
    public Chronometer shootAnimTimer = new Chronometer(-1f, 0.133f);
    /// <summary>
    /// Shot cooldown. WaterGunUpdate blocks a new shot while its time is above a gun-specific
    /// fraction of this period, and resets it after each shot.
    /// </summary>
    protected Chronometer waterTimer = new Chronometer(0.3f, 0.2f);
    private const float m_WaterCannonForce = 500f;
    private float m_WaterCannonFactor;

    //recoil
    public Vector2 recoilDirection;
    /// <summary>
    /// Gun recoil. FixedUpdate pushes along recoilDirection while this runs, unless
    /// recoilAttackCase zeroes the push.
    /// </summary>
    public Chronometer recoilTimer = new Chronometer(-1f, 0.2f);
    protected bool recoilAttackCase;

    //dash
    public bool dashed = false;
    /// <summary>
    /// Read only by UpdateDeathStat to grant an achievement when a stomp kill lands on a
    /// double-dashed player.
    /// </summary>
    public bool doubleDashed = false;
    /// <summary>
    /// While running and airborne, JetpackUpdate pins vertical speed to dashedVelocity (-30) in
    /// solo and unlinked modes, or adds a one-off capped force in team mode.
    /// </summary>
    public Chronometer dashedTimer = new Chronometer(-1f, 0.5f);
    public float dashedForceH = 300f;
    public const float dashedVelocity = -30f;

    /// <summary>
    /// True during the stomp descent, from StartStomping until a FinishStomp or a cancel.
    /// </summary>
    public bool dashing = false;
    public Head onTopOf = null;
    /// <summary>
    /// Blocks starting or continuing a stomp. Cleared when grounded with the reactor stick above
    /// -0.5, or in the air once stopDashTimer is over.
    /// </summary>
    public bool stopDash = false;
    /// <summary>
    /// While running and airborne, StompUpdate adds an upward force of 30 each tick to slow the
    /// fall after a slow or bounce stomp end. Landing or dashingAgainst cancels it.
    /// </summary>
    public Chronometer slowDashTimer = new Chronometer(-1f, 0.3f);
    public Chronometer bounceDashTimer = new Chronometer(-1f, 0.15f);
    protected Chronometer stopDashTimer = new Chronometer(-1f, 0.03f);
    public bool dashingAgainst = false;
    /// <summary>
    /// Caps how long a stomp descent lasts (0.15). When it ends while dashing, StompUpdate finishes
    /// the stomp with SLOW.
    /// </summary>
    protected Chronometer dashDownTimer = new Chronometer(-1f, 0.15f);
    protected const float dashSpeed = 20f;

    /// <summary>
    /// Stomp state. StartStompPrep sets stompPrepared, hasPrep and dashCommit together,
    /// StartStomping clears all three, and FinishStompPrep clears them without stomping.
    /// </summary>
    protected bool stompPrepared = false;
    public bool hasPrep = false;
    protected bool dashCommit = false;
    /// <summary>
    /// Hover window of the stomp prep. FixedUpdate advances it only while stompPrepared, and when
    /// it runs out the prep ends with no stomp.
    /// </summary>
    public Chronometer stompPrepTimer = new Chronometer(-1f, 0.5f);

    [SerializeField]
    protected Chronometer wasDownRecover = new Chronometer(-1f, 1f);

    //collision
    public bool collided = false;
    /// <summary>
    /// Marks a strong collision. While set, FixedUpdate pushes along collidedDir with m_MegaForce,
    /// decaying with collidedTimer, and both flags clear when collidedTimer ends.
    /// </summary>
    public bool hardCollided = false;
    public Chronometer collidedTimer = new Chronometer(-1f, 0.25f);
    public Vector2 collidedDir = Vector2.zero;
    /// <summary>
    /// Reset to ALL, not NONE, when the collision window ends.
    /// </summary>
    public PlayerNumber collidingPlayer = PlayerNumber.NONE;

    //goldpack
    protected Chronometer m_GoldPackedTimer = new Chronometer(-1f, 0.35f);
    /// <summary>
    /// Direction of the gold-pack launch. FixedUpdate sets velocity along it at 20 * (1 -
    /// m_GoldPackedTimer.Current()) while that timer runs.
    /// </summary>
    public Vector2 m_GoldPackedDir = Vector2.zero;
    public const float m_GoldPackSpeed = 10f;
    public const float m_GoldPackedSpeed = 20f;
    /// <summary>
    /// While set, gold-pack flight control is replaced by a push along goldpackRecoilDir, and
    /// FixedUpdate clears it when goldpackRecoilTimer ends.
    /// </summary>
    public bool goldpackRecoil = false;
    protected Vector2 goldpackRecoilDir = Vector2.zero;
    protected Chronometer goldpackRecoilTimer = new Chronometer(-1f, 0.2f);

    //skwish
    public bool skwish = false;
    /// <summary>
    /// While skwish is set and this timer runs, FixedUpdate scales the skeleton toward skwishMax
    /// along a sine curve.
    /// </summary>
    public Chronometer skwishTimer = new Chronometer(-1f, 0.1f);

    /// <summary>
    /// Peak scale of the squash: 1.5 wide, 0.6 tall.
    /// </summary>
    protected Vector3 skwishMax = new Vector3(1.5f, 0.6f, 0f);

    //reactor
    protected bool using_reactor = false;

    /// <summary>
    /// Spacing of eject clouds while flung fast. FixedUpdate sets its period to 1 / speed, so at
    /// speed 10 the period is 0.1.
    /// </summary>
    protected Chronometer ejectCloudTimer = new Chronometer(-1f, 0.1f);
    /// <summary>
    /// Starts with time 1 rather than -1. Its being over gates jetbursts and air jumps in
    /// JetpackUpdate.
    /// </summary>
    protected Chronometer burstTimer = new Chronometer(1f, 0.1f);
    protected bool jetbursting = false;
    /// <summary>
    /// Length of the side-to-side shake during a jetburst.
    /// </summary>
    protected Chronometer jetBurstTimer = new Chronometer(-1f, 0.5f);
    /// <summary>
    /// Started by JetBurst. While it runs, reactor force is multiplied by exp(-(period - time) *
    /// 5), and the jump gate waits for it to end.
    /// </summary>
    public Chronometer jumpTimer = new Chronometer(-1f, 1f);

    /// <summary>
    /// Last reactor force applied by JetpackUpdate, kept public for other components.
    /// </summary>
    public float currentReactorForce;

    //level
    protected Chronometer waterJetTimer = new Chronometer(-1f,0.5f);
    /// <summary>
    /// Velocity forced every tick while waterJetTimer runs. Set by level water jets and laser hits,
    /// with magnitude m_CapMoveForce.
    /// </summary>
    protected Vector2 waterJetVelocity = Vector2.zero;

    //levelgimmick
    protected bool levelGimmick = false;
    /// <summary>
    /// Marks a death caused by level hazards. UpdateDeathStat consumes it, and FixedUpdate clears
    /// it and its direction when the timer ends.
    /// </summary>
    protected Chronometer levelGimmickTimer = new Chronometer(-1f,1f);
    protected Vector2 levelGimmickDirection = Vector2.zero;

    //boss
    protected bool bossAttack = false;
    protected Chronometer bossAttackTimer = new Chronometer(-1f,1f);
    protected Vector2 bossAttackDirection = Vector2.zero;

    //bubble
    public bool isInBubble = false;
    /// <summary>
    /// Bubble holding this character, or null. RemoveBubble releases it, and UpdateDeathStat
    /// credits the bubble's owner.
    /// </summary>
    public BubbleWata bubble;
    /// <summary>
    /// Separate Spine animation shown while trapped in a bubble. Mega and punch hits hide it.
    /// </summary>
    protected Spine.Unity.SkeletonAnimation waggle;
    protected float previousBubbleJoyDir = 0f;
    /// <summary>
    /// Number of alternating stick swings needed to break out of a bubble. Init also uses it as the
    /// sorting-order stride between players.
    /// </summary>
    protected const int totalJoyBubbleCount = 10;
    protected int joyBubbleCount = 0;
    protected BubbleJoy previousBubbleJoy = BubbleJoy.MOVE;

    //icey
    public bool icey = false;
    /// <summary>
    /// Ice block holding this character, created from blockPrefab in ManageIceyCollision and
    /// released by Deiceyed.
    /// </summary>
    public IceyBlock block = null;
    [SerializeField]
    private IceyBlock blockPrefab;
    public bool iceyDashed = false;
    public Chronometer iceyDashedTimer = new Chronometer(-1f, 0.5f);
    /// <summary>
    /// touchedByRain asks for a one-tick rain push when airborne. touchedByCanon keeps canon force
    /// on while hitTimer runs. touchedBySuperRobo lets a watered kill count as a super kill.
    /// </summary>
    protected bool touchedByRain = false;
    protected bool touchedByCanon = false;
    protected bool touchedBySuperRobo = false;

    //death stat
    public Chronometer m_DeathStatCollisionTimer = new Chronometer(-1f, 1.5f);
    /// <summary>
    /// Death-attribution windows checked last in UpdateDeathStat: being stomped, stomping, and
    /// hitting the world. StompUpdate clears the first two whenever the character rises.
    /// </summary>
    public Chronometer m_DeathStatDashedTimer = new Chronometer(-1f, 1f);
    protected Chronometer m_DeathStatDashing = new Chronometer(-1f, 1.5f);
    /// <summary>
    /// Windows after which a super hit, a sudden-death fall or a level push stops counting as the
    /// cause of death.
    /// </summary>
    protected Chronometer superCollideTimer = new Chronometer(-1f, 1f);
    protected bool superCollide = false;
    protected Chronometer suddenDeathTimer = new Chronometer(-1f, 1f);
    protected bool suddenDeath = false;
    /// <summary>
    /// Keeps IMPACT4 from replaying more than once per 0.1 when several bomb hits land close
    /// together.
    /// </summary>
    protected Chronometer noImpactHardSoundTimer = new Chronometer(-1f, 0.1f);

    //cloudEnd
    protected Chronometer cloudEndTimer = new Chronometer(-1f, 0.4f);
    /// <summary>
    /// Set by SpawnEndCloud. FixedUpdate hides the clouds when cloudEndTimer ends, giving the
    /// destroy animation 0.4 to play.
    /// </summary>
    protected bool cloudEnd = false;

    //spike
    public Chronometer spikeTimer = new Chronometer(-1f, 0.5f);
    /// <summary>
    /// Launch speed while spiked, also reused in FixedUpdate as the degrees of air tilt per unit of
    /// stick input.
    /// </summary>
    public const float spikeVelocity = 30f;
    public bool spiked;

    //platform
    public MovingPlatform platform;
    /// <summary>
    /// Platforms whose horizontal speed WalkUpdate subtracts from or adds to the walk target, so
    /// walking is measured against the platform.
    /// </summary>
    public TangoPlatform tangoPlatform;

    //sound
    public PlayerSoundManager soundManager;

    //other
    public bool grounded = false;
    /// <summary>
    /// Ground shadow placed each frame by the raycast in Update.
    /// </summary>
    protected GameObject shadow;

    /// <summary>
    /// Unity calls Start once before the first frame, so every setup step lives in Init, which
    /// subclasses can override.
    /// </summary>
    protected virtual void Start() {
        Init();
    }

    public virtual void Init() {
        // Finds the GameManager object by name. In scenes without it gameManager stays null, and
        // several methods check for that.
        if(GameObject.Find("GameManager") != null) {
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        }


        playerItems = GetComponent<PlayerItems>();
        playerAnim = GetComponent<PlayerAnim>();
        playerFX = GetComponent<PlayerFX>();
        playerActions = GetComponent<PlayerActions>();
        superManager = GetComponent<SuperManager>();
        playerCollisions = GetComponent<PlayerCollisions>();
        playerAchievement = GetComponent<PlayerAchievement>();
        m_PlayerPhysics = GetComponent<PlayerPhysics>();

        // Mouse-and-keyboard players get the "MouseCursor" child. Its player and team numbers are
        // set before its Init runs and it is shown.
        if (inputType == InputType.MouseKeyboard)
        {
            mouseCursor = transform.Find("MouseCursor").GetComponent<MouseCursor>();
            mouseCursor.playerNumber = playerNumber;
            mouseCursor.teamNumber = teamNumber;
            mouseCursor.Init();
            mouseCursor.gameObject.SetActive(true);
        }

        // Menu characters stop here: the gameplay references below (icon, mirror, clouds, foot,
        // trail, shadow, waggle) stay unset for them.
        if (GetComponent<MenuPlayerCharacter>() != null) {
            return;
        }

        // Guards the (int)playerNumber - 1 index against a view with fewer out-icons than players.
        if (gameManager != null && gameManager.view.outicons.Length > (int) playerNumber - 1) {
            m_OutIcon = gameManager.view.outicons[((int) playerNumber) - 1];
        }

        playerAnim.armController = armController;
        armController.setLayer((int) playerNumber);

        centerPosition = transform.position + new Vector3(0f, 0.4f,0f);
        isWata = false;

        mirror = transform.Find("Mirror").gameObject;
        clouds = transform.Find("Clouds").gameObject;
        goldGlow = transform.Find("GoldGlow").gameObject;

        MeshRenderer mirrorRenderer = mirror.GetComponent<MeshRenderer>();
        // Every per-character renderer is shifted by playerNumber * 10, so each player's sprites
        // draw in their own band. For example, a number casting to 3 adds 30 to mirror, clouds,
        // glow, helmet, waggle, skeleton and shadow.
        mirrorRenderer.sortingOrder += ((int)playerNumber) * totalJoyBubbleCount;
        MeshRenderer cloudsRenderer = clouds.GetComponent<MeshRenderer>();
        cloudsRenderer.sortingOrder += ((int)playerNumber) * totalJoyBubbleCount;
        MeshRenderer goldGlowRenderer = goldGlow.GetComponent<MeshRenderer>();
        goldGlowRenderer.sortingOrder += ((int)playerNumber) * totalJoyBubbleCount;

        playerAnim.skeletonAnim = transform.Find("Anim").GetComponent<Spine.Unity.SkeletonAnimation>();

        MeshRenderer spikeHelmetRenderer = playerAnim.skeletonAnim.transform.Find("SpikeHelmet").GetComponent<MeshRenderer>();
        spikeHelmetRenderer.sortingOrder += ((int)playerNumber) * totalJoyBubbleCount;
        waggle = transform.Find("Waggle").GetComponent<Spine.Unity.SkeletonAnimation>();
        MeshRenderer waggleRenderer = waggle.GetComponent<MeshRenderer>();
        waggleRenderer.sortingOrder += ((int)playerNumber) * totalJoyBubbleCount;
        MeshRenderer skeletonAnimRenderer = playerAnim.skeletonAnim.GetComponent<MeshRenderer>();
        skeletonAnimRenderer.sortingOrder += ((int)playerNumber) * totalJoyBubbleCount;

        // The prep length is taken from the "superprep" animation, so superTimer ends as that
        // animation does. Only characters with a SuperManager get it.
        if (GetComponent<SuperManager>() != null)
            superTimer.period = playerAnim.skeletonAnim.skeletonDataAsset.GetSkeletonData(false).FindAnimation("superprep").duration;

        m_Trail = playerAnim.skeletonAnim.transform.GetComponent<TrailRenderer>();
        // The trail draws one order below the skeleton mesh and is tinted with the team colour at
        // index teamNumber - 1.
        m_Trail.sortingOrder = playerAnim.skeletonAnim.GetComponent<MeshRenderer>().sortingOrder - 1;
        m_Trail.enabled = false;
        m_Trail.material.SetColor("_TintColor", GameConst.newPlayerColors[teamNumber - 1]);

        m_BodyPart = transform.Find("BodyPart").gameObject;
        // Both body sides get a back-reference to this character. The foot does not.
        m_Right = m_BodyPart.transform.Find("Right").gameObject.GetComponent<BodySide>();
        m_Right.m_Player = this;
        m_Left = m_BodyPart.transform.Find("Left").gameObject.GetComponent<BodySide>();
        m_Left.m_Player = this;
        m_Foot = m_BodyPart.transform.Find("Foot").gameObject.GetComponent<Foot>();

        using_reactor = false;

        shadow = transform.Find("Shadow").gameObject;
        SpriteRenderer shadowRenderer = shadow.GetComponent<SpriteRenderer>();
        shadowRenderer.sortingOrder += ((int)playerNumber) * totalJoyBubbleCount;
    }

    /// <summary>
    /// Applies hit knockback. While hitTimer runs, a force decaying over hitEffectPeriod is added
    /// only when time is within 0.02 of period. Afterwards, resistancePhase goes back to 1.
    /// </summary>
    protected virtual void ManageHitDirection() {
        if (!hitTimer.Over()) {
            if (hitTimer.time > hitTimer.period - hitEffectPeriod) {
                // A grounded character hit flat or downward by a strong hit (phase 3, MEGA or
                // BOMB) is redirected upward. For example, (1, -0.5) becomes (1, 0.45) normalized,
                // and a flat (1, 0) becomes (1, 0.2) normalized.
                if (grounded && hitDirection.y < m_WalkDeadZone) {
                    if (resistancePhase >= 3 || lastTypeWater == PlayerCharacter.HitType.MEGA || lastTypeWater == PlayerCharacter.HitType.BOMB) {
                        if(hitDirection.y < 0) {
                            hitDirection = new Vector2(hitDirection.x, -hitDirection.y * 0.9f).normalized;
                        }else {
                            hitDirection = new Vector2(hitDirection.x, 0.2f).normalized;
                        }
                    }
                }


                Vector2 addedForce = Vector2.zero;
                float hitForce = 0f;
                int mode = 2;
                // A DEFAULT hit pushes with 140 in mode 2. A MEGA or BOMB hit uses 400 in mode 3
                // and cancels any stomp prep.
                if (lastTypeWater == PlayerCharacter.HitType.DEFAULT) {
                    hitForce = m_WaterForce;
                } else if (lastTypeWater == PlayerCharacter.HitType.MEGA || lastTypeWater == PlayerCharacter.HitType.BOMB) {
                    hitForce = m_MegaForce;
                    mode = 3;
                    hasPrep = false;
                    stompPrepTimer.time = -1f;

                }
                // The factor is 1 when time equals period and drops by a factor of e for every
                // 0.02 below it. At period - time = 0.01 it is about 0.61, so a phase-2 default
                // hit adds 140 * 2 * 0.61, about 171.
                float factor = Mathf.Exp(-(hitTimer.period - hitTimer.time) / hitEffectPeriod);

                addedForce = hitDirection * hitForce * resistancePhase * factor;

                m_PlayerPhysics.AddForce(addedForce, mode);

            }
            // The timer advances after the force, so the tick right after a Reset uses the
            // untouched time.
            hitTimer.Update(Time.deltaTime);
        } else {
            // Once the hit is over, later hits start again from phase 1.
            resistancePhase = 1f;
        }
    }

    protected virtual void FixedUpdate() {
        // Keeps last tick's grounded value so the landing sound below fires only on the
        // air-to-ground transition.
        bool foot = grounded;
        grounded = m_Foot.foot > 0;
        //check grounded for achievement
        if(playerAchievement != null) {
            // Told every tick whether the character is airborne.
            playerAchievement.isInAir(!grounded);
        }

        m_DeathStatCollisionTimer.Update(Time.deltaTime);
        stopDashTimer.Update(Time.deltaTime);
        if (stopDashTimer.Over()) {
            stopDash = false;
        }

        collidedTimer.Update(Time.deltaTime);
        if (collidedTimer.Over()) {
            collided = false;
            hardCollided = false;
            // When the collision window ends, hard-collision force stops and collidingPlayer
            // becomes ALL.
            collidingPlayer = PlayerNumber.ALL;
        }

        if (cloudEnd) {
            cloudEndTimer.Update(Time.deltaTime);
            if (cloudEndTimer.Over()) {
                clouds.gameObject.SetActive(false);
                cloudEnd = false;
            }
        }

        // An exhausted reserve starts a reload, but only with the normal gun (or no item
        // component), because items keep their own timer.
        if (reserveWaterTimer.Over()) {
            if (playerItems == null || playerItems.gunMode == GunMode.NormalGun) {
                reload = true;
                armController.Reload();
            }
        }

        if (stompPrepared) {
            // The prep timer advances only while a prep is pending, so FinishStompPrep sees it
            // expire only during a prep.
            if (!stompPrepTimer.Over()) {
                stompPrepTimer.Update(Time.deltaTime);
            }
        }

        jumpTimer.Update(Time.deltaTime);
        shootAnimTimer.Update(Time.deltaTime);
        ejectCloudTimer.Update(Time.deltaTime);
        wasDownRecover.Update(Time.deltaTime);
        noImpactHardSoundTimer.Update(Time.deltaTime);
        dashDownTimer.Update(Time.deltaTime);

        m_GoldPackedTimer.Update(Time.deltaTime);
        if (!m_GoldPackedTimer.Over()) {
            // The launch speed falls linearly with Current(): at Current() = 0.25 the speed is 20
            // * 0.75 = 15 along m_GoldPackedDir.
            m_PlayerPhysics.SetVelocity(m_GoldPackedDir * m_GoldPackedSpeed * (1f - m_GoldPackedTimer.Current()), 3);
        }

        // Rain pushes only airborne characters, once per touch, with 45 along the drop's
        // direction. A grounded character's flag is cleared only by a later airborne tick.
        if (touchedByRain && !grounded) {
            Vector2 dir = hitRainDirection;
            Vector2 addedForce = m_RainForce * dir;
            m_PlayerPhysics.AddForce(addedForce, 1);
            
            touchedByRain = false;
        }

        if (hitTimer.Over()) {
            touchedByCanon = false;
        }
        // Canon water uses the same 0.02 window and exponential factor as ManageHitDirection, with
        // force 500 times resistancePhase.
        if (touchedByCanon) {
            if (hitTimer.CurrentTime() < hitEffectPeriod) {
                Vector2 addedForce;
                float factor = Mathf.Exp(-(hitTimer.period - hitTimer.time) / hitEffectPeriod);

                addedForce = m_WaterCannonForce * hitDirection * factor * resistancePhase;
                m_PlayerPhysics.AddForce(addedForce, 3);
            }
        }

        if (skwish) {
            if (!skwishTimer.Over()) {
                skwishTimer.Update(Time.deltaTime);
                // The scale follows sin(pi * Current()). When Current() is 0.5 the sine is 1 and
                // the scale is (1.5, 0.6), and at 0 or 1 it is back to (1, 1).
                playerAnim.skeletonAnim.transform.localScale = new Vector3(1f + (skwishMax.x - 1f) * Mathf.Sin(Mathf.PI * skwishTimer.Current()), 1f + (skwishMax.y - 1f) * Mathf.Sin(Mathf.PI * skwishTimer.Current()), 1f);
            } else {
                playerAnim.skeletonAnim.transform.localScale = Vector3.one;
            }
        }else {
            playerAnim.skeletonAnim.transform.localScale = Vector3.one;
        }
        
        // Landing sound, skipped when gold-packed and for DJINN and MECHANICA.
        if (!foot && grounded){
            if(playerItems == null || !playerItems.GoldPack) {
                if(charaName != CharaName.DJINN && charaName != CharaName.MECHANICA)
                    soundManager.PlaySound(PlayerSoundManager.PlayerSound.LAND, false);
            }
        }

        if (currentInvincible > 0f) {
            currentInvincible -= Time.deltaTime;
            // Blinking: within each 0.125 slice of the remaining time the skeleton and arm are
            // hidden for the upper half. With 1.97 left, 1.97 mod 0.125 = 0.095 > 0.0625, so they
            // are hidden. With 1.9 left, the remainder is 0.025, so they are shown.
            if (currentInvincible % 0.125f > 0.0625f) {
                playerAnim.skeletonAnim.gameObject.SetActive(false);
                armController.gameObject.SetActive(false);
            }else {
                playerAnim.skeletonAnim.gameObject.SetActive(true);
                armController.gameObject.SetActive(true);
            }
        } else {
            playerAnim.skeletonAnim.gameObject.SetActive(true);
            armController.gameObject.SetActive(true);
        }

        if(hardCollided) {
            // Hard-collision push, decaying with collidedTimer the same way the hit force decays
            // with hitTimer.
            float factor = Mathf.Exp(-(collidedTimer.period - collidedTimer.time) / hitEffectPeriod);
            Vector2 addedForce = collidedDir * m_MegaForce * resistancePhase * factor;
            m_PlayerPhysics.AddForce(addedForce, 3);
        }

        if (!recoilTimer.Over()) {
            Vector2 addedForce = Vector2.zero;
            // The recoil factor decays over the whole timer period (0.2), not over
            // hitEffectPeriod. At period - time = 0.1 it is about 0.61, giving 5 * 0.61 per axis.
            float factor = Mathf.Exp(-(recoilTimer.period - recoilTimer.time) / recoilTimer.period);
            if (recoilAttackCase) {
                factor = 0;
            }
            addedForce = new Vector2(recoilDirection.x * m_AttackForce * factor, recoilDirection.y * m_AttackForce * factor);
            m_PlayerPhysics.AddForce(addedForce, 1);
            recoilTimer.Update(Time.deltaTime);
        }

        // Looping gun sounds stop once the attack stick is released and the shoot animation is
        // over, or at once when another gun is held. The watering can, water cannon and ice gun
        // each follow this rule.
        if(playerItems != null && playerItems.gunMode == GunMode.WateringCan) {
            if(GetComponent<UserControl>().m_Attack.magnitude < m_WalkDeadZone) {
                if(shootAnimTimer.Over())
                    soundManager.StopSound(PlayerSoundManager.PlayerSound.ARROSOIR);
            }
        } else if(playerItems != null && playerItems.gunMode != GunMode.WateringCan) {
            soundManager.StopSound(PlayerSoundManager.PlayerSound.ARROSOIR);
        }

        if(playerItems != null && playerItems.gunMode == GunMode.WaterCanon) {
            if(GetComponent<UserControl>().m_Attack.magnitude < m_WalkDeadZone) {
                if(shootAnimTimer.Over())
                    soundManager.StopSound(PlayerSoundManager.PlayerSound.WATER_CANNON);
            }
        } else if(playerItems != null && playerItems.gunMode != GunMode.WaterCanon) {
            soundManager.StopSound(PlayerSoundManager.PlayerSound.WATER_CANNON);
        }

        if(playerItems != null && playerItems.gunMode == GunMode.IceyGun) {
            if(armController.contactIceyGunTimer.Over()) {
                soundManager.StopSound(PlayerSoundManager.PlayerSound.ICE_SHOOT);
            }
        } else if(playerItems != null && playerItems.gunMode != GunMode.IceyGun) {
            soundManager.StopSound(PlayerSoundManager.PlayerSound.ICE_SHOOT);
        }

        if (goOut) {
            // Moves away from the world origin along the position's direction at 2 units per
            // second, until the bounds check below destroys the object.
            transform.position += transform.position.normalized * 2 * Time.deltaTime;
        }

        goldpackRecoilTimer.Update(Time.deltaTime);
        if(goldpackRecoil) {
            if(goldpackRecoilTimer.Over()) {
                goldpackRecoil = false;
                goldpackRecoilDir = Vector2.zero;
            }
        }

        ManageHitDirection();

        if (gameManager != null) {
            // isShacking is recomputed each tick from: stomped, spiked, respawn pause, a fast
            // collision, or a water jet. It is forced false once the game has exited.
            isShacking = !gameManager.Exited && (dashed || spiked || (isRespawning && respawnPauseTime > 0f) || (!collidedTimer.Over() && m_PlayerPhysics.GetVelocityMagnitude() > m_MaxSpeed) || !waterJetTimer.Over());
            // During a hard hit or a stomp, spike or collision, moving faster than 8 spawns eject
            // clouds spaced 1 / speed apart. It also cancels stomp prep and dashing.
            if ((!hitTimer.Over() && (lastTypeWater == PlayerCharacter.HitType.BOMB || lastTypeWater == PlayerCharacter.HitType.MEGA)) || (dashed || iceyDashed || spiked || hardCollided)) {
                if (m_PlayerPhysics.GetVelocityMagnitude() > m_MaxSpeed && !playerItems.GoldPack) {
                    ejectCloudTimer.SetPeriod(1/ m_PlayerPhysics.GetVelocityMagnitude());
                    if (ejectCloudTimer.Over()) {
                        float ejectCloudAngle = Mathf.Atan2(m_PlayerPhysics.GetVelocity().normalized.y, m_PlayerPhysics.GetVelocity().normalized.x);
                        playerFX.ejectCloudFX(centerPosition, ejectCloudAngle, teamNumber);
                        ejectCloudTimer.period = 1/m_PlayerPhysics.GetVelocityMagnitude();
                        ejectCloudTimer.Reset();
                    }
                    hasPrep = false;
                    dashing = false;
                } else {
                    // Otherwise the cloud timer is parked with time 1 and period 0, the same pair
                    // Respawn uses.
                    ejectCloudTimer.time = 1f;
                    ejectCloudTimer.period = 0f;
                }
            } else {
                ejectCloudTimer.time = 1f;
                ejectCloudTimer.period = 0f;
            }
        }
        
        // Late in a hit (time above 3/4 of period), the skeleton wobbles at 10 cycles per unit of
        // timer time. The swing is ±7.5 degrees for hard hits, or ±3.5 and ±1 around moveAngle at
        // phases 2 and 1. Other fractional phases leave the angle as it was.
        if (hitTimer.time > (3f / 4f) * hitTimer.period && !superPrep && !hasPrep) {
            if (resistancePhase >= 3 || lastTypeWater == PlayerCharacter.HitType.BOMB || lastTypeWater == PlayerCharacter.HitType.MEGA) {
                playerAnim.skeletonAnim.transform.localEulerAngles = new Vector3(0f, 0f, 7.5f * Mathf.Cos(Mathf.PI * 2 * 10 * hitTimer.time));
            } else if (Mathf.Approximately(resistancePhase, 2))
                playerAnim.skeletonAnim.transform.localEulerAngles = new Vector3(0f, 0f, moveAngle + 3.5f * Mathf.Cos(Mathf.PI * 2 * 10 * hitTimer.time));
            else if (Mathf.Approximately(resistancePhase, 1))
                playerAnim.skeletonAnim.transform.localEulerAngles = new Vector3(0f, 0f, moveAngle + 1f * Mathf.Cos(Mathf.PI * 2 * 10 * hitTimer.time));
            
        } else {
            // Steering input comes from whichever controller is enabled: UserControl.m_Move, or
            // DummyAIControl's direction.x.
            float userControlMove = 0f;
            if (GetComponent<UserControl>() != null && GetComponent<UserControl>().enabled)
                userControlMove = GetComponent<UserControl>().m_Move;
            else if (GetComponent<DummyAIControl>() != null && GetComponent<DummyAIControl>().enabled) {
                userControlMove = GetComponent<DummyAIControl>().direction.x;
            }

            if (!grounded && !isInBubble && !icey && (playerItems == null || !playerItems.MirrorMode) && !superPrep && !hasPrep){
                // Full right input gives -30 degrees of tilt. The sign flips when the character
                // faces left (negative x scale), so the lean always follows the stick.
                moveAngle = -userControlMove * spikeVelocity;
                if (transform.localScale.x < 0)
                    moveAngle *= -1;
                playerAnim.skeletonAnim.transform.localEulerAngles = new Vector3(0f, 0f, moveAngle);
            } else {
                moveAngle = 0f;
                playerAnim.skeletonAnim.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
        }

        centerPosition = transform.position + new Vector3(0f, 0.4f, 0f);

        // Half-extents of the orthographic camera. The off-screen test adds 0.3 on each side, no
        // margin at the top and m_RecoilGroundFactor (0.6) at the bottom, all offset by the camera
        // position.
        Vector3 ratioCamera = new Vector3(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize, 0f);

        superCollideTimer.Update(Time.deltaTime);
        if (superCollideTimer.Over())
            superCollide = false;
        
        levelGimmickTimer.Update(Time.deltaTime);
        if(levelGimmickTimer.Over()) {
            levelGimmick = false;
            levelGimmickDirection = Vector2.zero;
        }
        
        suddenDeathTimer.Update(Time.deltaTime);
        // While the sudden-death window runs, a non-zero levelGimmickDirection keeps overriding
        // velocity at speed 50, except when gold-packed or in super prep.
        if(suddenDeathTimer.Over()) {
            suddenDeath = false;
        } else {
            if(!playerItems.GoldPack && !superPrep && levelGimmickDirection != Vector2.zero)
                m_PlayerPhysics.SetVelocity(levelGimmickDirection * m_CapMoveForce, 3);
        }

        
        waterJetTimer.Update(Time.deltaTime);
        // Water jets keep velocity pinned to waterJetVelocity for the whole waterJetTimer, unless
        // gold-packed.
        if(!waterJetTimer.Over() && !playerItems.GoldPack) {
            m_PlayerPhysics.SetVelocity(waterJetVelocity, 3);
        }
        float cameraYDifference = 0;
        cameraYDifference = Camera.main.transform.position.y;
        float cameraXDifference = 0;
        cameraXDifference = Camera.main.transform.position.x;
        if (transform.position.x > ratioCamera.x + 0.3f + cameraXDifference ||
            transform.position.x < -ratioCamera.x -0.3f + cameraXDifference ||
            transform.position.y > ratioCamera.y + cameraYDifference ||
            transform.position.y < -ratioCamera.y - m_RecoilGroundFactor + cameraYDifference) {

            // Outside the camera, a live character shows its out-icon at its position, plus a
            // bubble badge if bubbled. A character in goOut is destroyed instead.
            if (!isRespawning && !goOut && m_OutIcon != null) {
                playerAchievement.isOutCamera(true);
                m_OutIcon.setPosition(transform.position);
                if (isInBubble && bubble != null) {
                    m_OutIcon.transform.Find("BubbleIcon").gameObject.SetActive(true);
                }else {
                    m_OutIcon.transform.Find("BubbleIcon").gameObject.SetActive(false);
                }
            } else if(goOut) {
                Destroy(gameObject);
            }
        } else {
            if(m_OutIcon != null) {
                playerAchievement.isOutCamera(false);
                m_OutIcon.setInactive();
            }
        }
    }

    /// <summary>
    /// Runs the super prep step every frame with the button unpressed, so an active prep keeps
    /// advancing and finishing without input.
    /// </summary>
    protected virtual void Update() {
        SuperPrepUpdate(false);

        //shadow RayCast
        RaycastHit2D[] Hits = Physics2D.RaycastAll(transform.position, Vector2.down, m_GoldPackSpeed);
        bool lightActive = false;

        foreach (RaycastHit2D Hit in Hits)
        {
            if (shadow != null && Hit && Hit.collider != null && Hit.collider.gameObject != null)
            {
                if (Hit.collider.gameObject.layer == LayerMask.NameToLayer("Ground") || Hit.collider.gameObject.layer == LayerMask.NameToLayer("MovingPlatform"))
                {
                    lightActive = true;
                    shadow.transform.position = Hit.point;
                    // On the "LuchaSteps" stage the shadow also copies the rotation of the
                    // collider it lands on.
                    if(gameManager.gameData.stage == "LuchaSteps") {
                        shadow.transform.eulerAngles = Hit.collider.transform.eulerAngles;
                    }
                    break;
                }
            }
        }

        if (shadow != null) {
            shadow.SetActive(lightActive);
        }
    }

    public bool isInvincible() {
        return currentInvincible > 0;
    }

    /// <summary>
    /// Blocks stomps for the short stopDashTimer window, then starts the slow-fall or bounce timer.
    /// StompUpdate adds the upward force for either one.
    /// </summary>
    public virtual void stopDashFunction(bool bounce = false) {
        stopDash = true;
        stopDashTimer.Reset();
        if (!bounce) {
            slowDashTimer.Reset();
        } else {
            bounceDashTimer.Reset();
        }
    }
    /// <summary>
    /// Does nothing here. Subclasses override it to react to gold-pack recoil.
    /// </summary>
    public virtual void RecoilGoldpack(Vector2 recoilDir) {
        return;
    }
    public virtual void GoldPacked() {
    }
    /// <summary>
    /// Called on falling out. It picks one death type by the priority order below, credits the
    /// killer's achievements, scores the kill when allowed, and reports the death to the game
    /// manager with a type and index. It returns at once after the game has exited.
    /// </summary>
    public virtual void UpdateDeathStat() {
        if (gameManager.Exited)
            return;

        DeathType deathType = DeathType.NONE;
        int deathIndex = 0;

        //Comparing death type by priority :
        //1. DASHED
        if (dashed && !dashedTimer.Over())
        {
            // Stomp kills add to the killer's stompKill and totalKill.
            if(gameManager.players[((int)killerPlayer)-1] != null && gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>() != null) {
                gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().stompKill += 1;
                gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().totalKill += 1;
            }
            // The double-stomp achievement needs a real killer whose gameData.ia flag is false.
            if(doubleDashed && killerPlayer != PlayerNumber.NONE && !gameManager.gameData.ia[((int)killerPlayer)-1]) {
                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.DOUBLE_WHACK_A_MOLE);
            }
            deathType = DeathType.DASHED;
        }
        //2. Spiked
        else if (spiked && !spikeTimer.Over())
        {
            deathType = DeathType.SPIKED;
        }
        else if (dashing)
        {
            deathType = DeathType.DASHING;
        }
        else if (icey && block != null)
        {
            deathType = DeathType.ICEY;
            // An ice death is credited to the block's owner. A level snow pipe block has owner
            // NONE, which skips the counters.
            killerPlayer = block.playerNumber;
            if(block.playerNumber != PlayerNumber.NONE && gameManager.players[((int)killerPlayer)-1] != null && gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>() != null) {
                gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().iceyKill += 1;
                gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().totalKill += 1;
            }
        }
        //Bubbled
        else if (isInBubble && !superCollide)
        {
            // A bubble kill is counted only when the bubble's owner is the recorded killer. A
            // bubble from a super falls through to SUPER instead.
            if(bubble.playerNumber == killerPlayer && gameManager.players[((int)killerPlayer)-1] != null && gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>() != null) {
                gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().bubbleKill += 1;
                gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().totalKill += 1;
            }
            deathType = DeathType.BUBBLE;
        }
        else if (playerItems.GoldPack)
        {
            deathType = DeathType.GOLDPACK;
        }
        else if (superCollide)
        {
            // SUPER, LEVEL_GIMMICK, SUDDEN_DEATH and ICEY_DASHED each consume their flag and park
            // their timer, so the same cause is not reported twice.
            deathType = DeathType.SUPER;
            superCollide = false;
            superCollideTimer.time = -1f;
        }
        else if (levelGimmick)
        {
            deathType = DeathType.LEVEL_GIMMICK;
            levelGimmick = false;
            levelGimmickTimer.time = -1f;
        } 
        else if (suddenDeath)
        {
            
            deathType = DeathType.SUDDEN_DEATH;
            suddenDeath = false;
            suddenDeathTimer.time = -1f;

        }
        else if (iceyDashed)
        {
            // An ice-stomp death with oneself as killer counts as a suicide fall.
            if(killerPlayer == playerNumber) {
                if(playerAchievement != null)
                    playerAchievement.suicideIceyFall++;    
            }
                 

            deathType = DeathType.ICEY_DASHED;
            iceyDashed = false;
            iceyDashedTimer.time = -1f;
        }
        //Watered
        else if (!hitTimer.Over())
        {
            deathType = DeathType.WATERED;
            // For a watered death, rain gives index -1, a bomb gives the WaterBombGun index, and
            // any other hit gives the gun mode that landed it. Bomb, mega, laser and scatter kills
            // feed their own kill counters.
            if (touchedByRain)
                deathIndex = -1;
            else if (lastTypeWater == PlayerCharacter.HitType.BOMB)
            {
                deathIndex = (int)GunMode.WaterBombGun;

                if (killerPlayer == playerNumber && playerAchievement != null) {
                    playerAchievement.suicideBombFall++;
                } else if (killerPlayer != PlayerNumber.ALL && gameManager.players[((int)killerPlayer)-1] != null) {
                    if (gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>() != null) {
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().totalKill++;
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().bomberKill++;
                    }
                }

            }
            else {
                deathIndex = (int)hitWataType;

                if (hitWataType == GunMode.MegaGun) {
                    if (killerPlayer != PlayerNumber.ALL && gameManager.players[((int)killerPlayer)-1] != null) {
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().megaKill+=1;
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().totalKill += 1;
                    }

                } else if (hitWataType == GunMode.LaserCanon) {
                    if (gameManager.players[((int)killerPlayer)-1] != null) {
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().sniperKill+=1;
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().totalKill += 1;
                    }
                } else if (hitWataType == GunMode.ScatterGun) {
                    if (gameManager.players[((int)killerPlayer)-1] != null) {
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().punchKill+=1;
                        gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().totalKill += 1;
                    }
                } 
            }
        }
        //Dash at Dash KO
        else if (!m_DeathStatDashedTimer.Over())
        {
            deathType = DeathType.DASHED;
        }
        //Dashing
        else if (!m_DeathStatDashing.Over())
        {
            deathType = DeathType.DASHING;
        }
        //"World Collision"
        else if (!m_DeathStatCollisionTimer.Over())
        {
            deathType = DeathType.COLLISION;
        }

        
        // Only deaths with a responsible other player score. NONE, FRIENDLY, GOLDPACK, level
        // gimmicks, sudden death, self-kills and ALL never do.
        if (deathType != DeathType.NONE && deathType != DeathType.FRIENDLY 
        && deathType != DeathType.GOLDPACK && deathType != DeathType.LEVEL_GIMMICK && deathType != DeathType.SUDDEN_DEATH && killerPlayer != playerNumber && killerPlayer != PlayerNumber.ALL)
        {
            // Teammate of this player: P1 pairs with P2 and P3 with P4.
            int teamLinked = 1;
            if(playerNumber == PlayerNumber.P1)
                teamLinked = 2;
            else if(playerNumber == PlayerNumber.P2)
                teamLinked = 1;
            else if(playerNumber == PlayerNumber.P3)
                teamLinked = 4;
            else if(playerNumber == PlayerNumber.P4)
                teamLinked = 3;
            // Solo and unlinked-team modes always score. Team mode scores only if the killer is
            // not the teammate, and not for one's own bomb.
            if(gameManager.gameData.versusMode == VersusMode.SoloVersus || (gameManager.gameData.versusMode == VersusMode.TeamVersus && (int)killerPlayer != teamLinked && !(deathType == DeathType.WATERED && lastTypeWater == PlayerCharacter.HitType.BOMB && killerPlayer == playerNumber)) || gameManager.gameData.versusMode == VersusMode.UnlinkTeamVersus)
            {
                gameManager.CrowdShout(killerPlayer, playerNumber);
                gameManager.PlayerScored(killerPlayer);
                if (deathType == DeathType.SUPER && gameManager.players[((int)killerPlayer)-1] != null) {
                    gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().AddSuperKill();
                } else if (deathType == DeathType.WATERED && touchedBySuperRobo && gameManager.players[((int)killerPlayer)-1] != null) {
                    gameManager.players[((int)killerPlayer)-1].GetComponent<PlayerAchievement>().AddSuperKill();
                }
                
                // Clearing the killer to ALL keeps a later call from scoring the same kill.
                killerPlayer = PlayerNumber.ALL;
            }
        }

        // Every death type except FRIENDLY is reported, including NONE.
        if (deathType != DeathType.FRIENDLY)
        {
            gameManager.UpdateDeathStat(playerNumber, deathType, deathIndex);
        }
    }
    public virtual void SetGhostMode() {
    }

    /// <summary>
    /// Drops one ground contact. Grounded stays true while any other contact remains.
    /// </summary>
    public void RemoveFoot() {
        m_Foot.foot--;
    }

    /// <summary>
    /// Turns the character over to DummyAIControl at the given difficulty and marks its
    /// SuperManager as AI. Both control components and a SuperManager must be present.
    /// </summary>
    public void setAIMode(AIDifficulty difficulty) {
        GetComponent<DummyAIControl>().difficulty = difficulty;
        GetComponent<UserControl>().enabled = false;
        GetComponent<DummyAIControl>().enabled = true;
        GetComponent<SuperManager>().isAI = true;
    }

    /// <summary>
    /// Plays the one-shot "respawn destroy" cloud animation, then starts cloudEndTimer so
    /// FixedUpdate hides the clouds 0.4 later.
    /// </summary>
    public virtual void SpawnEndCloud() {
        if (playerFX != null) {
            playerFX.endCloudFX();
            clouds.GetComponent<Spine.Unity.SkeletonAnimation>().loop = false;
            clouds.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "respawn destroy";
        }
        cloudEndTimer.Reset();
        cloudEnd = true;
    }

    /// <summary>
    /// Frees the character from its bubble. In team mode it unlinks from the couple and drops the
    /// bubble's joint. It then makes the body dynamic, clears the bubble's reference, bursts it,
    /// re-enables the box collider and zeroes the ground contacts.
    /// </summary>
    public virtual void RemoveBubble() {
        if (bubble == null)
            return;

        if (gameManager.gameData.versusMode == VersusMode.TeamVersus) {
            transform.parent.GetComponent<Couple>().outBubble((int)playerNumber);
            Destroy(bubble.GetComponent<DistanceJoint2D>());
        }
        isInBubble = false;
        m_PlayerPhysics.SetKinematic(false);
        bubble.stuckPlayer = null;
        bubble.Explosion();
        bubble = null;
        GetComponent<BoxCollider2D>().enabled = true;
        previousBubbleJoyDir = 0f;
        m_Foot.foot = 0;
        waggle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirrors the character by negating x scale. The arm angle is turned by 180 degrees so aiming
    /// keeps pointing the same way in world space.
    /// </summary>
    public virtual void Flip() {
        m_FacingRight = !m_FacingRight;
        Vector3 scale = transform.localScale;
        scale.x *= -1f;
        transform.localScale = scale;
        // Callers also mirror the clouds and the BodyPart child themselves after this call.
        armController.angle = 180f + armController.angle;
    }

    /// <summary>
    /// Cancels a super. It empties the gauge, makes the body dynamic and, in team mode, shows the
    /// couple again. It clears dash, spike and hit state, unlocks the super for this player and
    /// grants invincibility.
    /// </summary>
    public virtual void UnSuper() {
        superManager.Empty();
        if (playerAchievement != null)
            playerAchievement.superAtTheSameTime = 0;
        m_PlayerPhysics.SetKinematic(false);
        m_Foot.foot = 0;

        if (gameManager.gameData.versusMode == VersusMode.TeamVersus) {
            if (transform.parent != null)
                transform.parent.gameObject.SetActive(true);

            if (couplePartner != null) {
                // Moves every non-player child of the couple, and the partner, by this character's
                // offset to the partner. Any player child in the couple is freed from a bubble.
                // Only the first link has its DistanceJoint2D toggled off and on.
                Vector3 offset = transform.position - couplePartner.transform.position;
                bool firstLink = true;
                foreach (Transform child in transform.parent) {
                    if (child.GetComponent<PlayerCharacter>() == null) {
                        if (firstLink) {
                            child.GetComponent<DistanceJoint2D>().enabled = false;
                            child.GetComponent<DistanceJoint2D>().enabled = true;
                            firstLink = false;
                        }
                        child.position += offset;
                    } else {
                        PlayerCharacter member = child.GetComponent<PlayerCharacter>();
                        member.RemoveBubble();
                    }
                }
                couplePartner.transform.position += offset;
            }
        }

        superPrep = false;
        dashedTimer.time = -1f;
        spikeTimer.time = -1f;
        spiked = false;
        dashed = false;
        doubleDashed = false;
        iceyDashed = false;
        iceyDashedTimer.time = -1f;
        hitTimer.time = -1f;
        superManager.LockSuper(gameManager, playerNumber, false);
        currentInvincible = invincible;
    }

    /// <summary>
    /// Per-input-frame driver. Water jets, an active super prep and goOut each consume the whole
    /// frame. Outside intro and respawn, a bubble or ice block blocks movement, and the other steps
    /// run in order. Animation updates on every path that reaches the end.
    /// </summary>
    public override void Move(float move, bool superButton, float reactor, Vector3 attack, bool dashPrepButton, bool jump) {
        if (!waterJetTimer.Over())
            return;
        if (SuperPrepUpdate(superButton))
            return;
        if (goOut)
            return;

        if (playerAnim.skeletonAnim != null)
            playerAnim.skeletonAnim.loop = true;

        if ((gameManager == null || !gameManager.Intro) && !isRespawning) {
            if (InBubbleUpdate(move, attack))
                return;
            if (icey)
                return;

            // Order matters: WalkUpdate clears stomp flags on the ground before JetpackUpdate
            // tests them, and CapVelocityUpdate caps after every force of the frame has been
            // added.
            WalkUpdate(move, reactor);
            InAirMove(move, reactor);
            JetpackUpdate(reactor, jump);
            StompUpdate(move, reactor, dashPrepButton);
            CapVelocityUpdate();
            WaterGunUpdate(attack, move);
        } else if (isRespawning) {
            Respawning(move, reactor);
        }

        playerAnim.AnimationUpdate(move, reactor, attack);
    }

    /// <summary>
    /// Returns true when super prep owns this frame. It triggers a prep if every condition holds,
    /// finishes the prep when superTimer runs out, or keeps the character frozen while the prep
    /// plays.
    /// </summary>
    protected virtual bool SuperPrepUpdate(bool superButton) {
        if (superManager == null)
            return false;

        // A prep needs a ready, unlocked super bar with supers allowed. The character must not be
        // bubbled, iced, already preparing or respawning.
        if (!isInBubble && !icey && !superPrep && !isRespawning && superManager.superReady && !superManager.greyBar && superButton && gameManager.gameData.superMode != SuperMode.Off) {
            superPrep = true;
            superManager.LockSuper(gameManager, playerNumber, true);
            playerItems.RemoveItems();
            // The body stops and turns kinematic. Items are removed, the skeleton restarts on a
            // one-shot "superprep", and the camera darkens.
            m_PlayerPhysics.SetVelocity(Vector2.zero, 5);
            m_PlayerPhysics.ChangeVelocity(Vector2.zero);
            m_PlayerPhysics.SetKinematic(true);
            playerFX.superFX(centerPosition);
            playerAnim.skeletonAnim.gameObject.SetActive(true);
            transform.Find("ArmPivot").gameObject.SetActive(true);
            playerAnim.skeletonAnim.transform.localScale = Vector3.one;
            SkeletonAnimationExtensions.ResetAnimation(playerAnim.skeletonAnim, true);
            playerAnim.skeletonAnim.loop = false;
            playerAnim.skeletonAnim.AnimationName = "superprep";
            playerAnim.skeletonAnim.transform.localEulerAngles = Vector3.zero;
            superTimer.Reset();
            Camera.main.GetComponent<ZoomingCamera>().Darken(true);
            soundManager.PlaySound(PlayerSoundManager.PlayerSound.SUPER_PREP, false);

            spiked = false;
            spikeTimer.time = -1f;
            dashed = false;
            doubleDashed = false;
            iceyDashed = false;
            iceyDashedTimer.time = -1f;
            dashedTimer.time = -1f;
            hitTimer.time = -1f;

            // Game time is frozen for the prep's length. The prep itself advances with
            // gameManager.realtimeDeltaTime below, not Time.deltaTime.
            if (!gameManager.Exited)
                gameManager.FreezeTime(superTimer.period, 0f);
        }

        if (superPrep && superTimer.Over()) {
            playerAnim.skeletonAnim.timeScale = 1f;
            GetComponent<SuperManager>().Super();
            if (m_OutIcon != null)
                m_OutIcon.setInactive();
            Camera.main.GetComponent<ZoomingCamera>().Darken(false);
            superPrep = false;

            // In team mode the teammate's out-icon is hidden and the couple object is deactivated
            // when the super fires. UnSuper reactivates it.
            if (gameManager.gameData.versusMode == VersusMode.TeamVersus) {
                int teammate = 0;
                switch (playerNumber) {
                    case PlayerNumber.P1:
                        teammate = 2;
                        break;
                    case PlayerNumber.P2:
                        teammate = 1;
                        break;
                    case PlayerNumber.P3:
                        teammate = 4;
                        break;
                    case PlayerNumber.P4:
                        teammate = 3;
                        break;
                }
                OutIconView teammateIcon = gameManager.view.outicons[teammate - 1];
                if (teammateIcon != null)
                    teammateIcon.GetComponent<OutIconView>().setInactive();
                if (transform.parent != null)
                    transform.parent.gameObject.SetActive(false);
            }
            return true;
        }

        if (superPrep) {
            // Exiting the game or starting a respawn mid-prep cancels the super through UnSuper.
            if (gameManager.Exited || isRespawning) {
                UnSuper();
                return true;
            }

            m_PlayerPhysics.SetVelocity(Vector2.zero, 5);
            dashed = false;
            doubleDashed = false;
            dashedTimer.time = -1f;
            iceyDashed = false;
            iceyDashedTimer.time = -1f;
            spiked = false;
            spikeTimer.time = -1f;

            superTimer.Update(gameManager.realtimeDeltaTime);
            // The arm and gun meshes stay hidden, and the skeleton is stepped by hand with real
            // time, while the prep plays.
            armController.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
            armController.gun.GetComponent<MeshRenderer>().enabled = false;
            playerAnim.skeletonAnim.Update(gameManager.realtimeDeltaTime);
            transform.eulerAngles = new Vector3(0f, 0f, 0f);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ground movement. It scales the walk animation by stick strength and clears stomp and
    /// stomp-received state on landing. It plays walk sounds and steers horizontal speed toward
    /// move * walkSpeed through WantedSpeed.
    /// </summary>
    protected virtual void WalkUpdate(float move, float reactor) {
        if (Mathf.Abs(move) > m_WalkDeadZone && grounded)
            playerAnim.skeletonAnim.timeScale = Mathf.Abs(move);
        else
            playerAnim.skeletonAnim.timeScale = 1f;

        if (grounded) {
            dashed = false;
            doubleDashed = false;
            dashedTimer.time = -1f;
            iceyDashed = false;
            iceyDashedTimer.time = -1f;

            // On the ground, holding the reactor stick at or below -0.5 keeps stomps blocked.
            if (reactor > -0.5f) {
                stopDashTimer.time = -1f;
                stopDash = false;
            } else {
                stopDash = true;
            }

            if (playerItems == null || !playerItems.GoldPack) {
                if (Mathf.Abs(move) > m_WalkDeadZone) {
                    if (charaName == CharaName.ROBO)
                        soundManager.PlaySound(PlayerSoundManager.PlayerSound.ROBO_WALK, true, Mathf.Abs(move));
                    else if (charaName != CharaName.MECHANICA && charaName != CharaName.DJINN)
                        soundManager.PlaySound(PlayerSoundManager.PlayerSound.WALK, false, Mathf.Abs(move));
                } else {
                    soundManager.StopSound(PlayerSoundManager.PlayerSound.ROBO_WALK, FMOD.Studio.STOP_MODE.IMMEDIATE);
                }
            }
        } else {
            soundManager.StopSound(PlayerSoundManager.PlayerSound.ROBO_WALK, FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        // Steering is skipped during a hard hit and while stomped, so knockback and stomps are not
        // damped by walking.
        if (grounded && (hitTimer.Over() || (lastTypeWater != PlayerCharacter.HitType.MEGA && lastTypeWater != PlayerCharacter.HitType.BOMB)) && !dashed && !iceyDashed) {
            int mode = 0;
            float walkSpeed = m_WalkSpeed;
            if (playerItems != null && playerItems.GoldPack) {
                mode = 3;
                walkSpeed = m_GoldPackSpeed;
            }
            // On a moving platform, target and current speeds are measured against it. Skipped
            // while isShacking.
            if (platform != null && !isShacking)
                walkSpeed -= Mathf.Abs(platform.GetComponent<Rigidbody2D>().velocity.x);
            if (tangoPlatform != null && !isShacking)
                walkSpeed += Mathf.Abs(tangoPlatform.velocity.x);

            float currentSpeed = m_PlayerPhysics.GetVelocity().x;
            if (platform != null && !isShacking)
                currentSpeed -= platform.GetComponent<Rigidbody2D>().velocity.x;
            if (tangoPlatform != null && !isShacking)
                currentSpeed += tangoPlatform.velocity.x;

            // Example: move 1 at walk speed 5 and current speed 2 gives a requested change of 3.
            float speedChange = move * walkSpeed - currentSpeed;
            float maxForce = 0f;
            // The steering cap shrinks as resistancePhase grows: 50 at phase 1, about 31 at phase
            // 2 and about 24 at phase 3, so heavy hits are harder to fight. A gold pack uses 0
            // with mode 3.
            if (playerItems == null || !playerItems.GoldPack)
                maxForce = 30f * Mathf.Exp(-(resistancePhase - 1f)) + 20f;

            m_PlayerPhysics.WantedSpeed(Vector2.right, new Vector2(speedChange, 0f), maxForce, mode);
        }
    }

    /// <summary>
    /// Air control. A gold pack steers speed directly toward stick * 10 on both axes, unless
    /// gold-pack recoil overrides it. Without one, move adds a horizontal force of 20 * move.
    /// </summary>
    protected virtual void InAirMove(float move, float reactor) {
        if (!grounded && !dashing) {
            // In the air, releasing the stomp stick clears stopDash once its short window has
            // passed.
            if (reactor > -0.5f && stopDashTimer.Over()) {
                stopDash = false;
                stopDashTimer.time = -1f;
            }

            if (playerItems != null && playerItems.GoldPack) {
                if (!goldpackRecoil) {
                    float speedChange = move * m_GoldPackSpeed - m_PlayerPhysics.GetVelocity().x;
                    m_PlayerPhysics.WantedSpeed(Vector2.right, new Vector2(speedChange, 0f), 0f, 3);
                }
            } else {
                m_PlayerPhysics.AddForce(new Vector2(m_InAirForce * move, 0f), 1);
            }
        }

        // This vertical gold-pack branch runs whether grounded or not, so the pack always flies.
        if (playerItems != null && playerItems.GoldPack) {
            if (!goldpackRecoil) {
                float speedChange = reactor * m_GoldPackSpeed - m_PlayerPhysics.GetVelocity().y;
                m_PlayerPhysics.WantedSpeed(Vector2.up, new Vector2(0f, speedChange), 0f, 3);
            } else {
                m_PlayerPhysics.SetVelocity(goldpackRecoilDir * m_GoldPackSpeed * (1f - goldpackRecoilTimer.Current()), 3);
            }
        }
    }

    /// <summary>
    /// Jetpack and jump logic. It also runs the spike and stomp-received launches, which apply only
    /// while airborne and not gold-packed.
    /// </summary>
    protected virtual void JetpackUpdate(float reactor, bool jump) {
        // Burst cooldown advances only while not bursting and either the stick is below 0.2 or the
        // character is falling.
        if ((reactor < 0.2f && !jetbursting) || (m_PlayerPhysics.GetVelocity().y < 0f && !jetbursting))
            burstTimer.Update(Time.deltaTime);

        if (jetbursting) {
            if (jetBurstTimer.Over()) {
                isSlowShacking = false;
                playerAnim.skeletonAnim.transform.localPosition = new Vector3(0f, 0f, 0f);
                m_Foot.foot = 0;
            } else {
                isSlowShacking = true;
                jetBurstTimer.Update(Time.deltaTime);
                playerAnim.skeletonAnim.transform.localPosition = new Vector3(0.2f * Mathf.Sin(Mathf.PI * 8f * jetBurstTimer.Current() / jetBurstTimer.period), 0f, 0f);
            }
        }

        if (!grounded && (playerItems == null || !playerItems.GoldPack)) {
            if (spikeTimer.Over()) {
                spiked = false;
            } else {
                // A spike pins vertical speed to +30 in solo and unlinked modes. Team mode applies
                // a single capped force in the first 0.02 instead, leaving the couple's links to
                // carry it.
                if (gameManager.gameData.versusMode == VersusMode.SoloVersus || gameManager.gameData.versusMode == VersusMode.UnlinkTeamVersus) {
                    m_PlayerPhysics.SetVelocity(new Vector2(m_PlayerPhysics.GetVelocity().x, spikeVelocity), 3);
                } else if (gameManager.gameData.versusMode == VersusMode.TeamVersus && spikeTimer.CurrentTime() < hitEffectPeriod) {
                    Vector2 spikeForce = new Vector2(m_PlayerPhysics.WantedSpeedToForce(m_PlayerPhysics.GetVelocity().x), m_PlayerPhysics.WantedSpeedToForce(spikeVelocity));
                    if (Mathf.Abs(spikeForce.y) > m_MegaForce)
                        spikeForce = spikeForce.normalized * m_MegaForce;
                    m_PlayerPhysics.AddForce(spikeForce, 3);
                }
                spikeTimer.Update(Time.deltaTime);
            }

            // A stale dashedTimer is parked when the dashed flag is already off, so the pin below
            // cannot outlive the flag.
            if (!dashed)
                dashedTimer.time = -1f;
            if (dashedTimer.Over()) {
                dashed = false;
                doubleDashed = false;
            } else {
                if (gameManager == null || gameManager.gameData.versusMode == VersusMode.SoloVersus || gameManager.gameData.versusMode == VersusMode.UnlinkTeamVersus) {
                    m_PlayerPhysics.SetVelocity(new Vector2(m_PlayerPhysics.GetVelocity().x, dashedVelocity), 3);
                } else if (gameManager != null && gameManager.gameData.versusMode == VersusMode.TeamVersus && dashedTimer.CurrentTime() < hitEffectPeriod) {
                    Vector2 dashedForce = new Vector2(m_PlayerPhysics.WantedSpeedToForce(m_PlayerPhysics.GetVelocity().x), m_PlayerPhysics.WantedSpeedToForce(dashedVelocity));
                    if (Mathf.Abs(dashedForce.y) > m_MegaForce)
                        dashedForce = dashedForce.normalized * m_MegaForce;
                    m_PlayerPhysics.AddForce(dashedForce, 3);
                }
                dashedTimer.Update(Time.deltaTime);
            }

            if (!iceyDashed)
                iceyDashedTimer.time = -1f;
            if (iceyDashedTimer.Over()) {
                iceyDashed = false;
            } else {
                if (gameManager == null || gameManager.gameData.versusMode == VersusMode.SoloVersus || gameManager.gameData.versusMode == VersusMode.UnlinkTeamVersus) {
                    m_PlayerPhysics.SetVelocity(new Vector2(m_PlayerPhysics.GetVelocity().x, dashedVelocity), 3);
                } else if (gameManager != null && gameManager.gameData.versusMode == VersusMode.TeamVersus && iceyDashedTimer.CurrentTime() < hitEffectPeriod) {
                    Vector2 iceyDashedForce = new Vector2(m_PlayerPhysics.WantedSpeedToForce(m_PlayerPhysics.GetVelocity().x), m_PlayerPhysics.WantedSpeedToForce(dashedVelocity));
                    if (Mathf.Abs(iceyDashedForce.y) > m_MegaForce)
                        iceyDashedForce = iceyDashedForce.normalized * m_MegaForce;
                    m_PlayerPhysics.AddForce(iceyDashedForce, 3);
                }
                iceyDashedTimer.Update(Time.deltaTime);
            }
        }

        // On the ground, reactor above 0.5 or jump fires the jetpack. In the air, reactor above
        // 0.2 does, or jump once the burst cooldown is over. A gold pack or a charging or firing
        // laser forbids it.
        bool wantsReactor = (grounded && (reactor > 0.5f || jump)) || (!grounded && reactor > 0.2f) || (!grounded && jump && burstTimer.Over());
        bool canReactor = playerItems == null || (!playerItems.GoldPack && armController.laserMode != LaserMode.FIRE && armController.laserMode != LaserMode.PREP);

        if (wantsReactor && canReactor) {
            using_reactor = true;
            soundManager.PlaySound(PlayerSoundManager.PlayerSound.JETPACK, true);

            float velocityFactor = 1f;
            if (m_PlayerPhysics.GetVelocity().y > 0f) {
                // Rising uses 75% of the reactor force and ends stomp-received state. For example,
                // reactor 1 while rising gives 22 * 1 * 0.75 = 16.5.
                velocityFactor = 0.75f;
                dashed = false;
                doubleDashed = false;
                iceyDashed = false;
            } else {
                velocityFactor = 1f;
            }

            float reactorForce = m_ReactorForce * reactor * velocityFactor;
            // A strong press (above 0.75) after the cooldown, without a collision, starts a
            // jetburst. The first push only cancels vertical speed (WantedSpeedYFromCurrent(0)),
            // and the following frames push with the full 22.
            if (burstTimer.Over() && !jetbursting && reactor > 0.75f && !collided) {
                jetbursting = true;
                jetBurstTimer.Reset();
                burstTimer.Reset();
                isSlowShacking = true;
                reactorForce = m_PlayerPhysics.WantedSpeedYFromCurrent(0f);
            }
            if (jetbursting)
                reactorForce = m_ReactorForce;

            // A jump needs ground, or a finished jetburst, and all of these: jumpTimer over,
            // vertical speed below the jump speed, no stomp block, no hard hit, no collision,
            // stomp or spike, and speed under 12.
            if (grounded || (jetbursting && jetBurstTimer.Over())) {
                if (jumpTimer.Over() && m_PlayerPhysics.GetVelocity().y < m_PlayerPhysics.ForceToSpeed(m_JumpForce) && stopDashTimer.Over()
                    && (hitTimer.Over() || (lastTypeWater != PlayerCharacter.HitType.BOMB && lastTypeWater != PlayerCharacter.HitType.MEGA))
                    && collidedTimer.Over() && !dashed && !iceyDashed && !spiked && m_PlayerPhysics.GetVelocityMagnitude() < 12f) {
                    reactorForce = JetBurst();
                }
            }

            // Right after a jump, reactor force fades: at period - time = 0.2 it is multiplied by
            // exp(-1), about 0.37.
            if (!jumpTimer.Over())
                reactorForce *= Mathf.Exp(-(jumpTimer.period - jumpTimer.time) * 5f);
            // During a collision window in the air the jetpack pushes nothing, though sound and FX
            // still play.
            if (!collidedTimer.Over() && !grounded)
                reactorForce = 0f;

            currentReactorForce = reactorForce;
            m_PlayerPhysics.AddForce(new Vector2(0f, reactorForce), 1);
            playerFX.SpawnJetPack(teamNumber, (playerItems != null) ? playerItems.GoldPack : false);
            if (m_PlayerPhysics.GetVelocity().y > 0f)
                burstTimer.Reset();
        } else if (grounded || reactor < m_WalkDeadZone) {
            if (playerItems != null && playerItems.GoldPack) {
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.JETPACK, true);
                playerFX.SpawnJetPack(teamNumber, playerItems.GoldPack);
            } else if (using_reactor) {
                if (jetbursting) {
                    jetbursting = false;
                    isSlowShacking = false;
                    jetBurstTimer.time = -1f;
                    burstTimer.time = -1f;
                }
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.JETPACKOFF, false);
                using_reactor = false;
            }
        }

        // Letting go or starting to fall within the first 0.2 of jumpTimer (time below 0.8) ends
        // the jump timer early, so the jump fade stops.
        if (jumpTimer.time < 0.8f && (m_PlayerPhysics.GetVelocity().y < 0f || reactor < m_WalkDeadZone))
            jumpTimer.time = -1f;
    }

    /// <summary>
    /// Stomp state machine, airborne only. Press to prep and hover, push down to stomp, and the
    /// stomp ends when dashDownTimer runs out or on landing. A gold pack or laser, or being on the
    /// ground, cancels everything.
    /// </summary>
    protected virtual void StompUpdate(float move, float reactor, bool dashPrepButton) {
        if (!grounded && (playerItems == null || (!playerItems.GoldPack && armController.laserMode != LaserMode.FIRE && armController.laserMode != LaserMode.PREP))) {
            // Holding the stick down in the air without stomping adds a small downward force
            // scaled by the stick.
            if (!dashing && !hasPrep && !stopDash && reactor < -0.5f)
                m_PlayerPhysics.AddForce(new Vector2(0f, 5f) * reactor, 0);

            bool notHardHit = hitTimer.Over() || (lastTypeWater != PlayerCharacter.HitType.MEGA && lastTypeWater != PlayerCharacter.HitType.BOMB);

            if (!dashed || notHardHit) {
                // A new prep needs the prep button, no active or committed stomp, no collision,
                // stomp or spike, the post-prep cooldown over, speed under 12 and no hard hit.
                if (!dashing && !dashingAgainst && !dashCommit && dashPrepButton && !collided && wasDownRecover.Over() && !dashed && !spiked && m_PlayerPhysics.GetVelocityMagnitude() < 12f && notHardHit && collidedTimer.Over()) {
                    StartStompPrep();
                } else if (dashing && !dashDownTimer.Over() && !dashingAgainst && !stopDash) {
                    Stomping(move);
                } else if (hasPrep && !dashed && !spiked && !dashing && dashCommit && !collided && stompPrepared && !dashingAgainst && !stopDash && notHardHit) {
                    // During prep, pushing down starts the stomp. Otherwise the hover continues
                    // until stompPrepTimer runs out, which ends the prep with no stomp.
                    if (reactor < -0.5f)
                        StartStomping();
                    else if (stompPrepTimer.Over())
                        FinishStompPrep();
                    else
                        StompPreping();
                } else if (hasPrep && (dashed || spiked || iceyDashed) && !dashing && dashCommit && stompPrepared && !dashingAgainst && !stopDash) {
                    FinishStompPrep();
                } else if (dashingAgainst && reactor < -0.5f && !dashDownTimer.Over()) {
                    Debug.Log("FINISH STOMP WITH NOTHING");
                    FinishStomp(PlayerCharacter.FinishStompType.NONE);
                } else if (dashing && dashDownTimer.Over()) {
                    FinishStomp(PlayerCharacter.FinishStompType.SLOW);
                } else if (reactor >= -0.5f) {
                    dashing = false;
                    dashCommit = false;
                    hasPrep = false;
                    m_Trail.enabled = false;
                    dashDownTimer.Reset();
                    dashingAgainst = false;
                    playerFX.FinishDashEffect(false);
                } else {
                    m_Trail.enabled = false;
                }
            }

            // Rising clears the stomp-related death windows, so a fall that starts later is not
            // blamed on an old stomp.
            if (m_PlayerPhysics.GetVelocity().y > 0f) {
                m_DeathStatDashedTimer.time = -1f;
                m_DeathStatDashing.time = -1f;
            }
        } else {
            dashing = false;
            dashCommit = false;
            hasPrep = false;
            playerFX.FinishDashEffect(false);
            m_Trail.enabled = false;
        }

        // Slow-fall and bounce add 30 upward each airborne tick. Landing or hitting something
        // cancels them.
        if (!slowDashTimer.Over() && !grounded) {
            m_PlayerPhysics.AddForce(new Vector2(0f, 30f), 1);
            slowDashTimer.Update(Time.deltaTime);
        } else if (!slowDashTimer.Over() && (grounded || dashingAgainst)) {
            slowDashTimer.time = -1f;
        }

        if (!bounceDashTimer.Over() && !grounded) {
            m_PlayerPhysics.AddForce(new Vector2(0f, 30f), 1);
            bounceDashTimer.Update(Time.deltaTime);
        } else if (!bounceDashTimer.Over() && (grounded || dashingAgainst)) {
            bounceDashTimer.time = -1f;
        }
    }

    /// <summary>
    /// Begins the hover. It clears stomp blocks and stomp-received state, plays the prep sound and
    /// sets dashCommit so the next StompUpdate routes to the hover branch. The trail is cleared so
    /// no old segment shows later.
    /// </summary>
    protected virtual void StartStompPrep() {
        stompPrepTimer.Reset();
        stompPrepared = true;
        GetComponent<PlayerFX>().dashPrepFX();
        hasPrep = true;
        stopDash = false;
        stopDashTimer.time = -1f;
        slowDashTimer.time = -1f;
        dashedTimer.time = -1f;
        dashed = false;
        doubleDashed = false;
        iceyDashed = false;
        dashing = false;
        soundManager.PlaySound(PlayerSoundManager.PlayerSound.STOMPPREP, false, 1f, SoundManager.PlayerPitch.RANDOM);
        dashCommit = true;
        m_Trail.Clear();
    }

    /// <summary>
    /// Ends a prep with no stomp and starts the one-second wasDownRecover cooldown.
    /// </summary>
    protected virtual void FinishStompPrep() {
        stompPrepared = false;
        dashCommit = false;
        hasPrep = false;
        wasDownRecover.Reset();
    }

    protected virtual void StompPreping() {
        // Holds the character still during the hover.
        m_PlayerPhysics.SetVelocity(Vector2.zero, 2);
    }

    /// <summary>
    /// Switches from prep to descent: dashDownTimer limits its length and m_DeathStatDashing starts
    /// the window blaming this stomp for later deaths.
    /// </summary>
    protected virtual void StartStomping() {
        dashDownTimer.Reset();
        dashing = true;
        soundManager.PlaySound(PlayerSoundManager.PlayerSound.STOMPING, false);
        dashCommit = false;
        hasPrep = false;
        stompPrepared = false;
        stompPrepTimer.time = -1f;
        m_DeathStatDashing.Reset();
    }

    protected virtual void Stomping(float move) {
        stompPrepared = false;
        stompPrepTimer.time = -1f;
        // Descends at speed 20 with horizontal steering. For example, move 0.5 gives velocity (10,
        // -20).
        Vector2 stompVelocity = new Vector2(move, -1f) * dashSpeed;
        m_PlayerPhysics.SetVelocity(stompVelocity, 2);
        m_Trail.enabled = true;
    }

    /// <summary>
    /// Ends a stomp. BOUNCE and SLOW both block stomps briefly and start their upward-force timer,
    /// and SLOW also parks the burst cooldown. NONE only resets.
    /// </summary>
    public virtual void FinishStomp(PlayerCharacter.FinishStompType finishType) {
        dashing = false;
        dashCommit = false;
        hasPrep = false;
        m_Trail.enabled = false;
        slowDashTimer.time = -1f;
        dashDownTimer.time = -1f;
        switch (finishType) {
            case PlayerCharacter.FinishStompType.BOUNCE:
                stopDash = true;
                stopDashTimer.Reset();
                bounceDashTimer.Reset();
                break;
            case PlayerCharacter.FinishStompType.SLOW:
                burstTimer.time = -1f;
                stopDash = true;
                stopDashTimer.Reset();
                slowDashTimer.Reset();
                break;
        }
        playerFX.FinishDashEffect(false);
    }

    /// <summary>
    /// Hands the item type and position to PlayerItems and flags the item as used, so the same
    /// pickup cannot be collected twice.
    /// </summary>
    protected void CollectItem(Item item) {
        playerItems.GetNewItem(item.itemType, item.transform.position);
        item.used = true;
    }

    /// <summary>
    /// Every trigger entry passes through all handlers in this order. Each handler filters by
    /// layer, name or component, so one collider usually affects one of them.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D collider) {
        GameObject collidingObject = collider.gameObject;
        ManageWaterJetLevelCollision(collidingObject);
        ManageSuperCollision(collidingObject);
        ManageAllWataCollision(collidingObject);
        ManageGameLimitCollision(collidingObject);
        ManageItemCollision(collidingObject);
        ManageBubbleCollision(collidingObject);
        ManageIceyCollision(collidingObject);
        ManageOtherCollision(collidingObject);
    }

    protected virtual void ManageOtherCollision(GameObject collidingObject) {
    }

    protected virtual void ManageBubbleCollision(GameObject collidingObject) {
        // Bubbles on layer 0 are ignored. A bubble that already holds someone, belongs to this
        // player, or meets an invincible or already bubbled character leaves it unaffected.
        if (collidingObject.name.Contains("Bubble") && collidingObject.layer != 0 && !superPrep && !icey) {
            BubbleWata bubbleWata = collidingObject.GetComponent<BubbleWata>();
            if (bubbleWata.stuckPlayer != null || currentInvincible > 0f || bubble != null || bubbleWata.playerNumber == playerNumber)
                return;

            // Capture: the bubble owner becomes the killer. A super bubble marks superCollide, and
            // the body turns kinematic with its main box off until RemoveBubble.
            killerPlayer = bubbleWata.playerNumber;
            isInBubble = true;
            superCollide = bubbleWata.isSuper;
            superCollideTimer.Reset();
            m_PlayerPhysics.SetKinematic(true);
            if (waggle != null) {
                waggle.gameObject.SetActive(true);
                waggle.loop = true;
                waggle.AnimationName = "waggle";
                SkeletonAnimationExtensions.ResetAnimation(waggle, true);
            }
            m_PlayerPhysics.mainBox.enabled = false;
            bubble = bubbleWata;
            bubbleWata.SetStuckPlayer(this);
            // In team mode the couple is told, so the partner stays linked to the bubble.
            bubbleWata.finalScale = 0.3f;
            joyBubbleCount = 0;
            previousBubbleJoyDir = 0f;
            if (gameManager != null && gameManager.gameData.versusMode == VersusMode.TeamVersus)
                transform.parent.GetComponent<Couple>().inBubble(playerNumber, bubbleWata);
        }
    }

    protected virtual void ManageItemCollision(GameObject collidingObject) {
        if (collidingObject.GetComponent<Item>() != null) {
            Item item = collidingObject.GetComponent<Item>();
            // Only unused items are collected, and their object is destroyed right away.
            if (!item.used) {
                soundManager.PlayItemVoiceEvent(item.itemType);
                CollectItem(item);
                Destroy(item.gameObject);
            }
        }
    }

    /// <summary>
    /// Touching the game limit kills. It records the death stat once per life, tells the game
    /// manager the player fell, strips items back to the normal gun, resets the hit phase and frees
    /// any bubble.
    /// </summary>
    public virtual void ManageGameLimitCollision(GameObject collidingObject) {
        if (collidingObject.layer == LayerMask.NameToLayer("GameLimit")) {
            if (gameManager != null) {
                // The already_dead check and the isRespawning check keep repeated limit contacts
                // from counting the same death twice.
                if (!gameManager.already_dead[(int)playerNumber - 1] && !isRespawning) {
                    UpdateDeathStat();
                    if (!gameManager.Exited) {
                        soundManager.PlaySound(PlayerSoundManager.PlayerSound.DEATH, false);
                        soundManager.PlaySound(PlayerSoundManager.PlayerSound.EJECT, false);
                    }
                }
                if (m_OutIcon != null)
                    m_OutIcon.setInactive();
                gameManager.PlayerFall(playerNumber, false);
            } else {
                Debug.LogError("Contact with GAME LIMIT GAME MANAGER IS NULL");
            }

            if (playerItems != null) {
                playerItems.RemoveItems();
                playerItems.setNormalGun();
            }
            resistancePhase = 1f;
            RemoveBubble();
        }
    }

    protected virtual void ManageWaterJetLevelCollision(GameObject collidingObject) {
        // Level water jets (layer "Water") push only characters that are free: no mirror, gold
        // pack, bubble, ice, respawn, laser fire or invincibility.
        if (playerItems != null && !playerItems.MirrorMode && collidingObject.layer == LayerMask.NameToLayer("Water") && !playerItems.GoldPack && !isInBubble && !icey && !isRespawning && armController.laserMode != LaserMode.FIRE) {
            if (currentInvincible > 0f)
                return;

            // The jet direction comes from the Pipe four parents up. Objects under a parent named
            // "Canon" are excluded, and so is one with no parent.
            if (collidingObject.transform.parent != null && collidingObject.transform.parent.name != "Canon") {
                Vector2 jetDirection = collidingObject.transform.parent.parent.parent.parent.GetComponent<Pipe>().direction;
                levelGimmick = true;
                levelGimmickTimer.Reset();
                levelGimmickDirection = jetDirection;
                // The jet fixes velocity to direction * 50 and keeps it for waterJetTimer. It also
                // counts as a level gimmick for death stats.
                m_PlayerPhysics.SetVelocity(jetDirection * m_CapMoveForce, 3);
                waterJetTimer.Reset();
                waterJetVelocity = jetDirection.normalized * m_CapMoveForce;
                playerFX.SpawnStar();
            }
        }
    }

    protected virtual void ManageSuperCollision(GameObject collidingObject) {
        // Super attack areas mark superCollide even when no owner is found. Allies and the super's
        // own player are then skipped.
        if (collidingObject.layer == LayerMask.NameToLayer("Super") && playerItems != null && !playerItems.GoldPack && armController.laserMode != LaserMode.FIRE) {
            superCollide = true;
            superCollideTimer.Reset();

            SuperCollision superCollision = collidingObject.GetComponent<SuperCollision>();
            if (superCollision != null && superCollision.super != null && superCollision.super.m_PlayerNumber != playerNumber) {
                Super superAttack = superCollision.super;
                if (superAttack.m_TeamNumber == teamNumber)
                    return;

                killerPlayer = superAttack.m_PlayerNumber;
                Vector3 direction = centerPosition - superAttack.transform.position;
                // A bubbled character is not knocked back: its bubble is nudged away at 5 instead.
                // Otherwise the hit goes through HitBomb as a full-strength super hit.
                if (isInBubble) {
                    bubble.GetComponent<Rigidbody2D>().velocity += new Vector2(direction.x, direction.y).normalized * 5f;
                    Debug.Log("Hit SUPER ON BUBBLE Direction: " + hitDirection);
                } else {
                    HitBomb(direction, 0f, superAttack.m_PlayerNumber, false, false, true, false);
                }
                superAttack.previousPlayerNumber = playerNumber;
            }
        }
    }

    protected virtual void ManageAllWataCollision(GameObject collidingObject) {
        // Enemy water: the layer name contains "Water" but is neither this team's own "Water" +
        // teamNumber layer nor the plain level "Water" layer, and the object is not a bubble.
        if (LayerMask.LayerToName(collidingObject.layer).Contains("Water") && collidingObject.layer != LayerMask.NameToLayer("Water" + teamNumber) && collidingObject.layer != LayerMask.NameToLayer("Water") && !collidingObject.name.Contains("Bubble")) {
            ManageLaserCanonCollision(collidingObject);
            // Laser hits are checked before this filter and apply their own. Punches and water
            // need no mirror, no invincibility, no respawn, no laser fire and no super prep.
            if ((playerItems == null || !playerItems.MirrorMode) && currentInvincible < 0f && !isRespawning && armController.laserMode != LaserMode.FIRE && !superPrep) {
                ManagePunchCollision(collidingObject);
                ManageWataCollision(collidingObject);
            }
        }
    }

    /// <summary>
    /// Handles a water drop. Rain flags a push for FixedUpdate. Canon water starts a canon hit
    /// scaled by its speed. Other drops become DEFAULT or MEGA hits that feed the gauges, grow
    /// resistancePhase and restart hitTimer.
    /// </summary>
    protected virtual void ManageWataCollision(GameObject collidingObject) {
        Wata wata = collidingObject.GetComponent<Wata>();
        if (wata == null)
            return;

        // The direction comes from the drop's live velocity, or, if the drop is not ready, from
        // its launch angle in degrees. For example, initAngle 90 gives (0, 1).
        if (wata.ready && wata.m_Rigidbody2D != null) {
            hitDirection = wata.m_Rigidbody2D.velocity.normalized;
            m_WaterCannonFactor = wata.m_Rigidbody2D.velocity.magnitude / 20f;
        } else {
            hitDirection = new Vector3(wata.initSpeed * Mathf.Cos(wata.initAngle / 180f * Mathf.PI), wata.initSpeed * Mathf.Sin(wata.initAngle / 180f * Mathf.PI), 0f).normalized;
            m_WaterCannonFactor = 1f;
        }

        touchedBySuperRobo = wata.isSuper;

        if (wata.isRain) {
            touchedByRain = true;
            hitRainDirection = hitDirection;
        } else if (collidingObject.GetComponent<CanonWater>() != null) {
            touchedByCanon = true;
            playerFX.impactFX(2, collidingObject.transform.position);
            // Canon resistance is 3 * initSpeed / 20, so an initSpeed of 20 gives 3 and 10 gives
            // 1.5.
            resistancePhase = 3f * collidingObject.GetComponent<CanonWater>().initSpeed / 20f;
            hitTimer.Reset();
        } else {
            if (wata.isMega) {
                // A second mega in a row jumps straight to phase 3. A first one sets phase 2.
                if (lastTypeWater == PlayerCharacter.HitType.MEGA) {
                    resistancePhase = 3f;
                } else {
                    lastTypeWater = PlayerCharacter.HitType.MEGA;
                    resistancePhase = 2f;
                }
                // Grounded low mega hits are lifted: phase 3 aims at (±1, 0.1) and phase 2 at (±1,
                // 0.4), both normalized.
                if (grounded && hitDirection.normalized.y < m_WalkDeadZone) {
                    if (resistancePhase >= 3f)
                        hitDirection = new Vector2(Mathf.Sign(hitDirection.x), m_WalkDeadZone).normalized;
                    else
                        hitDirection = new Vector2(Mathf.Sign(hitDirection.x), 0.4f).normalized;
                }
                hitWataType = wata.playerGunMode;
                hasPrep = false;
                waggle.gameObject.SetActive(false);
            } else {
                // A normal drop cannot overwrite a running hard hit, so weak fire does not soften
                // a mega or bomb knockback.
                if (!hitTimer.Over() && (lastTypeWater == PlayerCharacter.HitType.MEGA || lastTypeWater == PlayerCharacter.HitType.BOMB))
                    return;
                lastTypeWater = PlayerCharacter.HitType.DEFAULT;
                hitWataType = wata.playerGunMode;
            }

            playerFX.impactFX((int)resistancePhase, collidingObject.transform.position);
            // The impact sound is chosen by phase: enum value 13 + resistancePhase, so phase 2
            // plays value 15.
            soundManager.PlaySound((PlayerSoundManager.PlayerSound)(int)(14f + resistancePhase - 1f), false);

            if (wata.originPlayerNumber != PlayerNumber.ALL) {
                if (gameManager != null) {
                    gameManager.UpdateWataStat((PlayerNumber)((int)wata.originPlayerNumber - 1), false, false, true);
                    playerAchievement.wataHit++;
                    // The shooter's gauge gains from the hit only if it is another player not
                    // already in super mode. This character's own gauge gains through Hit.
                    GameObject shooter = gameManager.players[(int)wata.originPlayerNumber - 1];
                    if (shooter != null && shooter.GetComponent<SuperManager>() != null && wata.originPlayerNumber != playerNumber && !shooter.GetComponent<SuperManager>().superMode)
                        shooter.GetComponent<SuperManager>().Shoot(wata.playerGunMode);
                }
                if (superManager != null)
                    superManager.Hit(wata.playerGunMode);
            }

            // Only a hit landing while hitTimer still runs records the killer and raises the
            // phase, by 1 up to 3.
            if (!hitTimer.Over()) {
                killerPlayer = wata.playerNumber;
                resistancePhase++;
                if (resistancePhase >= 3f)
                    resistancePhase = 3f;
            }
            hitTimer.Reset();

            // Drops finish on contact, except bomb water, which is left to its own logic.
            if (collidingObject.gameObject.GetComponent<BombWater>() == null)
                wata.Finish();
        }
    }

    protected virtual void ManageIceyCollision(GameObject collidingObject) {
        // Ice touches only a character that is neither iced nor invincible. A snow pipe freezes
        // with no owner, and an ice gun freezes with the shooter as owner.
        if (collidingObject.layer == LayerMask.NameToLayer("Icey") && !icey && !isInvincible()) {
            Debug.Log("TOUCHED ICEY GUN CLOUD");
            if (collidingObject.transform.parent.GetComponent<SnowPipe>() != null) {
                m_Trail.enabled = false;
                // Freezing turns the body off, kinematic and trigger-boxed. It spawns an IceyBlock
                // at centerPosition that points back here and stops the skeleton on "bubbletrap".
                // Deiceyed undoes each of these steps.
                m_PlayerPhysics.DisableBody();
                m_PlayerPhysics.SetKinematic(true);
                m_PlayerPhysics.SetBoxTrigger(true);
                m_PlayerPhysics.mainBox.enabled = false;
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.ICE_BLOCK, false);
                block = Instantiate<IceyBlock>(blockPrefab);
                block.playerNumber = PlayerNumber.NONE;
                killerPlayer = PlayerNumber.NONE;
                block.transform.position = centerPosition;
                block.pChar = this;
                playerAnim.skeletonAnim.timeScale = 0f;
                playerAnim.skeletonAnim.AnimationName = "bubbletrap";
                icey = true;
                if (gameManager != null && gameManager.gameData.versusMode == VersusMode.TeamVersus)
                    transform.parent.GetComponent<Couple>().inBlock(playerNumber, block);
            } else {
                Arm shooterArm = collidingObject.transform.parent.parent.parent.GetComponent<Arm>();
                PlayerCharacter shooter = shooterArm.transform.parent.GetComponent<PlayerCharacter>();
                // Ice from oneself or a teammate is ignored.
                if (playerNumber == shooter.playerNumber || teamNumber == shooter.teamNumber)
                    return;

                Debug.Log(playerNumber + " TOUCHED BY ICEY FROM " + shooter.playerNumber + "TEAMS: " + teamNumber + " " + shooter.teamNumber);
                m_Trail.enabled = false;
                m_PlayerPhysics.DisableBody();
                m_PlayerPhysics.SetKinematic(true);
                m_PlayerPhysics.SetBoxTrigger(true);
                m_PlayerPhysics.mainBox.enabled = false;
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.ICE_BLOCK, false);
                block = Instantiate<IceyBlock>(blockPrefab);
                block.playerNumber = shooter.playerNumber;
                killerPlayer = shooter.playerNumber;
                block.transform.position = centerPosition;
                block.pChar = this;
                playerAnim.skeletonAnim.timeScale = 0f;
                playerAnim.skeletonAnim.AnimationName = "bubbletrap";
                icey = true;
                if (gameManager != null && gameManager.gameData.versusMode == VersusMode.TeamVersus && transform.parent != null && transform.parent.GetComponent<Couple>() != null)
                    transform.parent.GetComponent<Couple>().inBlock(playerNumber, block);
            }
        }
    }

    /// <summary>
    /// Scatter-gun punch: a collider named "Contact" that carries no Wata. The knockback direction
    /// comes from the shooter's arm angle.
    /// </summary>
    protected virtual void ManagePunchCollision(GameObject collidingObject) {
        if (collidingObject.GetComponent<Wata>() != null || !collidingObject.name.Contains("Contact"))
            return;

        Arm shooterArm = collidingObject.transform.parent.parent.parent.GetComponent<Arm>();
        PlayerCharacter shooter = shooterArm.transform.parent.GetComponent<PlayerCharacter>();
        // A player's own scatter punch is skipped while its own mega-type punch hit is still
        // within 0.1 of its start.
        if (hitWataType == GunMode.ScatterGun && playerNumber == shooter.playerNumber && teamNumber == shooter.teamNumber && lastTypeWater == PlayerCharacter.HitType.MEGA && hitTimer.period - hitTimer.time < m_WalkDeadZone)
            return;

        float angle = shooterArm.transform.localEulerAngles.z;
        Debug.Log("Shotgun by: " + shooter.charaName + " to: " + charaName + " angle: " + angle);
        // For a left-facing shooter the local arm angle is mirrored. For example, 30 degrees
        // becomes 150, giving direction (-0.87, 0.5).
        if (shooter.transform.localScale.x < 0f)
            angle = 180f - angle;

        hitDirection = new Vector2(Mathf.Cos(angle / 180f * Mathf.PI), Mathf.Sin(angle / 180f * Mathf.PI)).normalized;
        Debug.Log("SHOTGUN HIT DIRECTION: " + hitDirection);

        // Punches always count as MEGA: phase 3 if the last hit was already mega, otherwise 2.
        if (lastTypeWater == PlayerCharacter.HitType.MEGA)
            resistancePhase = 3f;
        else
            resistancePhase = 2f;

        if (grounded && hitDirection.y < m_WalkDeadZone) {
            if (resistancePhase >= 3f)
                hitDirection = new Vector2(Mathf.Sign(hitDirection.x), m_WalkDeadZone).normalized;
            else
                hitDirection = new Vector2(Mathf.Sign(hitDirection.x), 0.4f).normalized;
        }

        hitTimer.Reset();
        lastTypeWater = PlayerCharacter.HitType.MEGA;
        hasPrep = false;
        waggle.gameObject.SetActive(false);
        hitWataType = GunMode.ScatterGun;
        killerPlayer = shooter.playerNumber;
        if (superManager != null)
            superManager.Hit(GunMode.ScatterGun);
        // The shooter's gauge gains from a punch on another player if it is not in super mode.
        // Here killerPlayer indexes players without a NONE or ALL check.
        if (gameManager.players[(int)killerPlayer - 1].GetComponent<SuperManager>() != null && killerPlayer != playerNumber && !gameManager.players[(int)killerPlayer - 1].GetComponent<SuperManager>().superMode)
            gameManager.players[(int)killerPlayer - 1].GetComponent<SuperManager>().Shoot(GunMode.ScatterGun);
        Debug.Log("AFTER CHECK SHOTGUN HIT DIRECTION: " + hitDirection);
    }

    /// <summary>
    /// Laser canon beam: a collider with no Wata, not named "Contact", whose great-grandparent is
    /// named "LaserCanon". It pushes the target straight away from the canon at speed 50.
    /// </summary>
    protected virtual void ManageLaserCanonCollision(GameObject collidingObject) {
        if (collidingObject.GetComponent<Wata>() != null || collidingObject.name.Contains("Contact") || collidingObject.transform.parent == null)
            return;

        GameObject laserCanon = collidingObject.transform.parent.parent.parent.gameObject;
        if (!laserCanon.name.Contains("LaserCanon"))
            return;

        if (playerItems.MirrorMode || playerItems.GoldPack || currentInvincible > 0f || isRespawning)
            return;

        int shooterTeam = -1;
        // A canon under an object named "Canon" belongs to a sentry gun, and credit goes to the
        // super that placed it. Otherwise credit goes to the PlayerCharacter three parents above
        // the canon.
        if (laserCanon.transform.parent.name == "Canon") {
            killerPlayer = laserCanon.transform.parent.parent.GetComponent<MechanicaSentiGun>().super.m_PlayerNumber;
            shooterTeam = laserCanon.transform.parent.parent.GetComponent<MechanicaSentiGun>().super.m_TeamNumber;
        } else {
            killerPlayer = laserCanon.transform.parent.parent.parent.GetComponent<PlayerCharacter>().playerNumber;
            shooterTeam = laserCanon.transform.parent.parent.parent.GetComponent<PlayerCharacter>().teamNumber;
        }

        // In team mode a teammate's beam does nothing and clears the killer to ALL.
        if (gameManager.gameData.versusMode == VersusMode.TeamVersus && shooterTeam == teamNumber) {
            killerPlayer = PlayerNumber.ALL;
            return;
        }

        // The push is a velocity of 50 away from the canon, held by waterJetTimer. hitTimer also
        // restarts, so the death is reported as watered with the LaserCanon index.
        m_PlayerPhysics.SetVelocity((centerPosition - laserCanon.transform.position).normalized * m_CapMoveForce, 3);
        hitWataType = GunMode.LaserCanon;
        waterJetTimer.Reset();
        waterJetVelocity = (centerPosition - laserCanon.transform.position).normalized * m_CapMoveForce;
        playerFX.SpawnStar();
        hitTimer.Reset();
        if (superManager != null)
            superManager.Hit(GunMode.LaserCanon);
        if (gameManager.players[(int)killerPlayer - 1].GetComponent<SuperManager>() != null && killerPlayer != playerNumber && !gameManager.players[(int)killerPlayer - 1].GetComponent<SuperManager>().superMode)
            gameManager.players[(int)killerPlayer - 1].GetComponent<SuperManager>().Shoot(GunMode.LaserCanon);
    }

    /// <summary>
    /// Stomp impact feedback: a star, a sound, a short time freeze and a camera focus. It also sets
    /// dashingAgainst, which StompUpdate treats as "hit something".
    /// </summary>
    public void StompFX() {
        playerFX.SpawnStar();
        soundManager.PlaySound(PlayerSoundManager.PlayerSound.STOMPIMPACT, false);
        if (gameManager != null)
            gameManager.FreezeTime(0.2f, 0.2f);
        dashingAgainst = true;
        if (Camera.main.GetComponent<ZoomingCamera>() != null) {
            Camera.main.GetComponent<ZoomingCamera>().SpawnBigStar(transform.position);
            Camera.main.GetComponent<ZoomingCamera>().FocusOn(transform.position, 0.2f);
        }
        playerFX.impactHardFX(transform.position, false);
    }

    /// <summary>
    /// Finds the nearest enemy within 3 units below, more below than beside, with no ground or
    /// platform in the ray. It returns a unit aim direction for a shot at speed 20 that accounts
    /// for gravity, or zero if there is no target.
    /// </summary>
    protected Vector3 CheckForDash() {
        float maxDistance = 3f;
        GameObject target = null;
        float targetDistance = -1f;
        Vector3 toTarget;

        foreach (GameObject player in gameManager.players) {
            if (player != gameObject && player != null && player.GetComponent<PlayerCharacter>() != null && player.GetComponent<PlayerCharacter>().enabled) {
                if (teamNumber == player.GetComponent<PlayerCharacter>().teamNumber)
                    continue;

                toTarget = player.transform.position - transform.position;
                if (toTarget.y < 0f && Mathf.Abs(toTarget.y) > Mathf.Abs(toTarget.x)
                    && (targetDistance < 0f || toTarget.magnitude < targetDistance)
                    && toTarget.magnitude < maxDistance) {
                    targetDistance = toTarget.magnitude;
                    target = player;
                }
            }
        }

        if (target == null)
            return Vector3.zero;

        toTarget = target.transform.position - transform.position;
        RaycastHit2D[] hits = Physics2D.RaycastAll(centerPosition, toTarget.normalized);
        foreach (RaycastHit2D hit in hits) {
            GameObject hitObject = hit.collider.gameObject;
            if (LayerMask.LayerToName(hitObject.layer) == "Ground" || LayerMask.LayerToName(hitObject.layer) == "MovingPlatform")
                return Vector3.zero;
        }

        // Example: toTarget (1, -2), distance about 2.236, flight time about 0.112. The gravity
        // drop is about -0.061, so asin(-2.061 / 2.236) is about -67.2 degrees, giving direction
        // (0.39, -0.92).
        float flightTime = targetDistance / 20f;
        float gravity = -9.81f;
        Vector3 direction = Vector3.zero;
        Vector2 targetVelocity = Vector3.zero;
        if (target.GetComponent<Rigidbody2D>() == null)
            return Vector3.zero;

        targetVelocity = target.GetComponent<Rigidbody2D>().velocity;
        float angle = 0f;
        // A target moving at speed 1 or more is led by its vertical velocity over the flight time.
        // Its horizontal motion is not led.
        if (targetVelocity.magnitude < 1f)
            angle = Mathf.Asin((target.transform.position.y - transform.position.y + 0.5f * gravity * Mathf.Pow(flightTime, 2f)) / (20f * flightTime)) / Mathf.PI * 180f;
        else
            angle = Mathf.Asin((target.transform.position.y + targetVelocity.y * flightTime - transform.position.y + 0.5f * gravity * Mathf.Pow(flightTime, 2f)) / (20f * flightTime)) / Mathf.PI * 180f;

        direction = new Vector3(Mathf.Cos(angle * Mathf.PI / 180f), Mathf.Sin(angle * Mathf.PI / 180f));
        if (target.transform.position.x - transform.position.x < 0f)
            direction = new Vector3(-direction.x, direction.y, 0f);
        return direction.normalized;
    }

    /// <summary>
    /// Starts the respawn. It shows the looping respawn cloud, clears ice, bubble, super prep,
    /// stomp, spike and item state, and disables collisions and the body. It then sets up the
    /// pause, move and static phases that Respawning plays.
    /// </summary>
    public virtual void Respawn() {
        if (!isRespawning) {
            ejectCloudTimer.time = 1f;
            ejectCloudTimer.period = 0f;
            soundManager.StopSound(PlayerSoundManager.PlayerSound.JETPACK, FMOD.Studio.STOP_MODE.IMMEDIATE);
            isRespawning = true;
            clouds.gameObject.SetActive(true);
            string respawn_animation = string.Empty;
            respawn_animation = "respawn";

            icey = false;
            if (block != null) {
                transform.eulerAngles = Vector3.zero;
                Deiceyed();
            }
            clouds.GetComponent<Spine.Unity.SkeletonAnimation>().loop = true;
            clouds.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = respawn_animation;
            playerAnim.skeletonAnim.AnimationName = "idle";
            // After the game has exited the cloud still shows, but the rest of the reset is
            // skipped.
            if (gameManager.Exited)
                return;
            if (isInBubble)
                RemoveBubble();
            if (superPrep) {
                superPrep = false;
            }
            m_GoldPackedTimer.time = -1f;

            dashedTimer.time = -1f;
            dashed = false;
            doubleDashed = false;
            
            iceyDashed = false;
            iceyDashedTimer.time = -1f;

            spiked = false;
            spikeTimer.time = -1f;
            playerItems.RemoveItems();

            dashing = false;
            dashCommit = false;
            hasPrep = false;
            playerFX.FinishDashEffect(true);
            m_Trail.enabled = false;

            m_Foot.footActive = false;

            respawnMoveTime = respawnMovePeriod;
            respawnPauseTime = respawnPausePeriod;
            // With no lives left the static phase is 0, so Respawning despawns right after the
            // glide.
            if (gameManager.lives[(int) playerNumber - 1] == 0) {
                respawnStaticTime = 0;
            } else {
                respawnStaticTime = respawnStaticPeriod;
            }
            GetComponent<BoxCollider2D>().enabled = false;
            if (gameManager.gameData.versusMode == VersusMode.TeamVersus && GetComponent<DistanceJoint2D>() != null)
                Destroy(GetComponent<DistanceJoint2D>());

            m_PlayerPhysics.DisableBody();
            
            m_Foot.foot = 0;

            // respawnDelta is the whole path to respawnPosition divided by the move period, which
            // is the per-unit-time offset Respawning scales.
            respawnDelta = (respawnPosition - new Vector2(transform.position.x, transform.position.y)) / respawnMovePeriod;
        }
    }
    /// <summary>
    /// Caps each axis to ±8. It is skipped during hard hits, gold packs and gold-pack launches.
    /// Vertical speed is left uncapped while stomped, while stomping, and during the stopDash
    /// window.
    /// </summary>
    protected virtual void CapVelocityUpdate() {
        if (playerItems == null || hitTimer.Over() || (lastTypeWater != PlayerCharacter.HitType.BOMB && lastTypeWater != PlayerCharacter.HitType.MEGA && !playerItems.GoldPack && m_GoldPackedTimer.Over())) {
            float cap_x = m_PlayerPhysics.GetVelocity().x;
            float cap_y = m_PlayerPhysics.GetVelocity().y;

            if (Mathf.Abs(cap_x) > m_MaxSpeed) {
                cap_x = Mathf.Sign(cap_x) * m_MaxSpeed;
            }

            if (!dashed && !iceyDashed) {
                if(!dashing || stopDash) {
                    if (stopDashTimer.Over() && Mathf.Abs(cap_y) > m_MaxSpeed) {
                        cap_y = Mathf.Sign(cap_y) * m_MaxSpeed;
                    }
                }
            }
            m_PlayerPhysics.CapVelocity(new Vector2(cap_x, cap_y), 2);
        }
    }
    /// <summary>
    /// Shooting and facing. It auto-aims when a game manager exists, drains and refills the
    /// normal-gun reserve, applies per-gun cooldowns and laser rules, then fires, or turns to face
    /// the move direction when not shooting.
    /// </summary>
    protected virtual void WaterGunUpdate(Vector3 attack, float move) {
        if (gameManager != null) {
            attack = playerActions.AutoAim(attack, 0.3f, false);
        }


        // During a reload the normal gun cannot fire.
        if (reload) {
            if (playerItems == null || playerItems.gunMode == GunMode.NormalGun)
                attack = Vector3.zero;
        }

        if (attack != Vector3.zero) {
            if (playerItems == null || playerItems.gunMode == GunMode.NormalGun) {
                if (firstShots > 0) {
                    // Firing advances the reserve timer, five times faster during the opening
                    // burst.
                    reserveWaterTimer.Update(Time.deltaTime * 5);
                } else {
                    reserveWaterTimer.Update(Time.deltaTime);
                }
            }
        } else {
            if (playerItems == null || playerItems.gunMode == GunMode.NormalGun) {
                // Idle regen adds period / reload period per second, so the reserve refills fully
                // in one reload period. For example, a reserve of 4 with a reload period of 2
                // gains 2 per second.
                reserveWaterTimer.time += reserveWaterTimer.period / armController.m_ReloadTimer.period * Time.deltaTime;
            }
        }

        // Once the reserve passes its period it is clamped there, the reload ends with FX if it
        // was a real reload, and the opening burst is restored.
        if (reserveWaterTimer.time > reserveWaterTimer.period) {
            reserveWaterTimer.time = reserveWaterTimer.period;
            if (reload) {
                if (armController.reloading || firstShots == 0)
                    GetComponent<PlayerFX>().reloadedFX(transform.position);
            }
            reload = false;
            firstShots = 3;
        }

        if (playerItems != null) {
            if (playerItems.gunMode == GunMode.NormalGun)
                playerItems.UpdateReserveBar(playerItems.gunMode, 1 - reserveWaterTimer.Current());
            else
                playerItems.UpdateReserveBar(playerItems.gunMode, 1 - playerItems.itemTimer.Current());
        }

        //LASER CANON UPDATE
        if (playerItems != null && playerItems.gunMode == GunMode.LaserCanon) {
            // A firing laser pins the character and cancels stomp and spike state. A charging
            // laser holds the character still, unless a hit, stomp, spike or super stops the
            // charge.
            if (armController.laserMode == LaserMode.FIRE && !playerItems.GoldPack) {
                dashedTimer.time = -1f;
                dashed = false;
                doubleDashed = false;
                iceyDashed = false;
                spiked = false;
                spikeTimer.time = -1f;
                m_PlayerPhysics.SetVelocity(Vector2.zero, 5);
            }

            if (armController.laserMode == LaserMode.PREP) {
                if (dashed || iceyDashed || spiked || superCollide || ((!hitTimer.Over()) && lastTypeWater != PlayerCharacter.HitType.DEFAULT)) {
                    armController.stopLaserPrep();
                } else {
                    m_PlayerPhysics.SetVelocity(Vector2.zero, 2);
                }
            }

            if (armController.laserMode != LaserMode.IDLE || (hitTimer.Over() || (lastTypeWater != PlayerCharacter.HitType.MEGA && lastTypeWater != PlayerCharacter.HitType.BOMB))) {
                if(!dashed && !iceyDashed && !spiked)
                    armController.ManageLaserCanon(attack, playerNumber, teamNumber);
            }

            // While aiming the laser (not firing), the character turns toward the attack
            // direction.
            if (armController.laserMode != LaserMode.FIRE) {
                if (attack.x < 0 && m_FacingRight) {
                    Flip();
                    clouds.transform.localScale = new Vector3(-1.5f, 1.5f, 1f);
                    transform.Find("BodyPart").localScale = new Vector3(-1f, 1f, 1f);
                } else if (attack.x > 0 && !m_FacingRight) {
                    Flip();
                    clouds.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    transform.Find("BodyPart").localScale = new Vector3(1f, 1f, 1f);
                }
            }
        } else if (waterTimer.time > 0f && ((playerItems == null || playerItems.gunMode == GunMode.NormalGun) && firstShots == 0 ||
            (playerItems != null && playerItems.gunMode == GunMode.HomingGun) ||
            (firstShots > 0 && waterTimer.time > waterTimer.period * (3f / 4f) && (playerItems == null || playerItems.gunMode == GunMode.NormalGun)) ||
            (playerItems != null && ((waterTimer.time > waterTimer.period / 3f && playerItems.gunMode == GunMode.ScatterGun) ||
            (waterTimer.time > 0f && playerItems.gunMode == GunMode.BubbleGun) ||
            (waterTimer.time > waterTimer.period * (3f / 4f) && playerItems.gunMode == GunMode.DoubleGun ||
            (waterTimer.time > waterTimer.period * (3f / 4f) && playerItems.gunMode == GunMode.WateringCan) ||
            (waterTimer.time > (waterTimer.period) * 9f / 10f && playerItems.gunMode == GunMode.WaterCanon) ||
            (waterTimer.time > 0f && playerItems.gunMode == GunMode.MegaGun) ||
            (waterTimer.time > 0f && playerItems.gunMode == GunMode.WaterBombGun)))))) {
            // While the cooldown is above its gun's threshold, shots are held. Mega, bomb and
            // scatter cooldowns run at 1/5 speed and bubble at 1/10, while the character still
            // turns toward the aim.
            if (playerItems != null && (playerItems.gunMode == GunMode.MegaGun || playerItems.gunMode == GunMode.WaterBombGun || playerItems.gunMode == GunMode.ScatterGun))
                waterTimer.Update(Time.deltaTime / 5f);
            else if (playerItems != null && playerItems.gunMode == GunMode.BubbleGun)
                waterTimer.Update(Time.deltaTime / 10f);
            else
                waterTimer.Update(Time.deltaTime);

            if (attack.x < 0 && m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(-1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(-1f, 1f, 1f);
            } else if (attack.x > 0 && !m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(1f, 1f, 1f);
            }
        } else if (attack != Vector3.zero && !hasPrep && !dashing) {
            shootAnimTimer.Reset();
            if (attack.x < 0 && m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(-1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(-1f, 1f, 1f);
            } else if (attack.x > 0 && !m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(1f, 1f, 1f);
            }

            if (playerItems != null && playerItems.gunMode == GunMode.MegaGun)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.MEGAGUN, false);
            else if(playerItems != null && playerItems.gunMode == GunMode.ScatterGun)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.SHOTGUN, false);
            else if(playerItems != null && playerItems.gunMode == GunMode.DoubleGun)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.DOUBLEGUN, false);
            else if(playerItems != null && playerItems.gunMode == GunMode.BubbleGun)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.BUBBLEGUN, false);
            else if(playerItems != null && playerItems.gunMode == GunMode.WaterBombGun)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.WATERBOMBGUN, false);
            else if(playerItems != null && playerItems.gunMode == GunMode.IceyGun)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.ICE_SHOOT, true);
            else if(playerItems != null && playerItems.gunMode == GunMode.WaterCanon)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.WATER_CANNON, true);
            else if(playerItems != null && playerItems.gunMode == GunMode.WateringCan)
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.ARROSOIR, true);

            // The opening burst spends one shot as DoubleGun water. After it, the normal gun fires
            // with strength equal to the reserve time while that is between 0 and 1. An over
            // reserve fires nothing.
            if ((playerItems == null || playerItems.gunMode == GunMode.NormalGun) && firstShots > 0) {
                playerActions.SpawnWater(attack, GunMode.DoubleGun, 1f);
                firstShots--;
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.DOUBLEGUN, false, 1f, (SoundManager.PlayerPitch)playerNumber);

            } else if ((playerItems == null || playerItems.gunMode == GunMode.NormalGun) && reserveWaterTimer.time < 1f && reserveWaterTimer.time > 0) {
                playerActions.SpawnWater(attack, (playerItems != null) ? playerItems.gunMode : GunMode.NormalGun, reserveWaterTimer.time);
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.GUN, false, 1f, (SoundManager.PlayerPitch)playerNumber);

            } else if ((playerItems == null || playerItems.gunMode == GunMode.NormalGun) && reserveWaterTimer.Over()) {
            } else if (playerItems != null && playerItems.gunMode == GunMode.WaterCanon) {
                float waterCannonFactorFire = 1f;
                if (playerItems.itemTimer.Current() < 0.1f) {
                    waterCannonFactorFire = 1f;
                } else {
                    // Water cannon strength stays 1 for the first 10% of the item timer, then
                    // falls as 1 - sqrt((c - 0.1) / 0.9). At c = 0.55 that is 1 - sqrt(0.5), about
                    // 0.29.
                    waterCannonFactorFire = 1f - Mathf.Pow(((playerItems.itemTimer.Current() - 0.1f) / 0.9f), 0.5f);
                }

                playerActions.SpawnWater(attack, (playerItems != null) ? playerItems.gunMode : GunMode.NormalGun, waterCannonFactorFire);
            } else {
                playerActions.SpawnWater(attack, (playerItems != null) ? playerItems.gunMode : GunMode.NormalGun, 1f);
                
                if (playerItems == null || playerItems.gunMode == GunMode.NormalGun || playerItems.gunMode == GunMode.HomingGun)
                    soundManager.PlaySound(PlayerSoundManager.PlayerSound.GUN, false, 1f, (SoundManager.PlayerPitch)playerNumber);
            }

            if(playerItems != null) {
                if(playerItems.gunMode == GunMode.MegaGun || playerItems.gunMode == GunMode.ScatterGun) {
                    //ScreenShake
                    if(Camera.main.GetComponent<ScreenShaker>())
                        Camera.main.GetComponent<ScreenShaker>().shakeDirection(attack);

                    //Recoil
                    if (!grounded) {
                        recoilTimer.Reset();
                        recoilDirection = -attack.normalized;
                        // Airborne recoil is skipped when the character is already moving and
                        // steering against the aim direction, so the shot does not speed it up
                        // further.
                        if ((m_PlayerPhysics.GetVelocity().x < 0 && move < 0 && attack.x > 0)
                            || (m_PlayerPhysics.GetVelocity().x > 0 && move > 0 && attack.x < 0)) {
                            recoilAttackCase = true;
                        } else {
                            recoilAttackCase = false;
                        }
                    } else {
                        // Grounded recoil is a single force of 0.6 times the force that reaches
                        // speed 8, opposite the aim.
                        Vector3 recoilForce = attack.normalized * m_PlayerPhysics.WantedSpeedToForce(m_MaxSpeed) * -m_RecoilGroundFactor;
                        m_PlayerPhysics.AddForce(recoilForce, 1);
                    }
                } else if(playerItems.gunMode == GunMode.WaterCanon) {
                    // The water cannon restarts recoil only after the previous one ends, so held
                    // fire does not restart it every frame.
                    if(recoilTimer.Over()) {
                        recoilDirection = -attack.normalized;
                        recoilTimer.Reset();
                    }
                }
            }

            armController.Fire(false);

            // Every fired shot restarts the cooldown that the threshold branch above checks.
            waterTimer.Reset();
        } else {
            if (move < 0 && m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(-1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(-1f, 1f, 1f);
            } else if (move > 0 && !m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(1f, 1f, 1f);
            
            }
            isWata = false;
        }
    }

    /// <summary>
    /// Returns true while bubbled, which makes Move skip all other movement. Alternating stick
    /// swings raise joyBubbleCount and slow the bubble, and reaching 10 frees the character.
    /// </summary>
    protected bool InBubbleUpdate(float move, Vector2 attack) {
        if (isInBubble) {
            dashing = false;
            dashCommit = false;
            hasPrep = false;
            m_DeathStatDashedTimer.time = -1f;
            m_DeathStatDashing.time = -1f;
            m_Trail.enabled = false;
            playerAnim.skeletonAnim.AnimationName = "bubbletrap";
            GetComponent<PlayerAnim>().SetArmActive(true);


            //si la manette est dans une autre direction que la direction du joueur -> flip
            if (move < 0 && m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(-1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(-1f, 1f, 1f);
            } else if (move > 0 && !m_FacingRight) {
                Flip();
                if (clouds != null)
                    clouds.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                transform.Find("BodyPart").localScale = new Vector3(1f, 1f, 1f);
            }

            // Last swing was right. A left swing on the same stick counts. Switching to the other
            // stick in the same direction only changes which stick is tracked.
            if(previousBubbleJoyDir > 0.5f) {
                if(move < -0.5f && previousBubbleJoy == BubbleJoy.MOVE) {
                    previousBubbleJoyDir = -1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                } else if(move > 0.5f && previousBubbleJoy == BubbleJoy.ATTACK) {
                    previousBubbleJoyDir = 1f;
                    previousBubbleJoy = BubbleJoy.MOVE;
                }else if(attack.x > 0.5f && previousBubbleJoy == BubbleJoy.MOVE) {
                    previousBubbleJoyDir = 1f;
                    previousBubbleJoy = BubbleJoy.ATTACK;
                } else if(attack.x < -0.5f && previousBubbleJoy == BubbleJoy.ATTACK) {
                    previousBubbleJoyDir = -1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                }
            }

            if(previousBubbleJoyDir < -0.5f) {
                // Last swing was left. A right move swing counts whichever stick was tracked. A
                // right attack swing counts only when the attack stick is the one tracked.
                if(move > 0.5f) {
                    previousBubbleJoyDir = 1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                } else if(move < -0.5f && previousBubbleJoy == BubbleJoy.ATTACK) {
                    previousBubbleJoyDir = -1f;
                    previousBubbleJoy = BubbleJoy.MOVE;
                } else if(attack.x < -0.5f && previousBubbleJoy == BubbleJoy.MOVE) {
                    previousBubbleJoyDir = -1f;
                    previousBubbleJoy = BubbleJoy.ATTACK;
                } else if(attack.x > 0.5f && previousBubbleJoy == BubbleJoy.ATTACK) {
                    previousBubbleJoyDir = 1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                } 
            }

            // From neutral, the first swing past 0.5 on either stick counts and becomes the
            // tracked side and stick.
            if(previousBubbleJoyDir < 0.5f && previousBubbleJoyDir > -0.5f) {
                if(move < -0.5f) {
                    previousBubbleJoyDir = -1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                    previousBubbleJoy = BubbleJoy.MOVE;
                } else if(move > 0.5f) {
                    previousBubbleJoyDir = 1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                    previousBubbleJoy = BubbleJoy.MOVE;
                } else if(attack.x < -0.5f) {
                    previousBubbleJoyDir = -1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                    previousBubbleJoy = BubbleJoy.ATTACK;
                } else if(attack.x > 0.5f) {
                    previousBubbleJoyDir = 1f;
                    joyBubbleCount++;
                    bubble.SlowDownBubble(joyBubbleCount);
                    previousBubbleJoy = BubbleJoy.ATTACK;
                }
            }
            if(joyBubbleCount == totalJoyBubbleCount) {
                RemoveBubble();
            }

            return true;
        }
        return false;
    }

    
    /// <summary>
    /// Ends the respawn. Out of lives in Stock mode, or a cloud respawn in Time mode, goes to ghost
    /// mode. Otherwise the character returns to play with invincibility, and a respawning teammate
    /// is despawned with it.
    /// </summary>
    public virtual void Despawn() {
        if (gameManager.Exited)
            return;
        Debug.Log("Despawn");
        m_PlayerPhysics.EnableBody();
        soundManager.PlaySound(PlayerSoundManager.PlayerSound.DESPAWN, false);
        if (gameManager.gameData.matchMode == MatchMode.Stock && gameManager.lives[(int) playerNumber - 1] == 0) {
            SetGhostMode();
        } else if (gameManager.gameData.matchMode == MatchMode.Time && !suddenDeath && gameManager.gameData.cloudMode && cloudRespawn) {
            SetGhostMode();
            cloudRespawn = false;
        } else {
            m_Foot.footActive = true;
            SpawnEndCloud();
            GetComponent<BoxCollider2D>().enabled = true;
            
            dashedTimer.time = -1f;
            dashed = false;
            doubleDashed = false;
            
            iceyDashed = false;
            
            spiked = false;
            spikeTimer.time = -1f;

            lastTypeWater = PlayerCharacter.HitType.DEFAULT;

            isRespawning = false;
            currentInvincible = invincible;

            
            if (gameManager.gameData.versusMode == VersusMode.TeamVersus && transform.parent != null) {
                PlayerCharacter teammateP = null;
                // Teammate slots follow the pairs P1–P2 and P3–P4, using zero-based players
                // indices.
                if(playerNumber == PlayerNumber.P1 && gameManager.players[1] != null) {
                    teammateP = gameManager.players[1].GetComponent<PlayerCharacter>();
                } else if(playerNumber == PlayerNumber.P2 && gameManager.players[0] != null) {
                    teammateP = gameManager.players[0].GetComponent<PlayerCharacter>();
                } else if (playerNumber == PlayerNumber.P3 && gameManager.players[3] != null) {
                    teammateP = gameManager.players[3].GetComponent<PlayerCharacter>();
                } else if (playerNumber == PlayerNumber.P4 && gameManager.players[2] != null) {
                    teammateP = gameManager.players[2].GetComponent<PlayerCharacter>();
                }

                // The teammate call runs Despawn on the partner. The partner's check then finds
                // this character no longer respawning, so the calls do not loop.
                if(teammateP != null && teammateP.isRespawning) {
                    teammateP.Despawn();
                    transform.parent.GetComponent<Couple>().Despawn();
                }
            }
        }
    }

    /// <summary>
    /// Exits the match. It shows the looping respawn cloud, plays "jet", and drops stomp, bubble,
    /// foot, collider and body, so FixedUpdate can drift it outward until it is destroyed
    /// off-screen.
    /// </summary>
    public virtual void GoOut() {
        clouds.gameObject.SetActive(true);
        goOut = true;
        clouds.gameObject.SetActive(true);
        clouds.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName =  "respawn";
        clouds.GetComponent<Spine.Unity.SkeletonAnimation>().loop = true;
        playerAnim.skeletonAnim.AnimationName = "jet";
        dashing = false;
        dashCommit = false;
        hasPrep = false;
        waggle.gameObject.SetActive(false);
        playerFX.FinishDashEffect(true);
        m_Trail.enabled = false;
        m_Foot.footActive = false;
        GetComponent<BoxCollider2D>().enabled = false;

        m_PlayerPhysics.DisableBody();

        m_Foot.foot = 0;
    }
    /// <summary>
    /// Undoes the ice freeze. In team mode it leaves the couple's block link and drops the joint.
    /// It restores the body, collider and rotation, and releases the block both ways.
    /// </summary>
    public virtual void Deiceyed() {
        if (gameManager.gameData.versusMode == VersusMode.TeamVersus && transform.parent != null && transform.parent.GetComponent<Couple>() != null) {
            transform.parent.GetComponent<Couple>().outBlock((int)playerNumber);
            Destroy(block.GetComponent<DistanceJoint2D>());
        }

        m_PlayerPhysics.EnableBody();
        
        m_PlayerPhysics.SetKinematic(false);
        m_PlayerPhysics.SetBoxTrigger(false);
        m_PlayerPhysics.mainBox.enabled = true;

        icey = false;
        transform.eulerAngles = Vector3.zero;

        block.pChar = null;
        block = null;

    }

    /// <summary>
    /// Bomb, super and hazard knockback. Invincibility ignores it, and a bubble absorbs it by
    /// bursting. Otherwise it records the cause flags, feeds the gauges and starts a BOMB hit.
    /// </summary>
    public virtual void HitBomb(Vector3 direction, float bombDistance, PlayerNumber originPlayerNumber, bool levelGimmickHit = false, bool falling = false, bool super = false, bool boss = false) {
        if (currentInvincible > 0)
            return;

        if (bubble != null) {
            RemoveBubble();
            return;
        }

        if(levelGimmickHit) {
            levelGimmick = true;
            levelGimmickTimer.Reset();
        }
        
        if(boss) {
            bossAttack = true;
            bossAttackTimer.Reset();
        }
        
        
        if(falling) {
            suddenDeath = true;
            suddenDeathTimer.Reset();
        }
        playerFX.impactHardFX(transform.position, false);
        if (noImpactHardSoundTimer.Over()) {
            soundManager.PlaySound(PlayerSoundManager.PlayerSound.IMPACT4, false);
            noImpactHardSoundTimer.Reset();
        }
        if (super) {
            superCollide = true;
            superCollideTimer.Reset();
        }
        if (superManager != null && !levelGimmickHit && !super) {
            superManager.Hit(GunMode.WaterBombGun);
        }

        if(originPlayerNumber != PlayerNumber.NONE && gameManager.players[((int)originPlayerNumber)-1] != null && gameManager.players[((int)originPlayerNumber)-1].GetComponent<SuperManager>() != null && originPlayerNumber != playerNumber && !gameManager.players[((int)originPlayerNumber)-1].GetComponent<SuperManager>().superMode) {
            gameManager.players[((int)originPlayerNumber)-1].GetComponent<SuperManager>().Shoot(GunMode.WaterBombGun);
        }
        lastTypeWater = PlayerCharacter.HitType.BOMB;
        // Distance picks the strength: above 0.85 gives phase 1 and anything closer gives phase 3.
        // Supers pass 0, so they always hit at phase 3.
        if (bombDistance > 0.85f)
            resistancePhase = 1;
        else
            resistancePhase = 3;

        dashed = false;
        doubleDashed = false;
        
        spiked = false;
        spikeTimer.time = -1f;
        
        iceyDashed = false;
        
        dashedTimer.time = -1f;
        hitTimer.Reset();

        hitDirection = new Vector2(direction.x, direction.y);
        // A grounded target hit flat or downward is lifted to (±1, 0.1). Unlike the other hit
        // paths, this one is not normalized.
        if (grounded) {
            if (hitDirection.normalized.y < m_WalkDeadZone) {
                hitDirection = new Vector2(Mathf.Sign(hitDirection.x), m_WalkDeadZone);
            }
        }
    }
    /// <summary>
    /// True during a hard hit, a stomp received, an ice stomp, a spike, or a hard collision still
    /// moving faster than 8.
    /// </summary>
    public bool HardCollision() {
        return (!hitTimer.Over() && (lastTypeWater == PlayerCharacter.HitType.BOMB || lastTypeWater == PlayerCharacter.HitType.MEGA)) || (dashed || iceyDashed || spiked || (!collidedTimer.Over() && hardCollided && m_PlayerPhysics.GetVelocityMagnitude() > m_MaxSpeed));
    }
    /// <summary>
    /// Plays the respawn phases: first a pause, then the glide to respawnPosition, then a wait that
    /// any input past the 0.1 dead zone cuts short. The character then despawns back into play.
    /// </summary>
    protected void Respawning(float move, float reactor) {
        if (gameManager.Exited)
            return;
        if (respawnPauseTime > 0) {
            respawnPauseTime -= Time.deltaTime;
        } else if (respawnMoveTime > 0) {
            respawnMoveTime -= Time.deltaTime;
            // Example with period 1: at 0.75 remaining, the factor is (1/0.5 - 0.5) * 2 = 3. At
            // 0.5 remaining it is 1, which is the starting point. At 0 remaining it is 0, which
            // lands on respawnPosition. The glide slows as it arrives.
            transform.position = new Vector3(respawnPosition.x, respawnPosition.y, 0) -
                (1f / ((1f - respawnMoveTime) / respawnMovePeriod * 2f) - .5f) * 2 * new Vector3(respawnDelta.x, respawnDelta.y, 0);
        } else if (respawnStaticTime > 0) {
            respawnStaticTime -= Time.deltaTime;
            if (move > m_WalkDeadZone || move < -0.1f || reactor > m_WalkDeadZone || reactor < -0.1f) {
                Despawn();
            }
        } else {
            Despawn();
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D collider) {
        // Remembers the moving platform under the character so WalkUpdate can measure speed
        // against it. Leaving any moving platform clears it.
        if (collider.gameObject.layer == LayerMask.NameToLayer("MovingPlatform")) {
            platform = collider.gameObject.GetComponent<MovingPlatform>();
        }
    }
    protected virtual void OnCollisionExit2D(Collision2D collider) {
        if (collider.gameObject.layer == LayerMask.NameToLayer("MovingPlatform")) {
            platform = null;
        }
    }
    /// <summary>
    /// Performs a jump and ends any jetburst. It returns the force that brings vertical speed to
    /// the jump speed derived from m_JumpForce, and JetpackUpdate applies it.
    /// </summary>
    protected virtual float JetBurst() {
        jumpTimer.Reset();
        soundManager.PlaySound(PlayerSoundManager.PlayerSound.JETPACKON, false);
        soundManager.PlaySound(PlayerSoundManager.PlayerSound.JETPACK, true);
        playerFX.jetburstFX(teamNumber);
        jetbursting = false;
        isSlowShacking = false;
        return m_PlayerPhysics.WantedSpeedYFromCurrent(m_PlayerPhysics.ForceToSpeed(m_JumpForce));
    }

    /// <summary>
    /// Which stick made the last counted bubble swing.
    /// </summary>
    protected enum BubbleJoy {
        MOVE,
        ATTACK
    };

    /// <summary>
    /// How a stomp ends: SLOW and BOUNCE start slow-fall or bounce timers, and NONE only resets.
    /// </summary>
    public enum FinishStompType {
        SLOW,
        BOUNCE,
        NONE
    };

    /// <summary>
    /// DEFAULT is ordinary water. MEGA and BOMB are hard hits with stronger force and stricter
    /// control locks.
    /// </summary>
    protected enum HitType {
        DEFAULT,
        MEGA,
        BOMB
    };
}
}
