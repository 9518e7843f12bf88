using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Yes/no pop-up over a menu: link 0 is Yes, link 1 is No, Back is No. Yes runs what the menu
/// under it asked: quit from the main menu, the pause menu's restart, skip or main menu, and for
/// any other menu its PopUpPressYes (the save slots delete a slot). Either answer closes it.
/// </summary>
public class Menu2DAreYouSure : Menu2D {

	public tk2dTextMesh popupText;
	/// <summary>
	/// Icons beside the question: 0 a match, 1 the main menu, 2 a challenge, 3 a cutscene.
	/// </summary>
	public List<GameObject> popupIcons = new List<GameObject>();

	/// <summary>
	/// Set by Yes and cleared by No, so the video options know whether a new resolution is kept
	/// once the pop-up is closed.
	/// </summary>
	public bool keepResolution;

	/// <summary>
	/// Set by the pause menu: the mouse is shifted down 5.5 units, as the pause menu shifts it for
	/// its own cameras.
	/// </summary>
	public bool offsetMouse;

	/// <summary>
	/// Shows the question and the icon with the given index; -1 shows none.
	/// </summary>
	public void SetPopupText(string text, int icon = -1) {
		popupText.text = text;
		popupText.Commit();

		for (int i = 0; i < popupIcons.Count; i++) {
			popupIcons[i].SetActive(i == icon);
		}
	}

	public override void ActivateMenu() {
		keepResolution = false;
		base.ActivateMenu();
		popupText.Commit();
	}

	public override int UpdateMouse(Vector3 mouseInput) {
		if (offsetMouse) {
			mouseInput.y += -5.5f * MenuManager.mouseScale;
		}
		return base.UpdateMouse(mouseInput);
	}

	public override void PressLink(int controller) {
		if (menuLinks.IndexOf(activeLink) == 0) {
			PressYes();
		}
		else {
			PressNo();
		}
	}

	public override void PressBack(int controller) {
		PressNo();
	}

	void PressYes() {
		keepResolution = true;
		MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
		MenuManager.menuManager.s_Confirm.PlaySound();

		MenuObj menu = MenuManager.menuManager.GetActiveMenu();
		if (menu is Menu3DMain) {
			MenuManager.menuManager.SetPopUpMenu(this, false);
			GameManager.gameManager.QuitPriritix();
		}
		else if (menu is Menu2DPause) {
			MenuManager.menuManager.SetPopUpMenu(this, false);
			PauseYes(menu as Menu2DPause);
		}
		else {
			menu.PopUpPressYes();
		}
	}

	/// <summary>
	/// The pause menu's link 2 goes to the main menu; link 1 skips the running cutscene, restarts
	/// the running challenge, or restarts the match with the same players. The game is resumed
	/// first, so time runs again.
	/// </summary>
	void PauseYes(Menu2DPause pause) {
		int index = pause.menuLinks.IndexOf(pause.activeLink);
		bool cutscene = GameManager.gameManager.dialogManager.dialogActive && GameManager.gameManager.dialogManager.dialogType == DialogManager.DialogType.Cutscene;
		bool challenge = GameManager.gameManager.challengeManager.IsChallengeInProgress();

		pause.PauseGame(false);

		if (index == 2) {
			GameManager.gameManager.RestartToMain(false);
		}
		else if (cutscene) {
			GameManager.gameManager.dialogManager.SkipStory();
		}
		else if (challenge) {
			GameManager.gameManager.challengeManager.RestartChallenge(ChallengeManager.StartType.RESTART);
		}
		else {
			GameManager.gameManager.SetReplay();
			GameManager.gameManager.RestartToMain(true);
		}
	}

	void PressNo() {
		keepResolution = false;
		MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
		MenuManager.menuManager.s_Back.PlaySound();
		MenuManager.menuManager.SetPopUpMenu(this, false);
	}
}
