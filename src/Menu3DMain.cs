/*
 * Drives the main menu and can move the first entry into a locked second slot. Links are fanned
 * out by tilting and stepping each one, a quit confirmation is attached to the fifth link, and
 * backing out restores the world-map start view.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu3DMain : Menu3D {

	public GameObject PriritixLogo;	
	public bool LockSinglePlayer;
	public GameObject lockObj;

	public override void InstantiateMenu()
	{	
		// Swaps the first two menu entries and marks the second slot, which now holds the original
		// first entry, as locked.
		if (LockSinglePlayer) {
			string tempName = menuNames[0].name;
			MenuObj tempLink = menuNames[0].link;

			menuNames[0].name = menuNames[1].name;
			menuNames[0].link = menuNames[1].link;

			menuNames[1].locked = true;
			menuNames[1].name = tempName;
			menuNames[1].link = tempLink;
		}
		base.InstantiateMenu();
		for (int i = 0; i < menuLinks.Count; i++) {
			// The tilt drops by 4 degrees per index, from 14 at index 0 to 6 at index 2, and each
			// link sits 3 units lower than the one before.
			menuLinks[i].transform.localEulerAngles -= new Vector3(14 + (-4 * i), -2, 0);
			menuLinks[i].transform.localPosition += new Vector3(0, -3 * i, 0);
		}

		if (LockSinglePlayer) {
			lockObj.SetActive(true);
			menuLinks[1].transform.localPosition += new Vector3(1.3f, 0, 0);
			
			// Stops running tweens on the locked link's children so that the locked colour is not
			// overwritten.
			for (int i = 0; i < menuLinks[1].transform.childCount; i++) {
				LeanTween.cancel(menuLinks[1].transform.GetChild(i).gameObject);
				menuLinks[1].transform.GetChild(i).GetComponent<Renderer>().material.color = MenuManager.menuManager.lockedColor;
			}
		}
	}

	public override void ActivateMenu() {
		MenuManager.menuManager.SetXAlpha(true);

		base.ActivateMenu();
	}

	public void StartUpLogo() {
		PriritixLogo.transform.localPosition = new Vector3(2.874023f, 4.476597f, 77.4395f);
		LeanTween.moveLocal(PriritixLogo, new Vector3(2.874023f, 8.699532f, 77.4395f), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
	}

	public override void SetMenuButtons() {
		base.SetMenuButtons();

		MenuManager.menuManager.SetMenuButtonsList(new List<string>{"Back","","","","","Continue"});
		MenuManager.menuManager.UpdateMenuButtons();
	}

	public override void PressBack(int controller)
	{
		base.PressBack(controller);

		if (controller == 0) {
			MenuManager.menuManager.SetBackgroundMask(true, false);
			MenuManager.menuManager.SetBlurOffAfter(true, 0);
			GameManager.gameManager.worldMap.SetToMenuStart();
			MenuManager.menuManager.SetWorldCameraAfter(true, 0);
		}
	}

	public override void PressLink(int controller)
	{
		if (controller == 0) {
			int menuIndex = menuLinks.IndexOf(activeLink);

			// Link index 4 opens the quit confirmation popup before base handling runs.
			if (menuIndex == 4) {
				(popUpMenu as Menu2DAreYouSure).SetPopupText(LanguageManager.languageManager.l.m_QuitPriritix, 0);
				MenuManager.menuManager.SetPopUpMenu(popUpMenu, true, false);
			}

			base.PressLink(controller);
		}
	}
}
