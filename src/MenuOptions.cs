using UnityEngine;
using System.Collections.Generic;
using Rewired;

//This script is the class where all ingame menus are based on

public class MenuOptions : MonoBehaviour
{
    public Transform menuLinksAnchor; // the gameobject to which all the menuLinks are added as a child
    public GameObject highLightBar; // highlight object

    public Menu2DOptions optionsMenu; // the corresponding optionsMenu, this is where all the values are stored and gets set to the default state when the default button is pressed

    public int currentOptionList;  // the current list that is highlighted
    public int currentOption; // and the current option in that list, within the 2D array

    // scroll mechanics
    public GameObject scrollBG;
    public GameObject scrollbar;
    private Vector3 scrollStartPos; // startposition of the scroll
    public int currentScrollPos; // row that is at the top of the scroll area
    public bool enableScroll;
    public bool defalutPress;
    private Vector3 scrollBarStartPos; // start position of the scrollbar slider

    public List<List<OptionEntry>> optionList = new List<List<OptionEntry>>(); // 2D list in which we set all the options
    public List<float> rowPosition = new List<float>(); // array for the y positions of every row, used for scrolling.

    private Vector3 highlightBarOffset = new Vector3(0,0,10); // offset for the highlight bar when showing beind the text
    private float highligtScale = 4f;

    public string s_On; //On for options menu state
    public string s_Off; //Off for options menu state

    public virtual void InstantiateOptions()
    {
        scrollStartPos = menuLinksAnchor.transform.localPosition; // remember start position to move the menuLinksAnchor gameobject up and down
        scrollBarStartPos = scrollbar.transform.localPosition; // set scrollbar start pos to reset it when viewing the menu again

        //get the localized strings for 'on' and 'off'
        s_On = LanguageManager.languageManager.GetToolTip("On");
        s_Off = LanguageManager.languageManager.GetToolTip("Off");
		
		if (!enableScroll) {
			scrollBG.GetComponent<Renderer>().enabled = false;
			scrollbar.GetComponent<Renderer>().enabled = false;
		}
    }

    public virtual void ActivateOptions()
    {
        //turn off tooltip just in case before we cahnge it
        if (optionList[currentOptionList][currentOption].tooltipObj) { optionList[currentOptionList][currentOption].tooltipObj.transform.localScale = Vector3.zero; }
        //set to start option
        currentOptionList = 0;
        currentOption = 0;
        currentScrollPos = 0; // set scroll rows to start at 0
        highLightBar.transform.localPosition = (optionList[currentOptionList][currentOption].optionObj.transform.localPosition + highlightBarOffset) + new Vector3(0, optionList[currentOptionList][currentOption].highlightYoffset, 0); // set highlight bar to start option
        highLightBar.transform.localScale = optionList[currentOptionList][currentOption].highlightScale() * highligtScale;

        //turn on tooltip for current option if there is one
        if (optionList[currentOptionList][currentOption].tooltipObj)
        {
            LeanTween.cancel(optionList[currentOptionList][currentOption].tooltipObj);
            LeanTween.scale(optionList[currentOptionList][currentOption].tooltipObj, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
        }

        // Rows scroll by moving the anchor down by the row's stored y, so rowPosition needs one
        // entry per row of optionList, in the same order.
        menuLinksAnchor.transform.localPosition = scrollStartPos + new Vector3(0, -rowPosition[currentOptionList], 0); // update position of menuLinksAnchor gameobject to start at start position
        scrollbar.transform.localPosition = scrollBarStartPos;
    }

    //functions for specific menu options
    public virtual void PressLink() {}
    public virtual void ApplyChanges() {}
    public virtual void SetToDefault() {}
    public virtual bool PressBack() { return true; }

    //change which option is highlighted and scrolls the options window along up and down
    public virtual void ChangeActiveLink(Vector2 dirVector, int controller)
    {
        //break out of this function if another controller than the gameplay controller is used
        if (controller != 0) { return; }

        int x = (int)dirVector.x;
        int y = (int)dirVector.y;
        int prevOption = currentOption;
        int prevOptionList = currentOptionList;

        // Horizontal input wins; a diagonal direction never changes the row.
        if (x != 0)
        {
            //we are going along a row, update the option
            do
            {
                // Stepping wraps at both ends; if every entry in the row has skip set this loop
                // never ends, so each row needs at least one entry without skip.
                currentOption = currentOption + x;
                if (currentOption > optionList[currentOptionList].Count - 1)
                {
                    currentOption = 0;
                }
                else if (currentOption < 0)
                {
                    currentOption = optionList[currentOptionList].Count - 1;
                }
            }
            while (optionList[currentOptionList][currentOption].skip);
        }
        else if (y != 0)
        {
            //we are going down or up, update current row and option in this row as well as scroll position
            int prevCount = currentOptionList;
            currentOptionList = currentOptionList + y;
            if (currentOptionList > optionList.Count - 1)
            {
                currentOptionList = 0;
            }
            else if (currentOptionList < 0)
            {
                currentOptionList = optionList.Count - 1;
            }
            // The column is kept only when both rows have the same length, otherwise it falls back
            // to the first entry so it can't point past the end of the new row.
            if (optionList[prevCount].Count != optionList[currentOptionList].Count) { currentOption = 0; }
            // Skipped entries are passed by walking left and wrapping to the row's last entry; a
            // row made only of skipped entries loops forever here.
            while (optionList[currentOptionList][currentOption].skip)
            {
                currentOption = currentOption + -1;
                if (currentOption > optionList[currentOptionList].Count - 1)
                {
                    currentOption = 0;
                }
                else if (currentOption < 0)
                {
                    currentOption = optionList[currentOptionList].Count - 1;
                }
            }

            LeanTween.moveLocal(menuLinksAnchor.gameObject, scrollStartPos + new Vector3(0, -rowPosition[currentOptionList], 0), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
            // Keyboard navigation always puts the chosen row at the top, so mouse-wheel scrolling
            // continues from the same row.
            currentScrollPos = currentOptionList;
            // The slider travels 12.052284 units from its start, in proportion to the row index;
            // with rows 0..4, row 2 moves it 6.026142. A single row divides 0 by 0 and gives NaN.
            if (enableScroll) { LeanTween.moveLocal(scrollbar, scrollBarStartPos - new Vector3(0, Mathf.Lerp(0, 12.052284f, (float)currentOptionList / (float)(optionList.Count - 1)), 0), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic); }
        }

        //update the highlight bar and turn off and on any tooltips
        if (currentOption != prevOption || currentOptionList != prevOptionList)
        {
            // The old tooltip shrinks over 0.3s while the new one is cancelled first, so a tooltip
            // that is still closing can't override the grow tween.
            if (optionList[prevOptionList][prevOption].tooltipObj) { LeanTween.scale(optionList[prevOptionList][prevOption].tooltipObj, Vector3.zero, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring); }
            if (optionList[currentOptionList][currentOption].tooltipObj)
            {
                LeanTween.cancel(optionList[currentOptionList][currentOption].tooltipObj);
                LeanTween.scale(optionList[currentOptionList][currentOption].tooltipObj, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
            }

            LeanTween.moveLocal(highLightBar, (optionList[currentOptionList][currentOption].optionObj.transform.localPosition + highlightBarOffset) + new Vector3(0, optionList[currentOptionList][currentOption].highlightYoffset, 0), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
            LeanTween.scale(highLightBar, optionList[currentOptionList][currentOption].highlightScale() * highligtScale, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.linear);
        }
    }

    /// <summary>
    /// SetScroll moves only the view and never the highlight; a negative dir scrolls down one row,
    /// anything else up one row.
    /// </summary>
    public virtual void SetScroll(float dir)
    {
        int count = rowPosition.Count;
        if (count == 0) { return; }

        int updateScroll = currentScrollPos + (dir < 0?1:-1);
        // Clamped, not wrapped, so scrolling stops at the first and last row; hitting a bound
        // leaves the tweens alone.
        updateScroll = Mathf.Clamp(updateScroll, 0, rowPosition.Count - 1);
        if (currentScrollPos == updateScroll) { return; }
        currentScrollPos = updateScroll;

        LeanTween.moveLocal(menuLinksAnchor.gameObject, scrollStartPos + new Vector3(0, -rowPosition[currentScrollPos], 0), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
        // The slider fraction uses the optionList count while the bound comes from rowPosition, so
        // both lists need the same length for the slider to reach its end.
        if (enableScroll) { LeanTween.moveLocal(scrollbar, scrollBarStartPos - new Vector3(0, Mathf.Lerp(0, 12.052284f, (float)currentScrollPos / (float)(optionList.Count - 1)), 0), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic); }
    }

    //if the mouse is moved to another option, but the highlight bar and tooltips
    public virtual void MouseMoveTo(int x, int y)
    {
        // x is the option inside the row and y is the row index, matching optionList[y][x].
        if (currentOption == x && currentOptionList == y) { return; }
        // Skipped entries can't be picked by the mouse either, keeping the highlight on a
        // selectable entry.
        if (optionList[y][x].skip) { return; }

        if (optionList[currentOptionList][currentOption].tooltipObj) { LeanTween.scale(optionList[currentOptionList][currentOption].tooltipObj, Vector3.zero, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring); }
        currentOption = x;
        currentOptionList = y;
        if (optionList[currentOptionList][currentOption].tooltipObj) 
        { 
            LeanTween.cancel(optionList[currentOptionList][currentOption].tooltipObj);
            LeanTween.scale(optionList[currentOptionList][currentOption].tooltipObj, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring); 
        }

        LeanTween.moveLocal(highLightBar, (optionList[currentOptionList][currentOption].optionObj.transform.localPosition + highlightBarOffset) + new Vector3(0, optionList[currentOptionList][currentOption].highlightYoffset, 0), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
        LeanTween.scale(highLightBar, (optionList[currentOptionList][currentOption].highlightScale() * highligtScale), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.linear);
    }

    public void SetOptionEnable(int list, int option, bool set, bool snap=false)
    {
        optionList[list][option].enabled = set;

        if (snap)
        {
            // enabledObj is the grey-out overlay: enabling squashes it to zero in x and y,
            // disabling shows it at full size.
            optionList[list][option].enabledObj.transform.localScale = set ? new Vector3(0, 0, 1) : new Vector3(1f, 1f, 1f);
        }
        else
        {
            LeanTween.scale(optionList[list][option].enabledObj, set ? new Vector3(0, 0, 1) : new Vector3(1f, 1f, 1f), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
        }
    }

	/// <summary>
	/// Every descendant gets the new layer, not just the direct children.
	/// </summary>
	public void SetLayerRecursively(GameObject obj, int newLayer) {
		obj.layer = newLayer; 
		for (int i = 0; i < obj.transform.childCount; i++) { 
			SetLayerRecursively(obj.transform.GetChild(i).gameObject, newLayer);
		}
	}

    public GameObject CreateTooptip(string name)
    {
		GameObject tooltip = Instantiate(MenuManager.menuManager.tooltopPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        UpdateToopTipString(tooltip, LanguageManager.languageManager.GetToolTip(name));
        return tooltip;
    }

    public void UpdateToopTipString(GameObject ttobj, string name)
    {
        // The tooltip prefab needs its text mesh as child 1 and its background as child 0.
        ttobj.transform.GetChild(1).GetComponent<tk2dTextMesh>().text = name;
        ttobj.transform.GetChild(1).GetComponent<tk2dTextMesh>().Commit();
        // Background width follows the text: a string 4 units wide gives a background 4.75 wide,
        // leaving 0.75 of padding.
        ttobj.transform.GetChild(0).localScale = new Vector3((ttobj.transform.GetChild(1).GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(name).size.x + 0.75f), 1, 1);
    }

    public GameObject InstantiateHeadline(string headline, float yPos)
    {
		GameObject headlineGameObject = Instantiate(MenuManager.menuManager.text2DPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        headlineGameObject.transform.localScale = Vector3.one * 0.9f;
        headlineGameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuName(headline);
        headlineGameObject.GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.normal2D;
        headlineGameObject.GetComponent<tk2dTextMesh>().Commit();
        headlineGameObject.gameObject.SetActive(true);
        // Parenting happens after the world-space instantiate, so the local position set next is
        // taken relative to menuLinksAnchor.
        headlineGameObject.transform.parent = menuLinksAnchor;
        headlineGameObject.transform.localPosition = new Vector3(0, yPos, 40f);
        return headlineGameObject;
    }

    public void SpawnSubHeadline(string title, Vector3 position)
    {
		GameObject subHeaderLine = Instantiate(MenuManager.menuManager.text2DPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        subHeaderLine.transform.localScale = Vector3.one * 0.6f;
        subHeaderLine.GetComponent<tk2dTextMesh>().anchor = TextAnchor.LowerCenter;
        subHeaderLine.GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuName(title);
        subHeaderLine.GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.normal2D;
        subHeaderLine.GetComponent<tk2dTextMesh>().Commit();
        subHeaderLine.gameObject.SetActive(true);
        subHeaderLine.transform.parent = menuLinksAnchor;
        subHeaderLine.transform.localPosition = position;
    }

    [System.Serializable]
    public class OptionEntry
    {
        public bool skip;
        public bool enabled = true;
        public GameObject optionObj;
        public GameObject enabledObj;
        public GameObject tooltipObj;
        public float highlightYoffset;

        /// <summary>
        /// With the default 1 and highligtScale 4, the bar is scaled to (4, 4, 4).
        /// </summary>
        public float highlighScaleX = 1; //gets multiplied with highligtScale
        public float highlighScaleY = 1;

        public Vector3 highlightScale() { return new Vector3(highlighScaleX, highlighScaleY, 1f); }
    }
}
