/*
 * Builds and drives a playable character for a selection screen that holds a CharaSelectHandler
 * reference. Init picks one entry from three parallel prefab arrays by character index and builds
 * the animation, arm and sound objects from it. Start calls Init and then wires body parts,
 * sorting and the trail, but only once an arm exists, so a character that has not been chosen
 * stays bare. FixedUpdate runs squash scaling, landing sound, the shake flag, dust clouds, timers
 * and reload, and landing a dash on ground readies a podium and pushes nearby characters.
 * SetRandomChar starts a one-shot super-prep animation that SuperPrepUpdate ends when its timer
 * runs out.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash
{
    public class MenuPlayerCharacter : PlayerCharacter
    {
        // Persistent variables
        //
        [SerializeField] private SkeletonAnimation[] m_CharAnimPrefab;
        [SerializeField] private Arm[] m_CharArmPrefab;
        [SerializeField] private PlayerSoundManager[] playerSoundsPrefab;
        /// <summary>
        /// A new instance is created for every SpawnWater call.
        /// </summary>
        [SerializeField] private Wata wataPrefab;   // Wata prefab

        // Reference for the character selection menu
        public CharaSelectHandler menu;

        // GUI
        private PlayerNumberView playerNumberGui;
        /// <summary>
        /// When false, Update hides the cursor and skips the base update, and FixedUpdate and Move
        /// return at once.
        /// </summary>
        public bool isActive = true;

        // Jetpack variables
        private Chronometer jetPackTimer = new Chronometer(-1.0f, .05f);

        // Ground dash attack variables
        private float dashGroundForce = 500f;
        private Chronometer undashTimer = new Chronometer(-1.0f, .7f);


        /// <summary>
        /// The period starts at zero and is set by SetRandomChar to the length of the super-prep
        /// animation.
        /// </summary>
        private Chronometer superAnimTimer = new Chronometer(-1f, 0f);


        // Constructor
        public MenuPlayerCharacter()
        {
        }

        /// <summary>
        /// Converts charaName to an index and treats -1 as "nothing chosen", which skips everything
        /// after the GUI init. A player with no name but the random flag set for their slot gets
        /// the RANDCHAR index instead.
        /// </summary>
        public override void Init()
        {
            // Runs even when no character is chosen, so the player number display is always set
            // up.
            playerNumberGui.Init();

            int charaNumber = (int)charaName;

            // if random...
            if (charaName == CharaName.NONE && menu.menuDataManager.gameData.random[(int)playerNumber - 1])
            {
                // The random flags are indexed by playerNumber - 1, so player numbers here start
                // at 1.
                charaNumber = (int)CharaName.RANDCHAR;
            }

            // Choose a character if not selected yet
            if (charaNumber != -1)
            {
                base.Init();

                // Objects are built only while skeletonAnim is null, so a later Init keeps the
                // existing animation, arm and sound manager. An index at or past the animation
                // prefab count builds nothing.
                if (playerAnim.skeletonAnim == null && charaNumber < m_CharAnimPrefab.Length)
                {
                    playerAnim.skeletonAnim = Instantiate(m_CharAnimPrefab[charaNumber]);
                    playerAnim.skeletonAnim.transform.parent = transform;
                    playerAnim.skeletonAnim.transform.localPosition = Vector3.zero;
                    playerAnim.skeletonAnim.transform.localScale = Vector3.one;
                    // MenuUserControl finds the arm through a child named "Anim" and then
                    // "ArmPivot", so these two names must stay as they are.
                    playerAnim.skeletonAnim.name = "Anim";
                    playerAnim.skeletonAnim.GetComponent<MeshRenderer>().sortingOrder = (int)playerNumber * 10; // Player renderer priority as index number.

                    // Set up the arm
                    armController = Instantiate(m_CharArmPrefab[charaNumber]);
                    armController.transform.parent = playerAnim.skeletonAnim.transform;
                    armController.transform.localScale = Vector3.one;
                    // The BoneFollower makes the arm track the named bone of this skeleton, so the
                    // arm moves with the animated right arm.
                    armController.GetComponent<BoneFollower>().skeletonRenderer = playerAnim.skeletonAnim.GetComponent<SkeletonRenderer>();
                    armController.GetComponent<BoneFollower>().boneName = "BN_armright";
                    armController.name = "ArmPivot";
                    // Start sets the same layer again once the character is fully wired.
                    armController.setLayer((int)playerNumber);
                    playerAnim.armController = armController;

                    // Sort out the sound manager.
                    soundManager = Instantiate(playerSoundsPrefab[charaNumber]);
                    soundManager.transform.parent = transform;
                    soundManager.transform.localPosition = Vector3.zero;
                }
            }
        }

        public void SetCharacter(CharaName charaName)
        {
            Debug.Log("SET CHARA SELECT: " + charaName);
            // Only stores the name; nothing is built until Init runs again.
            this.charaName = charaName;
        }

        /// <summary>
        /// Awake runs before Start, so playerNumberGui is already found when Init calls its Init.
        /// </summary>
        private void Awake()
        {
            // Persistent information setup
            playerNumberGui = transform.Find("PlayerNumber").GetComponent<PlayerNumberView>();
        }

        // Use this for initialization
        protected override void Start()
        {
            // Setup core references
            base.Start();

            // Initialize
            Init();

            // Only go through this if the character selection has already been done.
            if(armController != null)
            {
                // The wiring below runs only when Init built an arm, that is, once a character
                // index was valid.
                armController.setLayer((int)playerNumber);

                // Get the other parts
                centerPosition = transform.position + new Vector3(0.0f, 0.4f, 0);
                // The body parts are found by child name, and each side gets a back reference to
                // this player.
                m_BodyPart = transform.Find("BodyPart").gameObject;
                m_Right = m_BodyPart.transform.Find("Right").gameObject.GetComponent<BodySide>(); ;
                m_Right.m_Player = this;
                m_Left = m_BodyPart.transform.Find("Left").gameObject.GetComponent<BodySide>(); ;
                m_Left.m_Player = this;
                m_Foot = m_BodyPart.transform.Find("Foot").gameObject.GetComponent<Foot>(); ;
                using_reactor = false;


                MeshRenderer sRenderer = playerAnim.skeletonAnim.GetComponent<MeshRenderer>();
                // Matches the order set in Init, so player 2 stays at 20 here.
                sRenderer.sortingOrder = (int)playerNumber * 10;

                // The trail sits one sorting step below the body: for player 2 the body is at 20
                // and the trail at 19.
                m_Trail = playerAnim.skeletonAnim.transform.GetComponent<TrailRenderer>();
                m_Trail.sortingOrder = (int)playerNumber * 10 - 1;
                // Team colours are indexed by teamNumber - 1, so teamNumber must stay between 1
                // and the colour count.
                m_Trail.material.SetColor("_TintColor", GameConst.newPlayerColors[teamNumber - 1]);
                m_Trail.enabled = false;
            }
        }

        protected override void Update()
        {
            // The cursor is hidden on every inactive frame, not only once.
            if (!isActive)
            {
                if (mouseCursor != null) mouseCursor.gameObject.SetActive(false);
                return;
            }

            base.Update();
        }

        // FixedUpdate is called every physics cycle
        protected override void FixedUpdate()
        {
            if (!isActive)
            {
                return;
            }

            base.FixedUpdate();

            // The old value is kept before grounded is recomputed from the foot contacts, so a
            // landing shows up as a false-to-true change.
            bool wasGrounded = grounded;

            // Wall squish inputs
            if (skwish && !skwishTimer.Over())
            {
                // Scale is 1 + (max - 1)·sin(π·t). With Current() at 0.5 the sine is 1 and the
                // scale equals skwishMax; at 0 or 1 it returns to 1.
                skwishTimer.Update(Time.deltaTime);
                playerAnim.skeletonAnim.transform.localScale = new Vector3(
                    1 + (skwishMax.x - 1) * Mathf.Sin(Mathf.PI * skwishTimer.Current()),
                    1 + (skwishMax.y - 1) * Mathf.Sin(Mathf.PI * skwishTimer.Current()),
                    1.0f);
            }
            else playerAnim.skeletonAnim.transform.localScale = Vector3.one;

            // Position target stuff
            grounded = m_Foot.foot > 0;
            centerPosition = transform.position + new Vector3(0.0f, 0.4f, 0f);
            
            // The landing sound plays only on the air-to-ground frame, and never for the two
            // listed characters.
            if (!wasGrounded && grounded && charaName != CharaName.DJINN && charaName != CharaName.MECHANICA)
            {
                soundManager.PlaySound(PlayerSoundManager.PlayerSound.LAND);
            }

            collidedTimer.Update(Time.deltaTime);
            // True while dashing, or shortly after a collision while speed is above 8.
            // MenuUserControl reads it to set controller vibration.
            isShacking = dashed || iceyDashed || (!collidedTimer.Over() && m_PlayerPhysics.GetVelocityMagnitude() > 8f);

            // Check if ejecting clouds
            if ((dashed || iceyDashed) && m_PlayerPhysics.GetVelocityMagnitude() > 8f)
            {
                // The cloud interval is 1/speed, so faster movement gives denser clouds: speed 10
                // emits every 0.1 s and speed 20 every 0.05 s.
                ejectCloudTimer.SetPeriod(1 / m_PlayerPhysics.GetVelocityMagnitude());
                if (ejectCloudTimer.Over())
                {
                    // The clouds are angled along the current direction of travel, in radians from
                    // Atan2.
                    float angle = Mathf.Atan2((m_PlayerPhysics.GetVelocity().normalized).y, (m_PlayerPhysics.GetVelocity().normalized).x);
                    GetComponent<PlayerFX>().ejectCloudFX(centerPosition, angle, teamNumber);
                    ejectCloudTimer.period = 1 / m_PlayerPhysics.GetVelocityMagnitude();
                    ejectCloudTimer.Reset();
                }
                // Clearing dashing here means the dash-landing branch of OnCollisionEnter2D does
                // not fire while this fast-dash condition holds.
                hasPrep = false;
                dashing = false;
            }
            else
            {
                // Whenever no fast dash is under way, the cloud timer is set to the same fixed
                // values, so each fast dash starts from the same timer state.
                ejectCloudTimer.time = 1f;
                ejectCloudTimer.period = 0f;
            }

            // Update chronometers for character
            jumpTimer.Update(Time.deltaTime);
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so these timers
            // advance once per physics step.
            shootAnimTimer.Update(Time.deltaTime);
            jetPackTimer.Update(Time.deltaTime);
            ejectCloudTimer.Update(Time.deltaTime);
            wasDownRecover.Update(Time.deltaTime);
            undashTimer.Update(Time.deltaTime);

            // Reload check
            if (reserveWaterTimer.Over())
            {
                // reserveWaterTimer is not advanced in this method; reload fires whenever it reads
                // as over.
                reload = true;
                armController.Reload();
            }
        }

        // Set the move information into the character after it has been decided
        public override void Move(float move, bool superButton, float reactor, Vector3 attack, bool dashPrepButton, bool jump)
        {
            // MenuUserControl calls this every physics step, so inputs are dropped while the
            // player is inactive.
            if (!isActive)
                return;

            base.Move(move, superButton, reactor, attack, dashPrepButton, jump);
        }

        // Ends the super preparation state once its animation time is over
        protected override bool SuperPrepUpdate(bool superButton)
        {
            // Replaces the base behaviour and ignores superButton: superPrep is set only by
            // SetRandomChar and cleared once superAnimTimer runs out. The return value says
            // whether the prep is still running.
            if (superPrep)
            {
                superAnimTimer.Update(Time.deltaTime);
                if (superAnimTimer.Over()) superPrep = false;
            }

            return superPrep;
        }

        public void setArmActive(bool active)
        {
            // Shows or hides the first child renderer of the arm and the gun renderer. The gun is
            // created on demand first, so this works before any shot.
            MeshRenderer nosetmp = armController.transform.GetChild(0).GetComponent<MeshRenderer>();
            nosetmp.enabled = active;

            if (armController.gun == null) armController.setupGun();
            MeshRenderer gunRend = armController.gun.GetComponent<MeshRenderer>();
            gunRend.enabled = active;
        }

        public void SetRandomChar()
        {
            // Records RANDCHAR for this slot and clears its random flag. This also stops
            // MenuUserControl's input sequence from starting again, because its first step needs
            // that flag.
            menu.menuDataManager.gameData.characters[(int)playerNumber - 1] = CharaName.RANDCHAR;
            menu.menuDataManager.gameData.random[(int)playerNumber - 1] = false;

            superPrep = true;
            // The timer period equals the animation length, and the animation does not loop, so
            // superPrep ends as the animation finishes.
            superAnimTimer.period = playerAnim.skeletonAnim.GetAnimDuration("superprep");
            superAnimTimer.Reset();

            playerAnim.skeletonAnim.ResetAnimation();
            playerAnim.skeletonAnim.loop = false;
            playerAnim.skeletonAnim.AnimationName = "superprep";

            soundManager.PlaySound(PlayerSoundManager.PlayerSound.SUPER_PREP);
        }

        /// <summary>
        /// Picks the nearest other player within 9.6 units whose direction lies close to the aim
        /// direction, then solves a launch angle for a shot at speed 20. Gravity is 9.81, scaled by
        /// 0.8 when firstShots is 0, set to zero when it is positive, and left full when it is
        /// negative.
        /// </summary>
        public Vector3 AutoAim(Vector3 attack, float autoAimDelta = 0.3f, bool AI = false)
        {
            MenuPlayerCharacter pl = this;

            float v = 20f;
            float g = 9.81f;
            if (pl.firstShots == 0) g = g * 0.8f;
            else if (pl.firstShots > 0) g = 0f;

            float minPlayerDistance = -1f;
            Vector3 attackAngle = attack.normalized;
            Vector3 playerDistance = Vector3.zero;
            MenuPlayerCharacter chosenPlayer = null;
            foreach (MenuPlayerCharacter pl2 in pl.menu.players)
            {
                if (pl2 != this && pl2 != null)
                {
                    Vector3 t = pl2.transform.position - transform.position;

                    if (pl2 != null && t.magnitude < 9.6f)
                    {
                        // The difference of two unit vectors has length 2·sin(θ/2), so the default
                        // 0.3 accepts targets within about 17° of the aim.
                        if ((t.normalized - attackAngle).magnitude < autoAimDelta)
                        {
                            if (minPlayerDistance < 0 || t.magnitude < minPlayerDistance)
                            {
                                chosenPlayer = pl2;
                                minPlayerDistance = t.magnitude;
                                playerDistance = t;
                            }
                        }
                    }
                }
            }

            if (chosenPlayer != null)
            {
                Vector3 newDir = Vector3.zero;

                // Flight time comes from straight-line distance: a target 10 units away gives 10 /
                // 20 = 0.5 s.
                float time = minPlayerDistance / v;

                Vector2 playerVelocity = Vector2.zero;
                // A target without a Rigidbody2D leaves the aim unchanged.
                if (chosenPlayer.GetComponent<Rigidbody2D>() == null) return attack;
                playerVelocity = chosenPlayer.GetComponent<Rigidbody2D>().velocity;

                float angle = 0f;
                if (playerVelocity.magnitude < 1f)
                {
                    // Solves v·t·sinθ = dy + ½·g·t² for θ. For example, dy = 0, distance 10 and g
                    // = 7.848 give t = 0.5, and asin(0.981 / 10) ≈ 5.6°. When the ratio is outside
                    // [-1, 1], Asin returns NaN, which fails the range check below.
                    angle = Mathf.Asin((chosenPlayer.transform.position.y - transform.position.y + 0.5f*g*Mathf.Pow(time,2)) / (v * time)) / Mathf.PI * 180f;
                    if (angle < 360f && angle > -360f)
                    {
                        float adAngle = angle;
                        // The arm angle is mirrored when the character faces left (negative x
                        // scale).
                        if (transform.localScale.x < 0f) adAngle = -adAngle;
                        pl.armController.angle = adAngle;
                    }
                    else
                    {
                        return attack;
                    }
                }
                else
                {
                    // For a moving target, its height is projected by vertical velocity times
                    // flight time; horizontal velocity is not used.
                    angle = Mathf.Asin(((chosenPlayer.transform.position.y + playerVelocity.y*time) - transform.position.y + 0.5f*g*Mathf.Pow(time,2)) / (v * time)) / Mathf.PI * 180f;

                    if (angle < 360f && angle > -360f)
                    {
                        float adAngle = angle;
                        if (transform.localScale.x < 0f) adAngle = -adAngle;
                        pl.armController.angle = adAngle;
                    }
                    else
                    {
                        return attack;
                    }
                }

                newDir = new Vector3(Mathf.Cos(angle * Mathf.PI / 180f), Mathf.Sin(angle * Mathf.PI / 180f));
                // The angle is solved as if facing right, so x is flipped when the target is to
                // the left.
                if (chosenPlayer.transform.position.x - transform.position.x < 0f)
                {
                    newDir = new Vector3(-newDir.x, newDir.y, 0f);
                }

                return newDir.normalized;
            }

            return attack;
        }

        /// <summary>
        /// Creates one water projectile, copies the player's team, layer and gun settings onto it,
        /// and places it 0.25 units from the gun along the attack direction.
        /// </summary>
        public void SpawnWater(Vector3 attack, GunMode gunMode, float speedFactor)
        {
            float distanceFromPlayer = 0.25f;

            Vector3 rDir = attack;
            float rAngle = Mathf.Atan2(rDir.y, rDir.x) / Mathf.PI * 180;

            float dScale = 1f;

            Wata water;

            water = Instantiate(wataPrefab);

            // Shots in DoubleGun mode fly without gravity.
            if (gunMode == GunMode.DoubleGun)
                water.GetComponent<Rigidbody2D>().gravityScale = 0;

            // Set wata attributes based on player attributes
            water.initSpeed *= speedFactor;
            water.playerGunMode = gunMode;
            // The physics layer is named from the team, for example "Water2" for team 2.
            water.layer = "Water" + teamNumber;
            water.originPlayerNumber = playerNumber;
            water.playerNumber = playerNumber;
            water.teamNumber = teamNumber;
            water.gameObject.layer = LayerMask.NameToLayer(water.layer);
            water.setLayer(playerNumber);
            water.initAngle = rAngle;
            // For example, attack (0, 1) gives rAngle 90°, so the shot spawns 0.25 units straight
            // above the gun.
            water.transform.position = armController.gun.transform.position + dScale * new Vector3(
                distanceFromPlayer * Mathf.Cos(rAngle / 180 * Mathf.PI),
                distanceFromPlayer * Mathf.Sin(rAngle / 180 * Mathf.PI),
                0
            );
        }

        // Refresh the player team and all panels
        public void SetTeamNumber()
        {
            // Pushes the team to the menu, refreshes the number display and recolours the trail.
            // m_Trail is assigned only in Start when an arm exists, and teamNumber must be between
            // 1 and 4 for the colour lookup.
            menu.SetTeamNumber(playerNumber, teamNumber);
            playerNumberGui.Init();
            m_Trail.material.SetColor("_TintColor", GameConst.newPlayerColors[teamNumber - 1]);
        }

        private void DashGroundAttack()
        {
            // Each grounded character within radius 1, other than this one, is pushed away along
            // the line between centres with force 500 and gets an impact effect.
            Collider2D[] overlapCheck = Physics2D.OverlapCircleAll(transform.position, 1f);
            foreach (Collider2D collider in overlapCheck)
            {
                if (collider.gameObject.GetComponent<MenuPlayerCharacter>() != null)
                {
                    MenuPlayerCharacter playerChar = collider.gameObject.GetComponent<MenuPlayerCharacter>();
                    if (playerChar != this && playerChar.grounded)
                    {
                        playerChar.GetComponent<PlayerPhysics>().AddForce(((playerChar.transform.position - transform.position).normalized * dashGroundForce), 3);
                        GetComponent<PlayerFX>().impactHardFX(playerChar.transform.position);
                    }
                }
            }
        }

        // Collision callback
        protected override void OnCollisionEnter2D(Collision2D collider)
        {
            // Only ground-layer contacts made while dashing count. The podium is readied, sound
            // and effects play, the dash ends, squash starts for FixedUpdate to animate, and
            // nearby players are pushed.
            if (LayerMask.LayerToName(collider.gameObject.layer) == "Ground")
            {
                if (dashing)
                {
                    if (collider.gameObject.GetComponent<Podium>() != null)
                        collider.gameObject.GetComponent<Podium>().SetReady(playerNumber);

                    soundManager.PlaySound(PlayerSoundManager.PlayerSound.DASHLAND);

                    GetComponent<PlayerFX>().LandingFX();
                    dashing = false;
                    skwish = true;
                    skwishTimer.Reset();
                    DashGroundAttack();
                }
            }
        }
    }
}
