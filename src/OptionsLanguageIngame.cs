/*
 * Builds the same two-row, six-language picker as OptionsLanguage and writes the chosen language
 * to Options.currentOptions.language. A press on row 0 or row 1 stores the language, redraws the
 * icon states, then restarts to the main menu. Unlike OptionsLanguage, the restart happens only
 * inside those two branches. InstantiateOptions must run before ActivateOptions, because the icons
 * are marked through the rows it builds.
 */
using UnityEngine;

public class OptionsLanguageIngame : MenuOptions {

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

        // One rowPosition entry per row; SpawnAudioOptions adds two rows to optionList.
        rowPosition.Add(0);
        rowPosition.Add(0);
    }

    public override void ActivateOptions()
    {
        base.ActivateOptions();
        // fast is true when the page opens; presses redraw with false.
        UpdateLanguageIcons(true);
    }

    void UpdateLanguageIcons(bool fast)
    {
        // csl becomes 1 at l = 3, so languages 0 to 2 map to row 0 and 3 to 5 map to row 1, with l
        // % 3 as the column. For example, language 5 lands at row 1, column 2.
        int csl = 0;
        for (int l = 0; l < 6; l++)
        {
            if(l == 3)
                csl++;

            // Only the entry that matches the stored language is passed false; the other five get
            // true.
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
            // Row 0 columns map straight to language values 0 to 2.
            Options.currentOptions.language = (GameManager.Language)currentOption;
            // The icon state is refreshed with fast set to false before the restart.
            UpdateLanguageIcons(false);
            //rebuild menu
            GameManager.gameManager.RestartToMain(false);
        }
        else if(currentOptionList == 1)
        {
            // Row 1 columns map to language values 3 to 5, so column 0 here gives 3.
            Options.currentOptions.language = (GameManager.Language)(3 + currentOption);
            UpdateLanguageIcons(false);
            //rebuild menu
            GameManager.gameManager.RestartToMain(false);
        }
    }

    void ChangeAudioVolume(int audio, float newVolume)
    {
        if (audio == 0)
        {
            
        }
    }

    //Slider Graphics
    void SetAudioGraphics(Transform audio, float volume)
    {
        for (int i = 0; i < 9; i++)
        {
            if (i < volume * 9)
            {
                audio.GetChild(i).GetComponent<Renderer>().material.color = audioActive;
            }
            else
            {
                audio.GetChild(i).GetComponent<Renderer>().material.color = audioInActive;
            }


        }
    }

    void SpawnAudioOptions(float yPos)
    {
        System.Collections.Generic.List<OptionEntry> newRow = new System.Collections.Generic.List<OptionEntry>();   

        newRow = new System.Collections.Generic.List<OptionEntry>();
        OptionEntry newEntry = new OptionEntry();
        // Entries are built in language order, so each row and column lines up with the casts in
        // PressLink.
        newEntry.optionObj = Language1;

        SetLayerRecursively(newEntry.optionObj, 28);

        newEntry.tooltipObj = CreateTooptip("English");
        // Parenting comes first so that the localPosition below is taken in menuLinksAnchor space:
        // 3 units above the language object and -10 on z.
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Language1.transform.localPosition + new Vector3(0, 3f, -10f);
        // Zero scale keeps the tooltip invisible at first.
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.1f;
        // Each language object needs at least two children; the second one is used as enabledObj.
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
        
        // The first row is complete with languages 0 to 2.
        optionList.Add(newRow);


        // A new list begins row 1. Without it, row 1 would be added to the same list already
        // stored as row 0.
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
        
        // The second row holds languages 3 to 5, matching the 3 + currentOption cast.
        optionList.Add(newRow);
    }
}
