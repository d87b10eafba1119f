/*
 * Base for the left/right option selectors. Each keeps an index into localized values, MoveLeft
 * and MoveRight change it with wraparound, and SetNewText shows the entry and then calls SetValue
 * so the choice reaches the shared game data at once. Subclasses load their index after base.Start
 * has found the MenuDataManager, then call SetNewText.
 */
using UnityEngine;

namespace Splash
{
	public class GameOptionItem : MenuEntry
	{
		protected MenuDataManager menuDataManager;
		[SerializeField] protected string[] values;
		public int index;

		protected TextMesh valueText;

		private float originalCharacterSize;

		public GameOptionItem()
		{}

		private void Awake()
		{
			// Needs a child named "Value" with a TextMesh; the size is cached so the shrinking in
			// SetNewText can be undone.
			valueText = transform.Find("Value").GetComponent<TextMesh>();
			
			originalCharacterSize = valueText.characterSize;
		}

		protected override void Start ()
		{
			menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();

			base.Start();
		}

		public void Init()
		{
			// Reruns Start so a selector can reload its index after the game data has changed.
			Start();

			Debug.Log(this.GetType());
		}

		protected virtual void FixedUpdate ()
		{}

		public virtual void MoveLeft ()
		{
			index--;
			
			if(index <= -1)
			{
				index = values.Length - 1;
			}
			
			SetNewText();
		}
		
		public virtual void MoveRight ()
		{
			index++;
			
			if(index >= values.Length)
			{
				index = 0;
			}
			
			SetNewText();
		}
		
		public virtual void SetValue()
		{}
		
		public virtual void SetNewText()
		{
			if(index >= values.Length)
				index = 0;
			
			string toWrite = values[index];
			
			if(valueText.GetComponent<Text2D>() != null)
				if(valueText.GetComponent<Text2D>().maxSize != 0)
				{
					int max = valueText.GetComponent<Text2D>().maxSize;
					
					if(toWrite.Length > max)
					{
						// Shrinks the text in proportion to the overflow: size 0.3, maxSize 10 and
						// a 15-character entry give 0.3 * 10 / 15 = 0.2.
						valueText.characterSize = originalCharacterSize * max / toWrite.Length;
					}
					else
						valueText.characterSize = originalCharacterSize;
				}
			
			valueText.text = toWrite;
			
			TextOutline.UpdateOutlines(valueText);
			
			SetValue();
		}
	}
}
