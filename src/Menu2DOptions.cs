/*
 * Shows a list of settings groups where confirming a link opens the MenuOptions panel at the same
 * index; while it is open, directions, scrolling, confirm and mouse hits go to that panel. Back
 * asks the panel whether it may close and, if so, hides it and applies its changes. Mouse hit
 * areas live in optionsRect, rebuilt when the panel opens, after its scale-in tween and whenever
 * the base recalculates mouse rects.
 */
using System;
using System.Collections;
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class Menu2DOptions : Menu2D
{
	private bool inSubOptions;
	private Vector3 highlightOrgScale;
	private bool tweeningMenu;
	private bool apply;

	public List<MenuOptions> menuOptions = new List<MenuOptions>();
	public List<List<Rect>> optionsRect = new List<List<Rect>>();

	
	public override void InstantiateMenu()
	{
		highlightOrgScale = highLightBar.transform.localScale;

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
		// The fourth prompt reads "Options" only while apply, set through SetOptionsApply, is
		// true.
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, apply ? "Options" : string.Empty, string.Empty, "Select"});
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

	public override int UpdateMouse (Vector3 mouseInput)
	{
		if(inSubOptions)
		{
			int activeLinkIndex = menuLinks.IndexOf(activeLink);
			// The mouse y is shifted by the current scroll row's offset times mouseScale before
			// testing the rects; the first hit, row by row, moves the panel selection and its
			// column is returned, or -1 when nothing is hit.
			mouseInput.y += menuOptions[activeLinkIndex].rowPosition[menuOptions[activeLinkIndex].currentScrollPos]*MenuManager.mouseScale;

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
				// Rects are built at once and again after 0.15 s, which outlasts the 0.1 s
				// scale-in, so the second pass sees the panel at full size.
				if (MenuManager.menuManager.allowMouseControl)
				CalculateSubmenuRect(menuOptions[activeLinkIndex]);

				StartCoroutine(WaitToCalculateSubMenu());

				CheckDifferenceForLink(null);
				SetOptionsMenu(menuOptions[activeLinkIndex], true);	
				inSubOptions = true;
			}
		}
	}
	
	private IEnumerator WaitToCalculateSubMenu()
	{
		yield return new WaitForSeconds(0.15f);
		int activeLinkIndex = menuLinks.IndexOf(activeLink);
		if (MenuManager.menuManager.allowMouseControl)
		CalculateSubmenuRect(menuOptions[activeLinkIndex]);
	}

	/// <summary>
	/// Keeps the open panel's rects in step whenever the base list's rects are recalculated.
	/// </summary>
	public override void CalculateMouseRect ()
	{
		base.CalculateMouseRect ();
		if(inSubOptions)
		{
			int activeLinkIndex = menuLinks.IndexOf(activeLink);
			CalculateSubmenuRect(menuOptions[activeLinkIndex]);
		}
	}

    /// <summary>
    /// Each rect is centred on its option's screen position, raised by highlightYoffset, with sides
    /// of its highlight scale times mouseScale times mouseRatio times 4; e.g. a scale of 1.5 with
    /// both factors 2 gives a side of 24.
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

	public override void PressBack(int controller)
	{
		if (tweeningMenu)
		{
			return;
		}
		if(inSubOptions)
		{
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
			int activeLinkIndex = menuLinks.IndexOf(activeLink);			
			// The panel's PressBack decides whether Back closes it; when it returns false the
			// panel stays open. On close, ApplyChanges runs after the close tween starts.
			if(menuOptions[activeLinkIndex].PressBack())
			{
				inSubOptions = false;
				SetOptionsMenu(menuOptions[activeLinkIndex], false);
				menuOptions[activeLinkIndex].ApplyChanges();
			}
		}
		else
		{
			base.PressBack (controller);
		}	
	}	

	private void SetOptionsMenu(MenuOptions options, bool set)
	{
		if (set)
		{
			options.ActivateOptions();
		}
		
		StartCoroutine(TweenMenu(options, set));
		// The highlight bar shrinks to zero while a panel is open and returns to its saved scale,
		// ignoring time scale like the panel tween.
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
