/*
 * A sentry linked to a super picks one of nine weapons at random on Start and swaps its
 * placeholder canon for that weapon's Spine skeleton. It then circles a centre point that drifts
 * toward a randomly chosen enemy player. Start sets the attack period from the chosen weapon, plus
 * extra timers for the laser and scatter guns. FixedUpdate ticks those timers, picks a new target
 * when the current one is gone or respawning, and either runs the base update or the laser firing
 * sequence. Shoot branches by weapon: the scatter gun plays a punch, the laser fires once loading
 * ends, the watering can spawns three bullets and the rest spawn one.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Splash {
    public class MechanicaSentiGun : SentiGun {

        /// <summary>
        /// Weapon kinds in the same order as the serialized guns, bullets and shootingPeriod
        /// arrays; a value cast to int indexes all three.
        /// </summary>
        private enum Weapon {
            BASICGUN,
            DOUBLEGUN,
            MEGAGUN,
            WATERBOMB,
            BUBBLEGUN,
            SCATTERGUN,
            HOMINGGUN,
            LASERCANON,
            WATERINGCAN,

            /// <summary>
            /// Count of real weapons, used as the exclusive upper bound when Start picks one at
            /// random; it is not a weapon itself.
            /// </summary>
            LENGTH
        }


        // 0:Basic Gun, 1:Double Shot, 2:Mega Gun, 3:Bomb Gun, 4:Bubble Gun, 5:Scatter Gun, 6:Homing Gun, 7:Laser Canon, 8:Watering Can
        [SerializeField] private SkeletonAnimation[] guns = new SkeletonAnimation[9];
        /// <summary>
        /// Bullet prefab per weapon, indexed by Weapon; Shoot instantiates entries only for the
        /// watering can and the default branch, so the scatter gun and laser entries are not read
        /// here.
        /// </summary>
        [SerializeField] private GameObject[] bullets = new GameObject[9];
        /// <summary>
        /// Seconds between attacks per weapon; Start copies the chosen entry into
        /// attackTimer.period.
        /// </summary>
        [SerializeField] private float[] shootingPeriod = new float[9];
        private Weapon currentGun;

        /// <summary>
        /// Barrel heading in degrees that AutoAim advances on every call; it grows without bound
        /// but is only used through cos, sin and euler angles.
        /// </summary>
        private float gunAngle;

        /// <summary>
        /// Degrees per second AutoAim turns the barrel, picked in Start between 180 and 360, so a
        /// full turn takes 1 to 2 seconds.
        /// </summary>
        private float angularVelocity;

        /// <summary>
        /// Units per second the orbit centre moves toward targetPlayer in Move.
        /// </summary>
        private float sentiSpeed = 1.5f;

        /// <summary>
        /// Enemy the orbit centre drifts toward; null when GetRandomPlayer finds no one, in which
        /// case Move snaps the centre to the super.
        /// </summary>
        public PlayerCharacter targetPlayer;
        /// <summary>
        /// Point the sentry orbits; set to the super's position in Start and updated on every Move.
        /// </summary>
        private Vector3 centerPosition = Vector3.zero;

        protected override void Start() {
            period = Random.Range(1.5f, 2.5f);
            angularVelocity = Random.Range(180f, 360f);
            gunAngle = Random.Range(0f, 360f);
            // The int overload of Random.Range excludes its upper bound, so the result is 0 to 8,
            // one of the nine weapons.
            currentGun = (Weapon) Random.Range(0, (int) Weapon.LENGTH);

            // The chosen gun prefab is cloned and takes the place of the child named Canon.
            SkeletonAnimation g = Instantiate(guns[(int) currentGun]);
            // The BoneFollower is removed so the clone is not pinned to a bone and its position
            // can be set here.
            Destroy(g.GetComponent<BoneFollower>());
            // Parenting under the old Canon and zeroing localPosition puts the new gun exactly
            // where the old one sat, before it is reparented to the sentry.
            g.transform.parent = transform.Find("Canon");
            g.transform.localPosition = Vector3.zero;
            g.GetComponent<MeshRenderer>().sortingOrder = 5;
            // The old child is renamed before being destroyed because Destroy only takes effect at
            // the end of the frame; without the rename, transform.Find("Canon") could still return
            // the old object instead of the new gun.
            transform.Find("Canon").gameObject.name = "OldCanon";
            Destroy(transform.Find("OldCanon").gameObject);
            g.gameObject.name = "Canon";

            // Reparenting to the sentry keeps the world position taken from the old Canon; the
            // scale is then reset to one.
            g.transform.parent = transform;
            g.transform.localScale = Vector3.one;
            g.loop = true;
            g.AnimationName = "idle";
            g.enabled = true;
            attackTimer.period = shootingPeriod[(int) currentGun];

            base.Start();


            // GetRandomPlayer reads super and gameManager directly.
            targetPlayer = GetRandomPlayer();

            // The sentry takes the super's player and team numbers, which Shoot puts on every
            // bullet and uses to index gameManager.players.
            if (super != null) {
                playerNumber = super.m_PlayerNumber;
                teamNumber = super.m_TeamNumber;
                centerPosition = super.transform.position;
            }

            // The laser starts in its loading phase: the gun's first child is shown and turned -90
            // degrees, and laserprep plays once.
            if (currentGun == Weapon.LASERCANON) {
                laserCanonLoadingTimer.Reset();
                g.transform.GetChild(0).gameObject.SetActive(true);
                g.transform.GetChild(0).localEulerAngles = Vector3.forward * -90;
                g.loop = false;
                // timeScale stretches laserprep to fill the loading period; a 1.5 s clip over a 3
                // s period gives a timeScale of 0.5.
                g.timeScale = g.GetAnimDuration("laserprep") / laserCanonLoadingTimer.period;
                g.AnimationName = "laserprep";
            }

            if (currentGun == Weapon.SCATTERGUN) {
                // The punch lasts exactly the length of the shoot clip, so FixedUpdate returns to
                // idle when the clip ends.
                punchTimer.period = g.GetAnimDuration("shoot");
            }
        }

        /// <summary>
        /// Collects enemies that are not respawning, not the super's origin player, and share
        /// neither its player number nor its team, then returns one at random.
        /// </summary>
        private PlayerCharacter GetRandomPlayer() {
            List<PlayerCharacter> playerCharacters = new List<PlayerCharacter>();
            foreach (GameObject player in gameManager.players) {
                if (player == null || player == super.m_OriginPlayer) continue;
                PlayerCharacter pChar = player.GetComponent<PlayerCharacter>();
                if (pChar != null && !pChar.isRespawning && pChar.playerNumber != super.m_PlayerNumber) {
                    if (pChar.teamNumber == super.m_TeamNumber) continue;
                    playerCharacters.Add(pChar);
                }
            }

            // Returning null leaves the target unset; FixedUpdate calls this again on the next
            // step.
            if (playerCharacters.Count == 0) return null;
            return playerCharacters.random();
        }

        /// <summary>
        /// True while the scatter gun's punch plays; FixedUpdate clears it once punchTimer is over.
        /// </summary>
        private bool punching = false;

        protected override void Shoot(Vector3 attack) {
            if (currentGun == Weapon.SCATTERGUN) {
                punching = true;
                m_Anim.loop = false;
                m_Anim.AnimationName = "shoot";
                punchTimer.Reset();
                transform.Find("Canon").GetChild(0).gameObject.SetActive(true);
                // Sounds go through the owning player's sound manager; playerNumber is 1-based, so
                // player 1 maps to index 0.
                gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().soundManager
                    .PlaySound(PlayerSoundManager.PlayerSound.SHOTGUN, false, 1f, (SoundManager.PlayerPitch)playerNumber);
            }
            else if (currentGun == Weapon.LASERCANON) {
                // The laser fires once: after loading it moves to FIRE, and after FixedUpdate sets
                // OVER this branch no longer matches.
                if (laserMode == LaserMode.PREP && laserCanonLoadingTimer.Over()) {
                    laserMode = LaserMode.FIRE;
                    // Orbiting stops while the beam is out; Move still updates the centre.
                    isMoving = false;
                    // The beam takes the local position of the prep child, which is then hidden.
                    Vector3 localPosition = transform.Find("Canon").GetChild(0).localPosition;
                    transform.Find("Canon").GetChild(0).gameObject.SetActive(false);
                    laserWata = Instantiate(laserWataPrefab);
                    laserWata.SetActiveRecursive(true);
                    // The layer name is Water followed by the team number, so team 2 gives Water2.
                    laserWata.gameObject.SetLayerRecursively(
                        LayerMask.NameToLayer("Water" + teamNumber)
                    );
                    laserWata.transform.parent = transform.Find("Canon").transform;
                    laserWata.transform.localEulerAngles = Vector3.forward * 180;
                    laserWata.transform.localPosition = localPosition;
                    laserWata.GetComponent<SkeletonAnimation>().AnimationName = "shooting_begin";

                    // These clip lengths set when FixedUpdate switches the beam to shooting_mid
                    // and shooting_end.
                    shootingBeginPeriod = laserWata.GetComponent<SkeletonAnimation>().GetAnimDuration("shooting_begin");
                    shootingEndPeriod = laserWata.GetComponent<SkeletonAnimation>().GetAnimDuration("shooting_end");

                    gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().soundManager
                        .PlaySound(PlayerSoundManager.PlayerSound.LASERGUN, false, 1f, (SoundManager.PlayerPitch)playerNumber);
                }
            }
            else if (currentGun == Weapon.WATERINGCAN) {
                Vector3 newAttack = attack;
                // Angle in degrees of attack measured from +x: acos gives 0 to 180, and a negative
                // y flips the sign, so (0,1) gives 90 and (0,-1) gives -90. A zero attack vector
                // divides by zero here.
                float angle = Mathf.Acos(newAttack.x / Mathf.Sqrt(newAttack.x * newAttack.x + newAttack.y * newAttack.y)) / Mathf.PI * 180;
                angle %= 180f;
                if (newAttack.y < 0) angle = -angle;
                // Same +90 offset that AutoAim uses for the barrel.
                canon.transform.eulerAngles = new Vector3(0, 0, angle + 90);


                // The three bullets share the same angle and differ only in initSpeed: 0, 2.5 and
                // 5.
                for (int i = 0; i < 3; i++) {
                    GameObject bul = Instantiate(bullets[(int) currentGun]);
                    Wata bulWata = bul.GetComponent<Wata>();
                    bulWata.layer = "Water" + teamNumber;
                    if (super != null) bulWata.isSuper = true;
                    bulWata.originPlayerNumber = playerNumber;
                    bulWata.playerNumber = playerNumber;
                    bulWata.teamNumber = teamNumber;
                    bulWata.isSenti = true;
                    bulWata.initAngle = angle;
                    bulWata.initSpeed = 2.5f * i;
                    bulWata.transform.position = canon.transform.position;
                }
            }
            else {
                Vector3 newAttack = attack;
                float angle = Mathf.Acos(newAttack.x / Mathf.Sqrt(newAttack.x * newAttack.x + newAttack.y * newAttack.y)) / Mathf.PI * 180;
                angle %= 180f;
                if (newAttack.y < 0) angle = -angle;
                canon.transform.eulerAngles = new Vector3(0, 0, angle + 90);

                GameObject bul = Instantiate(bullets[(int) currentGun]);
                Wata bulWata = bul.GetComponent<Wata>();
                bulWata.layer = "Water" + teamNumber;
                if (super != null) bulWata.isSuper = true;
                bulWata.originPlayerNumber = playerNumber;
                bulWata.playerNumber = playerNumber;
                bulWata.teamNumber = teamNumber;
                bulWata.isSenti = true;
                bulWata.initAngle = angle;
                bulWata.transform.position = canon.transform.position;

                // Only five weapons have a sound case; the homing gun matches none and plays no
                // sound here.
                switch (currentGun) {
                    case Weapon.BASICGUN:
                        gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().soundManager
                            .PlaySound(PlayerSoundManager.PlayerSound.GUN, false, 1f, (SoundManager.PlayerPitch)playerNumber);
                        break;

                    case Weapon.DOUBLEGUN:
                        gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().soundManager
                            .PlaySound(PlayerSoundManager.PlayerSound.DOUBLEGUN, false, 1f, (SoundManager.PlayerPitch)playerNumber);
                        break;

                    case Weapon.BUBBLEGUN:
                        gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().soundManager
                            .PlaySound(PlayerSoundManager.PlayerSound.BUBBLEGUN, false, 1f, SoundManager.PlayerPitch.NONE);
                        break;

                    case Weapon.WATERBOMB:
                        gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().soundManager
                            .PlaySound(PlayerSoundManager.PlayerSound.WATERBOMBGUN, false, 1f, SoundManager.PlayerPitch.NONE);
                        break;
                    case Weapon.MEGAGUN:
                        gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().soundManager
                            .PlaySound(PlayerSoundManager.PlayerSound.MEGAGUN, false, 1f, SoundManager.PlayerPitch.NONE);
                        break;
                }

                // The animation is reset so shoot replays from the start on every shot, playing
                // once.
                m_Anim.ResetAnimation(true);
                m_Anim.loop = false;
                m_Anim.AnimationName = "shoot";
            }

            // Both timers restart after every branch, including a laser call that did not fire.
            attackTimer.Reset();
            shootTimer.Reset();
        }


        /// <summary>
        /// The centre steps toward the target at sentiSpeed; at 1.5 units per second and a 0.02 s
        /// step it moves 0.03 units.
        /// </summary>
        protected override void Move() {
            if (targetPlayer) {
                centerPosition += sentiSpeed * (targetPlayer.transform.position - centerPosition).normalized * Time.deltaTime;
            }
            else {
                // With no target, the centre snaps to the super on every step.
                centerPosition = super.transform.position;
            }

            // When isMoving is false, as after the laser fires, the centre still moves but the
            // sentry's position is left unchanged.
            if (isMoving)
                transform.position = centerPosition + amplitude * new Vector3(
                    Mathf.Cos(2 * Mathf.PI * (time + deltaTime) / period),
                    Mathf.Sin(2 * Mathf.PI * (time + deltaTime) / period),
                    0
                );
        }

        /// <summary>
        /// Beam duration; in FIRE, FixedUpdate ticks it and destroys the beam once it is over.
        /// </summary>
        private Chronometer m_CannonTimer = new Chronometer(0.75f, 0.75f);

        private LaserMode laserMode = LaserMode.PREP;
        private Chronometer laserCanonLoadingTimer = new Chronometer(3f, 3f);
        [SerializeField] private GameObject laserWataPrefab;
        private GameObject laserWata;

        /// <summary>
        /// For the scatter gun, Start replaces its period with the length of the shoot clip.
        /// </summary>
        private Chronometer punchTimer = new Chronometer(-1, 0.33f);

        /// <summary>
        /// Beam animation stage, moved by FixedUpdate from SHOOTING_BEGIN to SHOOTING and then to
        /// SHOOTING_END.
        /// </summary>
        private Arm.LaserFireMode laserFireMode;

        /// <summary>
        /// Placeholders until Shoot reads the beam's clip lengths.
        /// </summary>
        private float shootingBeginPeriod = 1;
        private float shootingEndPeriod = 1;

        protected override void FixedUpdate() {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step.
            punchTimer.Update(Time.deltaTime);
            if (punchTimer.Over() && punching) {
                punching = false;
                m_Anim.loop = true;
                m_Anim.AnimationName = "idle";
                transform.Find("Canon").GetChild(0).gameObject.SetActive(false);
            }

            laserCanonLoadingTimer.Update(Time.deltaTime);
            // This check runs every step, so a destroyed or respawning target is replaced at once,
            // or stays null while no enemy qualifies.
            if (targetPlayer == null || targetPlayer.isRespawning) targetPlayer = GetRandomPlayer();


            // The base update is skipped for the whole time the beam is firing.
            if (currentGun != Weapon.LASERCANON || laserMode != LaserMode.FIRE)
                base.FixedUpdate();
            else {
                m_CannonTimer.Update(Time.deltaTime);
                // Once the beam time is over, the mode becomes OVER, which also sends later steps
                // back to the base update.
                if (m_CannonTimer.Over()) {
                    laserMode = LaserMode.OVER;
                    Destroy(laserWata);
                }

                switch (laserFireMode) {
                    case Arm.LaserFireMode.SHOOTING_BEGIN:
                        // For example, with a 0.3 s begin clip, shooting_mid starts after 0.3 s of
                        // beam; with a 0.25 s end clip, shooting_end starts with 0.25 s left.
                        if (m_CannonTimer.CurrentTime() > shootingBeginPeriod) {
                            laserWata
                                .GetComponent<SkeletonAnimation>().AnimationName = "shooting_mid";
                            laserFireMode = Arm.LaserFireMode.SHOOTING;
                        }
                        break;
                    case Arm.LaserFireMode.SHOOTING:
                        if (m_CannonTimer.Remain() < shootingEndPeriod) {
                            laserWata
                                .GetComponent<SkeletonAnimation>().AnimationName = "shooting_end";
                            laserFireMode = Arm.LaserFireMode.SHOOTING_END;
                        }
                        break;
                    case Arm.LaserFireMode.SHOOTING_END:
                        break;
                }
            }
        }

        /// <summary>
        /// Each call turns the barrel by angularVelocity times deltaTime, so 240 degrees per second
        /// over 0.02 s gives 4.8 degrees. It returns the unit vector of the new heading.
        /// </summary>
        protected override Vector3 AutoAim() {
            gunAngle += angularVelocity * Time.deltaTime;
            canon.transform.eulerAngles = new Vector3(0, 0, gunAngle + 90);
            return new Vector3(
                Mathf.Cos(gunAngle / 180 * Mathf.PI),
                Mathf.Sin(gunAngle / 180 * Mathf.PI),
                0);
        }
    }
}
