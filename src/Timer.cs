/*
 * Shows the remaining match time as minutes and seconds on a TextMesh. It is hidden unless the
 * match is timed, except on four arcade stages where it stays shown. Start also sets the sorting
 * order and the localized TIME label.
 */
using UnityEngine;

namespace Splash
{
	public class Timer : MonoBehaviour
	{
		GameManager gameManager;
		TextMesh timerText;
		// Use this for initialization
		void Start ()
		{
			timerText = GetComponent<TextMesh>();
			gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
			// Deactivated first; the arcade switch below can switch it back on for the listed
			// stages.
			if (gameManager.gameData.matchMode != MatchMode.Time) gameObject.SetActive(false);
			if (gameManager is ArcadeGameManager)
	        {
				ArcadeGameManager agm = gameManager.GetComponent<ArcadeGameManager>();
				switch (agm.arcadeManager.arcadeIndex)
	            {
					case ArcadeIndex.SERENG_TARGET:
					case ArcadeIndex.STORM_TARGET:
					case ArcadeIndex.MECHANICA_CORRIDOR:
					case ArcadeIndex.SPACE_VS_ARMY:
						gameObject.SetActive(true);
						break;
								
					default:
						break;
				}
	        }


			GetComponent<MeshRenderer>().sortingOrder = 9;
			TextMesh txt = transform.Find("TimeText").GetComponent<TextMesh>();
			txt.text = " " + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.time).ToUpper();
			TextOutline.UpdateOutlines(txt);
		}
		
		void FixedUpdate ()
		{
			if (gameManager.remainingTime > 0f)
			{
				// Adding 0.9 shows partial seconds as the next whole second. With 59.2 remaining,
				// minutes is 1 and seconds is 0, so it shows 1:00. With 59.05 remaining it shows
				// 0:59.
				int minutes = (int)((gameManager.remainingTime + 0.9f) / 60);
				int seconds = (int)(gameManager.remainingTime - minutes * 60 + 0.9f);
				string extra = "" + seconds;
				if (extra.Length == 1)
					extra = "0" + extra;
				timerText.text = "" + minutes + ":" + extra;
			}
			else
			{
				timerText.text = "0:00";
			}

			TextOutline.UpdateOutlines(timerText);
		}
	}
}
