/*
 * Tracks one player's super bar and launches that player's super. Hit, Shoot and SuperBoost add to
 * the bar's fill and call CheckSuper, which marks the super ready at a fill of 1. Super spawns the
 * chosen prefab with the player's identity and hides the player, and Empty resets the bar. A
 * greyed bar, set on the other players through LockSuper, gains nothing from Hit or Shoot.
 */
using UnityEngine;



namespace Splash {
public class SuperManager : MonoBehaviour {
	private Super m_SuperPrefab;

	[SerializeField]
	private Super[] m_SuperPrefabs;

	public SuperBar m_SuperBar;		//Icon for superMode

	public bool superMode = false;
	public bool superReady = false;
	public bool greyBar = false;
	private float increaseValue = 0.015f;
	private float boostValue = 0.0025f;
	private float deathValue = 0f;

	public bool isAI;
	private const float shootFactor = 0.50f;
	private const float bigWataFactor = 3f;

	public CharaName charaName = CharaName.NONE;
	public GameManager gameManager;

	// Use this for initialization
	void Start () {
		gameManager = GetComponent<PlayerCharacter>().gameManager;
		charaName = GetComponent<PlayerCharacter>().charaName;

		// DoubleGain doubles both the hit and boost increments.
		if (gameManager.gameData.superMode == SuperMode.DoubleGain) {
			increaseValue *= 2f;
			boostValue *= 2f;
		}

		// The prefab array is indexed by the CharaName value; RANDCHAR picks at random, and NONE
		// only logs, leaving no prefab chosen.
		if (charaName == CharaName.RANDCHAR) {
			m_SuperPrefab = m_SuperPrefabs[UnityEngine.Random.Range(0, m_SuperPrefabs.Length)];
		} else if (charaName == CharaName.NONE) {
			Debug.LogError("CharaName of " + GetComponent<PlayerCharacter>().playerNumber + " is " + charaName);
		} else {
			m_SuperPrefab = m_SuperPrefabs[(int)charaName];
		}
	}

	//Grey out or restore this player's super bar
	public void setGrey(bool grey) {
		greyBar = grey;
		m_SuperBar.grey = grey;
	}

	void FixedUpdate() {
		// Readiness is withdrawn whenever the fill drops below 1.
		if (m_SuperBar.barFill < 1f && superReady)
			superReady = false;
	}

	//Lock or unlock super on each player
	public void LockSuper(GameManager gameManager, PlayerNumber playerNumber, bool locking) {
		for (int i = 0; i < gameManager.players.Length; i++) {
			// Player numbers are 1-based against the 0-based players array, so the caller's own
			// entry is skipped.
			if (gameManager.players[i] != null && i != (int)playerNumber-1) {
				if (gameManager.players[i].GetComponent<SuperManager>() != null) {
					gameManager.players[i].GetComponent<SuperManager>().setGrey(locking);
				}
			}
		}
	}

	public void Super() {
		Super super = Instantiate(m_SuperPrefab);
		
		super.m_OriginPlayer = gameObject;
		super.m_PlayerNumber = GetComponent<PlayerCharacter>().playerNumber;
		super.m_TeamNumber = GetComponent<PlayerCharacter>().teamNumber;	//Mode Team
		super.m_InputType = GetComponent<PlayerCharacter>().inputType;
		super.m_JoystickNumber = GetComponent<PlayerCharacter>().joystickNumber;
		super.AI = isAI;

		superReady = false;
		superMode = true;
		super.transform.position = transform.position;

		GetComponent<PlayerAchievement>().superUse++;
		// Deactivating the player also stops this component's FixedUpdate until it is reactivated;
		// a random character then rerolls its next super.
		gameObject.SetActive(false);

		if (charaName == CharaName.RANDCHAR) {
			m_SuperPrefab = m_SuperPrefabs[UnityEngine.Random.Range(0, m_SuperPrefabs.Length)];
		}
	}

	//Filled the superbar
	public void Hit(GunMode gunMode) {
		if (!greyBar) {
			// This local shadows the constant of the same name, read as
			// SuperManager.bigWataFactor. Example: a normal hit adds 0.015 and a big gun hit
			// 0.045; shooting halves these to 0.0075 and 0.0225.
			float bigWataFactor = 1f;
			switch (gunMode) {		//To check for shooting / touching a wata (bigger by 3 if it's big wata)
				case GunMode.MegaGun:
				case GunMode.WaterBombGun:
				case GunMode.ScatterGun:
				case GunMode.LaserCanon:
					bigWataFactor = SuperManager.bigWataFactor;
					break;
			}

			m_SuperBar.barFill += increaseValue * bigWataFactor;
			CheckSuper();			//Seeing if we can activate the super mode
		}
	}

	public void Shoot(GunMode gunMode) {
		if (!greyBar) {
			float bigWataFactor = 1f;
			switch (gunMode) {
				case GunMode.MegaGun:
				case GunMode.WaterBombGun:
				case GunMode.ScatterGun:
				case GunMode.LaserCanon:
					bigWataFactor = SuperManager.bigWataFactor;
					break;
			}

			m_SuperBar.barFill += increaseValue * bigWataFactor * shootFactor;
			CheckSuper();
		}
	}

	//Empty the superbar
	public void Death() {
		// With deathValue at 0 the fill is unchanged and only superReady is cleared.
		m_SuperBar.barFill -= deathValue * m_SuperBar.barFill;
		superReady = false;
	}

	//Check if we can activate the super mode
	public void CheckSuper() {
		if (m_SuperBar.barFill >= 1f) {
			GetComponent<PlayerAchievement>().couldUseSuper = true;
			superReady = true;
		}
	}

	//Empty the superbar
	public void Empty() {
		m_SuperBar.barFill = 0f;
		superMode = false;
		superReady = false;
	}

	//Add extra superBar when shooting stuff touching water
	public void SuperBoost() {
		// Unlike Hit and Shoot, this adds even while the bar is grey.
		m_SuperBar.barFill += boostValue;
		CheckSuper();
	}
}
}// class
