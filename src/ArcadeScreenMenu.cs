/*
 * Runs an arcade sequence of stages from one menu screen. It writes each stage's match settings
 * into the shared game data, loads the stage scene in the background, and shows intro cinematics
 * and a versus screen. After a match it shows either the victory scoring or the game-over options.
 * SetActive calls Init, then sets up the screen and starts load(), which holds the new scene back
 * until Update's intro timer releases it. Update is a state machine on charaCinematic, and
 * ManageArcade reads the GameManager left by a finished match to choose victory or game over.
 * Controller plug events keep the scene from activating while player 1 has no controller.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;
using Spine.Unity;

namespace Splash
{
	/// <summary>
	/// Overrides MenuParent's Start, Update, SetActive and input callbacks (Confirm, Cancel,
	/// MenuButton, Move*), and each override defers to that base input wiring.
	/// </summary>
	public class ArcadeScreenMenu :  MenuParent
	{
		/// <summary>
		/// Phase of the screen. Update switches on it every frame and SetupScreen uses it to pick
		/// what to show. CHARA_OUTRO and GAME_OVER have no per-frame work and wait for MenuButton
		/// or the gameOverOptions panel instead.
		/// </summary>
		public enum CharaCinematic
		{
			CHARA_INTRO,
			CHARA_OUTRO,
			VICTORY,
			GAME_OVER,
			NONE,
		}

		/// <summary>
		/// Times the versus screen. It is reset every time charaIntro is set, and the scene may not
		/// activate until it is over.
		/// </summary>
		Chronometer charaIntroTimer = new Chronometer(-1f, 2f);
		public CharaCinematic charaCinematic = CharaCinematic.NONE;
		/// <summary>
		/// Times each of the three intro cinematic clips and is reset when the next clip starts.
		/// </summary>
		Chronometer charaCinematicTimer = new Chronometer(-1f, 4f);
		/// <summary>
		/// Latest scene operation. load() creates it with activation held back, and Update's NONE
		/// branch allows activation once the intro wait ends.
		/// </summary>
		private AsyncOperation asyncLevelLoading;
		[SerializeField]
		private Sprite[] cinematicPortraits;
		[SerializeField]
		private SpriteRenderer[] cinematicCharaRenderer;
		[SerializeField]
		private SkeletonAnimation[] cinematicAnim;
		public ArcadeManager arcadeManager;
		private MenuDataManager menuDataManager;
		[SerializeField]
		private GameOverOptions gameOverOptions;
		[SerializeField]
		private Sprite[] outroPortraits;
		[SerializeField]
		private Sprite[] outroBG;
		[SerializeField]
		private SpriteRenderer outroBgRenderer;
		[SerializeField]
		private CongratulationsOutro outro;
		[SerializeField]
		private SpriteRenderer soloAnchor;
		[SerializeField]
		private SpriteRenderer[] coopAnchor;
		/// <summary>
		/// True while the versus screen is waiting to let the loaded scene activate.
		/// </summary>
		bool charaIntro =false;
		int charaCinematicIndex = 0;
		/// <summary>
		/// False after Reset, so the next SetActive only writes settings and skips the intro and
		/// the load. SetActive sets it true at the end, and ManageArcade sets it before the screen
		/// returns from a match.
		/// </summary>
		public bool activated = false;
		/// <summary>
		/// Set by ManageArcade so that the KITTY_1V1 cinematic does not replay when the screen is
		/// reached from gameplay.
		/// </summary>
		bool comingFromGameplay = false;

		[SerializeField]
		private GameObject topUi;

		[FMODUnity.EventRef]
		[SerializeField]
		private string[] cinematicEvent = new string[3];

		[SerializeField]
		private Texture[] charaIntroTextures;
		[SerializeField]
		private MeshRenderer[] leftIntroRenderer;
		[SerializeField]
		private Sprite[] challengesSprites;
		[SerializeField]
		private SpriteRenderer rightIntroRenderer;

		[SerializeField]
		private SkeletonAnimation versusAnim;

		[SerializeField]
		private GameObject parkourGUI;

		[SerializeField]
		private SpriteRenderer bossIconRenderer;
		[SerializeField]
		private Sprite bossIcon;
		[SerializeField]
		private Sprite bossIconCN;
		/// <summary>
		/// Start and end world positions for the progress marker's slide between stage icons,
		/// driven by oobMoveTimer in Update.
		/// </summary>
		Vector3 targetOob = Vector3.zero;
		Vector3 originOob = Vector3.zero;
		[SerializeField]
		private GameObject oobPrefab;
		[SerializeField]
		private Sprite[] oobSprites;
		/// <summary>
		/// Progress marker instance. It is created once in ActivateParkourGUI and destroyed by
		/// Reset.
		/// </summary>
		private GameObject oob;
		bool oobMove = false;
		Chronometer oobMoveTimer = new Chronometer(-1f, 0.5f);

		[SerializeField]
		private VictoryAchievement achievementPrefab;
		private VictoryAchievement currentAchievement;
		/// <summary>
		/// Achievements earned in the last match. ManageVictory fills it, and SetupScreen builds
		/// one row per entry.
		/// </summary>
		List<Achievement> achievements = new List<Achievement>();
		/// <summary>
		/// Interval between scoring one achievement row and the next, which is also the duration of
		/// the list's upward slide.
		/// </summary>
		Chronometer achievementsTimer = new Chronometer(-1f, 0.9f);
		/// <summary>
		/// World-unit gap between achievement rows, and the gap between the score text and the
		/// first row.
		/// </summary>
		const float achivementSpacing = 1.4f;
		const float anchorSpacing = 1.4f;
		List<VictoryAchievement> victoryAchievements;
		GameObject achievemntAnchor;
		/// <summary>
		/// Values for the end-of-stage bonus counts, which run after all achievements are scored:
		/// first targets, then the corridor's remaining seconds.
		/// </summary>
		float timePerTarget;
		int targetTotalCount;
		bool countingTarget;
		bool countingRemaingTime;
		int remainingTime;

		/// <summary>
		/// Its period is replaced in SetupScreen so a whole target count takes about 1.5 seconds.
		/// The next timer is set the same way so a time count takes about 3 seconds.
		/// </summary>
		Chronometer arcadeTargetCountTimer = new Chronometer(-1f, 1.5f);
		Chronometer mechnicaCorridorRemainingTimer = new Chronometer(-1f, 2f);

		/// <summary>
		/// Index of the achievement row being scored. Update advances it once per achievementsTimer
		/// tick.
		/// </summary>
		int achievementsIndex;

		[SerializeField]
		private TextMesh remainingTimeText;
		[SerializeField]
		private TextMesh scoreText;
		[SerializeField]
		private TextMesh finalScoreText;
		[SerializeField]
		private ScoreFX scoreFXPrefab;
		[SerializeField]
		private TextMesh arcadeTargetCountText;
		[FMODUnity.EventRef]
		[SerializeField]
		private string achievementEvent;
		[FMODUnity.EventRef]
		[SerializeField]
		private string arcadeTargetCounterEvent;
		/// <summary>
		/// Looping counter sound shared by the target and time counts. A null value means no
		/// counter sound is playing.
		/// </summary>
		FMOD.Studio.EventInstance arcadeTargetCounterInstance;
		/// <summary>
		/// Remembers a confirm press made during the counting so it takes effect as soon as the
		/// counting ends.
		/// </summary>
		bool confirmed;

		/// <summary>
		/// Unplug flags and the characters saved at unplug time, so a replugged controller gets its
		/// player's pick back.
		/// </summary>
		bool player1unplug;
		bool player2unplug;
		CharaName player1chara = CharaName.NONE;
		CharaName player2chara = CharaName.NONE;

		/// <summary>
		/// Finds the managers by object name before base.Start runs. It subscribes to device
		/// events, and OnDestroy removes those handlers.
		/// </summary>
		protected override void Start()
		{
			arcadeManager = GameObject.Find("ArcadeManager").GetComponent<ArcadeManager>();
			menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();

			base.Start();

			SplashInputManager.OnDeviceAttached += PlugController;
			SplashInputManager.OnDeviceDetached += UnplugController;

			bossIconRenderer.sprite = bossIcon;

		}

		/// <summary>
		/// Player 2 is only tracked in coop, and both slots keep their current character so
		/// PlugController can restore it.
		/// </summary>
		private void UnplugController(SplashInputManager.ControllerID controllerID)
		{
			if (controllerID.playerNumber == PlayerNumber.P1)
			{
				player1unplug = true;

				player1chara = menuDataManager.gameData.characters[0];
			}
			if (arcadeManager.coopMode && controllerID.playerNumber == PlayerNumber.P2)
			{
				player2unplug = true;

				player2chara = menuDataManager.gameData.characters[1];
			}
		}

		/// <summary>
		/// Only player 1 is handled on replug. It restores the controller index, the saved
		/// character and the ready flag, and clearing the flag lets Update release the waiting
		/// scene.
		/// </summary>
		private void PlugController(SplashInputManager.ControllerID controllerID)
		{
			if (controllerID.playerNumber == PlayerNumber.P1)
			{
				player1unplug = false;

				menuDataManager.gameData.controls[0] = controllerID.controllerIndex;
				menuDataManager.gameData.characters[0] = player1chara;
				menuDataManager.gameData.playerReady[0] = true;
			}
		}

		void OnDestroy()
		{
			SplashInputManager.OnDeviceAttached -= PlugController;
			SplashInputManager.OnDeviceDetached -= UnplugController;
		}

		/// <summary>
		/// Destroying the marker makes ActivateParkourGUI create a new one. Clearing activated
		/// makes the next SetActive behave as the first one.
		/// </summary>
		public void Reset()
		{
			Destroy(oob);
			gameOverOptions.gameObject.SetActive(false);
			charaCinematic = CharaCinematic.NONE;
			activated = false;
			comingFromGameplay = false;
			versusAnim.gameObject.SetActive(false);
			parkourGUI.gameObject.SetActive(false);
			scoreText.gameObject.SetActive(false);

			foreach(MeshRenderer r in leftIntroRenderer)
			{
				r.gameObject.SetActive(false);
			}

			outroBgRenderer.gameObject.SetActive(false);
		}

		/// <summary>
		/// Collects the distinct non-NONE characters in all slots and hands that list to
		/// GameConst.SelectRandomChar. For example, slots {A, NONE, A, B} pass [A, B].
		/// </summary>
		protected CharaName SelectRandomChar()
		{
			GameData gd = menuDataManager.gameData;
			List<CharaName> seenThisGame = new List<CharaName>();
			for(int i = 0; i < menuDataManager.gameData.characters.Length; i++)
			{
				if(gd.characters[i] != CharaName.NONE && !seenThisGame.Contains(gd.characters[i]))
				{
					seenThisGame.Add(gd.characters[i]);
				}
			}
			return GameConst.SelectRandomChar(seenThisGame);
		}

		/// <summary>
		/// Order matters here: Init must write the stage and slots before the intro or load reads
		/// them. For KITTY_1V1 entered from the menu, the cinematic starts and SetupScreen waits
		/// until Update finishes all three clips. The scene starts loading at once because the
		/// phase is CHARA_INTRO and not GAME_OVER.
		/// </summary>
		public override void SetActive()
		{
			base.SetActive();

			Init();

			if(arcadeManager.arcadeIndex == ArcadeIndex.KITTY_1V1 && activated && !comingFromGameplay)
			{
				if (Debug.isDebugBuild)
					 Debug.Log("CHARA INTRO CALLED");
				SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title",0);
				SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0.5f);
				charaCinematic = CharaCinematic.CHARA_INTRO;
				charaCinematicTimer.Reset();

				cinematicAnim[0].gameObject.SetActive(true);
				cinematicAnim[0].AnimationName = "intro1";

				SoundManager.PlayOneShot(cinematicEvent[0], Vector3.zero, SoundManager.maxVolume);

				if(arcadeManager.coopMode)
				{
					// Coop shows both portraits and points player 1's portrait at the multi bone.
					// Solo uses the solo bone and clears the second portrait.
					cinematicCharaRenderer[0].sprite = cinematicPortraits[(int)menuDataManager.gameData.characters[0]];
					cinematicCharaRenderer[0].GetComponent<BoneFollower>().boneName = "P1_multi";
					
					cinematicCharaRenderer[1].sprite = cinematicPortraits[(int)menuDataManager.gameData.characters[1]];
				}
				else
				{
					cinematicCharaRenderer[0].sprite = cinematicPortraits[(int)menuDataManager.gameData.characters[0]];
					cinematicCharaRenderer[0].GetComponent<BoneFollower>().boneName = "P1_solo";
					
					cinematicCharaRenderer[1].sprite = null;
				}
			}
			
			// LENGTH means the index has passed the last stage, so there is no stage to set up or
			// load.
			if (arcadeManager.arcadeIndex != ArcadeIndex.LENGTH && activated)
			{
				if(arcadeManager.arcadeIndex != ArcadeIndex.KITTY_1V1)
				{
					SetupScreen();
					charaIntro = true;
					charaIntroTimer.Reset();
				}

				if(arcadeManager.arcadeIndex == ArcadeIndex.KITTY_1V1 && charaCinematic != CharaCinematic.GAME_OVER)
				{
					if (Debug.isDebugBuild)
						Debug.Log("ONLY  THE FIRST TIME");
					SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title",0);
					SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0.5f);
				}

				// Game over does not load here because ContinueAfterGameOver starts its own load.
				if(charaCinematic != CharaCinematic.GAME_OVER && arcadeManager.arcadeIndex != ArcadeIndex.LENGTH)
					StartCoroutine(load());
			}

			topUi.SetActive(false);
			activated = true;
		}
		
		/// <summary>
		/// With allowSceneActivation false, a Unity async load does not finish, so this coroutine
		/// stays suspended until Update sets the flag true.
		/// </summary>
		IEnumerator load()
		{
			asyncLevelLoading = SceneManager.LoadSceneAsync(menuDataManager.gameData.stage);
			
			asyncLevelLoading.allowSceneActivation = false;

			yield return asyncLevelLoading; 
		}

		IEnumerator unload()
		{
				asyncLevelLoading = SceneManager.UnloadSceneAsync(menuDataManager.gameData.stage);

				yield return asyncLevelLoading;
		}

		/// <summary>
		/// Only runs while this menu is the active one.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			if(isActive)
			{
				switch(charaCinematic)
				{
				case CharaCinematic.CHARA_INTRO:
				{
					charaCinematicTimer.Update(Time.deltaTime);
					if(charaCinematicTimer.Over())
					{
						// Advances one clip each time its timer ends: index 0 to 1 plays clip 1,
						// index 1 to 2 plays clip 2, and index 2 to 3 ends the cinematic.
						charaCinematicIndex ++;
						if(charaCinematicIndex >= 3)
						{
							// After the last clip the screen switches to the versus screen for the
							// first stage and hides every cinematic clip.
							charaCinematic = CharaCinematic.NONE;
							SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start",0.5f);
							SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0);
							arcadeManager.arcadeIndex = ArcadeIndex.KITTY_1V1;
							SetupScreen();
							charaIntro = true;
							charaIntroTimer.Reset();
							
							foreach(SkeletonAnimation animation in cinematicAnim)
							{
								animation.gameObject.SetActive(false);
							}
						}
						else
						{
							// Hides the finished clip, plays the next clip's sound, and restarts
							// the timer for that clip.
							cinematicAnim[charaCinematicIndex-1].gameObject.SetActive(false);
							SoundManager.PlayOneShot(cinematicEvent[charaCinematicIndex], Vector3.zero, SoundManager.maxVolume);


							cinematicAnim[charaCinematicIndex].gameObject.SetActive(true);
							cinematicAnim[charaCinematicIndex].AnimationName = "intro1";
							charaCinematicTimer.Reset();
						}
						

					}
				}
					break;
				case CharaCinematic.CHARA_OUTRO:
					
					break;
				case CharaCinematic.VICTORY:

					// Read every frame so a press made while rows are still scoring is not lost.
					if(SplashInputManager.Instance.GetButton(PlayerNumber.ALL,SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED))
					{
						confirmed = true;
					}

					achievementsTimer.Update(Time.deltaTime);

					// The extra tick past the last row scores that row. With 2 achievements and
					// the index at 0, tick 1 scores row 0, tick 2 scores row 1, and tick 3 finds
					// no current row and raises the index to 3 without resetting. The timer then
					// stays over, which routes control to the bonus branch below.
					if(achievementsTimer.Over() && achievementsIndex <= achievements.Count)
					{
						if(currentAchievement != null)
						{
							ScoreFX scorefx = Instantiate(scoreFXPrefab);
							scorefx.transform.position = scoreText.transform.position;
							// Points come from VictoryAchievement's table indexed by the
							// achievement enum. Only positive values get a "+", and negative
							// values show their own minus sign.
							int score = VictoryAchievement.achievementScore[(int)currentAchievement.achivement];
							scorefx.GetComponent<TextMesh>().text = (score>0? "+":string.Empty) + score;
							TextOutline.UpdateOutlines(scorefx.GetComponent<TextMesh>());
							arcadeManager.score += score;

							// D8 pads the score to eight digits, so 1250 shows as 00001250.
							scoreText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.score) + ": " + arcadeManager.score.ToString("D8");
							TextOutline.UpdateOutlines(scoreText);
							SoundManager.PlayOneShot(achievementEvent, currentAchievement.transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.RANDOM);

							Destroy(currentAchievement.gameObject);
						}

			
						
						achievementsIndex ++;

						if(achievementsIndex < achievements.Count)
						{
							// Rows not yet scored are detached, the anchor is moved back to one
							// spacing below the score, and then those rows are reattached. Setting
							// a Unity parent keeps world position, so the rows stay put while the
							// anchor's slide at the end of this case moves only them.
							for(int i = 0; i < victoryAchievements.Count; i++)
							{
								if(i >= achievementsIndex)
								{
									victoryAchievements[i].transform.parent = transform;
								}
							}

							achievemntAnchor.transform.position = scoreText.transform.position.plusY(-anchorSpacing);
							currentAchievement = victoryAchievements[achievementsIndex];

							for(int i = 0; i < victoryAchievements.Count; i++)
							{
								if(i >= achievementsIndex)
								{
									Vector3 localPos = victoryAchievements[i].transform.position;
									victoryAchievements[i].transform.parent = achievemntAnchor.transform;
									victoryAchievements[i].transform.position = localPos;
								}
							}
						}
						else
						{
							currentAchievement = null;
						}

						// Not resetting after the final tick keeps the timer over, so the
						// following branches run on later frames.
						if(achievementsIndex <= achievements.Count)
							achievementsTimer.Reset();
					}
					else if(achievementsTimer.Over() && achievementsIndex > achievements.Count)
					{
						if(countingTarget)
						{
							// The counter sound is created once for both counts. Releasing it
							// straight after start lets FMOD free it when it stops, and the handle
							// stays usable to stop it later.
							if(arcadeTargetCounterInstance == null)
							{
								arcadeTargetCounterInstance = FMODUnity.RuntimeManager.CreateInstance(arcadeTargetCounterEvent);
								arcadeTargetCounterInstance.set3DAttributes (FMODUnity.RuntimeUtils.To3DAttributes (Vector3.zero));
								arcadeTargetCounterInstance.setVolume(SoundManager.maxVolume);

								arcadeTargetCounterInstance.start();
								arcadeTargetCounterInstance.release();
							}

							arcadeTargetCountTimer.Update(Time.deltaTime);

							// Each tick awards 30 points and removes one target, at the per-target
							// interval set in SetupScreen.
							if(arcadeTargetCountTimer.Over())
							{
								ScoreFX scorefx = Instantiate(scoreFXPrefab);
								scorefx.transform.position = scoreText.transform.position;
								int score = 30;
								scorefx.GetComponent<TextMesh>().text = (score>0? "+":string.Empty) + score;
								TextOutline.UpdateOutlines(scorefx.GetComponent<TextMesh>());
								arcadeManager.score += score;

								scoreText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.score) + ": " + arcadeManager.score.ToString("D8");
								TextOutline.UpdateOutlines(scoreText);

								arcadeManager.targetCount --;
								arcadeTargetCountText.text = "X " + arcadeManager.targetCount.ToString("D8");
								TextOutline.UpdateOutlines(arcadeTargetCountText);
								arcadeTargetCountTimer.Reset();

								// The count is decremented after the bonus is awarded, so the loop
								// stops once it reaches zero. That makes one 30-point tick per
								// target, for example 3 targets gives 3 ticks and 90 points.
								if(arcadeManager.targetCount <= 0)
								{
									// When a time count follows, the counter sound is left playing
									// for it, and the closing achievement sound is played only
									// when the time count ends.
									if(arcadeTargetCounterInstance != null && !countingRemaingTime)
									{
										arcadeTargetCounterInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
										arcadeTargetCounterInstance.release();
										arcadeTargetCounterInstance = null;
										if(currentAchievement != null)
										{
											SoundManager.PlayOneShot(achievementEvent, currentAchievement.transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.RANDOM);
										}
										else
										{
											SoundManager.PlayOneShot(achievementEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.RANDOM);
										}
									}
									countingTarget = false;
									arcadeTargetCountText.transform.parent.gameObject.SetActive(false);
								}
							}
						}
						else if(countingRemaingTime)
						{
							mechnicaCorridorRemainingTimer.Update(Time.deltaTime);

							if(mechnicaCorridorRemainingTimer.Over())
							{
								// Each tick awards 10 points for one remaining second, at an
								// interval of 3 seconds divided by the starting count.
								if(remainingTime > 0)
								{
									ScoreFX scorefx = Instantiate(scoreFXPrefab);
									scorefx.transform.position = scoreText.transform.position;
									int score = 10;
									scorefx.GetComponent<TextMesh>().text = (score>0? "+":string.Empty) + score;
									TextOutline.UpdateOutlines(scorefx.GetComponent<TextMesh>());
									arcadeManager.score += score;

									scoreText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.score) + ": " + arcadeManager.score.ToString("D8");
									TextOutline.UpdateOutlines(scoreText);


									remainingTime --;
									// Splits the seconds into minutes and a two-digit remainder,
									// so 125 shows as 2:05.
									remainingTimeText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.time) + ": " + (remainingTime/60) + ":" + (remainingTime - (remainingTime/60*60)).ToString("D2");
									TextOutline.UpdateOutlines(remainingTimeText);


									mechnicaCorridorRemainingTimer.Reset();

								}
								else
								{
									if(arcadeTargetCounterInstance != null)
									{
										arcadeTargetCounterInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
										arcadeTargetCounterInstance.release();
										arcadeTargetCounterInstance = null;
										SoundManager.PlayOneShot(achievementEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.RANDOM);
									}
									countingRemaingTime = false;
									remainingTimeText.gameObject.SetActive(false);
								}
							}
						}
						else if(confirmed || SplashInputManager.Instance.GetButton(PlayerNumber.ALL,SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED))
						{
							// Passing the last stage shows the outro with the final score and the
							// solo or coop portraits. In CHARA_OUTRO, MenuButton then goes to the
							// credits.
							if(arcadeManager.arcadeIndex == ArcadeIndex.LENGTH)
							{
								arcadeManager.FadeOut();
								charaCinematic = CharaCinematic.CHARA_OUTRO;
								finalScoreText.text = scoreText.text;
								TextOutline.UpdateOutlines(finalScoreText);
								scoreText.gameObject.SetActive(false);
								parkourGUI.gameObject.SetActive(false);
								
								foreach(MeshRenderer r in leftIntroRenderer)
								{
									r.gameObject.SetActive(false);
								}
								outro.FadeIn();
								
								if(!arcadeManager.coopMode)
								{
									outroBgRenderer.sprite = outroBG[0];
									soloAnchor.sprite = outroPortraits[(int)menuDataManager.gameData.characters[0]];
									coopAnchor[0].sprite = null;
									coopAnchor[1].sprite = null;
								}
								else
								{
									outroBgRenderer.sprite = outroBG[1];
									soloAnchor.sprite = null;
									coopAnchor[0].sprite = outroPortraits[(int)menuDataManager.gameData.characters[0]];
									coopAnchor[1].sprite = outroPortraits[(int)menuDataManager.gameData.characters[1]];
								}
								outroBgRenderer.gameObject.SetActive(true);
								
								SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish",0);
								SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory",0);
								SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Outro",0.5f);
							}
							else
							{
								// With stages left, the screen returns to the versus screen for
								// the stage that ManageVictory already selected.
								charaCinematic = CharaCinematic.NONE;
								SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Finish",0);
								SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory",0);
								SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0);
								SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start",0.5f);
								SetupScreen();
								charaIntro = true;
								charaIntroTimer.Reset();

							}
						}
					}

					if(!achievementsTimer.Over())
					{
						// The anchor's offset is anchorSpacing times (Grow(progress, 2) minus 1).
						// A Grow result of 0 puts the list one spacing below the score, and a
						// result of 1 puts it at the score.
						achievemntAnchor.transform.position = scoreText.transform.position.plusY(-anchorSpacing + anchorSpacing * MathFunc.Grow(achievementsTimer.Current(), 2f));
					}
					break;
				case CharaCinematic.GAME_OVER:
					
					break;
				case CharaCinematic.NONE:
				{
					if(activated && charaIntro)
					{
						// Slides the marker toward the next stage icon over oobMoveTimer and
						// places it exactly on the target when the timer ends.
						if(oobMove)
						{
							oobMoveTimer.Update(Time.deltaTime);
							if(oobMoveTimer.Over())
							{
								oob.transform.position = targetOob;
							}
							else

								oob.transform.position = Vector3.Lerp(originOob, targetOob, oobMoveTimer.Current());
						}

						charaIntroTimer.Update(Time.deltaTime);
						// Both conditions are needed before the loaded scene may activate: the
						// versus timer must be over and player 1 must have a controller.
						if(charaIntroTimer.Over() && !player1unplug)
						{
							{
								charaIntro = false;
								
								// Stays null when no load has been started yet.
								if(asyncLevelLoading != null)
									asyncLevelLoading.allowSceneActivation = true;
							}
						}
					}
				}
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Callers must set charaCinematic first, because it selects the layout: the versus screen
		/// for NONE, scores with counters and achievement rows for VICTORY, and portraits with the
		/// score for GAME_OVER.
		/// </summary>
		protected void SetupScreen()
		{


			switch(charaCinematic)
			{
			case CharaCinematic.NONE:
				ActivateParkourGUI();

				versusAnim.gameObject.SetActive(true);
				versusAnim.AnimationName = "intro";

				// Only the first two slots have intro portraits, and a slot's portrait is shown
				// only if that slot is ready.
				for(int i = 0 ; i < 2 ; i ++)
				{
					if(menuDataManager.gameData.playerReady[i])
					{
						leftIntroRenderer[i].material.SetTexture("_MainTex", charaIntroTextures[(int)menuDataManager.gameData.characters[i]]);
						leftIntroRenderer[i].gameObject.SetActive(true);
					}
				}
				
				// The challenge banner is indexed by the current stage.
				rightIntroRenderer.sprite = challengesSprites[(int)arcadeManager.arcadeIndex];
				rightIntroRenderer.gameObject.SetActive(true);
				break;
			case CharaCinematic.VICTORY:
				ActivateParkourGUI();

				for(int i = 0 ; i < 2 ; i ++)
				{
					if(menuDataManager.gameData.playerReady[i])
					{
						leftIntroRenderer[i].material.SetTexture("_MainTex", charaIntroTextures[(int)menuDataManager.gameData.characters[i]]);
						leftIntroRenderer[i].gameObject.SetActive(true);
					}
				}
				scoreText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.score) + ": " + arcadeManager.score.ToString("D8");
				TextOutline.UpdateOutlines(scoreText);
				scoreText.gameObject.SetActive(true);

				// ManageVictory has already advanced arcadeIndex, so subtracting 1 gives the stage
				// just won. For example, after STORM_TARGET the index points at the next stage,
				// and minus 1 selects STORM_TARGET here.
				switch(((ArcadeIndex)(int)arcadeManager.arcadeIndex-1))
				{
				case ArcadeIndex.STORM_TARGET:
				case ArcadeIndex.SERENG_TARGET:
				case ArcadeIndex.MECHANICA_CORRIDOR:
					countingTarget = true;
					arcadeTargetCountText.text = "X " + arcadeManager.targetCount.ToString("D8");
				TextOutline.UpdateOutlines(arcadeTargetCountText);
					arcadeTargetCountText.transform.parent.gameObject.SetActive(true);

					// For example, 6 targets give 0.25 seconds per tick and 1.5 seconds in total.
					// Zero targets make this float division infinite, and the count is switched
					// off just below.
					timePerTarget = 1.5f/(arcadeManager.targetCount);
					targetTotalCount = arcadeManager.targetCount;
					arcadeTargetCountTimer.period = timePerTarget;
					arcadeTargetCountTimer.Reset();

					if(arcadeManager.targetCount == 0)
						countingTarget = false;

					break;

				}

				if((arcadeManager.arcadeIndex-1) == ArcadeIndex.MECHANICA_CORRIDOR)
				{
					countingRemaingTime = true;
					// Truncating and adding 1 counts any partial second. For example, 12.4 seconds
					// becomes 13 ticks of about 0.23 seconds each.
					remainingTime = (int)arcadeManager.remainingTime+1;
					mechnicaCorridorRemainingTimer.period = 3f/remainingTime;
					mechnicaCorridorRemainingTimer.Reset();
					remainingTimeText.gameObject.SetActive(true);
					remainingTimeText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.time) + ": " + (remainingTime/60) + ":" + (remainingTime - (remainingTime/60*60)).ToString("D2");
					TextOutline.UpdateOutlines(remainingTimeText);
				}

				// The anchor and the rows are built only once. The anchor is placed relative to
				// the score text and then reparented, keeping its world position. The rows go
				// downward at achivementSpacing apart, and the first row becomes the current one.
				if(achievemntAnchor == null)
				{

					achievemntAnchor = new GameObject();
					achievemntAnchor.name = "Achievement Anchor";
					achievemntAnchor.transform.parent = scoreText.transform;
					achievemntAnchor.transform.localPosition = Vector3.zero.plusY(-anchorSpacing);
					achievemntAnchor.transform.parent = transform;
					victoryAchievements = new List<VictoryAchievement>();
					for(int i = 0; i < achievements.Count; i++)
					{
						VictoryAchievement va = Instantiate(achievementPrefab);
						va.achivement = achievements[i];
						va.transform.parent = achievemntAnchor.transform;
						va.transform.position = achievemntAnchor.transform.position.plusY(-achivementSpacing*i);
						va.transform.localScale = Vector3.one*2f;

						if(i == 0)
							currentAchievement = va;

						victoryAchievements.Add(va);
					}

					achievementsTimer.Reset();
				}
				break;
			case CharaCinematic.GAME_OVER:
				ActivateParkourGUI();
				for(int i = 0 ; i < 2 ; i ++)
				{
					if(menuDataManager.gameData.playerReady[i])
					{
						leftIntroRenderer[i].material.SetTexture("_MainTex", charaIntroTextures[(int)menuDataManager.gameData.characters[i]]);
						leftIntroRenderer[i].gameObject.SetActive(true);
					}
				}
				scoreText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.score) + ": " + arcadeManager.score.ToString("D8");
				TextOutline.UpdateOutlines(scoreText);
				scoreText.gameObject.SetActive(true);
				break;
			}
		}

		/// <summary>
		/// Only slot 0's character chooses the marker sprite. The marker sits 0.5 above the
		/// parkourGUI child for the current stage.
		/// </summary>
		private void ActivateParkourGUI()
		{
			parkourGUI.SetActive(true);

			CharaName ch = menuDataManager.gameData.characters[0];

			if (ch != CharaName.NONE && oob == null)
			{
				// The index is computed before the new marker becomes a child of parkourGUI. In
				// VICTORY the stage index is one ahead, so 1 is taken off to point at the stage
				// just won.
				int oobIndex = (int)arcadeManager.arcadeIndex + (parkourGUI.transform.childCount-9);
				oob = Instantiate(oobPrefab);
				oob.GetComponent<SpriteRenderer>().sprite = oobSprites[(int)ch];

				oob.transform.parent = parkourGUI.transform;

				if (Debug.isDebugBuild)
					Debug.Log ("OOB INDEX: " + oobIndex + " CHARA CINEMATIC? " + charaCinematic);
				if (charaCinematic == CharaCinematic.VICTORY)
					oobIndex-=1;

				oob.transform.position = parkourGUI.transform.GetChild(oobIndex).position + new Vector3(0,0.5f,0);

			}
			else if(oob != null && charaCinematic == CharaCinematic.NONE && arcadeManager.arcadeIndex != ArcadeIndex.LENGTH)
			{

				// The marker is already a child here, so 1 more is subtracted. With 9 icons and a
				// stage index of 2, both branches reach child 2.
				int oobIndex = (int)arcadeManager.arcadeIndex + (parkourGUI.transform.childCount-9-1);

				oobMove = true;
				oobMoveTimer.Reset();
				originOob = oob.transform.position;
				targetOob = parkourGUI.transform.GetChild(oobIndex).position + new Vector3(0,0.5f,0);
			}

		}

		/// <summary>
		/// Writes the match settings into the shared GameData for the current stage. These are
		/// stock mode, stock count by difficulty, versus mode by coop, the stage scene, the item
		/// mode, and the state of each slot.
		/// </summary>
		protected void Init()
		{
			GameData gd = menuDataManager.gameData;

			// Resolves a random pick for slot 0 first, so the random picks below see it in the
			// slot list.
			if(gd.characters[0] == CharaName.NONE && gd.random[0])
			{
				gd.characters[0] = GameConst.SelectRandomChar(new List<CharaName>{CharaName.RANDCHAR});
			}


			menuDataManager.gameData.matchMode = MatchMode.Stock;
			// EASY and NORMAL give 5 stocks, and HARD gives 3 stocks with hard AI. Any other
			// difficulty leaves both values unchanged.
			switch(arcadeManager.difficulty)
			{
			case ArcadeDifficulty.EASY:
			case ArcadeDifficulty.NORMAL:
				menuDataManager.gameData.stockNumber = 5;
				break;
			case ArcadeDifficulty.HARD:
				menuDataManager.gameData.stockNumber = 3;
				menuDataManager.gameData.aiDifficulty = AIDifficulty.HARD;
				break;
			}
			switch(arcadeManager.arcadeIndex)
			{
			case ArcadeIndex.KITTY_1V1:
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
				}

				gd.stage = GameConst.sceneNames[0];
				menuDataManager.gameData.itemMode = ItemMode.Default;

				// Slot 3 is always the AI opponent. Because it is handled last, SelectRandomChar
				// already sees the final characters of slots 0 to 2.
				for(int i = 0; i < 4; i ++)
				{
					if(i == 3)
					{
						gd.ia[i] = true;
						gd.characters[i] = SelectRandomChar();
						gd.random[i] = false;
					}
					else if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = false;
						menuDataManager.gameData.random[i] = false;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
					else if(menuDataManager.gameData.playerReady[i] && menuDataManager.gameData.random[i] )
					{
						// A ready random player gets a concrete character here, picked with the
						// slots resolved so far in view.
						menuDataManager.gameData.random[i] = false;

						menuDataManager.gameData.characters[i] = SelectRandomChar();
					}
				}
				break;
			case ArcadeIndex.SERENG_TARGET:
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
				}
				menuDataManager.gameData.stage = GameConst.sceneNames[2];
				
				// Madness items apply on EASY and NORMAL here, while STORM_TARGET below uses
				// Madness only on EASY.
				if(arcadeManager.difficulty == ArcadeDifficulty.EASY || arcadeManager.difficulty == ArcadeDifficulty.NORMAL)
					menuDataManager.gameData.itemMode = ItemMode.Madness;
				else
					menuDataManager.gameData.itemMode = ItemMode.Default;

				for(int i = 0; i < 4; i ++)
				{
					if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = false;
						menuDataManager.gameData.random[i] = false;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
				}
				break;
			case ArcadeIndex.STORM_TARGET:
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
				}
				menuDataManager.gameData.stage = GameConst.sceneNames[4];
				
				if(arcadeManager.difficulty == ArcadeDifficulty.EASY)
					menuDataManager.gameData.itemMode = ItemMode.Madness;
				else
					menuDataManager.gameData.itemMode = ItemMode.Default;
				
				for(int i = 0; i < 4; i ++)
				{
					if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = false;
						menuDataManager.gameData.random[i] = false;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
				}
				break;
			case ArcadeIndex.MECHANICA_CORRIDOR:
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
				}
				menuDataManager.gameData.stage = "MechanicaCorridor";
				menuDataManager.gameData.itemMode = ItemMode.None;
				
				for(int i = 0; i < 4; i ++)
				{
					if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = false;
						menuDataManager.gameData.random[i] = false;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
				}
				break;
			case ArcadeIndex.SCALES_1V1:
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
				}
				gd.stage = GameConst.sceneNames[6];
				menuDataManager.gameData.itemMode = ItemMode.Default;
				
				for(int i = 0; i < 4; i ++)
				{
					if(i == 3)
					{
						gd.ia[i] = true;
						gd.characters[i] = SelectRandomChar();
						gd.random[i] = false;
					}
					else if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = false;
						menuDataManager.gameData.random[i] = false;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
				}
				break;
			// Empty slots become random AI. i/2+1 puts slots 0 and 1 in team 1 and slots 2 and 3
			// in team 2, and ready slots keep their current team.
			case ArcadeIndex.MORPHING_2V2:
				gd.stage = GameConst.sceneNames[3];
				gd.versusMode = VersusMode.TeamVersus;
				gd.itemMode = ItemMode.Default;
				for(int i = 0; i < 4; i ++)
				{
					if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = true;
						menuDataManager.gameData.random[i] = true;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
						menuDataManager.gameData.teamNumber[i] = i/2+1;
					}
				}
				break;
			case ArcadeIndex.CASINO_FFA:
				gd.stage = GameConst.sceneNames[7];
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
					// In solo each slot is its own team 1 to 4, so only slot 0 counts as team 1 in
					// ManageArcade's winner check.
					menuDataManager.gameData.teamNumber = new int[]{1,2,3,4};
				}
				gd.itemMode = ItemMode.Default;
				for(int i = 0; i < 4; i ++)
				{
					if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = true;
						menuDataManager.gameData.random[i] = true;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
				}
				break;
			case ArcadeIndex.SPACE_VS_ARMY:		
				gd.stage = GameConst.sceneNames[9];
				
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
				}
				
				gd.itemMode = ItemMode.Default;
				
				gd.cloudMode = false;
				for(int i = 0; i < 4; i ++)
				{
					if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = true;
						menuDataManager.gameData.random[i] = true;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
				}
				break;
			case ArcadeIndex.SPACE_BOSS:
				gd.stage = GameConst.sceneNames[9];
				
				if(arcadeManager.coopMode)
				{
					menuDataManager.gameData.versusMode = VersusMode.TeamVersus;
				}
				else
				{
					menuDataManager.gameData.versusMode = VersusMode.Versus;
				}
				
				gd.itemMode = ItemMode.Default;
				
				for(int i = 0; i < 4; i ++)
				{
					// The boss stage always puts a fixed DJINN AI in slot 3.
					if(i == 3)
					{
						gd.ia[i] = true;
						gd.characters[i] = CharaName.DJINN;
						gd.random[i] = false;
					}
					else if(!menuDataManager.gameData.playerReady[i])
					{
						menuDataManager.gameData.ia[i] = false;
						menuDataManager.gameData.random[i] = false;
						menuDataManager.gameData.characters[i] = CharaName.NONE;
					}
				}
				break;
			}

		}

		protected override void Cancel ()
		{
		}

		/// <summary>
		/// Only the game-over panel uses Confirm, because the victory screen reads the confirm
		/// button directly in Update.
		/// </summary>
		protected override void Confirm ()
		{
			if(charaCinematic == CharaCinematic.GAME_OVER)
			{
				gameOverOptions.Confirm();
			}
		}

		/// <summary>
		/// During the intro this sets the clip timer's time to 0. During the outro it goes to the
		/// credits.
		/// </summary>
		protected override void MenuButton ()
		{

			switch(charaCinematic)
			{
			case CharaCinematic.CHARA_INTRO:
				charaCinematicTimer.time = 0;
				break;
			case CharaCinematic.CHARA_OUTRO:
				
				menuManager.MoveToMenu(MenuManager.StartingMenuIndex.CREDITS, MenuManager.TransitionDir.RIGHT, TopText.TopTextContent.NONE);
				break;
			}
		}

		/// <summary>
		/// Hides the game-over panel, clears the arcade progress and game data, and returns to the
		/// main menu. The title music comes back, and Reset then readies this screen for the next
		/// arcade run.
		/// </summary>
		public void GoBackToMenu()
		{
			gameOverOptions.MoveDown();
			topUi.SetActive(true);
			arcadeManager.Reset();
			charaCinematic = CharaCinematic.NONE;
			menuDataManager.ResetGameData();

			menuManager.MoveToMenu(MenuManager.StartingMenuIndex.MAIN_MENU, MenuManager.TransitionDir.LEFT, TopText.TopTextContent.MAINMENU);

			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 2",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title",0.5f);

			Reset();
		}

		/// <summary>
		/// ManageGameOver does not advance arcadeIndex, so this reloads the same stage from the
		/// game data. Integer halving of the score turns 1001 into 500, and the screen goes back to
		/// the versus screen with fresh settings from Init.
		/// </summary>
		public void ContinueAfterGameOver()
		{
			StartCoroutine(load());
			arcadeManager.score /= 2;
			scoreText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.score) + ": " + arcadeManager.score.ToString("D8");
			TextOutline.UpdateOutlines(scoreText);
			charaCinematic = CharaCinematic.NONE;
			charaIntro = true;
			charaIntroTimer.Reset();
			Init();

			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 1",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Boss 2",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start",0.5f);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory",0);

			SetupScreen();
		}

		/// <summary>
		/// arcadeIndex is advanced before Init, so the settings written are for the next stage.
		/// When the index reaches LENGTH, no case in Init matches and the stage music is not
		/// changed. Achievements from player 2 are added only when that slot was ready.
		/// </summary>
		private void ManageVictory(GameManager gameManager)
		{
			if(Debug.isDebugBuild)
				Debug.Log("VICTORY");
			arcadeManager.arcadeIndex ++;
			Init();
			
			if(arcadeManager.arcadeIndex != ArcadeIndex.LENGTH) 
			{
				SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0);
				SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start",0);
				SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory",0.5f);
			}
			
			charaCinematic = CharaCinematic.VICTORY;
			
			if(arcadeManager.white)
				arcadeManager.FadeOut();
			
			achievements = gameManager.achievements[0];
			if(gameManager.gameData.playerReady[1])
				achievements.AddRange(gameManager.achievements[1]);
			
			SetupScreen();
		}

		/// <summary>
		/// Keeps arcadeIndex on the lost stage and raises the options panel. Confirm and the up and
		/// down moves then go to that panel.
		/// </summary>
		private void ManageGameOver(GameManager gameManager)
		{
			if(Debug.isDebugBuild)
				Debug.Log("GAME OVER");

			arcadeManager.hadGameOver = true;
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Start",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Victory",0);
			SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Arcade Intro",0.5f);

			charaCinematic = CharaCinematic.GAME_OVER;
			gameOverOptions.ComeUp();
			SetupScreen();
		}

		/// <summary>
		/// Runs after a match. It takes over the match's GameData, chooses victory or game over,
		/// and destroys the GameManager on every path it handles. A paused match is treated as game
		/// over.
		/// </summary>
		public void ManageArcade()
		{
			activated = true;
			comingFromGameplay = true;
			GameObject gameManagerObject = GameObject.Find("GameManager");
			if(gameManagerObject != null)
			{
				GameManager gameManager = gameManagerObject.GetComponent<GameManager>();
				if(gameManager != null)
				{
					// The managers are looked up again here rather than relying on the references
					// found in Start.
					arcadeManager = GameObject.Find("ArcadeManager").GetComponent<ArcadeManager>();
					menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();

					menuDataManager.gameData = gameManager.gameData;
					GameData gd = menuDataManager.gameData;

					if(gameManager.isPause)
					{
						ManageGameOver(gameManager);
						Destroy(gameManager.gameObject);
						return;
					}

					// In team matches, the team of the first slot found with no lives left is
					// taken as the losing side. If it is team 1, or the corridor's time ran out,
					// the result is game over.
					if(gd.versusMode == VersusMode.TeamVersus || arcadeManager.arcadeIndex == ArcadeIndex.MORPHING_2V2)
					{
						// If no slot has run out of lives, the value stays 0. The outcome is then
						// victory unless the corridor's time ran out.
						int winningTeam = 0;
						for(int i = 0; i < 4; i++)
						{
							if(gd.playerReady[i]||  gd.ia[i])
							{
								if(gameManager.lives[i] <= 0)
								{
									winningTeam = gd.teamNumber[i];
									break;
								}
							}
						}
						
						if(winningTeam == 1 || (arcadeManager.arcadeIndex == ArcadeIndex.MECHANICA_CORRIDOR && arcadeManager.finishMechanicaTime))
						{
							ManageGameOver(gameManager);
							Destroy(gameManager.gameObject);
						}
						else
						{
							ManageVictory(gameManager);
							Destroy(gameManager.gameObject);
						}
					}
					else
					{
						// Takes the team of the first active slot that still has lives. For
						// example, if slot 0 is out and slot 1 is alive, the team is 2 and the
						// result is game over.
						int winningTeam = 0;
						for(int i = 0; i < 4; i++)
						{
							if(gd.playerReady[i] || gd.ia[i])
							{
								if(gameManager.lives[i] > 0)
								{
									winningTeam = gd.teamNumber[i];
									break;
								}
							}
						}
						
						
						if(winningTeam == 1 && !(arcadeManager.arcadeIndex == ArcadeIndex.MECHANICA_CORRIDOR && arcadeManager.finishMechanicaTime))
						{
							ManageVictory(gameManager);
							Destroy(gameManager.gameObject);
						}
						else
						{					
							ManageGameOver(gameManager);
							Destroy(gameManager.gameObject);
						}
					}



					foreach(ControllerNumber c in gd.controls)
					{
						if (Debug.isDebugBuild)
							Debug.Log("CONTROL: " + c);
					}
				}
			}
		}


		/// <summary>
		/// Up and down moves drive the game-over panel's selection, and left and right moves are
		/// ignored.
		/// </summary>
		protected override void MoveDown()
		{
			gameOverOptions.MoveDown();
		}

		protected override void MoveLeft()
		{
		}
		protected override void MoveRight()
		{

		}
		protected override void MoveUp()
		{
			gameOverOptions.MoveUp();
		}
	}
}
