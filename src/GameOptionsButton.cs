/*
 * Shows the current match type (stock or time) as localized uppercase text.
 */
using UnityEngine;

namespace Splash {
	public class GameOptionsButton : MenuEntry {
		#region Attributes

		[SerializeField] TextMesh currentMatchType;

		#endregion

		/// <summary>
		/// Any other mode leaves the text unchanged, but the outline is still refreshed.
		/// </summary>
		public void UpdateCurrentMatchType(MatchMode matchMode)
		{
			switch (matchMode) {
			case MatchMode.Stock:
				currentMatchType.text = TextLanguages.Instance.GetWord(TextCode.curr_match_stocks).ToUpper();
				break;
			case MatchMode.Time:
				currentMatchType.text = TextLanguages.Instance.GetWord(TextCode.curr_match_time).ToUpper();
				break;
			default:
				break;
			}
			TextOutline.UpdateOutlines(currentMatchType);
		}
	}
}
