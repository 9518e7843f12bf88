using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every menu. Builds one link per menuNames entry, keeps the highlighted link and takes
/// the input the MenuManager routes to it: directions, presses and the mouse. Controller numbers
/// here are 0-based.
/// </summary>
public class MenuObj : MonoBehaviour {

	/// <summary>
	/// The axis the links are laid out and stepped along.
	/// </summary>
	public enum MenuOrientation { VERTICAL, HORIZONTAL }

	/// <summary>
	/// The camera a 3D menu is drawn with; Menu3D pops its letters deeper in perspective.
	/// </summary>
	public enum Camera3DSetting { PERSPECTIVE, ORTHOGRAPHIC }

	/// <summary>
	/// One entry of the menu: the English name (looked up in the language tables when the link is
	/// built), the menu it leads to, and whether it is locked.
	/// </summary>
	[System.Serializable]
	public class MenuLink {
		public string name;
		public MenuObj link;
		public bool locked;
	}

	public List<MenuLink> menuNames = new List<MenuLink>();
	public List<GameObject> menuLinks = new List<GameObject>();
	[System.NonSerialized]
	public GameObject activeLink;

	public Transform menuLinksAnchor;
	/// <summary>
	/// Space between two links along menuOrientation; link i sits i steps from the anchor.
	/// </summary>
	public int menuLinkDistance = 2;
	public MenuOrientation menuOrientation;
	public Camera3DSetting cameraSetting;
	public string menuTitle;

	public MenuMouseControl mouseControl;
	/// <summary>
	/// World size of a link's mouse rectangle, centred on the link.
	/// </summary>
	public Vector2 mouseLinkSize = new Vector2(12f, 2f);

	public MenuObj popUpMenu;
	/// <summary>
	/// The menu this one was reached from; MenuManager.ChangeMenu sets it when moving forward, and
	/// back returns to it.
	/// </summary>
	[System.NonSerialized]
	public MenuObj superMenu;

	private bool instantiated;
	private List<Rect> mouseRects = new List<Rect>();

	/// <summary>
	/// Builds a link for every menuNames entry, stepping each one menuLinkDistance further from
	/// the anchor: down for a vertical menu, right for a horizontal one. The first link is the
	/// active one.
	/// </summary>
	public virtual void InstantiateMenu() {
		for (int i = 0; i < menuNames.Count; i++) {
			GameObject link = CreateMenuLink(menuNames[i], MenuManager.menuManager.normal3D);
			if (link) {
				link.transform.localPosition += menuOrientation == MenuOrientation.VERTICAL ? new Vector3(0f, -menuLinkDistance * i, 0f) : new Vector3(menuLinkDistance * i, 0f, 0f);
			}
		}

		if (menuLinks.Count > 0) {
			activeLink = menuLinks[0];
		}
	}

	/// <summary>
	/// The base part of every link: the name is turned into the chosen language. The overrides
	/// build the link itself.
	/// </summary>
	public virtual GameObject CreateMenuLink(MenuLink menuLink, Color color) {
		menuLink.name = LanguageManager.languageManager.GetMenuName(menuLink.name);
		return null;
	}

	/// <summary>
	/// Builds the menu's links once: the menu manager builds every menu at start, as a menu may
	/// read the parts of another (the level select the level options' panels).
	/// </summary>
	public void Build() {
		if (!instantiated) {
			instantiated = true;
			InstantiateMenu();
		}
	}

	/// <summary>
	/// Shows the menu. The link highlighted when the menu was left stays highlighted; the first
	/// link otherwise.
	/// </summary>
	public virtual void ActivateMenu() {
		gameObject.SetActive(true);
		Build();

		if (menuLinks.Count > 0) {
			if (menuLinks.IndexOf(activeLink) == -1) {
				activeLink = menuLinks[0];
			}
			SetActiveLink(activeLink, true, true);
		}

		SetMenuButtons();

		if (MenuManager.menuManager.allowMouseControl) {
			CalculateMouseRect();
		}
	}

	public virtual void DeactivateMenu() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The button row a menu shows; the base leaves the row as it is.
	/// </summary>
	public virtual void SetMenuButtons() {
	}

	/// <summary>
	/// Highlights or dims a link; the menus give it its look.
	/// </summary>
	public virtual void SetActiveLink(GameObject link, bool active, bool snap) {
	}

	/// <summary>
	/// Steps the highlight one link along menuOrientation: down or right is the next link, up or
	/// left the one before, wrapping at both ends. A direction across the menu does nothing.
	/// </summary>
	public virtual void ChangeActiveLink(Vector2 dirVector, int controller) {
		if (menuLinks.Count == 0) {
			return;
		}

		int step = menuOrientation == MenuOrientation.VERTICAL ? (int)dirVector.y : (int)dirVector.x;
		if (step == 0) {
			return;
		}

		int index = menuLinks.IndexOf(activeLink) + step;
		if (index < 0) {
			index = menuLinks.Count - 1;
		}
		else if (index > menuLinks.Count - 1) {
			index = 0;
		}

		GameObject oldLink = activeLink;
		activeLink = menuLinks[index];
		if (oldLink) {
			SetActiveLink(oldLink, false, false);
		}
		SetActiveLink(activeLink, true, false);
	}

	/// <summary>
	/// A click on one of the button row's arrows steps the menu like the stick does.
	/// </summary>
	public virtual void ChangeActiveLinkMouseButton(Vector2 dirVector, int controller) {
		ChangeActiveLink(dirVector, controller);
	}

	/// <summary>
	/// indexVector.y is the index UpdateMouse returned; the link at that index is highlighted.
	/// </summary>
	public virtual void MouseChangeActiveLink(Vector2 indexVector, int controller) {
		int index = (int)indexVector.y;
		if (index < 0 || index > menuLinks.Count - 1 || menuLinks[index] == activeLink) {
			return;
		}

		if (activeLink) {
			SetActiveLink(activeLink, false, false);
		}
		activeLink = menuLinks[index];
		SetActiveLink(activeLink, true, false);
	}

	/// <summary>
	/// Screen rectangles of the links, one mouseLinkSize box centred on each link as the
	/// foreground camera sees it, and the rectangles of the mouse control's links.
	/// </summary>
	public virtual void CalculateMouseRect() {
		mouseRects = new List<Rect>();
		for (int i = 0; i < menuLinks.Count; i++) {
			Rect r = new Rect();
			r.width = mouseLinkSize.x * MenuManager.mouseScale * MenuManager.mouseRatio;
			r.height = mouseLinkSize.y * MenuManager.mouseScale * MenuManager.mouseRatio;
			Vector3 centre = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(menuLinks[i].transform.position);
			r.x = centre.x - r.width / 2;
			r.y = centre.y - r.height / 2;
			mouseRects.Add(r);
		}

		if (mouseControl) {
			mouseControl.CalculateRects();
		}
	}

	/// <summary>
	/// Returns the index of the link under the mouse: a menu link by its rectangle, else a link of
	/// the mouse control, while it is shown, by its own index; -1 when there is none.
	/// </summary>
	public virtual int UpdateMouse(Vector3 mouseInput) {
		for (int i = 0; i < mouseRects.Count; i++) {
			if (mouseRects[i].Contains(mouseInput)) {
				return i;
			}
		}

		if (mouseControl && mouseControl.gameObject.activeInHierarchy) {
			for (int i = 0; i < mouseControl.mouseLinks.Count; i++) {
				if (mouseControl.mouseLinks[i].rect.Contains(mouseInput)) {
					return mouseControl.mouseLinks[i].index;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// The mouse wheel; the menus that scroll take it.
	/// </summary>
	public virtual void MouseScroll(float dir) {
	}

	public virtual void PressLink(int controller) {
		MenuManager.menuManager.s_Confirm.PlaySound();
	}

	/// <summary>
	/// A click on a link (buttonIndex is the index UpdateMouse gave, -1 for the button row) presses
	/// it.
	/// </summary>
	public virtual void PressLinkMouse(int controller, int buttonIndex = -1) {
		PressLink(controller);
	}

	/// <summary>
	/// The first controller goes back to the menu this one was reached from.
	/// </summary>
	public virtual void PressBack(int controller) {
		if (controller == 0 && superMenu) {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
			MenuManager.menuManager.s_Back.PlaySound();
			MenuManager.menuManager.ChangeMenu(superMenu, false);
		}
	}

	public virtual void PressBackMouse(int controller) {
		PressBack(controller);
	}

	/// <summary>
	/// X and Y do nothing unless a menu gives them a use.
	/// </summary>
	public virtual void PressX(int controller) {
	}

	public virtual void PressY(int controller) {
	}

	/// <summary>
	/// Yes was chosen in this menu's pop-up; the base closes it.
	/// </summary>
	public virtual void PopUpPressYes() {
		MenuManager.menuManager.SetPopUpMenu(popUpMenu, false);
	}
}
