/* Player Select on Character Menu*/

using UnityEngine;

namespace Splash {
/// <summary>
/// Marker for one player's pick on the character screen. Equality and ordering use only
/// playerNumber, so markers can be kept in a list sorted by player.
/// </summary>
public class PlayerSelect : MonoBehaviour, System.IEquatable<PlayerSelect>, System.IComparable<PlayerSelect>
{
	[SerializeField]
	private Sprite[] playerSelectImg;
	[SerializeField]
	private Sprite[] playerSelectImgLarge;
	private SpriteRenderer spriteRenderer;
	public PlayerNumber playerNumber;
	public CharaSquare currentSquare;
	[SerializeField]
	private TextMesh playerNumberText;

	public bool teamVersus;

	private void Awake()
	{
		spriteRenderer = this.GetComponent<SpriteRenderer>();
	}

	// Init
	public void Init()
	{
		if(teamVersus)
		{
			// Team sprites come in pairs: P1 and P2 use index 0, and P3 and P4 use index 1.
			spriteRenderer.sprite = playerSelectImg[((int)playerNumber - 1)/2];
		}
		else
		{
			spriteRenderer.sprite = playerSelectImg[(int)playerNumber - 1];
		}
		// The number is set as the text suffix and the language refreshed before the outlines are
		// rebuilt from the final text.
		playerNumberText.GetComponent<InternationalText>().afterChar = ((int)playerNumber).ToString();
		playerNumberText.GetComponent<InternationalText>().UpdateLanguage();
		TextOutline.UpdateOutlines(playerNumberText);
	}







	//* Useful stuff to make objects able to be sorted in an ordered list
	override public bool Equals(System.Object obj)
	{
		if(obj == null) 
			return false;

		PlayerSelect objAsPSelect = obj as PlayerSelect;

		if(objAsPSelect == null) 
			return false;
		else 
			return playerNumber == objAsPSelect.playerNumber;
	}

	public override int GetHashCode()
	{
		return playerNumber.GetHashCode();
	}

	public bool Equals(PlayerSelect other)
	{
		if(other == null) 
			return false;
		return playerNumber == other.playerNumber;
	}
	public int CompareTo(PlayerSelect pSelect)
	{
		// A null counts as smaller, so nulls sort first.
		if(pSelect == null)
			return 1;
		return playerNumber.CompareTo(pSelect.playerNumber);
	}
}
}
