/*
 * Shows a list of option groups where confirming a link opens the MenuOptions panel at the same
 * index; while that panel is open, directions, scrolling, confirm, mouse hits and the Y button go
 * to it, and Back closes it. Mouse hit areas for the panel's options are kept in optionsRect,
 * built when the panel opens and again after its scale-in tween. tweeningMenu blocks confirm and
 * Back while a panel scales in or out.
 */
using System;
using System.Collections;
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class Menu2DLevelOptions : Menu2D
{

	private bool inSubOptions;
	private Vector3 highlightOrgScale;
	private bool tweeningMenu;

	public List<MenuOptions> menuOptions = new List<MenuOptions>();
	public List<List<Rect>> optionsRect = new List<List<Rect>>();

	
	public override void InstantiateMenu()
	{
		highlightOrgScale = highLightBar.transform.localScale;

		// Each panel is set up once and kept hidden until its link is confirmed.
		for (int i = 0; i < menuOptions.Count; i++)
		{
			menuOptions[i].InstantiateOptions();
			menuOptions[i].gameObject.SetActive(false);
		}

		base.InstantiateMenu();
	}

	public override void SetMenuButtons()
	{
		base.SetMenuButtons();
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select"});
		MenuManager.menuManager.UpdateMenuButtons(false);
	}

	public override void ActivateMenu()
	{
		base.ActivateMenu();

		// Only the first link starts highlighted; tweeningMenu is cleared so an interrupted tween
		// cannot block input.
		for (int i = 0; i < menuLinks.Count; i++)
		{
			SetActiveLink(menuLinks[i], i == 0, true);
		}

		activeLink = menuLinks[0];
		CheckDifferenceForLink(activeLink);

		tweeningMenu = false;
	}

	public override void MouseScroll (float dir)
	{
		base.MouseScroll (dir);
		if (inSubOptions)
		{
			int activeLinkIndex = menuLinks.IndexOf(activeLink);
			menuOptions[activeLinkIndex].SetScroll(dir);			
		}
	}

	public override void MouseChangeActiveLink (Vector2 indexVector, int controller)
	{
		if(inSubOptions)
		{		
		}
		else
		{
			base.MouseChangeActiveLink (indexVector, controller);
		}
	}
	
	public override int UpdateMouse (Vector3 mouseInput)
	{
		if(inSubOptions)
		{
			int activeLinkIndex = menuLinks.IndexOf(activeLink);
			// Rects are built once per opening, so the mouse y is shifted by the current scroll
			// row's offset, scaled by the same mouseScale and mouseRatio as the rects, before hit
			// testing. The first rect hit, row by row, moves the panel selection and its column is
			// returned; -1 means no hit.
			mouseInput.y += menuOptions[activeLinkIndex].rowPosition[menuOptions[activeLinkIndex].currentScrollPos]*MenuManager.mouseScale*MenuManager.mouseRatio;

			for (int y = 0; y < optionsRect.Count; y++)
			{
				for (int x = 0; x < optionsRect[y].Count; x++)
				{
					if (optionsRect[y][x].Contains(mouseInput))
					{
						menuOptions[activeLinkIndex].MouseMoveTo(x, y);
						return x;				
					}
				}
				
			}	
			return -1;
		}
		return base.UpdateMouse (mouseInput);
	}
	
	public override void ChangeActiveLink (Vector2 dirVector, int controller)
	{
		if(inSubOptions)
		{
			int activeLinkIndex = menuLinks.IndexOf(activeLink);
			menuOptions[activeLinkIndex].ChangeActiveLink(dirVector, controller);
		}
		else
		{
			base.ChangeActiveLink (dirVector, controller);
		}
		
		
	}	

	public override void PressLink (int controller)
	{
		if (tweeningMenu)
		{
			return;
		}
		if (controller == 0)
		{
			int activeLinkIndex = menuLinks.IndexOf(activeLink);

			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);

			if(inSubOptions)
			{
				menuOptions[activeLinkIndex].PressLink();		
			}
			else
			{
				// Rects are built at once for mouse use and again by WaitToCalculateSubMenu, whose
				// 0.15 s delay outlasts the 0.1 s scale-in, so the second pass sees the panel at
				// full size.
				if (MenuManager.menuManager.allowMouseControl)
				CalculateSubmenuRect(menuOptions[activeLinkIndex]);

				StartCoroutine(WaitToCalculateSubMenu());

				CheckDifferenceForLink(null);
				// The fifth prompt reads "Set To Default" only for panels that allow it, matching
				// the check in PressY.
				MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, string.Empty, menuOptions[activeLinkIndex].defalutPress ? "Set To Default" : string.Empty, "Select"});	
				MenuManager.menuManager.UpdateMenuButtons(false);
				SetOptionsMenu(menuOptions[activeLinkIndex], true);	
				inSubOptions = true;

			}
		}
	}

	IEnumerator WaitToCalculateSubMenu()
	{
		yield return new WaitForSeconds(0.15f);
		int activeLinkIndex = menuLinks.IndexOf(activeLink);
		if (MenuManager.menuManager.allowMouseControl)
		CalculateSubmenuRect(menuOptions[activeLinkIndex]);
	}

    /// <summary>
    /// Each option's rect is centred on its screen position, raised by highlightYoffset, with sides
    /// of its highlight scale times mouseScale times mouseRatio times 4: a scale of 2 with both
    /// factors 1 gives an 8-wide rect from x-4 to x+4.
    /// </summary>
    void CalculateSubmenuRect(MenuOptions o)
    {
        optionsRect = new List<List<Rect>>();
        for (int y = 0; y < o.optionList.Count; y++)
        {
            optionsRect.Add(new List<Rect>());
            Rect r;
            for (int x = 0; x < o.optionList[y].Count; x++)
            {
                Vector3 temp = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(o.optionList[y][x].optionObj.transform.position + new Vector3(0, o.optionList[y][x].highlightYoffset, 0));
                r = new Rect(temp.x-((o.optionList[y][x].highlighScaleX*MenuManager.mouseScale*MenuManager.mouseRatio*4)/2), temp.y-((o.optionList[y][x].highlighScaleY*MenuManager.mouseScale*MenuManager.mouseRatio*4)/2), (o.optionList[y][x].highlighScaleX*MenuManager.mouseScale*MenuManager.mouseRatio*4), (o.optionList[y][x].highlighScaleY*MenuManager.mouseScale*MenuManager.mouseRatio*4));
                optionsRect[y].Add(r);
            }
        }
    }

	public override void PressY (int controller)
	{
		// The base handler runs for every controller; resetting to default needs controller 0, an
		// open panel, and a panel that allows it.
		base.PressY(controller);
		if(controller == 0)
		{
			int activeLinkIndex = menuLinks.IndexOf(activeLink);
			if(inSubOptions && menuOptions[activeLinkIndex].defalutPress)
			{
				menuOptions[activeLinkIndex].SetToDefault();
				MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Triangle);
			}
		}
	}

	public override void PressBack(int controller)
	{
		if (tweeningMenu)
		{
			return;
		}
		if(inSubOptions)
		{
			inSubOptions = false;
			int activeLinkIndex = menuLinks.IndexOf(activeLink);
			SetOptionsMenu(menuOptions[activeLinkIndex], false);
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
			SetMenuButtons();
		}	
		else
		{
			base.PressBack(controller);
		}	
	}	

	private void SetOptionsMenu(MenuOptions options, bool set)
	{
		if (set)
		{
			options.ActivateOptions();
		}
		
		// The highlight bar shrinks to zero while a panel is open and returns to its saved scale,
		// ignoring time scale like the panel tween.
		StartCoroutine(TweenMenu(options, set));
		LeanTween.scale(highLightBar, set ? new Vector3(0,0,1) : highlightOrgScale, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
	}	

	/// <summary>
	/// The 0.1 s wait uses real time to match the tween; a closing panel is deactivated only after
	/// it has shrunk.
	/// </summary>
	private IEnumerator TweenMenu(MenuOptions options, bool set)
	{
		tweeningMenu = true;
		if (set)
		{
			options.gameObject.SetActive(set);		
			options.transform.localScale = new Vector3(.9f, .9f, .9f);
			LeanTween.scale(options.gameObject, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
	
			float pauseEndTime = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < pauseEndTime)
			{
				yield return 0;
			}
		}
		else
		{
			options.transform.localScale = Vector3.one;
			LeanTween.scale(options.gameObject, new Vector3(.9f, .9f, .9f), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
	
			float pauseEndTime = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < pauseEndTime)
			{
				yield return 0;
			}
			options.gameObject.SetActive(set);
		}

		tweeningMenu = false;
	}
}
