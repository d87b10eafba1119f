/*
 * Runs one match as an abstract MonoBehaviour that match-mode subclasses extend. Start fetches the
 * view and the arena boundary colliders. Init then calls SetupGame, SetupIntro and SetupCharacters
 * in that order, because SetupGame allocates the four-slot per-player arrays that character setup
 * fills. Update uses unscaled time to end freezes, checks players against the boundaries, spawns
 * items, runs the time-mode countdown and sudden-death bombs, and releases the menu scene after
 * the match ends. PlayerFall is the shared death path: it counts survivors from lives or living
 * characters, respawns or removes the player, and calls ExitGame, which freezes time and loads
 * "NewMenu" asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Splash
{
	/// <summary>
	/// Start reads the view with GetComponent, so the attribute keeps a GameManagerView on the same
	/// object.
	/// </summary>
	[RequireComponent(typeof(GameManagerView))]
	public abstract class GameManager : MonoBehaviour
	{
		/// <summary>
		/// Start fills gameLimitBoxes in the child order of "GameLimit", so those children must be
		/// ordered LEFT, RIGHT, UP, DOWN. LENGTH (4) sizes the array.
		/// </summary>
		public enum BoxGameLimitSide {
			LEFT=0,
			RIGHT,
			UP,
			DOWN,
			LENGTH,
		}

		/// <summary>
		/// Start overwrites this with the GameManagerView component found on the same object.
		/// </summary>
		public GameManagerView view;

		public GameData gameData;
		protected static GameManager instance = null;
		/// <summary>
		/// state of game
		/// </summary>
		public GameManagerState state = GameManagerState.BEGIN;

		/// <summary>
		/// store different wata type for Hunter(Butterfly) autoaim
		/// </summary>
		public int[,] autoAimWataStat;

		/// <summary>
		/// store all deatch stat, to make the character disappear at the game's end
		/// </summary>
		public List<DeathStat>[] deathStat;

		/// <summary>
		/// array of players  containing lists of achievements
		/// </summary>
		public List<Achievement>[] achievements;
		
		/// <summary>
		/// array of playe numbers which are leading (in Time mode)
		/// </summary>
		public List<int> leaders = new List<int>();

		/// <summary>
		/// Built only in TeamVersus by InitTeamVersus. Index 0 carries slots 0 and 1 (P1, P2) and
		/// index 1 carries slots 2 and 3, per SetupTeam.
		/// </summary>
		protected GameObject[] couples;

		[SerializeField]
		protected PlayerCharacter playerPrefab;
		public GameObject ghostPrefab;
		public GameObject couplePrefab;

		/// <summary>
		/// Indexed by (int)CharaName in InitChara, so the array order must follow the CharaName
		/// values; the same holds for armsPrefab and playerSounds.
		/// </summary>
		[SerializeField]
		protected Spine.Unity.SkeletonAnimation[] charsPrefab;

		[SerializeField]
		protected Arm[] armsPrefab;

		[SerializeField]
		protected Spine.Unity.SkeletonAnimation[] gunsPrefab;
		[SerializeField]
		protected PlayerSoundManager[] playerSounds;
		/// <summary>
		/// Indexed by couple index, 0 or 1, in InitTeamVersus.
		/// </summary>
		[SerializeField]
		protected Sprite[] chains;
		/// <summary>
		/// Indexed by the (int)ItemType chosen in Update, so the array order must match ItemType
		/// values.
		/// </summary>
		[SerializeField]
		protected Item[] itemsPrefab;
		/// <summary>
		/// Visual marker placed where an item appears; Update destroys each instance after 2.1
		/// seconds.
		/// </summary>
		public GameObject m_ItemSpawnPrefab;

		/// <summary>
		/// list of players that already dead this frame
		/// </summary>
		public bool[] already_dead;
		/// <summary>
		/// number of generated player characters
		/// </summary>
		public int nmbOfPlayers;
		/// <summary>
		/// Slot i holds player i+1. A slot is null when no character was built, or after PlayerFall
		/// destroys it; Unity's null check also covers destroyed objects.
		/// </summary>
		public GameObject[] players;
		public PlayerAchievement[] playerAchievements;
		/// <summary>
		/// has the game be paused ?
		/// </summary>
		public bool isPause = false;
		/// <summary>
		/// remaining time, if the game is in time mode
		/// </summary>
		public float remainingTime = 0f;
		/// <summary>
		/// number of player inside each team
		/// </summary>
		public int[] playerNmbInTeam;
		/// <summary>
		/// store number of lives for each player
		/// </summary>
		public int[] lives;
		/// <summary>
		/// stat of players kills
		/// </summary>
		public int[] kill;
		/// <summary>
		/// Final placing per slot, written by SetRank in AnalyzeLives and directly by the
		/// sudden-death branches of PlayerFall.
		/// </summary>
		public int[] ranks;
		/// <summary>
		/// Stock mode only: Update adds scaled frame time to every slot with lives left while
		/// survivor is not 1.
		/// </summary>
		public float[] timeSurvived;
		/// <summary>
		/// Prefab dropped every bombPeriod seconds while in sudden death; each instance gets a
		/// BombWater setup.
		/// </summary>
		public GameObject bomb;
		/// <summary>
		/// set of availables items
		/// </summary>
		public List<ItemType> itemsAvailable;
		/// <summary>
		/// game object with spawn points
		/// </summary>
		public GameObject spawn;
		/// <summary>
		/// list of spawned items in the game
		/// </summary>
		public List<Item> spawnedItems = new List<Item>();
		/// <summary>
		/// Together with realtimeDeltaTime, this gives unscaled frame time, so freezeTimer and
		/// endTimer keep advancing while Time.timeScale is 0 or 0.5.
		/// </summary>
		public float timeLastFrame = 0f;
		public float realtimeDeltaTime;
		/// <summary>
		/// Reset by ExitGame and advanced only in Update; the menu scene is not activated until it
		/// reports Over.
		/// </summary>
		protected Chronometer endTimer = new Chronometer(2.5f, 2.5f);
		/// <summary>
		/// FreezeTime sets its period and resets it. When it is over and the game is not paused,
		/// Update restores Time.timeScale to 1.
		/// </summary>
		protected Chronometer freezeTimer = new Chronometer(-1, 0);
		/// <summary>
		/// time in second before the next item spawn
		/// </summary>
		public float itemTime = 20f;
		/// <summary>
		/// time in second between 2 items spawns
		/// </summary>
		public float itemPeriod = 17.5f;
		/// <summary>
		/// Sudden-death bomb clock: the first bomb falls after 5 seconds, then one every bombPeriod
		/// (1 second).
		/// </summary>
		protected float bombTiming = 5f;
		protected float bombPeriod = 1f;

		/// <summary>
		/// Start at 4 so the Stock timeSurvived accumulation in Update runs before any death.
		/// PlayerFall and the sudden-death loop then recompute both counts.
		/// </summary>
		protected int survivor = 4;
		protected int teamSurvivor = 4;
		/// <summary>
		/// Read by CheckPlayerOutside via BoxGameLimitSide indices; an empty entry there would fail
		/// the check.
		/// </summary>
		public BoxCollider2D[] gameLimitBoxes = new BoxCollider2D[(int)BoxGameLimitSide.LENGTH];
		[SerializeField]
		protected LevelGimmick levelGimmick;
		private GameObject gameLimit;

		/// <summary>
		/// FMOD event paths played by CrowdShout at world origin.
		/// </summary>
		[FMODUnity.EventRef]
		[SerializeField]
		protected string crowdYeahEvent;
		[FMODUnity.EventRef]
		[SerializeField]
		protected string crowdBooEvent;
	
		/// <summary>
		/// Set by the load coroutine. Update allows scene activation once its conditions hold.
		/// </summary>
		protected AsyncOperation asyncVictoryTransition;
		
		/// <summary>
		/// True while a freeze started by FreezeTime has not run its period.
		/// </summary>
		public bool IsFreezing() {
			return !freezeTimer.Over();
		}

		/// <summary>
		/// Updates the wata stat.
		/// </summary>
		/// <param name="playerNumber">Player number.</param>
		/// <param name="created">If set to <c>true</c> created.</param>
		/// <param name="grounded">If set to <c>true</c> grounded.</param>
		/// <param name="touched">If set to <c>true</c> touched.</param>
		public abstract void UpdateWataStat(PlayerNumber playerNumber, bool created = false, bool grounded = false, bool touched = false);
		/// <summary>
		/// Updates the death stat.
		/// </summary>
		/// <param name="playerNumber">Player number.</param>
		/// <param name="deathType">Death type.</param>
		/// <param name="wataDeathType">Wata death type.</param>
		virtual public void UpdateDeathStat(PlayerNumber playerNumber, DeathType deathType, int wataDeathType) {
			// Friendly deaths cost no life and leave no stat entry.
			if ( deathType == DeathType.FRIENDLY )
				return;
			
			// Also runs in Time mode, where lives start at 0, so lives goes negative there. For
			// example, 2 deaths make it -2, and GetRankDelta then works as kills minus deaths.
			lives[(int)playerNumber-1]--;
            view.MinusOneFX(playerNumber);
	
			// Death details are kept only when play data is enabled; the life and the FX above
			// apply regardless.
			if ( !GlobalConfig.Instance.usePlayData )
				return;
			
			
			DeathStat deathStat_ = new DeathStat();
			deathStat_.deathType = deathType;
			deathStat_.waterDeathType = wataDeathType;
			deathStat[(int)playerNumber-1].Add(deathStat_);
		}
		

		public abstract void PlayerScored(PlayerNumber playerNumber);

		virtual public void CrowdShout(PlayerNumber killerPlayer, PlayerNumber otherPlayerNumber)
		{
			// Nothing is shouted if the victim's slot is empty.
			if ( players[(int)otherPlayerNumber-1] == null )
			{
				return;
			}
			
		
			switch ( gameData.matchMode )
			{
			case MatchMode.Stock:
				// Stock: a victim at zero lives gets a cheer. A victim trailing the killer by more
				// than one life gets a boo; for example, victim 1 and killer 3 gives 1 < 2. A
				// victim leading by more than one gets a cheer.
				if ( lives[(int)otherPlayerNumber-1] == 0 )
				{					
					SoundManager.PlayOneShot(crowdYeahEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
				}
				else if ( lives[(int)otherPlayerNumber-1] < lives[(int)killerPlayer-1] - 1 )
				{
					SoundManager.PlayOneShot(crowdBooEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
				}
				else if ( lives[(int)otherPlayerNumber-1] > lives[(int)killerPlayer-1] + 1 )
				{
					SoundManager.PlayOneShot(crowdYeahEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
				}
				break;
			case MatchMode.Time:
				// Time: under 60 seconds left, every kill gets a cheer. Otherwise the same
				// two-step margin test is applied to GetRankDelta instead of lives.
				if ( remainingTime < 60 )
				{					
					SoundManager.PlayOneShot(crowdYeahEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
				}
				else if ( GetRankDelta(otherPlayerNumber) < GetRankDelta(killerPlayer) - 1 )
				{
					SoundManager.PlayOneShot(crowdBooEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
				}
				else if ( GetRankDelta(otherPlayerNumber) > GetRankDelta(killerPlayer) + 1 )
				{
					SoundManager.PlayOneShot(crowdYeahEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
				}
				break;
			}
		}
		
		/// <summary>
		/// Gets the delta rank of player = lives + kill
		/// </summary>
		/// <returns>The delta rank.</returns>
		/// <param name="playerNumber">Player number.</param>
		virtual public int GetRankDelta(PlayerNumber playerNumber)
		{
			// Stock mode gives lives left plus kills. Time mode, where lives counts down from 0,
			// gives kills minus deaths; for example, 4 kills and 1 death gives 3.
			return lives[(int)playerNumber-1]+kill[(int)playerNumber-1];
		}
		
		virtual public int GetRankTeamDelta(int teamNumber)
		{
			// A team with no players counts 0. Otherwise the sum runs over all four slots whose
			// gameData.teamNumber matches, including slots without a character, which then add
			// their lives and kills.
			if ( playerNmbInTeam[teamNumber-1] == 0 )
				return 0;
                
			int rankTeamDelta = 0;
			for ( int i = 0; i < 4; i++ )
			{
				if ( gameData.teamNumber[i] == teamNumber )
				{
					rankTeamDelta += GetRankDelta((PlayerNumber)(i+1));
				}
			}
			return rankTeamDelta;
		}
		
		/// <summary>
		/// Rank = 1 + number of other non-empty teams with a strictly higher delta, so tied teams
		/// share a rank. For example, deltas 5, 5, 2 give ranks 1, 1, 3.
		/// </summary>
		virtual public int GetTeamRank(int teamNumber)
		{
			if ( playerNmbInTeam[teamNumber-1] == 0 )
				return 0;
            
            int count=0;
            for(int i = 0; i < playerNmbInTeam.Length; i++ )
            {
				if ( playerNmbInTeam[i] != 0 && i != teamNumber-1 && GetRankTeamDelta(i+1) > GetRankTeamDelta(teamNumber) )
				{					
					count++;
				}
            }
            return count+1;
		}
	
		/// <summary>
		/// Gets the rank of player
		/// </summary>
		/// <returns>The rank.</returns>
		/// <param name="playerNumber">Player number.</param>
		virtual public int GetRank(PlayerNumber playerNumber)
		{
			// Both forms of an invalid number return 0, which means no rank.
			if ((int)playerNumber == 0 || playerNumber == PlayerNumber.NONE)
				return 0;
			
			switch ( gameData.versusMode )
			{
			case VersusMode.Versus:
				// Versus: 1 + number of existing characters with a strictly higher delta. For
				// example, P1 4, P2 6, P3 4 gives P2 rank 1 and both P1 and P3 rank 2.
				int count = 0;
				for ( int i = 0; i < lives.Length; i++ )
				{
					if ( players[i] != null && i != (int)playerNumber-1 && GetRankDelta((PlayerNumber)(i+1)) > GetRankDelta(playerNumber) )
					{					
						count++;
					}
				}
                return count+1;
			case VersusMode.UnlinkTeamVersus:
			case VersusMode.TeamVersus:
                // Team modes give the player their team's rank, so teammates always share it.
                return GetTeamRank(gameData.teamNumber[(int)playerNumber-1]);
			default:
				return 1;
			}
		}
		
		public bool Exited
		{
			get
			{
				return state == GameManagerState.EXITED;
			}
		}
		
		public bool SuddenDeath
		{
			get
			{
				// Covers the transition too, so PlayerFall uses its sudden-death branch as soon as
				// AnalyzeLives switches state.
				return state == GameManagerState.SUDDEN_DEATH || state == GameManagerState.SUDDEN_DEATH_TRANSITION;
			}
		}
		
		public bool Intro
		{
			get
			{
				// Includes the enum's default value and SUDDEN_DEATH_TRANSITION, so Update skips
				// out-of-bounds checks during those states as well.
				return state == default(GameManagerState) || state == GameManagerState.BEGIN || state == GameManagerState.INTRO_TRANSITION || state == GameManagerState.SUDDEN_DEATH_TRANSITION;
			}
		}
	
		// Use this for initialization
		virtual protected void Awake()
		{

		}
		
		/// <summary>
		/// Runs before Init, so the view reference exists when SetupGame calls view.Init.
		/// </summary>
		virtual protected void Start ()
		{
			view = GetComponent<GameManagerView>();
			gameLimit = GameObject.Find("GameLimit").gameObject;
			if(gameLimit != null )
			{
				int i=0;

				// Children are read in hierarchy order into a four-slot array, so the order must
				// follow BoxGameLimitSide and there can be at most four children.
				foreach (Transform child in gameLimit.transform)
				{
					gameLimitBoxes[i] = child.GetComponent<BoxCollider2D>();
					i+=1;
				}
			}
			// Keeps the manager alive through the load of "NewMenu" started in ExitGame.
			DontDestroyOnLoad(gameObject);
		}
		
		virtual protected void Init()
		{
			// Order matters: SetupGame allocates the per-player arrays, the view and the couples
			// that SetupCharacters fills and parents into.
			SetupGame();
			SetupIntro();
			SetupCharacters();
			state = GameManagerState.INTRO_CHAR;
		}
		
		virtual protected void SetupMusic()
		{
			// Clears every transition parameter, then raises only the current stage's parameter to
			// 0.5. ExitGame later drops it to 0 and raises "Transition Finish".
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0f);
            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory", 0f);
            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start", 0f);
            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0f);
            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition "+gameData.stage, 0.5f);
		}
		
		virtual protected void SetupGame()
		{
            // Gravity is off until StartGame sets it to -9.81.
            Physics2D.gravity = new Vector2();
			timeSurvived = new float[4];
			for ( int i = 0; i < timeSurvived.Length; i++ )
			{
				timeSurvived[i] = 0f;
			}
			if(spawn == null)
			{
				spawn = GameObject.Find("Spawn");
			}
			
			// Every per-player array has four slots, indexed by player number minus one.
			lives = new int[4];
			kill = new int[4];
			playerNmbInTeam = new int[4];
			players = new GameObject[4];
			already_dead = new bool[4];
			playerAchievements = new PlayerAchievement[4];
			achievements = new List<Achievement>[4];
			view.Init(gameData, this);

			ranks = new int[4];
			autoAimWataStat = new int[4,3];
			deathStat = new List<DeathStat>[4];
			for ( int i = 0; i < deathStat.Length; i++ )
			{
				deathStat[i] = new List<DeathStat>();
				// Pre-sizes each death list. Stock uses stockNumber; Time assumes about five
				// deaths per minute, so timeNumber 180 gives capacity 15.
				if ( gameData.matchMode == MatchMode.Stock && gameData.stockNumber > 0 )
				{
					deathStat[i].Capacity = gameData.stockNumber;
				}
				else if ( gameData.matchMode == MatchMode.Time )
				{
					deathStat[i].Capacity = (int)(5f*gameData.timeNumber/60f);
				}
			}
			
			SetupMusic();
			// Madness mode spawns the first item after 6 seconds and then every 2.5 seconds,
			// instead of 20 and 17.5.
			if ( gameData.itemMode == ItemMode.Madness )
			{
				itemTime = 6;
				itemPeriod = 2.5f;
			} 
			
			if ( gameData.matchMode == MatchMode.Time )
			{
				// Time mode counts down from timeNumber seconds in Update.
				remainingTime = gameData.timeNumber;
			}
	
			if ( gameData.superMode == SuperMode.Off )
			{
				// With super mode off, the item spawn in Update can no longer pick SUPERBOOST.
				itemsAvailable.Remove(ItemType.SUPERBOOST);
			}
			if ( gameData.versusMode == VersusMode.TeamVersus )
			{
				// Couples must exist before SetupCharacters, because SetupTeam parents TeamVersus
				// characters to them.
				InitTeamVersus();
			}
			DontDestroyOnLoad(gameObject);
		}
		
		/// <summary>
		/// Builds two couple objects, each at spawn points "Player1" and "Player2", with chain
		/// sprite 0 or 1.
		/// </summary>
		virtual public void InitTeamVersus()
		{
			couples = new GameObject[2];
            for (int i = 0; i < 2; i++)
			{
				couples[i] = GameObject.Instantiate(couplePrefab);
				couples[i].GetComponent<Couple>().chainSprite = chains[i];
				couples[i].transform.position = spawn.transform.Find("Player"+(i+1)).position;
			}
		}
		
		/// <summary>
		/// True if any character is in super mode or preparing one. Update uses it to hold the
		/// time-mode countdown below one second.
		/// </summary>
		public bool SuperRunning()
		{
			bool result = false;
			
			foreach ( GameObject player in players )
			{
                if (player != null && player.GetComponent<SuperManager>() != null && player.GetComponent<PlayerCharacter>() != null)
				{
                    result |= player.GetComponent<SuperManager>().superMode;
                    result |= player.GetComponent<PlayerCharacter>().superPrep;
				}
			}
			
			return result;
		}

		virtual protected void SetupIntro()
		{
			//Which animations are played during the intro here
		}

		virtual protected void SetupCharacters()
		{
			//Here comes generation of the characters
			for ( int i = 0; i < gameData.characters.Length; i++ )
			{
				// A slot gets a character if one was chosen or random was requested.
				if ( gameData.characters[i] != CharaName.NONE || gameData.random[i] == true )
				{
					InitChara((PlayerNumber) (i+1));
				}
			}
		}
		
		/// <summary>
		/// Collects each distinct value in gameData.characters once, then lets
		/// GameConst.SelectRandomChar pick from that list.
		/// </summary>
		protected CharaName SelectRandomChar(PlayerNumber playerNumber = PlayerNumber.NONE, bool exclusive = true)
		{
			List<CharaName> charNames = new List<CharaName>();
			for ( int i = 0; i < gameData.characters.Length; i++ )
			{
				if (charNames.Contains(gameData.characters[i]) == false) {
					charNames.Add(gameData.characters[i]);
				}
			}
			
			return GameConst.SelectRandomChar(charNames);
		}

		/// <summary>
		/// Builds the character's parts under pChar: the skeleton named "Anim", an arm following
		/// bone BN_armright, and a sound manager shared by PlayerCharacter and GhostPlayer. It then
		/// sets the cloud skin, team, input, AI, UI, lives and super bar, and registers the object
		/// in players last.
		/// </summary>
		virtual public void InitChara(PlayerCharacter pChar, PlayerNumber playerNumber, CharaName charaName)
		{
			int i = (int)playerNumber - 1;
			pChar.charaName = charaName;
            Spine.Unity.SkeletonAnimation pAnim = GameObject.Instantiate(charsPrefab[(int)charaName]);
			pAnim.transform.parent = pChar.transform;
			pAnim.transform.localPosition = Vector3.zero;
			pAnim.transform.localScale = Vector3.one;
			pAnim.name = "Anim";
			// The helmet must be moved under the skeleton first, because the next line finds it
			// there.
			pChar.transform.Find("SpikeHelmet").parent = pAnim.transform;
			pAnim.transform.Find("SpikeHelmet").localScale = Vector3.one;

			Arm arm = Instantiate(armsPrefab[(int)charaName]);
			arm.transform.parent = pChar.transform;
			arm.transform.localPosition = Vector3.zero;
			arm.name = "ArmPivot";
			arm.transform.localScale = Vector3.one;
			arm.GetComponent<Spine.Unity.BoneFollower>().skeletonRenderer = pAnim.GetComponent<Spine.Unity.SkeletonRenderer>();
            arm.GetComponent<Spine.Unity.BoneFollower>().boneName = "BN_armright";
			pChar.armController = arm.GetComponent<Arm>();
			
			PlayerSoundManager soundManager = Instantiate(playerSounds[(int)charaName]);
			soundManager.transform.parent = pChar.transform;
			soundManager.transform.localPosition = Vector3.zero;
			pChar.GetComponent<GhostPlayer>().soundManager = soundManager;
			pChar.soundManager = soundManager;

			playerAchievements[i] = pChar.GetComponent<PlayerAchievement>();
			
			Spine.Unity.SkeletonAnimation clouds = pChar.transform.Find("Clouds").GetComponent<Spine.Unity.SkeletonAnimation>();
			clouds.gameObject.SetActive(true);
			// Skin names follow "P<slot>_<color>". TeamVersus gives slots 1 and 2 color 0 and
			// slots 3 and 4 color 1. UnlinkTeamVersus uses the player's team color, and Versus
			// uses the slot's own color.
			switch(gameData.versusMode)
			{
			case VersusMode.TeamVersus:
				if ( i+1 <= 2 )
					clouds.skeleton.SetSkin("P"+(i+1)+"_"+GameConst.newPlayerColor[0]);
				else if ( i+1 > 2 )
					clouds.skeleton.SetSkin("P"+(i+1)+"_"+GameConst.newPlayerColor[1]);
				break;
			case VersusMode.UnlinkTeamVersus:
				clouds.skeleton.SetSkin("P"+(i+1)+"_"+GameConst.newPlayerColor[gameData.teamNumber[i]-1]);
				break;
			case VersusMode.Versus:
				clouds.skeleton.SetSkin("P"+(i+1)+"_"+GameConst.newPlayerColor[i]);
				break;
			}
			clouds.loop = true;
			clouds.AnimationName = "respawn";
			// Counts every character built, including AI ones.
			nmbOfPlayers++;

			// SetupTeam assigns teamNumber, which the team count below needs, so it has to run
			// first.
			SetupTeam(pChar, i);
				
			pChar.playerNumber = (PlayerNumber)(i+1);
            
            playerNmbInTeam[pChar.teamNumber-1]++;

			// Keyboard and mouse is tested first. Other non-negative controller values become the
			// joystick; negative ones leave input at its defaults.
			if ( gameData.controls[i] == ControllerNumber.KEYB_MOUSE )
			{
				pChar.inputType = InputType.KeyMouse;
			}
			else if ( (int)gameData.controls[i] >= 0 )
			{
				pChar.joystickNumber = gameData.controls[i];
			}
			
			if ( gameData.ia[i] == true )
			{
				pChar.setAIMode(gameData.aiDifficulty);
			}

			view.InitOutIconView(playerNumber, charaName, gameData);
			view.InitPlayerUI(playerNumber, charaName, gameData, true);
			
			// Stock players start with stockNumber lives; Time players start at 0, which
			// UpdateDeathStat then lowers.
			if ( gameData.matchMode == MatchMode.Stock )
			{
				lives[i] = gameData.stockNumber;
			}
			else if ( gameData.matchMode == MatchMode.Time )
			{
				lives[i] = 0;
			}
			
			// Links the UI super bar and the character's SuperManager both ways. With super mode
			// off, the manager stays attached but disabled.
			if ( pChar.GetComponent<SuperManager>() != null )
			{
				SuperBar superBar = view.GetPlayerUI(playerNumber).transform.Find("Superbar").GetComponent<SuperBar>();
				SuperManager superManager = pChar.GetComponent<SuperManager>();
				superManager.m_SuperBar = superBar;
				superBar.m_SuperManager = superManager;
				superBar.Init();
				if ( gameData.superMode == SuperMode.Off )
				{
					superManager.enabled = false;
				}
			}

			players[i] = pChar.gameObject;
		}
		
		/// <summary>
		/// Sets team and start position. Versus: team = slot + 1 at the slot's spawn point.
		/// UnlinkTeamVersus: the configured team at the slot's spawn point.
		/// </summary>
		public virtual void SetupTeam(PlayerCharacter pChar, int i)
		{
			if ( gameData.versusMode == VersusMode.Versus )
			{
				pChar.teamNumber = i+1;
				pChar.transform.position = spawn.transform.Find("Player"+(i+1)).position;
			}
			else if ( gameData.versusMode == VersusMode.TeamVersus )
			{
				// Integer division pairs the slots: slots 0 and 1 form team 1, slots 2 and 3 form
				// team 2.
				pChar.teamNumber = i/2+1;
				if ( i < 2 )
				{
					pChar.transform.parent = couples[0].transform;
				}
				else if ( couples[1] != null )
				{
					pChar.transform.parent = couples[1].transform;
				}
				else
				{
					pChar.transform.position = spawn.transform.Find("Player"+(i+1)).position;
				}
				
				// Inside a couple, even slots stand 1 unit left of it and odd slots 1 unit right.
				if ( pChar.transform.parent != null )
				{
					if ( i % 2 == 0 )
					{
						pChar.transform.position = pChar.transform.parent.position - new Vector3(1f, 0f, 0f);
					}
					else
					{
						pChar.transform.position = pChar.transform.parent.position + new Vector3(1f, 0f, 0f);
					}
				}
			}
			else if ( gameData.versusMode == VersusMode.UnlinkTeamVersus )
			{
				pChar.teamNumber = gameData.teamNumber[i];
				pChar.transform.position = spawn.transform.Find("Player"+(i+1)).position;
			}
		}
		
		/// <summary>
		/// Resolves a random pick and writes it back into gameData.characters, so later reads see
		/// the actual character.
		/// </summary>
		virtual public void InitChara(PlayerNumber playerNumber)
		{			
            CharaName charaName = gameData.characters[(int)playerNumber - 1];
		
			if ( charaName == CharaName.NONE && gameData.random[(int)playerNumber - 1] )
			{
				charaName = SelectRandomChar(playerNumber);
				gameData.characters[(int)playerNumber - 1] = charaName;
			}

			
			InitChara(playerNumber, charaName);
		}
		
		virtual public void InitChara(PlayerNumber playerNumber, CharaName charaName)
		{
			if (Debug.isDebugBuild)
				Debug.Log("INIT CHARA "+charaName+" "+playerNumber);
			
			// Slot number, character and readiness are checked before anything is instantiated. AI
			// slots pass the readiness check even when not marked ready.
			if ( playerNumber == PlayerNumber.NONE || (int)playerNumber == 0 )
			{
				Debug.LogError("BAD PLAYER NUMBER IN INIT CHARA");
				return;
			}
			
			if ( charaName == CharaName.NONE )
			{
				Debug.LogError("BAD CHARA NAME OR NOT READY");
				return;
			}
			
			if ( gameData.playerReady[(int)playerNumber-1] == false
				&& gameData.ia[(int)playerNumber-1] == false)
			{
				Debug.LogError("Chara not ready");
				return;
			}
			

			PlayerCharacter pChar = GameObject.Instantiate(playerPrefab);
			InitChara(pChar, playerNumber, charaName);
			
		}

		// Update is called once per frame
		virtual protected void Update()
		{	
			// Unscaled frame time, taken before any early return, so the freeze and end timers
			// advance even while time is scaled down or stopped.
			realtimeDeltaTime = Time.realtimeSinceStartup-timeLastFrame;
			timeLastFrame = Time.realtimeSinceStartup;
			freezeTimer.Update(realtimeDeltaTime);
		
			// A running pause keeps its time scale. Otherwise any non-normal time scale is
			// restored once the freeze period is over.
			if ( isPause == false && Time.timeScale != 1 && freezeTimer.Over() )
			{
				UnfreezeTime();
			}
			
            if (!Intro && !Exited)

			{
				// Clearing already_dead each frame lets a player fall at most once per frame. The
				// checks skip intro and exit states.
				for ( int i = 0; i < already_dead.Length; i++ )
				{
					already_dead[i] = false;
				}
				CheckPlayersOutside();
			}
			

			if ( asyncVictoryTransition != null )
			{
				// Unity's async load stalls near 0.9 while activation is held, so progress above
				// 0.8 means the menu is loaded. Activation also waits for endTimer, no play-data
				// mode and a hidden pause screen.
				if ( asyncVictoryTransition.progress > 0.8f && endTimer.Over() && GlobalConfig.Instance.usePlayData == false && view != null && view.pauseScreen != null && view.pauseScreen.activeSelf == false )
				{
					UnfreezeTime();
					asyncVictoryTransition.allowSceneActivation = true;
				}
				else
				{
					endTimer.Update(realtimeDeltaTime);
				}
			}

			if ( Exited )
			{
				// Once exited, items, ranking and the countdown stop updating.
				return;
			}
			
			
			// Items spawning
			if( gameData.itemMode != ItemMode.None && itemTime > 0 )
			{
				itemTime -= Time.deltaTime;
			}

            // Drops destroyed items, iterating backward so RemoveAt does not shift entries still
            // to be visited.
            for (int i = spawnedItems.Count - 1; i >= 0; i--)
				{
					if (spawnedItems[i] == null)
					{
					spawnedItems.RemoveAt(i);
					}
				}

			// The new item starts at the top of the original camera view, with x random inside the
			// half-width minus a 2-unit margin. For example, size 5 at 16:9 gives about -6.89 to
			// 6.89. With a moving camera, its y offset is added.
			if( gameData.itemMode != ItemMode.None && itemTime < 0)
			{
				Item newItem = GameObject.Instantiate(itemsPrefab[(int)itemsAvailable.random()]);


				float random = 0;
				random = Random.Range(-Camera.main.GetComponent<ZoomingCamera>().originCameraSize * Camera.main.aspect+2,Camera.main.GetComponent<ZoomingCamera>().originCameraSize * Camera.main.aspect-2);
				newItem.transform.position = new Vector3(random, Camera.main.GetComponent<ZoomingCamera>().originCameraSize, 0);

				if ( Camera.main.GetComponent<MovingCamera>() != null)
				{
					newItem.transform.position += new Vector3(0, Camera.main.GetComponent<MovingCamera>().movingPos.y,0);
				}

				newItem.gameManager = this;

				itemTime = itemPeriod;

				spawnedItems.Add(newItem);

				GameObject spawnItem = Instantiate(m_ItemSpawnPrefab);

				spawnItem.transform.position = newItem.transform.position;

				Destroy(spawnItem,2.1f);
			}

			// Rank computing
			if ( gameData.matchMode == MatchMode.Stock && survivor != 1 )
			{
				for ( int i = 0; i < timeSurvived.Length; i++ )
				{
					if ( lives[i] > 0 )
					{
						timeSurvived[i] += Time.deltaTime;
					}
				}
			}
			
			// End of game, general case here
			if ( gameData.matchMode == MatchMode.Time )
			{
				// End with waterbomb orgy
				if ( SuddenDeath == false )
				{
				
					
					// End game with count down
					
					int lastSec = (int)remainingTime;
					
					// Decount
					if (view.startingTime < 0)
						if (remainingTime >= 1 || (remainingTime <= 1 && !SuperRunning()))
							remainingTime -= Time.deltaTime;

          // Voices play when the whole second changes. For example, going from 30.02 to 29.98
          // gives lastSec 30 and the thirty-seconds voice; lastSec 5 to 1 maps to VOICE1 to
          // VOICE5.
          if ((int)remainingTime != lastSec)
          {
            switch (lastSec)
            {
							case 30:
								SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICETHIRTYSECONDS, SoundManager.PlayerPitch.NONE);
								break;
							case 5:
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE1, SoundManager.PlayerPitch.NONE);
              break;
            case 4:
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE2, SoundManager.PlayerPitch.NONE);
              break;
            case 3:
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE3, SoundManager.PlayerPitch.NONE);
              break;
            case 2:
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE4, SoundManager.PlayerPitch.NONE);
              break;
            case 1:
                SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.VOICE5, SoundManager.PlayerPitch.NONE);
              break;
            }
          }

					// The first frame below zero falls in this window. AnalyzeLives may start
					// sudden death; otherwise the game exits, and -1 keeps the window from
					// matching again.
					if ( remainingTime < 0 && remainingTime > -1 )
					{
						AnalyzeLives();
						if ( SuddenDeath == false )
						{
							ExitGame(null);
							remainingTime = -1;
						}
					}
				}
                else
                {
					// Waterbomb orgy
					if ( bombTiming < 0 )
						{
							// Bombs fall from y = 10 within the camera half-width minus 2. They
							// get a random owner P1 to P4 (the integer Range max is exclusive) and
							// an angle between -105 and -75 degrees.
							GameObject bombInstance = GameObject.Instantiate(bomb);
	
							bombTiming = bombPeriod;
							
							bombInstance.transform.position = new Vector3(
								Random.Range(-Camera.main.orthographicSize*Camera.main.aspect+2, Camera.main.orthographicSize*Camera.main.aspect-2),
								10,
								0);
							
							if ( Camera.main.GetComponent<MovingCamera>() != null)
							{
								bombInstance.transform.position += new Vector3(0, Camera.main.transform.position.y,0);
							}
							bombInstance.GetComponent<BombWater>().playerNumber = (PlayerNumber)(Random.Range(1,5));
							bombInstance.GetComponent<BombWater>().initAngle = Random.Range(-105f, -75f);
							bombInstance.GetComponent<BombWater>().initSpeed = 4f;
							bombInstance.GetComponent<BombWater>().fallingBomb = true;
						}
						else
						{
							bombTiming -= Time.deltaTime;
						}
					// Sudden death counts as alive a character that exists, is not
					// cloud-respawning and has GhostPlayer disabled. Teams 1 to 4 count if any
					// such member remains.
					survivor = 0;
                    teamSurvivor = 0;
                    
					for ( int i = 0; i < players.Length; i++ )
					{
						if ( players[i] != null && players[i].GetComponent<PlayerCharacter>() != null && players[i].GetComponent<PlayerCharacter>().cloudRespawn == false && players[i].GetComponent<GhostPlayer>().enabled == false)
						{
							survivor++;
						}
					}
                    for ( int i = 1; i <= 4; i++ )
                    {
						bool teamSurvive = false;
						for ( int j = 0; j < players.Length; j++ )
						{
							if ( gameData.teamNumber[j] == i && players[j] != null && players[j].GetComponent<PlayerCharacter>() != null && players[j].GetComponent<PlayerCharacter>().cloudRespawn == false && players[j].GetComponent<GhostPlayer>().enabled == false)
							{
								teamSurvive = true;
								break;
							}
						}
						if ( teamSurvive )
						{    
                            teamSurvivor++;
						}
                    }

					// Ends when at most one player (Versus) or one team (team modes) remains
					// alive.
					if ( (gameData.versusMode == VersusMode.Versus && survivor <= 1) || ((gameData.versusMode == VersusMode.TeamVersus || gameData.versusMode == VersusMode.UnlinkTeamVersus) && teamSurvivor <= 1) )
					{
						state = GameManagerState.EXITED;
						remainingTime = -1;
						ExitGame(null);
					}
				}
			}			
		}
		/// <summary>
		/// Each limit is the box position plus its offset, moved outward by the full box size on
		/// the relevant axis. For example, an UP box at y = 10 with size 2 gives a limit of 12.
		/// Crossing any side calls PlayerFall.
		/// </summary>
		protected virtual void CheckPlayerOutside(PlayerCharacter pChar)
		{
			bool isOutside = false;
			float boundary=0;
			//UP
			boundary = gameLimitBoxes[(int)BoxGameLimitSide.UP].transform.position.y+gameLimitBoxes[(int)BoxGameLimitSide.UP].offset.y+(gameLimitBoxes[(int)BoxGameLimitSide.UP].size.y);
			if (pChar.transform.position.y > boundary)
				isOutside = true;
			//DOWN
			boundary = gameLimitBoxes[(int)BoxGameLimitSide.DOWN].transform.position.y+gameLimitBoxes[(int)BoxGameLimitSide.DOWN].offset.y-(gameLimitBoxes[(int)BoxGameLimitSide.DOWN].size.y);
			if (pChar.transform.position.y < boundary)
				isOutside = true;
			//LEFT
			boundary = gameLimitBoxes[(int)BoxGameLimitSide.LEFT].transform.position.x+gameLimitBoxes[(int)BoxGameLimitSide.LEFT].offset.x-(gameLimitBoxes[(int)BoxGameLimitSide.LEFT].size.x);
			if (pChar.transform.position.x  < boundary )
				isOutside = true;
			//Right
			boundary = gameLimitBoxes[(int)BoxGameLimitSide.RIGHT].transform.position.x+gameLimitBoxes[(int)BoxGameLimitSide.RIGHT].offset.x+gameLimitBoxes[(int)BoxGameLimitSide.RIGHT].size.x;
			if (pChar.transform.position.x  > boundary )
				isOutside = true;

			if ( isOutside )
			{
				PlayerFall(pChar.playerNumber);
			}
		}
		
		/// <summary>
		/// Characters still respawning are skipped, so a respawn cannot be counted as a new fall.
		/// </summary>
		protected virtual void CheckPlayersOutside()
		{
			foreach (GameObject playerObject in players )
			{
				if ( playerObject != null )
				{
					PlayerCharacter pChar = playerObject.GetComponent<PlayerCharacter>();
					
					if (pChar != null && !pChar.isRespawning)
					{
						
						CheckPlayerOutside(pChar);
					}
				}
			}
		}
		/// <summary>
		/// Sets the time scale at once; Update restores 1 after period real seconds. ExitGame uses
		/// 5 seconds at half speed.
		/// </summary>
		public void FreezeTime(float period, float timeScale = 0f)
		{
			if (Debug.isDebugBuild)
				Debug.Log("FREEZE TIME: "+timeScale+" PERIOD: "+period);
		
			freezeTimer.period = period;
			freezeTimer.Reset();
			Time.timeScale = timeScale;
		}
		
		public void UnfreezeTime()
		{	
			Time.timeScale = 1;
		}
		
		
		public void StartGame()
		{
			if (Debug.isDebugBuild)
				Debug.Log("START GAME");

            // Turns gravity on, since SetupGame set it to zero for the intro.
            Physics2D.gravity = new Vector2(0, -9.81f);

			// Play players animations
			int i = 0;
			// i tracks the slot so gameData.ghost is read for the right player; empty and ghost
			// slots get no end cloud.
			foreach ( GameObject player in players )
			{
				if ( player == null || gameData.ghost[i] )
					i++;
				else 
				{
					if ( player.GetComponent<PlayerCharacter>() != null)
					{
						player.GetComponent<PlayerCharacter>().SpawnEndCloud();
					}
					i++;
				}
			}
			state = GameManagerState.PLAYING_ROUND;
		}
		
		/// <summary>
		/// Time mode only. Works out who leads now, sets LEADING or STALEMATE on their stats,
		/// clears the text on players who stopped leading, and stores the new list in leaders.
		/// </summary>
		public void CheckLeader()
		{
			if ( gameData.matchMode != MatchMode.Time )
			{
				return;
			}
			List<int> newLeaders = new List<int>();
				
			bool oneOut = false;
			if ( gameData.versusMode == VersusMode.Versus )
			{
				int nmbOfPlayerPlaying = -1;
				int rankDelta = 0;
                for (int i = 0; i < 4; i++ )
                {									
					if ( players[i] == null || gameData.playerNames[i].Contains("Ghost"))
                    {
						continue;
					}
					
					// The sentinel -1 makes the first counted player the provisional leader. A
					// strictly higher delta replaces the list and an equal one joins it; for
					// example, deltas 2, 5, 5 give leaders [1, 2].
					if ( GetRankDelta((PlayerNumber)(i+1)) > rankDelta || nmbOfPlayerPlaying == -1 )
					{
						rankDelta = lives[i]+kill[i];
						
						newLeaders.Clear();
						newLeaders.Add(i);
						nmbOfPlayerPlaying = 0;
					}
					else if ( GetRankDelta((PlayerNumber)(i+1)) == rankDelta )
					{
						newLeaders.Add(i);
					}
                }
			}
			else if ( gameData.versusMode == VersusMode.TeamVersus )
			{
				// TeamVersus: the leading team's two slots are listed; a tie lists nobody.
				if ( GetRankTeamDelta(1) > GetRankTeamDelta(2) )
				{
					newLeaders.Add(0);
					newLeaders.Add(1);
				}
				else if ( GetRankTeamDelta(1) < GetRankTeamDelta(2) )
				{	
					newLeaders.Add(2);
					newLeaders.Add(3);
				}
			}
			else if (gameData.versusMode == VersusMode.UnlinkTeamVersus)
			{
				int teamNumber = 0;
                for (int i = 0; i < 4; i++ )
                {									
					if ( players[i] == null || gameData.playerNames[i].Contains("Ghost"))
                    {
						continue;
					}
                   
					// Lists every rank-1 player. oneOut becomes true when those leaders come from
					// more than one team.
					if ( GetRank((PlayerNumber)(i+1)) == 1 )
					{						
						newLeaders.Add(i);	
							
						if ( teamNumber != 0 && gameData.teamNumber[i] != teamNumber )
						{
							oneOut = true;
						}
						teamNumber = gameData.teamNumber[i];
						
					}
                }
			
			}
			
			foreach ( int player in newLeaders )
			{
				// && binds tighter than ||, so in UnlinkTeamVersus the LEADING branch applies to
				// every listed leader whenever oneOut is false. In Versus, two or three tied
				// leaders get STALEMATE and a single leader gets LEADING.
				if ( newLeaders.Count > 1 && newLeaders.Count < 4 && gameData.versusMode == VersusMode.Versus
					|| ( newLeaders.Count == 4 && gameData.versusMode == VersusMode.TeamVersus|| (oneOut && gameData.versusMode == VersusMode.UnlinkTeamVersus)) )
				{
					view.stats[player].SetAchievementText(AchievementType.STALEMATE);
				}
				else if ( newLeaders.Count == 1 && gameData.versusMode == VersusMode.Versus || ( newLeaders.Count == 2 && gameData.versusMode == VersusMode.TeamVersus || gameData.versusMode == VersusMode.UnlinkTeamVersus))
				{
					view.stats[player].SetAchievementText(AchievementType.LEADING);
				}
			}
			
			foreach ( int player in leaders )
			{
				// Clears players who dropped out of the lead, and in Versus clears all when all
				// four are tied.
				if ( !newLeaders.Contains(player) || (newLeaders.Count == 4 && gameData.versusMode == VersusMode.Versus))
				{
					view.stats[player].SetAchievementText(AchievementType.NONE);
				}
			}
			leaders = newLeaders;
		}
		
		/// <summary>
		/// Ends the match: sets the exit state and respawns the given player. It switches the
		/// music, stops vibration, stops items with infinite timers and slows time to half for 5
		/// seconds. It resets endTimer, snapshots achievements and starts loading the menu; Update
		/// activates the menu later.
		/// </summary>
		virtual public void ExitGame(PlayerCharacter player)
		{
			state = GameManagerState.EXITED;
			if ( player != null )
			{
				player.Respawn();
			}
			
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition "+gameData.stage, 0f);
            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish", 0.5f);
			SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.ENDGAME, SoundManager.PlayerPitch.NONE);
			
			SplashInputManager.Instance.Vibrate(PlayerNumber.ALL, 0f);
			
            
			itemPeriod = Mathf.Infinity;
			itemTime = Mathf.Infinity;
			FreezeTime(5, 0.5f);
			endTimer.Reset();
			
			view.AnnouncingState(GameManagerState.EXITED);

			for ( int i = 0; i < 4; i++ )
			{
				if ( playerAchievements[i] != null )
				{
					playerAchievements[i].EndGameCheck();
					achievements[i] = playerAchievements[i].achievements;
				}
			}

            Physics2D.gravity = new Vector2(0, -9.81f);

			StartCoroutine(load());
		}
		
		/// <summary>
		/// Holds activation so the loaded menu waits until Update releases it.
		/// </summary>
		virtual protected IEnumerator load()
		{
			asyncVictoryTransition = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("NewMenu");
			asyncVictoryTransition.allowSceneActivation = false;
			yield return asyncVictoryTransition;
		}
	
		virtual public void PlayerFall(PlayerNumber playerNumber, bool noEject = false)
		{
			if ( Exited )
			{
				return;
			}
			
			// The level gimmick is notified before the duplicate and respawn checks, so it hears
			// about every call made before exit.
			if ( levelGimmick != null )
			{
				levelGimmick.PlayerFall();
			}
			
			if ( SuddenDeath == false)
			{
				// Normal play: a fall counts once per frame and only for an existing character
				// that is not respawning.
				if ( already_dead[(int)playerNumber-1] == false
					&& players[(int) playerNumber - 1] != null
					&& players[(int)playerNumber-1].GetComponent<PlayerCharacter>().isRespawning == false
				)
				{
					already_dead[(int)playerNumber-1] = true;

					view.stats[(int)playerNumber-1].Death();
					if (GameObject.Find("DeathEffect") != null)
						GameObject.Find("DeathEffect").GetComponent<DeathEffect>().Death();

					if ( noEject == false )
					{
						view.EjectFX(playerNumber);
					}
					if ( gameData.matchMode == MatchMode.Time )
					{
						CheckLeader();
					}
					// Survivors are counted from lives. In Time mode lives never rise above 0, so
					// both counts become 0 and CheckExitCondition stays false there.
					survivor = 0;
					teamSurvivor = 0;
					foreach ( int life in lives )
					{
						if ( life > 0 )
						{
							survivor++;
						}
					}
					for ( int i = 1; i <= 4; i++ )
                    {
						bool teamSurvive = false;
						for ( int j = 0; j < lives.Length; j++ )
						{
							if ( gameData.teamNumber[j] == i && lives[j] > 0 )
							{
								teamSurvive = true;
								break;
							}
						}
						if ( teamSurvive )
						{    
                            teamSurvivor++;
						}
                    }
					
					if ( CheckExitCondition() )
					{
						ExitGame(players[(int)playerNumber-1].GetComponent<PlayerCharacter>());
					} 
					else if ( (gameData.matchMode == MatchMode.Stock && lives[(int)playerNumber-1] > 0) || gameData.matchMode == MatchMode.Time )
					{
						if ( gameData.versusMode == VersusMode.Versus || gameData.versusMode == VersusMode.UnlinkTeamVersus )
						{
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition = (spawn.transform.Find("Player"+(int)playerNumber).position + new Vector3(0,1f,0));
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().Respawn();
							
						}						
						else if ( gameData.versusMode == VersusMode.TeamVersus )
						{
							// TeamVersus respawns the couple at its spawn point, offset 1 unit
							// left or right by slot parity, then drops the ally too. The ally's
							// call back to this player stops at already_dead, so the recursion
							// ends after one step.
							players[(int)playerNumber-1].transform.parent.GetComponent<Couple>().Respawn();
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition = (spawn.transform.Find("Player"+(((int)playerNumber-1)/2+1)).position + new Vector3(0,1f,0));
							if ( ((int)playerNumber-1) % 2 == 0 )
							{
								players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition -= new Vector2(1f, 0f);
							}
							else
							{
								players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition += new Vector2(1f, 0f);
							}
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().Respawn();
							
							PlayerNumber allyPlayer = PlayerNumber.NONE;
							if ( playerNumber == PlayerNumber.P1 )
							{
								allyPlayer = PlayerNumber.P2;
							}
							else if ( playerNumber == PlayerNumber.P2 )
							{
								allyPlayer = PlayerNumber.P1;
							}
							else if ( playerNumber == PlayerNumber.P3 )
							{	
								allyPlayer = PlayerNumber.P4;
							}
							else if ( playerNumber == PlayerNumber.P4 )
							{
								allyPlayer = PlayerNumber.P3;
							}
						
							if ( allyPlayer != PlayerNumber.NONE && players[(int)allyPlayer-1] != null )
							{
								PlayerFall(allyPlayer, true);
							}		
						}						
					}
					else if ( gameData.versusMode == VersusMode.Versus || gameData.versusMode == VersusMode.UnlinkTeamVersus)
					{					
						// An out-of-lives player without an exit either respawns as a cloud, with
						// respawn height raised to at least 2, or is destroyed.
						if ( gameData.cloudMode )
						{							
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition = (spawn.transform.Find("Player"+(int)playerNumber).position + new Vector3(0,1f,0));
							if ( players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition.y < 2 )
							{
								players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition = 
									new Vector2(players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition.x, 2);
							}
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().Respawn();
						}
						else
						{
							Destroy( players[(int)playerNumber-1]);
						}
					}
				}
			}
			else
			{
				// Sudden death: every fall is final apart from cloud mode, and the faller's rank
				// comes from who is still alive.
				if ( already_dead[(int)playerNumber-1] == false)
				{
					already_dead[(int)playerNumber-1] = true;

					if ( noEject == false )
					{
						view.EjectFX(playerNumber);
					}

					if ( gameData.versusMode == VersusMode.Versus )
					{					
						survivor = 0;
						for ( int i = 0; i < players.Length; i++ )
						{
							if ( players[i] != null && players[i].GetComponent<PlayerCharacter>() != null && players[i].GetComponent<PlayerCharacter>().cloudRespawn == false && players[i].GetComponent<GhostPlayer>().enabled == false && (int)playerNumber-1 != i) 
							{
								survivor++;
							}
						}
						
						// Rank = other survivors + 1. For example, with two others still alive,
						// the faller places 3rd.
						ranks[(int)playerNumber-1] = survivor+1;
                        if (gameData.cloudMode)
                        {
                            players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().respawnPosition = (spawn.transform.Find("Player" + ((int)playerNumber)).position + new Vector3(0, 1f, 0));
						if ( players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition.y < 2 )
						{
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition = 
								new Vector2(players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition.x, 2);
						}
                            players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().cloudRespawn = true;
                            players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().Respawn();
                        }
                        else
                        {
							Destroy( players[(int)playerNumber-1]);
                        }

                    
						// The game exits once at most one other player remains.
						if ( survivor <= 1 )
						{
							state = GameManagerState.EXITED;
							remainingTime = -1;
							ExitGame(players[(int)playerNumber-1].GetComponent<PlayerCharacter>());
						}
					}
					else if ( gameData.versusMode == VersusMode.TeamVersus)
					{
						// TeamVersus: the first fall decides the match. A fall by P1 or P2 gives
						// team 2 first place.
						if ( (int)playerNumber <= 2 )
						{
							ranks[0] = 2;
							ranks[1] = 2;
							ranks[2] = 1;
							ranks[3] = 1;
						}
						else
						{
							ranks[0] = 1;
							ranks[1] = 1;
							ranks[2] = 2;
							ranks[3] = 2;
						}
						
						state = GameManagerState.EXITED;
						remainingTime = -1;
						ExitGame(players[(int)playerNumber-1].GetComponent<PlayerCharacter>());
					}
					else if ( gameData.versusMode == VersusMode.UnlinkTeamVersus )
					{
						bool stillSurviving = false;
						teamSurvivor = 0;
						for ( int i = 1; i <= 4; i++ )
                    	{
							bool teamSurvive = false;
							for ( int j = 0; j < players.Length; j++ )
							{
								// Counts teams with a living member other than the faller;
								// stillSurviving records whether the faller's own team has one.
								if ( gameData.teamNumber[j] == i && players[j] != null && players[j].GetComponent<PlayerCharacter>() != null && players[j].GetComponent<PlayerCharacter>().cloudRespawn == false && players[j].GetComponent<GhostPlayer>().enabled == false && (int)playerNumber != j+1 )
								{
									if ( gameData.teamNumber[(int)playerNumber-1] == i )
									{
										stillSurviving = true;
										if (Debug.isDebugBuild)
											Debug.Log("TEAM SURVIVING: "+i);
									}
										
									teamSurvive = true;
									break;
								}
							}
							if ( teamSurvive )
							{    
								teamSurvivor++;
							}
                    	}
					
						// If the faller's team is wiped out, all its members take rank
						// teamSurvivor + 1.
						if ( !stillSurviving )
						{
							for ( int i = 0; i < gameData.teamNumber.Length; i++ )
							{
								if ( gameData.teamNumber[i] == gameData.teamNumber[(int)playerNumber-1] )
								{
									ranks[i] = teamSurvivor+1;
								}
							}		
						}
						
                        if (gameData.cloudMode)
                        {
                            players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().respawnPosition = (spawn.transform.Find("Player" + (int)playerNumber).position + new Vector3(0, 1f, 0));
						if ( players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition.y < 2 )
						{
							players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition = 
								new Vector2(players[(int)playerNumber-1].GetComponent<PlayerCharacter>().respawnPosition.x, 2);
						}
                            players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().cloudRespawn = true;
                            players[(int)playerNumber - 1].GetComponent<PlayerCharacter>().Respawn();
                        }
                        else
                        {

							Destroy( players[(int)playerNumber-1]);
                        }
					
						// The game exits when exactly one team remains alive.
						if ( teamSurvivor == 1 )
						{
							state = GameManagerState.EXITED;
							remainingTime = -1;
							ExitGame(players[(int)playerNumber-1].GetComponent<PlayerCharacter>());
						}	
					}
				}
			}
		}
		
		/// <summary>
		/// Runs when time expires. If two players from different teams share rank 1, it starts
		/// sudden death: lower-ranked players get their final rank and leave (cloud respawn or
		/// GoOut), and rank-1 players respawn. Otherwise every present player gets a final rank.
		/// </summary>
		protected void AnalyzeLives()
		{
			bool suddenDeath = false;
			
			for ( int i = 0; i < 4; i++ )
			{
				if ( players[i] == null )
				{
					continue;
				}
				
				for ( int j = 0; j < 4; j++ )
				{
					if ( players[j] == null || i == j )
					{
						continue;
					}
					
					if ( gameData.teamNumber[i] == gameData.teamNumber[j] )
					{
						continue;
					}
			

					// Teammates are skipped, so a shared team rank alone does not cause sudden
					// death.
					if ( GetRank((PlayerNumber)(i+1)) == 1 && GetRank((PlayerNumber)(i+1)) == GetRank((PlayerNumber)(j+1)) )
					{						
						suddenDeath = true;
					}
				}
			}
			
			if ( suddenDeath )
			{
				for ( int i = 0; i < 4; i++ )
				{
					if ( players[i] == null )
					{
						continue;
					}
				
					if ( GetRank((PlayerNumber)(i+1)) > 1 )
					{
						PlayerCharacter player = players[i].GetComponent<PlayerCharacter>();
						
						SetRank((PlayerNumber)(i+1));
							
						if ( gameData.cloudMode )
						{
							player.respawnPosition = (spawn.transform.Find("Player"+(i+1)).position + new Vector3(0, 1f, 0));
							if ( player.respawnPosition.y < 2 )
							{
								player.respawnPosition = new Vector2(player.respawnPosition.x, 2);
							}
							player.cloudRespawn = true;
							player.Respawn();
						}
						else
						{
							player.GoOut();
						}
					}
					else if ( GetRank((PlayerNumber)(i+1)) == 1 )
					{
						PlayerCharacter player = players[i].GetComponent<PlayerCharacter>();
						player.respawnPosition = (spawn.transform.Find("Player"+(i+1)).position + new Vector3(0, 1f, 0));
						player.Respawn();
					}
				}
			}
			else
			{
				for ( int i = 0; i < 4; i++ )
				{
					if ( players[i] == null )
					{
						continue;
					}
					
					SetRank((PlayerNumber)(i+1));
				}
			}
			
			if ( suddenDeath )
			{
				if (Debug.isDebugBuild)
					Debug.Log("SUDDEN DEATH!!!!!");
				state = GameManagerState.SUDDEN_DEATH_TRANSITION;
				SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.SUDDENDEATH, SoundManager.PlayerPitch.NONE);
				view.AnnouncingState(GameManagerState.SUDDEN_DEATH);
				// Clearing the clock is harmless here, since the SuddenDeath property now routes
				// Update to the bomb branch.
				remainingTime = 0;
				switch ( gameData.versusMode )
				{
				case VersusMode.TeamVersus:
					// A TeamVersus tie respawns both couples at their spawn points, with partners
					// 1 unit left and right.
					if (gameData.matchMode == MatchMode.Time && GetRankTeamDelta(1) == GetRankTeamDelta(2))
					{
						for ( int i = 0; i < 2; i++ )
						{
							players[i*2].transform.parent.GetComponent<Couple>().Respawn();
							players[i*2].GetComponent<PlayerCharacter>().respawnPosition = (spawn.transform.Find("Player"+(i+1)).position + new Vector3(0, 1f, 0));
							players[i*2+1].GetComponent<PlayerCharacter>().respawnPosition = (spawn.transform.Find("Player"+(i+1)).position + new Vector3(0, 1f, 0));
							players[i*2].GetComponent<PlayerCharacter>().respawnPosition -= new Vector2(1,0);
							players[i*2+1].GetComponent<PlayerCharacter>().respawnPosition += new Vector2(1,0);
							
							players[i*2].GetComponent<PlayerCharacter>().Respawn();
							players[i*2+1].GetComponent<PlayerCharacter>().Respawn();
						}
					}
					break;
				case VersusMode.Versus:

					break;
				}
				
				
			}
		}
		
		protected void SetRank(PlayerNumber playerNumber)
		{
			ranks[(int)playerNumber-1] = GetRank(playerNumber);
		}
		
		/// <summary>
		/// Stock mode only. Versus ends at one player with lives, UnlinkTeamVersus at one team with
		/// lives, and TeamVersus as soon as survivor differs from 4.
		/// </summary>
		protected virtual bool CheckExitCondition()
		{
			return (gameData.matchMode == MatchMode.Stock 
					&& ((gameData.versusMode == VersusMode.Versus && survivor == 1)
						|| (gameData.versusMode == VersusMode.UnlinkTeamVersus && teamSurvivor == 1)
						|| (gameData.versusMode == VersusMode.TeamVersus && survivor != 4))
			);
		}
	}
}
