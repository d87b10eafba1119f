/*
 * Pause-menu button that writes its localized label in upper case at Start and, when highlighted,
 * swaps its sprite and moves its shadow from (10, -10) to (20, -20). The move argument of Select
 * and UnSelect is not read.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Splash {
	public class TutorialOptionItem : MonoBehaviour {

		[SerializeField] Sprite selectedSprite;
		[SerializeField] Sprite unselectedSprite;
		[SerializeField] Image shadowImage;
		[SerializeField] Image buttonImage;
		[SerializeField] Text buttonText;
		[SerializeField] TextCode textCode;

		void Start() {
			if (buttonText != null) {
				buttonText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord (textCode).ToUpper ();
			}
		}

		public void UnSelect (bool move = true) {
			if (buttonImage != null) {
				buttonImage.sprite = unselectedSprite;
				shadowImage.rectTransform.anchoredPosition = new Vector2 (1f, -1f) * 10f;
			}
		}

		public void Select (bool move = true) {
			if (buttonImage != null) {
				buttonImage.sprite = selectedSprite;
				shadowImage.rectTransform.anchoredPosition = new Vector2 (1f, -1f) * 20f;
			}
		}
	}
}
