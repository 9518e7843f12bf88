/*
 * Lets the player pick a difficulty inside a single MenuOptions grid: the menu hides its own first
 * link, and left and right or the mouse move between options. Each move redraws a two-colour
 * description through a short pop tween, and confirming stores the chosen option index as the
 * slot's difficulty and as the story difficulty before opening chapter select. Option 2 cannot be
 * confirmed until allStarUnlocked is set. TweenMenu raises tweeningMenu while the grid scales in
 * or out, and PressLink ignores input for that time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu2DSelectDifficulty : Menu2D {

	public List<MenuOptions> menuOptions = new List<MenuOptions>();
	/// <summary>
	/// Screen-space hit boxes, one list per option row, built by CalculateSubmenuRect.
	/// </summary>
	public List<List<Rect>> optionsRect = new List<List<Rect>>();

	private bool inSubOptions;

	public GameObject backgroundObj;

	public tk2dTextMesh difficultyDescription;

	/// <summary>
	/// Highlight bar scale read in InstantiateMenu before anything shrinks it; SetOptionsMenu
	/// tweens back to it when options close.
	/// </summary>
	private Vector3 highlightOrgScale;

	/// <summary>
	/// True while TweenMenu runs; PressLink returns early during it.
	/// </summary>
	private bool tweeningMenu;

	public Menu2DChapterSelect chapterSelect;
	
	private bool apply;

	public GameObject lockedObj;

	/// <summary>
	/// Option grids are initialised and hidden before the base call, the first link and background
	/// are hidden after it, and hit boxes are computed once, here, from menuOptions[0].
	/// </summary>
	public override void InstantiateMenu () {

		highlightOrgScale = highLightBar.transform.localScale;
		for (int i = 0; i < menuOptions.Count; i++) {
			menuOptions[i].InstantiateOptions();
			menuOptions[i].gameObject.SetActive(false);
		}

		base.InstantiateMenu();

		menuLinks[0].SetActive(false);
		backgroundObj.SetActive(false);

		CalculateSubmenuRect(menuOptions[0]);

	}

	/// <summary>
	/// Last description index drawn; starts at -1 so the first SetDescriptionText always draws, and
	/// keeps its value between activations.
	/// </summary>
	private int lastTextId = -1;

	public override int UpdateMouse (Vector3 mouseInput) {
		if (inSubOptions) {
			int index = menuLinks.IndexOf(activeLink);
			
			// Mouse y is shifted by the current row's scroll position so it matches rects computed
			// before any scrolling.
			mouseInput.y += menuOptions[index].rowPosition[menuOptions[index].currentScrollPos] * MenuManager.mouseScale;
			for (int x = 0; x < optionsRect.Count; x++) {
				for (int y = 0; y < optionsRect[x].Count; y++) {

					if (optionsRect[x][y].Contains (mouseInput)) {
						menuOptions[index].MouseMoveTo(y, x);
						SetDescriptionText(menuOptions[index].currentOption);

						// Returns the item index within its row on a hit, -1 on a miss.
						return y;
					}
				}
			}
			return -1;
		}
		else
			return base.UpdateMouse(mouseInput);
	}

	private void CalculateSubmenuRect (MenuOptions o) {

		optionsRect = new List<List<Rect>>();

		for (int h = 0; h < o.optionList.Count; h++) {
			optionsRect.Add (new List<Rect>());
			for (int i = 0; i < o.optionList[h].Count; i++) {

		
				Vector3 pos = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(o.optionList[h][i].optionObj.transform.position + new Vector3(0, o.optionList[h][i].highlightYoffset));
	
				// The rect is centred on the option's screen point and sized 4*mouseScale per unit
				// of highlight scale; e.g. highlighScaleX 2 at mouseScale 1 gives width 8,
				// starting 4 left of centre.
				Rect r = new Rect(pos.x - o.optionList[h][i].highlighScaleX * MenuManager.mouseScale * 4f / 2, pos.y - o.optionList[h][i].highlighScaleY * MenuManager.mouseScale * 4f / 2, o.optionList[h][i].highlighScaleX * MenuManager.mouseScale * 4, o.optionList[h][i].highlighScaleY * MenuManager.mouseScale * 4);

				optionsRect[h].Add(r);

			}
		}

	}


    public override void SetMenuButtons() {
        base.SetMenuButtons();

        MenuManager.menuManager.SetMenuButtonsList(new List<string> { "Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select" });
        MenuManager.menuManager.UpdateMenuButtons();
    }

    /// <summary>
    /// apply is only stored here; the buttons are refreshed right away.
    /// </summary>
    public void SetOptionsApply(bool set) {
		apply = set;
        SetMenuButtons();
	}

    public override void ActivateMenu() {
        base.ActivateMenu();

		for (int i = 0; i < menuLinks.Count; i++) {
			SetActiveLink(menuLinks[i], i == 0, true);
		}
		activeLink = menuLinks[0];

        tweeningMenu = false;


		SetOptionsMenu(menuOptions[0], true);

		SetDescriptionText(0);

		inSubOptions = true;

		// Lock marker stays visible until allStarUnlocked.
		lockedObj.SetActive(!MenuManager.menuManager.gameProgression.allStarUnlocked);

	}

	public override void ChangeActiveLink (Vector2 dirVector, int controller) {

		if (controller == 0 && inSubOptions) {
			// Vertical input is dropped, and only a full left or right (x exactly ±1) changes
			// difficulty.
			dirVector.y = 0;
			
			if (Mathf.Abs(dirVector.x) == 1) {
				int index = menuLinks.IndexOf(activeLink);
				menuOptions[index].ChangeActiveLink(dirVector, controller);

				SetDescriptionText(menuOptions[index].currentOption);
			}
		}
		else
			base.ChangeActiveLink(dirVector, controller);
	}

	public override void MouseChangeActiveLink (Vector2 indexVector, int controller) {

		// Mouse movement inside the options is handled by UpdateMouse, so nothing happens here.
		if (inSubOptions) {
	
		}
		else
			base.MouseChangeActiveLink(indexVector, controller);

	}

	private void SetDescriptionText (int index) {

		// Skips redrawing when the index is unchanged, so the pop tween is not restarted on every
		// mouse frame.
		if (lastTextId == index) return;
		lastTextId = index;

		string text = string.Empty;

		// Indices outside 0 to 2 leave the text empty; the locked third option adds d_3Locked and
		// turns SetXAlpha off.
		if (index == 0) {
			text = "^" + LanguageManager.languageManager.l.d_1 + "^\n" + LanguageManager.languageManager.l.d_1Description;
			MenuManager.menuManager.SetXAlpha(true);
		}
		else if (index == 1) {
			text = "^" + LanguageManager.languageManager.l.d_2 + "^\n" + LanguageManager.languageManager.l.d_2Description;
			MenuManager.menuManager.SetXAlpha(true);
		}
		else if (index == 2) {
			if (MenuManager.menuManager.gameProgression.allStarUnlocked) {
				text = "^" + LanguageManager.languageManager.l.d_3 + "^\n" + LanguageManager.languageManager.l.d_3Description;
				MenuManager.menuManager.SetXAlpha(true);
			}
			else {
				text = "^" + LanguageManager.languageManager.l.d_3 + "^  " + LanguageManager.languageManager.l.d_3Locked + "\n" + LanguageManager.languageManager.l.d_3Description;
				MenuManager.menuManager.SetXAlpha(false);
			}
		}

		bool b = true;
		// Inserts a tk2d inline colour code after each ^, alternating c555f and cffff; max grows
		// by 5 per insert so the loop reaches the end of the longer string, e.g. ^A^ becomes
		// ^c555fA^cffff.
		for (int i = 0, max = text.Length; i < max; i++) {
			if (text[i] == '^') {
				text = text.Insert(i + 1, b ? "c555f" : "cffff");
				max += 5;
				b = !b;
			}
		}

		StartCoroutine("PopText", text);

	}

	private IEnumerator PopText (string popString) {
		// Swells the text to 1.015 for 0.05 s, swaps in the new string at the peak, then eases
		// back to 1 over 0.15 s.
		LeanTween.cancel(difficultyDescription.gameObject);
		LeanTween.scale(difficultyDescription.gameObject, Vector3.one * 1.015f, 0.05f).setEase(LeanTweenType.easeOutCubic);

		yield return new WaitForSeconds(0.05f);

		difficultyDescription.text = popString;
		LeanTween.scale(difficultyDescription.gameObject, Vector3.one * 1f, 0.15f).setEase(LeanTweenType.easeOutCubic);
    }

    public override void PressLink(int controller) {
        if(tweeningMenu) return;
		
        if(controller == 0) {
			int index = menuLinks.IndexOf(activeLink);
			
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
			
			// The button still pops, but a locked option 2 stores nothing and stays on this menu.
			if (!MenuManager.menuManager.gameProgression.allStarUnlocked && menuOptions[index].currentOption == 2)	return;
			
			MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].empty = false;
	
			// The option index is cast straight to ChallengeDifficulty, so option order must match
			// the enum order.
			MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].difficulty = (BaseChallenge.ChallengeDifficulty)menuOptions[index].currentOption;
			GameManager.gameManager.storyDifficulty = (BaseChallenge.ChallengeDifficulty)menuOptions[index].currentOption;

			
			MenuManager.menuManager.ChangeMenu(chapterSelect, false);
			MenuManager.menuManager.SetXAlpha(true);
			return;
		}
    }

    public override void PressBack(int controller) {
		base.PressBack(controller);
		// X alpha may have been lowered by the locked description, so it is restored on leaving.
		MenuManager.menuManager.SetXAlpha(true);
    }

    private void SetOptionsMenu(MenuOptions options, bool set) {
		
		if (set == true) {
			options.ActivateOptions();
		}
		
		StartCoroutine(TweenMenu(options, set));
		// The highlight bar shrinks to zero in x and y while options are shown and returns to its
		// original scale when they close.
		LeanTween.scale(highLightBar, set ? new Vector3(0, 0, 1) : highlightOrgScale, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);


	}

	private IEnumerator TweenMenu (MenuOptions options, bool set) {
		tweeningMenu = true;
		if (set == true) {
			options.gameObject.SetActive(set);
			options.transform.localScale = new Vector3(.9f, .9f, .9f);
			
			LeanTween.scale(options.gameObject, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
			
			// Waits on real time so the 0.1 s tween is waited out even when timeScale is 0.
			float pauseEndTime = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < pauseEndTime) {
				yield return 0;
			}
		}
		else {

			options.transform.localScale = Vector3.one;

			LeanTween.scale(options.gameObject, new Vector3(.9f, .9f, .9f), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
			
			float pauseEndTime = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < pauseEndTime) {
				yield return 0;
			}
			// The object is disabled only after the shrink tween has had its 0.1 s.
			options.gameObject.SetActive(set);
		}

		tweeningMenu = false;
	}
}
