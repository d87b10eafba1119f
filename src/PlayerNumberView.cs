/*
 * Labels a player with a team sprite and its player number, both read from the parent
 * PlayerCharacter. Init can be called again after Start, and each call adds another offset to the
 * sorting orders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Splash
{
    public class PlayerNumberView : MonoBehaviour
    {
        public List<Sprite> players;
        private SpriteRenderer spriteRenderer;
        [SerializeField]
        private TextMesh textMesh;

        PlayerCharacter pChar;

        void Start()
        {
            Init();
        }

        public void Init()
        {
            pChar = transform.parent.gameObject.GetComponent<PlayerCharacter>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            int playerNumber = (int)pChar.playerNumber;
            int teamNumber = pChar.teamNumber;
            // Offsets both renderers by 10 per player number so the badges of different players
            // layer apart; player 2 adds 20.
            spriteRenderer.sortingOrder += playerNumber * 10;
            textMesh.GetComponent<MeshRenderer>().sortingOrder += playerNumber * 10;
            // The players list is indexed by teamNumber - 1, so team numbers start at 1.
            spriteRenderer.sprite = players[teamNumber - 1];
            textMesh.GetComponent<InternationalText>().afterChar = playerNumber + "";
            textMesh.GetComponent<InternationalText>().UpdateLanguage();
            TextOutline.UpdateOutlines(textMesh);
        }

        void Update()
        {
            if (pChar != null)
            {
                if (pChar.m_FacingRight)
                {
                    textMesh.transform.localScale = Vector3.one;
                }
                else
                {
                    textMesh.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
        }
    }
}
