/*
 * Main menu navigation driven by pads and keyboard together. Confirm opens the character menu, the
 * options or quits, depending on the highlighted child. Cancel returns to the title screen. The
 * stick moves a highlight through the children, one step per push, and shifts each entry against
 * its "shadow" child.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Splash
{
	public class MainMenu : MonoBehaviour
	{
		private int index;
		
		public Sprite menuOptions;
		public Sprite menuOptionsSelected;
		
		private bool changeDown = false;
		
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			bool confirm = SplashInputManager.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CONFIRM, SplashInputManager.ButtonStatus.WAS_PRESSED);
			bool cancel = SplashInputManager.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.CANCEL, SplashInputManager.ButtonStatus.WAS_PRESSED);
			
			confirm = (confirm || Input.GetButtonDown("KMJump"));
			cancel = (cancel || Input.GetButtonDown("KMCancel"));

			if(confirm)
			{
				// Index 0 opens CharMenu, 1 opens Options and 2 quits; the sound plays before the
				// scene load.
				if(index == 0)
				{
					SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM, SoundManager.PlayerPitch.NONE);
					
					SceneManager.LoadScene("CharMenu");
				}
				else if(index == 1)
				{
					SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM, SoundManager.PlayerPitch.NONE);
					
					SceneManager.LoadScene("Options");
				}
				else if(index == 2)
				{
					Application.Quit();
				}
			}
			
			if(cancel)
			{
				// The cancel sound plays before the title screen loads.
				SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CANCEL, SoundManager.PlayerPitch.NONE);
				
				SceneManager.LoadScene("TitleScreen");
				// Destroys this menu object, and the return skips the navigation code below for
				// this frame.
				Destroy(this.gameObject);
				return;
			}
			
			// The stick is read only after cancel has been handled, so a frame that leaves the
			// menu never moves the highlight.
			float yAxis = SplashInputManager.Instance.GetStick(PlayerNumber.ALL, SplashInputManager.StickType.MOVE).y;
			
			yAxis += Input.GetAxis("KMVertical");
			
			//UP
			if(!changeDown && yAxis < -0.3f)
			{
				// Negative stick values go to the next child and wrap to 0; changeDown blocks
				// further steps until the stick is released.
				transform.GetChild(index).GetComponent<SpriteRenderer>().sprite = menuOptions;
				// The item is placed relative to its "shadow" child before the shadow's local
				// offset is reset, so the shadow keeps its world position while the item shifts by
				// 0.1 deselected or 0.2 selected.
				transform.GetChild(index).position = transform.GetChild(index).Find("shadow").transform.position - new Vector3(0.1f, -0.1f, 0f);
				transform.GetChild(index).Find("shadow").transform.localPosition = new Vector3(0.1f, -0.1f, 0f);
				
				index++;
				
				if(index >= transform.childCount)
				{
					index = 0;
				}
				
				transform.GetChild(index).GetComponent<SpriteRenderer>().sprite = menuOptionsSelected;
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
					// Stepping back from the first child wraps to the last one.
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
				// Navigation resumes only once the stick is back within ±0.1.
				changeDown = false;
			}
		}
	}
}
