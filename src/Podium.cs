/* Podium script */

using UnityEngine;

using Spine.Unity;

namespace Splash {
/// <summary>
/// One player's podium. It shows team colour, AI or ready state through Spine skins and animations,
/// switches its click collider, and writes its player's AI and random flags into the game data.
/// </summary>
public class Podium : MonoBehaviour 
{
	/// <summary>
	/// 0-based slot, used to pick the podium's skin when it is made inactive.
	/// </summary>
	public int podiumIndex;
	public PlayerNumber playerNumber;
	// Number of the team of the player over the podium, this should be equal
	// to the game gameData.teams value
	public int teamNumber;

	public SkeletonAnimation podiumAnim;

	public CharaSelectHandler menu;

	public bool ready;

	void Awake()
	{
		podiumAnim = this.GetComponent<SkeletonAnimation>();
	}

	public void SetTeamNumber(int teamNumber)
	{
		// Zero or negative team numbers are ignored, and the current skin stays.
		if(teamNumber <= 0)
			return;

		Debug.Log("PODIUM " + playerNumber + " Set team number");
		this.teamNumber = teamNumber;

		// Fetched again so this works before Awake, which Unity runs only once the object is first
		// active.
		podiumAnim = this.GetComponent<SkeletonAnimation>();

		podiumAnim.ResetAnimation(true);

		string colorName = GameConst.newPlayerColor[teamNumber - 1];

		Debug.Log("NEW COLOR: " + GameConst.newPlayerColor[teamNumber - 1]);
		// Skin names are the colour name with its first letter upper-cased.
		podiumAnim.skeleton.SetSkin(colorName.ToUpper()[0] + colorName.Substring(1));
	}

	/// <summary>
	/// AI mode marks the player as a CPU with a random character and disables the collider. Human
	/// mode needs teamNumber ≥ 1; it shows the team skin, re-enables the collider and leaves the
	/// random flag as it was.
	/// </summary>
	public void SetActive(bool ai = false)
	{
		this.gameObject.SetActive(true);
		if(ai)
		{

			Debug.Log("Setup active ai podium" + playerNumber);
			podiumAnim.loop = false;
			podiumAnim.AnimationName = "CPU_activated";

			podiumAnim.skeleton.SetSkin("AI");

			this.GetComponent<BoxCollider2D>().enabled = false;

			menu.menuDataManager.gameData.ia[(int)playerNumber - 1] = true;
			menu.menuDataManager.gameData.random[(int)playerNumber - 1] = true;
		}
		else
		{
			Debug.LogWarning("Setup active non-ai podium" + playerNumber);

			podiumAnim.ResetAnimation(false);

			string colorName = GameConst.newPlayerColor[teamNumber - 1];
			colorName = colorName[0].ToString().ToUpper() + colorName.Substring(1);

			podiumAnim.skeleton.SetSkin(colorName);

			podiumAnim.loop = false;
			podiumAnim.AnimationName = "idle";

			this.GetComponent<BoxCollider2D>().enabled = true;

			menu.menuDataManager.gameData.ia[(int)playerNumber - 1] = false;
		}
	}

	public void SetInactive()
	{
		Debug.Log("PODIUM " + playerNumber + " Set INACTIVE");
		// The object is activated first, which lets Awake run if it has not yet, and is
		// deactivated again below.
		this.gameObject.SetActive(true);
		if(podiumAnim == null)
		{
			podiumAnim = this.GetComponent<SkeletonAnimation>();
		}

		// Uses the podium's own slot colour, not the team's.
		string colorName = GameConst.newPlayerColor[podiumIndex];
		podiumAnim.skeleton.SetSkin(colorName.ToUpper()[0] + colorName.Substring(1));

		this.GetComponent<BoxCollider2D>().enabled = false;
		this.gameObject.SetActive(false);
		
		menu.menuDataManager.gameData.ia[(int)playerNumber - 1] = false;
		menu.menuDataManager.gameData.random[(int)playerNumber - 1] = false;
	}

	public void SetReady(PlayerNumber playerNumber)
	{
		// Ignores other players and repeated calls, so the menu is told only once per ready.
		if(playerNumber == this.playerNumber && 
		!ready)
		{
			Debug.Log("PODIUM " + playerNumber + " READY");
			ready = true;
			this.gameObject.SetActive(true);
			menu.SetPlayerReady(this.playerNumber);

			podiumAnim.ResetAnimation(false);

			string colorName = GameConst.newPlayerColor[teamNumber - 1];
			colorName = colorName[0].ToString().ToUpper() + colorName.Substring(1);

			podiumAnim.skeleton.SetSkin(colorName);
			podiumAnim.loop = false;
			podiumAnim.AnimationName = SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName("activated");

			this.GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	public void SetUnready()
	{
		// Only a ready podium plays the cancel animation and gets its collider back.
		if(ready)
		{
			Debug.Log("PODIUM " + playerNumber + " UNREADY");
			ready = false;
			podiumAnim.loop = false;
			podiumAnim.AnimationName = SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName("cancel");

			this.GetComponent<BoxCollider2D>().enabled = true;
		}
	}

	void Update()
	{
	}
}
}
