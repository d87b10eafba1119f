/*
 * Moves this sprite to the mouse's world position at z 0 every frame and keeps point offset from
 * it by half the sprite's bounds. Init shows the team's sprite, with teamNumber 1-based, for a
 * cursor owned by a player.
 */
using UnityEngine;

namespace Splash
{
	public class MouseCursor : MonoBehaviour
	{
		private void Start()
		{
			this.mouseCursorRenderer = base.GetComponent<SpriteRenderer>();
		}

		public void Init()
		{
			this.mouseCursorRenderer = base.GetComponent<SpriteRenderer>();
			if (this.playerNumber != PlayerNumber.NONE)
			{
				this.mouseCursorRenderer.sprite = this.mouseSprites[this.teamNumber - 1];
			}
		}

		private void Update()
		{
			base.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition).withZ(0f);
			this.point = base.transform.position;
			if (this.mouseCursorRenderer != null)
			{
				this.point += this.mouseCursorRenderer.bounds.size / 2f;
			}
		}

		[SerializeField]
		private Sprite[] mouseSprites;

		public int teamNumber;

		private SpriteRenderer mouseCursorRenderer;

		public Vector3 point;

		public PlayerNumber playerNumber = PlayerNumber.NONE;
	}
}
