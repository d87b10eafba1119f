/*
 * Runs a vertical list of game-option items that can be driven by keys or by the mouse. Start
 * collects one GameOptionItem per child, in child order. Up and down move the selected index with
 * wrap-around, while left and right are passed on to the selected item. Cancel returns to
 * character select, setting the top text and sounds from the versus mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash {
	public class GameOptionsHandler : MenuParent {
		#region Attributes

		int index;
		[SerializeField] CharaSelectHandler charaSelectHandler;
		public MenuDataManager gameData;
		List<GameOptionItem> items;

		[SerializeField] MouseCursor mouseCursor;

		#endregion

		#region Methods

		protected override void Start()
		{
			items = new List<GameOptionItem>();
			foreach (Transform child in transform) {
				// The list order follows the child order, so items[i] and transform.GetChild(i)
				// refer to the same entry.
				items.Add(child.GetComponent<GameOptionItem>());
			}
			gameData = GameObject.Find("GameData").GetComponent<MenuDataManager>();
			base.Start();
		}

		public void Init() {
			foreach (Transform child in transform) {
				child.GetComponent<GameOptionItem>().Init();
			}
		}

		protected override void Update() {
			base.Update();

			if(isActive && mouseCursor != null) {
				// The cursor is shown only after the mouse moves, and Cancel hides it again.
				if (SplashInputManager.Instance.DidMouseMove() && !mouseCursor.gameObject.activeSelf)
				{
					mouseCursor.gameObject.SetActive(true);
				}
				if (mouseCursor.gameObject.activeSelf)
				{
					mouseCursor.transform.position = SplashInputManager.Instance.GetMousePos();

					for (int i = 0; i < items.Count; i++)
					{
						MenuEntry item = items[i];
						// Selects the first item under the cursor that is not already selected,
						// then stops; hovering over the current item changes nothing.
						if (item.Contains(mouseCursor.point) && i != index)
						{
							items[index].UnSelect(false);
							items[i].Select(false);
							index = i;
							break;
						}
					}
				}
			}
		}

		protected override void Confirm() {}

		protected override void Cancel()
		{
			// Character select is re-initialised even during a menu transition; only the sounds
			// are skipped then.
			charaSelectHandler.Init();
			if(!menuManager.transitioning) {
				SoundManager.Instance.PlaySound(SoundManager.GUISound.CONFIRM, SoundManager.PlayerPitch.NONE);
				switch (charaSelectHandler.menuDataManager.gameData.versusMode) {
				case VersusMode.Versus:
					SoundManager.Instance.PlaySound(SoundManager.GUISound.VERSUS, SoundManager.PlayerPitch.NONE);
					break;
				case VersusMode.TeamVersus:
				case VersusMode.UnlinkTeamVersus:
					SoundManager.Instance.PlaySound(SoundManager.GUISound.TEAMVERSUS, SoundManager.PlayerPitch.NONE);
					break;
				default:
					break;
				}
			}
			TopText.TopTextContent topText = TopText.TopTextContent.NONE;
			if (mouseCursor != null) {
				mouseCursor.gameObject.SetActive(false);
			}
			// Versus maps to VERSUS, and both team modes map to TEAMVERSUS; any other mode keeps
			// NONE.
			switch(charaSelectHandler.menuDataManager.gameData.versusMode) {
			case VersusMode.Versus:
				topText = TopText.TopTextContent.VERSUS;
				break;
			case VersusMode.TeamVersus:
			case VersusMode.UnlinkTeamVersus:
				topText = TopText.TopTextContent.TEAMVERSUS;
				break;
			default:
				break;
			}
			menuManager.MoveToMenu(charaSelectHandler, MenuManager.TransitionDir.UP, topText);
		}

		protected override void MenuButton() {}

		/// <summary>
		/// Wraps past the last child back to 0; with 4 children, index 3 becomes 0.
		/// </summary>
		protected override void MoveDown() {
			items[index].UnSelect(false);
			index++;
			if(index >= transform.childCount) {
				index = 0;
			}
			items[index].Select(false);
		}

		/// <summary>
		/// Wraps below 0 to the last child; with 4 children, index 0 becomes 3.
		/// </summary>
		protected override void MoveUp() {
			items[index].UnSelect(false);
			index--;
			if(index < 0) {
				index = transform.childCount - 1;
			}
			items[index].Select(false);
		}

		protected override void MoveLeft() {
			transform.GetChild(index).GetComponent<GameOptionItem>().MoveLeft();
		}

		protected override void MoveRight() {
			transform.GetChild(index).GetComponent<GameOptionItem>().MoveRight();
		}

		#endregion
	}
}
