/*
 * At Start, shows the sprite for the current gameData.matchMode, read from the "GameStat" object,
 * so matchTypes must follow the MatchMode order.
 */
using UnityEngine;

namespace Splash
{
	public class MatchTypeGUI : MonoBehaviour 
	{
		public Sprite[] matchTypes;
		
		private int index;
		
		private MenuDataManager gameStat;
		
		// Use this for initialization
		void Start ()
		{
			gameStat = GameObject.Find("GameStat").GetComponent<MenuDataManager>();
			
			index = (int)gameStat.gameData.matchMode;
			
			GetComponent<SpriteRenderer>().sprite = matchTypes[index];
		}
		
	}
}
