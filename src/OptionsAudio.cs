/*
 * Builds and drives a menu page with three volume sliders, for music, sound effects and dialog.
 * InstantiateOptions collects the three slider transforms into audios and builds one row of three
 * entries in optionList. ActivateOptions then colors each slider from the stored volumes, so it
 * depends on InstantiateOptions having run first. PressLink raises the selected volume by one
 * ninth, wraps it back to zero past full, and recolors that slider's nine bars.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionsAudio : MenuOptions {

    public Color audioActive;
    public Color audioInActive;
    public GameObject Audio1;       //Sliders
    public GameObject Audio2;
    public GameObject Audio3;
    public GameObject Language1;
    public GameObject Language2;
    public GameObject Language3;
    public GameObject Language4;
    public GameObject Language5;
    public GameObject Language6;

    /// <summary>
    /// Holds the slider transforms in the order Music, SoundFX, Dialog, which matches the column
    /// index that PressLink reads from currentOption.
    /// </summary>
    private System.Collections.Generic.List<Transform> audios = new System.Collections.Generic.List<Transform>();

    public override void InstantiateOptions()
	{
        base.InstantiateOptions();

        // The add order must match the entry order in SpawnAudioOptions, because PressLink uses
        // currentOption to index both this list and the row.
        audios.Add(Audio1.transform);
        audios.Add(Audio2.transform);
        audios.Add(Audio3.transform);

        InstantiateHeadline("Audio", 0);
        SpawnAudioOptions(0);

        // One rowPosition entry for the single row that SpawnAudioOptions adds to optionList.
        rowPosition.Add(0);
    }

    public override void ActivateOptions()
    {
        base.ActivateOptions();
        // Each slider's bars show the stored volume when the page opens; indexes 0 to 2 are Music,
        // SoundFX and Dialog, in the order added above.
        SetAudioGraphics(audios[0], Options.currentOptions.sound_Music);
        SetAudioGraphics(audios[1], Options.currentOptions.sound_Effects);
        SetAudioGraphics(audios[2], Options.currentOptions.sound_Dialog);
    }

    void UpdateLanguageIcons(bool fast)
    {
        int csl = 0;
        for (int l = 0; l < 6; l++)
        {
            if(l == 3)
                csl++;

            if ((int)Options.currentOptions.language == l)
            {
                SetOptionEnable(1 + csl, l % 3, false, fast);
            }
            else
            {
                SetOptionEnable(1 + csl, l % 3, true, fast);
            }
        }
    }
  
    public override void PressLink()
    {
        // All three sliders sit in row 0, so presses on any other row do nothing here.
        if (currentOptionList == 0)
        {
            // The slider sound plays before the value changes, for any of the three options.
            MenuManager.menuManager.s_Slider.PlaySound();
            if (this.currentOption == 0) //Music
            {
                // Each press adds one ninth. Starting at 0, nine presses give 0.99999 and the
                // tenth gives about 1.111, which passes 1.05 and wraps to 0, so there are ten
                // levels in all.
                Options.currentOptions.sound_Music += 0.11111f;
                if ((double)Options.currentOptions.sound_Music > 1.05000001192093)
                    Options.currentOptions.sound_Music = 0;
                // The (bool) cast uses Unity's object check, so the update is skipped when there
                // is no music manager. Music is the only channel here that pushes the new volume
                // to a running component.
                if((bool)GameManager.gameManager.musicManager)
                    GameManager.gameManager.musicManager.UpdateMusicVolume();
                SetAudioGraphics(audios[currentOption], Options.currentOptions.sound_Music);
            }
            else if (currentOption == 1) //SoundFX
            {
                // Same one-ninth step and wrap as music; the new value is only stored and redrawn.
                Options.currentOptions.sound_Effects += 0.11111f;
                if ((double)Options.currentOptions.sound_Effects > 1.05000001192093)
                    Options.currentOptions.sound_Effects = 0;
                SetAudioGraphics(audios[currentOption], Options.currentOptions.sound_Effects);
            }
            else if (currentOption == 2) //Dialog
            {
                Options.currentOptions.sound_Dialog += 0.11111f;
                if ((double)Options.currentOptions.sound_Dialog > 1.05000001192093)
                    Options.currentOptions.sound_Dialog = 0;
                SetAudioGraphics(audios[currentOption], Options.currentOptions.sound_Dialog);
            }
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
        // Each slider needs at least nine children, one per bar. A bar lights when its index is
        // below volume * 9. At 0.33333 the limit is 2.99997, so bars 0 to 2 light; at 0.99999 it
        // is 8.99991, so all nine light; at 0 none do.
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
        // Builds the single row of three slider entries; the order of the entries here is the
        // column order that currentOption refers to.
        List<OptionEntry> newRow = new List<OptionEntry>();
        OptionEntry newEntry = new OptionEntry();
        newEntry.optionObj = Audio1;

        // Puts the slider and all of its children on layer 28.
        SetLayerRecursively(newEntry.optionObj, 28);

        newEntry.tooltipObj = CreateTooptip("Music Volume");
        // The tooltip is parented first so that the localPosition set next is in menuLinksAnchor's
        // space: 5 units above the slider and -10 on z.
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Audio1.transform.localPosition + new Vector3(0, 5f, -10f);
        // Tooltips start at zero scale, so they are not visible at first.
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        // Highlight sizing for this entry: wider than tall, with a Y offset of 1.5.
        newEntry.highlighScaleX = 1.8f;
        newEntry.highlighScaleY = 1.2f;
        newEntry.highlightYoffset = 1.5f;

        // The label is placed 3 units below its slider.
        SpawnSubHeadline("Music", newEntry.optionObj.transform.localPosition - new Vector3(0, 3, 0));

        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = Audio2;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip("SoundFX Volume");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Audio2.transform.localPosition + new Vector3(0, 5f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.8f;
        newEntry.highlighScaleY = 1.2f;
        newEntry.highlightYoffset = 1.5f;

        SpawnSubHeadline("SoundFX", newEntry.optionObj.transform.localPosition - new Vector3(0, 3, 0));

        newRow.Add(newEntry);

        newEntry = new OptionEntry();
        newEntry.optionObj = Audio3;

        SetLayerRecursively(newEntry.optionObj, 28);
        
        newEntry.tooltipObj = CreateTooptip("Dialog Volume");
        newEntry.tooltipObj.transform.parent = menuLinksAnchor;
        newEntry.tooltipObj.transform.localPosition = Audio3.transform.localPosition + new Vector3(0, 5f, -10f);
        newEntry.tooltipObj.transform.localScale = Vector3.zero;
        newEntry.highlighScaleX = 1.8f;
        newEntry.highlighScaleY = 1.2f;
        newEntry.highlightYoffset = 1.5f;

        SpawnSubHeadline("Dialog", newEntry.optionObj.transform.localPosition - new Vector3(0, 3, 0));

        newRow.Add(newEntry);

        // The row is added to optionList only after all three entries are in it.
        optionList.Add(newRow);
    }
}
