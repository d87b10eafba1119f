/*
 * Runs a robot super: a cannon-bearing body that input or AI moves for four seconds, with five
 * SentiGun objects spawned in Start and destroyed in Finish. Each frame, Update moves through the
 * base class, then AutoAim picks the nearest enemy within range of the cannon and solves a
 * ballistic launch angle. When a heading exists and the 0.2 s attack timer has run out, the cannon
 * is rotated and a Wata projectile is fired from it. A second timer switches the cannon from its
 * shoot animation back to idle after 0.233 s. Finish returns the origin player to the robot's
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Splash
{
    public class SuperRobo : Super
    {
        [SerializeField]
        private Wata			megaWata;
        [SerializeField]
        private SentiGun		roboSentiGun;
        [SerializeField]
        private GameObject		canon;
		private Spine.Unity.SkeletonAnimation canonAnim;

        [SerializeField]
        private float			roboSpeed = 2;
        private int				roboNumber = 5;
        /// <summary>
        /// Total distance actually travelled, summed in Move after StayOnScreen has clamped the
        /// position.
        /// </summary>
        private float			distance;
		/// <summary>
		/// Radius around the cannon within which AutoAim considers targets.
		/// </summary>
		public const float		maxMagnitude = 6;
        private SentiGun[]		roboList;

        /// <summary>
        /// Minimum interval between shots.
        /// </summary>
        private Chronometer		attackTimer = new Chronometer(-1, 0.2f);
		/// <summary>
		/// How long the non-looping shoot animation plays before idle resumes.
		/// </summary>
		private Chronometer		shootTimer = new Chronometer(-1, 0.233f);

		[FMODUnity.EventRef]
		[SerializeField]
		private string			superRoboEvent;
		[FMODUnity.EventRef]
		[SerializeField]
		private string			shootEvent;

        protected override void Start()
        {
            base.Start();

            SoundManager.PlayOneShot(superRoboEvent, transform.position);

            roboList = new SentiGun[roboNumber];
            superTimer.period = 4;
			canonAnim = canon.GetComponent<Spine.Unity.SkeletonAnimation>();
			superTimer.Reset();

            for (int i = 0; i < roboNumber; i++)
            {
                SentiGun senti = GameObject.Instantiate(roboSentiGun);
                senti.super = this;
                // Offsets each SentiGun by i/5 of its own period so the five are spread evenly,
                // and gives each a lifetime equal to the super's four seconds.
                senti.deltaTime = senti.period / roboNumber * i;
                senti.amplitude = 2;
                senti.ttl = superTimer.period;
                roboList[i] = senti;
            }
        }

		protected override void Update()
		{
			if (this.AI)
			{
				var foundPlayers = new List<Vector3>();
				foreach (GameObject go in m_GameManager.players)
				{
					if (go)
					{
						var player = go.GetComponent<PlayerCharacter>();
						if (player == null)
						continue;
						if (m_TeamNumber == player.teamNumber)
						continue;
						if (player)
						{
							// Same eligibility rules as the other supers: not self, not
							// invincible, respawning, ghosted or carrying a gold pack.
							if (player.playerNumber != m_PlayerNumber && !player.isInvincible() && !player.isRespawning && !player.GetComponent<GhostPlayer>().enabled && !player.playerItems.GoldPack)
							{
								foundPlayers.Add(player.transform.position);
							}
						}
					}
				}
				// Let's find the closest player
				var minDistance = -1.0f;
				var direction = Vector3.zero;
				foreach (var player in foundPlayers)
				{
					var dir = player - this.canon.transform.position;
					// Keeps the candidate closest to the cannon, not to the robot body.
					if (minDistance < 0 || dir.magnitude < minDistance)
					{
						direction = dir;
						minDistance = dir.magnitude;
					}
				}
				// Move towards it if not close enough
				if (minDistance > 0.5f)
				{
					this.move = direction.normalized;
				}
			}
			base.Update();
			
            superTimer.Update(Time.deltaTime);
			
			if (superTimer.Over())
            {
                // Finish runs here, but the rest of the frame, including a possible shot, still
                // executes.
                Finish();
            }
            
			Vector3 heading = AutoAim();

            attackTimer.Update(Time.deltaTime);
            if (heading != Vector3.zero && attackTimer.Over())
            {
                Vector3 dir = heading;
                // Acos of x over the 2D length gives the unsigned angle from +x in [0, 180], and a
                // negative y flips its sign. Example: heading (0.6, -0.8) gives 53.13, which
                // becomes -53.13.
                float angle = Mathf.Acos(dir.x * 1 / Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y)) / Mathf.PI * 180;
                angle %= 180;
                if (dir.y < 0)
                    angle = -angle;

                canon.transform.eulerAngles = new Vector3(0, 0, angle);
                Wata wata = GameObject.Instantiate(megaWata);
                // The projectile gets a per-player layer name and carries this super's player and
                // team numbers.
                wata.layer = "Water" + (int)m_PlayerNumber;
                wata.isSuper = true;
                wata.originPlayerNumber = m_PlayerNumber;
                wata.playerNumber = m_PlayerNumber;
                wata.teamNumber = m_TeamNumber;
                wata.isSenti = true;
                wata.initAngle = angle;
                wata.transform.position = canon.transform.position;
                attackTimer.Reset();

                SoundManager.PlayOneShot(shootEvent, transform.position);
				shootTimer.Reset();
				this.canonAnim.loop = false;
				this.canonAnim.AnimationName = "shoot";
				this.canonAnim.ResetAnimation(true);
            }
            shootTimer.Update(Time.deltaTime);
            // Once 0.233 s pass after the last shot, the cannon returns to looping idle; this
            // assignment repeats on each later frame until the next shot.
            if (shootTimer.Over())
            {
                this.canonAnim.loop = true;
                this.canonAnim.AnimationName = "idle";
            }
        }

        protected override void Move(Vector2 move, Vector2 attack, bool button)
        {
            var origin = transform.position;
            transform.position += new Vector3(move.x, move.y, 0) * roboSpeed * Time.deltaTime;
            this.StayOnScreen();
            // Measured after StayOnScreen, so clamped movement is not counted.
            distance += (transform.position - origin).magnitude;
        }

        protected override void Finish()
        {
			m_OriginPlayer.transform.position = transform.position;
            for (int i = 0; i < roboList.Length; i++)
            {
                // The null check skips entries that are already gone.
                if (roboList[i] != null)
                {
                    Destroy(roboList[i].gameObject);
                }
            }

            base.Finish();
        }

        private Vector3 AutoAim()
        {
            var speed = 15.0f;
            var gravity = 9.81f;
            var minDistance = -1.0f;
            Vector3 heading = Vector3.zero;
            Vector3 position = this.canon.transform.position;
            GameObject target = null;
            var gameManager = m_OriginPlayer.GetComponent<PlayerCharacter>().gameManager;

            foreach (GameObject p in gameManager.players)
            {
                // Skips the origin player and empty slots; candidates must have an enabled
                // PlayerCharacter and lie closer than maxMagnitude to the cannon.
                if (p != m_OriginPlayer && p != null)
                {
                    var tmp = p.transform.position - position;
                    if (p.GetComponent<PlayerCharacter>() != null && p.GetComponent<PlayerCharacter>().enabled && tmp.magnitude < maxMagnitude)
                    {
                        if (minDistance < 0 || tmp.magnitude < minDistance)
                        {
                            int team = p.GetComponent<PlayerCharacter>().teamNumber;
                            // Teammates are skipped after the distance test, so they never become
                            // the target or shrink minDistance.
                            if (team == m_TeamNumber)
                            continue;
                            target = p;
                            minDistance = tmp.magnitude;
                            heading = tmp;
                        }
                    }
                }
            }


            if (target != null)
            {
                Vector3 shoot = Vector3.zero;
                // Flight time is taken from the straight-line distance at 15 units per second.
                // Example: a target 3 away at the same height gives t 0.2, so
                // asin(0.5·9.81·0.04/3) = asin(0.0654), about 3.75 degrees.
                float t = minDistance / speed;
                Vector2 playerVelocity = Vector3.zero;
                // Targets without a Rigidbody2D produce no shot.
                if (target.GetComponent<Rigidbody2D>() == null)
                    return Vector3.zero;
                playerVelocity = target.GetComponent<Rigidbody2D>().velocity;
                float shootAngle = 0;
                // Slow targets are aimed at their current height; faster ones at the height they
                // reach after t seconds at their vertical speed.
                if (playerVelocity.magnitude < 1.0f)
                {
                    shootAngle = Mathf.Asin((target.transform.position.y - position.y + 0.5f * gravity * Mathf.Pow(t, 2)) / (speed * t)) / Mathf.PI * 180;
                    // Asin only returns values in [-90, 90], so this test fails only for NaN,
                    // which Asin gives when the target is too high or too low to reach at this
                    // speed.
                    if (shootAngle < 360 && shootAngle > -360)
                    {
                    }
                    else
                    return Vector3.zero;
                }
                else
                {

                    shootAngle = Mathf.Asin((target.transform.position.y + playerVelocity.y * t - position.y + 0.5f * gravity * Mathf.Pow(t, 2)) / (speed * t)) / Mathf.PI * 180;
                    if (shootAngle < 360 && shootAngle > -360)
                    {
                    }
                    else
                    return Vector3.zero;
                }


                shoot = new Vector3(Mathf.Cos(shootAngle * Mathf.PI / 180), Mathf.Sin(shootAngle * Mathf.PI / 180));
                // The angle was solved for a rightward shot, so the x component is mirrored for
                // targets to the left.
                if (target.transform.position.x - position.x < 0)
                    shoot = new Vector3(-shoot.x, shoot.y, 0);
                return shoot.normalized;
            }

            return Vector3.zero;
        }
    }
}
