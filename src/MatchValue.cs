/*
 * Shows the number of lives or minutes for the current match mode, with index + 1 as the shown
 * number. Here values only sets how many steps exist, because the text is built from the index.
 * The label and the stored field (stockNumber, or timeNumber in seconds) both follow
 * gameData.matchMode, which MatchType changes before it reruns this Start through Init.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class MatchValue : GameOptionItem
	{
		protected TextMesh textMesh;
		
		public MatchValue ()
		{}

		protected override void Start ()
		{
			// Fallback index, kept when matchMode is neither stocks nor time.
			index = 2;
			
			base.Start ();
			
			Debug.Log ("Match Value Option: " + menuDataManager.gameData.matchMode + " Value: " + menuDataManager.gameData.stockNumber + ", " + menuDataManager.gameData.timeNumber);
			
			textMesh = transform.Find ("Text").GetComponent<TextMesh> ();
			
			if (menuDataManager.gameData.matchMode == MatchMode.Stocks) {
				// Stocks map to a zero-based index: 3 stocks give index 2.
				index = menuDataManager.gameData.stockNumber - 1;
			} else if (menuDataManager.gameData.matchMode == MatchMode.Time) {
				// timeNumber is held in seconds: 180 seconds become 3 minutes, which is index 2.
				index = (int)(menuDataManager.gameData.timeNumber / 60f) - 1;
			}
			
			SetNewText ();
		}
		
		protected override void FixedUpdate ()
		{}
		
		public override void MoveLeft ()
		{
			index--;
			
			// Going left from the first step wraps to the last entry of values.
			if (index < 0) {
				index = values.Length - 1;
			}
			
			SetNewText ();
		}
		
		public override void MoveRight ()
		{
			index++;
			
			if (index >= values.Length) {
				index = 0;
			}
			
			SetNewText ();
		}
		
		public override void SetNewText ()
		{	
			// Returns without effect when this is called before Start has found the data manager.
			if (menuDataManager == null || menuDataManager.gameData == null) {
				return;
			}
			
			if (menuDataManager.gameData.matchMode == MatchMode.Stocks) {
				valueText.text = string.Empty + (index + 1);
			} else if (menuDataManager.gameData.matchMode == MatchMode.Time) {
				// The minutes suffix is appended without a space and without upper-casing.
				valueText.text = string.Empty + (index + 1) + SingletonScriptableObject<TextLanguages>.Instance.GetWord (TextCode.min);
			}
			
			TextOutline.UpdateOutlines (valueText);
			
			// Relabels the button as LIVES or TIME so the label follows a mode change.
			UpdateLanguage();
			
			SetValue ();
		}

		public override void UpdateLanguage()
		{
			base.UpdateLanguage ();
			
			if (menuDataManager != null && menuDataManager.gameData != null) {
				if (menuDataManager.gameData.matchMode == MatchMode.Stocks) {
					buttonTextMesh.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.lives).ToUpper ();
				} else if (menuDataManager.gameData.matchMode == MatchMode.Time) {
					buttonTextMesh.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.time).ToUpper ();
				}
				
				TextOutline.UpdateOutlines (buttonTextMesh);
			}
		}
		
		public override void SetValue ()
		{
			if (menuDataManager.gameData.matchMode == MatchMode.Stocks) {
				Debug.Log("CHANGING STOCK NUMBER GAMEDATA FROM: " + menuDataManager.gameData.stockNumber + " TO " + (index +1));
				menuDataManager.gameData.stockNumber = index + 1;
			} else if (menuDataManager.gameData.matchMode == MatchMode.Time) {
				// The stored time is in seconds: index 4 stores 300.
				menuDataManager.gameData.timeNumber = (index + 1) * 60f;
			}
		}
	}
}
