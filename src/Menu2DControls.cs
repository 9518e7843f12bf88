/*
 * Builds a controls help screen: it spawns the controller diagram for the current controller type,
 * fits a backdrop and arrow to each of four callout labels, and lists help topics as links.
 * Opening a topic shrinks the diagram, plays its video, fills the tutorial text and shows
 * helpMenu; Back reverses this or, with no topic open, stops the video and leaves. inSubOptions
 * tells the two states apart, and tweeningMenu blocks confirm and Back during helpMenu's scale
 * tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class Menu2DControls : Menu2D
{
	public List<GameObject> controllerPrefabs = new List<GameObject>();
	public GameObject helpMenu;
	private bool inSubOptions;
	private Vector3 highlightOrgScale;
	private bool tweeningMenu;
	private bool apply;
	public TutorialControls tutorialControls;
	public tk2dTextMesh tutorialText;
	public Renderer tutorialMovieRender;
	public Transform textsTransform;
	public GameObject controllerObj;
	
	public override void InstantiateMenu()
	{
		highlightOrgScale = highLightBar.transform.localScale;

		controllerObj = Instantiate(controllerPrefabs[(int)GameManager.gameManager.controllerType], Vector3.zero, Quaternion.identity) as GameObject;
		controllerObj.transform.parent = transform;	
		controllerObj.transform.localPosition = new Vector3(8.808838f, 0.2303309f, 108.0805f);

		// Child 0 of the diagram holds the labels; each of the first four needs a backdrop as its
		// child 0 and an arrow as its child 1.
		textsTransform = controllerObj.transform.GetChild(0);

		tk2dTextMesh textMesh;
		bool thisIsLongText = false;
		for (int i =0; i < 4; i++)
		{	
			textMesh = textsTransform.GetChild(i).GetComponent<tk2dTextMesh>();
			string tipText = LanguageManager.languageManager.GetMenuName(textMesh.text);

			// Labels over 12 characters that contain a slash break before the first slash, e.g.
			// "Jump / Confirm" becomes "Jump " over "/ Confirm", and get a backdrop 3.8 high
			// instead of 2.4.
			if(tipText.Length > 12 && tipText.Contains("/"))
			{
				tipText = tipText.Insert(tipText.IndexOf('/'), "\n");
				textMesh.LineSpacing = -0.3f;
				thisIsLongText = true;
			}
			else
			{
				thisIsLongText = false;
			}						
			textMesh.text = tipText;

			textsTransform.GetChild(i).GetChild(0).localScale = new Vector3(textMesh.GetEstimatedMeshBoundsForString(textMesh.text).size.x + 1, 2.4f + (thisIsLongText ? 1.4f : 0), 1);
			// The backdrop centre sits half its width minus 0.5 toward the text, so it overhangs
			// the anchor by 0.5: a width of 7 gives x = 3 for LowerLeft, spanning -0.5 to 6.5, and
			// x = -3 otherwise.
			if (textMesh.anchor == TextAnchor.LowerLeft)
			{
				textsTransform.GetChild(i).GetChild(0).localPosition = new Vector3(textsTransform.GetChild(i).GetChild(0).localScale.x/2-0.5f, thisIsLongText ? 1.6f : 0.8f, 1);
			}
			else
			{
				textsTransform.GetChild(i).GetChild(0).localPosition = new Vector3(-textsTransform.GetChild(i).GetChild(0).localScale.x/2+0.5f, thisIsLongText ? 1.6f : 0.8f, 1);
			}	

			CreateArrowMesh(textsTransform.GetChild(i).GetChild(1).gameObject, textsTransform.GetChild(i).GetChild(0).localPosition);
		}


		base.InstantiateMenu();

		for (int i = 0; i < menuLinks.Count; i++)
		{
			menuLinks[i].GetComponent<tk2dTextMesh> ().scale = Vector3.one * 1.5f;
			menuLinks[i].GetComponent<tk2dTextMesh> ().LineSpacing = -0.02f;
		}
	}

	/// <summary>
	/// The triangle's first corner is the object's local position read before the object is moved
	/// to (0,0,1), so a second call on the same object starts from there; listing the triangle in
	/// both winding orders gives it a face on each side.
	/// </summary>
	void CreateArrowMesh(GameObject g, Vector3 p1)
	{
		Mesh mesh = new Mesh();
		mesh.name = "ScriptedMesh";
		mesh.vertices = new Vector3[]
		{
			g.transform.localPosition,
			new Vector3(0f, -0.3f, 0f),
			new Vector3(0f, 2f, 0f)
		};

		mesh.uv = new Vector2[]{
			new Vector2(0f, 0f),
			new Vector2(0f, 1f),
			new Vector2(1f, 1f)
		};

		mesh.triangles = new int[]{2, 1, 0, 1, 2, 0};
		mesh.RecalculateNormals();
		
		g.GetComponent<MeshFilter>().mesh = mesh;

		g.transform.localPosition = new Vector3(0,0,1);
	}

	public override void SetMenuButtons()
	{
		base.SetMenuButtons();
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select" });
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
		for (int i = 0; i < menuLinks.Count; i++)
		{
			SetActiveLink(menuLinks[i], i == 0, true);
		}

		activeLink = menuLinks[0];
		this.controllerObj.transform.localScale = Vector3.one;
		CheckDifferenceForLink(activeLink);

		// Cleared so an interrupted scale tween cannot leave confirm and Back blocked.
		tweeningMenu = false;
	}

	public override void MouseChangeActiveLink (Vector2 indexVector, int controller)
	{
		if(!inSubOptions)
		{
			base.MouseChangeActiveLink (indexVector, controller);
		}
	}
	
	public override int UpdateMouse (Vector3 mouseInput)
	{
		if (inSubOptions)
		return -1;
		else
		return base.UpdateMouse (mouseInput);
	}
	
	public override void ChangeActiveLink (Vector2 dirVector, int controller)
	{
		if(!inSubOptions)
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
			// The link index also picks the help tip, so the links and helpTipList must share one
			// order.
			int activeLinkIndex = menuLinks.IndexOf(activeLink);

			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
			if(!inSubOptions)
			{
				MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty});
				MenuManager.menuManager.UpdateMenuButtons(false);
				CheckDifferenceForLink(null);
				SetOptionsMenu(helpMenu, true, activeLinkIndex);	
				inSubOptions = true;

				LeanTween.scale(controllerObj, Vector3.one*0.1f, 0.3f);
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
			SetOptionsMenu(helpMenu, false, 0);
			MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select" });
			MenuManager.menuManager.UpdateMenuButtons(false);

			LeanTween.scale(controllerObj, Vector3.one, 0.2f).setEase(LeanTweenType.easeSpring);
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
		}	
		else
		{
			GameManager.gameManager.StopVideo();
			base.PressBack(controller);
		}	
	}

	private void SetOptionsMenu(GameObject menuScreen, bool set, int tipIndex)
	{
		if (set)
		{
			SetMenuTo (tipIndex);
		}

		StartCoroutine(TweenMenu(menuScreen, set));
		// The highlight bar shrinks to zero while a topic is open and returns to the scale saved
		// in InstantiateMenu, moving even when time scale is zero.
		LeanTween.scale(highLightBar, set ? new Vector3(0,0,1) : highlightOrgScale, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
	}

	void SetMenuTo(int tipIndex)
	{		
		GameManager.gameManager.PlayVideo (GameTipManager.gameTipManager.helpTipList[tipIndex].path);
		tutorialControls.UpdateTutorialControls(string.Empty, GameTipManager.gameTipManager.helpTipList[tipIndex].controllerType);
		string tipText = GameTipManager.gameTipManager.helpTipList[tipIndex].text;

		// Each '^' gets one of two five-character codes inserted after it, alternately, and iMax
		// grows by 5: in "a^b^c" the '^' at index 1 gets the first code, and the next '^', now at
		// index 8, gets the second.
		bool colorState = true;
		for (int i = 0, iMax = tipText.Length; i < iMax; i++)
		{
			if(tipText[i]=='^')
			{
				tipText = tipText.Insert(i+1, (colorState ? "c555f" : "cffff"));
				iMax = iMax+5;
				colorState = !colorState;
			}
		}

		tutorialText.text = tipText;
		tutorialText.Commit ();

		// Counted after Commit so the new text is measured; seven lines get -0.1 spacing and eight
		// get -0.25, and other counts reset it to 0 so a previous tip's spacing does not carry
		// over.
		int lineCount = tutorialText.FormattedText.Split(new char[]{'\n'}).Length;
		if(lineCount==7)
		{
			tutorialText.LineSpacing = -0.1f;
		}
		else if(lineCount==8)
		{
			tutorialText.LineSpacing = -0.25f;
		}
		else
		{
			tutorialText.LineSpacing = 0;
		}
	}

	/// <summary>
	/// The 0.1 s wait uses real time to match the tween, which ignores time scale; on closing, the
	/// screen is deactivated only once it has shrunk.
	/// </summary>
	private IEnumerator TweenMenu(GameObject menuScreen, bool set)
	{
		tweeningMenu = true;
		if (set)
		{
			menuScreen.SetActive(set);		
			menuScreen.transform.localScale = new Vector3(.9f, .9f, .9f);
			LeanTween.scale(menuScreen, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
	
			float pauseEndTime = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < pauseEndTime)
			{
				yield return 0;
			}
		}
		else
		{
			menuScreen.transform.localScale = Vector3.one;
			LeanTween.scale(menuScreen, new Vector3(.9f, .9f, .9f), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
	
			float pauseEndTime = Time.realtimeSinceStartup + 0.1f;
			while (Time.realtimeSinceStartup < pauseEndTime)
			{
				yield return 0;
			}
			
			menuScreen.SetActive(set);
		}

		tweeningMenu = false;
	}
}
