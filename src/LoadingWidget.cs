/*
 * Loading overlay that shows a text and an animated cat, and keeps itself across scene loads.
 * Start sets the singleton instance and caches both children, so EnableLoading and DisableLoading
 * rely on Start having run.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash
{
	public class LoadingWidget : Singleton<LoadingWidget> {
		TextMesh loadingText;
		SkeletonAnimation loadingCat;
		
		void Start () {
			_instance = this;
			// Keeps this object alive across scene loads, so one overlay serves every load.
			GameObject.DontDestroyOnLoad(this.gameObject);
			
			loadingText = transform.Find("LoadingText").GetComponent<TextMesh>();
			loadingCat = transform.Find("LoadingCat").GetComponent<SkeletonAnimation>();
		}
		
		public void EnableLoading(string text) {
			loadingText.text = text;
			TextOutline.UpdateOutlines(loadingText);
			
			loadingText.gameObject.SetActive(true);
			loadingCat.gameObject.SetActive(true);
		}
		
		public void DisableLoading() {
			loadingText.gameObject.SetActive(false);
			loadingCat.gameObject.SetActive(false);
		}
		
		public override void OnDestroy ()
		{
		}
	}
}
