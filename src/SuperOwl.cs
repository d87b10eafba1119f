/*
 * Drives an owl super that circles a fixed center point with a growing radius, and also the plume
 * effect that is spawned when it ends. A SuperOwl in the FX state only times its explosion
 * animation and skips all orbit logic. In the SUPER state, Start fixes the orbit center below the
 * spawn point and Update lets either input or the AI turn the orbit through Move. Update also
 * keeps the center following a moving camera by using an offset stored at start. When the timer
 * runs out, Finish drops the origin player at the orbit center and spawns the plume object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Splash
{
    public class SuperOwl : Super
    {
        public enum State
        {
            SUPER,
            FX,
        };

        [SerializeField]
		private GameObject			plumesFX;

        /// <summary>
        /// Orbit radius reached when the super timer's Current() is 1; Move interpolates toward it
        /// from amplitude.
        /// </summary>
        public static float     maxAmplitude = 3.5f;
		public State			state;
        private float           amplitude = 2.5f;
        /// <summary>
        /// Tilt units per full revolution, so tilt/period of 0.25 is a quarter turn.
        /// </summary>
        private float           period = 1.0f;
        private float           tilt;
        private Vector3         originPos;

		/// <summary>
		/// Square of side 8 around the orbit center, set in Start; the AI only aims at enemies
		/// inside it.
		/// </summary>
		private Box				areaZone = Box.None;

		[FMODUnity.EventRef]
		[SerializeField]
		private string			superOwlEvent;



		public Vector3			rotationCenter;
		[SerializeField]
		private float			debugAngle;

        protected override void Start()
        {
            // Setup FX
			if (state == State.FX)
            {
                m_Anim = GetComponent<Spine.Unity.SkeletonAnimation>();
                // The effect's timer lasts exactly as long as the explosion animation.
                superTimer.period = m_Anim.skeletonDataAsset.GetSkeletonData(false).FindAnimation("Owl_explosion").duration;
				superTimer.Reset();
            }
			else
            {
                // Setup super
                base.Start();

				SoundManager.PlayOneShot(superOwlEvent, transform.position);

                superTimer.period = m_Anim.skeletonDataAsset.GetSkeletonData(false).FindAnimation("super").duration;
				superTimer.Reset();
                // Raises the owl one unit, then stores its position minus the moving camera's
                // offset so Update can rebuild the orbit center from that offset each frame.
                this.transform.position += new Vector3(0.0f, 1.0f, 0.0f);
                this.originPos = this.transform.position;
                if (Camera.main.GetComponent<MovingCamera>())
                {
                    this.originPos -= Camera.main.GetComponent<MovingCamera>().movingPos;
                }
                // The center sits amplitude below the owl, so at tilt 0 the orbit's cosine term
                // puts the owl straight above it.
                this.rotationCenter = this.transform.position - new Vector3(0.0f, amplitude, 0.0f);
				this.areaZone = new Box(this.rotationCenter, 8 * Vector3.one);
            }
        }

        protected override void Update()
        {
            superTimer.Update(Time.deltaTime);

			if (state == State.FX)
            {
                // The collision object is set inactive on every frame where more than 0.1 s of the
                // explosion remains.
                if (superTimer.period - superTimer.time > 0.1f)
                {
                    this.collision.gameObject.SetActive(false);
                }
				return;
            }

            if (superTimer.Over())
            {
                // Finish runs here, but the rest of this frame's update still executes.
                Finish();
            }

			if (this.AI)
			{
				var foundPlayersAngle = new List<float>();
				foreach (GameObject go in m_GameManager.players)
				{
					if (go)
					{
						var player = go.GetComponent<PlayerCharacter>();
                        // Only enemies of another team inside areaZone count, and only if they are
                        // not invincible, respawning, ghosted or carrying a gold pack.
                        if (player && player.playerNumber != m_PlayerNumber && this.areaZone.posInBox(player.transform.position) && !player.isInvincible() && !player.isRespawning && !player.GetComponent<GhostPlayer>().enabled && !player.playerItems.GoldPack && player.teamNumber != m_TeamNumber)
                        {
							var dir = (player.transform.position - rotationCenter).normalized;
							// Atan2(x, y) covers the full circle, matching the orbit's sin/cos
							// mapping; the wrap checks keep the angle in (-180, 180].
							var angle = Mathf.Atan2(dir.x, dir.y) / Mathf.PI * 180;
							if (angle > 180) // (-180, 180]
							{
								angle -= 360;
							}
							if (angle < -180)
							{
								angle += 360;
							}
							if (Debug.isDebugBuild)
							{
								Debug.Log("SuperOwl AI: " + player.transform.position + " " + this.rotationCenter + " " + angle);
							}
							foundPlayersAngle.Add(angle);
                        }
                    }
				}
				// Let's find the closest player
				if (foundPlayersAngle.Count > 0)
				{
					// C# % keeps the sign, so the value lies in (-360, 360) before the wrap.
					// Example: tilt 0.25 with period 1 gives 90, the same angle Atan2 gives for a
					// player straight to the right of the center.
					var angle = (this.tilt / period * 360) % 360; // Get the tilt angle between (-180, 180]
					if (angle > 180)
					{
						angle -= 360;
					}
					if (angle < -180)
					{
						angle += 360;
					}
					var minAngle = 360.0f;
					foreach (var a in foundPlayersAngle)
					{
						// Signed shortest turn from the owl to the player. Example: a player at
						// 170 and an owl at -170 give 340, which is wrapped to -20.
						var diff = a - angle;
						if (diff > 180)
						{
							diff -= 360;
						}
                        if (diff < -180)
                        {
                            diff += 360;
                        }
                        if (Mathf.Abs(diff) < Mathf.Abs(minAngle))
						{
							minAngle = diff;
							this.debugAngle = a;
						}
					}
					// Move towards if not correctly oriented
					if (Mathf.Abs(minAngle) > 5.0f)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log(this.debugAngle);
						}
						// A positive diff means the player lies at a larger angle, and a positive
						// move.x raises tilt in Move, so the sign turns the owl the short way
						// round. Within 5 degrees the owl holds still.
						this.move = new Vector2(Mathf.Sign(minAngle), 0.0f);
					}
				}
			}

			base.Update();
            if (Camera.main.GetComponent<MovingCamera>())
            {
                // Rebuilds the center from the stored offset so the orbit follows the camera.
                this.rotationCenter = this.originPos + Camera.main.GetComponent<MovingCamera>().movingPos - new Vector3(0.0f, amplitude, 0.0f);
            }
			if (this.AI)
			{
				// Steering is cleared so that the next frame starts from zero and stays zero if no
				// target is found.
				this.move = Vector3.zero;
			}
        }

        protected override void Move(Vector2 move, Vector2 attack, bool button)
        {
            // Rotation
            if (move.x > 0.1f || move.x < -0.1f)
            {
                this.transform.eulerAngles -= new Vector3(0, 0, move.x * 600.0f * Time.deltaTime);
                // The sprite spins 600 degrees per second per unit of input. The next assignment
                // places the owl at angle 2π·tilt/period clockwise from straight up, at radius 2.5
                // when Current() is 0 growing to 3.5 at 1.
                this.tilt += move.x * Time.deltaTime;
            }
            // Amplitude
            this.transform.position = this.rotationCenter + (this.amplitude + (SuperOwl.maxAmplitude - this.amplitude) * this.superTimer.Current()) * new Vector3(Mathf.Sin(2 * Mathf.PI * (tilt / period)), Mathf.Cos(2 * Mathf.PI * tilt / period), 0);
        }

        protected override void Finish()
        {
            if (state == State.FX)
            {
                return;
            }
			// The origin player reappears at the orbit center, not at the owl's last position.
			m_OriginPlayer.transform.position = this.rotationCenter;
            SpawnPlumes();
            base.Finish();
        }

        private void SpawnPlumes()
        {
            if (state == State.FX)
            {
                return;
            }
            GameObject plumes = Instantiate(plumesFX);
            plumes.transform.position = transform.position;
            // Copies ownership onto the SuperOwl of the spawned plume object, which is destroyed
            // after 1.333 s.
            plumes.GetComponent<SuperOwl>().m_PlayerNumber = this.m_PlayerNumber;
            plumes.GetComponent<SuperOwl>().m_TeamNumber = this.m_TeamNumber;
            Destroy(plumes, 1.333f);
        }
    }
}
