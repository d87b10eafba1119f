/*
 * A pickup that falls straight down at speed 3 through its Rigidbody2D velocity. Landing on Ground
 * or MovingPlatform stops it, parents it to that object so it rides along, and destroys it seven
 * seconds later. Touching GameLimit destroys it at once, and Start removes it immediately when no
 * GameManager is assigned or the game has exited.
 */
using UnityEngine;

namespace Splash
{
	public class Item : MonoBehaviour
	{
		private void Start()
		{
			if (this.gameManager == null || this.gameManager.Exited)
			{
				Destroy(base.gameObject);
				return;
			}
			this.m_Body = base.GetComponent<Rigidbody2D>();
			this.m_Body.velocity = new Vector2(0f, -this.speed);
		}

		private void Update()
		{
			if (this.end)
			{
				this.endTimer.Update(Time.deltaTime);
				if (this.endTimer.time < 2f)
				{
					// It blinks on a 0.3 s cycle and is hidden for the first 0.15 s of each cycle,
					// so it is hidden at time 0.4 and shown at 0.5.
					if (this.endTimer.time % 0.3f < 0.15f)
					{
						base.GetComponent<MeshRenderer>().enabled = false;
					}
					else
					{
						base.GetComponent<MeshRenderer>().enabled = true;
					}
				}
			}
		}

		private void OnTriggerEnter2D(Collider2D collider)
		{
			if (LayerMask.LayerToName(collider.gameObject.layer) == "Ground" || LayerMask.LayerToName(collider.gameObject.layer) == "MovingPlatform")
			{
				if (this.m_Body != null)
				{
					this.m_Body.velocity = default(Vector2);
				}
				base.transform.parent = collider.gameObject.transform;
				Destroy(base.gameObject, 7f);
				this.end = true;
				this.endTimer.Reset();
				return;
			}
			if (LayerMask.LayerToName(collider.gameObject.layer) == "GameLimit")
			{
				Destroy(base.gameObject);
				return;
			}
		}

		private Rigidbody2D m_Body;

		private float speed = 3f;

		private bool end;

		private Chronometer endTimer = new Chronometer(-1f, 7f);

		public GameManager gameManager;

		public bool used;

		public ItemType itemType;
	}
}
