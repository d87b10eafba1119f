/*
 * Runs the in-match pause overlay. Awake links up to four PauseChar slots back to this screen and
 * fills the translated texts. Pause freezes time and audio and records who paused, and Play undoes
 * that. Update ends the match once every playing human has voted to quit, or in expo mode once the
 * timer runs out. Init re-evaluates every slot from the game data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Splash
{
	public class PauseScreen : MonoBehaviour, ILanguageUpdater
	{
		protected GameManager gameManager;
				
		protected PauseChar[] playerPanel;

		public PlayerNumber playerNmbPause;

		protected PlayerPausedImage playerPaused;

		Text hasPausedText;
		Text allMustText;
		Text toExitText;
		
		/// <summary>
		/// Advanced with gameManager.realtimeDeltaTime because Pause sets Time.timeScale to 0,
		/// which stops scaled time; it is reset on every Pause.
		/// </summary>
		protected Chronometer m_PauseTimer = new Chronometer (30.0f, 30.0f);
		
		protected virtual void Awake ()
		{
			playerPaused = transform.Find("PlayerPausedImg").GetComponent<PlayerPausedImage>();
			gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
			
			playerPanel = new PauseChar[4];
			GameObject playerPanelObject = transform.Find ("PauseMenuPanel").gameObject;
			for (int i = 0; i < playerPanelObject.transform.childCount; i++) {
				// Pause looks up a slot by player number minus one, so the child order under
				// PauseMenuPanel must match each slot's playerNmb.
				playerPanel [i] = playerPanelObject.transform.GetChild (i).gameObject.GetComponent<PauseChar> ();
				playerPanel [i].pauseScreen = this;
			}
			hasPausedText = transform.Find ("HasPaused").GetComponent<Text>();
			allMustText = transform.Find ("AllMust").GetComponent<Text>();
			toExitText =  transform.Find ("ToExit").GetComponent<Text>();
			UpdateLanguage ();
		}

		public virtual void Init ()
		{
			foreach (PauseChar pc in playerPanel) {
				pc.Init();
			}
		}

		protected virtual void Update ()
		{
			m_PauseTimer.Update (gameManager.realtimeDeltaTime);
			int playingCount = 0;
			int selectedCount = 0;
			for (int i = 0; i < playerPanel.Length; i++) {
				if (playerPanel [i].isPlaying) {
					playingCount++;
					if (playerPanel [i].selected) {
						selectedCount ++;
					}
				}
			}
			// The vote passes only when every playing slot is selected and at least one slot
			// plays. With three playing and two selected the screen waits, and with none playing
			// only the expo timer can end it. The Exited check blocks a repeated exit by vote.
			if ((!gameManager.Exited && selectedCount == playingCount && playingCount != 0) || (SingletonScriptableObject<GlobalConfig>.Instance.expoMode && m_PauseTimer.Over())) {
				ExitGame ();
			}
			
		}

		public virtual void Pause(PlayerNumber startedPlayer) {
			// Pausing is refused during the intro and during arcade explosions, white flashes,
			// fade-outs and phase changes.
			if (gameManager.Intro || (ArcadeManager.instance != null && (ArcadeManager.instance.exploding || ArcadeManager.instance.white || ArcadeManager.instance.fadingOut || ArcadeManager.instance.betweenPhase))) {
				return;
			}
			gameObject.SetActive(true);
			SingletonScriptableObject<MusicManager>.Instance.PauseMusic (true);
			SingletonScriptableObject<SoundManager>.Instance.PauseSounds (true);
			foreach (GameObject g in gameManager.players) {
				if (g != null && g.GetComponent<PlayerCharacter> () != null) {
					g.GetComponent<PlayerCharacter> ().soundManager.Pause ();
				}
			}   
			Debug.Log ("PAUSE: " + startedPlayer);
			playerNmbPause = startedPlayer;
			foreach (PauseChar pc in playerPanel) {
				pc.selected = false;
			}
			m_PauseTimer.Reset ();
			gameManager.isPause = true;
			// Disarms start for the pausing player so that PauseChar.Update does not read the same
			// press as resume.
			playerPanel[(int)startedPlayer-1].canQuitStart = false;
			playerPaused.SetPlayer((int) startedPlayer);
			Time.timeScale = 0.0f;
		}

		public virtual void Play() {
			Debug.Log ("PLAY");
			SingletonScriptableObject<MusicManager>.Instance.PauseMusic (false);
			SingletonScriptableObject<SoundManager>.Instance.PauseSounds (false);
			foreach (GameObject g in gameManager.players) {
				if (g != null && g.GetComponent<PlayerCharacter> () != null) {
					g.GetComponent<PlayerCharacter> ().soundManager.Play ();
				}
			}
			gameManager.isPause = false;
			// Restores the time scale to 1, not to any earlier value.
			Time.timeScale = 1.0f;
			gameObject.SetActive (false);
		}

		protected void ExitGame() {
			// Unfreezes time and resumes music before handing the exit to the game manager.
			gameManager.UnfreezeTime ();
			SingletonScriptableObject<MusicManager>.Instance.PauseMusic (false);
			gameManager.ExitGame (null);	
			gameObject.SetActive (false);
		}

		public void UpdateLanguage () {
			// Removes the player_1 word from the player_1_pause text, leaving the rest of the
			// phrase.
			hasPausedText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.player_1_pause).ToUpper().Replace(SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.player_1).ToUpper(), string.Empty);
			string completeText = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.player_pause_text).ToUpper();
			string mustText = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.a_button).ToUpper();
			// Splits the pause text around the button word and drops the word itself. With
			// "EVERYONE PRESS (X) TO QUIT" and "(X)", the index is 15, giving "EVERYONE PRESS "
			// and " TO QUIT". The button word must occur in the text, since IndexOf returns -1
			// otherwise and Substring then throws.
			int indexOfMust = completeText.IndexOf(mustText);
			allMustText.text = completeText.Substring(0, indexOfMust);
			toExitText.text = completeText.Substring(indexOfMust + mustText.Length, completeText.Length - (indexOfMust + mustText.Length));
		}
	}
}
