/*
 * Builds a one-entry menu page for the rumble setting and keeps its on state, marker and tooltip
 * text in step with Options.currentOptions.rumble. ActivateOptions shows the stored value, and
 * PressLink flips it and refreshes both the tooltip and the on state.
 */
using UnityEngine;

public class OptionsGameplay : MenuOptions {

    public GameObject Gameplay1;
    public GameObject Gameplay2;
    public GameObject Gameplay3;

    public override void InstantiateOptions()
	{
        base.InstantiateOptions();

        InstantiateHeadline("Gameplay", 0);
        SpawnGameplayOptions(0);

        rowPosition.Add(0);
    }

    public override void ActivateOptions()
    {
        base.ActivateOptions();
        // fast is true here so the stored state shows when the page opens; the press path below
        // passes false.
        SetOptionEnable(0, 0, Options.currentOptions.rumble, true);
        // The tooltip reads as the localized Rumble label followed by s_On or s_Off.
        UpdateToopTipString(optionList[0][0].tooltipObj, LanguageManager.languageManager.GetToolTip("Rumble") + " " + (Options.currentOptions.rumble ? s_On : s_Off));
    }
  
    public override void PressLink()
    {
        if (currentOption == 0)
        {
            // Flips the stored flag, then updates the tooltip and the option state from the new
            // value.
            Options.currentOptions.rumble = !Options.currentOptions.rumble;
            UpdateToopTipString(optionList[0][0].tooltipObj, LanguageManager.languageManager.GetToolTip("Rumble") + " " + (Options.currentOptions.rumble ? s_On : s_Off));
            SetOptionEnable(currentOptionList, currentOption, Options.currentOptions.rumble, false);
        }
    }

    void SpawnGameplayOptions(float yPos)
    {
        System.Collections.Generic.List<OptionEntry> newRow = new System.Collections.Generic.List<OptionEntry>();
        OptionEntry newEntry = new OptionEntry();
        newEntry.optionObj = Gameplay1;
        SetLayerRecursively(newEntry.optionObj, 28);

        newEntry.tooltipObj = CreateTooptip("Rumble");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Gameplay1.transform.localPosition + new Vector3(0, 3.25f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.55f;
        newEntry.highlighScaleY = 1.3f;

        // The option object's second child becomes enabledObj, so the object needs at least two
        // children.
        newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;

        newRow.Add(newEntry);

        optionList.Add(newRow);
    }
}
