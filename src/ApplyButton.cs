/*
 * Menu entry that commits the linked OptionsSelector's settings: ApplySettings calls SetValue on
 * every option, then Init on every option; Select and UnSelect mirror the highlight in isSelected.
 */
using UnityEngine;

namespace Splash
{
    public class ApplyButton : MenuEntry
    {
        [SerializeField]
        private OptionsSelector optionSelector;
        public bool isSelected = false;

        public override void UnSelect(bool move = true)
        {
            base.UnSelect(move);
            isSelected = false;
        }

        public override void Select(bool move = true)
        {
            base.Select(move);
            isSelected = true;
        }

        public void ApplySettings()
        {
            foreach (OptionItem option in optionSelector.options)
            {
                option.SetValue();
            }

            // Separate pass, so every Init runs after all options have written their values.
            foreach (OptionItem option in optionSelector.options)
            {
                option.Init();
            }
        }
    }
}
