/*
 * Fills one player's panel on the results screen from its public fields: the frame sprite by team,
 * a win or lose face, a localized rank label and up to three achievement badges stacked below.
 * Face and rank are set only when a GameManager object is found and a character is chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Splash
{
    public class VictoryCharacter : MonoBehaviour
    {
        GameManager gameManager;

        public CharaName charaName;
        GameObject m_Char;
        public int playerNumber;
        public int teamNumber;
        public int fallen;
        public int kill;
        public int rank;
        public int index;

        GameObject playerAnim;

        TextMesh m_PlayerName;
        public string playerName;

        public Sprite[] playerFrameImgs;
        public Sprite[] charFaceWinImgs;
        public Sprite[] charFaceLoseImgs;

        SpriteRenderer playerFrame;
        SpriteRenderer charFace;
        TextMesh rankText;

        [SerializeField]
        VictoryAchievement achievementPrefab;

        List<VictoryAchievement> achievements = new List<VictoryAchievement>();

        Vector3 localAchievementPos = new Vector3(0, -0.6f, 0);

        float achDeltaY = 0.8f;

        void Start()
        {
            playerFrame = GetComponent<SpriteRenderer>();
            charFace = transform.Find("CharFace").GetComponent<SpriteRenderer>();
            rankText = transform.Find("Rank").GetComponent<TextMesh>();

            // Team numbers are 1-based; 0 keeps the default frame.
            if (teamNumber != 0)
            {
                playerFrame.sprite = playerFrameImgs[teamNumber - 1];
            }

            if (GameObject.Find("GameManager") != null)
            {
                gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            }

            if (gameManager != null && charaName != CharaName.NONE)
            {
                // Rank 0 is first place and gets the win face; every other rank gets the lose
                // face, both indexed by the character value.
                if (rank == 0)
                {
                    charFace.sprite = charFaceWinImgs[(int)charaName];
                }
                else
                {
                    charFace.sprite = charFaceLoseImgs[(int)charaName];
                }

                // Ranks 0 to 3 map to first through fourth, and first also enlarges the label and
                // shows its first child. Other ranks leave the text unchanged.
                switch (rank)
                {
                    case 0:
                        rankText.text = " " + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.first);
                        rankText.characterSize = 0.15f;
                        rankText.transform.GetChild(0).gameObject.SetActive(true);
                        break;

                    case 1:
                        rankText.text = " " + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.second);
                        break;

                    case 2:
                        rankText.text = " " + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.third);
                        break;

                    case 3:
                        rankText.text = " " + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.fourth);
                        break;
                }

                TextOutline.UpdateOutlines(rankText);
            }
        }

        public void AddAchievement(Achievement achievement)
        {
            // At most three badges; later calls are ignored.
            if (achievements.Count < 3)
            {
                VictoryAchievement newAchievement = Instantiate(achievementPrefab);
                newAchievement.transform.parent = transform;
                // Badges stack downward from y -0.6 in steps of 0.8: -0.6, -1.4, -2.2.
                newAchievement.transform.localPosition = localAchievementPos - new Vector3(0, achDeltaY * achievements.Count, 0);
                // Set right after Instantiate and before the badge's Start runs, so Start reads
                // this value.
                newAchievement.achivement = achievement;

                achievements.Add(newAchievement);
            }
        }

        void FixedUpdate()
        {
        }
    }
}
