/*
 * Builds the language selection page as two rows of three choices and writes the pick into
 * Options.currentOptions.language. Row 0 maps columns 0 to 2 to language values 0 to 2, and row 1
 * maps them to 3 to 5. UpdateLanguageIcons walks the same mapping back to mark each icon. After a
 * press the game restarts to the main menu through RestartToMain(false).
 */
using UnityEngine;

public class OptionsLanguage : MenuOptions {

	public Color audioActive;
    public Color audioInActive;
    public GameObject Language1;
    public GameObject Language2;
    public GameObject Language3;
    public GameObject Language4;
    public GameObject Language5;
    public GameObject Language6;

    private System.Collections.Generic.List<Transform> audios = new System.Collections.Generic.List<Transform>();

    public override void InstantiateOptions()
	{
        base.InstantiateOptions();

        InstantiateHeadline("Language", 0);
        SpawnAudioOptions(0);

        // Two rowPosition entries, one for each of the two rows built in SpawnAudioOptions.
        rowPosition.Add(0);
        rowPosition.Add(0);
    }

    public override void ActivateOptions()
    {
        base.ActivateOptions();
        // Icons are marked with fast set to true when the page opens; presses pass false.
        UpdateLanguageIcons(true);
    }

    void UpdateLanguageIcons(bool fast)
    {
        // csl is the row, 0 for languages 0 to 2 and 1 for 3 to 5, and l % 3 is the column. For
        // example, language 4 maps to row 1, column 1.
        int csl = 0;
        for (int l = 0; l < 6; l++)
        {
            if(l == 3)
                csl++;

            // The icon for the current language gets false and the other five get true, so the
            // chosen language is the one entry marked differently.
            if ((int)Options.currentOptions.language == l)
            {
                SetOptionEnable(0 + csl, l % 3, false, fast);
            }
            else
            {
                SetOptionEnable(0 + csl, l % 3, true, fast);
            }
        }
    }
  
    public override void PressLink()
    {
        if (currentOptionList == 0)
        {
            // Row 0: the column is the language value itself.
            Options.currentOptions.language = (GameManager.Language)currentOption;
            UpdateLanguageIcons(false);
        }
        else if(currentOptionList == 1)
        {
            // Row 1: three is added to the column, so column 2 gives language 5.
            Options.currentOptions.language = (GameManager.Language)(3 + currentOption);
            UpdateLanguageIcons(false);
        }
        // Runs after either branch, and also for a press on any other row.
        GameManager.gameManager.RestartToMain(false);
    }

    void SpawnAudioOptions(float yPos)
    {
        System.Collections.Generic.List<OptionEntry> newRow = new System.Collections.Generic.List<OptionEntry>();   

        newRow = new System.Collections.Generic.List<OptionEntry>();
        OptionEntry newEntry = new OptionEntry();
        newEntry.optionObj = Language1;

        SetLayerRecursively(newEntry.optionObj, 28);

        newEntry.tooltipObj = CreateTooptip("English");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        // The tooltip is parented before it is positioned, so the offset of 3 up and -10 on z
        // applies in menuLinksAnchor space.
        newEntry.tooltipObj.transform.localPosition = Language1.transform.localPosition + new Vector3(0, 3f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.1f;
        // Each language object's second child becomes its enabledObj, so every one of them needs
        // at least two children.
        newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;

        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = Language2;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip("Deutsche");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Language2.transform.localPosition + new Vector3(0, 3f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.1f;
        newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;

        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = Language3;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip("Français");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Language3.transform.localPosition + new Vector3(0, 3f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.1f;
        newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;

        newRow.Add(newEntry);
        
        // Row 0 holds languages 0 to 2 in column order; that order must match the casts in
        // PressLink.
        optionList.Add(newRow);


        // A fresh list starts row 1, so the first row's entries stay in row 0.
        newRow = new System.Collections.Generic.List<OptionEntry>();
        newEntry = new OptionEntry();
        newEntry.optionObj = Language4;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip("Español");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Language4.transform.localPosition + new Vector3(0, 3f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.1f;
        newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;

        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = Language5;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip("Russkiy");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Language5.transform.localPosition + new Vector3(0, 3f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.1f;
        newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;

        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = Language6;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip("Dansk");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Language6.transform.localPosition + new Vector3(0, 3f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.1f;
        newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;
        newRow.Add(newEntry);
        
        // Row 1 holds languages 3 to 5; PressLink adds 3 to the column for this row.
        optionList.Add(newRow);
    }
}
