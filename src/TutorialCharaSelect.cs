/*
 * Reverses a tutorial player's character choice. The player's cursor is moved to the player's
 * position, given back its control and reactivated, and the stored character and random flag are
 * cleared. The player UI is then rebuilt and the player object destroyed. ConfirmCharacter and
 * CursorPress are empty.
 */
using System;
using UnityEngine;

namespace Splash
{
	public class TutorialCharaSelect : MonoBehaviour
{
	[SerializeField]
	private TutorialPlayerCursor[] cursors;

	public TutorialGameManager gameManager;

	public void CancelCharacter(PlayerNumber playerNumber, Transform playerTransform)
	{
		// Subtracting PLAYER1 turns the player number into a zero-based index, so cursors and the
		// gameData arrays need one entry per player.
		this.cursors[(int)(playerNumber - PlayerNumber.PLAYER1)].transform.position = playerTransform.position;
		this.cursors[(int)(playerNumber - PlayerNumber.PLAYER1)].control = this.gameManager.gameData.controls[(int)(playerNumber - PlayerNumber.PLAYER1)];
		this.cursors[(int)(playerNumber - PlayerNumber.PLAYER1)].gameObject.SetActive(true);
		this.gameManager.gameData.characters[(int)(playerNumber - PlayerNumber.PLAYER1)] = CharaName.NONE;
		this.gameManager.gameData.random[(int)(playerNumber - PlayerNumber.PLAYER1)] = false;
		this.cursors[(int)(playerNumber - PlayerNumber.PLAYER1)].CharUnselect(this.cursors[(int)(playerNumber - PlayerNumber.PLAYER1)].originPos);
		this.gameManager.view.GetPlayerUI(playerNumber).SetupPlayerUI();
		UnityEngine.Object.Destroy(this.gameManager.players[(int)(playerNumber - PlayerNumber.PLAYER1)]);
	}

	public void ConfirmCharacter(CharaName charaName)
	{
	}

	public void CursorPress(Vector3 position, TutorialPlayerCursor cursor)
	{
	}

	private void Start()
	{
		this.gameManager = GameObject.Find("GameManager").GetComponent<TutorialGameManager>();
	}
}
}
