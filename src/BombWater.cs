/*
 * Drives a thrown bomb that flies on a fixed launch velocity for a short window, then falls freely
 * until its fuse runs out or it touches something that sets it off. Start adds the thrower's
 * velocity and picks a Spine skin. FixedUpdate holds the launch velocity while constantTime is
 * positive and advances the fuse. The trigger and collision handlers either reflect the bomb, push
 * it, end the launch window, or call Explosion. Explosion is guarded by the explosion flag, so its
 * effects happen once: it removes the rigidbody, plays the explosion animation and sound, hits
 * players, fireballs and arcade targets within 1.7 units, then destroys the object.
 */
using System.Linq;
using UnityEngine;
using Spine.Unity;
using System;

namespace Splash {
	public class BombWater : Wata {
		/// <summary>
		/// Set by the first Explosion call; later calls return early, and it stops FixedUpdate from
		/// swapping in the danger animation over the explosion one.
		/// </summary>
		bool explosion = false;

		public Wata wataPrefab;
		/// <summary>
		/// Fuse length in seconds; once explosionTimer passes it, FixedUpdate calls Explosion on
		/// every step, and the flag makes all but the first call return at once.
		/// </summary>
		const float timeToExplosion = 1.5f;
		float explosionTimer = 0f;

		#region SOUND EVENTS
		[FMODUnity.EventRef] [SerializeField] string bombBounceEvent;
		[FMODUnity.EventRef] [SerializeField] string fallingBombEvent;
		[FMODUnity.EventRef] [SerializeField] string explosionEvent;
		#endregion

		public bool fallingBomb;

		/// <summary>
		/// Multiplies the normalized velocity of a water shot that hits the bomb, so a normal shot
		/// pushes with 50, a mega shot with 250 and a rain shot with 25.
		/// </summary>
		float waterForce = 50f;
		/// <summary>
		/// Added at Start and again on every launch-window step, so the bomb keeps the thrower's
		/// motion while its launch velocity is being forced.
		/// </summary>
		public Vector2 playerVelocity = Vector2.zero;
		/// <summary>
		/// Launch window in seconds; while positive, FixedUpdate overwrites the velocity each step.
		/// Mirrors, water shots and ground hits set it to -1 so physics takes over from then on.
		/// </summary>
		float constantTime = 0.0333f;

		[SerializeField] SkeletonAnimation m_SkeletonAnimation;

		protected override void Start() {
			base.Start ();
			m_Rigidbody2D.velocity += playerVelocity;

			if (fallingBomb) {
				SoundManager.PlayOneShot (fallingBombEvent, transform.position, SoundManager.maxVolume);
				// Random.Range with ints excludes the upper bound, so the skin is one of p1 to p4.
				m_SkeletonAnimation.skeleton.SetSkin ("p" + UnityEngine.Random.Range (1, 5));
			}

			// Runs after the falling-bomb skin, so a team skin replaces the random one when both
			// conditions hold.
			if ((int)playerNumber != 0 && teamNumber != 0) {
				m_SkeletonAnimation.skeleton.SetSkin ("p" + teamNumber);
			}
		}

		protected override void FixedUpdate() {
			if (constantTime > 0 && m_Rigidbody2D != null) {
				// Converts initAngle from degrees to radians; for example initSpeed 10 at 90
				// degrees gives about (0, 10) before playerVelocity is added.
				m_Rigidbody2D.velocity = new Vector3 (initSpeed * Mathf.Cos (initAngle / 180f * Mathf.PI),
					initSpeed * Mathf.Sin (initAngle / 180f * Mathf.PI),
					0f);
				m_Rigidbody2D.velocity += playerVelocity;

				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the window
				// shrinks by one step per call.
				constantTime -= Time.deltaTime;
			}

			explosionTimer += Time.deltaTime;

			if (explosionTimer > timeToExplosion) {
				Explosion ();
			}

			// The danger animation starts 0.267 seconds before the fuse ends, at about 1.233
			// seconds, and is skipped once the bomb has exploded.
			if (explosionTimer > timeToExplosion - 0.267f && !explosion) {
				m_SkeletonAnimation.AnimationName = "danger";
			}
		}

		protected override void OnTriggerEnter2D(Collider2D collider) {
			// If entering a mirror collider
			if (collider.gameObject.layer == LayerMask.NameToLayer ("Mirror")) {
				constantTime = -1f;

				if (m_Rigidbody2D != null) {
					// Ratio of vertical to horizontal speed, used to shift the bomb vertically
					// before the horizontal flip; a purely vertical bomb gives Infinity and is
					// left unreflected.
					float ratio = Mathf.Abs (m_Rigidbody2D.velocity.y / m_Rigidbody2D.velocity.x);
					if (ratio == Mathf.Infinity) {
						return;
					}
					if (m_Rigidbody2D.velocity.y > 0) {
						transform.position += new Vector3 (0.0f, 0.2f * ratio, 0.0f); // To match surface position with the one calculated in the collider script
					} else {
						transform.position -= new Vector3 (0.0f, 0.2f * ratio, 0.0f); // To match surface position with the one calculated in the collider script
					}
					// Only the horizontal component is reversed, so a velocity of (4, -2) becomes
					// (-4, -2).
					m_Rigidbody2D.velocity = new Vector2 (-m_Rigidbody2D.velocity.x, m_Rigidbody2D.velocity.y);
				}
			} else if (collider.gameObject.name.Contains ("Foot") || collider.gameObject.name.Contains ("Right") || collider.gameObject.name.Contains ("Left") || collider.gameObject.name.Contains ("Head")) {
				// Body-part colliders are expected two levels below the PlayerCharacter; anything
				// else returns without trying the later branches.
				if (collider.gameObject.transform.parent == null || collider.gameObject.transform.parent.parent == null || collider.gameObject.transform.parent.parent.GetComponent<PlayerCharacter> () == null) {
					return;
				}

				PlayerCharacter playerCollided = collider.gameObject.transform.parent.parent.GetComponent<PlayerCharacter> ();

				if (playerCollided != null) {
					// Players in mirror mode or respawning never set it off; teammates are spared
					// unless this is a falling bomb.
					if (!playerCollided.playerItems.MirrorMode && !playerCollided.isRespawning && (playerCollided.teamNumber != this.teamNumber || fallingBomb)) {
						Explosion ();
					}
				}
				return;
			} else if (collider.gameObject.GetComponent<WataEffect> () == null && collider.gameObject.name.Contains ("Wata")) {
				constantTime = -1f;
				// For example, a normal shot moving right pushes with force (50, 0).
				Vector2 collidedWata = collider.gameObject.GetComponent<Rigidbody2D> ().velocity.normalized * waterForce;

				if (collider.gameObject.GetComponent<Wata> () != null && collider.gameObject.GetComponent<Wata> ().isMega) {
					collidedWata *= 5f;
				} else if (collider.gameObject.GetComponent<Wata>() != null && collider.gameObject.GetComponent<Wata>().isRain) {
					collidedWata /= 2f;
				}

				if (GetComponent<Rigidbody2D> () != null) {
					GetComponent<Rigidbody2D> ().AddForce (collidedWata);
				}
			} else if (collider.gameObject.layer == LayerMask.NameToLayer ("Water")) {
				Explosion ();
			} else if (collider.gameObject.layer == LayerMask.NameToLayer ("Fireball")) {
				Explosion ();
			} else if (collider.gameObject.layer == LayerMask.NameToLayer ("Super")) {
				Explosion ();
			}
		}

		/// <summary>
		/// Ending this projectile as a Wata detonates it instead.
		/// </summary>
		public override void Finish() {
			Explosion ();
		}

		void OnCollisionEnter2D (Collision2D collider) {
			// Uses the same rules as the trigger branch: respawning or mirror-mode players are
			// ignored, and teammates only count for a falling bomb.
			if (collider.gameObject.GetComponent<PlayerCharacter> () != null) {

				if (!collider.gameObject.GetComponent<PlayerCharacter> ().isRespawning && !collider.gameObject.GetComponent<PlayerItems> ().MirrorMode) {
					if (collider.gameObject.GetComponent<PlayerCharacter> ().teamNumber != teamNumber || fallingBomb) {
						Explosion ();
						return;
					}
				}
			}

			// Also reached when a spared player is hit, in which case no branch below applies.
			if (collider.gameObject.layer == LayerMask.NameToLayer("Ground")) {
				constantTime = -1f;
				SoundManager.PlayOneShot (bombBounceEvent, transform.position, SoundManager.maxVolume);
			}
			else if (collider.gameObject.GetComponent<BombWater> () != null) {
				// Bomb-on-bomb contact detonates this one; the other bomb runs its own handler.
				Explosion ();
			}
		}

		void OnCollisionExit2D (Collision2D collider) {

		}

		public void Explosion() {
			if (explosion) {
				return;
			}

			Debug.Log ("Bomb exploding");
			explosion = true;
			// With the rigidbody gone the bomb stops, and the launch-window code in FixedUpdate is
			// skipped by its null check.
			Destroy (m_Rigidbody2D);

			m_SkeletonAnimation.loop = false;
			m_SkeletonAnimation.AnimationName = "explosion";
			SoundManager.PlayOneShot (explosionEvent, transform.position, SoundManager.maxVolume);

			Collider2D[] colliders = Physics2D.OverlapCircleAll (transform.position, 1.7f);

			for (int i = 0; i < colliders.Length; i++) {
				if (colliders[i].gameObject.GetComponent<PlayerCharacter> () != null) {
					PlayerCharacter playerDasher = colliders[i].gameObject.GetComponent<PlayerCharacter> ();
					playerDasher.killerPlayer = playerNumber;
					// Passes the direction and distance from the bomb to the player's centre; a
					// centre 1 unit to the right gives (1, 0, 0) and 1. killerPlayer takes
					// playerNumber, while HitBomb gets originPlayerNumber.
					playerDasher.HitBomb (
						(
							playerDasher.centerPosition -
							transform.position
						).normalized,
						(
							playerDasher.centerPosition -
							transform.position
						).magnitude,
						originPlayerNumber,
						false,
						fallingBomb,
						isSuper
					);
				}

				if (colliders[i].gameObject.GetComponent<Fireball> () != null) {
					colliders[i].gameObject.GetComponent<Fireball> ().TurnOff ();
				}

				if (colliders[i].gameObject.GetComponent<ArcadeTarget> () != null) {
					colliders[i].gameObject.GetComponent<ArcadeTarget> ().Explode (true);
				}
			}

			// Leaves a third of a second for the explosion animation before the object is removed.
			Destroy (gameObject, 0.333f);
		}
	}
}
