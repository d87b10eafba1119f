/*
 * Handles the options screen menu from pads and keyboard together. The stick moves a highlight
 * through the child entries, with one step per push. Cancel always returns to the main menu, and
 * confirm does so only on the fourth entry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Splash
{
	public class GlobalOptions : MonoBehaviour
	{
		private OptionLink[] links;
		private int index;
		
		public Sprite menuOptions;
		public Sprite menuOptionsSelected;
		
		private bool changeDown = false;
		
		// Use this for initialization
		void Start ()
		{
			links = new OptionLink[transform.childCount];
			
			for(int i = 0; i < transform.childCount; i++)
			{
				links[i] = transform.GetChild(i).GetComponent<OptionLink>();
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			bool confirm = SplashInputManager.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED);
			bool cancel = SplashInputManager.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED);
			float yAxis = SplashInputManager.Instance.GetStick(PlayerNumber.ALL, SplashInputManager.StickType.MOVE).y;

			// Keyboard input is added to the pad input, so either device drives the same
			// navigation.
			yAxis += Input.GetAxis("KMVertical");
			confirm = (confirm || Input.GetButtonDown("KMJump"));
			cancel = (cancel || Input.GetButtonDown("KMCancel"));

			if(confirm)
			{
				// Only the entry at index 3 reacts to confirm.
				if(index == 3)
					SceneManager.LoadScene("MainMenu");
			}
			
			if(cancel)
			{
				SceneManager.LoadScene("MainMenu");
			}
			
			//UP
			if(!changeDown && yAxis < -0.3f)
			{
				// Negative stick values move to the next child, wrapping to 0 after the last one.
				// changeDown stops further steps until the stick is released.
				transform.GetChild(index).GetComponent<SpriteRenderer>().sprite = menuOptions;
				// The item is placed relative to its "shadow" child, and then the shadow's local
				// offset is reset. With unit scale the shadow stays still while the item slides: a
				// shadow at (5,0) leaves the deselected item at (4.9,0.1).
				transform.GetChild(index).position = transform.GetChild(index).Find("shadow").transform.position - new Vector3(0.1f, -0.1f, 0f);
				transform.GetChild(index).Find("shadow").transform.localPosition = new Vector3(0.1f, -0.1f, 0f);
				
				index++;
				
				if(index >= transform.childCount)
				{
					index = 0;
				}
				
				transform.GetChild(index).GetComponent<SpriteRenderer>().sprite = menuOptionsSelected;
				// A selected item is offset by 0.2 instead: with the shadow at (5,0) it moves to
				// (4.8,0.2), and the shadow's local position (0.2,-0.2) puts it back at (5,0).
				transform.GetChild(index).position = transform.GetChild(index).Find("shadow").transform.position - new Vector3(0.2f, -0.2f, 0f);
				transform.GetChild(index).Find("shadow").transform.localPosition = new Vector3(0.2f, -0.2f, 0f);
				
				changeDown = true;
			}
			//DOWN
			else if(!changeDown && yAxis > 0.3f)
			{	
				transform.GetChild(index).GetComponent<SpriteRenderer>().sprite = menuOptions;
				transform.GetChild(index).position = transform.GetChild(index).Find("shadow").transform.position - new Vector3(0.1f, -0.1f, 0f);
				transform.GetChild(index).Find("shadow").transform.localPosition = new Vector3(0.1f, -0.1f, 0f);
				
				index--;
				
				if(index < 0)
				{
					// Positive stick values step back, wrapping from the first child to the last
					// one.
					index = transform.childCount - 1;
				}
				
				transform.GetChild(index).GetComponent<SpriteRenderer>().sprite = menuOptionsSelected;
				transform.GetChild(index).position = transform.GetChild(index).Find("shadow").transform.position - new Vector3(0.2f, -0.2f, 0f);
				transform.GetChild(index).Find("shadow").transform.localPosition = new Vector3(0.2f, -0.2f, 0f);
				
				changeDown = true;
			}
			//BACK TO IDLE
			else if(changeDown && yAxis > -0.1f && yAxis < 0.1f)
			{
				// The stick must come back within ±0.1 before another step is allowed, so holding
				// it moves only once.
				changeDown = false;
			}
		}
	}
}
