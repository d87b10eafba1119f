/*
 * Serializable record of one match setup. Per-player arrays sized for four slots hold characters,
 * AI, random and ghost flags, names, controller bindings, readiness and teams. Alongside them are
 * match-wide rules such as item mode, stock count, time and AI difficulty. Reset puts every field
 * back to its default and allocates fresh arrays and a fresh name list, so code still holding the
 * old arrays keeps the old values.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;

namespace Splash
{
    [System.Serializable]
    public class GameData
    {
        /// <summary>
        /// Size of every per-player array; Reset and the field initializers hard-code 4, so they
        /// must change together.
        /// </summary>
        public const int maxNumberPlayer = 4;

        public string stage;
        public VersusMode versusMode;
        public CharaName[] characters = new CharaName[]{
            CharaName.NONE,
            CharaName.NONE,
            CharaName.NONE,
            CharaName.NONE};
        public bool[] ia = new bool[4];
        public bool[] random = new bool[4];
        public bool[] ghost = new bool[4];
        public string[] playerNames = new string[4];
        public int playersNumber;
        public int aiNumbers;
        public ControllerNumber[] controls = new ControllerNumber[4];
        public SplashInputManager.ControllerID[] controllers = new SplashInputManager.ControllerID[4];
        public bool[] playerReady = new bool[4];
        public int[] teamNumber = new int[4];
        public ItemMode itemMode = ItemMode.Default;
        public MatchMode matchMode = MatchMode.Time;
        public ItemDuration itemDuration = ItemDuration.Default;
        public int stockNumber = 3;
        public float timeNumber = 180f;
        public bool cloudMode = true;
        public SuperMode superMode = SuperMode.Default;
        public bool levelGimmick = true;
        public AIModeType aiMode = AIModeType.NONE;
        public AIDifficulty aiDifficulty = AIDifficulty.NORMAL;
        public GameMode gameMode;
        public int level;
        public PlayerNumber keyboardPlayer = PlayerNumber.NONE;
        public List<string> availableNames;
        public PlayerNumber onlinePlayerNumber = PlayerNumber.NONE;
        public CharaName[] onlineCharacters = new CharaName[4];
        
        /// <summary>
        /// MenuDataManager.ResetGameData calls this before rebinding controllers, so those bindings
        /// land in the fresh arrays.
        /// </summary>
        public void Reset()
        {
            Debug.Log("CALLING RESET!");
            stage = string.Empty;
            characters = new CharaName[]{
                CharaName.NONE,
                CharaName.NONE,
                CharaName.NONE,
                CharaName.NONE};
            ia = new bool[4];
            random = new bool[4];
            ghost = new bool[4];
            playerNames = new string[4];
            // Reset fills controls with ControllerNumber.NONE, whereas the field initializer
            // leaves each slot at the enum's default value.
            controls = new ControllerNumber[]
            {
                ControllerNumber.NONE,
                ControllerNumber.NONE,
                ControllerNumber.NONE,
                ControllerNumber.NONE
            };
            controllers = new SplashInputManager.ControllerID[4];

            playerReady = new bool[4];
            teamNumber = new int[4];
            itemMode = ItemMode.Default;
            matchMode = MatchMode.Time;
            // versusMode and gameMode get explicit values only here; before the first Reset they
            // hold their enum defaults.
            versusMode = VersusMode.Versus;
            itemDuration = ItemDuration.Default;
            stockNumber = 3;
            timeNumber = 180f;
            cloudMode = true;
            superMode = SuperMode.Default;
            levelGimmick = true;
            playersNumber = 0;
            aiMode = AIModeType.NONE;
            aiNumbers = 0;
            gameMode = GameMode.Local;
            keyboardPlayer = PlayerNumber.NONE;
            availableNames = new List<string>();
            onlinePlayerNumber = PlayerNumber.NONE;
            onlineCharacters = new CharaName[4];
            aiDifficulty = AIDifficulty.NORMAL;
        }
    }
}
