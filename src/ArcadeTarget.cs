/*
 * Drives an arcade enemy that chases the first player, spins or aims a cannon and fires
 * team-tagged water projectiles, then spins away and blows up when hit. Start finds the game
 * manager, the player and the cannon child, and in hard mode swaps in a randomly chosen gun. Each
 * frame Update acts on the current state. In MOVING it turns the cannon, asks AutoAim for a
 * direction and calls Shoot when the attack timer allows. FixedUpdate explodes the target outside
 * the limit boxes, then steers it toward the player. The trigger handlers turn water, punches,
 * lasers and stomps into RECOIL, which later leads to Explode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    public class ArcadeTarget : MonoBehaviour
    {
        /// <summary>
        /// Flow is MOVING to RECOIL to EXPLODE; MOVING is the default because it is the first
        /// value.
        /// </summary>
        public enum TargetState
        {
            MOVING,
            RECOIL,
            EXPLODE,
        }

        /// <summary>
        /// Set to RECOIL by the collision handlers and to EXPLODE by Explode; Update branches on it
        /// every frame.
        /// </summary>
        public ArcadeTarget.TargetState state;

        /// <summary>
        /// Pool from which hard mode picks one gun at random in Start.
        /// </summary>
        private List<GunMode> availableGuns = new List<GunMode>()
        {
            GunMode.NormalGun,
            GunMode.DoubleGun,
            GunMode.MegaGun,
            GunMode.WaterBombGun,
            GunMode.BubbleGun,
            GunMode.HomingGun
        };

        public GunMode currentGunMode;

        protected GameObject canon;

        [SerializeField]
        protected MeshRenderer meshRenderer;
        protected MeshRenderer canonMeshRenderer;

        [SerializeField]
        protected Spine.Unity.SkeletonAnimation m_BaseAnim;
        protected Spine.Unity.SkeletonAnimation m_CanonAnim;

        /// <summary>
        /// Gates Shoot; in hard mode Start replaces its period with the chosen gun's entry in
        /// shootingPeriod.
        /// </summary>
        protected Chronometer attackTimer = new Chronometer(-1, 0.2f);

        protected ArcadeGameManager gameManager;
        private Rigidbody2D m_Body;
        /// <summary>
        /// Steering speed toward the player and the cap on the steering force that Move applies
        /// each physics step.
        /// </summary>
        private const float speed = 2f;
        private const float capForce = 5f;

        /// <summary>
        /// The owner and team stamped on every bullet; teamNumber also builds the "Water" + team
        /// layer name, so team 2 gives "Water2".
        /// </summary>
        public PlayerNumber playerNumber = PlayerNumber.P3;
        public int teamNumber = 2;

        /// <summary>
        /// Restarted by each shot; once it runs out, Update returns the cannon to the looping idle
        /// animation.
        /// </summary>
        protected Chronometer shootTimer = new Chronometer(-1, 0.233f);

        /// <summary>
        /// The gun prefabs, bullet prefabs and fire periods are all indexed by (int)GunMode, so
        /// their order must follow the enum.
        /// </summary>
        [SerializeField]
        private Spine.Unity.SkeletonAnimation[] guns = new Spine.Unity.SkeletonAnimation[11];

        [SerializeField]
        private GameObject[] bullets = new GameObject[11];

        [SerializeField]
        private float[] shootingPeriod = new float[11];

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiShootEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiExplodeEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiPunchEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiLaserEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiDoubleGunEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiBubbleEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiWaterBombEvent;

        [FMODUnity.EventRef]
        [SerializeField]
        private string sentiMegaGunEvent;

        public PlayerCharacter targetPlayer;

        [SerializeField]
        private bool hardMode = false;

        /// <summary>
        /// Cannon angle in degrees for easy and hard difficulty, advanced by shootingDeltaAngle
        /// degrees per second.
        /// </summary>
        private float shootingAngle = 0f;
        private float shootingDeltaAngle = 250f;

        /// <summary>
        /// Seconds spent in MOVING; GameLimit triggers are ignored until it passes 2.
        /// </summary>
        private float timer = 0f;

        /// <summary>
        /// Unit direction of the recoil push, taken from whatever hit the target.
        /// </summary>
        private Vector3 hitDirection = Vector3.zero;

        private Chronometer recoilTimer = new Chronometer(0.75f, 0.75f);

        private void Start()
        {
            #region Debug
            if (Debug.isDebugBuild)
            {
                Debug.Log("START NEW ARCADE TARGET");
            }
            #endregion

            // Start depends on an object named "GameManager" and on a child named "Canon"; without
            // either, Find returns null and the calls after it throw.
            gameManager = GameObject.Find("GameManager").GetComponent<ArcadeGameManager>();
            m_Body = this.GetComponent<Rigidbody2D>();

            // Only players[0] is chased and aimed at.
            targetPlayer = gameManager.players[0].GetComponent<PlayerCharacter>();

            canon = transform.Find("Canon").gameObject;

            if (meshRenderer == null)
                meshRenderer = GetComponent<MeshRenderer>();
            canonMeshRenderer = canon.GetComponent<MeshRenderer>();
            m_CanonAnim = canon.GetComponent<Spine.Unity.SkeletonAnimation>();

            // Hard mode replaces the cannon with a random gun: the prefab is first attached under
            // the old cannon at local zero so it takes that position.
            if (hardMode)
            {
                shootingDeltaAngle = Random.Range(180f, 360f);
                currentGunMode = availableGuns.random();

                var newCanon = Instantiate(guns[(int)currentGunMode]);
                Destroy(newCanon.GetComponent<Spine.Unity.BoneFollower>());
                newCanon.transform.parent = transform.Find("Canon");
                newCanon.transform.localPosition = Vector3.zero;
                newCanon.GetComponent<MeshRenderer>().sortingOrder = 5;

                // The old cannon is renamed before the new one takes the name "Canon", so
                // Find("OldCanon") cannot return the new one.
                transform.Find("Canon").gameObject.name = "OldCanon";
                Destroy(transform.Find("OldCanon").gameObject);
                newCanon.gameObject.name = "Canon";
                canon = newCanon.gameObject;
                m_CanonAnim = canon.GetComponent<Spine.Unity.SkeletonAnimation>();

                // Destroy runs at the end of the frame, and the new cannon is still a child of the
                // old one. It is moved up to this transform so it survives, and its world position
                // stays where the old cannon was.
                newCanon.transform.parent = transform;
                newCanon.transform.localScale = Vector3.one;
                newCanon.loop = true;
                newCanon.AnimationName = "idle";
                newCanon.enabled = true;
                // Each gun fires at its own rate, read from shootingPeriod by the same enum index.
                attackTimer.period = shootingPeriod[(int)currentGunMode];
            }
        }

        private void OnDestroy()
        {
        }

        private void Update()
        {
            switch (state)
            {
                // In MOVING the cannon spins at a steady rate. Hard difficulty draws it 90 degrees
                // ahead of the aim angle, while easy draws it on the aim angle.
                case TargetState.MOVING:
                    timer += Time.deltaTime;

                    switch (gameManager.arcadeManager.difficulty)
                    {
                        case ArcadeDifficulty.EASY:
                            shootingAngle += shootingDeltaAngle * Time.deltaTime;
                            canon.transform.eulerAngles = new Vector3(0, 0, shootingAngle);
                            break;
                        case ArcadeDifficulty.HARD:
                            shootingAngle += shootingDeltaAngle * Time.deltaTime;
                            canon.transform.eulerAngles = new Vector3(0, 0, shootingAngle + 90);
                            break;
                    }

                    // AutoAim returns zero when it has no shot, so a shot needs both a nonzero
                    // direction and an expired attack timer.
                    Vector3 attack = AutoAim();
                    attackTimer.Update(Time.deltaTime);

                    if (attack != Vector3.zero && attackTimer.Over())
                    {
                        Shoot(attack);
                    }

                    shootTimer.Update(Time.deltaTime);
                    if (shootTimer.Over())
                    {
                        m_CanonAnim.loop = true;
                        m_CanonAnim.AnimationName = "idle";
                    }

                    break;
                // RECOIL pushes the body along hitDirection at up to 3 units per second, scaled
                // down by MathFunc.Grow of the recoil timer. The sprite turns 720 degrees per
                // second until the timer ends and the target explodes with sound.
                case TargetState.RECOIL:
                    m_Body.velocity = hitDirection * 3f * (1 - MathFunc.Grow(recoilTimer.Current(), 1));
                    transform.eulerAngles += Vector3.forward * 360 * 2 * Time.deltaTime;
                    recoilTimer.Update(Time.deltaTime);
                    if (recoilTimer.Over())
                    {
                        Explode(true);
                    }
                    break;
                case TargetState.EXPLODE:
                    break;
            }
        }

        /// <summary>
        /// Limit checks run before Move so a target that left the area explodes without being
        /// pushed again. Each box edge is taken as position + offset ± half the size along one axis.
        /// </summary>
        private void FixedUpdate()
        {
            // Check if the target is outside the screen

            bool outOfLimits = false;
            // Example for the top edge: a box at y 5 with offset y 0.5 and size y 2 gives 5 + 0.5
            // + 1 = 6.5, and any y above that counts as out.
            float limitPosition = 0;

            // Top
            limitPosition = gameManager.gameLimitBoxes[2].transform.position.y + gameManager.gameLimitBoxes[2].offset.y + gameManager.gameLimitBoxes[2].size.y / 2f;
            if (transform.position.y > limitPosition)
                outOfLimits = true;

            // Bottom
            limitPosition = gameManager.gameLimitBoxes[3].transform.position.y + gameManager.gameLimitBoxes[3].offset.y - gameManager.gameLimitBoxes[3].size.y / 2f;
            if (transform.position.y < limitPosition)
                outOfLimits = true;

            // Left
            limitPosition = gameManager.gameLimitBoxes[0].transform.position.x + gameManager.gameLimitBoxes[0].offset.x - gameManager.gameLimitBoxes[0].size.x / 2f;
            if (transform.position.x < limitPosition)
                outOfLimits = true;

            // Right
            limitPosition = gameManager.gameLimitBoxes[1].transform.position.x + gameManager.gameLimitBoxes[1].offset.x + gameManager.gameLimitBoxes[1].size.x / 2f;
            if (transform.position.x > limitPosition)
                outOfLimits = true;

            if (outOfLimits)
                Explode(false);

            Move();
        }

        /// <summary>
        /// Steers toward the player with a force that would reach the target velocity in one
        /// physics step, capped at capForce.
        /// </summary>
        protected virtual void Move()
        {
            if (m_Body != null)
            {
                // Example: mass 1, fixed step 0.02 and zero velocity give a desired velocity of
                // length 2. That needs a force of 2 / 0.02 = 100, which is cut to 5, so the target
                // speeds up gradually instead of snapping onto its course.
                Vector2 toTarget = (targetPlayer.transform.position - this.transform.position).normalized * speed;
                Vector2 deltaSpeed = toTarget - m_Body.velocity;

                Vector2 force = (m_Body.mass * deltaSpeed) / Time.fixedDeltaTime;

                if (force.magnitude > capForce)
                {
                    force = force.normalized * capForce;
                }

                m_Body.AddForce(force);
            }
        }

        protected virtual void InitLaserPrep()
        {
        }

        protected virtual void InitLaserShoot()
        {
        }

        /// <summary>
        /// Plays the punch or laser sound for those two modes, then turns the cannon toward the aim
        /// direction. It spawns a bullet of the current gun tagged with this target's team, plays
        /// that gun's shot sound and starts the shoot animation.
        /// </summary>
        protected virtual void Shoot(Vector3 attack)
        {
            switch (currentGunMode)
            {
                case GunMode.ScatterGun:
                    SoundManager.PlayOneShot(sentiPunchEvent, transform.position);
                    break;
                case GunMode.LaserCanon:
                    SoundManager.PlayOneShot(sentiLaserEvent, transform.position);
                    break;
            }

            Vector3 dir = attack;
            // Acos of x over the 2D length gives the angle to the x axis between 0 and 180
            // degrees. For a direction that points downward, the sign is flipped.
            float rot_z = Mathf.Acos(dir.x * 1 / Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y)) / Mathf.PI * 180;
            rot_z = rot_z % 180;

            if (dir.y < 0)
            {
                rot_z = -rot_z;
            }

            canon.transform.eulerAngles = new Vector3(0, 0, rot_z);

            GameObject wata = GameObject.Instantiate(bullets[(int)currentGunMode]);
            var wataClass = wata.GetComponent<Wata>();
            // The bullet goes on the "Water" + team layer. OnTriggerEnter2D skips that layer, so
            // the target's own shots never hit it.
            wataClass.layer = "Water" + teamNumber;
            wataClass.isLevelGimmick = true;
            wataClass.originPlayerNumber = playerNumber;
            wataClass.playerNumber = playerNumber;
            wataClass.teamNumber = teamNumber;
            wataClass.isSenti = true;
            wataClass.initAngle = rot_z;

            // Bullets from this gun fly straight, because their gravity is turned off.
            if (currentGunMode == GunMode.DoubleGun)
            {
                wata.GetComponent<Rigidbody2D>().gravityScale = 0;
            }

            wata.transform.position = canon.transform.position;

            // Resetting here starts the wait before the next shot; Update checks the timer before
            // it calls Shoot.
            attackTimer.Reset();

            switch (currentGunMode)
            {
                case GunMode.NormalGun:
                case GunMode.HomingGun:
                    SoundManager.PlayOneShot(sentiShootEvent, transform.position);
                    break;
                case GunMode.DoubleGun:
                    SoundManager.PlayOneShot(sentiDoubleGunEvent, transform.position);
                    break;
                case GunMode.BubbleGun:
                    SoundManager.PlayOneShot(sentiBubbleEvent, transform.position);
                    break;
                case GunMode.WaterBombGun:
                    SoundManager.PlayOneShot(sentiWaterBombEvent, transform.position);
                    break;
                case GunMode.MegaGun:
                    SoundManager.PlayOneShot(sentiMegaGunEvent, transform.position);
                    break;
            }

            // The shoot animation plays once. When shootTimer runs out, Update switches back to
            // the looping idle animation.
            shootTimer.Reset();
            m_CanonAnim.loop = false;
            m_CanonAnim.AnimationName = "shoot";
            m_CanonAnim.ResetAnimation(true);
        }

        /// <summary>
        /// On easy and hard the direction follows the spinning shootingAngle, so it is never zero
        /// and a shot fires whenever the attack timer allows. On normal it works out a ballistic
        /// shot at player one, or returns zero when there is none.
        /// </summary>
        protected virtual Vector3 AutoAim()
        {
            switch (gameManager.arcadeManager.difficulty)
            {
                case ArcadeDifficulty.EASY:
                case ArcadeDifficulty.HARD:
                    return new Vector2(Mathf.Cos(shootingAngle / 180 * Mathf.PI), Mathf.Sin(shootingAngle / 180 * Mathf.PI));
                case ArcadeDifficulty.NORMAL:
                    {
                        // Assumes water leaves at 20 units per second under 80% of standard
                        // gravity, which gives 7.848.
                        float waterSpeed = 20.0f;
                        float gravity = 9.81f;
                        gravity *= 0.8f;

                        float distance = -1;

                        Vector3 toPlayer = Vector3.zero;
                        Vector3 position = canon.transform.position;

                        GameObject targetedPlayer = null;
                        GameObject targetedPlayerRef = gameManager.players[0];

                        if (targetedPlayerRef == null || targetedPlayerRef.GetComponent<PlayerCharacter>() == null)
                        {
                            return Vector2.zero;
                        }

                        Vector3 toCurrentTargetedPlayer = targetedPlayerRef.transform.position - position;

                        // Target nearest player
                        if (targetedPlayerRef.GetComponent<PlayerCharacter>() != null && targetedPlayerRef.GetComponent<PlayerCharacter>().enabled && toCurrentTargetedPlayer.magnitude < 9.6f)
                        {
                            if (distance < 0 || toCurrentTargetedPlayer.magnitude < distance)
                            {
                                targetedPlayer = targetedPlayerRef;
                                distance = toCurrentTargetedPlayer.magnitude;
                                toPlayer = toCurrentTargetedPlayer;
                            }
                        }

                        if (targetedPlayer != null)
                        {
                            Vector3 direction = Vector3.zero;
                            // Flight time is estimated as straight-line distance over muzzle
                            // speed; for example, 5 units gives 0.25 s.
                            float time = distance / waterSpeed;
                            Vector2 playerCurrentVelocity = Vector3.zero;

                            if (targetedPlayer.GetComponent<Rigidbody2D>() == null)
                            {
                                return Vector3.zero;
                            }

                            playerCurrentVelocity = targetedPlayer.GetComponent<Rigidbody2D>().velocity;

                            float angle = 0;

                            // The launch angle comes from solving dy = v t sin(a) - g t²/2, which
                            // gives sin(a) = (dy + g t²/2) / (v t). Example: dy 1 and t 0.25 give
                            // (1 + 0.245) / 5 ≈ 0.249, so a ≈ 14.4 degrees.
                            if (playerCurrentVelocity.magnitude < 1)
                            {
                                angle = Mathf.Asin((targetedPlayer.transform.position.y - position.y + 0.5f * gravity * Mathf.Pow(time, 2)) / (waterSpeed * time)) / Mathf.PI * 180;
                                // When the sine is outside -1 to 1, Asin gives NaN. Every
                                // comparison with NaN is false, so the else branch returns zero
                                // and no shot is fired.
                                if (angle < 360 && angle > -360)
                                {
                                }
                                else
                                {
                                    return Vector3.zero;
                                }
                            }
                            else
                            {
                                // A player moving at 1 unit per second or more is led by aiming at
                                // the height it will reach after the flight time.
                                angle = Mathf.Asin((targetedPlayer.transform.position.y + playerCurrentVelocity.y * time - position.y + 0.5f * gravity * Mathf.Pow(time, 2)) / (waterSpeed * time)) / Mathf.PI * 180;
                                if (angle < 360 && angle > -360)
                                {
                                }
                                else
                                {
                                    return Vector3.zero;
                                }
                            }
                            direction = new Vector3(Mathf.Cos(angle * Mathf.PI / 180), Mathf.Sin(angle * Mathf.PI / 180));
                            // The angle is worked out for a shot to the right; when the player is
                            // to the left, x is mirrored.
                            if ((targetedPlayer.transform.position.x - position.x) < 0)
                            {
                                direction = new Vector3(-direction.x, direction.y);
                            }

                            return direction.normalized;
                        }
                    }
                    break;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Explode runs only once, because a target already in EXPLODE returns at once. It counts
        /// the kill, stops the target from taking part in the game and then removes it.
        /// </summary>
        public void Explode(bool withSound = true)
        {
            if (state == TargetState.EXPLODE)
                return;

            if (withSound)
            {
                SoundManager.PlayOneShot(sentiExplodeEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.RANDOM);
            }

            // The kill is counted before the manager's target list drops this target.
            ArcadeManager.instance.targetCount++;
            state = TargetState.EXPLODE;
            m_BaseAnim.loop = false;
            m_BaseAnim.AnimationName = "explode";
            m_CanonAnim.gameObject.SetActive(false);
            gameManager.currentTargets.Remove(this);
            // Removing the body and collider stops further physics and triggers during the
            // explosion animation.
            Destroy(m_Body);
            Destroy(this.GetComponent<CircleCollider2D>());

            // Destroying this component stops Update and FixedUpdate. Because Destroy is deferred
            // to the end of the frame, the lines below still run.
            Destroy(this);
            if (withSound)
            {
                // With sound, the object lives on for the length of the explode animation; without
                // it, the object disappears at the end of the frame.
                Destroy(gameObject, m_BaseAnim.GetAnimDuration("explode"));
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// A punch contact is a non-Wata object named "Contact". Its Arm is three parents up, and
        /// the PlayerCharacter is that Arm's parent.
        /// </summary>
        private void ManagePunchCollision(GameObject collidingObject)
        {
            if (collidingObject.GetComponent<Wata>() == null)
            {
                GameObject other = collidingObject;
                if (other.name.Contains("Contact"))
                {
                    Arm otherArm = other.transform.parent.parent.parent.GetComponent<Arm>();
                    PlayerCharacter otherPlayerCharacter = otherArm.transform.parent.GetComponent<PlayerCharacter>();
                    // A contact whose player number and team both match this target's own is
                    // ignored.
                    if (this.playerNumber == otherPlayerCharacter.playerNumber && this.teamNumber == otherPlayerCharacter.teamNumber)
                    {
                        return;
                    }
                    state = TargetState.RECOIL;
                    // Points from the target toward the punching player.
                    hitDirection = (otherPlayerCharacter.transform.position - transform.position).normalized;
                }
            }
        }

        /// <summary>
        /// A water hit from a player updates that player's stats through the manager. It can make
        /// that player's SuperManager fire the same gun and puts the target into recoil along the
        /// bullet's path.
        /// </summary>
        private void ManageWataCollision(GameObject collidingObject)
        {
            Wata currentHitWata = collidingObject.GetComponent<Wata>();
            if (currentHitWata == null)
                return;

            if (currentHitWata.originPlayerNumber != PlayerNumber.NONE)
            {
                if (gameManager != null)
                {
                    // Player numbers are turned into array positions by subtracting one.
                    gameManager.UpdateWataStat(currentHitWata.originPlayerNumber - 1, false, false, true);
                    if (gameManager.players[(int)currentHitWata.originPlayerNumber - 1] != null
                        && gameManager.players[(int)currentHitWata.originPlayerNumber - 1].GetComponent<SuperManager>() != null
                        && currentHitWata.originPlayerNumber != this.playerNumber
                        && !gameManager.players[(int)currentHitWata.originPlayerNumber - 1].GetComponent<SuperManager>().superMode)
                    {
                        gameManager.players[(int)currentHitWata.originPlayerNumber - 1].GetComponent<SuperManager>().Shoot(currentHitWata.playerGunMode);
                    }
                }

                state = TargetState.RECOIL;
                // Uses the bullet's current velocity when it has a rigidbody, otherwise the angle
                // it was fired at.
                if (currentHitWata.m_Rigidbody2D != null)
                {
                    hitDirection = currentHitWata.m_Rigidbody2D.velocity.normalized;
                }
                else
                {
                    hitDirection = new Vector3(
                        Mathf.Cos(currentHitWata.initAngle / 180 * Mathf.PI),
                        Mathf.Sin(currentHitWata.initAngle / 180 * Mathf.PI),
                        0
                    );
                }
                // MegaGun bullets are not finished on hit and keep going; every other gun's bullet
                // ends here.
                if (currentHitWata.playerGunMode != GunMode.MegaGun)
                {
                    currentHitWata.Finish();
                }
            }
        }

        /// <summary>
        /// A laser hit is a non-Wata object not named "Contact", three parents below an object
        /// whose name contains "LaserCanon". Its team comes from a MechanicaSentiGun when that gun
        /// sits under "Canon", otherwise from a PlayerCharacter three levels above the gun.
        /// </summary>
        private void ManageLaserCanonCollision(GameObject collidingObject)
        {
            if (collidingObject.GetComponent<Wata>() == null)
            {
                GameObject other = collidingObject;
                if (other.name.Contains("Contact") == false)
                {
                    if (other.transform.parent != null)
                    {
                        GameObject otherGun = other.transform.parent.parent.parent.gameObject;
                        if (otherGun.name.Contains("LaserCanon"))
                        {
                            int otherTeamNumber = -1;

                            if (otherGun.transform.parent.name == "Canon")
                            {
                                otherTeamNumber = otherGun.transform.parent.parent.GetComponent<MechanicaSentiGun>().super.m_TeamNumber;
                            }
                            else
                            {
                                otherTeamNumber = otherGun.transform.parent.parent.parent.GetComponent<PlayerCharacter>().teamNumber;
                            }

                            if (otherTeamNumber == this.teamNumber)
                            {
                                return;
                            }
                            if (Debug.isDebugBuild)
                            {
                                Debug.Log("HIT BY LASER");
                            }
                            Explode(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Several checks can match the same object, and each can call Explode. Repeat calls do
        /// nothing, because of the EXPLODE guard.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {
            GameObject go = collision.gameObject;
            if (LayerMask.LayerToName(go.layer).Contains("Water"))
            {
                // Water layers run the three handlers only when the layer is not this team's own
                // or the plain "Water" layer and the name has no "Bubble". Each handler then
                // checks for its own kind of object.
                if (go.layer != LayerMask.NameToLayer("Water" + teamNumber) && go.layer != LayerMask.NameToLayer("Water") && !go.name.Contains("Bubble"))
                {
                    ManageLaserCanonCollision(go);
                    ManagePunchCollision(go);
                    ManageWataCollision(go);
                }
            }

            if (null != go.GetComponent<BubbleWata>())
            {
                Explode(true);
            }

            if (go.layer == LayerMask.NameToLayer("GameLimit"))
            {
                // GameLimit contact explodes the target silently only after 2 seconds of MOVING,
                // and never in the MECHANICA_CORRIDOR arena.
                if (timer > 2)
                {
                    if (gameManager.arcadeManager.arcadeIndex != ArcadeIndex.MECHANICA_CORRIDOR)
                    {
                        Explode(false);
                    }
                }
            }

            //Super catch
            if (null != go.GetComponent<SuperCollision>())
            {
                Explode(true);
            }

            //Stomp
            if (null != go.GetComponent<Foot>())
            {
                // A stomp counts only while the player is dashing. It throws the target into
                // recoil along the player's velocity and clears the player's vertical speed so the
                // player bounces off.
                Foot currentHitFoot = go.GetComponent<Foot>();
                var otherPlayer = currentHitFoot.m_Player;
                if (otherPlayer.dashing == true)
                {
                    // When the slow-dash timer is still running, it is forced over and the
                    // bounce-dash timer is restarted.
                    if (!otherPlayer.slowDashTimer.Over())
                    {
                        otherPlayer.slowDashTimer.time = -1;
                        otherPlayer.bounceDashTimer.Reset();
                    }

                    otherPlayer.StompFX();

                    hitDirection = ((Vector3)otherPlayer.m_PlayerPhysics.GetVelocity()).normalized;
                    state = TargetState.RECOIL;
                    gameManager.StompTarget();
                    otherPlayer.m_PlayerPhysics.SetVelocity(new Vector2(otherPlayer.m_PlayerPhysics.GetVelocity().x, 0), BasePlayerPhysics.VelocityChangeType.SetY);
                    otherPlayer.recoilTimer.Reset();
                    // Taken after the vertical speed is cleared, so the recoil direction is the
                    // reverse of the player's horizontal motion only.
                    otherPlayer.recoilDirection = -otherPlayer.m_PlayerPhysics.GetVelocity().normalized;

                    if (otherPlayer.GetComponent<PlayerAchievement>() != null)
                    {
                        otherPlayer.GetComponent<PlayerAchievement>().currentStompNumber += 1;
                    }
                }
            }
        }
    }
}
