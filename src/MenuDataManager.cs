/*
 * Keeps the shared GameData on a GameObject that survives scene loads and binds controllers to
 * player slots. Start and ResetGameData set up the slots. In expo mode, InitializeControllers
 * assigns one controller per player automatically; otherwise slots stay empty until
 * AssignNewPlayer binds them. SetExpoModeView toggles the expo-mode label.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Splash
{
    public class MenuDataManager : MonoBehaviour
    {
        public GameData gameData;
        public int playersNumber;
        public int aiNumbers;
        public string[] playerNames = new string[4];
        [SerializeField]
        private TextMesh expoModeText;
        public List<string> availableNames;

        private void Start()
        {
            DontDestroyOnLoad(this.gameObject);
            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                SetExpoModeView(true);

                // Expo mode pre-fills the slots with C1 to C4, and InitializeControllers then
                // overwrites them with the actual assignments.
                gameData.controls = new ControllerNumber[]
                {
                    ControllerNumber.C1,
                    ControllerNumber.C2,
                    ControllerNumber.C3,
                    ControllerNumber.C4
                };
            } else
            {
                // Outside expo mode the slots are cleared, except in Arcade game mode, which keeps
                // its bindings.
                if (gameData.gameMode != GameMode.Arcade)
                    gameData.controls = new ControllerNumber[]
                    {
                        ControllerNumber.NONE,
                        ControllerNumber.NONE,
                        ControllerNumber.NONE,
                        ControllerNumber.NONE
                    };
            }
                
            InitializeControllers();
        }

        public void ResetGameData()
        {
            gameData.Reset();
            // Input manager controllers are reinitialised first, so expo bindings use the fresh
            // state.
            Singleton<SplashInputManager>.Instance.InitControllers();
            InitializeControllers();
        }

        private void InitializeControllers()
        {
            if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode)
            {
                // Player i + 1 gets controller i + 1, for at most four players; a null result
                // clears both the slot's number and its controller.
                for (int i = 0; i < SplashInputManager.MaxPlayerCount && i < 4; i++)
                {
                    SplashInputManager.ControllerID controller = Singleton<SplashInputManager>.Instance.AssignController((PlayerNumber)(i + 1), (ControllerNumber)(i + 1));
                    if (controller == null)
                    {
                        gameData.controls[i] = ControllerNumber.NONE;
                        gameData.controllers[i] = null;
                    }
                    else
                    {
                        gameData.controllers[i] = controller;
                        gameData.controls[i] = controller.controllerIndex;
                    }
                }
            } 
        }

        public void SetExpoModeView(bool expoMode)
        {
            this.expoModeText.gameObject.SetActive(expoMode);
        }

        /// <summary>
        /// playerNumber is turned into a zero-based slot, so its int value must be 1 to 4, e.g. a
        /// value of 2 writes slot 1; a null controller leaves the slot untouched.
        /// </summary>
        public void AssignNewPlayer(SplashInputManager.ControllerID controllerID, PlayerNumber playerNumber)
        {
            if (controllerID == null)
                return;

            this.gameData.controls[(int)playerNumber - 1] = controllerID.controllerIndex;
            this.gameData.controllers[(int)playerNumber - 1] = controllerID;
        }
    }
}
