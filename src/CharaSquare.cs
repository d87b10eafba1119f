/*
 * Represents one tile of the character-select grid. Awake validates its character, a PlayerSelect
 * icon is stacked for each player who picks it, it flashes white on each pick, and it answers
 * point and player hit tests for the handler. Icons live in playerSelectingChar, are kept sorted
 * and are laid out rightward from the tile's lower-left corner. The portrait greys out while the
 * tile is full. A tile whose charaName is NONE and that is not random is skipped by the handler's
 * press test.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Splash
{
    public class CharaSquare : MonoBehaviour
    {
        /// <summary>
        /// Flash duration. With 0.12 s per on/off cycle, half a second gives about four blinks.
        /// </summary>
        private Chronometer flashingTimer = new Chronometer(-1.0f, .5f);

        public CharaName charaName;

        public bool random;

        [SerializeField]
        private Sprite blueBackground = null;
        [SerializeField]
        private Sprite grayBackground = null;
        [SerializeField]
        private Sprite unknownChar = null;

        [SerializeField]
        private PlayerSelect playerSelectPrefab = null;
        private List<PlayerSelect> playerSelectingChar;

        /// <summary>
        /// Bounds of the sprite in its own local units, captured once in Awake and used for icon
        /// layout and point hit tests.
        /// </summary>
        private Bounds boxBounds;

        public CharaSelectHandler menu;

        private SpriteRenderer charPortrait;

        private SpriteRenderer whiteFlash;
        private bool flashing = false;
        private const float flashingPeriod = 0.12f;

        void Awake()
        {
            // The handler is taken from the grandparent, so the tile must sit two levels below
            // CharaSelectHandler.
            menu = transform.parent.parent.GetComponent<CharaSelectHandler>();
            boxBounds = GetComponent<SpriteRenderer>().sprite.bounds;
            playerSelectingChar = new List<PlayerSelect>();
            whiteFlash = transform.Find("White").GetComponent<SpriteRenderer>();

            charPortrait = transform.Find("Img").GetComponent<SpriteRenderer>();
            
            // In demo mode, characters outside the demo list are blanked, though random tiles are
            // exempt. Outside expo mode, characters not in characterAvailable are blanked as well.
            if(SingletonScriptableObject<GlobalConfig>.Instance && SingletonScriptableObject<GlobalConfig>.Instance.demoMode)
            {
                if(!GameConst.demoChars.Contains(charaName) && !random)
                {
                    charPortrait.sprite = unknownChar;
                    charaName = CharaName.NONE;
                }
            }

            if(!SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                if(charaName != CharaName.NONE)
                {
                    if(!SingletonScriptableObject<CharacterManager>.Instance.characterAvailable.Contains(charaName))
                    {
                        charPortrait.sprite = unknownChar;
                        charaName = CharaName.NONE;
                    }
                }
            }
        }

        /** Used to update the number of a given player character in case of team change **/
        public void ChangePlayerNumber(PlayerNumber previous, PlayerNumber after)
        {
            foreach(PlayerSelect currentPlaySelect in playerSelectingChar)
            {
                if(currentPlaySelect.playerNumber == previous)
                {
                    currentPlaySelect.playerNumber = after;
                    currentPlaySelect.Init();
                }   
            }
        }

        /** Used to show icon of player character in the square **/
        public void Init()
        {
            foreach(PlayerSelect currentPlaySelect in playerSelectingChar)
            {
                currentPlaySelect.teamVersus = menu.menuDataManager.gameData.versusMode == VersusMode.TeamVersus;
                currentPlaySelect.Init();
            }
        }
        
        void Update()
        {
            if(flashing)
            {
                flashingTimer.Update(Time.deltaTime);
                if (flashingTimer.Over())
                {
                    flashing = false;
                    whiteFlash.color = Color.white.withAlpha(0.0f);
                }
                else if (flashingTimer.CurrentTime() % flashingPeriod < (flashingPeriod/2))
                {
                    whiteFlash.color = Color.white.withAlpha(1.0f);
                }
                else
                {
                    whiteFlash.color = Color.white.withAlpha(0.0f);
                }
            }
        }

        public void AddPlayerSelect(PlayerNumber playerNumber)
        {
            PlayerSelect playerSelect = Instantiate(playerSelectPrefab);
            playerSelect.transform.parent = transform;
            // The new icon starts at the lower-left corner, and SortPlayerSelects then places it
            // in its sorted slot.
            playerSelect.transform.position = transform.position - boxBounds.extents;
            playerSelect.playerNumber = playerNumber;
            playerSelect.currentSquare = this;
            playerSelect.teamVersus = menu.menuDataManager.gameData.versusMode == VersusMode.TeamVersus;
            playerSelect.Init();
            playerSelectingChar.Add(playerSelect);

            flashing = true;
            flashingTimer.Reset();

            /** Sound: character valid **/
            SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CHARA_VALID, SoundManager.PlayerPitch.NONE);

            SortPlayerSelects();

            if (isFull())
            {
                charPortrait.color = Color.gray.withAlpha(0.5f);
            }
        }
        
        /// <summary>
        /// A random tile with no character never fills, so any number of players can share it;
        /// every other tile is full after one pick.
        /// </summary>
        public bool isFull()
        {
            if(charaName == CharaName.NONE && random)
                return false;
            return playerSelectingChar.Count > 0;
        }

        private void SortPlayerSelects()
        {
            // Ordering follows PlayerSelect's own comparison. Icon i is shifted right by i icon
            // widths, so the third icon sits two widths from the corner.
            playerSelectingChar.Sort();

            for (int i = 0; i < playerSelectingChar.Count; ++ i)
            {
                playerSelectingChar[i].transform.position = transform.position - boxBounds.extents
                    + new Vector3(i * playerSelectingChar[i].GetComponent<SpriteRenderer>().bounds.size.x, 0, 0);
            }
        }

        /** Removes the icon of the given player, or the first icon when playerNumber is ALL **/
        public void RemovePlayerSelect(PlayerNumber playerNumber)
        {
            // Stops after the first match, so the loop never continues over the modified list;
            // with ALL, the first icon is the one removed.
            foreach(PlayerSelect currentPlaySelect in playerSelectingChar)
            {
                if (playerNumber == PlayerNumber.ALL || currentPlaySelect.playerNumber == playerNumber)
                {
                    playerSelectingChar.Remove(currentPlaySelect);
                    Destroy(currentPlaySelect.gameObject);
                    break;
                }
            }

            SortPlayerSelects();

            if (!isFull())
            {
                charPortrait.color = Color.white.withAlpha(1.0f);
            }
        }

        public bool Contains(PlayerNumber playerNumber)
        {
            foreach (PlayerSelect playSelect in playerSelectingChar)
            {
                if (playSelect.playerNumber == playerNumber)
                {
                    return true;
                }
            }
            return false;
        }

        public bool Contains(Vector3 point)
        {
            // The point is made relative to the tile's position before testing, so the tile's
            // scale and rotation are not applied.
            return boxBounds.Contains(point - transform.position);
        }
        
    }
}
