/*
 * Scrolls a credits text block upward while the menu is active, then returns to the main menu. The
 * text is built from localized headings plus fixed name lists. It is rebuilt whenever the language
 * changes, and its rendered height sets where the scroll ends. Input changes the scroll speed by
 * scaling how fast the timer advances.
 */
using UnityEngine;

namespace Splash {
	public class Credits : MenuParent, ILanguageUpdater {
		#region Attributes

		[SerializeField] TextMesh creditsTextMesh;
		private Chronometer creditsTimer = new Chronometer(-1, 20f);
		private float speed = 1f;
		private float height;
		[SerializeField] GameObject topUi;

		/// <summary>
		/// Name entries are inserted as they are, without translation, and are uppercased when the
		/// text is built.
		/// </summary>
		private const string game_programmer = "Sam Rivers";
		private const string game_artist = "Lee Morgan";
		private const string sound_designer = "Noa Brooks";
		private const string composer = "Max Harlow\nRene Castell";
		private const string voice_over = "Kim Ashford";
		private const string translator = "Jo Whitfield\nPat Linden";
		private const string special_thanks = @"Robin Hale
Terry Vance
Jamie Quill
Casey Dorne
Morgan Pike
Avery Stone
";
		private const string special_thanks2 = @"POLYLAN
GENEVA GAMING CONVENTION
QWERTZ BAR
GAMEDEV MEETUP SUISSE ROMANDE
PRO HELVETIA
SWISS GAME DEVELOPER ASSOCIATION
OUR FAMILIES";

		protected override void Start()
		{
			base.Start();
			LanguageOption.SubscribeToLanguageUpdate(this);
			UpdateLanguage();
		}

		/// <summary>
		/// Drops the language subscription made in Start so a destroyed instance is not called
		/// back.
		/// </summary>
		private void OnDestroy()
		{
			LanguageOption.UnsubscribeToLanguageUpdate(this);
		}

		#endregion

		#region Methods

		protected override void Update() {
			base.Update();

			if(isActive) {
				// The timer advances by deltaTime times speed; at speed 4 each frame counts as
				// four frames.
				creditsTimer.Update(Time.deltaTime * speed);
				if(creditsTimer.Over()) {
					// Leaves the text at its end position, resets the arcade menu, goes to the
					// main menu, restores the top UI, sets two music parameters and returns speed
					// to 1.
					creditsTextMesh.transform.localPosition = Vector3.zero.withY(5.4f + height);
					(menuManager.GetMenu(MenuManager.StartingMenuIndex.ARCADE_MENU) as ArcadeScreenMenu).Reset();
					menuManager.MoveToMenu(MenuManager.StartingMenuIndex.MAIN_MENU, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.NONE);
					topUi.SetActive(true);
					MusicManager.Instance.SetParameter("Transition Arcade Outro", 0f);
					MusicManager.Instance.SetParameter("Transition Title", 0.5f);
					speed = 1f;
				} else {
					// The Y position moves from -8 to 5.4 plus the text height as Current goes
					// from 0 to 1, so the whole block clears the top however long the translation
					// is.
					creditsTextMesh.transform.localPosition = Vector3.zero.withY(Mathf.Lerp(-8f, 5.4f + height, creditsTimer.Current()));
				}
			}
		}

		/// <summary>
		/// Hides the top UI, restarts the timer and puts the text back at its start position. Speed
		/// is not reset here; it returns to 1 only when a scroll finishes.
		/// </summary>
		public override void SetActive()
		{
			base.SetActive();
			topUi.SetActive(false);
			creditsTimer.Reset();
			creditsTextMesh.transform.localPosition = Vector3.zero.withY(-8f);
		}

		/// <summary>
		/// Halves speed only when it is above 1, so Cancel never slows the scroll below normal,
		/// while MoveDown can.
		/// </summary>
		protected override void Cancel() {
			if(speed > 1f) {
				speed /= 2f;
			}
		}

		/// <summary>
		/// Each press doubles speed with no upper limit: 1, 2, 4, 8.
		/// </summary>
		protected override void Confirm() {
			speed *= 2f;
		}

		protected override void MenuButton() {
			speed *= 2f;
		}

		/// <summary>
		/// Halves speed with no lower limit, so repeated presses make the scroll very slow.
		/// </summary>
		protected override void MoveDown() {
			speed /= 2f;
		}

		protected override void MoveLeft() {}

		protected override void MoveRight() {}

		protected override void MoveUp() {
			speed *= 2f;
		}

		public void UpdateLanguage()
		{
			// Headings come from the language table and are joined with blank lines between
			// sections.
			creditsTextMesh.text = 
TextLanguages.Instance.GetWord(TextCode.credits1).ToUpper() + @"

" + 
TextLanguages.Instance.GetWord(TextCode.credits2).ToUpper() + @"

" + 
TextLanguages.Instance.GetWord(TextCode.credits3).ToUpper() + @"
" + 
game_programmer.ToUpper() + @"

" + 
TextLanguages.Instance.GetWord(TextCode.credits4).ToUpper() + @"
" + 
game_artist.ToUpper() + @"

EXECUTIVE PRODUCER
FRANKIE MOSS

TECHINCAL LEAD
DANA REEVE

" + 
TextLanguages.Instance.GetWord(TextCode.credits5).ToUpper() + @"
" + 
sound_designer.ToUpper() + @"

" + 
TextLanguages.Instance.GetWord(TextCode.credits6).ToUpper() + @"
" + 
composer.ToUpper() + @"

" + 
TextLanguages.Instance.GetWord(TextCode.credits7).ToUpper() + @"
" + 
voice_over.ToUpper() + @"

" + 
TextLanguages.Instance.GetWord(TextCode.credits7_5).ToUpper() + @"
" + 
translator.ToUpper() + @"

" + 
TextLanguages.Instance.GetWord(TextCode.credits8).ToUpper() + @"
" + 
special_thanks.ToUpper() + @"
" +
special_thanks2.ToUpper() + @"




" + 
TextLanguages.Instance.GetWord(TextCode.credits9).ToUpper();
			// Measured after the text is set so that the bounds match the current language.
			height = creditsTextMesh.GetComponent<MeshRenderer>().bounds.size.y;
			TextOutline.UpdateOutlines(creditsTextMesh);
		}

		#endregion
	}
}
