/*
 * A selectable menu button drawn as a sprite over a shadow sprite, with an optional translated
 * label. Start caches the button's sprite bounds and the label's starting character size, then
 * fills the label. Select and UnSelect swap sprites and shift the button against its shadow.
 * Contains hit-tests a world point against the cached bounds, and UpdateLanguage refits the label
 * whenever the language changes.
 */
using UnityEngine;

namespace Splash
{
	public class MenuEntry : MonoBehaviour, ILanguageUpdater
	{
		[SerializeField] private SpriteRenderer menuEntryRenderer;
		[SerializeField] private SpriteRenderer shadowRenderer;
		[SerializeField] private Sprite selectedSprite;
		[SerializeField] private Sprite unselectedSprite;
		
		/// <summary>
		/// Bounds of the sprite asset in its own space, cached once in Start, so they carry no
		/// position of their own.
		/// </summary>
		private Bounds boxBounds;
		
		public bool selected = false;
		
		[SerializeField] protected TextCode textCode = TextCode.NOTEXT;
		[SerializeField] protected TextMesh buttonTextMesh;
		
		/// <summary>
		/// The character size from the scene, restored before every refit so that shrinking never
		/// compounds across language changes.
		/// </summary>
		private float originalCharSize;

		protected virtual void Start ()
		{
			if (transform.Find("shadow")) {
				shadowRenderer = transform.Find("shadow").GetComponent<SpriteRenderer>();
			}
			menuEntryRenderer = GetComponent<SpriteRenderer>();

			if (menuEntryRenderer != null) {
				boxBounds = menuEntryRenderer.sprite.bounds;
			}

			if (buttonTextMesh != null) {
				originalCharSize = buttonTextMesh.characterSize;
				UpdateLanguage ();
			}
		}

		public virtual void Select (bool move = true)
		{
			if (menuEntryRenderer != null) {
				menuEntryRenderer.sprite = selectedSprite;
			}

			if (move) {
				// Places the button 0.2 left and 0.2 up from the shadow, then gives the shadow the
				// same local offset, so the shadow keeps its world spot. The gap grows from
				// UnSelect's 0.1 to 0.2.
				if (shadowRenderer != null) {
					transform.position = shadowRenderer.transform.position - new Vector3(0.2f, -0.2f, 0f);
					shadowRenderer.transform.localPosition = new Vector3 (0.2f, -0.2f, 0f);
				}
			}

			selected = true;
		}

		public virtual void UnSelect (bool move = true)
		{
			if (menuEntryRenderer != null) {
				menuEntryRenderer.sprite = unselectedSprite;
			}
			if (move) {
				if (shadowRenderer != null) {
					transform.position = shadowRenderer.transform.position - new Vector3(0.1f, -0.1f, 0f);
					shadowRenderer.transform.localPosition = new Vector3 (0.1f, -0.1f, 0f);
				}
			}
			selected = false;
		}

		public virtual bool Contains (Vector3 point)
		{
			// Only translation is removed from the point, so the test uses the unscaled, unrotated
			// sprite bounds around the pivot.
			return boxBounds.Contains(point - transform.position);
		}

		public virtual void UpdateLanguage ()
		{
			if (textCode != TextCode.NOTEXT && !string.IsNullOrEmpty (SingletonScriptableObject<TextLanguages>.Instance.GetWord (textCode)) && buttonTextMesh != null) {
				// Every translated label gets a leading space and upper case; an empty word leaves
				// the old text in place.
				buttonTextMesh.text = " " + SingletonScriptableObject<TextLanguages>.Instance.GetWord (textCode).ToUpper ();
				buttonTextMesh.characterSize = originalCharSize;
				if (buttonTextMesh.GetComponent<Text2D>() != null 
				    && buttonTextMesh.GetComponent<Text2D>().maxSize != 0 
				    && buttonTextMesh.GetComponent<Text2D>().maxSize < buttonTextMesh.text.Length)
				{
						// Fits by character count: an original size of 0.1, maxSize 8 and a
						// 10-character label give 0.1 × 8 / 10 = 0.08.
						buttonTextMesh.characterSize = originalCharSize * buttonTextMesh.GetComponent<Text2D>().maxSize /buttonTextMesh.text.Length;
				}
				else if (buttonTextMesh.GetComponent<MeshRenderer> ().bounds.size.x > boxBounds.size.x) {					
						// Otherwise fits by width: a label rendering 4 units wide in a 3-unit box
						// is scaled to three quarters of the original size.
						buttonTextMesh.characterSize = originalCharSize * boxBounds.size.x / buttonTextMesh.GetComponent<MeshRenderer> ().bounds.size.x;
				}
				TextOutline.UpdateOutlines (buttonTextMesh);
			}
		}
	}
}
