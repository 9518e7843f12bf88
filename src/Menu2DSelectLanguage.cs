/*
 * Runs a language selection menu that opens the first MenuOptions panel as soon as it is
 * activated, then sends keyboard navigation, mouse hits and confirm presses to that panel instead
 * of to the base menu links. InstantiateMenu hides the panels, the first link and the background,
 * then builds a row-by-column grid of screen rectangles for the first panel that UpdateMouse tests
 * the pointer against. The first confirm from controller 0 latches the menu, so later navigation
 * and presses are ignored, and back presses do nothing. Opening or closing a panel runs a short
 * scale tween, during which presses are dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu2DSelectLanguage : Menu2D
{

    /// <summary>
    /// Set at the end of ActivateMenu and not cleared within this class; while true, input is
    /// forwarded to the panel matching the active link.
    /// </summary>
    private bool inSubOptions = false;
    /// <summary>
    /// Captured before any tween so SetOptionsMenu can restore the highlight bar when a panel
    /// closes.
    /// </summary>
    private Vector3 highlightOrgScale;

    /// <summary>
    /// True while TweenMenu runs; PressLink returns early during that time.
    /// </summary>
    private bool tweeningMenu;

    /// <summary>
    /// Controls whether the fourth button slot shows "Options".
    /// </summary>
    private bool apply = false;

    public List<MenuOptions> menuOptions = new List<MenuOptions>();
    /// <summary>
    /// Indexed as [row][column], mirroring optionList of the panel it was built from.
    /// </summary>
    public List<List<Rect>> optionsRect = new List<List<Rect>>();

    public GameObject backgroundObj;

    /// <summary>
    /// Latch set by the first confirm from controller 0; once set, ChangeActiveLink and PressLink
    /// return immediately.
    /// </summary>
    private bool selected = false;

    public override void InstantiateMenu()
    {
        highlightOrgScale = highLightBar.transform.localScale;

        for (int i = 0; i < menuOptions.Count; i++)
        {
            menuOptions[i].InstantiateOptions();
            menuOptions[i].gameObject.SetActive(false);
        }

        base.InstantiateMenu();

        // The first link is hidden because its panel is shown directly in its place.
        menuLinks[0].SetActive(false);
        backgroundObj.SetActive(false);

        // Only the first panel gets hit rectangles, and UpdateMouse uses them whatever the active
        // link is.
        CalculateSubmenuRect(menuOptions[0]);
    }

    public override void CalculateMouseRect()
    {
        // Rebuilt before the base call so the rectangles follow the current camera and mouse scale
        // values.
        CalculateSubmenuRect(menuOptions[0]);
        base.CalculateMouseRect();
    }

    public override int UpdateMouse(Vector3 mouseInput)
    {

        if (inSubOptions)
        {
            int currentoPtionIndex = menuLinks.IndexOf(activeLink);
            // Shifts the pointer by the panel's row position at its current scroll index, scaled
            // by the same factors as the rectangles, so scrolled rows still line up with their hit
            // areas.
            mouseInput.y += menuOptions[currentoPtionIndex].rowPosition[menuOptions[currentoPtionIndex].currentScrollPos] * MenuManager.mouseScale * MenuManager.mouseRatio;

            for (int i = 0; i < optionsRect.Count; i++)
            {
                for (int j = 0; j < optionsRect[i].Count; j++)
                {
                    if (optionsRect[i][j].Contains(mouseInput))
                    {
                        menuOptions[currentoPtionIndex].MouseMoveTo(j, i);
                        // Returns only the column index, so hits in different rows with the same
                        // column give the same value; -1 means no hit.
                        return j;
                    }
                }
            }

            return -1;
        }

        return base.UpdateMouse(mouseInput);
    }

    private void CalculateSubmenuRect(MenuOptions o)
    {
        optionsRect = new List<List<Rect>>();


        int j, i;
        for (i = 0; i < o.optionList.Count; i++)
        {
            optionsRect.Add(new List<Rect>());
            for (j = 0; j < o.optionList[i].Count; j++)
            {

                Vector3 screenPt = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(o.optionList[i][j].optionObj.transform.position + new Vector3(0, o.optionList[i][j].highlightYoffset, 0));
                // Builds a rectangle centred on the option's screen point; e.g. highlighScaleX 10
                // with both mouse factors 1 gives width 40 and a left edge 20 pixels left of the
                // point.
                Rect tempRect = new Rect(screenPt.x - ((o.optionList[i][j].highlighScaleX * MenuManager.mouseScale * MenuManager.mouseRatio * 4) / 2),
                    screenPt.y - ((o.optionList[i][j].highlighScaleY * MenuManager.mouseScale * MenuManager.mouseRatio * 4) / 2),
                    o.optionList[i][j].highlighScaleX * MenuManager.mouseScale * MenuManager.mouseRatio * 4,
                    o.optionList[i][j].highlighScaleY * MenuManager.mouseScale * MenuManager.mouseRatio * 4);
                optionsRect[i].Add(tempRect);
            }
        }
    }

    public override void MouseChangeActiveLink(Vector2 indexVector, int controller) {

        if (inSubOptions)
        {
        }
        else
        {
            base.MouseChangeActiveLink (indexVector, controller);
        }
    }

    public override void SetMenuButtons()
    {
        base.SetMenuButtons();
        // Six button slots: the fourth reads "Options" only when apply is set, and the sixth reads
        // "Select".
        MenuManager.menuManager.SetMenuButtonsList(new List<string>() { string.Empty, string.Empty, string.Empty, apply ? "Options" : string.Empty, string.Empty, "Select" });
        MenuManager.menuManager.UpdateMenuButtons(false);
    }

    public void SetOptionsApply(bool set)
    {
        apply = set;
        SetMenuButtons();
    }

    public override void ActivateMenu()
    {
        base.ActivateMenu();

        GameObject t3d = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetMenuName(menuTitle), MenuManager.menuManager.highlight3D, new Vector3(0, 0, 0), 0, 1.05f, Text3DManager.Text3DAlign.Left, false, -1);
        GameManager.gameManager.text3DManager.StartText3D(t3d, 400);
        // Parenting the title makes it move and tween with this menu.
        t3d.transform.parent = transform;
        t3d.transform.localPosition = new Vector3(14.4646f, 114.3647f, 130);
        t3d.transform.localEulerAngles = new Vector3(0, 0, 0);
      
        for (int i = 0; i < menuLinks.Count; i++)
        {
                // Marks only the first link as active.
                SetActiveLink(menuLinks[i], i == 0, true);
        }
        
        activeLink = menuLinks[0];

        tweeningMenu = false;

        SetOptionsMenu(menuOptions[0], true);

        inSubOptions = true;
    }

    public override void ChangeActiveLink(Vector2 dirVector, int controller)
    {

        if (selected == true)
        {
            return;
        }

        if (inSubOptions) {
            int currentSubOptionIndex = menuLinks.IndexOf(activeLink);

            menuOptions[currentSubOptionIndex].ChangeActiveLink (dirVector, controller);
        }
        
        else
        {
            base.ChangeActiveLink(dirVector, controller);
        }
    }

    public override void PressLink(int controller)
    {
        if (tweeningMenu)
        {
            return;
        }

        if (selected == true)
        {
            return;
        }

        // Only controller 0 can confirm. The latch is set before the panel press, and it is set
        // even when no panel is open.
        if (controller == 0)
        {
            selected = true;

            //input due confirm signal
            int currentSubOptionIndex = menuLinks.IndexOf(activeLink);

            //if inside a suboption, confirm the suboption input
            if (inSubOptions) {

                menuOptions [currentSubOptionIndex].PressLink ();

            }
        }
    }

    public override void PressBack(int controller)
    {
    }

    private void SetOptionsMenu(MenuOptions options, bool set)
    {
        if (set)
        {
            options.ActivateOptions();
        }

        StartCoroutine(TweenMenu(options, set));
        // Shrinks the highlight bar to zero width and height while a panel is open, and restores
        // it on close, over 0.2 s of unscaled time.
        LeanTween.scale(highLightBar, set ? new Vector3(0f, 0f, 1f) : highlightOrgScale, .2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
    }

    private IEnumerator TweenMenu(MenuOptions options, bool set)
    {
        tweeningMenu = true;

        if (set)
        {
            options.gameObject.SetActive(set);
            options.transform.localScale = new Vector3(.9f, .9f, .9f);
            LeanTween.scale(options.gameObject, Vector3.one, .1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
            // Waits 0.1 s of real time to match the tween, so the wait still ends when the time
            // scale is zero.
            float pauseEndTime = Time.realtimeSinceStartup + .1f;
            while (Time.realtimeSinceStartup < pauseEndTime)
            {
                yield return 0;
            }
        }
        else
        {
            options.transform.localScale = Vector3.one;
            LeanTween.scale(options.gameObject, new Vector3(.9f, .9f, .9f), .1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
            float pauseEndTime = Time.realtimeSinceStartup + .1f;
            while (Time.realtimeSinceStartup < pauseEndTime)
            {
                yield return 0;
            }
            // Deactivates only after the shrink has played out, so the closing animation stays
            // visible.
            options.gameObject.SetActive(set);
        }

        tweeningMenu = false;
    }

}
