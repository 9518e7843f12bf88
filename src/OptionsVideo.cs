/*
 * Builds and runs the video options page: a quality picker, a resolution picker, fullscreen and
 * window toggles, and zoom buttons, laid out as three rows of two entries in optionList.
 * InstantiateOptions must run first, because it fills the resolution and quality lists and spawns
 * one prefab entry per choice under a hidden parent. Opening a picker sets inResolution or
 * inQuality, and that sends direction, scroll, mouse and back input to the list instead of the
 * menu. The list slides so the highlighted entry sits on the option itself. Closing a list with a
 * press applies the choice, and a new resolution then starts a countdown popup that restores the
 * old size unless the player keeps it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class OptionsVideo : MenuOptions
{
    public GameObject Video1;
    public GameObject Video2;
    public GameObject Video3;
    public GameObject Quality1;
    public GameObject Zoom1;
    public GameObject Zoom2;
    public GameObject ColorBlind;
    public GameObject resolutionPrefab;

    private tk2dTextMesh resolutionObj;
    private tk2dTextMesh qualityObj;
    
    /// <summary>
    /// True while the resolution list is open; the input handlers check this first and move the
    /// list instead of the menu.
    /// </summary>
    private bool inResolution;
    private bool inQuality;

    /// <summary>
    /// Holds resolutions in the same order as the spawned entries, so an entry's child index equals
    /// its index here.
    /// </summary>
    private List<Resolution> screenResolutions = new List<Resolution>();
    /// <summary>
    /// Tooltip keys for quality levels 0 to 2. The names list below holds the translated labels
    /// shown in the list and on the option.
    /// </summary>
    private List<String> qualitySettings = new List<string>();
    private List<String> qualitySettingsNames = new List<string>();
    private GameObject resolutionMenu;
    private GameObject qualityMenu;
    public GameObject resolutionFadeOut;
    public GameObject qualityFadeOut;
    /// <summary>
    /// The index highlighted while a list is open. It becomes the applied value in
    /// currentResolution or currentQualityLevel only when the list is closed with a press.
    /// </summary>
    private int currentResolutionIndex;
    private int currentQualityIndex;
    /// <summary>
    /// Index of the resolution in use, -1 until InstantiateOptions finds it. AreYouSure sets it
    /// back when a change is undone.
    /// </summary>
    private int currentResolution = -1;
    private int currentQualityLevel = -1;
    /// <summary>
    /// Rest positions of the two list parents. Every slide is worked out from these, moving the
    /// list down 2.5 units per index step.
    /// </summary>
    private Vector3 resolutionMenuPos;
    private Vector3 qualityMenuPos;

    /// <summary>
    /// Fills the lists and spawns the pickers. Each entry sits 2.5 units higher per index, so
    /// moving the parent down 2.5 times the index lines that entry up with the option. For example,
    /// at index 3 the parent is 7.5 below rest and the entry is 7.5 above it, level with Video3.
    /// </summary>
    public override void InstantiateOptions()
    {
        base.InstantiateOptions();
        InstantiateHeadline("Video", 0).transform.position += new Vector3(0, 0, 20);

        SpawnGameplayOptions(0);

        // One value for each of the three rows added by SpawnGameplayOptions.
        rowPosition.Add(0);
        rowPosition.Add(-4);
        rowPosition.Add(-8);

        // Child 2 of an option object holds its text mesh. The resolution and quality options show
        // the chosen value there while their list is closed.
        resolutionObj = Video3.transform.GetChild(2).GetComponent<tk2dTextMesh>();
        qualityObj = Quality1.transform.GetChild(2).GetComponent<tk2dTextMesh>();
        Resolution[] resolutions = Screen.resolutions;

        qualitySettings.Add("Low");
        qualitySettings.Add("Medium");
        qualitySettings.Add("High");

        qualitySettingsNames.Add(LanguageManager.languageManager.GetToolTip("Okay-ish"));
        qualitySettingsNames.Add(LanguageManager.languageManager.GetToolTip("Beautiful"));
        qualitySettingsNames.Add(LanguageManager.languageManager.GetToolTip("Fantastic"));

        // In the editor the first reported resolution is overwritten with 800x600 before the list
        // is built, so that entry reads 800x600.
        if(Application.isEditor)
        {
            resolutions[0].width = 800;
            resolutions[0].height = 600;
        }
        resolutionMenu = new GameObject();
        resolutionMenu.transform.position = Video3.transform.position - new Vector3(0, 0, 10);
        resolutionMenu.transform.parent = Video3.transform.parent;
        for (int i = 0; i < resolutions.Length; i++)
        {
            // Spawned 2.5 units higher per index. Local z is then set to 0, so every entry sits at
            // the parent's depth, 10 less in z than Video3.
            GameObject a = Instantiate(resolutionPrefab, Video3.transform.position + new Vector3(0, 2.5f * i, 5), Video3.transform.rotation) as GameObject;
            a.SetActive(true);
            a.transform.parent = resolutionMenu.transform;
            a.transform.localPosition = new Vector3(a.transform.localPosition.x, a.transform.localPosition.y, 0);
            a.transform.GetChild(2).GetComponent<tk2dTextMesh>().text = resolutions[i].width + "x" + resolutions[i].height;
            resolutionObj.Commit();
            screenResolutions.Add(resolutions[i]);
            // Marks the entry that matches the desktop resolution as both applied and highlighted.
            // If sizes repeat, the last match wins.
            if (Screen.currentResolution.width == resolutions[i].width)
            {
                if (Screen.currentResolution.height == resolutions[i].height)
                {
                    
                    currentResolutionIndex = i;
                    currentResolution = i;
                }
            }
           

        }
        resolutionMenu.SetActive(false);
        resolutionMenuPos = resolutionMenu.transform.position;

        qualityMenu = new GameObject();
        qualityMenu.transform.position = Quality1.transform.position - new Vector3(0, 0, 10);
        qualityMenu.transform.parent = Quality1.transform.parent;
        // There are always exactly three quality entries, matching the three names added above.
        // They reuse the resolution prefab.
        for (int i = 0; i < 3; i++)
        {
            GameObject a = Instantiate(resolutionPrefab, Quality1.transform.position + new Vector3(0, 2.5f * i, 5), Quality1.transform.rotation) as GameObject;
            a.SetActive(true);
            a.transform.parent = qualityMenu.transform;
            a.transform.localPosition = new Vector3(a.transform.localPosition.x, a.transform.localPosition.y, 0);
            a.transform.GetChild(2).GetComponent<tk2dTextMesh>().text = qualitySettingsNames[i];
            resolutionObj.Commit();
        }
        qualityMenu.SetActive(false);
        qualityMenuPos = qualityMenu.transform.position;


        // No entry matched the desktop size, so the last reported resolution is taken as current.
        if (currentResolution == -1)
        {
            currentResolution = screenResolutions.Count - 1;
        }

        // The saved quality level becomes the applied level. ActivateOptions also uses it as an
        // index into qualitySettingsNames, so it must be 0, 1 or 2.
        currentQualityLevel = Options.currentOptions.qualityLevel;
        
    }

    /// <summary>
    /// Besides the base work, stores the fullscreen flag under that PlayerPrefs key and applies the
    /// saved quality level, including its expensive changes.
    /// </summary>
    public override void ApplyChanges()
    {
        base.ApplyChanges();
        
        PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", Screen.fullScreen ? 1 : 0);
		QualitySettings.SetQualityLevel(Options.currentOptions.qualityLevel, true);
    }
    /// <summary>
    /// Runs each time the page opens and syncs the display to the real screen state. It needs
    /// InstantiateOptions to have filled the lists first.
    /// </summary>
    public override void ActivateOptions()
    {
        base.ActivateOptions();
        // The Fullscreen entry is enabled only while windowed, and the Window entry only while
        // fullscreen; PressLink uses the same pairing.
        SetOptionEnable(1, 0, !Screen.fullScreen);
        SetOptionEnable(1, 1, Screen.fullScreen);

        PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", Screen.fullScreen ? 1 : 0);
        Options.currentOptions.screenFull = Screen.fullScreen;
        

        // Looks up the current window size rather than the desktop size. If nothing matches, entry
        // 0 is shown; if several match, the last one.
        currentResolution = 0;
        for (int i = 0; i < screenResolutions.Count; i++)
        {
            if (Screen.width == screenResolutions[i].width)
            {
                if (Screen.height == screenResolutions[i].height)
                {
                    currentResolution = i;
                }
            }
        }

        resolutionObj.text = screenResolutions[currentResolution].width + "x" + screenResolutions[currentResolution].height;
        resolutionObj.Commit();
        
        currentResolutionIndex = currentResolution;
        // Places the closed lists ahead of time, so opening one shows the applied entry at the
        // option.
        resolutionMenu.transform.position = resolutionMenuPos + new Vector3(0, 2.5f * -currentResolutionIndex, 0);

        currentQualityIndex = currentQualityLevel;
        qualityMenu.transform.position = qualityMenuPos + new Vector3(0, 2.5f * -currentQualityIndex, 0);
        qualityObj.text = qualitySettingsNames[currentQualityIndex];
        qualityObj.Commit();

    }

    /// <summary>
    /// While a list is open, only controller 0 can move it, one step per call. A positive y lowers
    /// the index: from index 2, an up input gives 1, clamped between 0 and the last child. The
    /// tooltip shows the highlighted aspect ratio or quality name. The slide takes 0.2 seconds and
    /// ignores time scale, so it still plays when time scale is 0.
    /// </summary>
    public override void ChangeActiveLink(Vector2 dirVector, int controller)
    {
        if (inResolution)
        {
            
            if (controller != 0)
            {
                return;
            }

            currentResolutionIndex -= (int)dirVector.y;
            currentResolutionIndex = Mathf.Clamp(currentResolutionIndex, 0, resolutionMenu.transform.childCount - 1);
            UpdateToopTipString(optionList[0][1].tooltipObj, LanguageManager.languageManager.GetToolTip("Resolution") + " " + GetAspectRatio(screenResolutions[currentResolutionIndex]));
            LeanTween.move(resolutionMenu, resolutionMenuPos + new Vector3(0, 2.5f * -currentResolutionIndex, 0), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
            return;
        }
        if (inQuality)
        {
            if (controller != 0)
            {
                return;
            }

            currentQualityIndex -= (int)dirVector.y;
            currentQualityIndex = Mathf.Clamp(currentQualityIndex, 0, qualityMenu.transform.childCount - 1);
            UpdateToopTipString(optionList[0][0].tooltipObj, LanguageManager.languageManager.GetToolTip(qualitySettings[currentQualityIndex]) + " " + LanguageManager.languageManager.GetToolTip("Quality"));
            LeanTween.move(qualityMenu, qualityMenuPos + new Vector3(0, 2.5f * -currentQualityIndex, 0), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
            return;
        }
        base.ChangeActiveLink(dirVector, controller);
    }

    /// <summary>
    /// Sorts the width-to-height ratio into a label. 1920x1080 gives 1.78 and "16:9", 1680x1050
    /// gives 1.6 and "16:10", and any ratio below 1.5, such as 1024x768 at 1.33, gives "4:3".
    /// </summary>
    private string GetAspectRatio(Resolution res)
    {
        float a = (float)res.width / (float)res.height;
        if(a >= 1.7f)
        {
            return "16:9";
        }
        else if (a >= 1.5f)
        {
            return "16:10";
        }
        else
        {
            return "4:3";
        }
    }

    /// <summary>
    /// Opens the resolution list when set is true and closes it otherwise. Opening clears the
    /// option's label so only the list shows, and closing writes the highlighted size back to the
    /// label. Only a close with keepChanges, as from PressLink, applies a changed index. PressBack
    /// closes with keepChanges false and applies nothing.
    /// </summary>
    private void SetTheResolution(bool set, bool keepChanges = true)
    {
        if (set)
        {
            
            resolutionMenu.transform.position = resolutionMenuPos + new Vector3(0, 2.5f * -currentResolutionIndex, 0);
        }
        resolutionObj.text = set ? string.Empty : screenResolutions[currentResolutionIndex].width + "x" + screenResolutions[currentResolutionIndex].height;
        resolutionMenu.SetActive(set);
        resolutionFadeOut.SetActive(set);
        inResolution = set;

        UpdateToopTipString(optionList[0][1].tooltipObj, LanguageManager.languageManager.GetToolTip("Resolution") + " " + (set ? GetAspectRatio(screenResolutions[currentResolutionIndex]) : string.Empty));

        // Applies only when the highlighted entry differs from the one in use, and always goes
        // through the confirmation popup.
        if (!set && keepChanges && currentResolution != currentResolutionIndex)
        {
            currentResolution = currentResolutionIndex;
            SetToCurrentResolution(true);
        }
    }

    /// <summary>
    /// Follows the same open and close steps as SetTheResolution, for the quality list. A kept
    /// change is stored in the options and applied at once, with no confirmation popup.
    /// </summary>
    private void SetTheQuality(bool set, bool keepChanges = true)
    {
        if (set)
        {
            qualityMenu.transform.position = qualityMenuPos + new Vector3(0, 2.5f * -currentQualityIndex, 0);
        }
        qualityObj.text = set ? string.Empty : qualitySettingsNames[currentQualityIndex];
        qualityMenu.SetActive(set);
        qualityFadeOut.SetActive(set);
        inQuality = set;

        UpdateToopTipString(optionList[0][0].tooltipObj, (set ? LanguageManager.languageManager.GetToolTip(qualitySettings[currentQualityIndex]) + " " : string.Empty) + LanguageManager.languageManager.GetToolTip("Quality"));

        if (!set && keepChanges && currentQualityLevel != currentQualityIndex)
        {
            currentQualityLevel = currentQualityIndex;
			Options.currentOptions.qualityLevel = currentQualityIndex;
			QualitySettings.SetQualityLevel(currentQualityIndex, true);
		}
    }

    /// <summary>
    /// Switches to screenResolutions[currentResolution], updates all camera aspect ratios, then
    /// rebuilds the menu's mouse areas after two physics steps.
    /// </summary>
    public void SetToCurrentResolution(bool showPopUp)
    {
        if (showPopUp)
        {
            // Screen.width and Screen.height are read here, before SetResolution below, so the
            // countdown receives the size to restore. The popup text starts at 10, the countdown's
            // first value.
            StartCoroutine(AreYouSure(Screen.width, Screen.height));
            (optionsMenu.popUpMenu as Menu2DAreYouSure).SetPopupText("Keep resolution? " + 10);

            MenuManager.menuManager.SetPopUpMenu(optionsMenu.popUpMenu, true);
        }

        Screen.SetResolution(screenResolutions[currentResolution].width, screenResolutions[currentResolution].height, Screen.fullScreen);
        CameraAspectRatio.SetAllAspectRatio(screenResolutions[currentResolution].width, screenResolutions[currentResolution].height);

        StartCoroutine(WaitReCalc());
        
    }

    /// <summary>
    /// Screen.SetResolution does not take effect at once, so the mouse rectangles are rebuilt only
    /// after two fixed updates. The check skips the rebuild when there is no menu manager.
    /// </summary>
    private IEnumerator WaitReCalc()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        if(MenuManager.menuManager)
        {
            MenuManager.menuManager.ReCalculateMouseRect();
        }
        yield break;
    }

    /// <summary>
    /// Checks every 0.25 seconds. Each time four reaches 4, conut drops by one and the popup shows
    /// the new value. If the popup has closed with keepResolution set, the coroutine ends and the
    /// new size stays. If it closed any other way, or conut reached -1, oldW by oldH is restored.
    /// </summary>
    private IEnumerator AreYouSure(int oldW, int oldH)
    {
        int conut = 10;
        int four = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.25f);
            four++;
            if(four == 4)
            {
                four = 1;
                conut--;
                (optionsMenu.popUpMenu as Menu2DAreYouSure).SetPopupText("Keep resolution? " + conut);
            }
            if (!optionsMenu.popUpMenu.gameObject.activeInHierarchy)
            {
                if ((optionsMenu.popUpMenu as Menu2DAreYouSure).keepResolution)
                {
                    yield break;
                }
                break;
            }
            else if(conut == -1)
            {
                (optionsMenu.popUpMenu as Menu2DAreYouSure).SetPopupText("Keep resolution? " + 0);
                break;
            }
        }

        // Points currentResolution back at the restored size. If no entry matches, it is left
        // unchanged.
        for (int i = 0; i < screenResolutions.Count; i++)
        {
            if (oldW == screenResolutions[i].width)
            {
                if (oldH == screenResolutions[i].height)
                {
                    currentResolution = i;
                    break;
                }
            }
        }

        // Reverts the screen and the camera aspect ratios, calls SetPopUpMenu with false for the
        // popup, and puts the old size back on the label.
        Screen.SetResolution(oldW, oldH, Screen.fullScreen);
        CameraAspectRatio.SetAllAspectRatio(oldW, oldH);
        MenuManager.menuManager.SetPopUpMenu(optionsMenu.popUpMenu, false);
        resolutionObj.text = oldW + "x" + oldH;
        StartCoroutine(WaitReCalc());
        yield break;
    }

    /// <summary>
    /// Mouse movement reaches the base menu only while no list is open.
    /// </summary>
    public override void MouseMoveTo(int x, int y)
    {
        if(inResolution || inQuality)
        {
            return;
        }
        base.MouseMoveTo(x, y);
    }

    /// <summary>
    /// While a list is open, the wheel moves it one entry. A positive dir sends y of -1, which
    /// raises the index by one.
    /// </summary>
    public override void SetScroll(float dir)
    {
        if (inResolution || inQuality)
        {
            if (dir > 0)
            {
                ChangeActiveLink(new Vector2(0, -1), 0);
            }
            else
            {
                ChangeActiveLink(new Vector2(0, 1), 0);
            }
            return;
        }
        base.SetScroll(dir);
    }

    /// <summary>
    /// A press closes an open list and keeps its choice. Otherwise it acts on the highlighted
    /// option, by row and column as built in SpawnGameplayOptions.
    /// </summary>
    public override void PressLink()
    {
        if(inResolution)
        {
            SetTheResolution(false);
            return;
        }
        if(inQuality)
        {
            SetTheQuality(false);
            return;
        }

        // In row 0, column 0 opens the quality list and column 1 opens the resolution list.
        if (currentOptionList == 0)
        {
            if(currentOption == 0)
            {
                SetTheQuality(true);
            }
            else if(currentOption == 1)
            {
                SetTheResolution(true);
            }
        }
        else if (currentOptionList == 1)
        {
            // Row 1 switches the display mode, flips which of its two entries is enabled, and
            // saves the flag to PlayerPrefs.
            if (currentOption == 0)
            {
                Screen.fullScreen = true;
                SetOptionEnable(1, 0, false, false);
                SetOptionEnable(1, 1, true, false);
                PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", Screen.fullScreen ? 1 : 0);
            }
            else if (currentOption == 1)
            {
                Screen.fullScreen = false;
                SetOptionEnable(1, 0, true, false);
                SetOptionEnable(1, 1, false, false);
                PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", Screen.fullScreen ? 1 : 0);
            }
        }
        else if (currentOptionList == 2)
        {
            // Row 2 shifts the camera zoom by 0.01 per press: -0.01 for Zoom In, +0.01 for Zoom
            // Out. It then stores the resulting value in the options.
            if (currentOption == 0)
            {
                CameraAspectRatio.SetZoom(-0.01f);
                Options.currentOptions.cameraZoom = CameraAspectRatio.zoomValue;
            }
            if (currentOption == 1)
            {
                CameraAspectRatio.SetZoom(0.01f);
                Options.currentOptions.cameraZoom = CameraAspectRatio.zoomValue;
            }
        }
    }

    /// <summary>
    /// Back closes an open list without applying and returns false. With no list open, it returns
    /// true and does nothing here.
    /// </summary>
    public override bool PressBack()
    {
        if(inResolution)
        {
            SetTheResolution(false, false);
            return false;
        }
        if (inQuality)
        {
            SetTheQuality(false, false);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds the three rows of optionList. Their order fixes the row and column numbers used by
    /// PressLink, ActivateOptions and the tooltip updates: row 0 column 0 is quality, row 0 column
    /// 1 is resolution. Every entry gets the same setup. Its object moves to layer 28, and it gets
    /// a tooltip parented to menuLinksAnchor, 3.55 above it and 10 less in z, starting at zero
    /// scale. Child 1 becomes its enabledObj, and all entries share one highlight scale.
    /// </summary>
    private void SpawnGameplayOptions(float yPos)
    {
        List<OptionEntry> options = new List<OptionEntry>();

        OptionEntry a = new OptionEntry();
        a.optionObj = Quality1;
        SetLayerRecursively(a.optionObj, 28);
        a.tooltipObj = CreateTooptip("Quality");
        a.tooltipObj.transform.parent = menuLinksAnchor;
        a.tooltipObj.transform.localPosition = Quality1.transform.localPosition + new Vector3(0, 3.55f, -10);
        a.tooltipObj.transform.localScale = Vector3.zero;
        a.enabledObj = a.optionObj.transform.GetChild(1).gameObject;

        a.highlighScaleX = 2.15f;
        a.highlighScaleY = 1.35f;
        options.Add(a);

        OptionEntry b = new OptionEntry();
        b.optionObj = Video3;
        SetLayerRecursively(b.optionObj, 28);
        b.tooltipObj = CreateTooptip("Resolution");
        b.tooltipObj.transform.parent = menuLinksAnchor;
        b.tooltipObj.transform.localPosition = Video3.transform.localPosition + new Vector3(0, 3.55f, -10);
        b.tooltipObj.transform.localScale = Vector3.zero;
        b.enabledObj = b.optionObj.transform.GetChild(1).gameObject;
        
        b.highlighScaleX = 2.15f;
        b.highlighScaleY = 1.35f;
        options.Add(b);

        optionList.Add(options);


        options = new List<OptionEntry>();

        OptionEntry a1 = new OptionEntry();
        a1.optionObj = Video1;
        SetLayerRecursively(a1.optionObj, 28);
        a1.tooltipObj = CreateTooptip("Fullscreen");
        a1.tooltipObj.transform.parent = menuLinksAnchor;
        a1.tooltipObj.transform.localPosition = Video1.transform.localPosition + new Vector3(0, 3.55f, -10);
        a1.tooltipObj.transform.localScale = Vector3.zero;
        a1.enabledObj = a1.optionObj.transform.GetChild(1).gameObject;
       
        a1.highlighScaleX = 2.15f;
        a1.highlighScaleY = 1.35f;
        options.Add(a1);

        OptionEntry b1 = new OptionEntry();
        b1.optionObj = Video2;
        SetLayerRecursively(b1.optionObj, 28);
        b1.tooltipObj = CreateTooptip("Window");
        b1.tooltipObj.transform.parent = menuLinksAnchor;
        b1.tooltipObj.transform.localPosition = Video2.transform.localPosition + new Vector3(0, 3.55f, -10);
        b1.tooltipObj.transform.localScale = Vector3.zero;
        b1.enabledObj = b1.optionObj.transform.GetChild(1).gameObject;
        
        b1.highlighScaleX = 2.15f;
        b1.highlighScaleY = 1.35f;
        options.Add(b1);

        optionList.Add(options);

        options = new List<OptionEntry>();
        OptionEntry c = new OptionEntry();
        c.optionObj = Zoom1;
        SetLayerRecursively(c.optionObj, 28);
        c.tooltipObj = CreateTooptip("Zoom In");
        c.tooltipObj.transform.parent = menuLinksAnchor;
        c.tooltipObj.transform.localPosition = Zoom1.transform.localPosition + new Vector3(0, 3.55f, -10);
        c.tooltipObj.transform.localScale = Vector3.zero;
        c.enabledObj = c.optionObj.transform.GetChild(1).gameObject;

        c.highlighScaleX = 2.15f;
        c.highlighScaleY = 1.35f;
        options.Add(c);

        OptionEntry d = new OptionEntry();
        d.optionObj = Zoom2;
        SetLayerRecursively(d.optionObj, 28);
        d.tooltipObj = CreateTooptip("Zoom Out");
        d.tooltipObj.transform.parent = menuLinksAnchor;
        d.tooltipObj.transform.localPosition = Zoom2.transform.localPosition + new Vector3(0, 3.55f, -10);
        d.tooltipObj.transform.localScale = Vector3.zero;
        d.enabledObj = d.optionObj.transform.GetChild(1).gameObject;

        d.highlighScaleX = 2.15f;
        d.highlighScaleY = 1.35f;
        options.Add(d);

        optionList.Add(options);

    }

}
