/* Player cursor script */

using UnityEngine;

namespace Splash
{
/// <summary>
/// A single player's cursor on the character-select screen: it reads that player's input each
/// frame, reports presses to the menu handler, glides after a pick or unpick, and spawns the
/// player's menu character.
/// </summary>
public class PlayerCursor : MonoBehaviour
{
	/// <summary>
	/// IDLE takes input; TO_CHAR glides home and then spawns the character; TO_SQUARE glides to a
	/// square and goes back to IDLE.
	/// </summary>
	public enum CursorState
	{
		IDLE = 0,
		TO_CHAR,
		TO_SQUARE
	}

	/// <summary>
	/// The sprite's half-size from these bounds is used to keep the cursor inside the camera view
	/// and to offset the press point.
	/// </summary>
	Bounds cursorBounds;
	Vector3 point;


	public CursorState state;

	/// <summary>
	/// Index into the GameManager's game data, used on unplug; the menu's game data is indexed by
	/// playerNumber - 1 instead.
	/// </summary>
	public int cursorIndex;

	public PlayerNumber playerNumber;
	public int teamNumber;

	[SerializeField]
	private float speed = 5f;

	/// <summary>
	/// Home position, captured in Awake. The cursor is put back here on Init and on cancel, and
	/// glides back to it on confirm.
	/// </summary>
	public Vector3 originPos;

	[SerializeField]
	private CharaSelectHandler charaSelectMenu;
	[SerializeField]
	private MenuPlayerCharacter playerPrefab;

	/// <summary>
	/// While false, Update ignores all input and transitions.
	/// </summary>
	public bool isActive = true;

	/// <summary>
	/// Timer for both glides; transitionSpeed is recomputed from its period each time a glide
	/// starts.
	/// </summary>
	Chronometer transitionTimer = new Chronometer(-1, 0.2f);
	float transitionSpeed = 10f;
	Vector3 transitionDir = Vector3.zero;

	/// <summary>
	/// Controller bound to this player; NONE hides the cursor on its next Update.
	/// </summary>
	public ControllerNumber control = ControllerNumber.NONE;

	TextMesh playerText;

	/// <summary>
	/// Indexed by teamNumber - 1, so it needs one sprite for each team from 1 to 4.
	/// </summary>
	[SerializeField]
	private Sprite[] cursorColoredImgs;

	void Awake()
	{
		cursorBounds = this.GetComponent<SpriteRenderer>().sprite.bounds;
		playerText = transform.Find("PlayerName").GetComponent<TextMesh>();

		originPos = transform.localPosition;

		// These events are static, so every cursor hears every attach and detach and checks it
		// against its own stored controller. OnDestroy removes the handlers so a destroyed cursor
		// is not called.
		SplashInputManager.OnDeviceAttached += PlugController;
		SplashInputManager.OnDeviceDetached += UnplugController;
	}

	void OnDestroy()
	{
		SplashInputManager.OnDeviceAttached -= PlugController;
		SplashInputManager.OnDeviceDetached -= UnplugController;
	}

	public void SetTeamNumber(int teamNumber)
	{
		this.teamNumber = teamNumber;
		// teamNumber is 1-based; 0 or a value past the sprite array throws.
		this.GetComponent<SpriteRenderer>().sprite = cursorColoredImgs[teamNumber - 1];
	}


	/// <summary>
	/// Rebuilds team, label, controller and visibility from the saved game data, so that data must
	/// already hold this player's entry.
	/// </summary>
	public void Init()
	{
		switch(charaSelectMenu.menuDataManager.gameData.versusMode)
		{
			case VersusMode.Versus:
				// In plain versus each player is its own team, e.g. P3 is team 3.
				teamNumber = (int)playerNumber;
				break;
			case VersusMode.TeamVersus:
				// P1 & P2 = 1 - P3 & P4 = 2
				teamNumber = ((int)playerNumber - 1) / 2 + 1;
				break;
			case VersusMode.UnlinkTeamVersus:
				// If there is no assigned team number we put P1 & P2 = 1 - P3 & P4 = 2
				if(charaSelectMenu.menuDataManager.gameData.teamNumber[(int)playerNumber - 1] == 0)
				{
					teamNumber = ((int)playerNumber - 1) / 2 + 1;
					// Stores the default so the next Init takes the else branch and keeps any team
					// the player picks later.
					charaSelectMenu.menuDataManager.gameData.teamNumber[(int)playerNumber - 1] = teamNumber;
				}
				else // Otherwise we set the previous one
				{
					teamNumber = charaSelectMenu.menuDataManager.gameData.teamNumber[(int)playerNumber - 1];
				}
				break;
		}

		// Outside 1..4 the sprite, label and control are left alone, so control keeps its earlier
		// value.
		if(teamNumber > 0 && teamNumber <= 4)
		{
			this.GetComponent<SpriteRenderer>().sprite = cursorColoredImgs[teamNumber - 1];
			playerText.text = "" + playerNumber;
			TextOutline.UpdateOutlines(playerText);
			control = charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1];
		}

		// && binds tighter than ||. The cursor hides when there is no controller, or when a
		// character or random pick is already stored for a human player. An AI player with a
		// controller keeps its cursor.
		if(control == ControllerNumber.NONE || 
			(charaSelectMenu.menuDataManager.gameData.characters[(int)playerNumber - 1] != CharaName.NONE ||
			charaSelectMenu.menuDataManager.gameData.random[(int)playerNumber - 1])&&
			!charaSelectMenu.menuDataManager.gameData.ia[(int)playerNumber - 1])
		{
			this.gameObject.SetActive(false);
		}
		else
		{
			this.gameObject.SetActive(true);
		}

		transform.localPosition = originPos;
	}

	/// <summary>
	/// Runs for every detached device. It first updates the GameManager's copy of this slot. Then,
	/// unless the arcade menu is showing, it either tears this player down when the device was
	/// theirs or refreshes the controller index from the stored entry.
	/// </summary>
	void UnplugController(SplashInputManager.ControllerID controllerID)
	{
		SplashInputManager.ControllerID testController = null;

		if(GameObject.Find("GameManager"))
		{
			GameManager manager = GameObject.Find("GameManager").GetComponent<GameManager>();

			testController = manager.gameData.controllers[cursorIndex];
			if(testController != null)
			{
				// The detached device belongs to this slot: its controller, ready flag, character
				// and AI flag are cleared.
				if(controllerID.guid == testController.guid)
				{
					Singleton<SplashInputManager>.Instance.UnassignController(playerNumber);
					manager.gameData.controls[cursorIndex] = ControllerNumber.NONE;
					manager.gameData.playerReady[cursorIndex] = false;
					manager.gameData.characters[cursorIndex] = CharaName.NONE;
					manager.gameData.ia[cursorIndex] = false;
				}
				else
				{
					// A different device went away, so the index is copied back from this slot's
					// controller entry.
					manager.gameData.controls[cursorIndex] = testController.controllerIndex;
					control = manager.gameData.controls[cursorIndex];
				}
			}
		}

		// On the arcade menu any detach clears this cursor's controller, whichever device it was,
		// and the menu-side handling below is skipped.
		if(charaSelectMenu.menuManager.currentMenu == charaSelectMenu.menuManager.GetMenu(MenuManager.StartingMenuIndex.ARCADE_MENU))
		{
			control = ControllerNumber.NONE;
			charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1] = control;
			return;
		}

		if(charaSelectMenu.menuManager.currentMenu == charaSelectMenu.levelHandler)
		{
			// Returns to character select before the player is torn down below.
			charaSelectMenu.levelHandler.BackToCharaSelect();
		}
		testController = charaSelectMenu.menuDataManager.gameData.controllers[(int)playerNumber - 1];
		if(controllerID != null && testController != null && controllerID.guid == testController.guid)
		{
			this.gameObject.SetActive(false);
			// A spawned character for this player is unreadied, unselected and destroyed, so the
			// slot can be picked again.
			if(charaSelectMenu.players[(int)playerNumber - 1] != null)
			{
				charaSelectMenu.SetPlayerUnready(cursorIndex);
				charaSelectMenu.CharPlayerUnselect(playerNumber, false, false, null);
				GameObject.Destroy(charaSelectMenu.players[(int)playerNumber - 1].gameObject);
			}
			control = ControllerNumber.NONE;
			charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1] = control;
		}
		// If there are free controllers
		else if(testController != null)
		{
			charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1] = testController.controllerIndex;
			control = charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1];
			if(charaSelectMenu.players[(int)playerNumber - 1] != null)
			{
				charaSelectMenu.players[(int)playerNumber - 1].GetComponent<MenuUserControl>().control = control;
			}
		}
	}

	/// <summary>
	/// On any attach, rebinds this player to the controller stored in its slot and shows the cursor
	/// again. If a character is already spawned, Update hides the cursor at once.
	/// </summary>
	void PlugController(SplashInputManager.ControllerID controllerID)
	{
		// NONE would give index -1 below.
		if(playerNumber == PlayerNumber.NONE)
		{
			return;
		}

		SplashInputManager.ControllerID testController = charaSelectMenu.menuDataManager.gameData.controllers[(int)playerNumber - 1];
		
		if(testController == null)
		{
			return;
		}

		charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1] = testController.controllerIndex;
		control = charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1];
		
		if(charaSelectMenu.players[(int)playerNumber - 1] != null)
		{
			charaSelectMenu.players[(int)playerNumber - 1].GetComponent<MenuUserControl>().control = control;
		}

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// Glides the cursor back home over the timer's period. When the glide ends, Update spawns the
	/// character and hides the cursor.
	/// </summary>
	public void CharConfirmed()
	{
		state = CursorState.TO_CHAR;
		transitionDir = originPos - this.transform.localPosition;

		// Speed is distance over period, so the glide ends when the timer does. For example, a
		// 2-unit gap with a 0.2 s period gives 10 units per second.
		transitionSpeed = transitionDir.magnitude / transitionTimer.period;

		// Normalized only after the magnitude is read: speed carries the distance, and the
		// direction has unit length.
		transitionDir.Normalize();
		transitionTimer.Reset();

		charaSelectMenu.CharaSelect(charaSelectMenu.menuDataManager.gameData.characters[(int)playerNumber - 1]);
	}

	/// <summary>
	/// Glides to the given square and returns to IDLE with the cursor still shown.
	/// </summary>
	public void CharUnselect(Vector3 position)
	{
		state = CursorState.TO_SQUARE;
		transitionDir = position - this.transform.localPosition;

		transitionSpeed = transitionDir.magnitude / transitionTimer.period;

		transitionDir.Normalize();
		transitionTimer.Reset();

		charaSelectMenu.CharaUnselect();
	}

	/// <summary>
	/// Spawns this player's menu character at the cursor and registers it in the menu's players
	/// array. Once the slot is filled, later calls and the cursor's IDLE update stop early.
	/// </summary>
	public void InstantiateCharaPlayer()
	{
		// Skip if the player already exists, has no character selected or has no controller
		if(charaSelectMenu.players[(int)playerNumber - 1] != null ||
			(charaSelectMenu.menuDataManager.gameData.characters[(int)playerNumber - 1] == CharaName.NONE &&
			!charaSelectMenu.menuDataManager.gameData.random[(int)playerNumber - 1])		||
		   charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1] == ControllerNumber.NONE)
		{
			Debug.Log("WHY Y U BUG INSTANTIATE CHARACTER");
			return;
		}

		MenuPlayerCharacter player = GameObject.Instantiate<MenuPlayerCharacter>(playerPrefab);

		player.menu = charaSelectMenu;

		player.transform.position = this.transform.position;
		// Setting Transform.parent keeps the world position just assigned.
		player.transform.parent = this.transform.parent;
		
		player.playerNumber = this.playerNumber;
		player.teamNumber 	= teamNumber;

		control = charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1];

		// Only keyboard-and-mouse changes the input type; other controllers keep the prefab's
		// setting.
		if(control == ControllerNumber.KEYB_MOUSE)
		{
			player.inputType = InputType.KeyMouse;
		}
		if(charaSelectMenu.menuDataManager.gameData.characters[(int)playerNumber - 1] != CharaName.NONE)
		{
			player.SetCharacter(charaSelectMenu.menuDataManager.gameData.characters[(int)playerNumber - 1]);
		}
		else
		{
			// With no stored character the random flag must be set (checked above), so the random
			// character is shown.
			player.SetCharacter(CharaName.RANDCHAR);
		}

		

		charaSelectMenu.players[(int)playerNumber - 1] = player;
	}

	private void Update()
	{
		if(!isActive)
		{
			return;
		}

		if (charaSelectMenu.menuManager.transitioning || !charaSelectMenu.GetActive())
		{
			return;
		}

		// Press point: the cursor position offset by the sprite's half-size, which is the
		// upper-right corner of the unscaled sprite.
		point = this.transform.position + cursorBounds.extents;
		if(this.gameObject.activeSelf)
		{
			if(state == CursorState.IDLE)
			{
				if(control == ControllerNumber.NONE)
				{
					this.gameObject.SetActive(false);
				}
				else if(control != ControllerNumber.NONE)
				{
					// To disable cursor when we already have a character
					if(charaSelectMenu.players[(int)playerNumber - 1] != null)
					{
						this.gameObject.SetActive(false);
						return;
					}

					// Cancel is ignored in expo mode. Otherwise it frees the controller, hides the
					// cursor and sends it home.
					if(!SingletonScriptableObject<GlobalConfig>.Instance.expoMode &&
						Singleton<SplashInputManager>.Instance.GetButton(playerNumber, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED))
					{
						Debug.Log("Unassigned cursor " + playerNumber);
						Singleton<SplashInputManager>.Instance.UnassignController(playerNumber);
						
						this.gameObject.SetActive(false);
						this.transform.localPosition = originPos;

						control = ControllerNumber.NONE;
						charaSelectMenu.menuDataManager.gameData.controls[(int)playerNumber - 1] = ControllerNumber.NONE;

						return;
					}
					
					if(control != ControllerNumber.KEYB_MOUSE)
					{
						// Stick direction times frame time times speed keeps movement independent
						// of frame rate.
						Vector3 dir = (Vector3)Singleton<SplashInputManager>.Instance.GetStick(playerNumber, SplashInputManager.StickType.MOVE) * Time.deltaTime * speed;
						this.transform.position += dir;
					}
					else
					{
						// For keyboard and mouse, the SHOOT value is used as a world position, so
						// the cursor sits directly on it.
						this.transform.position = Singleton<SplashInputManager>.Instance.GetStick(playerNumber, SplashInputManager.StickType.SHOOT);
					}

					// Left-right bounds
					if (this.transform.position.x > Camera.main.aspect*Camera.main.orthographicSize - cursorBounds.extents.x)
					{
						this.transform.position = new Vector3(Camera.main.aspect*Camera.main.orthographicSize - cursorBounds.extents.x, this.transform.position.y, 0);
					}
					if (this.transform.position.x < -Camera.main.aspect*Camera.main.orthographicSize + cursorBounds.extents.x)
					{
						this.transform.position = new Vector3(-Camera.main.aspect*Camera.main.orthographicSize + cursorBounds.extents.x, this.transform.position.y, 0);
					}

					// Up-down bounds
					if (this.transform.position.y > Camera.main.orthographicSize - cursorBounds.extents.y)
					{
						this.transform.position = new Vector3(this.transform.position.x, Camera.main.orthographicSize - cursorBounds.extents.y, 0);
					}
					if (this.transform.position.y < -Camera.main.orthographicSize + cursorBounds.extents.y)
					{
						this.transform.position = new Vector3(this.transform.position.x, -Camera.main.orthographicSize + cursorBounds.extents.y, 0);
					}


					/* Confirm and Select options */
					if(Singleton<SplashInputManager>.Instance.GetButton(playerNumber, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED))
					{
						// The menu handler decides what the press at point hits.
						charaSelectMenu.CursorPress(point, this);
					}

					// Change Player Team Button
					if(charaSelectMenu.menuDataManager.gameData.versusMode == VersusMode.UnlinkTeamVersus)
					{
						// The bumpers cycle teams 1 to 4 with wrap-around: right from 4 gives 1,
						// and left from 1 gives 4.
						if(Singleton<SplashInputManager>.Instance.GetButton(playerNumber, SplashInputManager.ButtonAction.RIGHT_BUMP, SplashInputManager.ButtonStatus.WAS_PRESSED))
						{
							
							teamNumber++;
							if(teamNumber > 4)
							{
								teamNumber = 1;
							}

							charaSelectMenu.SetTeamNumber(playerNumber, teamNumber);
						}
						
						if(Singleton<SplashInputManager>.Instance.GetButton(playerNumber, SplashInputManager.ButtonAction.LEFT_BUMP, SplashInputManager.ButtonStatus.WAS_PRESSED))
						{
							teamNumber--;
							if(teamNumber <= 0)
							{
								teamNumber = 4;
							}
							charaSelectMenu.SetTeamNumber(playerNumber, teamNumber);
						}
					}
				}
			}
			else if(state == CursorState.TO_CHAR)
			{
				// The cursor moves each frame until the timer runs out. Only then is the character
				// spawned and the cursor hidden.
				transitionTimer.Update(Time.deltaTime);

				if(transitionTimer.Over())
				{
					state = CursorState.IDLE;
					InstantiateCharaPlayer();

					this.gameObject.SetActive(false);
				}
				else
				{
					this.transform.position += transitionDir*transitionSpeed*(Time.deltaTime);
				}
			}
			else if(state == CursorState.TO_SQUARE)
			{
				// Same glide, but afterwards the cursor stays visible and takes input again.
				transitionTimer.Update(Time.deltaTime);

				if(transitionTimer.Over())
				{
					state = CursorState.IDLE;
				}
				else
				{
					this.transform.position += transitionDir*transitionSpeed*(Time.deltaTime);
				}
			}
		}
	}
}
}
