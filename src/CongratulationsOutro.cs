/*
 * Fades a set of sprites and text meshes from transparent to opaque white. FadeIn sets every alpha
 * to zero and restarts the timer. Update then copies the timer's Current value into each alpha
 * until the timer is over, and FinishFading pins the alphas at one.
 */
using UnityEngine;

namespace Splash {
	public class CongratulationsOutro : MonoBehaviour {
		#region Attributes

		[SerializeField] SpriteRenderer[] renderers;
		[SerializeField] TextMesh[] textRenderers;

		private Chronometer fadingTimer = new Chronometer(-1, 1.5f);
		private bool fadingIn = false;

		#endregion

		#region Methods

		void Start() {}

		/// <summary>
		/// Text outlines are refreshed only here at the end, so they are not redrawn during the
		/// fade itself.
		/// </summary>
		private void FinishFading()
		{
			foreach(SpriteRenderer renderer in renderers) {
				renderer.color = Color.white.withAlpha(1f);
			}
			foreach(TextMesh renderer in textRenderers) {
				renderer.color = Color.white.withAlpha(1f);
				renderer.GetComponent<TextOutline>().UpdateOutlines();
			}
			fadingIn = false;
		}

		public void FadeIn()
		{
			foreach(SpriteRenderer renderer in renderers) {
				renderer.color = Color.white.withAlpha(0f);
			}
			foreach(TextMesh renderer in textRenderers) {
				renderer.color = Color.white.withAlpha(0f);
			}
			fadingIn = true;
			fadingTimer.Reset();
		}

		void Update() {
			if(fadingIn) {
				fadingTimer.Update(Time.deltaTime);
				if(fadingTimer.Over()) {
					FinishFading();
				} else {
					foreach(SpriteRenderer renderer in renderers) {
						renderer.color = Color.white.withAlpha(fadingTimer.Current());
					}
					foreach(TextMesh renderer in textRenderers) {
						renderer.color = Color.white.withAlpha(fadingTimer.Current());
					}
				}
			}
		}

		#endregion
	}
}
