/*
 * Runs an offline match on top of GameManager. Awake takes gameData from the menu's GameData
 * object; in Arcade mode it hands over to a manager spawned by ArcadeManager and removes itself.
 * Start then calls Init, which puts the match into INTRO_CHAR so the view plays the character
 * banners first. It fills only the player slots that picked a character or random, counts auto-aim
 * statistics per player, and adds score effects and kill counts.
 */
using UnityEngine;
using System.Collections;

namespace Splash {
    /// <summary>
    /// 게임이 오프라인으로 진행되어야 할 경우(연습장 내부 1P 만을 플레이하더라도, 
    /// GameData에 Local/Arcade 정보가 기입되어있을 시 LocalGameManager를 상속)
    /// </summary>    
    public class LocalGameManager : GameManager {

        protected override void Awake() {            
            base.Awake();
            // The menu data object is found by name; without it, gameData is not replaced and an
            // error is logged.
            GameObject data = GameObject.Find("GameData");            
            if (data != null) {
                MenuDataManager temp = data.GetComponent<MenuDataManager>();

                if (Debug.isDebugBuild) {
                    Debug.Log("GAME DATA GAME MODE: " + temp.gameData.gameMode);                
                }
                
                gameData = temp.gameData;
                switch (gameData.gameMode) {
                    case GameMode.Arcade:
                        // The spawned manager takes the name GameManager, which other scripts
                        // search for. This object is renamed first because Destroy only takes
                        // effect at the end of the frame.
                        GameManager.instance = ArcadeManager.instance.SpawnGameManager();
                        GameManager.instance.name = "GameManager";
                        GameManager.instance.gameData = gameData;                        
                        gameObject.name = "LocalGameManager";
                        Destroy(gameObject);                        
                    break;

                    case GameMode.Local:
                        //Arcade Manager가 만들어져 있을테니 Local Game Manager를 만들지 않는다.
                        if (Debug.isDebugBuild) {
                            Debug.Log("GAME DATA SAYS LOCAL");                            
                        }
                    break;
                }
                // In every mode, the menu data component and its object are destroyed once
                // gameData has been taken from them.
                Destroy(temp);
                Destroy(data);
            } else {
                Debug.LogError("GAME DATA WAS NULL?!?");
            }
        }

        protected override void Start() {
            base.Start();
            Init();
        }

        protected override void Init() {
            base.Init();
            state = GameManagerState.INTRO_CHAR; //로컬은 캐릭터 확인부터 함
        }

        protected override void SetupCharacters() {
            // Slot i is player i + 1. A slot with no character and no random pick is cleared, with
            // its character set to NONE and its ia flag to false.
            for (int i = 0; i < gameData.characters.Length; i++) {
                if (gameData.characters[i] != CharaName.NONE || gameData.random[i] ) {
                    InitChara((PlayerNumber)i + 1);
                }
                else {
                    //일단 등록은 시켜둠(몇 명이 참가하는 게임인지를 카운트)
                    if (SingletonScriptableObject<GlobalConfig>.Instance.expoMode) {
                        // In expo mode the empty slot still gets a panel, marked unselected and
                        // left without names.
                        view.InitPlayerUI((PlayerNumber)i + 1, CharaName.NONE, gameData, false);
                        
                    }
                    gameData.characters[i] = CharaName.NONE;
                    gameData.ia[i] = false;
                }
            }            
        }

        public override void UpdateWataStat(PlayerNumber playerNumber, bool created = false, bool grounded = false, bool touched = false) {                      
            // Player 0 is ignored. Otherwise only the first true flag counts, in the order
            // created, grounded, touched: created goes to column 0, grounded to column 2 and
            // touched to column 1, so created and touched together count only as created.
            if (playerNumber == 0) {
                return;
            }
            if (created) {
                autoAimWataStat[(int)playerNumber - 1, 0]++;
            } else if (grounded) {
                autoAimWataStat[(int)playerNumber - 1, 2]++;
            } else if (touched) {
                autoAimWataStat[(int)playerNumber - 1, 1]++;
            }
        }

        protected override void Update() {
            base.Update();
            if (Exited) {
                return;
            }
        }
        public override void PlayerScored(PlayerNumber playerNumber) {
            // The plus-one effect plays for any real player, but kills and the leader check are
            // skipped during sudden death.
            if (playerNumber != PlayerNumber.NONE && playerNumber != 0) {
                view.PlusOneFX(playerNumber);
                if (!SuddenDeath) {
                    kill[(int)playerNumber - 1]++;
                    CheckLeader();
                }
            }
        }

        protected override System.Collections.IEnumerator load() {
            return base.load();            
        }
    }
}
