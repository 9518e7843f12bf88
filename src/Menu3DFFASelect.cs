/*
 * A free-for-all lobby menu that lines up joined players and added bots on one podium and lets
 * controller 0 add bots, remove bots or move on to level select. Player slots are the shared key:
 * characterObjs, smallControllers and bot.botIndex are all indexed by slot. activePlayers holds
 * those slots in lineup order, and UpdateFFAPositions turns that order into spread-out positions.
 * A remove-bot mode, driven by removingBot and removeBot, changes what link, mouse, confirm and
 * back input do. DeactivateMenu clears the bots and lineup only when the menu was left with Back.
 */
using System.Collections.Generic;
using UnityEngine;

public class Menu3DFFASelect : Menu3D
{
	/// <summary>
	/// Supplies activeCharacters, characterOrder and playerJoined, all read here by player slot.
	/// </summary>
	public Menu3DCharacterSelect characterSelect;

	public MenuObj levelSelect;

	/// <summary>
	/// Row n holds n + 1 local positions along x, so a lineup of k players uses row k - 1.
	/// </summary>
	public List<List<TransactionManager.XYZRS>> FFAPlayerPositions = new List<List<TransactionManager.XYZRS>>();

	/// <summary>
	/// Element 0 is the template, which InstantiateMenu clones up to maxPlayers; indexed by player
	/// slot.
	/// </summary>
	public List<GameObject> smallControllers = new List<GameObject>();

	public List<GameObject> teamObjs = new List<GameObject>();

	/// <summary>
	/// The character object that skeletonAnimator currently stands in for, kept so ActivateMenu can
	/// put it back.
	/// </summary>
	private GameObject tempCharacterObj;

	public List<GameObject> characterObjs = new List<GameObject>();

	public List<Menu3DTeamSelect.Bot> bots = new List<Menu3DTeamSelect.Bot>();

	/// <summary>
	/// Player slots in lineup order; entry i goes to position i of the matching FFAPlayerPositions
	/// row.
	/// </summary>
	public List<int> activePlayers = new List<int>();

	public Menu3DTeamSelect.Bot removeBot;

	/// <summary>
	/// Marker shown over the targeted bot; its first two children hold the label text.
	/// </summary>
	public Transform removeBotObj;

	public GameObject skeletonAnimator;

	private bool removingBot;

	/// <summary>
	/// Set only by PressBack so DeactivateMenu knows to discard the bots and lineup.
	/// </summary>
	private bool pressBack;

	public override void InstantiateMenu()
	{
		base.InstantiateMenu();
		for (int i = 0; i < MenuManager.menuManager.maxPlayers; i++)
		{
			if (i != 0)
			{
				// Copies start at the template's world pose and are parented to this menu, so
				// every slot ends up with its own controller icon.
				GameObject controllerCopy = Object.Instantiate(smallControllers[0], smallControllers[0].transform.position, smallControllers[0].transform.rotation) as GameObject;
				controllerCopy.transform.parent = base.transform;
				smallControllers.Add(controllerCopy);
			}
			smallControllers[i].transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			smallControllers[i].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[i];
			smallControllers[i].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>()
				.color = PlayerPublic.playerPublic.controllerColors[i];
			smallControllers[i].SetActive(false);
		}
		GameObject title = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetMenuName("Free for all"), MenuManager.menuManager.normal3D, Vector3.zero, 0f, 0.9f, Text3DManager.Text3DAlign.Center, false);
		title.AddComponent<Menu3DPop>();
		title.transform.parent = base.transform;
		title.transform.localPosition = menuLinksAnchor.localPosition + new Vector3(0f, 0f, 0f);
		title.transform.localEulerAngles += new Vector3(0f, 0f, 0f);
		for (int j = 0; j < title.transform.childCount; j++)
		{
			// Only the z scale is overridden, giving each glyph child of the title depth while
			// keeping the text manager's normal x and y scale.
			title.transform.GetChild(j).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450f);
		}
		removeBotObj.GetChild(0).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuButton("Remove Bot");
		removeBotObj.GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuButton("Remove Bot");
		title.SetActive(true);
		AddTeamPositions();
		skeletonAnimator.GetComponent<PlayerVisuals>().Instantiate();
		skeletonAnimator.GetComponent<PlayerVisuals>().UpdateOrthographic(0.05f);
	}

	private void AddTeamPositions()
	{
		for (int i = 0; i < 6; i++)
		{
			// Rows must exist before the Add calls below index them.
			FFAPlayerPositions.Add(new List<TransactionManager.XYZRS>());
		}
		FFAPlayerPositions[0].Add(new TransactionManager.XYZRS(0f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[1].Add(new TransactionManager.XYZRS(0.7f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[1].Add(new TransactionManager.XYZRS(-0.7f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[2].Add(new TransactionManager.XYZRS(1.3f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[2].Add(new TransactionManager.XYZRS(0f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[2].Add(new TransactionManager.XYZRS(-1.3f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[3].Add(new TransactionManager.XYZRS(1.65f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[3].Add(new TransactionManager.XYZRS(0.55f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[3].Add(new TransactionManager.XYZRS(-0.55f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[3].Add(new TransactionManager.XYZRS(-1.65f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[4].Add(new TransactionManager.XYZRS(2.2f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[4].Add(new TransactionManager.XYZRS(1.1f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[4].Add(new TransactionManager.XYZRS(0f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[4].Add(new TransactionManager.XYZRS(-1.1f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[4].Add(new TransactionManager.XYZRS(-2.2f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[5].Add(new TransactionManager.XYZRS(2.5f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[5].Add(new TransactionManager.XYZRS(1.5f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[5].Add(new TransactionManager.XYZRS(0.5f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[5].Add(new TransactionManager.XYZRS(-0.5f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[5].Add(new TransactionManager.XYZRS(-1.5f, 1.212522f, 1.681214f, 0f, 3f));
		FFAPlayerPositions[5].Add(new TransactionManager.XYZRS(-2.5f, 1.212522f, 1.681214f, 0f, 3f));
	}

	public override void ActivateMenu()
	{
		base.ActivateMenu();
		pressBack = false;
		if (tempCharacterObj != null)
		{
			for (int i = 0; i < characterObjs.Count; i++)
			{
				if (characterObjs[i] == skeletonAnimator)
				{
					characterObjs[i] = tempCharacterObj;
				}
			}
			LeanTween.cancel(tempCharacterObj);
			tempCharacterObj.transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
			tempCharacterObj = null;
		}
		LeanTween.cancel(skeletonAnimator);
		skeletonAnimator.transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
		for (int j = 0; j < smallControllers.Count; j++)
		{
			smallControllers[j].SetActive(false);
		}
		for (int k = 0; k < activePlayers.Count; k++)
		{
			smallControllers[activePlayers[k]].SetActive(true);
		}
		for (int l = 0; l < characterSelect.activeCharacters.Count; l++)
		{
			// Characters with a custom animator are parked, and skeletonAnimator takes their place
			// in characterObjs; tempCharacterObj keeps only the latest one swapped.
			if ((bool)PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[l]]].customAnimator)
			{
				characterObjs[l].transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
				tempCharacterObj = characterObjs[l];
				characterObjs[l] = skeletonAnimator;
			}
			characterObjs[l].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[l]]], -1, addAccessory: true);
			// activePlayers survives re-activation unless Back cleared it, so only newly joined
			// slots are appended and snapped to the podium.
			if (characterSelect.playerJoined[l] && !activePlayers.Contains(l))
			{
				activePlayers.Add(l);
				smallControllers[l].SetActive(true);
				MoveSmallController(l, teamObjs[0], snap: true, isBot: IsBot(l) != -1);
			}
		}
		if (MenuManager.menuManager.allowMouseControl && MenuManager.menuManager.showMouseIcons)
		{
			for (int m = 0; m < smallControllers.Count; m++)
			{
				// keyboardController is stored one-based, so a value of 3 gives slot 2 the PC
				// icon, and 0 matches no slot.
				if (m == Options.currentOptions.keyboardController - 1)
				{
					smallControllers[m].GetComponent<tk2dSprite>().SetSprite("joinControllerPC");
				}
				else
				{
					smallControllers[m].GetComponent<tk2dSprite>().SetSprite("joinController");
				}
			}
		}
		SetMenuButtons();
		UpdateFFAPositions(true);
	}

	/// <summary>
	/// Reparents each lineup member to teamObjs[0], passes its 1-based place to FFAAnimation and
	/// tweens it to its place in the row for the current count. Example: 3 active players use row
	/// 2, at x = 1.3, 0 and -1.3. Humans are coloured from their selected character and bots from
	/// their face. An empty lineup runs no iterations.
	/// </summary>
	private void UpdateFFAPositions(bool setJersey)
	{
		for (int i = 0; i < activePlayers.Count; i++)
		{
			characterObjs[activePlayers[i]].transform.parent = teamObjs[0].transform;
			characterObjs[activePlayers[i]].GetComponent<StoryAnimator>().FFAAnimation(i + 1);
			if (setJersey)
			{
				int botListIndex = IsBot(activePlayers[i]);
				if (botListIndex == -1)
				{
					characterObjs[activePlayers[i]].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[activePlayers[i]]]], -1, addAccessory: true);
				}
				else
				{
					characterObjs[activePlayers[i]].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botListIndex].face], -1, addAccessory: true);
				}
			}
			LeanTween.moveLocal(characterObjs[activePlayers[i]], FFAPlayerPositions[activePlayers.Count - 1][i].XYZ(), 0.15f).setIgnoreTimeScale(useUnScaledTime: true).setEase(LeanTweenType.easeOutCubic);
		}
	}

	public override void ChangeActiveLink(Vector2 dirVector, int controller)
	{
		if (!removingBot)
		{
			return;
		}
		if (controller != 0)
		{
			return;
		}
		int removeIndex = bots.IndexOf(removeBot);
		// The cast truncates, so only whole-unit x input moves the target; moves past either end
		// wrap. Example: with 3 bots, stepping left from index 0 gives -1, which wraps to 2.
		removeIndex += (int)dirVector.x;
		if (removeIndex < 0)
		{
			removeIndex = bots.Count - 1;
		}
		else if (removeIndex > bots.Count - 1)
		{
			removeIndex = 0;
		}
		ChangeRemoveBot(bots[removeIndex], Vector3.zero);
	}

	public override int UpdateMouse(Vector3 mouseInput)
	{
		if (removingBot)
		{
			for (int i = 0; i < bots.Count; i++)
			{
				// Hit box of 5 by 18 units, scaled by mouseScale and centred on the screen point
				// 10 world units above the bot's character; the first bot hit becomes the target
				// and ends the check.
				Rect rect = default(Rect);
				rect.width = 5f * MenuManager.mouseScale;
				rect.height = 18f * MenuManager.mouseScale;
				Vector3 screenPos = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(characterObjs[bots[i].botIndex].transform.position + new Vector3(0f, 10f, 0f));
				rect.x = screenPos.x - rect.width / 2f;
				rect.y = screenPos.y - rect.height / 2f;
				if (rect.Contains(mouseInput))
				{
					ChangeRemoveBot(bots[i], Vector3.zero);
					return 0;
				}
			}
		}
		return base.UpdateMouse(mouseInput);
	}

	public void MoveSmallController(int controller, GameObject link, bool snap, bool isBot)
	{
		smallControllers[controller].transform.GetChild(1).gameObject.SetActive(isBot);
		if (snap)
		{
			// Icons stack downward by 1.9 per slot, each with its own depth. Example: slot 2 lands
			// at the link plus (7.6, 0.2, -42). Snapping skips the tween, for the first placement.
			smallControllers[controller].transform.localPosition = link.transform.localPosition + new Vector3(7.6f, 4f - controller * 1.9f, -40 - controller);
			return;
		}
		LeanTween.cancel(smallControllers[controller]);
		LeanTween.moveLocal(smallControllers[controller], link.transform.localPosition + new Vector3(7.6f, 4f - controller * 1.9f, -40 - controller), 0.15f).setIgnoreTimeScale(useUnScaledTime: true).setEase(LeanTweenType.easeOutBack);
	}

	public override void SetMenuButtons()
	{
		bool active = true;
		bool active2 = false;
		if (bots.Count > 0 && !removingBot)
		{
			active2 = true;
		}
		if (TotalCharacters() >= 6 || removingBot)
		{
			active = false;
		}
		MenuManager.menuManager.SetXAlpha(CanContinue());
		// Slot order is Back, two blanks, Add Bot, Remove Bot, then the confirm label. Add Bot is
		// hidden at six participants or while removing, and Remove Bot is shown only when bots
		// exist and removal mode is off.
		MenuManager.menuManager.SetMenuButtonsList(new List<string>
		{
			"Back",
			string.Empty,
			string.Empty,
			active ? "Add Bot" : string.Empty,
			active2 ? "Remove Bot" : string.Empty,
			removingBot ? "Select" : (CanContinue() ? "Continue" : "Continue")
		});
		MenuManager.menuManager.UpdateMenuButtons();
	}

	private bool CanContinue()
	{
		bool result = false;
		// At least two participants, human or bot, are needed to continue.
		if (TotalCharacters() > 1)
		{
			result = true;
		}
		return result;
	}

	private int TotalCharacters()
	{
		int total = 0;
		for (int i = 0; i < characterSelect.activeCharacters.Count; i++)
		{
			// Humans count only when playerJoined is set for their slot, while every bot counts.
			if (characterSelect.playerJoined[i])
			{
				total++;
			}
		}
		for (int j = 0; j < bots.Count; j++)
		{
			total++;
		}
		return total;
	}

	private int IsBot(int index)
	{
		for (int i = 0; i < bots.Count; i++)
		{
			if (index == bots[i].botIndex)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Starts from slots 0–5, drops joined human slots and bot slots, and returns the lowest slot
	/// left. StartAddingBot calls it only while TotalCharacters() is below 6.
	/// </summary>
	private int GetFreeIndex()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < 6; i++)
		{
			list.Add(i);
		}
		for (int j = 0; j < characterSelect.activeCharacters.Count; j++)
		{
			if (characterSelect.playerJoined[j])
			{
				list.Remove(j);
			}
		}
		for (int k = 0; k < bots.Count; k++)
		{
			list.Remove(bots[k].botIndex);
		}
		return list[0];
	}

	private void PlayerCharacerAdded(StoryAnimator sAnimator, PlayerPublic.Character c)
	{
		if (c.hasSounds)
		{
			AudioSource audioSource = MenuManager.menuManager.PlaySound(new List<AudioClip> { c.s_selected });
			// The talk animation starts only if PlaySound returned a source.
			if ((bool)audioSource)
			{
				sAnimator.SetTalk(talking: true, audioSource);
			}
		}
	}

	public void StartAddingBot(int difficulty)
	{
		if (TotalCharacters() < 6)
		{
			Menu3DTeamSelect.Bot bot = new Menu3DTeamSelect.Bot();
			bot.face = GetRandomBotFace();
			bot.difficulty = difficulty;
			bot.botIndex = GetFreeIndex();
			// The new bot's controller icon is shown with its bot marker on, and the bot joins
			// both bots and activePlayers so it gets a lineup place.
			smallControllers[bot.botIndex].SetActive(true);
			MoveSmallController(bot.botIndex, teamObjs[0], snap: true, isBot: true);
			bots.Add(bot);
			activePlayers.Add(bot.botIndex);
			PlayerCharacerAdded(characterObjs[bot.botIndex].GetComponent<StoryAnimator>(), PlayerPublic.playerPublic.characters[bot.face]);
		}
		// Runs even when the cap blocked the add, so the existing lineup is still re-laid out and
		// recoloured.
		UpdateFFAPositions(setJersey: true);
	}

	private int GetRandomBotFace()
	{
		List<int> unlockedFaces = new List<int>();
		for (int i = 0; i < PlayerPublic.playerPublic.characters.Count; i++)
		{
			if (!PlayerPublic.playerPublic.characters[i].locked)
			{
				unlockedFaces.Add(i);
			}
		}
		// Draws at random from unlocked character indices and redraws while the face is held by a
		// joined human or an existing bot.
		int face = unlockedFaces[Random.Range(0, unlockedFaces.Count)];
		bool taken = true;
		while (taken)
		{
			taken = false;
			for (int j = 0; j < characterSelect.activeCharacters.Count; j++)
			{
				if (characterSelect.playerJoined[j] && characterSelect.characterOrder[characterSelect.activeCharacters[j]] == face)
				{
					taken = true;
					break;
				}
			}
			for (int k = 0; k < bots.Count; k++)
			{
				if (bots[k].face == face)
				{
					taken = true;
					break;
				}
			}
			if (taken)
			{
				face = unlockedFaces[Random.Range(0, unlockedFaces.Count)];
			}
		}
		return face;
	}

	public void RemoveBot(Menu3DTeamSelect.Bot bot, bool snap)
	{
		smallControllers[bot.botIndex].SetActive(false);
		if (snap)
		{
			// Snap reparents to the menu and parks at once; the animated path tweens to the same
			// park position and turns the character around, leaving its parent as it is.
			LeanTween.cancel(characterObjs[bot.botIndex]);
			characterObjs[bot.botIndex].transform.parent = base.transform;
			characterObjs[bot.botIndex].transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
		}
		else
		{
			LeanTween.cancel(characterObjs[bot.botIndex]);
			LeanTween.moveLocal(characterObjs[bot.botIndex], new Vector3(0f, -47.27232f, 76.72582f), 0.15f).setIgnoreTimeScale(useUnScaledTime: true).setEase(LeanTweenType.easeOutCubic);
			LeanTween.rotate(characterObjs[bot.botIndex], new Vector3(0f, 180f, 0f), 0.15f).setIgnoreTimeScale(useUnScaledTime: true).setEase(LeanTweenType.easeOutCubic);
		}
		// Removes the slot value, not a position, from activePlayers, so the remaining players
		// shift down and the re-layout closes the gap.
		activePlayers.Remove(bot.botIndex);
		bots.Remove(bot);
		UpdateFFAPositions(setJersey: true);
	}

	private void SetRemovingBot(bool set)
	{
		if (removingBot != set)
		{
			if (set)
			{
				// The marker is placed only on a real mode change: it drops in from 30 units above
				// on entering and rises 30 units on leaving.
				removeBotObj.position = characterObjs[removeBot.botIndex].transform.position + new Vector3(0f, 30f, 0f);
				LeanTween.move(removeBotObj.gameObject, characterObjs[removeBot.botIndex].transform.position + new Vector3(0f, 22f, -30f), 0.15f).setIgnoreTimeScale(useUnScaledTime: true).setEase(LeanTweenType.easeOutBack);
			}
			else
			{
				LeanTween.move(removeBotObj.gameObject, removeBotObj.position + new Vector3(0f, 30f, 0f), 0.15f).setIgnoreTimeScale(useUnScaledTime: true).setEase(LeanTweenType.easeInBack);
			}
		}
		removingBot = set;
		for (int i = 0; i < characterObjs.Count; i++)
		{
			if (set)
			{
				// Every character is faded first, and the target is then un-faded below. Calling
				// with set true while already removing therefore just moves the highlight.
				characterObjs[i].GetComponent<PlayerVisuals>().SetDecal("menuFadeOut", 1f, -1f, withAccessory: true, 0f);
			}
			else
			{
				characterObjs[i].GetComponent<PlayerVisuals>().SetDecal(string.Empty, 1f, -1f, withAccessory: true, 0f);
			}
		}
		if (removeBot != null)
		{
			characterObjs[removeBot.botIndex].GetComponent<PlayerVisuals>().SetDecal(string.Empty, 1f, -1f, withAccessory: true, 0f);
		}
	}

	private void ChangeRemoveBot(Menu3DTeamSelect.Bot newBot, Vector3 pos)
	{
		removeBot = newBot;
		// A zero position means the character's current world position is used. Callers pass an
		// explicit point when the character is still tweening, to aim at where it will end up.
		if (pos == Vector3.zero)
		{
			pos = characterObjs[removeBot.botIndex].transform.position;
		}
		LeanTween.move(removeBotObj.gameObject, pos + new Vector3(0f, 22f, -30f), 0.15f).setIgnoreTimeScale(useUnScaledTime: true).setEase(LeanTweenType.easeOutBack);
		SetRemovingBot(set: true);
	}

	public override void PressLink(int controller)
	{
		if (controller == 0)
		{
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
			if (removingBot)
			{
				characterObjs[removeBot.botIndex].GetComponent<StoryAnimator>().FFAAnimationRemove();
				RemoveBot(removeBot, snap: false);
				if (bots.Count > 0)
				{
					// Targets the next bot at its final place in the new lineup, converted to
					// world space through teamObjs[0]. Example: 3 remaining players with bots[0]
					// second in line aim at row 2, index 1.
					ChangeRemoveBot(bots[0], teamObjs[0].transform.TransformPoint(FFAPlayerPositions[activePlayers.Count - 1][activePlayers.IndexOf(bots[0].botIndex)].XYZ()));
				}
				else
				{
					removeBot = null;
					SetRemovingBot(set: false);
				}
				SetMenuButtons();
				// RemoveBot already re-laid out with jerseys; this second pass skips the
				// recolouring.
				UpdateFFAPositions(setJersey: false);
			}
			else if (CanContinue())
			{
				MenuManager.menuManager.ChangeMenu(levelSelect);
				MenuManager.menuManager.s_Confirm2.PlaySound();
			}
		}
	}

	public override void PressBack(int controller)
	{
		if (controller == 0)
		{
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
			if (removingBot)
			{
				SetRemovingBot(set: false);
				// Cleared after SetRemovingBot, which only un-fades the target when a bot is set,
				// and set false already cleared every decal.
				removeBot = null;
				SetMenuButtons();
			}
			else
			{
				pressBack = true;
				base.PressBack(controller);
			}
		}
	}

	public override void PressX(int controller)
	{
		base.PressX(controller);
		// The pop-up opens only for controller 0, under the six-participant cap and outside
		// removal mode; base.PressX runs in every case.
		if (controller == 0 && TotalCharacters() < 6 && !removingBot)
		{
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Square);
			MenuManager.menuManager.s_Confirm2.PlaySound();
			MenuManager.menuManager.SetXAlpha(active: true);
			MenuManager.menuManager.SetPopUpMenu(popUpMenu);
		}
	}

	public override void PressY(int controller)
	{
		if (controller == 0 && bots.Count > 0 && !removingBot)
		{
			// Removal mode always starts on the first bot in the list.
			removeBot = bots[0];
			SetRemovingBot(set: true);
			SetMenuButtons();
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Triangle);
		}
	}

	public override void DeactivateMenu()
	{
		if (pressBack)
		{
			// The count is taken first because each RemoveBot shrinks bots, so the first entry is
			// removed each time. Leaving forward keeps bots and lineup for the next activation.
			int count = bots.Count;
			for (int i = 0; i < count; i++)
			{
				RemoveBot(bots[0], snap: true);
			}
			activePlayers = new List<int>();
		}
		// Every character tween is cancelled and all characters are parked so the next activation
		// starts from the park position.
		for (int j = 0; j < characterObjs.Count; j++)
		{
			LeanTween.cancel(characterObjs[j]);
			characterObjs[j].transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
		}
		MenuManager.menuManager.SetXAlpha(active: true);
		base.DeactivateMenu();
	}
}
