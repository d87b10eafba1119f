/*
 * Moves a bubble that can carry a trapped player. Over two timers the bubble grows from initScale
 * to finalScale and slows from its launch speed toward finalSpeed. Each physics step it also drags
 * its stuck player along with it. Trigger contacts push it around: water shots add impulse, arm
 * and cannon blasts and pipe streams shove it, and two occupied bubbles swap velocities. Touching
 * the game limit kills the carried player and removes the bubble. SetStuckPlayer starts a looping
 * sound that OnDestroy stops and releases, and Explosion plays the pop animation and strips
 * physics before the object goes away.
 */
using UnityEngine;

namespace Splash {
	public class BubbleWata: Wata {
		Spine.Unity.SkeletonAnimation m_Anim;

		public PlayerCharacter stuckPlayer;
		public bool exploding = false;
		Vector3 direction;

		/// <summary>
		/// Starting size of the bubble; currentScale starts here and is interpolated toward
		/// finalScale while scaleTimer runs.
		/// </summary>
		const float initScale = 0.1f;

		public float finalScale = 0.3f;
		float currentScale = initScale;
		/// <summary>
		/// Growth window used by the scale formula in FixedUpdate: when the timer's time equals its
		/// period the result is initScale, and when time is zero it is finalScale.
		/// </summary>
		Chronometer scaleTimer = new Chronometer (0.2f, 0.2f);

		public Vector2 playerVelocity = Vector2.zero;
		public float currentSpeed = 15f;
		public float finalSpeed = 2f;
		/// <summary>
		/// Slowdown window, read with the same formula as scaleTimer but between initSpeed and
		/// finalSpeed.
		/// </summary>
		Chronometer speedTimer = new Chronometer (0.5f, 0.5f);

		[FMODUnity.EventRef]
		[SerializeField] string bubbleLoopEvent;
		FMOD.Studio.EventInstance bubbleLoopSound;

		StormManager stormManager;

		/// <summary>
		/// Impulse added per ordinary water hit once the bubble has slowed; rain drops add a fifth
		/// of it (0.3).
		/// </summary>
		float wataForce = 1.5f;

		/// <summary>
		/// Downward velocity added by each Dash call.
		/// </summary>
		float dashForce = 20f;

		protected override void Start() {
			m_Anim = GetComponent<Spine.Unity.SkeletonAnimation> ();

			transform.eulerAngles = new Vector3 (0, 0, 0);
			m_Rigidbody2D = GetComponent<Rigidbody2D>();
			// Converts initAngle from degrees to radians for the launch velocity, e.g. initAngle
			// 90 gives (0, initSpeed). playerVelocity is then added so the bubble inherits the
			// thrower's motion.
			m_Rigidbody2D.velocity = new Vector3(initSpeed * Mathf.Cos(initAngle/180f*Mathf.PI), initSpeed * Mathf.Sin(initAngle/180f*Mathf.PI));
			m_Rigidbody2D.velocity += playerVelocity;

			transform.localScale = new Vector3 (currentScale, currentScale, 1);

			gameObject.layer = LayerMask.NameToLayer (layer);

			// StormManager is optional; without it FixedUpdate never applies wind.
			if (GameObject.Find ("StormManager") != null) {
				stormManager = GameObject.Find ("StormManager").GetComponent<StormManager> ();
			}
		}

		/// <summary>
		/// Records the trapped player and starts the bubble's loop sound, attached to this
		/// transform and rigidbody so the sound follows the bubble as it moves.
		/// </summary>
		public void SetStuckPlayer(PlayerCharacter pChar){
			stuckPlayer = pChar;

			bubbleLoopSound = SoundManager.CreateSoundInstance (bubbleLoopEvent);
			bubbleLoopSound.start ();

			FMODUnity.RuntimeManager.AttachInstanceToGameObject (bubbleLoopSound, transform, m_Rigidbody2D);
		}

		/// <summary>
		/// Stops the loop at once and releases the instance so it does not keep playing after the
		/// bubble is gone.
		/// </summary>
		void OnDestroy(){
			if (bubbleLoopSound != null) {
				bubbleLoopSound.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
				bubbleLoopSound.release ();
			}
		}

		protected override void FixedUpdate() {
			// While the storm blows, a horizontal force of ten times the wind direction is added
			// every step.
			if (stormManager != null && stormManager.isBlowing() && m_Rigidbody2D!=null) {
				m_Rigidbody2D.AddForce (new Vector2 (stormManager.GetWindDir () * 10f, 0));
			}

			//if stuck in a player
			if (stuckPlayer != null) {
				// diff is the offset from the player's arm to the player's body. Placing the body
				// at bubble + diff puts the arm at the bubble's centre: with the player at (0,0)
				// and the arm at (0,1), a bubble at (5,5) moves the player to (5,4).
				Vector3 diff = stuckPlayer.transform.position - stuckPlayer.armController.transform.position;
				stuckPlayer.transform.position = transform.position + diff;
				// Trapping a player cuts the slowdown short instead of letting it finish
				// gradually.
				if (!speedTimer.Over ()) {
					SetFinalSpeed ();
				}
			}

			//increasing the bubble size
			if (!scaleTimer.Over ()) {
				scaleTimer.Update (Time.deltaTime);
				// Example with the defaults: init 0.1, final 0.3, period 0.2 and time 0.1 give 0.1
				// + 0.2 * 0.5 = 0.2.
				currentScale = initScale + (finalScale - initScale) * (scaleTimer.period - scaleTimer.time)/scaleTimer.period;
				currentSpeed = initSpeed + (finalSpeed - initSpeed) * (speedTimer.period - speedTimer.time)/speedTimer.period;
				transform.localScale = new Vector3 (currentScale, currentScale, 1);
			} else {
				// Once the growth window is over, the scale is pinned to finalScale on every step.
				transform.localScale = new Vector3 (finalScale, finalScale, 1);
			}

			//decreasing the bubble speed
			if (!speedTimer.Over ()) {
				speedTimer.Update (Time.deltaTime);
				// Halfway through the window the speed is the midpoint of initSpeed and
				// finalSpeed. The velocity is rewritten along initAngle each step, so any push
				// from collisions is overwritten until the timer runs out.
				currentSpeed = initSpeed + (finalSpeed - initSpeed) * (speedTimer.period - speedTimer.time)/speedTimer.period;
				if (m_Rigidbody2D != null) {
					m_Rigidbody2D.velocity = new Vector3(currentSpeed * Mathf.Cos(initAngle/180f*Mathf.PI), currentSpeed * Mathf.Sin(initAngle/180f*Mathf.PI));
				}
			}
			
		}

		/// <summary>
		/// Jumps straight to finalSpeed along initAngle and pushes the timer's time below zero,
		/// ending the slowdown early.
		/// </summary>
		public void SetFinalSpeed(){
			m_Rigidbody2D.velocity = new Vector3(finalSpeed * Mathf.Cos(initAngle/180f*Mathf.PI), finalSpeed * Mathf.Sin(initAngle/180f*Mathf.PI));
			speedTimer.time = -1;

		}

		/// <summary>
		/// Keeps 95% of the current velocity per call, e.g. (10,0) becomes (9.5,0); repeated calls
		/// compound.
		/// </summary>
		public void SlowDownBubble(int joyCount) {
			if(m_Rigidbody2D != null) {
				m_Rigidbody2D.velocity = m_Rigidbody2D.velocity * 9.5f / 10f;
			}
		}

		/// <summary>
		/// The checks below are not exclusive and run in sequence; only arm or cannon contacts and
		/// laser-cannon water return early.
		/// </summary>
		protected override void OnTriggerEnter2D(Collider2D collider){
			// A super hit credits the super's owner as killer of any carried player, pushes the
			// bubble 5 units away from the super, and records this bubble's playerNumber on the
			// super.
			if (collider.gameObject.layer == LayerMask.NameToLayer ("Super")) {
				GameObject parent = collider.gameObject;
				if (parent != null && parent.GetComponent<SuperCollision> () != null && parent.GetComponent<SuperCollision> ().super != null) {
					SuperCollision superCol = parent.GetComponent<SuperCollision> ();

					if (stuckPlayer) {
						stuckPlayer.killerPlayer = superCol.super.m_PlayerNumber;
					}
					Vector3 direction = transform.position - superCol.super.transform.position;
					m_Rigidbody2D.velocity += new Vector2 (direction.x, direction.y).normalized * 5f;

					superCol.super.previousPlayerNumber = playerNumber;
				}
			}

			// Death is recorded and its sounds played only if the carried player is not already
			// dead or respawning. The out icon and fall are reported in every case, and Destroy
			// takes effect after this call, so the later checks still run.
			if (collider.gameObject.layer == LayerMask.NameToLayer ("GameLimit")) {
				if (stuckPlayer != null) {
					if (!stuckPlayer.gameManager.already_dead [(int)stuckPlayer.playerNumber -1] && !stuckPlayer.isRespawning) {
						stuckPlayer.UpdateDeathStat ();
						if (gameManager == null) {
							gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
						}
						if (!gameManager.Exited) {
							stuckPlayer.soundManager.PlaySound (PlayerSoundManager.PlayerSound.DEATH);
							stuckPlayer.soundManager.PlaySound (PlayerSoundManager.PlayerSound.EJECT);
						}
					}
					// Player numbers are shifted down by one to index the per-player arrays.
					OutIconView o = stuckPlayer.gameManager.view.outicons [(int)stuckPlayer.playerNumber - 1];
					o.GetComponent<OutIconView> ().setInactive ();
					stuckPlayer.gameManager.PlayerFall (stuckPlayer.playerNumber);
				}
				Destroy (gameObject);
			}

			// Water shots other than bubbles push only after the slowdown has ended. Mega shots
			// add 2 along their own flight direction and rain adds 0.3, and both are destroyed.
			// Bombs are detonated rather than destroyed here. Any other shot adds wataForce.
			if (collider.gameObject.GetComponent<Wata> () != null 
				&& collider.gameObject.GetComponent<BubbleWata> () == null) {
				if (speedTimer.Over () &&collider.gameObject.GetComponent<BubbleWata>()==null) {
					Wata wata = collider.gameObject.GetComponent<Wata> ();
					if (wata.isMega) {
						m_Rigidbody2D.velocity += collider.gameObject.GetComponent<Rigidbody2D> ().velocity.normalized *2f;
						Destroy (collider.gameObject);
					}else if (wata.isRain) {
						m_Rigidbody2D.velocity += collider.gameObject.GetComponent<Rigidbody2D> ().velocity.normalized * wataForce/5f;
						Destroy (collider.gameObject);
					}else if(collider.gameObject.GetComponent<BombWater>() != null){
						collider.gameObject.GetComponent<BombWater> ().Explosion ();
					}else{
						m_Rigidbody2D.velocity += collider.gameObject.GetComponent<Rigidbody2D> ().velocity.normalized * wataForce;
						Destroy (collider.gameObject);
					}
				}
			} else if (collider.gameObject.GetComponent<Wata>() == null) {
				GameObject obj = collider.gameObject;

				// Objects named Contact are blast points. Under a Canon parent, the push is taken
				// from the cannon's z rotation: z = 0 gives (0,-1) * 2, straight down.
				if (obj.name.Contains ("Contact")) {
					if (obj.transform.parent.name == "Canon") {
						float z = obj.transform.parent.localEulerAngles.z;
						// The rigidbody is fetched here in case the trigger fires before Start has
						// run.
						if (!this.m_Rigidbody2D) {
							m_Rigidbody2D = GetComponent<Rigidbody2D> ();
						}
						m_Rigidbody2D.velocity += new Vector2 (Mathf.Sin (z / 180 * Mathf.PI), -Mathf.Cos (z / 180 * Mathf.PI)) *2f;

					} else {
						Arm arm = obj.transform.parent.parent.parent.GetComponent<Arm> ();
						PlayerCharacter pChar = arm.transform.parent.GetComponent<PlayerCharacter> ();

						float z = arm.transform.localEulerAngles.z;
						// For a mirrored player the arm angle is reflected, e.g. 30 becomes 150,
						// so the push still points the way the arm faces.
						if (pChar.transform.localScale.x < 0) {
							z = 180 - z;
						}
						if (!this.m_Rigidbody2D) {
							m_Rigidbody2D = GetComponent<Rigidbody2D> ();
						}
						m_Rigidbody2D.velocity += new Vector2 (Mathf.Cos (z / 180 * Mathf.PI), Mathf.Sin (z / 180 * Mathf.PI))*2f;
					}
					return;
				} else if (LayerMask.LayerToName (collider.gameObject.layer).Contains ("Water") 
					&& collider.gameObject.layer != LayerMask.NameToLayer ("Water" + teamNumber) 
					&&collider.gameObject.layer != LayerMask.NameToLayer ("Water") 
					&& !collider.gameObject.name.Contains ("Bubble") 
					&& obj.transform.parent != null) {
					GameObject parent = obj.transform.parent.parent.parent.gameObject;
					if (parent.name.Contains ("LaserCanon")) {
						Vector2 v = (transform.position - parent.transform.position).normalized * 2f;
						m_Rigidbody2D.velocity += v;
						return;
					}
				}
			}

			// Only bubbles that carry a player trade velocities with this one; empty bubbles fall
			// through to the later checks.
			if (collider.gameObject.GetComponent<BubbleWata> () != null && 
				collider.gameObject.GetComponent<Rigidbody2D>()!=null && 
				collider.gameObject.GetComponent<BubbleWata> ().stuckPlayer != null) {
				//exchange velocities of two bubbles
				if (m_Rigidbody2D != null && collider.gameObject.GetComponent<Rigidbody2D> () != null) {
					Vector2 vel = m_Rigidbody2D.velocity;
					m_Rigidbody2D.velocity = collider.gameObject.GetComponent<Rigidbody2D> ().velocity;
					collider.gameObject.GetComponent<Rigidbody2D> ().velocity = vel;
				}
				
			} else if (collider.gameObject.GetComponent<PlayerCharacter>() != null && m_Rigidbody2D!=null) {
				PlayerCharacter player = collider.gameObject.GetComponent<PlayerCharacter> ();
				// An empty bubble can be pushed only by the player who threw it; an occupied
				// bubble can be pushed by anyone.
				if (stuckPlayer == null && player.playerNumber != originPlayerNumber) {
					//other players who did not throw this bubble cannot inherit velocity from it
					return;
				}
				if (!player.dashing && player.GetComponent<PlayerPhysics>().DoesBodyExist()) {
					m_Rigidbody2D.velocity += player.GetComponent<PlayerPhysics> ().GetVelocity ();
				} else {
					m_Rigidbody2D.velocity += player.GetComponent<PlayerPhysics> ().GetVelocity ();
				}
				// Whoever pushes an occupied bubble becomes the credited killer if the carried
				// player later dies.
				if (stuckPlayer != null) {
					stuckPlayer.killerPlayer = player.playerNumber;
				}
			}

			if (collider.gameObject.layer == LayerMask.NameToLayer ("Water")) {
				GameObject obj = collider.gameObject;
				if (obj.transform.parent != null) {
					// The stream's direction comes from the Pipe four parents up and is scaled by
					// 30, a much stronger push than any other contact.
					Vector2 dir = obj.transform.parent.parent.parent.parent.GetComponent<Pipe>().direction;
					if (m_Rigidbody2D != null) {
						m_Rigidbody2D.velocity += dir * 30;
					}
				}
			}
		}

		void OnCollisionEnter2D(Collision2D collider) {
			
		}

		void OnCollisionExit2D(Collision2D collider) {
			
		}

		public void Dash(){
			if (m_Rigidbody2D != null) {
				m_Rigidbody2D.velocity += new Vector2 (0,-dashForce);
			}
		}

		/// <summary>
		/// Removing the rigidbody and collider stops further physics and triggers while the pop
		/// animation plays for 0.4 s; the null checks elsewhere guard that window.
		/// </summary>
		public void Explosion(){
			m_Anim.AnimationName = "bubblepop";		
			Destroy (m_Rigidbody2D);
			Destroy (GetComponent<CircleCollider2D> ());
			Destroy (gameObject, 0.4f);
		}
	}

}
