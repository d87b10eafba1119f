/*
 * One player's slot on the pause screen. Init decides from the game data whether the slot counts
 * as a playing human. While it does and has a controller, Update lets that player vote to quit
 * with confirm, withdraw the vote with cancel, and resume with start if they opened the pause.
 * PauseScreen reads selected and isPlaying to count votes and disarms canQuitStart when pausing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Splash
{
	public class PauseChar : MonoBehaviour
	{
		public PlayerNumber playerNmb;

		[SerializeField]
		private GameManager gameManager;
		public bool selected = false;
		public PauseScreen pauseScreen;
		private Text exitText;
		public Sprite unselectedSprite;
		public Sprite selectedSprite;

		private Image m_Image;
		public bool isPlaying = true;
		/// <summary>
		/// Stays false from Pause until a frame where start was not pressed, so the press that
		/// opened the pause cannot also close it.
		/// </summary>
		public bool canQuitStart = true;

		// Use this for initialization
		void Start ()
		{
			exitText = transform.Find ("Quit").gameObject.GetComponent<Text> ();
			Init ();
			
		}

		public void Init ()
		{
			m_Image = GetComponent<Image> ();
			gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
			// The slot counts as playing only for a ready human player with a character whose
			// index fits the characters array, and who has a controller or is the keyboard player.
			if (gameManager.gameData.characters.Length > (int)playerNmb - 1 && gameManager.gameData.characters [(int)playerNmb - 1] != CharaName.NONE && !gameManager.gameData.ia [(int)playerNmb - 1] && gameManager.gameData.playerReady [(int)playerNmb - 1]) {
				if (gameManager.gameData.controls [(int)playerNmb - 1] != ControllerNumber.NONE || gameManager.gameData.keyboardPlayer == playerNmb) {
					m_Image.sprite = selectedSprite;
					isPlaying = true;
				} else {
					m_Image.sprite = unselectedSprite;
					isPlaying = false;
				}
			} else {
				m_Image.sprite = unselectedSprite;
				isPlaying = false;
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Input is read only for slots that have a controller assigned or are the keyboard player.
			if (isPlaying && (gameManager.gameData.controls [(int)playerNmb - 1] != ControllerNumber.NONE || gameManager.gameData.keyboardPlayer == playerNmb)) {
				
				
				if (Singleton<SplashInputManager>.Instance.GetButton (playerNmb, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED)) {
					selected = true;
					exitText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord (TextCode.quit).ToUpper ();
				}
				if (Singleton<SplashInputManager>.Instance.GetButton (playerNmb, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED)) {
					selected = false;
					exitText.text = string.Empty;
				}
				
				// Only the player who opened the pause can resume with start.
				if (canQuitStart && Singleton<SplashInputManager>.Instance.GetButton (playerNmb, SplashInputManager.ButtonAction.START, SplashInputManager.ButtonStatus.WAS_PRESSED) && pauseScreen.playerNmbPause == playerNmb) {
					Debug.Log ("QUIT START PLAYER: " + playerNmb);
					pauseScreen.Play ();
				} else if (!Singleton<SplashInputManager>.Instance.GetButton (playerNmb, SplashInputManager.ButtonAction.START, SplashInputManager.ButtonStatus.WAS_PRESSED)) {
					canQuitStart = true;
				}
			}
		}
	}
}
