/*
 * Drives the match's on-screen presentation around a GameManager. It builds per-player health
 * panels and out icons, plays the opening character banners, runs the announcer and speed-line
 * countdowns, and spawns score, life-loss, shake and ejection effects. Init must run first: it
 * caches the manager and the camera shaker, allocates the four-slot panel and icon arrays, and
 * looks up the announcer, speed lines and banners among the children. Each frame Update acts on
 * gameManager.state. AnnouncingState starts an announcement and, for the intro, moves the manager
 * into INTRO_TRANSITION, after which Update counts startingTime down and finally calls StartGame
 * or switches to SUDDEN_DEATH.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash 
{
    /// <summary>
    /// 게임 UI를 총괄하는 매니저. 
    /// 체력 UI, 선수별 실격 아이콘 UI를 관리하며,
    /// 캐릭터별 스폰 및 실격 이펙트를 관리한다.
    /// </summary>     
    [RequireComponent(typeof(GameManager))]
    public class GameManagerView : MonoBehaviour {

        /// <summary>
        /// Set by Init, or found by object name in Update when Init has not been called; Update
        /// does nothing while it is null.
        /// </summary>
        private GameManager gameManager;
        
        //public 변수들
        public GameObject pauseScreen;

        /// <summary>
        /// 플레이어 체력 UI 프리팹
        /// </summary>        
        public PlayerUI statPrefab;

        /// <summary>
        /// Replaced in Init by the ScreenShaker on the main camera; Shake skips the effect when
        /// none is found there.
        /// </summary>
        public ScreenShaker shaker;

        //언제나 Inspector로 기입하길 권장. 
        [SerializeField]
        protected Texture[] charHeads;

        /// <summary>
        /// Prefab copied for a player each time InitOutIconView is called.
        /// </summary>
        [SerializeField]
        protected OutIconView outiconPrefab;


        /// <summary>
        /// 플레이어별 실격 아이콘 오브젝트
        /// 배열의 인덱스는 플레이어의 번호
        /// </summary>       
        public OutIconView[] outicons;

        /// <summary>
        /// 플레이어별 선수 체력 UI
        /// 배열의 인덱스는 플레이어의 번호
        /// </summary>        
        public PlayerUI[] stats;

        /// <summary>
        /// 라운드 시작시 표시될 캐릭터 이름 UI
        /// </summary>        
        protected GameObject[] charIntros;

        /// <summary>
        /// 애니메이터가 부착된 경우 라운드 시작 및 종료시 업데이트.
        /// UI와 동시에 재생.
        /// </summary>        
        protected GameObject announcer;
        /// <summary>
        /// Banner backgrounds, read by Init as four entries per player slot and picked by team:
        /// slot i on team t uses index i*4 + t - 1, so player 2 (slot 1) on team 3 gets entry 6.
        /// </summary>
        public Sprite[] introBG;
        /// <summary>
        /// Taken from the second child in Init; its sprite alpha is faded during the transition
        /// countdowns and it is hidden once they end.
        /// </summary>
        public GameObject speedLines;

        /// <summary>
        /// Times the banner phases in Update; its period is set to 0.15 and then 0.2 there before
        /// each use.
        /// </summary>
        protected Chronometer introTimer = new Chronometer(0.1f, 0.1f);
        /// <summary>
        /// Times the announcer; AnnouncingState sets its period for sudden death and for the
        /// end-of-game call, and Update hides the announcer when it runs out.
        /// </summary>
        protected Chronometer announcerTimer = new Chronometer(0.8f, 0.8f);
        /// <summary>
        /// Announcer periods in seconds; the sudden-death announcement uses the third entry, 1.6.
        /// </summary>
        protected float[] annoucerTiming = { 0.8f, 1.133f, 1.6f };

        /// <summary>
        /// Outward direction for each banner slot, in the same order as charIntros (TopLeft,
        /// TopRight, BotLeft, BotRight); normalized and scaled by 5 to place a banner before it
        /// slides in.
        /// </summary>
        protected Vector2[] portraitsDir = { new Vector2(-1, 1.0f), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1) };

        /// <summary>
        /// MinusOneFX and PlusOneFX spawn these at a player's panel and EjectFX spawns the ejection
        /// effect at the screen edge; only the ejection effect is destroyed here, after 0.5
        /// seconds.
        /// </summary>
        public GameObject minusOnePrefab;
        public GameObject plusOnePrefab;
        public GameObject ejectFXPrefab;
        
        /// <summary>
        /// Banner slot the intro sequence is on; it also advances past empty player slots and stops
        /// at gameManager.players.Length.
        /// </summary>
        protected int introIndex;

        /// <summary>
        /// True during the short first phase of a banner, while its bg, border and head are still
        /// hidden.
        /// </summary>
        protected bool lineIntro;

        /// <summary>
        /// Countdown in seconds for both transitions. Nothing moves until it drops to 1.5. From 1.5
        /// down to 0 the speed lines fade. Below 0 the round starts. Only the sudden-death
        /// announcement sets it back to 2.
        /// </summary>
        public float startingTime = 2.0f;       

        /// <summary>
        /// Limits the end of a transition to a single frame; only the sudden-death announcement
        /// clears it.
        /// </summary>
        protected bool finishAnnounce;

        /// <summary>
        /// Last state passed to AnnouncingState for the three cases it handles.
        /// </summary>
        public GameManagerState announcerState;
        
        public GameManagerState nextTransitionState = GameManagerState.PLAYING_ROUND;

        void Start() {

        }

        /// <summary>
        /// Child order matters: child 0 must be the announcer and child 1 the speed lines, while
        /// banners are looked up by name into slots 0 to 3. gameData.teamNumber needs four entries,
        /// each at least 1, because each one picks a banner background.
        /// </summary>
        public void Init(GameData gameData, GameManager gameManager) {
            this.gameManager = gameManager;

            shaker = Camera.main.GetComponent<ScreenShaker>();

            stats = new PlayerUI[4];
            outicons = new OutIconView[4];

            announcer = transform.GetChild(0).gameObject;

            speedLines = transform.GetChild(1).gameObject;                        
            
            charIntros = new GameObject[4];

            charIntros[0] = transform.Find("TopLeft").gameObject;
            charIntros[1] = transform.Find("TopRight").gameObject;
            charIntros[2] = transform.Find("BotLeft").gameObject;
            charIntros[3] = transform.Find("BotRight").gameObject;

            for (int i = 0; i < 4; i++) {
                Debug.Log("Intro BG player " + (i + 1) + " team: " + gameData.teamNumber[i]);
                charIntros[i].transform.Find("bg").GetComponent<SpriteRenderer>().sprite = introBG[(i * 4) + gameData.teamNumber[i] - 1];
            }

            // The pause screen is found by name anywhere in the scene and hidden at start; in a
            // scene without one the field stays null.
            pauseScreen = GameObject.Find("PauseScreen");
            if (pauseScreen != null) {
                pauseScreen.SetActive(false);
            }
        }

        /// <summary>
        /// 선수들의 체력 UI를 초기화.
        /// </summary>        
        public void InitPlayerUI(PlayerNumber playerNumber, CharaName charaName, GameData gameData,  bool selected = true) {
            bool alreadyUI = false;
            // playerNumber must be 1 to 4, mapping to slot 0 to 3 of the four-entry panel array.
            int idx = (int)playerNumber - 1;
            PlayerUI view = null;
            // A panel already made for this slot is reused with its position and parent, so a
            // second call only refreshes its settings.
            if (stats[(int)playerNumber - 1] != null) {
                view = stats[(int)playerNumber - 1];
                alreadyUI = true;
            }
            else {
                view = Instantiate(statPrefab);
                // New panels are laid out left to right, 3.73 units apart; the right half gets an
                // extra shift further down.
                view.transform.position = new Vector3(-7.4f + idx * 3.73f, 4.61f, 0);
            }
            view.selected = selected;
            view.playerNumber = playerNumber;
            
            
            // In TeamVersus the team follows the slot, pairing players 1 and 2 as team 1 and
            // players 3 and 4 as team 2. UnlinkTeamVersus takes the chosen team. Any other mode
            // gives each player a team equal to their own number.
            if(gameData.versusMode == VersusMode.TeamVersus) {
                view.teamNumber = idx / 2 + 1;
            }
            else if(gameData.versusMode == VersusMode.UnlinkTeamVersus) {
                view.teamNumber = gameData.teamNumber[idx];
            } 
            else {
                view.teamNumber = (int)playerNumber;
            }

            // Stock matches start with the stock count and Time matches with 0; any other match
            // mode leaves life unchanged.
            if (gameData.matchMode == MatchMode.Stock) {
                view.life = gameData.stockNumber;
            }
            else if (gameData.matchMode == MatchMode.Time) {
                view.life = 0;
            }

            if (!alreadyUI) {
                // Slots 2 and 3 move 4.06 units further right, giving x positions of -7.4, -3.67,
                // 4.12 and 7.85. This runs only for a new panel, so a reused panel is never
                // shifted twice.
                if (idx >= 2) {
                    view.transform.position += new Vector3(4.06f, 0, 0);
                }
                view.transform.parent = transform;
            }

            // Names are filled in only for a real character, so a placeholder panel made with
            // CharaName.NONE keeps whatever names it had.
            if (charaName != CharaName.NONE) {
                view.charName = GameConst.charactersName[(int)charaName];
                view.playerName = gameData.playerNames[idx];
            }
            stats[idx] = view;
        }

        /// <summary>
        /// 선수의 실격 아이콘을 초기화.
        /// 선수가 실격되기 전까지는 활성화되지 않는다.
        /// </summary>        
        public void InitOutIconView(PlayerNumber playerNumber, CharaName charaName, GameData gameData) {
            // Always creates a new icon, replacing the slot's reference even if one is already
            // there.
            int idx = (int)playerNumber - 1;           
            outicons[idx] = Instantiate(outiconPrefab);
            // In team modes the icon's playerNumber carries the team cast to PlayerNumber, so
            // TeamVersus gives 1 for slots 0 and 1 and 2 for slots 2 and 3. In FFA it is the
            // player's own number. In other modes it keeps the prefab's value.
            if(gameData.versusMode == VersusMode.TeamVersus) {
                outicons[idx].playerNumber = (PlayerNumber)(idx / 2 + 1);
            }
            else if(gameData.versusMode == VersusMode.UnlinkTeamVersus) {
                outicons[idx].playerNumber = (PlayerNumber)gameData.teamNumber[idx];
            } else if(gameData.versusMode == VersusMode.FFA) {
                outicons[idx].playerNumber = playerNumber;
            }
            outicons[idx].charaName = charaName;            
        }

        public PlayerUI GetPlayerUI(PlayerNumber playerNumber) {
            // NONE and 0 both mean no player and give null; for any other value the result can
            // still be null if InitPlayerUI never filled that slot.
            if(playerNumber == PlayerNumber.NONE || playerNumber == 0) {
                return null;
            }
            return stats[(int)playerNumber - 1];
        }

        /// <summary>
        /// Expects a panel for this player. The effect starts at the last life marker, which is
        /// then destroyed and removed from lifeObjects so the next loss uses the one before it.
        /// With no markers left, it appears at the panel itself.
        /// </summary>
        public void MinusOneFX(PlayerNumber playerNumber) {
            GameObject minus1 = Instantiate(minusOnePrefab);
            if (stats[(int)playerNumber - 1].lifeObjects.Count != 0) {
                minus1.transform.position = stats[(int)playerNumber - 1].lifeObjects[stats[(int)playerNumber - 1].lifeObjects.Count - 1].transform.position;
                Destroy(stats[(int)playerNumber - 1].lifeObjects[stats[(int)playerNumber - 1].lifeObjects.Count - 1]);
                stats[(int)playerNumber - 1].lifeObjects.RemoveAt(stats[(int)playerNumber - 1].lifeObjects.Count - 1);
            } else {
                minus1.transform.position = stats[(int)playerNumber - 1].transform.position;
            }
        }
        
        /// <summary>
        /// Does nothing for a slot without a panel; the spawned object is not destroyed here.
        /// </summary>
        public void PlusOneFX(PlayerNumber playerNumber) {           
            if (stats[(int)playerNumber - 1] != null) {
                GameObject plus1 = Instantiate(plusOnePrefab);
                plus1.transform.position = stats[(int)playerNumber- 1].transform.position;
            }
        }

        protected void Update() {
            // Falls back to finding the manager by name, so the view can run before Init; each
            // frame with no manager found is skipped.
            if (gameManager == null) {
                if (GameObject.Find("GameManager") != null) {
                    gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
                }
            }
            if (gameManager == null) {
                return;
            }
            switch (gameManager.state) {
                case GameManagerState.BEGIN: 
                break;
                
                // Each banner runs through three phases, one slot at a time. The first frame shows
                // the banner with bg, border and head hidden. Then comes a 0.15 second wait, then
                // a 0.2 second slide toward the centre.
                case GameManagerState.INTRO_CHAR: 
                    // With b = -10 the slide distance is 5c² - 10c + 5 = 5(c - 1)² for c =
                    // introTimer.Current(), so it is 5 at c = 0 and 0 at c = 1.
                    float b = -10.0f;
                    // Empty player slots are skipped without a banner.
                    if (gameManager.players[introIndex] != null) {
                        
                        // An inactive banner marks the first frame of its slot; activating it here
                        // keeps this branch from running again.
                        if (!charIntros[introIndex].activeSelf) {
                            CharaName charaName = gameManager.players[introIndex].GetComponent<PlayerCharacter>().charaName;
                            charIntros[introIndex].SetActive(true);                        
                            charIntros[introIndex].transform.Find("bg").gameObject.SetActive(false);
                            charIntros[introIndex].transform.Find("border").gameObject.SetActive(false);

                            GameObject head = charIntros[introIndex].transform.Find("head").gameObject;
                            if (charaName != CharaName.NONE) {
                                // charHeads is indexed by the CharaName value, so it needs an
                                // entry for every character that can be picked.
                                head.GetComponent<MeshRenderer>().material.SetTexture("_MainTex",
                                    charHeads[(int)charaName]);                            
                                Debug.Log("SETUP CHARA FACE FOR INTRO");
                            } else {
                                Debug.LogError("PLAYER " + (introIndex + 1) + " HAS NO CHARACTER SELECTED");
                            }
                            
                            head.SetActive(false);
                            introTimer.period = 0.15f;
                            introTimer.Reset();

                            lineIntro = true;

                            SoundManager.Instance.PlaySound(SoundManager.GUISound.CHARA_WOOSH, SoundManager.PlayerPitch.RANDOM);
                        }

                        else if (lineIntro) {
                            introTimer.Update(Time.deltaTime);
                            if (introTimer.Over()) {
                                charIntros[introIndex].transform.Find("bg").gameObject.SetActive(true);
                                charIntros[introIndex].transform.Find("border").gameObject.SetActive(true);
                                charIntros[introIndex].transform.Find("head").gameObject.SetActive(true);
                                charIntros[introIndex].transform.Find("intro").gameObject.SetActive(false);

                                introTimer.period = 0.2f;
                                introTimer.Reset();
                                lineIntro = false;
                                // Places the banner 5 units along its slot's direction, where the
                                // slide starts.
                                charIntros[introIndex].transform.position = portraitsDir[introIndex].normalized * 5.0f;
                            }
                        }
                        else{
                            // The position is set before the timer ticks, so the first slide frame
                            // uses the timer value right after its reset.
                            charIntros[introIndex].transform.position = portraitsDir[introIndex].normalized * (5.0f *introTimer.Current() * introTimer.Current() + b * introTimer.Current() + 5.0f);

                            introTimer.Update(Time.deltaTime);
                            
                            if (introTimer.Over()) {
                                // The banner ends exactly at the origin, whatever the timer read
                                // on the last frame.
                                charIntros[introIndex].transform.position = Vector3.zero;
                                introIndex++;
                                // After the last slot, AnnouncingState moves the manager to
                                // INTRO_TRANSITION, so this case stops running before introIndex
                                // goes past the arrays.
                                if (introIndex == gameManager.players.Length) {
                                    AnnouncingState(GameManagerState.INTRO_TRANSITION);
                                }
                            }
                        }
                       
                    } else {
                        introIndex++;
                        if (introIndex == gameManager.players.Length) {
                            AnnouncingState(GameManagerState.INTRO_TRANSITION);
                        }
                    }
                break;

                case GameManagerState.INTRO_TRANSITION:
                    // startingTime keeps counting down even on frames where the announcer check
                    // below fails.
                    startingTime -= Time.deltaTime;
                    if (announcer != null) {
                        // Work continues while the announcer is shown. Once it is hidden, work
                        // continues only if its timer has run out, so an announcer hidden some
                        // other way stops the countdown effects.
                        if (announcer.activeSelf || announcerTimer.Over()) {
                            announcerTimer.Update(Time.deltaTime);
                            if (announcerTimer.Over()) {
                                announcer.SetActive(false);
                            }
                            // This return leaves Update entirely, holding everything still for the
                            // first 0.5 seconds after a start from 2.0.
                            if(startingTime > 1.5f) {
                                return;
                            }
                            if (startingTime > 0.0f) {
                                // Alpha drops by deltaTime / 1.5 each frame, falling by 1 over the
                                // remaining 1.5 seconds. Banners fly outward at 50 units per
                                // second along the direction from the origin to their bg.
                                speedLines.GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, Time.deltaTime * 1.0f / 1.5f);
                                foreach (GameObject banner in charIntros) {
                                    banner.transform.position = banner.transform.position + banner.transform.Find("bg").transform.position.normalized* Time.deltaTime * 50.0f;
                                }
                            } else {
                                // Runs once: finishAnnounce blocks another StartGame call on later
                                // frames.
                                if (startingTime < 0 && !finishAnnounce) {                                    
                                    gameManager.StartGame();
                                    announcer.SetActive(false);
                                    finishAnnounce = true;
                                    speedLines.SetActive(false);
                                    foreach (GameObject banner in charIntros) {
                                        banner.SetActive(false);
                                    }
                                }                             
                            }
                        }
                    }
                break;
                // Same countdown as the intro transition, without banners; it ends by setting the
                // manager to SUDDEN_DEATH directly.
                case GameManagerState.SUDDEN_DEATH_TRANSITION:
                    startingTime -= Time.deltaTime;
                    if (announcer != null) {
                        if (announcer.activeSelf || announcerTimer.Over()) {
                            announcerTimer.Update(Time.deltaTime);
                            if (announcerTimer.Over()) {
                                announcer.SetActive(false);
                            }
                            if (startingTime > 1.5f) {
                                return;
                            }
                            if (startingTime > 0.0f) {
                                speedLines.GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, Time.deltaTime * 1.0f / 1.5f);
                            }
                            else {
                                if (startingTime < 0 && !finishAnnounce) {                                   
                                    gameManager.state = GameManagerState.SUDDEN_DEATH;
                                    announcer.SetActive(false);
                                    finishAnnounce = true;
                                    speedLines.SetActive(false);
                                }
                            }
                        }
                    }
                break;

                case GameManagerState.EXITED:
                    if (announcer != null) {
                        // Hides the announcer once the end-of-game period set in AnnouncingState
                        // has passed.
                        announcerTimer.Update(gameManager.realtimeDeltaTime);
                        if (announcerTimer.Over()) {
                            announcer.SetActive(false);
                        }
                    }
                break;

                case GameManagerState.NONE:
                    // Logged on every frame for as long as the state stays NONE.
                    Debug.LogError("GAME MANAGER STATE IS NONE");
                break;
            }
        }

        /// <summary>
        /// Plays the announcer animation under a localized key for the three handled states and
        /// does nothing for any other; Init must have set announcer first.
        /// </summary>
        public void AnnouncingState(GameManagerState state) {
            switch (state) {
                // Resets startingTime and finishAnnounce so the SUDDEN_DEATH_TRANSITION countdown
                // in Update can run again; this case does not change gameManager.state.
                case GameManagerState.SUDDEN_DEATH :                    
                    announcer.SetActive(true);
                    announcer.GetComponent<SkeletonAnimation>().AnimationName = TextLanguages.Instance.LocalizeAnimName("suddendeath");                    
                    announcerTimer.period = annoucerTiming[2];
                    announcerTimer.Reset();
                    announcerState = state;

                    //배경이 3번째라 뺌.
                    speedLines.SetActive(false);

                    finishAnnounce = false;
                    startingTime = 2.0f;
                    break;

                // Leaves announcerTimer and startingTime as they are and moves the manager into
                // INTRO_TRANSITION itself.
                case GameManagerState.INTRO_TRANSITION :
                    announcer.SetActive(true);
                    announcer.GetComponent<SkeletonAnimation>().AnimationName = TextLanguages.Instance.LocalizeAnimName("blast!");
                    announcerState = state;
                    SoundManager.Instance.PlaySound(SoundManager.GUISound.BLAST, SoundManager.PlayerPitch.NONE);
                    gameManager.state = GameManagerState.INTRO_TRANSITION;
                    
                    break;
                
                case GameManagerState.EXITED :
                    announcer.SetActive(true);
                    //이 타이밍임을 명심할 것 0.66+0.16+0.13             
                    announcer.GetComponent<SkeletonAnimation>().AnimationName = TextLanguages.Instance.LocalizeAnimName("game!");
                    Debug.Log("ANNOUNCER PERIOD: " + announcer.GetComponent<SkeletonAnimation>().GetAnimDuration("game!") + " TIME SCALE " + Time.timeScale);


                    // The period is in real time, matching the real-time timer update, and the
                    // skeleton speed is scaled by the inverse of Time.timeScale to keep the
                    // "game!" animation at normal wall-clock speed while timeScale is above zero.
                    announcerTimer.period = announcer.GetComponent<SkeletonAnimation>().GetAnimDuration("game!");
                    announcer.GetComponent<SkeletonAnimation>().timeScale = Time.timeScale > 0.0f ? 1.0f / Time.timeScale : 1.0f;
                    //무슨 짓을 당할지 모르니 Fade In, Fade out은 원래 시간대로 유지.
                    announcerTimer.Reset();
                    announcerState = state;
                    break;
            }
        }

        /// <summary>
        /// 해당 플레이어가 죽거나 빠졌을 때 화면을 흔든다
        /// </summary>        
        public void Shake(PlayerNumber playerNumber) {
            // Passes true when the player is farther from the origin vertically than horizontally:
            // for example true at (1, -6) and false at (7, 3).
            if (shaker != null) {
                shaker.initShake(Mathf.Abs(gameManager.players[(int)playerNumber - 1].transform.position.y) > Mathf.Abs(gameManager.players[(int)playerNumber - 1].transform.position.x));
            }
        }

        /// <summary>
        /// 해당 플레이어가 죽거나 빠졌을 때 효과선을 스폰
        /// </summary>        
        public void EjectFX(PlayerNumber playerNumber) {
            // originCameraSize serves as the vertical half-extent and, times the aspect, the
            // horizontal one; only the vertical bounds follow the moving camera's y offset.
            GameObject eject = Instantiate(ejectFXPrefab);
            Vector3 pos = gameManager.players[(int)playerNumber - 1].transform.position;
            float camSizeY = Camera.main.GetComponent<ZoomingCamera>().originCameraSize;
            float movingCameraPosY = 0.0f;
            if (Camera.main.GetComponent<MovingCamera>() != null) {
                movingCameraPosY = Camera.main.GetComponent<MovingCamera>().movingPos.y;
            }
            // With a size of 5 and a 16:9 aspect, camSizeX is about 8.89, so a player at (10, 2)
            // with no vertical offset matches only the right-edge case and lands at (8.89, 2)
            // turned 90 degrees.
            float camSizeX = camSizeY * Camera.main.aspect;
            
            // Corners are tested before single edges, so a player past both the right and the top
            // bound gets the 135 degree corner placement.
            if (pos.x < -camSizeX && pos.y < -camSizeY + movingCameraPosY) {
                eject.transform.position = new Vector3(-camSizeX, -camSizeY + movingCameraPosY, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, -45);
            } else if (pos.x > camSizeX && pos.y > camSizeY + movingCameraPosY) {
                eject.transform.position = new Vector3(camSizeX, camSizeY + movingCameraPosY, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, 135);
            } else if (pos.x > camSizeX && pos.y < -camSizeY + movingCameraPosY) {
                eject.transform.position = new Vector3(camSizeX, -camSizeY + movingCameraPosY, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, 45);
            } else if (pos.x < -camSizeX && pos.y > camSizeY + movingCameraPosY) {
                eject.transform.position = new Vector3(-camSizeX, camSizeY + movingCameraPosY, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, -135);
            } else if (pos.x < -camSizeX) {
                eject.transform.position = new Vector3(-camSizeX, pos.y, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, -90);
            } else if (pos.x > camSizeX) {
                eject.transform.position = new Vector3(camSizeX, pos.y, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, 90);
            } else if (pos.y > camSizeY + movingCameraPosY) {
                eject.transform.position = new Vector3(pos.x, camSizeY + movingCameraPosY, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, 180);
            } else if (pos.y < -camSizeY + movingCameraPosY) {
                eject.transform.position = new Vector3(pos.x, -camSizeY + movingCameraPosY, 0);
                eject.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            // A player still inside the bounds matches no case and the effect stays where the
            // prefab puts it; it is destroyed after 0.5 seconds either way.
            Destroy(eject, 0.5f);
        }
    }
}
