/*
 * Drives a player's arm and the gun it holds through Spine animations. The owner sets angle and
 * calls Fire, ManageLaserCanon, Reload and ChangeGun, and Update turns the shared timers into
 * animation changes. The arm goes from idle to deploy, shoot, put away and back to idle, or from
 * put away to reload and then idle while reloading. armShootTimer's period is set to the length of
 * each step's animation, so Update knows when to move on. The gun plays its shoot animation while
 * shootGunTimer runs and returns to idle afterwards, and the laser canon adds a prep, fire and
 * close-down cycle around a spawned water beam.
 */
using UnityEngine;
using Spine.Unity;
using Rewired;
using FMODUnity;

namespace Splash
{
    public class Arm : MonoBehaviour
    {
        /// <summary>
        /// Phases of the spawned water beam's animation while the laser canon is in LaserMode.FIRE,
        /// stepped in order by ManageLaserCanon.
        /// </summary>
        public enum LaserFireMode
        {
            SHOOTING_BEGIN,
            SHOOTING,
            SHOOTING_END
        }

        /// <summary>
        /// Z rotation in degrees that Update applies to the arm each frame; Attack2Angle gives a
        /// value in the same form.
        /// </summary>
        public float angle;

        /// <summary>
        /// Gun prefabs indexed by the integer value of GunMode, so the array order has to match the
        /// enum order.
        /// </summary>
        public GameObject[] guns;
        public GameObject gun;
        public GunMode gunMode;
        /// <summary>
        /// True once Update has switched the gun to its idle animation; it stops Update from
        /// setting the same animation every frame.
        /// </summary>
        public bool wasAnimIdle = false;
        /// <summary>
        /// Does the same job as wasAnimIdle, but for the arm skeleton rather than the gun.
        /// </summary>
        private bool wasArmIdle = false;
        public bool reloading = false;

        public LaserMode laserMode;
        private LaserFireMode laserFireMode;
        public GameObject laser;
        [SerializeField]
        GameObject laserWataPrefab = null;
        GameObject laserWata = null;
        SkeletonAnimation laserWataAnim = null;
        /// <summary>
        /// Set by Fire when it deploys the arm. If true, Update plays the shoot animation in a loop
        /// for targetTimer seconds once the deploy is done, instead of once.
        /// </summary>
        bool target = false;
        float targetTimer = 0;

        Chronometer shootGunTimer = new Chronometer(0.1f, 0.1f);
        Chronometer armShootTimer = new Chronometer(-1, 1);

        /// <summary>
        /// Local offset of a new gun under the arm skeleton, applied in ChangeGun.
        /// </summary>
        Vector3 gunPosition = new Vector3(-0.09f, -0.4f, 0);
        /// <summary>
        /// Arm angle recorded at the last ScatterGun shot in Fire.
        /// </summary>
        public float punchGunAngle;
        public Chronometer contactShotGunTimer = new Chronometer(-1, 0.15f);
        public Chronometer contactIceyGunTimer = new Chronometer(-1, 0.1f);

        Chronometer m_LaserTimer = new Chronometer(1.5f, 1.5f);
        Chronometer m_CannonTimer = new Chronometer(0.75f, 0.75f);
        /// <summary>
        /// Runs after a close-down, and ManageLaserCanon won't start a new prep until it is over.
        /// </summary>
        Chronometer m_CloseDownTimer = new Chronometer(-1f, 0.333f);
        public Chronometer m_ReloadTimer = new Chronometer(-1, 1.033f);
		/// <summary>
		/// Length of the arm's deploy animation, set in Start, so the arm moves to shoot once the
		/// deploy has played.
		/// </summary>
		float deployPeriod;
		/// <summary>
		/// Length of the arm's shoot animation, and the default armShootTimer period after a shot.
		/// </summary>
		float armShootPeriod;
		/// <summary>
		/// Length of the current gun's shoot animation, read in ChangeGun and used by Fire as
		/// shootGunTimer's period.
		/// </summary>
		float gunShootPeriod;
        float shootingBeginPeriod = 1.0f;
        float shootingEndPeriod = 1.0f;

        public SkeletonAnimation m_ArmAnim;

        private void Start()
        {
            setupGun();
            m_ArmAnim = transform.GetChild(0).GetComponent<SkeletonAnimation>();
            // A reload plays put away first and then reload, so the reload timer covers both
            // animation lengths.
            m_ReloadTimer.period = m_ArmAnim.GetAnimDuration("reload") + m_ArmAnim.skeletonDataAsset.GetSkeletonData(true).FindAnimation("put away").duration;
            armShootPeriod = m_ArmAnim.GetAnimDuration("shoot");
            deployPeriod = m_ArmAnim.GetAnimDuration("deploy");
		}

        /// <summary>
        /// Cancels a laser charge that has not fired yet. It plays the gun's closing-down animation
        /// and hides the aiming laser, and does nothing in any other laser mode.
        /// </summary>
        public void stopLaserPrep()
        {
            if (laserMode == LaserMode.PREP)
            {
                m_CloseDownTimer.Reset();
                laserMode = LaserMode.IDLE;
                gun.GetComponent<SkeletonAnimation>().loop = false;
                gun.GetComponent<SkeletonAnimation>().AnimationName = "closingdown";
                laser.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// State machine for the laser canon, called every frame with the aim input. IDLE waits out
        /// the close-down and starts a charge on any non-zero attack. PREP keeps charging while the
        /// input is held, and cancels if it is released. FIRE shoots until m_CannonTimer is over
        /// and then switches to OVER, which has no case here and so stays inert until ChangeGun
        /// replaces the gun.
        /// </summary>
        public void ManageLaserCanon(Vector3 attack, PlayerNumber playerNumber, int teamNumber)
        {
            switch (laserMode)
            {
                case LaserMode.IDLE:
                    if (!m_CloseDownTimer.Over())
                    {
                        m_CloseDownTimer.Update(Time.deltaTime);
                    }
                    else if (attack != Vector3.zero)
                    {
                        // target is true and the timer is 1.5, the same number as m_LaserTimer's
                        // period, so a deploying arm then loops its shoot animation for that time.
                        Fire(true, 1.5f);
                        laserMode = LaserMode.PREP;
                        m_LaserTimer.Reset();
                        gun.GetComponent<SkeletonAnimation>().loop = false;
                        gun.GetComponent<SkeletonAnimation>().AnimationName = "laserprep";
                        laser.SetActive(true);
                    }
                    break;
                case LaserMode.PREP:
                    if (attack != Vector3.zero)
                    {
                        m_LaserTimer.Update(Time.deltaTime);
                        if (m_LaserTimer.Over())
                        {
                            Fire();
                            laserMode = LaserMode.FIRE;
                            laserFireMode = LaserFireMode.SHOOTING_BEGIN;
                            m_CannonTimer.Reset();
                            gun.GetComponent<SkeletonAnimation>().loop = true;
                            gun.GetComponent<SkeletonAnimation>().AnimationName = "shoot";
                            laser.gameObject.SetActive(false);
                            transform.parent.GetComponentInChildren<PlayerSoundManager>().PlaySound(PlayerSoundManager.PlayerSound.LASERGUN, false);

                            // The beam is spawned fresh for each shot and destroyed when
                            // m_CannonTimer ends.
                            laserWata = GameObject.Instantiate(laserWataPrefab);
                            laserWata.SetActiveRecursive(true);
                            laserWataAnim = laserWata.GetComponent<SkeletonAnimation>();
                            laserWataAnim.AnimationName = "shooting_begin";
                            // These durations decide when the FIRE case switches the beam to its
                            // mid and end animations.
                            shootingBeginPeriod = laserWataAnim.GetAnimDuration("shooting_begin");
                            shootingEndPeriod = laserWataAnim.GetAnimDuration("shooting_end");
                            // The beam goes on the "Water" layer of the firing team, so its
                            // collisions are sorted by team.
                            laserWata.gameObject.SetLayerRecursively(LayerMask.NameToLayer("Water" + teamNumber));

                            laserWata.transform.localScale = Vector3.one * 3;
                            laserWata.transform.parent = gun.transform.parent;
                            // Assigning transform.parent keeps the world scale, which changes the
                            // local scale. Setting it again afterwards makes it 3 under the new
                            // parent.
                            laserWata.transform.localScale = Vector3.one * 3;
                            laserWata.transform.localPosition = Vector3.zero;
                            // The BoneFollower keeps the beam at the gun's BN_laser bone while the
                            // gun moves, but not rotating with it; the fixed 180° local rotation
                            // sets its direction instead.
                            BoneFollower bf = laserWata.AddComponent<BoneFollower>();
                            bf.followBoneRotation = false;
                            bf.skeletonRenderer = gun.GetComponent<SkeletonRenderer>();
                            bf.boneName = "BN_laser";
                            laserWata.transform.localEulerAngles = new Vector3(0, 0, 180);
                        }
                    }
                    else
                    {
                        m_CloseDownTimer.Reset();
                        laserMode = LaserMode.IDLE;
                        gun.GetComponent<SkeletonAnimation>().loop = false;
                        gun.GetComponent<SkeletonAnimation>().AnimationName = "closingdown";
                        laser.gameObject.SetActive(false);
                    }
                    break;
                case LaserMode.FIRE:
                    // Fire runs every frame during FIRE, which keeps the gun and arm in their
                    // shoot state for the whole beam.
                    Fire();
                    switch (laserFireMode)
                    {
                        case LaserFireMode.SHOOTING_BEGIN:
                            // Example: with a 0.5 s shooting_begin and a 0.3 s shooting_end, the
                            // beam switches to mid after 0.5 s of firing. It plays the end
                            // animation once 0.3 s or less remain.
                            if (m_CannonTimer.CurrentTime() > shootingBeginPeriod)
                            {
                                laserWataAnim.AnimationName = "shooting_mid";
                                laserFireMode = LaserFireMode.SHOOTING;
                            }
                            break;
                        case LaserFireMode.SHOOTING:
                            if (m_CannonTimer.Remain() < shootingEndPeriod)
                            {
                                laserWataAnim.AnimationName = "shooting_end";
                                laserFireMode = LaserFireMode.SHOOTING_END;
                            }
                            break;
                        case LaserFireMode.SHOOTING_END:
                            break;
                    }
                    // The timer advances after the phase checks, so the phases see the elapsed
                    // time from the previous frame.
                    m_CannonTimer.Update(Time.deltaTime);
                    if (m_CannonTimer.Over())
                    {
                        laserMode = LaserMode.OVER;
                        Object.Destroy(laserWata);
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes the gun as the first child of the arm skeleton, which is the arm's first child.
        /// </summary>
        public void setupGun()
        {
            gun = transform.GetChild(0).GetChild(0).gameObject;
        }

        /// <summary>
        /// Adds playerNumber × 10 to the sorting order of both gun and arm, so player 2's sprites
        /// get +20 and draw over player 1's. Each call adds the offset again.
        /// </summary>
        public void setLayer(int playerNumber)
        {
            setupGun();
            MeshRenderer mr = gun.GetComponent<MeshRenderer>();
            mr.sortingOrder += playerNumber * 10;
            MeshRenderer mr2 = transform.GetChild(0).GetComponent<MeshRenderer>();
            mr2.sortingOrder += playerNumber * 10;
        }

        void Update()
        {
            // Applied before the idle check below, so zeroing angle there only shows on the next
            // frame.
            transform.eulerAngles = new Vector3(0, 0, angle);

            contactShotGunTimer.Update(Time.deltaTime);
            // The scatter hitbox that Fire switches on stays active only until contactShotGunTimer
            // runs out.
            if (contactShotGunTimer.Over() && gunMode == GunMode.ScatterGun)
            {
                gun.transform.GetChild(0).gameObject.SetActive(false);
            }
            // When the ice contact window ends, this disables the cone's collider and stops each
            // particle system under it.
            contactIceyGunTimer.Update(Time.deltaTime);
            if (contactIceyGunTimer.Over() && gunMode == GunMode.IceyGun)
            {
                gun.transform.GetChild(0).GetComponent<PolygonCollider2D>().enabled = false;
                foreach (Transform trans in gun.transform.GetChild(0))
                {
                    ParticleSystem ps = trans.GetComponent<ParticleSystem>();
                    if (ps.isPlaying)
                        ps.Stop();
                }
            }


            if (m_ArmAnim.AnimationName == "idle") angle = 0;

            // Gun animation: idle once the shot timer is over, shoot again when a new Fire
            // restarts it. The laser canon is only changed here while in LaserMode.IDLE, so it
            // keeps its prep, fire and close-down animations.
            if (shootGunTimer.Over() && !wasAnimIdle && !reloading) {
                if (laserMode == LaserMode.IDLE)
                {
                    gun.GetComponent<SkeletonAnimation>().loop = true;
                    gun.GetComponent<SkeletonAnimation>().AnimationName = "idle";
                }
                wasAnimIdle = true;
            }
            else if (!shootGunTimer.Over() && wasAnimIdle)
            {
                if (laserMode == LaserMode.IDLE)
                {
                    gun.GetComponent<SkeletonAnimation>().loop = false;
                    gun.GetComponent<SkeletonAnimation>().AnimationName = "shoot";
                }
                wasAnimIdle = false;
            }

            // Deploy finished: start the shoot animation, either looped for targetTimer when Fire
            // asked for it, or once for armShootPeriod.
            if (armShootTimer.Over() && !wasArmIdle && m_ArmAnim.AnimationName == "deploy")
            {
                if (target)
                {
                    armShootTimer.period = targetTimer;
                    target = false;
                    m_ArmAnim.loop = true;
                }
                else
                {
                    armShootTimer.period = armShootPeriod;
                    m_ArmAnim.loop = false;
                }
                m_ArmAnim.AnimationName = "shoot";
                m_ArmAnim.ResetAnimation();
                armShootTimer.Reset();

                wasArmIdle = false;
            }
            else if ((armShootTimer.Over() && !wasArmIdle && m_ArmAnim.AnimationName == "shoot") || (m_ArmAnim.AnimationName == "shoot" && reloading))
            {
                m_ArmAnim.loop = false;
                m_ArmAnim.AnimationName = "put away";
                m_ArmAnim.ResetAnimation();
                armShootTimer.period = m_ArmAnim.skeletonDataAsset.GetSkeletonData(false).FindAnimation("put away").duration;
                armShootTimer.Reset();

                wasArmIdle = false;
            }
            else if ((armShootTimer.Over() && !wasArmIdle && m_ArmAnim.AnimationName == "put away" && !reloading) || (m_ReloadTimer.Over() && m_ArmAnim.AnimationName == "reload"))
            {
                m_ArmAnim.loop = true;
                m_ArmAnim.AnimationName = "idle";
                reloading = false;

                wasArmIdle = true;
            }
            else if (armShootTimer.Over() && !wasArmIdle && m_ArmAnim.AnimationName == "put away" && reloading)
            {
                m_ArmAnim.loop = false;
                m_ArmAnim.AnimationName = "reload";
            }
            else if (!armShootTimer.Over() && wasArmIdle)
            {
                m_ArmAnim.loop = false;
                m_ArmAnim.AnimationName = "deploy";

                wasArmIdle = false;
            }

            // The timers advance after the checks, so a timer that Fire reset this frame is still
            // seen as fresh here.
            shootGunTimer.Update(Time.deltaTime);
            armShootTimer.Update(Time.deltaTime);
            m_ReloadTimer.Update(Time.deltaTime);
        }

        /// <summary>
        /// Replaces the held gun. A laser that is firing blocks a switch to another laser canon, so
        /// the call is ignored. A switch to any other gun destroys the beam and marks the laser
        /// OVER. Reload and laser prep are cancelled before the old gun and laser are destroyed.
        /// </summary>
        public void ChangeGun(GunMode gunMode, PlayerNumber playerNumber, int teamNumber)
        {
            if (laserMode == LaserMode.FIRE)
            {
                if (gunMode != GunMode.LaserCanon)
                {
                    GameObject.Destroy(laserWata);
                    laserMode = LaserMode.OVER;
                }
                else
                    return;
            }

            reloading = false;
            m_ReloadTimer.time = -1;
            stopLaserPrep();
            GameObject.Destroy(laser);
            GameObject.Destroy(gun);
            gun = null;
            this.gunMode = gunMode;
            // The prefab is chosen by the enum's integer value, which is why the guns order
            // matters.
            gun = GameObject.Instantiate(guns[(int)gunMode]);
            gun.transform.parent = transform.GetChild(0);
            gun.transform.localPosition = gunPosition;
            MeshRenderer mr = gun.GetComponent<MeshRenderer>();
            mr.sortingOrder += (int)playerNumber * 10;
            // The gun is tied to the arm's "pistolgrip" bone, and only PunchGun follows that
            // bone's rotation as well.
            gun.GetComponent<BoneFollower>().skeletonRenderer = transform.GetChild(0).GetComponent<SkeletonRenderer>();
            gun.GetComponent<BoneFollower>().boneName = "pistolgrip";
			gunShootPeriod = gun.GetComponent<SkeletonAnimation>().GetAnimDuration("shoot");

            if (gunMode != GunMode.PunchGun)
                gun.GetComponent<BoneFollower>().followBoneRotation = false;
            if (gunMode == GunMode.WaterBombGun)
            {
                gun.transform.localScale = new Vector3(1.2f, 1.2f, 1);
            }
            else
                gun.transform.localScale = Vector3.one;

            if (gunMode == GunMode.LaserCanon)
            {
                // The gun's first child is the aiming laser. It is moved up to the arm skeleton,
                // and its scale is set again after reparenting for the same reason as the beam's.
                laser = gun.transform.GetChild(0).gameObject;
                laser.transform.localScale = Vector3.one * 3;
                laser.transform.parent = gun.transform.parent;
                laser.transform.localEulerAngles = new Vector3(0, 0, -90);
                laser.transform.localScale = Vector3.one * 3;
                laserMode = LaserMode.IDLE;
            }

            gun.transform.localEulerAngles = Vector3.zero;
            if (gunMode == GunMode.WaterCanon)
            {
                gun.transform.localEulerAngles = new Vector3(0, 0, -10);
            }
            if (gunMode == GunMode.ScatterGun)
            {
                contactShotGunTimer.Reset();
                // The scatter hitbox takes its team's Water layer.
                gun.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Water" + teamNumber);
            }

        }
        /// <summary>
        /// Triggers one shot, and does nothing without a gun that has a SkeletonAnimation. It sets
        /// shootGunTimer for the gun animation and moves the arm on: deploy if it was idle, or
        /// restart shoot if it was shooting, putting away, or done reloading. An arm that is
        /// deploying or still reloading is left alone.
        /// </summary>
        public void Fire(bool target = false, float timer = 0)
        {
            if (gun != null && gun.GetComponent<SkeletonAnimation>() != null)
            {
                if (gunMode == GunMode.ScatterGun)
                {
                    gun.transform.GetChild(0).gameObject.SetActive(true);
                    contactShotGunTimer.Reset();
                    punchGunAngle = angle;
                }
                float shootPeriod = 0;
                if (gunMode == GunMode.IceyGun)
                {
                    gun.transform.GetChild(0).gameObject.SetActive(true);
                    gun.transform.GetChild(0).GetComponent<PolygonCollider2D>().enabled = true;
                    foreach (Transform trans in gun.transform.GetChild(0))
                    {
                        ParticleSystem ps = trans.GetComponent<ParticleSystem>();
                        if (ps.isStopped)
                            ps.Play();
                    }
                    // The ice gun is fired every frame while held, so its shoot animation restarts
                    // only if it isn't already playing.
                    if (gun.GetComponent<SkeletonAnimation>().AnimationName != "shoot")
                    {
                        gun.GetComponent<SkeletonAnimation>().loop = false;
                        gun.GetComponent<SkeletonAnimation>().AnimationName = "shoot";
                        gun.GetComponent<SkeletonAnimation>().ResetAnimation();
                    }
                    contactIceyGunTimer.Reset();
                    // For the ice gun, the gun stays in shoot for the contact window, not the
                    // animation length.
                    shootGunTimer.period = contactIceyGunTimer.period;
                }
                else
                {
					shootPeriod = gunShootPeriod;
                    gun.GetComponent<SkeletonAnimation>().loop = false;
                    gun.GetComponent<SkeletonAnimation>().AnimationName = "shoot";
                    gun.GetComponent<SkeletonAnimation>().ResetAnimation();
                }

                if (m_ArmAnim.AnimationName == "idle") {
                    m_ArmAnim.loop = false;
                    m_ArmAnim.AnimationName = "deploy";

                    m_ArmAnim.ResetAnimation();

                    armShootTimer.period = deployPeriod;
                    armShootTimer.Reset();
                    // Stored for Update, which applies them once deploy has played for
                    // deployPeriod.
                    this.target = target;
                    this.targetTimer = timer;
                } else if (m_ArmAnim.AnimationName == "shoot" || m_ArmAnim.AnimationName == "put away" || (m_ArmAnim.AnimationName == "reload" && m_ReloadTimer.Over()))
                {
                    //Shoot until put away
                    if (!target)
                    {
                        m_ArmAnim.loop = false;
                        m_ArmAnim.AnimationName = "shoot";

                        m_ArmAnim.ResetAnimation();

                        armShootTimer.period = armShootPeriod;
                    }
                    else
                    {
                        m_ArmAnim.loop = true;
                        m_ArmAnim.AnimationName = "shoot";

                        m_ArmAnim.ResetAnimation();

                        armShootTimer.period = timer;
                    }
                    armShootTimer.Reset();
                }

                if (gunMode != GunMode.IceyGun)
                    shootGunTimer.period = shootPeriod;
                shootGunTimer.Reset();
            }
        }
        /// <summary>
        /// Gives the arm angle in degrees for an aim vector. acos(x/|v|) gives 0 to 180, and the
        /// sign follows y. Example: (1,-1) gives 45, then -45. When the owner is mirrored (negative
        /// scale X), the angle becomes -(180 − a), so (1,0) gives -180. A zero vector divides by
        /// zero and gives NaN.
        /// </summary>
        public static float Attack2Angle(Vector3 attack, float localScaleX)
        {
            float angle = Mathf.Acos(attack.x * 1 / Mathf.Sqrt(attack.x * attack.x + attack.y * attack.y)) / Mathf.PI * 180;
            if (localScaleX < 0)
            {
                angle = 180 - angle;
                angle = -angle;
            }
            if (attack.y < 0)
            {
                angle = -angle;
            }
            return angle;
        }
        /// <summary>
        /// Starts a reload. Update handles the arm part (put away, then reload) and clears
        /// reloading once m_ReloadTimer is over; the gun loops its reloading animation meanwhile.
        /// </summary>
        public void Reload()
        {
            m_ReloadTimer.Reset();
            reloading = true;
            gun.GetComponent<SkeletonAnimation>().loop = true;
            gun.GetComponent<SkeletonAnimation>().AnimationName = "reloading";
        }
    }
}
