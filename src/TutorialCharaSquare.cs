/*
 * A character tile for the tutorial select screen. Start caches its portrait, white overlay and
 * sprite bounds, and in demo mode hides characters outside the demo list. Update blinks the
 * overlay while flashing, and Contains hit-tests a world point.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class TutorialCharaSquare : MonoBehaviour
{
	public CharaName charaName;

	[SerializeField]
	private Sprite blueBackground;

	[SerializeField]
	private Sprite grayBackground;

	public bool random;

	[SerializeField]
	private Sprite unknownChar;

	private SpriteRenderer charPortrait;

	private Bounds boxBounds;

	private SpriteRenderer whiteFlash;

	private bool flashing;

	private const float flashingPeriod = 0.12f;

	private Chronometer flashingTimer = new Chronometer(-1f, 0.5f);

	private void Start()
	{
		this.charPortrait = base.transform.Find("Img").GetComponent<SpriteRenderer>();
		this.boxBounds = base.GetComponent<SpriteRenderer>().sprite.bounds;
		this.whiteFlash = base.transform.Find("White").GetComponent<SpriteRenderer>();
		// A hidden tile shows the unknown sprite and reports CharaName.NONE; random tiles are
		// exempt.
		if (SingletonScriptableObject<GlobalConfig>.Instance && SingletonScriptableObject<GlobalConfig>.Instance.demoMode && !GameConst.demoChars.Contains(this.charaName) && !this.random)
		{
			this.charPortrait.sprite = this.unknownChar;
			this.charaName = CharaName.NONE;
		}
	}

	private void Update()
	{
		if (this.flashing)
		{
			this.flashingTimer.Update(Time.deltaTime);
			if (this.flashingTimer.Over())
			{
				this.flashing = false;
				this.whiteFlash.color = UnityEngine.Color.white.withAlpha(0f);
				return;
			}
			// The overlay is opaque for the first 0.06 s of each 0.12 s cycle: at 0.13 s the
			// remainder is 0.01, so the overlay shows.
			if (this.flashingTimer.CurrentTime() % 0.12f < 0.06f)
			{
				this.whiteFlash.color = UnityEngine.Color.white.withAlpha(1f);
				return;
			}
			this.whiteFlash.color = UnityEngine.Color.white.withAlpha(0f);
		}
	}

	public bool Contains(Vector3 point)
	{
		// The bounds are the sprite's local bounds, shifted only by position, so scale and
		// rotation are ignored.
		return this.boxBounds.Contains(point - base.transform.position);
	}
}
}
