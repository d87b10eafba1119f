/*
 * Shows or hides a back prompt whose white bar is driven by the x offset of its mask texture:
 * SetBarValue(0) gives -1, the same as the reset in SetActive, and SetBarValue(1) gives 0.
 */
using UnityEngine;

namespace Splash
{
	public class BackButton : MonoBehaviour {
		[SerializeField] private SpriteRenderer whiteBar;
		
		public void SetActive() {
			whiteBar.material.SetTextureOffset("_MaskTex", Vector2.zero.withX(-1f));
			gameObject.SetActive(true);
		}
		
		public void SetInactive() {
			gameObject.SetActive(false);
		}
		
		public void SetBarValue(float value) {
			whiteBar.material.SetTextureOffset("_MaskTex", Vector2.zero.withX(value - 1));
		}
	}
}
