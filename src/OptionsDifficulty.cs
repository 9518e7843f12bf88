/*
 * Builds a menu page of three difficulty choices as a single row in optionList, each choice with a
 * localized tooltip. InstantiateOptions builds that row and adds one rowPosition entry for it.
 * Unlike the audio, gameplay and language pages, it spawns no headline.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionsDifficulty : MenuOptions {

	public Color audioActive;
    public Color audioInActive;
    public GameObject d1;
    public GameObject d2;
    public GameObject d3;

    private System.Collections.Generic.List<Transform> audios = new System.Collections.Generic.List<Transform>();

    public override void InstantiateOptions()
	{
        base.InstantiateOptions();

        SpawnAudioOptions(0);

        rowPosition.Add(0);
    }

    public override void ActivateOptions()
    {
        base.ActivateOptions();
        UpdateLanguageIcons(true);
    }

    void UpdateLanguageIcons(bool fast)
    {
    }
  
    public override void PressLink()
    {
        if (currentOptionList == 0)
        {
            
        }
    }

    void SpawnAudioOptions(float yPos)
    {
        List<OptionEntry> newRow = new List<OptionEntry>();   

        newRow = new List<OptionEntry>();
        OptionEntry newEntry = new OptionEntry();
        newEntry.optionObj = d1;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        // The tooltip text is read from LanguageManager's current strings when the page is built,
        // so it reflects the language active at that moment.
        newEntry.tooltipObj = CreateTooptip(LanguageManager.languageManager.l.d_1);
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        // Difficulty tooltips sit 4 units above their object and -10 on z, in menuLinksAnchor
        // space, because the tooltip is parented before it is positioned.
        newEntry.tooltipObj.transform.localPosition = d1.transform.localPosition + new Vector3(0, 4f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        // Square 1.5 highlight; no Y offset is set for these entries.
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.5f;
        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = d2;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip(LanguageManager.languageManager.l.d_2);
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = d2.transform.localPosition + new Vector3(0, 4f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.5f;
        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = d3;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip(LanguageManager.languageManager.l.d_3);
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = d3.transform.localPosition + new Vector3(0, 4f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.5f;
        newEntry.highlighScaleY = 1.5f;
        newRow.Add(newEntry);

        // Within this one row, currentOption 0, 1 and 2 correspond to d1, d2 and d3.
        optionList.Add(newRow);
    }

}
