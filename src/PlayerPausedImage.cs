/*
 * Shows which player paused: SetPlayer picks that player's background sprite and writes the player
 * number into the localized label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Splash
{
    public class PlayerPausedImage : MonoBehaviour
    {
        Image backImg;
        public Sprite[] backPlayer;
        Text playerPausedText;

        void Awake()
        {
            backImg = GetComponent<Image>();

            playerPausedText = transform.Find("PlayerNumber").GetComponent<Text>();
        }

        void Update()
        {

        }

        /// <summary>
        /// playerNumber is 1-based and indexes backPlayer at playerNumber - 1. If called before
        /// Awake, the Image is fetched directly.
        /// </summary>
        public void SetPlayer(int playerNumber)
        {
            if (backImg != null)
            {
                backImg.sprite = backPlayer[playerNumber - 1];
            }
            else
            {
                GetComponent<Image>().sprite = backPlayer[playerNumber - 1];
            }

            if (playerPausedText != null)
            {
                // Every "1" in the localized player_1 text is replaced by the number.
                playerPausedText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.player_1).ToUpper().Replace("1", string.Empty + playerNumber);
            }
        }
    }
}
