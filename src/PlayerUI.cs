/*
 * Drives one player's panel in the match HUD. In Start it finds its child objects and the scene's
 * GameManager, then lays out either an active panel (name, life faces, team container) or an idle
 * panel that invites the player to join. While the panel is idle, Update watches for a join press,
 * either from the controller already assigned to this player number or from any free controller.
 * On a press it copies lives and survival time, records the controller and readiness in the shared
 * game data, spawns the character and switches the panel to active. Every per-player array in
 * GameManager is indexed by the player number minus one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    public class PlayerUI : MonoBehaviour
    {
        public string playerName = string.Empty;
        public PlayerNumber playerNumber = PlayerNumber.P1;
        public string charName;
        public int teamNumber;
        /// <summary>
        /// Lives drawn as faces by SetupPlayerUI; a mid-match join overwrites it before the faces
        /// are built.
        /// </summary>
        public int life = 3;
        /// <summary>
        /// Filled by SetupPlayerUI with one face object per life, each parented under the
        /// ScoreContainer child; Start replaces it with an empty list.
        /// </summary>
        public List<GameObject> lifeObjects;
        /// <summary>
        /// Team background sprites indexed by teamNumber minus one, so teamNumber must start at 1.
        /// </summary>
        public Sprite[] containers;
        public TextMesh fallenText;
        /// <summary>
        /// Chooses the layout in Start; while false, Update keeps listening for a join press, and
        /// it becomes true once a player joins.
        /// </summary>
        public bool selected = false;
        private GameManager gameManager;
        private GameObject scoreContainer;
        private GameObject playerText;
        private TextMesh textMesh;
        private StatContainer graphics;
        private SuperBar bar;
        public ReserveBar reserveBar;

        /// <summary>
        /// Also the numerator in both shrink formulas of SetupUnSelectedStat.
        /// </summary>
        private const int maxSize = 15; //Temporary solution for resizing the text
        /// <summary>
        /// Character size from the prefab, captured in Awake so each layout can scale relative to
        /// it and restore it.
        /// </summary>
        private float originalSize;

        // Use this for initialization
        void Awake ()
        {
            // Awake runs before Start, so the text mesh and its base size are ready whenever
            // layout code runs.
            playerText = transform.Find ("PlayerText").gameObject;
            textMesh = playerText.GetComponent<TextMesh> ();
            originalSize = textMesh.characterSize;
        }

        /// <summary>
        /// Idle layout: hides both meters, sets the team container and shows the join prompt. The
        /// prompt is broken onto two lines at its second space and shrunk when a line is too long.
        /// Relies on the references gathered in Start.
        /// </summary>
        private void SetupUnSelectedStat()
        {
            if (Debug.isDebugBuild) Debug.Log("Setup Unseleted Stat graphics: " + graphics + " playerNumber: " + playerNumber);

            bar.gameObject.SetActive(false);
            reserveBar.gameObject.SetActive(false);

            scoreContainer.GetComponent<SpriteRenderer> ().sprite = containers[teamNumber-1];
            if (gameManager.gameData.matchMode == MatchMode.Time)
            {
                fallenText.gameObject.SetActive (true);
            }
            
            if (string.IsNullOrEmpty(playerName))
            {
                // The prompt is upper-cased before it is measured, so the lengths below count
                // displayed characters.
                var splitName = TextLanguages.Instance.GetWord(TextCode.press_any_button_to_join).ToUpper();
                var index = splitName.IndexOf(' ');

                // With no space, the whole prompt stays on one line.
                if (index < 0)
                {
                    textMesh.text = splitName;
                    textMesh.UpdateOutlines();

                    if (splitName.Length > 7)
                    {
                        // Left-to-right evaluation keeps this in float arithmetic: a 10-character
                        // prompt gives originalSize * 15 / 2 / 10, which is 0.75 of the base size.
                        textMesh.characterSize = originalSize * maxSize/2/splitName.Length;
                    }
                    else
                    {
                        textMesh.characterSize = originalSize;
                    }

                    
                }
                else
                {
                    // Position of the second space in the whole string. The inner IndexOf is
                    // relative to the text after the first space, so index + 1 is added back. For
                    // PRESS ANY BUTTON TO JOIN, index is 5, the inner search finds 3, and index2
                    // is 9. With only one space the inner search gives -1 and index2 equals index.
                    var index2 = splitName.Substring(index + 1, splitName.Length - (index + 1)).IndexOf(' ') + index + 1;
                    
                    // The first line is everything before the second space, PRESS ANY in the
                    // example.
                    var word1 = splitName.Substring(0, index2);

                    if (word1.Length > maxSize)
                    {
                        // Shrinks in proportion when the first line exceeds 15 characters; 20
                        // characters give 15/20, which is 0.75 of the base size.
                        textMesh.characterSize = originalSize * maxSize/word1.Length;
                    }
                    else
                    {
                        textMesh.characterSize = originalSize;
                    }

                    // The second line starts after the second space, giving BUTTON TO JOIN in the
                    // example.
                    textMesh.text = word1 + "\n" + splitName.Substring(index2+1, splitName.Length - (index2+1));
                    textMesh.UpdateOutlines();
                }
                textMesh.UpdateOutlines();
                // Unjoined slots still get a default name: the localized player-one word with its
                // digit 1 replaced by this slot's number.
                gameManager.gameData.playerNames[(int)playerNumber - 1] = TextLanguages.Instance.GetWord(TextCode.player_1).ToUpper().Replace("1", string.Empty + (int)playerNumber);
            }
            else
            {
                textMesh.text = playerName;
                textMesh.UpdateOutlines();
            }
        }

        /// <summary>
        /// Active layout. Uses the PlayStation button sprite when the slot's controller reports
        /// that name. Then, if a stat container was found, it sets the team container, builds one
        /// face per life and shows the name at base size. Reads life, so a join must set life
        /// before calling it; each call appends new faces to lifeObjects.
        /// </summary>
        public void SetupPlayerUI()
        {
            // A control value above NONE means a controller is recorded for this slot.
            if (gameManager.gameData.controls[(int)playerNumber - 1] > ControllerNumber.NONE &&
            SplashInputManager.Instance.GetControllerName(playerNumber).Contains("PlayStation"))
            {
                bar.button.sprite = bar.psButton;
            }
            

            // graphics is null when the child named charName lacks a StatContainer; the panel then
            // gets no faces, container or name.
            if (graphics != null)
            {
                scoreContainer.GetComponent<SpriteRenderer> ().sprite = containers[teamNumber-1];
                
                if (gameManager.gameData.matchMode == MatchMode.Time)
                {
                    fallenText.gameObject.SetActive (true);
                }
                for (int i = 0; i < life; i++)
                {
                    GameObject faceObject = new GameObject();
                    SpriteRenderer faceRenderer = faceObject.AddComponent<SpriteRenderer>();
                    faceRenderer.sprite = graphics.scoreFace;
                    faceRenderer.sortingOrder = 7;
                    // Faces are laid out in rows of five, with i/5 as integer division giving the
                    // row. x steps 0.4 per face, each row starts 0.2 further right, and y drops
                    // 0.4 per row. Face 0 sits at x -1.19, face 4 at 0.41, face 5 at -0.99 one row
                    // lower, and face 10 at -0.79.
                    faceObject.transform.position = transform.position+new Vector3(-1.19f+0.4f*(i-(i/5)*5*.9f),-1.1f-(i/5)*.4f, 0);
                    faceObject.transform.localScale = new Vector3(.3f,.3f,.3f);
                    // The position is set in world space before parenting, so the face keeps that
                    // spot relative to the panel.
                    faceObject.transform.parent = transform.Find("ScoreContainer").transform;
                    lifeObjects.Add(faceObject);
                }
                if (string.IsNullOrEmpty(playerName))
                {
                    textMesh.text = TextLanguages.Instance.GetWord(TextCode.player_1).ToUpper().Replace("1", string.Empty + (int)playerNumber);
                    gameManager.gameData.playerNames[(int)playerNumber - 1] = TextLanguages.Instance.GetWord(TextCode.player_1).ToUpper().Replace("1", string.Empty + (int)playerNumber);
                    textMesh.characterSize = originalSize;

                }
                else
                {
                    textMesh.text = playerName;
                    textMesh.characterSize = originalSize;
                }
                textMesh.UpdateOutlines();
            }
        }
        /// <summary>
        /// Gathers child references and the GameManager, then builds the active or idle layout.
        /// charName must name an existing child of Graphics, and selected must already be set,
        /// since both are read only here.
        /// </summary>
        void Start()
        {
            lifeObjects = new List<GameObject>();
            scoreContainer = transform.Find("ScoreContainer").gameObject;
            graphics = transform.Find("Graphics").gameObject.transform.Find(charName).GetComponent<StatContainer>();
            bar = transform.Find("Superbar").GetComponent<SuperBar>();
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            reserveBar = transform.Find ("ReserveBar").GetComponent<ReserveBar>();
            fallenText = transform.Find("FallenText").GetComponent<TextMesh>();

            if (selected)
            {
                SetupPlayerUI();
            }
            else
            {
                SetupUnSelectedStat();
            }
        }

         /// <summary>
         /// Join handling for an idle panel, skipped in team versus and after the manager has
         /// exited.
         /// </summary>
         void Update()
        {
            if (!selected && gameManager.gameData.versusMode != VersusMode.TeamVersus && !gameManager.Exited)
            {
                // First path: this player number already has a controller, so only its confirm
                // press joins.
                if (SplashInputManager.Instance.IsPlayerAssigned(playerNumber))
                {
                    bool pressA = SplashInputManager.Instance.GetButton(playerNumber, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED);
                    if (pressA)
                    {
                        if (gameManager.gameData.matchMode == MatchMode.Stock)
                        {
                            // Stock mode: the joiner takes the highest life among joined panels
                            // and that panel's survival time. The -1 start lets the first joined
                            // panel set it, and ties keep the earliest, so lives 2, 3, 3 give 3
                            // from the second panel. With no joined panels, life stays -1 and
                            // survival time stays 0.
                            var life = -1;
                            var timeSurv = 0f;
                            foreach (var stat in gameManager.view.stats)
                            {
                                if (stat.selected)
                                {
                                    if (life == -1 || life < stat.life)
                                    {
                                        life = stat.life;
                                        timeSurv = gameManager.timeSurvived[(int) stat.playerNumber - 1];
                                    }
                                }
                            }

                            this.life = life;
                            gameManager.timeSurvived[(int) playerNumber - 1] = timeSurv;
                            gameManager.lives[(int) playerNumber - 1] = this.life;
                        }
                        else
                        {
                            // Other modes start the joiner with no life faces.
                            this.life = 0;
                        }
                        var index = Singleton<SplashInputManager>.Instance.GetControlIndex(playerNumber);
                        gameManager.gameData.controls[(int)playerNumber - 1] = index;
                        gameManager.gameData.controllers[(int) playerNumber - 1] = SplashInputManager
                            .Instance.GetControllerFromIndex(index);
                        gameManager.gameData.playerReady[(int)playerNumber - 1] = true;
                        gameManager.gameData.random[(int)playerNumber - 1] = true;
                        // Controls, controllers, readiness and the random flag are written before
                        // InitChara spawns the character for this slot.
                        gameManager.InitChara(playerNumber);

                        var player = gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>();
                        // Outside the intro the new character enters in respawn state, with a
                        // static time of 2 and its physics body disabled.
                        if (!gameManager.Intro)
                        {
                            player.isRespawning = true;
                            player.respawnStaticTime = 2;
                            player.respawnMoveTime = -1;
                            player.respawnPauseTime = -1;
                            player.GetComponent<PlayerPhysics>().DisableBody();
                        }

                        textMesh.text = "PLAYER " + (int) playerNumber;
                        textMesh.UpdateOutlines();
                        gameManager.gameData.playerNames[(int) playerNumber - 1] = TextLanguages.Instance.GetWord(TextCode.player_1).ToUpper().Replace("1", string.Empty + (int)playerNumber);
                        bar.gameObject.SetActive(true);
                        reserveBar.gameObject.SetActive(true);

                        var st = gameManager.view.outicons[(int)playerNumber - 1]
                            .GetComponent<OutIconView>();

                        st.playerNumber = playerNumber;
                        st.charaName = gameManager.gameData.characters[(int)playerNumber-1];
 
                        // SetupPlayerUI runs after life is set so the right number of faces is
                        // built; selected is set last so later frames skip this branch.
                        SetupPlayerUI();
                        selected = true;

                    }
                }
                else
                {
                    // Second path: no controller yet. Scans controller indices -1 to 4, skipping
                    // NONE, and gives this slot the first free one pressing confirm, cancel or
                    // super; the break stops after one assignment.
                    for (int i = -1; i < 5; i++)
                    {
                        var ci = (ControllerNumber)i;
                        if (ci == ControllerNumber.NONE) continue;

                        if (!Singleton<SplashInputManager>.Instance.IsControllerAssigned(ci))
                        {
                            if (
                                Singleton<SplashInputManager>.Instance.GetButtonFromIndex(ci,
                                    SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED)

                                ||

                                Singleton<SplashInputManager>.Instance.GetButtonFromIndex(ci,
                                    SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED)
                                ||
                                Singleton<SplashInputManager>.Instance.GetButtonFromIndex(ci,
                                    SplashInputManager.ButtonAction.SUPER, SplashInputManager.ButtonStatus.WAS_PRESSED))

                            {
                                SplashInputManager.Instance.AssignController(playerNumber, ci);

                                // Same life and survival-time rules as the first path.
                                if (gameManager.gameData.matchMode == MatchMode.Stock)
                                {
                                    var life = -1;
                                    var timeSurv = 0f;
                                    foreach (var stat in gameManager.view.stats)
                                    {
                                        if (stat.selected)
                                        {
                                            if (life == -1 || life < stat.life)
                                            {
                                                life = stat.life;
                                                timeSurv = gameManager.timeSurvived[(int) stat.playerNumber - 1];
                                            }
                                        }
                                    }

                                    this.life = life;
                                    gameManager.timeSurvived[(int) playerNumber - 1] = timeSurv;
                                    gameManager.lives[(int) playerNumber - 1] = this.life;
                                }
                                else
                                {
                                    this.life = 0;
                                }

                                gameManager.gameData.controls[(int)playerNumber - 1] = ci;
                                gameManager.gameData.controllers[(int)playerNumber - 1] =
                                    SplashInputManager.Instance.GetControllerFromIndex(ci);
                                gameManager.gameData.playerReady[(int)playerNumber - 1] = true;
                                gameManager.gameData.random[(int)playerNumber - 1] = true;
                                gameManager.InitChara(playerNumber);

                                var player = gameManager.players[(int)playerNumber - 1].GetComponent<PlayerCharacter>();
                                if (!gameManager.Intro)
                                {
                                    player.isRespawning = true;
                                    player.respawnStaticTime = 2;
                                    player.respawnMoveTime = -1;
                                    player.respawnPauseTime = -1;
                                    player.GetComponent<PlayerPhysics>().DisableBody();
                                }

                                textMesh.text = TextLanguages.Instance.GetWord(TextCode.player_1).ToUpper().Replace("1", string.Empty + (int)playerNumber);
                                textMesh.UpdateOutlines();
                                gameManager.gameData.playerNames[(int)playerNumber - 1] = TextLanguages.Instance.GetWord(TextCode.player_1).ToUpper().Replace("1", string.Empty + (int)playerNumber);
                                bar.gameObject.SetActive(true);
                                reserveBar.gameObject.SetActive(true);
                                var st = gameManager.view.outicons[(int)playerNumber - 1]
                                    .GetComponent<OutIconView>();
                                st.playerNumber = playerNumber;
                                st.charaName = gameManager.gameData.characters[(int)playerNumber - 1];

                                SetupPlayerUI();
                                selected = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the type to the AchievementText component, then sets localized upper-case text
        /// for LEADING and STALEMATE and clears it for NONE; other types leave the text unchanged.
        /// </summary>
        public void SetAchievementText(AchievementType achievementType)
        {
            fallenText.GetComponent<AchievementText>().setAchievement(achievementType);
            switch (achievementType)
            {
                case AchievementType.LEADING:
                {
                    fallenText.text = TextLanguages.Instance.GetWord(TextCode.leading).ToUpper();
                    break;
                }
                case AchievementType.STALEMATE:
                {
                    fallenText.text = TextLanguages.Instance.GetWord(TextCode.stalemate).ToUpper();
                    break;
                }
                case AchievementType.NONE:
                {
                    fallenText.text = string.Empty;
                    break;
                }
            }
            fallenText.UpdateOutlines();

        }

        /// <summary>
        /// Passes the death to the super manager only when the meter has one assigned.
        /// </summary>
        public void Death()
        {
            if (bar.m_SuperManager != null)
                bar.m_SuperManager.Death();
        }
    }
}
