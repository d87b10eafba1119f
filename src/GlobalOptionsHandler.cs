/*
 * Runs an options screen whose selectors sit side by side under a pivot, with one selector active
 * at a time. SelectLeft and SelectRight change the index with wrap-around and start an animated
 * slide through MoveToSelector. Update eases the pivot over the timer and then makes the target
 * selector current. While sliding or loading, the directional inputs and Confirm are ignored.
 * Cancel resets every option and goes back to the options menu.
 */
using UnityEngine;

namespace Splash {
	public class GlobalOptionsHandler : MenuParent
	{
		public int index;
		[SerializeField] OptionsSelector[] options;
		[SerializeField] MenuParent optionsMenu;
		[SerializeField] Transform pivot;
		bool transitioning;
		float deltaDist;
		Vector3 pivotOriginPos;
		[SerializeField] OptionsSelector currentSelector;
		OptionsSelector toSelector;
		Chronometer transitionTimer = new Chronometer(-1, 0.5f);
		MenuManager.TransitionDir transitionDir = MenuManager.TransitionDir.RIGHT;

		protected override void Start()
		{
			base.Start();
		}

		protected override void Update()
		{
			base.Update();
			// Hides the loading widget every frame that nothing is loading, even while this menu
			// is inactive.
			if(!GlobalConfig.Instance.loading) {
				Singleton<LoadingWidget>.Instance.DisableLoading();
			}
			if(isActive && !GlobalConfig.Instance.loading) {
				// The end is checked before the timer advances, so the selector swap happens on
				// the frame after the timer reports Over.
				if(transitioning && transitionTimer.Over()) {
					transitioning = false;
					currentSelector = toSelector;
				}
				if(transitioning) {
					transitionTimer.Update(Time.deltaTime);
					// This works out to (cos(π·time/period)+1)/2 · deltaDist: the full deltaDist
					// when time is 0 and 0 when time equals period, with a smooth ease between.
					float pivotMove = ((Mathf.Sin((2.0f * Mathf.PI) / (2f * transitionTimer.period) * (transitionTimer.period / 2f + transitionTimer.time)) + 1f) / 2f) * deltaDist;
					pivot.localPosition = pivotOriginPos - MenuManager.directions[(int)transitionDir] * pivotMove;
				}
			}
		}

		protected override void Confirm()
		{
			if(!menuManager.transitioning && !transitioning && !GlobalConfig.Instance.loading) {
				currentSelector.Confirm();
				menuManager.SetTopText(TopText.TopTextContent.OPTIONS);
			}
		}

		public void ResetOptions()
		{
			foreach (OptionsSelector selector in options) {
				foreach (OptionItem option in selector.options) {
					option.Init();
				}
			}
		}

		protected override void Cancel()
		{
			if(!GlobalConfig.Instance.loading) {
				ResetOptions();
				currentSelector.isActive = false;
				menuManager.MoveToMenu(optionsMenu, MenuManager.TransitionDir.UP, TopText.TopTextContent.NONE);
			}
		}

		protected override void MenuButton() {}

		protected override void MoveDown()
		{
			if(!menuManager.transitioning && !transitioning && !GlobalConfig.Instance.loading) {
				currentSelector.MoveDown();
			}
		}

		protected override void MoveLeft()
		{
			if(!menuManager.transitioning && !transitioning && !GlobalConfig.Instance.loading) {
				currentSelector.MoveLeft();
			}
		}

		protected override void MoveRight()
		{
			if(!menuManager.transitioning && !transitioning && !GlobalConfig.Instance.loading) {
				currentSelector.MoveRight();
			}
		}

		protected override void MoveUp()
		{
			if(!menuManager.transitioning && !transitioning && !GlobalConfig.Instance.loading) {
				currentSelector.MoveUp();
			}
		}

		/// <summary>
		/// Wrapping from the first selector to the last slides RIGHT, the opposite of a normal left
		/// step; with 3 options, index 0 goes to 2.
		/// </summary>
		protected override void SelectLeft()
		{
			if(!transitioning && !GlobalConfig.Instance.loading) {
				if(index == 0) {
					index = options.Length - 1;
					MoveToSelector(options[index].transform, MenuManager.TransitionDir.RIGHT);
				} else {
					index--;
					MoveToSelector(options[index].transform, MenuManager.TransitionDir.LEFT);
				}
			}
		}

		/// <summary>
		/// Wrapping from the last selector back to the first slides LEFT; with 3 options, index 2
		/// goes to 0.
		/// </summary>
		protected override void SelectRight()
		{
			if(!transitioning && !GlobalConfig.Instance.loading) {
				if(index == options.Length - 1) {
					index = 0;
					MoveToSelector(options[index].transform, MenuManager.TransitionDir.LEFT);
				} else {
					index++;
					MoveToSelector(options[index].transform, MenuManager.TransitionDir.RIGHT);
				}
			}
		}

		/// <summary>
		/// Places the pivot at the negated X offset of the chosen selector from the first one, so
		/// an option 10 units to the right gives a pivot at (-10, 0, 0). Y and Z are zeroed by the
		/// second assignment.
		/// </summary>
		public void SetOptionIndex(OptionsEntry index)
		{
			pivot.localPosition = options[(int)index].transform.position - options[0].transform.position;
			pivot.localPosition = new Vector3(-pivot.localPosition.x, 0f, 0f);
			Debug.Log("Pivot position:" + pivot.position);
			currentSelector = options[(int)index];
			currentSelector.isActive = true;
		}

		/// <summary>
		/// The start position, the direction and the X distance are captured now and used by Update
		/// for the whole slide. Both selectors' isActive flags change immediately, even though
		/// currentSelector is replaced only when the slide ends.
		/// </summary>
		public void MoveToSelector(Transform toSelectorObject, MenuManager.TransitionDir dir)
		{
			if(transitioning && !GlobalConfig.Instance.loading) {
				return;
			}
			pivotOriginPos = pivot.localPosition;
			transitionDir = dir;
			deltaDist = Mathf.Abs(toSelectorObject.position.x - currentSelector.transform.position.x);
			transitioning = true;
			transitionTimer.Reset();
			currentSelector.isActive = false;
			toSelector = toSelectorObject.GetComponent<OptionsSelector>();
			toSelector.isActive = true;
		}
	}
}
