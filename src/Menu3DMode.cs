/*
 * Lets the player choose between two modes, with index 0 for team mode and index 1 for
 * free-for-all, shown as two boxes of four animated characters. Highlighting a link fades its box
 * in and scales it up, and it also switches which character group is posed as active. Confirming
 * sets the team mode on the game manager before the base menu handling moves on.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu3DMode : Menu3D {

	public Menu3DLevelSelect levelSelect;

	public List<GameObject> modeBoxes = new List<GameObject>();
	/// <summary>
	/// Scale of box 0, captured before any tween and used as the base scale for every box.
	/// </summary>
	private Vector3 orgBoxScale;

	public GameObject ffa01;
	public GameObject ffa02;
	public GameObject ffa03;
	public GameObject ffa04;

	public GameObject team01;
	public GameObject team02;
	public GameObject team03;
	public GameObject team04;
	
	public override void InstantiateMenu()
	{
		// All boxes are reset to the faded state before the base setup creates the links.
		orgBoxScale = modeBoxes[0].transform.localScale;
		for (int i = 0; i < modeBoxes.Count; i++) {
			SetModeBox(i, false);
		}

		base.InstantiateMenu();
		for (int i = 0; i < menuLinks.Count; i++) {
			// Mirrors the two links: index 0 gets yaw -11.5 and roll -2, and index 1 gets yaw 11.5
			// and roll 2.
			menuLinks[i].transform.localEulerAngles = new Vector3(0, -11.5f + 23 * i, -2 + 4 * i);
		}
	}

	public override void ActivateMenu() {
		base.ActivateMenu();

		MenuManager.menuManager.SetMenuButtonsList(new List<string>{"Back","","","","","Continue"});
		MenuManager.menuManager.UpdateMenuButtons();

		int selected = menuLinks.IndexOf(activeLink);

		ffa01.GetComponent<StoryAnimator>().MenuAnimations(1);
		ffa02.GetComponent<StoryAnimator>().MenuAnimations(2);
		ffa03.GetComponent<StoryAnimator>().MenuAnimations(3);
		ffa04.GetComponent<StoryAnimator>().MenuAnimations(4);

		team01.GetComponent<StoryAnimator>().MenuAnimations(5);
		team02.GetComponent<StoryAnimator>().MenuAnimations(6);
		team03.GetComponent<StoryAnimator>().MenuAnimations(7);
		team04.GetComponent<StoryAnimator>().MenuAnimations(8);

		// The character group is posed to match the link that is active on entry.
		SetCharactersPosition(selected == 1);

	}

	/// <summary>
	/// Builds a centred 3D text link with a pop component and forces each character's z scale to
	/// 450, keeping the normal x and y scale.
	/// </summary>
	public override GameObject CreateMenuLink(MenuObj.MenuLink menuLink, Color color)
	{	
		GameObject temp;
		temp = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetMenuName(menuLink.name), color, Vector3.zero, 0, 0.6f, Text3DManager.Text3DAlign.Center, false, 12);

		temp.AddComponent<Menu3DPop>();

		temp.transform.parent = transform;
		temp.transform.localPosition = menuLinksAnchor.localPosition;

		for (int i = 0; i < temp.transform.childCount; i++) {
			temp.transform.GetChild(i).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450);
		}

		menuLinks.Add(temp);
		temp.SetActive(true);

		return temp;
	}

	/// <summary>
	/// Fades the linked box in or out and scales it to 1.1 times the original when active. The
	/// scale is set at once when snap is set, or tweened with a spring over 0.3 seconds, after any
	/// running tween on that box is cancelled.
	/// </summary>
	public override void SetActiveLink(GameObject link, bool active, bool snap) {
		base.SetActiveLink(link, active, snap);

		int index = menuLinks.IndexOf(link);

		SetModeBox(index, active);
		LeanTween.cancel(modeBoxes[index]);

		if (snap) {
			modeBoxes[index].transform.localScale = active ? orgBoxScale * 1.1f : orgBoxScale;
		}
		else {
			LeanTween.scale(modeBoxes[index], active ? orgBoxScale * 1.1f : orgBoxScale, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
		}

	}

	/// <summary>
	/// An active box clears the "menuFadeOut" decal and sets _DecalAmount to 0 on its first two
	/// children, and an inactive box applies both.
	/// </summary>
	void SetModeBox(int box, bool active) {
		PlayerVisuals[] visuals = modeBoxes[box].GetComponentsInChildren<PlayerVisuals>();

		for (int j = 0; j < visuals.Length; j++) {
			visuals[j].SetDecal(active ? string.Empty : "menuFadeOut", 1, -1, true, 0);
		}

		modeBoxes[box].transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", active ? 0f : 1f);
		modeBoxes[box].transform.GetChild(1).GetComponent<Renderer>().material.SetFloat("_DecalAmount", active ? 0f : 1f);

		// The group is chosen by the box index, not by active: refreshing box 1 always raises the
		// FFA group. This makes the last SetModeBox call decide which group is shown.
		SetCharactersPosition(box == 1);
	}

	/// <summary>
	/// Exactly one group of four is set active with varied expressions, and the other is set
	/// inactive with Happy and Jolly faces.
	/// </summary>
	void SetCharactersPosition(bool FFA) {
		if (FFA) {
			ffa01.GetComponent<StoryAnimator>().MenuActive(true);
			ffa02.GetComponent<StoryAnimator>().MenuActive(true);
			ffa03.GetComponent<StoryAnimator>().MenuActive(true);
			ffa04.GetComponent<StoryAnimator>().MenuActive(true);

			ffa01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
			ffa02.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Afraid1);
			ffa03.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
			ffa04.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Shouting2);

			team01.GetComponent<StoryAnimator>().MenuActive(false);
			team02.GetComponent<StoryAnimator>().MenuActive(false);
			team03.GetComponent<StoryAnimator>().MenuActive(false);
			team04.GetComponent<StoryAnimator>().MenuActive(false);

			team01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Happy);
			team02.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
			team03.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Happy);
			team04.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		}
		else {
			ffa01.GetComponent<StoryAnimator>().MenuActive(false);
			ffa02.GetComponent<StoryAnimator>().MenuActive(false);
			ffa03.GetComponent<StoryAnimator>().MenuActive(false);
			ffa04.GetComponent<StoryAnimator>().MenuActive(false);

			ffa01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Happy);
			ffa02.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
			ffa03.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Happy);
			ffa04.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);


			team01.GetComponent<StoryAnimator>().MenuActive(true);
			team02.GetComponent<StoryAnimator>().MenuActive(true);
			team03.GetComponent<StoryAnimator>().MenuActive(true);
			team04.GetComponent<StoryAnimator>().MenuActive(true);

			team01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
			team02.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Afraid1);
			team04.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Shamed);
			team03.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Shouting2);
		}
	}

	public override void PressLink(int controller)
	{
		if (controller == 0) {
			// Team mode is set before base.PressLink so that the next menu sees it.
			if (menuLinks.IndexOf(activeLink) == 0) {
				GameManager.gameManager.SetTeamMode(true);
			}
			else if (menuLinks.IndexOf(activeLink) == 1) {
				GameManager.gameManager.SetTeamMode(false);
			}

			base.PressLink(controller);
		}
	}

	public override void PressBack(int controller) {
		base.PressBack(controller);
	}
}
