/*
 * A water segment of a cannon stream that picks its sprite each physics step from how close its
 * right and left neighbours are. When it finishes, it sprays four particle effects.
 */
using UnityEngine;

namespace Splash{
	public class CanonWater : Wata {
		public CanonWater rightWata;
		public CanonWater leftWata;
		public LeftWata betweenWata;

		public Sprite cannonWata;
		public Sprite wataMiddle;
		public Sprite wataBack;
		public Sprite wataFront;

		public const float maxDistance = 2.0f;
		public const float canonSpeed = 20.0f;

		public WataEffect fxPrefab;
		const int particuleNmb = 4;

		protected override void Start () {
			base.Start ();
			// Draws the linking line at the same sorting order as this segment's sprite so they
			// layer together.
			betweenWata.GetComponent<LineRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
		}

		void Update(){
		}

		protected override void FixedUpdate() {
			base.FixedUpdate ();

			// Sprite choice, with a missing neighbour counted as far: both within 2 units gives no
			// sprite, only right gives wataBack, only left gives wataFront, and neither gives
			// cannonWata.
			if (rightWata != null) {
				if ((rightWata.transform.position - transform.position).magnitude < maxDistance && leftWata != null) {
					if ((leftWata.transform.position - transform.position).magnitude < maxDistance) {
						GetComponent<SpriteRenderer> ().sprite = null;
						return;
					}
				}
			}
			if (rightWata != null) {
				if ((rightWata.transform.position - transform.position).magnitude < maxDistance) {
					GetComponent<SpriteRenderer> ().sprite = wataBack;
					return;
				}
			}
			if (leftWata != null) {
				if ((leftWata.transform.position - transform.position).magnitude < maxDistance) {
					GetComponent<SpriteRenderer> ().sprite = wataFront;
					return;
				}
			}
			GetComponent<SpriteRenderer> ().sprite = cannonWata;
		}

		/// <summary>
		/// Spawns one short-lived effect per quadrant: effect i gets an angle between 90i and 90i +
		/// 90, e.g. i = 2 lands between 180 and 270.
		/// </summary>
		public override void Finish(){
			for (int i=0; i< particuleNmb; i++) {
				WataEffect p = Instantiate (fxPrefab);
				p.transform.position = transform.position;
				p.initAngle = Random.Range (0, 90f) + 90f * i;
				p.maxSpeed = 2.0f;
				p.timeToLive = 0.2f;
			}
			base.Finish ();
		}
	}

}
