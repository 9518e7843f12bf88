/*
 * Shows the three save slots and lets player 1 (controller 0) browse them, delete one after a
 * confirmation popup, or start or continue one. Each slot box shows either an empty label or the
 * saved characters, a completion percentage and a difficulty sprite. Any other controller, or the
 * keyboard through the mouse join area, can join as a second player, stored in joinedPlayer. A
 * co-op save cannot start without that player, and choosing one opens a co-op popup instead.
 * Several methods repeat the same check (non-empty co-op slot with nobody joined) to dim the X
 * button through SetXAlpha. The position of a link in menuLinks is used everywhere as the slot
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu3DSaveSlot : Menu3D
{
	public List<GameObject> modeBoxes = new List<GameObject>();

	public Menu2DChapterSelect chapterSelect;

	public Menu3DStoryMode storyMode;

	private Vector3 orgBoxScale;

	public List<StoryAnimator> player1s = new List<StoryAnimator>();

	public List<StoryAnimator> player2s = new List<StoryAnimator>();

	public List<GameObject> bigControllers = new List<GameObject>();

	public Color notSelectedColor;

	public GameObject coopPopup;

	public float lastTween;

	/// <summary>
	/// -1 means no second player has joined. Otherwise it holds the controller number that joined.
	/// </summary>
	public int joinedPlayer = -1;

	public GameObject controllerJoin;

	public Transform joinTransform;

	private Rect joinRect;

	public override void InstantiateMenu()
	{
		// The first box's scale is taken as the resting scale for all boxes. SetActiveLink grows
		// the highlighted box to 1.1 times this.
		orgBoxScale = modeBoxes[0].transform.localScale;
		// The fixed count of 3 requires at least three mode boxes, each with children up to index
		// 7. Children 3 and 4 hold the characters that fill player1s and player2s, which
		// SetModeBox below needs.
		for (int i = 0; i < 3; i++)
		{
			modeBoxes[i].transform.GetChild(5).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuName("EMPTY");
			player1s.Add(modeBoxes[i].transform.GetChild(3).GetComponent<StoryAnimator>());
			player2s.Add(modeBoxes[i].transform.GetChild(4).GetComponent<StoryAnimator>());
		}
		// Slot 0 is controller 0's icon. Slot 1 is a clone of it, shifted 5.5 units right, and
		// shows whichever second player joins. Both start in the unselected colour.
		for (int j = 0; j < 2; j++)
		{
			if (j != 0)
			{
				GameObject item = Instantiate(bigControllers[0], bigControllers[0].transform.position, bigControllers[0].transform.rotation) as GameObject;
				item.transform.parent = transform;
				bigControllers.Add(item);
			}
			bigControllers[j].name = "Controller" + j;
			bigControllers[j].transform.localPosition += new Vector3(5.5f * (float)j, 0f, 0f);
			bigControllers[j].GetComponent<tk2dSprite>().color = notSelectedColor;
		}

		for (int m = 0; m < modeBoxes.Count; m++)
		{
			SetMenuBoxes(m);
			SetModeBox(m,false);
		}
		base.InstantiateMenu();
		// Spreads the links 35 units apart from -35 and tilts them. For example, link 0 sits at x
		// -35, y -0.65, yaw -18, roll -3. Link 2 sits at x 35.8 (35 plus 0.8), y -0.65, yaw 20,
		// roll 3. French text is shrunk to 90%.
		for (int l = 0; l < menuLinks.Count; l++)
		{
			menuLinks[l].transform.parent = transform;
			menuLinks[l].transform.localPosition = menuLinksAnchor.localPosition + new Vector3(-35f + 35f * (float)l + ((l == 2) ? 0.8f : 0f), (float)((l == 1) ? (-0.35f) : (-0.65f)), 0f);
			menuLinks[l].transform.localEulerAngles += new Vector3(0f, -18 + 18 * l + ((l == 2) ? 2 : 0), -3 + 3 * l);
			if (Options.currentOptions.language == GameManager.Language.fra)
			{
				menuLinks[l].transform.localScale *= 0.9f;
			}
		}
		if (MenuManager.menuManager.allowMouseControl)
		{
			CalculateMouseRect();
		}
		// Snap join for controller 0 lights the player 1 icon without a sound and leaves
		// joinedPlayer untouched.
		PlayerJoin(0, true);
	}

	/// <summary>
	/// The join hotspot is sized from the join transform's scale times the mouse factors and
	/// centred on its screen position. For example, scale x 2 with a combined factor of 10 gives
	/// width 20 and x = screenX - 10.
	/// </summary>
	public override void CalculateMouseRect()
	{
		base.CalculateMouseRect();
		joinRect = default(Rect);
		joinRect.width = joinTransform.localScale.x * MenuManager.mouseScale * MenuManager.mouseRatio;
		joinRect.height = joinTransform.localScale.y * MenuManager.mouseScale * MenuManager.mouseRatio;
		Vector3 screenPos = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(joinTransform.position);
		joinRect.x = screenPos.x - joinRect.width / 2f;
		joinRect.y = screenPos.y - joinRect.height / 2f;
	}

	/// <summary>
	/// The join area is reported as button index 3 ahead of the normal link hit test.
	/// PressLinkMouse treats index 3 as a join.
	/// </summary>
	public override int UpdateMouse(Vector3 mouseInput)
	{
		if (joinRect.Contains(mouseInput))
		{
			return 3;
		}
		return base.UpdateMouse(mouseInput);
	}

	public override void PressLinkMouse(int controller, int buttonIndex = -1)
	{
		if (buttonIndex == 3)
		{
			// The keyboard's controller number is one-based here. If the keyboard is controller 0
			// (player 1), nothing happens, because player 1 cannot also join as the second player.
			controller = Options.currentOptions.keyboardController - 1;
			if(controller != 0) PressLink(controller);
		}
		else
		{
			base.PressLinkMouse(controller, buttonIndex);
		}
	}

	public override void PressBackMouse(int controller)
	{
		// The passed controller is replaced by the keyboard's controller, and only a keyboard that
		// is the joined second player can unjoin this way.
		controller = Options.currentOptions.keyboardController - 1;
		if(controller != 0 && joinedPlayer == controller) PressBack(controller);
	}

	/// <summary>
	/// A non-zero controller becomes the joined player and hides the join prompt. Controllers 2 and
	/// above all share icon slot 1 but keep their own colour. For example, controller 3 lights
	/// bigControllers[1] with controllerColors[3].
	/// </summary>
	private void PlayerJoin(int controller, bool snap)
	{
		if(controller != 0)
		{
			joinedPlayer = controller;
			controllerJoin.SetActive(false);
		}
		if (!snap)
		{
			MenuManager.menuManager.s_PlayerJoin.PlaySound(0f, false);
		}
		int ogController = controller;
		if (controller >= 2)
		{
			controller = 1;
		}
		LeanTween.cancel(bigControllers[controller]);
		LeanTween.scale(bigControllers[controller], Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
		bigControllers[controller].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[ogController];
		int index = menuLinks.IndexOf(activeLink);
		if (!MenuManager.menuManager.gameProgression.slots[index].empty && MenuManager.menuManager.gameProgression.slots[index].coop && joinedPlayer == -1)
		{
			MenuManager.menuManager.SetXAlpha(false);
			return;
		}
		MenuManager.menuManager.SetXAlpha(true);
	}

	/// <summary>
	/// Always resets icon slot 1 to 0.7 scale and the unselected colour. joinedPlayer is cleared
	/// only for a non-zero controller, and ActivateMenu passes -1 to reach this path.
	/// </summary>
	private void PlayerUnjoin(int controller)
	{
		LeanTween.cancel(bigControllers[1]);
		LeanTween.scale(bigControllers[1], new Vector3(0.7f, 0.7f, 0.7f), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
		if(controller != 0) joinedPlayer = -1;
		bigControllers[1].GetComponent<tk2dSprite>().color = notSelectedColor;
		int index = menuLinks.IndexOf(activeLink);
		if (!MenuManager.menuManager.gameProgression.slots[index].empty && MenuManager.menuManager.gameProgression.slots[index].coop && joinedPlayer == -1)
		{
			MenuManager.menuManager.SetXAlpha(false);
			return;
		}
		MenuManager.menuManager.SetXAlpha(true);
	}

	public override void ActivateMenu()
	{
		base.ActivateMenu();
		int index = menuLinks.IndexOf(activeLink);
		if (!MenuManager.menuManager.gameProgression.slots[index].empty && MenuManager.menuManager.gameProgression.slots[index].coop && joinedPlayer == -1)
		{
			MenuManager.menuManager.SetXAlpha(false);
		}
		else
		{
			MenuManager.menuManager.SetXAlpha(true);
		}
		// The six-entry button list holds Back in the first entry. The fifth entry is Delete Slot
		// for a saved slot, and the sixth is Continue or Start New Game.
		List<string> newButtons = new List<string> { "Back", string.Empty, string.Empty, string.Empty, (!MenuManager.menuManager.gameProgression.slots[index].empty) ? "Delete Slot" : string.Empty, (!MenuManager.menuManager.gameProgression.slots[index].empty) ? "Continue" : "Start New Game" };
		MenuManager.menuManager.SetMenuButtonsList(newButtons);
		MenuManager.menuManager.UpdateMenuButtons(false);
		coopPopup.transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_addAnotherPlayer;
		coopPopup.transform.GetChild(0).GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_OK;
		controllerJoin.SetActive(false);
		controllerJoin.transform.GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_Join;
		controllerJoin.transform.GetChild(2).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_Join;
		// The join prompt reuses the sprite currently shown by a child of the menu manager's sixth
		// button sprite, so both show the same glyph.
		controllerJoin.transform.GetChild(3).GetComponent<tk2dSprite>().SetSprite(MenuManager.menuManager.buttonSprites[5].transform.GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name);
		// An empty slot links to story mode to begin a game. A saved slot links to chapter select.
		for (int i = 0; i < 3; i++)
		{
			SetMenuBoxes(i);
			if (MenuManager.menuManager.gameProgression.slots[i].empty)
			{
				menuNames[i].link = storyMode;
			}
			else
			{
				menuNames[i].link = chapterSelect;
			}
		}
		// Reapplies the remembered join state, so a second player stays joined when the menu is
		// reopened.
		if (joinedPlayer != -1)
		{
			PlayerJoin(joinedPlayer, true);
		}
		else
		{
			PlayerUnjoin(joinedPlayer);
		}
	}

	public override void ChangeActiveLink(Vector2 dirVector, int controller)
	{
		// Only player 1 navigates, and never while the co-op popup is open. Afterwards the button
		// labels and X alpha follow the newly active slot.
		if (controller == 0)
		{
			if (coopPopup.activeInHierarchy)
			{
				return;
			}
			base.ChangeActiveLink(dirVector, controller);
			int index = menuLinks.IndexOf(activeLink);
			List<string> newButtons = new List<string> { "Back", string.Empty, string.Empty, string.Empty, (!MenuManager.menuManager.gameProgression.slots[index].empty) ? "Delete Slot" : string.Empty, (!MenuManager.menuManager.gameProgression.slots[index].empty) ? "Continue" : "Start New Game" };
			MenuManager.menuManager.SetMenuButtonsList(newButtons);
			MenuManager.menuManager.UpdateMenuButtons(false);
			if (!MenuManager.menuManager.gameProgression.slots[index].empty && MenuManager.menuManager.gameProgression.slots[index].coop && joinedPlayer == -1)
			{
				MenuManager.menuManager.SetXAlpha(false);
				return;
			}
			MenuManager.menuManager.SetXAlpha(true);
		}
	}

	public override void MouseChangeActiveLink(Vector2 indexVector, int controller)
	{
		if (coopPopup.activeInHierarchy)
		{
			return;
		}
		// Row 3 is the join hotspot, so hovering it does not move the selection.
		if ((int)indexVector.y == 3)
		{
			return;
		}
		base.MouseChangeActiveLink(indexVector, controller);
		int index = menuLinks.IndexOf(activeLink);
		if (!MenuManager.menuManager.gameProgression.slots[index].empty && MenuManager.menuManager.gameProgression.slots[index].coop && joinedPlayer == -1)
		{
			MenuManager.menuManager.SetXAlpha(false);
		}
		else
		{
			MenuManager.menuManager.SetXAlpha(true);
		}
		List<string> newButtons = new List<string> { "Back", string.Empty, string.Empty, string.Empty, (!MenuManager.menuManager.gameProgression.slots[index].empty) ? "Delete Slot" : string.Empty, (!MenuManager.menuManager.gameProgression.slots[index].empty) ? "Continue" : "Start New Game" };
		MenuManager.menuManager.SetMenuButtonsList(newButtons);
		MenuManager.menuManager.UpdateMenuButtons(false);
	}

	/// <summary>
	/// Child 5 is the empty label, 6 the progress text and 7 the difficulty sprite. A co-op save
	/// shows both characters side by side with team animation 8. A solo save centres player 1 with
	/// animation 1.
	/// </summary>
	private void SetMenuBoxes(int index)
	{
		if (!MenuManager.menuManager.gameProgression.slots[index].empty)
		{
			if (MenuManager.menuManager.gameProgression.slots[index].coop)
			{
				player1s[index].gameObject.SetActive(true);
				player2s[index].gameObject.SetActive(true);
				player1s[index].TeamAnimation(8, 1, false);
				player2s[index].TeamAnimation(8, 2, false);
				player1s[index].transform.localPosition = new Vector3(0.52f, 0.81f, 1.46f);
				player2s[index].transform.localPosition = new Vector3(-0.58f, 0.81f, 1.46f);
			}
			else
			{
				player1s[index].transform.localPosition = new Vector3(-0.01f, 0.81f, 1.46f);
				player1s[index].gameObject.SetActive(true);
				player1s[index].TeamAnimation(1, 1, false);
				player2s[index].gameObject.SetActive(false);
			}
			modeBoxes[index].transform.GetChild(5).gameObject.SetActive(false);
			modeBoxes[index].transform.GetChild(6).gameObject.SetActive(true);
			modeBoxes[index].transform.GetChild(7).gameObject.SetActive(true);
			modeBoxes[index].transform.GetChild(6).GetComponent<tk2dTextMesh>().text = CalculateGameProgression(index);
			modeBoxes[index].transform.GetChild(7).GetComponent<tk2dSprite>().SetSprite(DifficultySpriteName((int)MenuManager.menuManager.gameProgression.slots[index].difficulty));
		}
		else
		{
			player1s[index].gameObject.SetActive(false);
			player2s[index].gameObject.SetActive(false);
			modeBoxes[index].transform.GetChild(5).gameObject.SetActive(true);
			modeBoxes[index].transform.GetChild(6).gameObject.SetActive(false);
			modeBoxes[index].transform.GetChild(7).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 0 maps to casual, 1 to normal, and every other value to allstar.
	/// </summary>
	private string DifficultySpriteName(int d)
	{
		if (d == 0)
		{
			return "casual";
		}
		if (d != 1)
		{
			return "allstar";
		}
		return "normal";
	}

	private void DeleteSaveGame(int index)
	{
		// The slot is replaced with a new progression object, then its box, link target and button
		// labels are refreshed. The labels are built for the active slot, which is the deleted one
		// when this runs from the popup.
		MenuManager.menuManager.gameProgression.slots[index] = new MenuManager.GameProgression();
		SetMenuBoxes(index);
		menuNames[index].link = storyMode;
		int activeSlot = menuLinks.IndexOf(activeLink);
		List<string> newButtons = new List<string> { "Back", string.Empty, string.Empty, string.Empty, (!MenuManager.menuManager.gameProgression.slots[activeSlot].empty) ? "Delete Slot" : string.Empty, (!MenuManager.menuManager.gameProgression.slots[activeSlot].empty) ? "Continue" : "Start New Game" };
		MenuManager.menuManager.SetMenuButtonsList(newButtons);
		MenuManager.menuManager.UpdateMenuButtons(false);
	}

	/// <summary>
	/// Each level is worth 1/count of the total, where count is the size of the locked list. 60% of
	/// a level's worth comes from playing it and 40% is split over its three achievements. For the
	/// first ten levels, play credit also needs the next level unlocked. For example, with count
	/// 20, a played level with the next unlocked adds 0.03, and each achievement adds about 0.0067.
	/// </summary>
	private string CalculateGameProgression(int index)
	{
		float progress = 0f;
		int count = MenuManager.menuManager.gameProgression.slots[index].locked.Count;
		float playShare = 0.6f;
		float achievementShare = 1f - playShare;
		for (int i = 0; i < MenuManager.menuManager.gameProgression.slots[index].played.Count; i++)
		{
			if (MenuManager.menuManager.gameProgression.slots[index].played[i])
			{
				if (i < 10)
				{
					if (!MenuManager.menuManager.gameProgression.slots[index].locked[i + 1])
					{
						progress += 1f / count * playShare;
					}
				}
				else
				{
					progress += 1f / count * playShare;
				}
				if (MenuManager.menuManager.gameProgression.slots[index].HasAchievement(i * 3))
				{
					progress += 1f / count * achievementShare / 3f;
				}
				if (MenuManager.menuManager.gameProgression.slots[index].HasAchievement(i * 3 + 1))
				{
					progress += 1f / count * achievementShare / 3f;
				}
				if (MenuManager.menuManager.gameProgression.slots[index].HasAchievement(i * 3 + 2))
				{
					progress += 1f / count * achievementShare / 3f;
				}
			}
		}
		// The fraction is truncated, not rounded, into a whole percentage.
		return ((int)(progress * 100f)).ToString() + "%";
	}

	/// <summary>
	/// Each link is a centred 3D text with a pop component. Its children get depth scale 450. It is
	/// appended to menuLinks, so creation order sets the slot index.
	/// </summary>
	public override GameObject CreateMenuLink(MenuObj.MenuLink menuLink, Color color)
	{
		GameObject text3D = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetMenuName(menuLink.name), color, Vector3.zero, 0f, 0.6f, Text3DManager.Text3DAlign.Center, false, -1);
		text3D.AddComponent<Menu3DPop>();
		text3D.transform.parent = transform;
		text3D.transform.localPosition = menuLinksAnchor.localPosition;
		for (int i = 0; i < text3D.transform.childCount; i++)
		{
			text3D.transform.GetChild(i).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450f);
		}
		menuLinks.Add(text3D);
		text3D.SetActive(true);
		return text3D;
	}

	public override void SetActiveLink(GameObject link, bool active, bool snap)
	{
		base.SetActiveLink(link, active, snap);
		int index = menuLinks.IndexOf(link);
		SetModeBox(index, active);
		SetCharactersPosition(index, active);
		// Any running tween on the box is cancelled first, so the new highlight or unhighlight is
		// not overridden by an older one.
		LeanTween.cancel(modeBoxes[index]);
		if (snap)
		{
			modeBoxes[index].transform.localScale = (active ? (orgBoxScale * 1.1f) : orgBoxScale);
		}
		else
		{
			LeanTween.scale(modeBoxes[index], active ? (orgBoxScale * 1.1f) : orgBoxScale, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
		}
	}

	private void SetModeBox(int box, bool active)
	{
		// Unselected boxes get the fade decal on both characters and a decal amount of 1 on their
		// first two children. Selected boxes have both cleared.
		player1s[box].GetComponent<PlayerVisuals>().SetDecal((active ? string.Empty : "menuFadeOut"), 1f, -1f, true, 0f);
		player2s[box].GetComponent<PlayerVisuals>().SetDecal((active ? string.Empty : "menuFadeOut"), 1f, -1f, true, 0f);
		modeBoxes[box].transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", (!active) ? 1f : 0f);
		modeBoxes[box].transform.GetChild(1).GetComponent<Renderer>().material.SetFloat("_DecalAmount", (!active) ? 1f : 0f);
	}

	private void SetCharactersPosition(int box, bool active)
	{
		// Empty slots have no characters to animate. The second character is touched only for
		// co-op saves, and only those get MenuTrigger on selection.
		if (!MenuManager.menuManager.gameProgression.slots[box].empty)
		{
			if (active)
			{
				if (MenuManager.menuManager.gameProgression.slots[box].coop)
				{
					player1s[box].MenuActive(true);
					player2s[box].MenuActive(true);
					player1s[box].MenuTrigger();
					player2s[box].MenuTrigger();
					player1s[box].SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
					player2s[box].SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
				}
				else
				{
					player1s[box].MenuActive(true);
					player1s[box].SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
				}
			}
			else if (MenuManager.menuManager.gameProgression.slots[box].coop)
			{
				player1s[box].MenuActive(false);
				player2s[box].MenuActive(false);
				player1s[box].SetFacialExpression(BaseAnimator.FacialExpressions.Default);
				player2s[box].SetFacialExpression(BaseAnimator.FacialExpressions.Default);
			}
			else
			{
				player1s[box].MenuActive(false);
				player1s[box].SetFacialExpression(BaseAnimator.FacialExpressions.Default);
			}
		}
	}

	public override void PressY(int controller)
	{
		// Only player 1 can delete, and only for a saved slot. The prompt uses a one-based number,
		// such as "Delete Slot 2 ?". The base handler is skipped while the co-op popup is open.
		if (controller == 0)
		{
			if (coopPopup.activeInHierarchy)
			{
				return;
			}
			int index = menuLinks.IndexOf(activeLink);
			if (!MenuManager.menuManager.gameProgression.slots[index].empty)
			{
				(popUpMenu as Menu2DAreYouSure).SetPopupText(LanguageManager.languageManager.GetMenuName("Delete Slot") + " " + (index + 1) + " ?", 0);
				MenuManager.menuManager.SetPopUpMenu(popUpMenu, true, false);
			}
		}
		base.PressY(controller);
	}

	public override void PopUpPressYes()
	{
		// The slot is deleted here before the base handler finishes the popup.
		int index = menuLinks.IndexOf(activeLink);
		DeleteSaveGame(index);
		base.PopUpPressYes();
	}

	public override void PressLink(int controller)
	{
		if (controller == 0)
		{
			// With the co-op popup open, this press only closes it.
			if (coopPopup.activeInHierarchy)
			{
				MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
				coopPopup.SetActive(false);
				return;
			}
			int index = menuLinks.IndexOf(activeLink);
			if (!MenuManager.menuManager.gameProgression.slots[index].empty)
			{
				// A co-op save with no partner opens the popup and grows the join prompt from 0.1
				// to 0.4 instead of starting.
				if (MenuManager.menuManager.gameProgression.slots[index].coop && joinedPlayer == -1)
				{
					MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
					coopPopup.SetActive(true);
					controllerJoin.SetActive(true);
					controllerJoin.transform.localScale = Vector3.one * 0.1f;
					LeanTween.cancel(controllerJoin);
					LeanTween.scale(controllerJoin, Vector3.one * 0.4f, 0.1f).setEase(LeanTweenType.easeSpring);
					return;
				}
				if(MenuManager.menuManager.gameProgression.slots[index].coop && joinedPlayer != -1)
				{
					GameManager.gameManager.coopIndex = joinedPlayer;
				}
			}
			// The chosen slot, its co-op flag and its difficulty are stored before the base
			// handler follows the slot's link.
			GameManager.gameManager.currentGameProgression = index;
			chapterSelect.startAsCoop = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].coop;
			GameManager.gameManager.storyDifficulty = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].difficulty;
			base.PressLink(controller);
			return;
		}
		// Other controllers only join, and only while nobody has joined yet.
		if (joinedPlayer == -1)
		{
			PlayerJoin(controller, false);
		}
	}

	public override void PressBack(int controller)
	{
		// Player 1 first closes the co-op popup if it is open, otherwise goes back to the parent
		// menu. Another controller can only unjoin itself.
		if (controller == 0)
		{
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
			if (coopPopup.activeInHierarchy)
			{
				coopPopup.SetActive(false);
				return;
			}
			if ((bool)superMenu)
			{
				MenuManager.menuManager.ChangeMenu(superMenu, false);
			}
		}
		else if(joinedPlayer == controller)
		{
			PlayerUnjoin(controller);
		}
	}
}
