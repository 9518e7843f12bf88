using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Character-select grid for up to 18 tiles and one cursor per connected controller.
/// activeCharacters, playerJoined and playerSelected are parallel lists indexed by controller, and
/// activeCharacters holds grid slot numbers 0..17 rather than character indices.
/// </summary>
public class Menu3DCharacterSelect : Menu3D
{
	public GameObject playerAnimatorPrefab;
	public GameObject confettiPrefab;
	/// <summary>
	/// Maps each grid slot (0..17) to an index into PlayerPublic.playerPublic.characters. It is
	/// read as characterOrder[slot] wherever a character's data is needed.
	/// </summary>
	public List<int> characterOrder = new List<int>();
	
	/// <summary>
	/// Starts with the one template tile already in the scene. InstantiateMenu clones it 17 times,
	/// so list index equals grid slot.
	/// </summary>
	public List<GameObject> characterObjs = new List<GameObject>();
	public List<GameObject> characterNames = new List<GameObject>();
	/// <summary>
	/// Starts with one template icon. Clones are appended per extra controller, so index i belongs
	/// to controller i.
	/// </summary>
	public List<GameObject> controllers = new List<GameObject>();
	public List<GameObject> smallControllers = new List<GameObject>();
	
	/// <summary>
	/// Grid slot each controller's cursor is on. It is only meaningful as a highlight while the
	/// matching playerJoined entry is true.
	/// </summary>
	public List<int> activeCharacters = new List<int>();
	public List<bool> playerJoined = new List<bool>();
	public List<bool> playerSelected = new List<bool>();
	
	/// <summary>
	/// Vertical gap between a tile and its name label. PlayerSelect raises the label by 2 and
	/// PlayerUnselect drops it back to this offset.
	/// </summary>
	float textYoffset = 4.4f;
	/// <summary>
	/// Strength of the "menuFadeOut" decal used to dim tiles that no cursor is on.
	/// </summary>
	float playerDecalAmount = 0.7f;
	
	bool breakSounds = false;
	
	public Color notSelectedColor;
	
	public MenuObj teamSelect;
	public MenuObj levelSelect;
	public MenuObj ffaSelect;
	
	/// <summary>
	/// Unscaled tile size, captured before any tile is grown. Active tiles are scaled to coSize *
	/// 1.075 and inactive ones back to coSize.
	/// </summary>
	Vector3 coSize = new Vector3();
	
	public override void InstantiateMenu ()
	{
		// Per-controller setup. Starting slots are 2, 3 and 1 for controllers 0, 1 and 2, and slot
		// 4 for every later controller.
		for (int i = 0; i < MenuManager.menuManager.controllers; i++)
		{
			switch (i)
			{
				case 0:
					activeCharacters.Add(2);
					break;
				case 1:
					activeCharacters.Add(3);
					break;
				case 2:
					activeCharacters.Add(1);
					break;
				default:
					activeCharacters.Add(4);
					break;
			}
			
			playerJoined.Add(false);
			playerSelected.Add(false);
			
			// Controller 0 uses the template objects as they are. Every other controller gets
			// clones, appended in order so that index i lines up.
			if (i != 0)
			{
				GameObject controller = Instantiate(controllers[0], controllers[0].transform.position, controllers[0].transform.rotation) as GameObject;
				controller.transform.parent = transform;
				controllers.Add(controller);
				
				GameObject smallController = Instantiate(smallControllers[0], smallControllers[0].transform.position, smallControllers[0].transform.rotation) as GameObject;
				smallController.transform.parent = transform;
				smallControllers.Add(smallController);
			}
			
			controllers[i].name = "Controller" + i;
			// Icons step 5.5 units to the right per controller. For example, controller 3 sits
			// 16.5 units right of the template.
			controllers[i].transform.localPosition += new Vector3(5.5f * i, 0, 0);
			controllers[i].GetComponent<tk2dSprite>().color = notSelectedColor;
			
			smallControllers[i].transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			smallControllers[i].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[i];
			smallControllers[i].GetComponent<Renderer>().enabled = false;
			smallControllers[i].transform.GetChild(0).GetComponent<Renderer>().enabled = false;
		}
		
		// For these two languages every controller icon is shifted a further 3 units right.
		if (Options.currentOptions.language == GameManager.Language.rus ||
			Options.currentOptions.language == GameManager.Language.fra)
		{
			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].transform.localPosition += new Vector3(3, 0, 0);
			}
		}
		
		// Read here, before any tile is cloned or scaled, so it holds the template's base scale.
		coSize = characterObjs[0].transform.localScale;
		
		base.InstantiateMenu();

		// Spawn Character Objs
		int rowAdd = 0;
		
		// Builds the 6-wide grid. rowAdd is 0 for slots 0-5, -1 for 6-11 and -2 for 12-17. Slot 8,
		// for example, is offset (18, -9, -10).
		for (int i = 0; i < 18; i++)
		{
			if (i == 6)
			{
				rowAdd--;
			}
			else if (i == 12)
			{
				rowAdd--;
			}
			
			if (i != 0)
			{
				GameObject newCharacterObj = Instantiate(characterObjs[0], 
														 characterObjs[0].transform.position, 
														 characterObjs[0].transform.rotation) as GameObject;
				
				newCharacterObj.transform.parent = transform;
				newCharacterObj.transform.localPosition += new Vector3(9 * (i % 6), rowAdd * 9, 10 * rowAdd);
				characterObjs.Add(newCharacterObj);
			}
			
			// All three tile parts start fully decaled, matching the inactive look that
			// SetActiveLink restores with a value of 1.
			characterObjs[i].transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", 1);
			characterObjs[i].transform.GetChild(1).GetComponent<Renderer>().material.SetFloat("_DecalAmount", 1);
			characterObjs[i].transform.GetChild(3).GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", 1);
			
			characterObjs[i].name = "CharacterObj" + i;
			// Child 3 is the colour ring. It starts fully in the neutral colour and is split
			// between cursor colours later.
			SetActiveLinkColor(characterObjs[i].transform.GetChild(3).gameObject, new List<Color>{notSelectedColor}, true);
			
			int cIndex = characterOrder[i];
			
			GameObject newCharacterName = GameManager.gameManager.text3DManager.SpawnText3D(PlayerPublic.playerPublic.characters[cIndex].characterName, notSelectedColor, Vector3.zero, 0, 0.4f, Text3DManager.Text3DAlign.Center);
			newCharacterName.AddComponent<Menu3DPop>();
			
			newCharacterName.transform.parent = transform;
			// Labels are placed from the template tile's position plus the same grid offset,
			// shifted down by textYoffset. Scale zero keeps them hidden until SetActiveText grows
			// them.
			newCharacterName.transform.localPosition = characterObjs[0].transform.localPosition + new Vector3((i % 6) * 9, rowAdd * 9 - textYoffset, 0);
			newCharacterName.transform.localScale = Vector3.zero;
			
			characterNames.Add(newCharacterName);
			
			if (MenuManager.menuManager.allowMouseControl)
			{
				// The existing mouse link is reused for slot 0. Each other slot gets a cloned link
				// carrying its slot index, which MouseChangeActiveLink later reads as
				// indexVector.y.
				if (i == 0)
				{
					mouseControl.mouseLinks[0].t.position = characterObjs[i].transform.position;
				}
				else
				{
					Transform newMouseLink = (Instantiate(mouseControl.mouseLinks[0].t.gameObject, characterObjs[i].transform.position, Quaternion.identity) as GameObject).transform;
					newMouseLink.parent = mouseControl.transform;
					
					mouseControl.mouseLinks.Add(new MenuMouseControl.MouseLink(newMouseLink, i));
				}
			}
			
			// Set scale
			for (int c = 0; c < newCharacterName.transform.childCount; c++)
			{
				newCharacterName.transform.GetChild(c).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450);
			}
			
			newCharacterName.SetActive(true);
		}
		
		if (MenuManager.menuManager.allowMouseControl)
		{
			// Run only after all 18 links exist, so every link gets a rect.
			mouseControl.CalculateRects();
		}
		
		// Players setup
		for (int i = 0; i < 18; i++)
		{
			int cIndex = characterOrder[i];
			GameObject playerObj;
			
			if (PlayerPublic.playerPublic.characters[cIndex].customAnimatorStory)
			{
				playerObj = Instantiate(PlayerPublic.playerPublic.characters[cIndex].customAnimatorStory, Vector3.zero, Quaternion.identity) as GameObject;
			}
			else
			{
				playerObj = Instantiate(playerAnimatorPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			}
			
			playerObj.transform.parent = characterObjs[i].transform;
			playerObj.transform.localPosition = new Vector3(0, 0.5813648f, 0.8450891f);
			playerObj.transform.localEulerAngles = new Vector3(270, 0, 0);
			// Every model is first forced to size 2. Custom animators are then overridden to 0.8
			// and resized.
			playerObj.GetComponent<PlayerVisuals>().ForceSizeValue(2);
			
			if (PlayerPublic.playerPublic.characters[cIndex].customAnimatorStory)
			{
				playerObj.GetComponent<PlayerVisuals>().ForceSizeValue(0.8f);
				playerObj.GetComponent<PlayerVisuals>().UpdateSize();
			}
			
			playerObj.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[cIndex], -1, true);
			playerObj.GetComponent<PlayerVisuals>().UpdateOrthographic(0.05f);
			
			playerObj.GetComponent<PlayerVisuals>().SetDecal("menuFadeOut", playerDecalAmount);
			
			playerObj.GetComponent<StoryAnimator>().SetCharacterSpeed(-1);
			playerObj.GetComponent<StoryAnimator>().SetFacialExpression(PlayerPublic.playerPublic.characters[cIndex].standardExpression);
		}
		
		// Controller 0 is joined from the start. snap skips the join sound and the tweens, so the
		// first tile appears already highlighted.
		PlayerJoin(0, true);
	}
	
	/// <summary>
	/// Refreshes lock visuals each time the menu opens and re-highlights tiles that joined
	/// controllers are on.
	/// </summary>
	public override void ActivateMenu ()
	{
		base.ActivateMenu();
		
		// Check unlocks
		for (int i = 0; i < 18; i++)
		{
			int cIndex = characterOrder[i];
			
			// Child 9 is the tile object expected to carry the Animator and PlayerVisuals. A small
			// manual Update is done before its shader is swapped.
			characterObjs[i].transform.GetChild(9).GetComponent<Animator>().Update(0.01f);
			
			// Unlocks are indexed by grid slot, the same way IsCharacterOccupied reads them. A
			// locked tile gets the locked shader and decal, and its child 8 renderer is shown.
			if (!MenuManager.menuManager.gameProgression.unlocks[i])
			{
				characterObjs[i].transform.GetChild(9).GetComponent<PlayerVisuals>().UpdateShader("Priritix/AlphaVertexLitZDecal");
				characterObjs[i].transform.GetChild(9).GetComponent<PlayerVisuals>().SetDecal("menuLocked", 1f);
				characterObjs[i].transform.GetChild(8).GetComponent<Renderer>().enabled = true;
			}
			else
			{
				characterObjs[i].transform.GetChild(9).GetComponent<PlayerVisuals>().UpdateShader("Priritix/Diffuse Outlined O");
				characterObjs[i].transform.GetChild(9).GetComponent<PlayerVisuals>().SetDecal("menuFadeOut", playerDecalAmount);
				characterObjs[i].transform.GetChild(8).GetComponent<Renderer>().enabled = false;
			}
		}
		
		// Runs after the lock pass, so a joined controller's tile drops its fade even though the
		// pass above re-applied it.
		for (int i = 0; i < playerJoined.Count; i++)
		{
			if (playerJoined[i])
			{
				characterObjs[activeCharacters[i]].transform.GetChild(9).GetComponent<PlayerVisuals>().SetDecal("menuFadeOut", 0);
			}
		}
		
		breakSounds = false;
		
		if (MenuManager.menuManager.allowMouseControl && MenuManager.menuManager.showMouseIcons)
		{
			for (int i = 0; i < smallControllers.Count; i++)
			{
				// keyboardController is one-based here: a value of 1 marks controller 0 with the
				// keyboard sprite.
				if (i == Options.currentOptions.keyboardController - 1)
				{
					smallControllers[i].GetComponent<tk2dSprite>().SetSprite("joinControllerPC");
					controllers[i].GetComponent<tk2dSprite>().SetSprite("joinControllerPC");
				}
				else
				{
					smallControllers[i].GetComponent<tk2dSprite>().SetSprite("joinController");
					controllers[i].GetComponent<tk2dSprite>().SetSprite("joinController");
				}
			}
		}
	}
	
	public override void SetMenuButtons ()
	{
		base.SetMenuButtons();
		
		// Six button slots. Only the first ("Back") and last ("Join/Select") are labelled.
		MenuManager.menuManager.SetMenuButtonsList(new List<string> { "Back", "", "", "", "", "Join/Select" });
		MenuManager.menuManager.UpdateMenuButtons();
	}
	
	/// <summary>
	/// Plays the character's "selected" clip when it has sounds. If a source comes back, the model
	/// lip-syncs to it through SetTalk.
	/// </summary>
	void PlayerCharacerSelected(StoryAnimator sAnimator, PlayerPublic.Character c)
	{
		if (c.hasSounds)
		{
			AudioSource source = MenuManager.menuManager.PlaySound(new List<AudioClip>() { c.s_selected });
			
			if (source)
			{
				sAnimator.SetTalk(true, source);
			}			
		}
	}
	
	/// <summary>
	/// Marks a controller as joined and moves its cursor off any tile that is locked or already
	/// held by another joined or selected controller. It then shows the controller's icon, colours
	/// and highlight. snap places things instantly and stays silent.
	/// </summary>
	void PlayerJoin (int controller, bool snap)
	{
		playerJoined[controller] = true;

		// Join sound
		if (!snap) // Only play non-snap
		{
			MenuManager.menuManager.s_PlayerJoin.PlaySound();
		}

		// Find a character that isn't with someone

		if (IsCharacterOccupied(activeCharacters[controller], controller, true))
		{
			// Steps right with AddToActive. Right steps roll within a row, so from slot 5 the next
			// try is slot 0, and the search cycles through the six tiles of the starting row.
			// After 18 tries it stops on whichever slot it reached.
			int newChar = AddToActive(activeCharacters[controller], 1, 0);
			
			for (int z = 0; IsCharacterOccupied(newChar, controller, true) && z < 18; z++)
			{
				newChar = AddToActive(newChar, 1, 0);
			}
			
			activeCharacters[controller] = newChar;
		}
		
		SetActiveLink(characterObjs[activeCharacters[controller]], true, false);
		
		smallControllers[controller].GetComponent<Renderer>().enabled = true;
		smallControllers[controller].transform.GetChild(0).GetComponent<Renderer>().enabled = true;
		
		MoveSmallController(controller, characterObjs[activeCharacters[controller]], true);
		
		// Joining overwrites the tile's ring and label with this controller's colour alone, even
		// if other unselected cursors already share the tile.
		SetActiveLinkColor(characterObjs[activeCharacters[controller]].transform.GetChild(3).gameObject, new List<Color>{PlayerPublic.playerPublic.controllerColors[controller]}, snap);
		SetActiveText(characterNames[activeCharacters[controller]], new List<Color>{PlayerPublic.playerPublic.controllerColors[controller]}, true, snap);
		
		LeanTween.cancel(controllers[controller]);
		LeanTween.scale(controllers[controller], Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
		controllers[controller].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[controller];
		
	}
	
	/// <summary>
	/// Marks a controller as not joined and hands its tile back to any other joined controllers
	/// still on it. If none remain, the tile returns to the neutral, inactive look.
	/// </summary>
	void PlayerUnjoin (int controller)
	{
		playerJoined[controller] = false;
		
		List<Color> colorList = new List<Color>();
		
		for (int i = 0; i < activeCharacters.Count; i++)
		{
			if (i != controller && playerJoined[i] && activeCharacters[i] == activeCharacters[controller])
			{
				colorList.Add(PlayerPublic.playerPublic.controllerColors[i]);
			}
		}
		
		if (colorList.Count == 0)
		{			
			SetActiveLink(characterObjs[activeCharacters[controller]], false, false);
			
			SetActiveLinkColor(characterObjs[activeCharacters[controller]].transform.GetChild(3).gameObject, new List<Color>{notSelectedColor}, false);
			SetActiveText(characterNames[activeCharacters[controller]], new List<Color>{notSelectedColor}, false, false);
		}
		else
		{
			SetActiveLink(characterObjs[activeCharacters[controller]], true, false);
			SetActiveLinkColor(characterObjs[activeCharacters[controller]].transform.GetChild(3).gameObject, colorList, false);
			SetActiveText(characterNames[activeCharacters[controller]], colorList, true, false);
		}

		smallControllers[controller].GetComponent<Renderer>().enabled = false;
		smallControllers[controller].transform.GetChild(0).GetComponent<Renderer>().enabled = false;
		
		LeanTween.cancel(controllers[controller]);
		// The unjoined icon shrinks to 0.7 and turns neutral, the reverse of the full-size
		// coloured icon set in PlayerJoin.
		LeanTween.scale(controllers[controller], new Vector3(0.7f, 0.7f, 0.7f), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
		controllers[controller].GetComponent<tk2dSprite>().color = notSelectedColor;
	}
	
	/// <summary>
	/// Locks a controller onto its tile. The model dances and the label rises.
	/// </summary>
	void PlayerSelect (int controller)
	{
		// Random dance
		float rFloat = Random.Range(0, 1.0f);
		characterObjs[activeCharacters[controller]].GetComponentInChildren<StoryAnimator>().CharacterDance(rFloat);
		characterObjs[activeCharacters[controller]].GetComponentInChildren<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Happy, 1f, false);
		
		// Must be set before the loop below. Once this controller is selected, IsCharacterOccupied
		// reports the tile as taken for every other controller, so ChangeActiveLink pushes their
		// cursors to another tile.
		playerSelected[controller] = true;
		
		// Deactivate color and say name
		for (int i = 0; i < activeCharacters.Count; i++)
		{
			if (i != controller && playerJoined[i] && activeCharacters[i] == activeCharacters[controller])
			{
				ChangeActiveLink(new Vector2(1, 0), i);
			}
		}
		
		// The tile's slot is mapped through characterOrder to find the character whose selected
		// sound is played.
		PlayerCharacerSelected(characterObjs[activeCharacters[controller]].GetComponentInChildren<StoryAnimator>(), PlayerPublic.playerPublic.characters[characterOrder[activeCharacters[controller]]]);
		MenuManager.menuManager.s_Confirm2.PlaySound();
		
		Vector3 newTextSpot = characterNames[activeCharacters[controller]].transform.localPosition;
		newTextSpot.y = characterObjs[activeCharacters[controller]].transform.localPosition.y - textYoffset + 2;
		
		LeanTween.moveLocal(characterNames[activeCharacters[controller]], newTextSpot , 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad);
		// Children 4 and up hold one marker per controller. Controller c turns on child c + 4.
		characterObjs[activeCharacters[controller]].transform.GetChild(controller + 4).gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Undoes PlayerSelect: stops the celebration, restores the standard expression and lowers the
	/// label back to textYoffset below the tile.
	/// </summary>
	void PlayerUnselect (int controller)
	{
		MenuManager.menuManager.s_Back.PlaySound();
		characterObjs[activeCharacters[controller]].GetComponentInChildren<StoryAnimator>().StopCelebrate();
		characterObjs[activeCharacters[controller]].GetComponentInChildren<StoryAnimator>().SetFacialExpression(PlayerPublic.playerPublic.characters[characterOrder[activeCharacters[controller]] % PlayerPublic.playerPublic.characters.Count].standardExpression);
		
		playerSelected[controller] = false;
		
		Vector3 newTextSpot = characterNames[activeCharacters[controller]].transform.localPosition;
		newTextSpot.y = characterObjs[activeCharacters[controller]].transform.localPosition.y - textYoffset;
		
		LeanTween.moveLocal(characterNames[activeCharacters[controller]], newTextSpot , 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutQuad);
		// All four controller markers (children 4-7) on the tile are switched off, not just this
		// controller's.
		for (int i = 0; i < 4; i++)
		{
			characterObjs[activeCharacters[controller]].transform.GetChild(i + 4).gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Waits the given seconds, then spawns confetti at the position and destroys it 4 seconds
	/// later.
	/// </summary>
	IEnumerator SpawnConfetti (float wait, Vector3 position)
	{
		yield return new WaitForSeconds(wait);
		
		GameObject confetti = Instantiate(confettiPrefab, position, Quaternion.identity) as GameObject;
		Destroy(confetti, 4.0f);
	}
	
	/// <summary>
	/// A confirm press means one of three things. When every joined controller has selected,
	/// controller 0 moves on to the team or free-for-all menu. Otherwise an unjoined controller
	/// joins, and a joined one selects. A press from an already selected controller does nothing
	/// unless it is controller 0 advancing.
	/// </summary>
	public override void PressLink (int controller)
	{
        MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);

        if (controller == 0 && AllSelected())
		{
			MenuManager.menuManager.s_Confirm2.PlaySound();

            if (GameManager.gameManager.teamMode)
			{
				MenuManager.menuManager.ChangeMenu(teamSelect);
			}
			else
			{
				MenuManager.menuManager.ChangeMenu(ffaSelect);
			}
		}
		else if (!playerJoined[controller])
		{
			PlayerJoin (controller, false);
		}
		else if (!playerSelected[controller])
		{
			PlayerSelect(controller);
		}
	}
	
	/// <summary>
	/// Unjoined controllers are ignored. Because controller 0 is joined from the start and
	/// PressBack never unjoins it, controller 0 must itself have selected before this returns true
	/// for it.
	/// </summary>
	bool AllSelected ()
	{
		for (int i = 0; i < playerJoined.Count; i++)
		{
			if (playerJoined[i] && !playerSelected[i])
			{
				return false;
			}
		}
		
		return true;
	}
	
	public override void PressBackMouse (int controller)
	{
		// The incoming index is replaced with the keyboard controller (one-based option). A mouse
		// back from controller 0 is ignored, so the mouse alone cannot leave the menu.
		controller = Options.currentOptions.keyboardController - 1;
		
		if (controller != 0 && playerJoined[controller])
		{
			PressBack(controller);
		}
	}
	
	/// <summary>
	/// Back unwinds one step. Controller 0 goes from selected to unselected, then leaves to
	/// superMenu when one is set. Other controllers go from selected to unselected to unjoined.
	/// </summary>
	public override void PressBack (int controller)
	{
        MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);

        if (controller == 0)
		{
			if (playerSelected[controller])
			{
				PlayerUnselect(controller);
			}
			else
			{
				if (superMenu)
				{
					MenuManager.menuManager.ChangeMenu(superMenu);
				}
			}
		}
		else
		{
			if (playerSelected[controller])
			{
				PlayerUnselect(controller);
			}
			else if (playerJoined[controller])
			{
				PlayerUnjoin(controller);
			}
		}
		
	}
	
	/// <summary>
	/// Icons sit right of the tile and stack downward by 1.3 per controller. For example,
	/// controller 2 sits at y + 0.4. The -10 z keeps them in front of the tile.
	/// </summary>
	public void MoveSmallController (int controller, GameObject link, bool snap)
	{
		if (snap)
		{
			smallControllers[controller].transform.localPosition = link.transform.localPosition + new Vector3(3.6f, 3 - controller * 1.3f, -10);
		}
		else
		{
			LeanTween.cancel(smallControllers[controller]);
			LeanTween.moveLocal(smallControllers[controller], link.transform.localPosition + new Vector3(3.6f, 3 - controller * 1.3f, -10), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCirc);
		}
	}
	
	/// <summary>
	/// Active tiles clear the model's decal and the _DecalAmount on parts 0, 1 and 3/0, and scale
	/// to 1.075 × coSize. Inactive tiles restore the fade and base size.
	/// </summary>
	public override void SetActiveLink (GameObject link, bool active, bool snap)
	{
		link.GetComponentInChildren<PlayerVisuals>().SetDecal(active ? "" : "menuFadeOut", playerDecalAmount);
		
		link.transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", active ? 0 : 1);
		link.transform.GetChild(1).GetComponent<Renderer>().material.SetFloat("_DecalAmount", active ? 0 : 1);
		link.transform.GetChild(3).GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", active ? 0 : 1);
		
		if (snap)
		{
			link.transform.localScale = coSize * (active ? 1.075f : 1);
			GetComponentInChildren<PlayerVisuals>().SetDecal("menuFadeOut", 1f, -1, false);
		}
		else
		{
			LeanTween.cancel(link);
			LeanTween.scale(link, coSize * (active ? 1.075f : 1), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
		}
	}
	
	/// <summary>
	/// Snaps back to base size before tweening up again, so a tile that is already active visibly
	/// pops when another cursor lands on it.
	/// </summary>
	public void Repop (GameObject link)
	{
		LeanTween.cancel(link);
		link.transform.localScale = coSize;
		LeanTween.scale(link, coSize * 1.075f, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
	}
	
	/// <summary>
	/// Splits 24 ring segments evenly among the colours. With 3 colours, colorSize is 8: children
	/// 0-7 get colour 0, 8-15 colour 1 and 16-23 colour 2. The list must not be empty, since the
	/// integer division would throw.
	/// </summary>
	public void SetActiveLinkColor (GameObject link, List<Color> colorList, bool snap)
	{
		int colorSize = 24 / colorList.Count;
		int currentColor = 0;
		int cutOff = colorSize;
		
		Transform t = link.transform;
		
		// Snap colors
		if (snap)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				if (i >= cutOff)
				{
					cutOff += colorSize;
					currentColor++;
				}
				
				t.GetChild(i).GetComponent<Renderer>().material.color = colorList[currentColor];
			}
		}
		else
		{
			for (int i = 0; i < t.childCount; i++)
			{
				if (i >= cutOff)
				{
					cutOff += colorSize;
					currentColor++;
				}
				
				StartCoroutine(ColorTo(t.GetChild(i).GetComponent<Renderer>().material, colorList[currentColor]));
			}
		}
	}
	
	/// <summary>
	/// Lerps the material colour over 0.15 s of scaled time, then sets the exact target, so the end
	/// colour is exact even when frames overshoot.
	/// </summary>
	IEnumerator ColorTo (Material m, Color c)
	{
		Color startColor = m.color;
		
		for (float f = 0; f < 0.15f; f += Time.deltaTime)
		{
			m.color = Color.Lerp(startColor, c, f / 0.15f);
			yield return 0;
		}
		
		m.color = c;
	}
	
	/// <summary>
	/// When several cursors share a tile, one of their colours is picked at random for the label.
	/// Active labels scale to 0.4 and inactive ones to zero, which hides them.
	/// </summary>
	public void SetActiveText (GameObject link, List<Color> colorList, bool active, bool snap)
	{
		Color c = colorList[Random.Range(0, colorList.Count)];
		
		Transform t = link.transform;
		
		// Cancelling first stops any running label tween on the object, including the raise or
		// lower from PlayerSelect and PlayerUnselect.
		LeanTween.cancel(link);
		
		if (snap)
		{
			t.localScale = active ? new Vector3(0.4f, 0.4f, 1) : new Vector3(0, 0, 1);
			
			for (int i = 0; i < t.childCount; i++)
			{
				t.GetChild(i).GetComponent<Renderer>().material.color = c;
			}
		}
		else
		{
			LeanTween.scale(link, active ? new Vector3(0.4f, 0.4f, 1) : new Vector3(0, 0, 1), active ? 0.2f : 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
			
			for (int i = 0; i < t.childCount; i++)
			{
				StartCoroutine(ColorTo(t.GetChild(i).GetComponent<Renderer>().material, c));
			}
		}
	}
	
	/// <summary>
	/// Mouse version of ChangeActiveLink. It always acts for the keyboard controller and jumps
	/// straight to the hovered slot instead of stepping. Unlike the stick version, it does nothing
	/// if the slot is locked or selected by someone else.
	/// </summary>
	public override void MouseChangeActiveLink (Vector2 indexVector, int controller)
	{
		// Joined
		controller = Options.currentOptions.keyboardController - 1;
		if (!playerJoined[controller]) return;
		
		// Selected
		if (playerSelected[controller]) return;
		
		// The hovered mouse link's index is passed in y. It equals the grid slot given to that
		// link in InstantiateMenu.
		int newActiveCharacter = (int)indexVector.y;
		
		if (activeCharacters[controller] == newActiveCharacter) return;
		
		if (IsCharacterOccupied(newActiveCharacter, controller, false)) return;
		
		// Colours of the other joined cursors still on the old tile. If none remain, the old tile
		// is dimmed and its label hidden. Otherwise the label keeps showing one of their colours.
		List<Color> colorList = new List<Color>();
		
		for (int i = 0; i < activeCharacters.Count; i++)
		{
			if (i != controller && playerJoined[i] && activeCharacters[i] == activeCharacters[controller])
			{
				colorList.Add(PlayerPublic.playerPublic.controllerColors[i]);
			}
		}
		
		if (colorList.Count == 0)
		{
			colorList.Add(notSelectedColor);
			
			SetActiveLink(characterObjs[activeCharacters[controller]], false, false);
			SetActiveText(characterNames[activeCharacters[controller]], colorList, false, false);
		}
		else
		{
			SetActiveText(characterNames[activeCharacters[controller]], colorList, true, false);
		}
		
		SetActiveLinkColor(characterObjs[activeCharacters[controller]].transform.GetChild(3).gameObject, colorList, false);
		
		activeCharacters[controller] = newActiveCharacter;
		
		colorList = new List<Color>();
		
		// This controller is included here, so the list has at least one entry. More than one
		// means the new tile was already active, and it is re-popped instead of activated.
		for (int i = 0; i < activeCharacters.Count; i++)
		{
			if (playerJoined[i] && activeCharacters[i] == newActiveCharacter)
			{
				colorList.Add(PlayerPublic.playerPublic.controllerColors[i]);
			}
		}
		
		MoveSmallController(controller, characterObjs[activeCharacters[controller]], false);
		
		if (colorList.Count > 1)
		{
			Repop(characterObjs[activeCharacters[controller]]);
		}
		else
		{
			SetActiveLink(characterObjs[activeCharacters[controller]], true, false);
		}
		
		SetActiveLinkColor(characterObjs[activeCharacters[controller]].transform.GetChild(3).gameObject, colorList, false);
		// The label shows only the arriving controller's colour, while the ring is split among
		// everyone on the tile.
		SetActiveText(characterNames[activeCharacters[controller]], new List<Color> { PlayerPublic.playerPublic.controllerColors[controller] }, true, false);
		
		MenuManager.menuManager.s_CharacterChange.PlaySound();
	}
	
	public override void PressLinkMouse (int controller, int buttonIndex = -1)
	{
		// A mouse click acts for the keyboard controller. If that controller and controller 0 are
		// both selected, the click is sent as controller 0 so it can advance the menu through
		// PressLink.
		controller = Options.currentOptions.keyboardController - 1;
		
		if (playerJoined[controller] && playerSelected[controller] && playerJoined[0] && playerSelected[0])
		{
			controller = 0;
		}
		
		PressLink(controller);
	}
	
	/// <summary>
	/// Moves a joined, unselected cursor by one grid step and repaints both the old and new tiles.
	/// Only locked tiles and tiles selected by others are skipped. Joined but unselected cursors
	/// can share a tile, which is why ring colours are split.
	/// </summary>
	public override void ChangeActiveLink (Vector2 dirVector, int controller)
	{
		// Joined
		if (!playerJoined[controller]) return;
		
		// Selected
		if (playerSelected[controller]) return;
		
		int x = (int)dirVector.x;
		int y = (int)dirVector.y;
		
		int newActiveCharacter = AddToActive(activeCharacters[controller], x, y);
		int idLimit = 0;
		
		// First tries up to six more steps in the same direction, then up to 18 steps through the
		// slots in order (wrapping 17 to 0). If everything is still occupied, the last slot tried
		// is used anyway.
		while (IsCharacterOccupied(newActiveCharacter, controller, false) && idLimit < 6)
		{
			idLimit++;
			newActiveCharacter = AddToActive(newActiveCharacter, x, y);
		}
		
		idLimit = 0;
		
		while (IsCharacterOccupied(newActiveCharacter, controller, false) && idLimit < 18)
		{
			idLimit++;
			newActiveCharacter = AddToActive(newActiveCharacter, 0, 0, true);
		}
		
		List<Color> colorList = new List<Color>();
		
		for (int i = 0; i < activeCharacters.Count; i++)
		{
			if (i != controller && playerJoined[i] && activeCharacters[i] == activeCharacters[controller])
			{
				colorList.Add(PlayerPublic.playerPublic.controllerColors[i]);
			}
		}
		
		if (colorList.Count == 0)
		{
			colorList.Add(notSelectedColor);
			
			SetActiveLink(characterObjs[activeCharacters[controller]], false, false);
			SetActiveText(characterNames[activeCharacters[controller]], colorList, false, false);
		}
		else
		{
			SetActiveText(characterNames[activeCharacters[controller]], colorList, true, false);
		}
		
		SetActiveLinkColor(characterObjs[activeCharacters[controller]].transform.GetChild(3).gameObject, colorList, false);
		
		activeCharacters[controller] = newActiveCharacter;
		
		colorList = new List<Color>();
		
		for (int i = 0; i < activeCharacters.Count; i++)
		{
			if (playerJoined[i] && activeCharacters[i] == newActiveCharacter)
			{
				colorList.Add(PlayerPublic.playerPublic.controllerColors[i]);
			}
		}
		
		MoveSmallController(controller, characterObjs[activeCharacters[controller]], false);
		
		if (colorList.Count > 1)
		{
			Repop(characterObjs[activeCharacters[controller]]);
		}
		else
		{
			SetActiveLink(characterObjs[activeCharacters[controller]], true, false);
		}
		
		SetActiveLinkColor(characterObjs[activeCharacters[controller]].transform.GetChild(3).gameObject, colorList, false);
		SetActiveText(characterNames[activeCharacters[controller]], new List<Color> { PlayerPublic.playerPublic.controllerColors[controller] }, true, false);
		
		MenuManager.menuManager.s_CharacterChange.PlaySound();
	}
	
	/// <summary>
	/// Turns a step into a new slot as active + x + 6y. Horizontal steps roll within the row: left
	/// from 0 gives 5, and right from 17 gives 12. Vertical steps wrap the grid: y = 1 from 14
	/// gives 2, and y = -1 from 3 gives 15. next adds one more and wraps 17 to 0.
	/// </summary>
	public int AddToActive (int active, int x, int y, bool next = false)
	{
		int newActive = active + x + y * 6;
		
		if (next)
		{
			newActive ++;
			
			if (newActive > 17)
			{
				newActive = 0;
			}
		}
		
		// Rolling
		if (x == -1)
		{
			if (newActive == -1 ||
				newActive == 5 ||
				newActive == 11)
			{
				newActive += 6;
			}
		}
		
		if (x == 1)
		{
			if (newActive == 6 ||
				newActive == 12 ||
				newActive == 18)
			{
				newActive -= 6;
			}
		}
		
		// Wrapping
		if (y == 1 && newActive > 17)
		{
			newActive -= 18;
		}
		else if (y == -1 && newActive < 0)
		{
			newActive += 18;
		}

		// Clamped
		newActive = Mathf.Clamp(newActive, 0, 17);

		return newActive;
	}
	
	/// <summary>
	/// Locked slots always count as occupied. Otherwise another controller blocks the slot if it
	/// has selected it, or, when joining is true, if it is merely joined on it. The given
	/// controller itself is never counted.
	/// </summary>
	public bool IsCharacterOccupied (int character, int controller, bool joining)
	{
		// If locked, then obviously occupied
		if (!MenuManager.menuManager.gameProgression.unlocks[character]) return true;
		
		for (int i = 0; i < activeCharacters.Count; i++)
		{
			if (i != controller)
			{
				if (playerSelected[i] || (joining && playerJoined[i]))
				{
					if (activeCharacters[i] == character)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
}
