/*
 * A fireball that flies for a fixed time and then explodes, hitting players inside a radius.
 * Ordinary fireballs weave on a sine curve, while super and boss fireballs fly straight along
 * direction, and tracking ones re-aim every step. Touching a player or a player's limb explodes
 * it, water puts it out, ground explodes only super fireballs, and the game limit removes it. The
 * explosion and turnedOff flags let only one of those endings run, and a parameter moves the flame
 * sound to the matching transition.
 */
using UnityEngine;

namespace Splash {
	public class Fireball : MonoBehaviour {

		/// <summary>
		/// Also sets the lifetime: the fireball explodes once timer passes period - 0.5, i.e. 4.5 s
		/// by default.
		/// </summary>
		private float period = 5f; //The period of the oscillation
		public float amplitude = 5f; //the height of the top of the oscillation

		public PlayerNumber playerNumber = PlayerNumber.NONE;

		private bool isSuper = false;
		public bool IsSuper{
			get { return isSuper; }
			set { isSuper = value; }
		}

		private bool isBoss = false;
		public bool IsBoss{
			get { return isBoss; }
			set { isBoss = value; }
		}

		private bool tracking=false;
		public bool Tracking {
			get { return tracking; }
			set { tracking = value; }
		}
		public Vector2 direction = Vector2.up;
		[SerializeField] float explosionRadius = 1.7f;
		public float speed = 4.0f;

		/// <summary>
		/// Seconds since spawn, advanced in FixedUpdate and driving both the lifetime and the
		/// weave.
		/// </summary>
		public float timer = 0;

		private Vector3 originPos;
		bool explosion = false;
		Rigidbody2D m_Body;
		Spine.Unity.SkeletonAnimation m_SkeletonAnimation;
		bool turnedOff = false;

		GameManager gameManager;

		[FMODUnity.EventRef]
		[SerializeField] string flameEvent;
		FMOD.Studio.EventInstance flameInstance;

		void Start () {
			gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

			m_Body = GetComponent<Rigidbody2D> ();
			m_SkeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation> ();
			originPos = transform.position;

			// Turns the sprite's up axis toward direction: (0,1) gives 0 degrees and (1,0) gives
			// -90.
			transform.eulerAngles = new Vector3 (0, 0, -Mathf.Atan2 (direction.x, direction.y) / Mathf.PI * 180f);

			flameInstance = SoundManager.CreateSoundInstance (flameEvent);
			FMODUnity.RuntimeManager.AttachInstanceToGameObject (flameInstance, transform, m_Body);
			flameInstance.setVolume (SoundManager.maxVolume);
			// Release after start lets FMOD free the instance once it stops, while the handle can
			// still be stopped and have parameters set until then.
			flameInstance.start ();
			flameInstance.release ();

			// Explosion can run before Start because it fetches its own components; in that case
			// the sound starts already in its explosion transition.
			if (explosion) {
				flameInstance.setParameterValue ("Transition Flame", 0.6f);
			}
		}

		void OnDestroy(){
			if (flameInstance != null) {
				flameInstance.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			}
		}

		void FixedUpdate () {
			timer += Time.deltaTime;
			if (timer > period - 0.5f) {
				Explosion ();
			} else {
				if (tracking) {
					// GetClosestPlayer returns the first entry of gameManager.players, whatever
					// its distance.
					direction = GetClosestPlayer () - transform.position;
					direction.Normalize ();
					transform.eulerAngles = new Vector3 (0, 0, -Mathf.Atan2 (direction.x, direction.y) / Mathf.PI * 180f);
				}

				if (IsSuper || IsBoss) {
					transform.position = transform.position.to2 () + direction * speed * Time.deltaTime;
				} else {
					// Ordinary fireballs move direction.x units per second horizontally, ignoring
					// speed. Vertically they oscillate around the spawn height with amplitude *
					// direction.y over a 20 s sine cycle; at timer 2.5 the offset is about 0.707 *
					// 5 * direction.y.
					transform.position = new Vector3 (transform.position.x + direction.x * Time.deltaTime, originPos.y + direction.y * amplitude * Mathf.Sin (2 * Mathf.PI * timer / (period * 4)));
				}
			}
		}

		Vector3 GetClosestPlayer() {
			return gameManager.players [0].transform.position;
		}

		protected void OnTriggerEnter2D(Collider2D collider){
			if (turnedOff || explosion) {//sometimes OnTriggerEnter is executed once again even if this is destorying
				return;
			}
			// Ground does not end this handler; a super fireball explodes here and the later
			// checks still run.
			if (collider.gameObject.layer == LayerMask.NameToLayer ("Ground")
				|| collider.gameObject.layer == LayerMask.NameToLayer ("MovingPlatform")) {
				if (IsSuper) {
					Explosion ();
				}
			}
			if (collider.gameObject.GetComponent<PlayerCharacter> () != null) {
				Explosion ();
			} else if (collider.gameObject.name.Contains ("Foot") 
				|| collider.gameObject.name.Contains ("Right")
				|| collider.gameObject.name.Contains ("Left")
				|| collider.gameObject.name.Contains ("Head")) {
				// Limb colliders count only when their grandparent is a PlayerCharacter.
				if (collider.gameObject.transform.parent == null
					|| collider.gameObject.transform.parent.parent == null
					|| collider.gameObject.transform.parent.parent.GetComponent<PlayerCharacter> () == null) {
					return;
				}
				PlayerCharacter pChar = collider.gameObject.transform.parent.parent.GetComponent<PlayerCharacter> ();
				if (pChar != null) {
					Explosion ();
				}
			} else if (collider.gameObject.GetComponent <WataEffect> () == null 
				&& collider.gameObject.name.Contains ("Wata")) {
				TurnOff ();
			} else if (collider.gameObject.layer == LayerMask.NameToLayer ("GameLimit")) {
				Destroy (gameObject);
				flameInstance.stop (FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			}
		}

		public void Explosion(){
			if(m_SkeletonAnimation==null){
				m_SkeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation> ();
				m_Body = GetComponent<Rigidbody2D> ();
			}
			// The guard blocks a second explosion and blocks exploding after being put out.
			if (!turnedOff && !explosion) {
				if (flameInstance != null) {
					flameInstance.setParameterValue ("Transition Flame", 0.6f);
				}
				explosion = true;
				Destroy (m_Body);
				m_SkeletonAnimation.loop = false;
				m_SkeletonAnimation.AnimationName = "explosion";
				// Every collider within the radius is checked, and those on a PlayerCharacter are
				// sent the unit direction and the distance from the blast to that player's centre.
				Collider2D[] playerCols = Physics2D.OverlapCircleAll (transform.position, explosionRadius);
				for (int i = 0; i < playerCols.Length; i++) {
					if (playerCols [i].gameObject.GetComponent<PlayerCharacter> () != null) {
						PlayerCharacter pChar = playerCols [i].gameObject.GetComponent<PlayerCharacter> ();

						Vector3 direction = playerCols [i].gameObject.GetComponent<PlayerCharacter> ().centerPosition - transform.position;
						Vector3 explosionDir = direction.normalized;
						Vector3 diff = playerCols [i].gameObject.GetComponent<PlayerCharacter> ().centerPosition - transform.position;
						float dist = diff.magnitude;

						// Only super fireballs credit a killer, and only ordinary fireballs are
						// flagged as coming from a ghost.
						PlayerNumber killerNumber = IsSuper ? playerNumber : PlayerNumber.NONE;
						bool fromGhost = !(IsSuper || IsBoss);
						bool launchSuper = IsSuper;

						pChar.HitBomb (explosionDir, dist, killerNumber, fromGhost, false, launchSuper, IsBoss);

					}
				}
				// The object stays for 0.667 s so the explosion animation can play.
				Destroy (gameObject, 0.667f);
			}
		}

		public void TurnOff(){
			if(m_SkeletonAnimation==null){
				m_SkeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation> ();
				m_Body = GetComponent<Rigidbody2D> ();
			}
			// A fireball that has already exploded cannot be put out; turnedOff then blocks any
			// later Explosion.
			if (!explosion) {
				if (flameInstance != null) {
					flameInstance.setParameterValue ("Transition Flame", 0.9f);
				}
				turnedOff = true;
				m_SkeletonAnimation.loop = false;
				m_SkeletonAnimation.AnimationName = "waterkilled";
				Destroy (m_Body);
				Destroy (gameObject, 0.4f);
			}
		}
	}

}
