/*
 * Shows a character-unlock screen that saves progress, plays a sound and shows the unlocked
 * character's portrait, then hands control back to the game after a timer or a button press.
 * UpdateCharacter starts the sequence: it kicks off the save, resets the timer and hides
 * everything under the GameManager object. Update advances the timer each frame while the menu is
 * active, and Confirm and MenuButton can end the screen early. All three exits wait while
 * GlobalConfig reports loading, and all go through SwitchToNextMenu, which clears the unlock state
 * held in CharacterManager.
 */
using UnityEngine;

namespace Splash {
	public class CharaUnlockMenu : MenuParent {
		#region Attributes

		private Chronometer charaUnlockTimer = new Chronometer(-1, 5.0f);
		[SerializeField] private Texture[] charactersPortraits;
		[SerializeField] private MeshRenderer portraitRenderer;
		[FMODUnity.EventRef, SerializeField] private string achievementSound;

		#endregion

		#region Methods

		/// <summary>
		/// Shows the loading widget and runs the global config write as a coroutine on this
		/// component, so it advances over later frames instead of finishing inside this call.
		/// </summary>
		public void SaveData()
		{
			Singleton<LoadingWidget>.Instance.EnableLoading(TextCode.saving_data + "...");
			StartCoroutine(GlobalConfig.Instance.WriteCoroutine());
		}

		protected override void Update() 
		{
			base.Update();

			if(isActive) {
				// Starts the arcade fade-out at most once: while the arcade manager is white and
				// not already fading out.
				if(ArcadeManager.instance != null && ArcadeManager.instance.white && !ArcadeManager.instance.fadingOut) {
					ArcadeManager.instance.FadeOut();
				}

				charaUnlockTimer.Update(Time.deltaTime);
				if(charaUnlockTimer.Over() && !GlobalConfig.Instance.loading) {
					SwitchToNextMenu();
				}
			}
		}

		/// <summary>
		/// Portraits are indexed by the enum's integer value, so charactersPortraits must be
		/// ordered to match CharaName. Every direct child of the object named GameManager is
		/// deactivated, and nothing is hidden if no such object exists.
		/// </summary>
		public void UpdateCharacter(CharaName charaUnlocked)
		{
			SaveData();
			SoundManager.PlayOneShot(achievementSound, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
			portraitRenderer.material.SetTexture("_MainTex", charactersPortraits[(int)charaUnlocked]);
			charaUnlockTimer.Reset();
			if(GameObject.Find("GameManager") != null) {
				var gameRoot = GameObject.Find("GameManager").transform;
				foreach(Transform subMenu in gameRoot) {
					subMenu.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Hides the loading widget and resets the unlock flags to NONE and false before the menu
		/// manager transitions with the game manager.
		/// </summary>
		private void SwitchToNextMenu()
		{
			Singleton<LoadingWidget>.Instance.DisableLoading();
			CharacterManager.Instance.charaUnlocked = CharaName.NONE;
			CharacterManager.Instance.isCharaUnlocked = false;
			menuManager.TranstionWithGameManager(true);
		}

		protected override void Cancel() {}

		protected override void Confirm()
		{
			if(isActive && !GlobalConfig.Instance.loading) {
				SwitchToNextMenu();
			}
		}

		protected override void MenuButton()
		{
			if(isActive && !GlobalConfig.Instance.loading) {
				SwitchToNextMenu();
			}
		}

		protected override void MoveDown() {}

		protected override void MoveLeft() {}

		protected override void MoveRight() {}

		protected override void MoveUp() {}

		#endregion
	}
}
