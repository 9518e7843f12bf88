/*
 * Runs the team-assignment screen that follows character selection, splitting the joined players
 * and any added bots among three teams and drawing them as posed figures. Each slot has an entry
 * in characterTeam (-1 when unused) and is listed in the matching characterOnTeams list, and every
 * change must update both together. Input handlers change those lists, then call
 * UpdateTeamPositions, which restarts the UpdateTeamPos coroutine to re-pose, re-jersey and tween
 * the figures into the layout for that team's size. Bots take free slots from GetFreeIndex and are
 * added, steered, picked and removed through the addingBot and removingBot modes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu3DTeamSelect : Menu3D {
	
	public Menu3DCharacterSelect characterSelect;
	public MenuObj levelSelect;
	
	
	public GameObject skeletonAnimator;
	/// <summary>
	/// Holds the slot's own figure while skeletonAnimator stands in for it in characterObjs, so
	/// ActivateMenu can put it back on the next visit.
	/// </summary>
	GameObject tempCharacterObj;
	
	public Bot removeBot;
	public Transform removeBotObj;
	
	/// <summary>
	/// True while controller 0 is steering the bot just added; left/right then moves that bot, and
	/// Cross confirms or Circle discards it.
	/// </summary>
	bool addingBot;
	
	/// <summary>
	/// Chooses how PressX adds a bot: when true it adds one at once on team 1 and enters addingBot
	/// mode, otherwise it opens popUpMenu.
	/// </summary>
	bool addingBotMenu;
	
	bool removingBot;
	
	/// <summary>
	/// Set only when Back leaves the screen, so DeactivateMenu knows to drop every bot.
	/// </summary>
	bool pressBack;
	
	/// <summary>
	/// Six layouts indexed by team size minus one; entry j of a layout gives the local position and
	/// scale (.s) of the j-th member of a team of that size.
	/// </summary>
	public List<List<TransactionManager.XYZRS>> teamPlayerPositions = new List<List<TransactionManager.XYZRS>>();
	/// <summary>
	/// Three lists, one per team, of slot indexes; they mirror characterTeam and set the order that
	/// picks each member's spot in the layout.
	/// </summary>
	public List<List<int>> characterOnTeams = new List<List<int>>();
	
	public List<GameObject> smallControllers = new List<GameObject>();
	
	public List<GameObject> teamObjs = new List<GameObject>();
	
	public List<GameObject> characterObjs = new List<GameObject>();
	/// <summary>
	/// Team per slot: -1 for an empty slot, otherwise 0, 1 or 2.
	/// </summary>
	public List<int> characterTeam = new List<int>();
	
	public List<Bot> bots = new List<Bot>();
	
	public List<Texture2D> teamDecals = new List<Texture2D>();
	
	[System.Serializable]
	public class Bot {
		public int botIndex;
		public int face;
		public int difficulty;
	}
	
	/// <summary>
	/// Clones the first small controller icon until there is one per player slot, tints and hides
	/// each, builds the three team labels, and fills characterTeam with -1 for every slot.
	/// </summary>
	public override void InstantiateMenu() {
		base.InstantiateMenu();
		
		for (int j = 0; j < MenuManager.menuManager.maxPlayers; j++) {
			if (j != 0) {
				GameObject obj = (GameObject)Instantiate(smallControllers[0], smallControllers[0].transform.position, smallControllers[0].transform.rotation);
				obj.transform.parent = transform;
				smallControllers.Add(obj);
			}
			
			smallControllers[j].transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			smallControllers[j].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[j];
			// Child 1 is the marker that MoveSmallController shows only for bots; its first child
			// gets the same tint as the icon.
			smallControllers[j].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[j];
			
			smallControllers[j].SetActive(false);
			smallControllers[j].transform.GetChild(1).gameObject.SetActive(false);
		}
		
		AddTeamPositions();
		
		for (int i = 0; i < 3; i++) {
			characterOnTeams.Add(new List<int>());
			GameObject obj;
			// French puts the word for team ahead of the color name; every other language puts the
			// color first.
			if (Options.currentOptions.language == GameManager.Language.fra) {
				obj = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("Team") + " " + LanguageManager.languageManager.GetTransactionWord(PlayerPublic.playerPublic.teamColors[i]), PlayerPublic.playerPublic.clothesColorTeam[i], Vector3.zero, 0f, 0.6f, Text3DManager.Text3DAlign.Center, false, 9);
			}
			else {
				obj = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord(PlayerPublic.playerPublic.teamColors[i]) + " " + LanguageManager.languageManager.GetTransactionWord("Team"), PlayerPublic.playerPublic.clothesColorTeam[i], Vector3.zero, 0f, 0.6f, Text3DManager.Text3DAlign.Center, false, 9);
			}
			obj.AddComponent<Menu3DPop>();
			obj.transform.parent = transform;
			// Spreads the labels left, middle and right: x offsets -34, 0 and 34.8, with the two
			// outer labels 0.65 lower.
			obj.transform.localPosition = menuLinksAnchor.localPosition + new Vector3(-34 + (34 * i) + (i == 2 ? 0.8f : 0), i == 1 ? 0f : -0.65f, 0f);
			// Turns the labels about y by -18, 0 and 20 degrees and about z by -3, 0 and 3, so the
			// outer two face toward the middle.
			obj.transform.localEulerAngles += new Vector3(0f, -18 + (18 * i) + (i == 2 ? 2 : 0), -3 + 3 * i);
			for (int j = 0; j < obj.transform.childCount; j++) {
				obj.transform.GetChild(j).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450);
				// Moves every child except the last four one unit to the right.
				if (j < (obj.transform.childCount - 4)) {
					obj.transform.GetChild(j).localPosition += new Vector3(1f, 0, 0);
				}
			}
			obj.SetActive(true);
		}
		
		for (int j = 0; j < MenuManager.menuManager.maxPlayers; j++) {
			characterTeam.Add(-1);
		}
		
		// skeletonAnimator stands in for characters that use a custom animator; it is prepared
		// here once, before any ActivateMenu can swap it into characterObjs.
		skeletonAnimator.GetComponent<PlayerVisuals>().Instantiate();
		skeletonAnimator.GetComponent<PlayerVisuals>().UpdateOrthographic(0.05f);
		
		removeBotObj.GetChild(0).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuButton("Remove Bot");
		removeBotObj.GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuButton("Remove Bot");
	}
	
	void AddTeamPositions () {
		for (int i = 0; i < 6; i++) {
			teamPlayerPositions.Add(new List<TransactionManager.XYZRS>());
		}
		
		//1 players
		teamPlayerPositions[0].Add(new TransactionManager.XYZRS(0f, 2.245297f, 1.681214f, 0f, 3));
		
		//2 players
		teamPlayerPositions[1].Add(new TransactionManager.XYZRS(0.45949270f, 2.245172f, 1.681243f, -10f, 3));
		teamPlayerPositions[1].Add(new TransactionManager.XYZRS(-0.4681334f, 2.245404f, 1.681247f, 10f, 3));
		
		//3 players
		teamPlayerPositions[2].Add(new TransactionManager.XYZRS(0.4580833f, 1.884594f, 1.423949f, 7f, 3));
		teamPlayerPositions[2].Add(new TransactionManager.XYZRS(-0.4744796f, 1.810279f, 1.453896f, 0f, 3));
		teamPlayerPositions[2].Add(new TransactionManager.XYZRS(0.01613327f, 2.241396f, 1.686649f, -7, 3));
		
		//4 players
		teamPlayerPositions[3].Add(new TransactionManager.XYZRS(0.3856537f, 2.248389f, 1.690062f, -7f, 3));
		teamPlayerPositions[3].Add(new TransactionManager.XYZRS(-0.3643193f, 2.245656f, 1.695988f, 7f, 3));
		teamPlayerPositions[3].Add(new TransactionManager.XYZRS(0.1947102f, 1.749653f, 1.077897f, -2, 3));
		teamPlayerPositions[3].Add(new TransactionManager.XYZRS(-0.5545571f, 1.583803f, 1.032135f, 2, 3));
		
		//5 players
		teamPlayerPositions[4].Add(new TransactionManager.XYZRS(0.5524832f, 2.245249f, 1.983026f, -2f, 3));
		teamPlayerPositions[4].Add(new TransactionManager.XYZRS(-0.5385001f, 2.245291f, 1.986127f, 2f, 3));
		teamPlayerPositions[4].Add(new TransactionManager.XYZRS(0.4776442f, 1.092167f, 0.9556919f, -7f, 3));
		teamPlayerPositions[4].Add(new TransactionManager.XYZRS(-0.4825882f, 1.092174f, 0.9403026f, 7f, 3));
		teamPlayerPositions[4].Add(new TransactionManager.XYZRS(0.01103525f, 1.673852f, 1.564737f, 0, 3));
		
		
		//6 players
		teamPlayerPositions[5].Add(new TransactionManager.XYZRS(0.3870643f, 2.245234f, 1.949941f, -2f, 3));
		teamPlayerPositions[5].Add(new TransactionManager.XYZRS(-0.3457375f, 2.24528f, 1.948744f, 2f, 3));
		teamPlayerPositions[5].Add(new TransactionManager.XYZRS(0.4854296f, 1.091308f, 1.347556f, -7f, 3));
		teamPlayerPositions[5].Add(new TransactionManager.XYZRS(-0.5075177f, 1.100411f, 1.345129f, 7f, 3));
		teamPlayerPositions[5].Add(new TransactionManager.XYZRS(0.01095387f, 1.673765f, 1.722752f, 0, 3));
		teamPlayerPositions[5].Add(new TransactionManager.XYZRS(0, 0.4078218f, 0.9639981f, 0, 3));
	}
	
	/// <summary>
	/// Builds the six bottom-bar labels; an empty string leaves that slot blank. Add Bot is offered
	/// only outside both bot modes and while fewer than six characters are present.
	/// </summary>
	public override void SetMenuButtons() {
		bool addBot = true;
		bool removeBot = false;
		if (bots.Count > 0 && !addingBot && !removingBot) {
			removeBot = true;
		}
		if (addingBot || TotalCharacters() >= 6 || removingBot) {
			addBot = false;
		}
		// The X prompt is shown at full strength only when CanContinue holds.
		MenuManager.menuManager.SetXAlpha(CanContinue());
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{"Back", addingBot ? "Change Difficulty" : string.Empty, removingBot ? string.Empty : "Change Team", addBot ? "Add Bot" : string.Empty, removeBot ? "Remove Bot" : string.Empty, removingBot ? "Select" : CanContinue() ? "Continue" : "Continue"});
		MenuManager.menuManager.UpdateMenuButtons(false);
	}
	
	/// <summary>
	/// Needs at least two characters and at least two non-empty teams. Example: two players both on
	/// team 1 gives false; moving one to team 0 gives true.
	/// </summary>
	bool CanContinue() {
		bool cont = false;
		if (TotalCharacters() > 1) {
			if (characterOnTeams[0].Count > 0 && characterOnTeams[1].Count > 0) {
				cont = true;
			}
			else if (characterOnTeams[0].Count > 0 && characterOnTeams[2].Count > 0) {
				cont = true;
			}
			else if (characterOnTeams[1].Count > 0 && characterOnTeams[2].Count > 0) {
				cont = true;
			}
		}
		return cont;
	}
	
	/// <summary>
	/// Places a slot's controller icon beside a team object. The offset (7.6, 4 - 1.9c, -40 - c)
	/// stacks icons by slot, e.g. slot 2 sits at (7.6, 0.2, -42), so each icon has its own height
	/// and depth. snap sets the spot at once; otherwise it tweens there over 0.15 s, ignoring time
	/// scale.
	/// </summary>
	public void MoveSmallController(int controller, GameObject link, bool snap, bool isBot) {
		smallControllers[controller].transform.GetChild(1).gameObject.SetActive(isBot);
		if (snap) {
			smallControllers[controller].transform.localPosition = link.transform.localPosition + new Vector3(7.6f, 4f - controller * 1.9f, -40f - controller);
		}
		else {
			// Cancels any running tween on the icon so quick changes don't leave two moves
			// fighting.
			LeanTween.cancel(smallControllers[controller]);
			LeanTween.moveLocal(smallControllers[controller], link.transform.localPosition + new Vector3(7.6f, 4f - controller * 1.9f, -40f - controller), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
		}
	}
	
	/// <summary>
	/// Refreshes the screen on entry: puts back any figure skeletonAnimator replaced, parks both at
	/// the shared rest position, re-syncs slots with who is joined, then rebuilds buttons and
	/// layout.
	/// </summary>
	public override void ActivateMenu() {
		base.ActivateMenu();
		
		pressBack = false;
		
		// Undoes the previous visit's swap before a new one is made, so the slot gets its own
		// figure back in characterObjs.
		if (tempCharacterObj != null) {
			for (int b = 0; b < characterObjs.Count; b++) {
				if (characterObjs[b] == skeletonAnimator) {
					characterObjs[b] = tempCharacterObj;
				}
			}
			
			LeanTween.cancel(tempCharacterObj);
			tempCharacterObj.transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
			tempCharacterObj = null;
		}
		
		LeanTween.cancel(skeletonAnimator);
		skeletonAnimator.transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
		
		for (int i = 0; i < smallControllers.Count; i++) {
			smallControllers[i].SetActive(false); 
		}
		// Shows the icon only for slots that already have a team, players and bots alike.
		for (int i = 0; i < characterTeam.Count; i++) {
			if (characterTeam[i] != -1) {
				smallControllers[i].SetActive(true);
			}
		}
		
		for (int i = 0; i < characterSelect.activeCharacters.Count; i++) {
			// A character with a custom animator is drawn by skeletonAnimator: its own figure is
			// parked and remembered in tempCharacterObj.
			if (PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[i]]].customAnimator) {
				characterObjs[i].transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
				tempCharacterObj = characterObjs[i];
				characterObjs[i] = skeletonAnimator;
			}
			
			characterObjs[i].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[i]]]);
			
			// A newly joined player starts on team 1, the middle team, with the icon snapped
			// beside it.
			if (characterSelect.playerJoined[i] && characterTeam[i] == -1) {
				characterTeam[i] = 1;
				characterOnTeams[1].Add(i);
				smallControllers[i].SetActive(true);
				MoveSmallController(i, teamObjs[1], true, IsBot(i) != -1);
			}
			else if (!characterSelect.playerJoined[i] && characterTeam[i] != -1 && IsBot(i) == -1) {
				characterOnTeams[characterTeam[i]].Remove(i);
				characterTeam[i] = -1;
				characterObjs[i].transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
				characterObjs[i].transform.parent = transform;
				smallControllers[i].SetActive(false);
			}
		}
		
		if (MenuManager.menuManager.allowMouseControl && MenuManager.menuManager.showMouseIcons) {
			for (int i = 0; i < smallControllers.Count; i++) {
				// keyboardController counts from 1, so slot keyboardController - 1 gets the PC
				// icon and the others the pad icon.
				if (i == Options.currentOptions.keyboardController - 1) {
					smallControllers[i].GetComponent<tk2dSprite>().SetSprite("joinControllerPC");
				}
				else {
					smallControllers[i].GetComponent<tk2dSprite>().SetSprite("joinController");
				}
			}
		}
		
		SetMenuButtons();
		
		UpdateTeamPositions(true, null);
	}
	
	/// <summary>
	/// Restarts the coroutine by name, so any pending run is stopped and only the latest layout
	/// request finishes.
	/// </summary>
	void UpdateTeamPositions(bool setJersey, GameObject movePlayer=null) {
		StopCoroutine("UpdateTeamPos");
		StartCoroutine("UpdateTeamPos", new object[]{setJersey, movePlayer});
	}
	
	/// <summary>
	/// parms holds the setJersey flag and the figure that just moved (or null), packed this way
	/// because a coroutine started by name takes a single argument.
	/// </summary>
	IEnumerator UpdateTeamPos(object[] parms) {
		bool setJersey = (bool)parms[0];
		GameObject movePlayer = (GameObject)parms[1];
		
		// Stops running tweens on team members before the new moves are queued.
		for (int i = 0; i < characterObjs.Count; i++) {
			if (characterTeam[i] != -1) {
				LeanTween.cancel(characterObjs[i]);
			}
		}
		
		for (int i = 0; i < characterOnTeams.Count; i++) {
			for (int j = 0; j < characterOnTeams[i].Count; j++) {
				// Passes the team size and the member's place, counted from 1, plus whether this
				// figure is the one that moved.
				characterObjs[characterOnTeams[i][j]].GetComponent<StoryAnimator>().TeamAnimation(characterOnTeams[i].Count, j + 1, characterObjs[characterOnTeams[i][j]]==movePlayer);
				if (setJersey) {
					int botIndex = IsBot(characterOnTeams[i][j]);
					// Players take their look from the character they picked and bots from their
					// face; the team index i sets the jersey.
					if (botIndex == -1) {
						characterObjs[characterOnTeams[i][j]].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[characterOnTeams[i][j]]]], i);
					}
					else {
						characterObjs[characterOnTeams[i][j]].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botIndex].face], i);
					}
				}
			}
		}
		
		// Waits one fixed update and a further 0.01 s after the animation change, then reparents
		// and moves the figures.
		yield return new WaitForFixedUpdate();
		yield return new WaitForSeconds(0.01f);
		
		for (int i = 0; i < characterOnTeams.Count; i++) {
			for (int j = 0; j < characterOnTeams[i].Count; j++) {
				// Reparents each member under its team object so the layout positions are local to
				// that team.
				characterObjs[characterOnTeams[i][j]].transform.parent = teamObjs[i].transform;
				
				if (characterObjs[characterOnTeams[i][j]] != skeletonAnimator) {
					// Scale comes from the layout entry, e.g. the second member of a team of three
					// uses teamPlayerPositions[2][1].s; skeletonAnimator keeps its scale and only
					// gets team colors.
					characterObjs[characterOnTeams[i][j]].transform.localScale = Vector3.one * teamPlayerPositions[characterOnTeams[i].Count - 1][j].s;
				}
				else {
					skeletonAnimator.GetComponent<CustomAnimator>().SetTeamColors(i);
				}
				
				LeanTween.moveLocal(characterObjs[characterOnTeams[i][j]], teamPlayerPositions[characterOnTeams[i].Count - 1][j].XYZ(), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
			}
		}
	}
	
	/// <summary>
	/// One copy exists per slot 0 to 5 so each slot's jersey delay can be stopped by name on its
	/// own; callers start "SetJersey" + slot. After 0.0725 s it recolors the bot figure for a given
	/// bot index, or slot 0's player when botIndex is -1.
	/// </summary>
	IEnumerator SetJersey0(int botIndex) {
		int controller = 0;
		yield return new WaitForSeconds(0.0725f);
		if (botIndex != -1) {
			characterObjs[bots[botIndex].botIndex].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botIndex].face], characterTeam[bots[botIndex].botIndex]);
		}
		else {
			characterObjs[controller].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[controller]]], characterTeam[controller]);
		}
	}
	IEnumerator SetJersey1(int botIndex) {
		int controller = 1;
		yield return new WaitForSeconds(0.0725f);
		if (botIndex != -1) {
			characterObjs[bots[botIndex].botIndex].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botIndex].face], characterTeam[bots[botIndex].botIndex]);
		}
		else {
			characterObjs[controller].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[controller]]], characterTeam[controller]);
		}
	}
	IEnumerator SetJersey2(int botIndex) {
		int controller = 2;
		yield return new WaitForSeconds(0.0725f);
		if (botIndex != -1) {
			characterObjs[bots[botIndex].botIndex].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botIndex].face], characterTeam[bots[botIndex].botIndex]);
		}
		else {
			characterObjs[controller].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[controller]]], characterTeam[controller]);
		}
	}
	IEnumerator SetJersey3(int botIndex) {
		int controller = 3;
		yield return new WaitForSeconds(0.0725f);
		if (botIndex != -1) {
			characterObjs[bots[botIndex].botIndex].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botIndex].face], characterTeam[bots[botIndex].botIndex]);
		}
		else {
			characterObjs[controller].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[controller]]], characterTeam[controller]);
		}
	}
	IEnumerator SetJersey4(int botIndex) {
		int controller = 4;
		yield return new WaitForSeconds(0.0725f);
		if (botIndex != -1) {
			characterObjs[bots[botIndex].botIndex].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botIndex].face], characterTeam[bots[botIndex].botIndex]);
		}
		else {
			characterObjs[controller].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[controller]]], characterTeam[controller]);
		}
	}
	IEnumerator SetJersey5(int botIndex) {
		int controller = 5;
		yield return new WaitForSeconds(0.0725f);
		if (botIndex != -1) {
			characterObjs[bots[botIndex].botIndex].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[bots[botIndex].face], characterTeam[bots[botIndex].botIndex]);
		}
		else {
			characterObjs[controller].GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[characterSelect.characterOrder[characterSelect.activeCharacters[controller]]], characterTeam[controller]);
		}
	}
	
	/// <summary>
	/// Enters or leaves bot-removal mode. The remove label drops in from 30 units above the chosen
	/// bot to 22 above and 30 nearer, and leaves by rising 30; it moves only when the mode changes.
	/// </summary>
	void SetRemovingBot(bool set) {
		if (removingBot != set) {
			if (set) {
				removeBotObj.position = characterObjs[removeBot.botIndex].transform.position + new Vector3(0f, 30f, 0f);
				LeanTween.move(removeBotObj.gameObject, characterObjs[removeBot.botIndex].transform.position + new Vector3(0f, 22f, -30f), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
			}
			else {
				LeanTween.move(removeBotObj.gameObject, removeBotObj.position + new Vector3(0f, 30f, 0f), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack);
			}
		}
		removingBot = set;
		// In removal mode every teamed figure shows its team decal and the rest are cleared; the
		// chosen bot's decal is then cleared so it stands apart.
		for (int i = 0; i < characterObjs.Count; i++) {
			if (set && characterTeam[i] != -1) {
				characterObjs[i].GetComponent<PlayerVisuals>().SetDecal(teamDecals[characterTeam[i]], 0.7f, true);
			}
			else {
				characterObjs[i].GetComponent<PlayerVisuals>().SetDecal(string.Empty, 1, -1, true, 0);
			}
		}
		if (removeBot != null) {
			characterObjs[removeBot.botIndex].GetComponent<PlayerVisuals>().SetDecal(string.Empty, 1, -1, true, 0);
		}
	}
	
	/// <summary>
	/// Picks another bot to remove and moves the label over it. A zero pos means use the bot's
	/// current world position; PressLink passes the layout target instead because the bot is still
	/// moving.
	/// </summary>
	void ChangeRemoveBot(Bot newBot, Vector3 pos) {
		removeBot = newBot;
		if (pos == Vector3.zero) {
			pos = characterObjs[removeBot.botIndex].transform.position;
		}
		LeanTween.cancel(removeBotObj.gameObject);
		LeanTween.move(removeBotObj.gameObject, pos + new Vector3(0f, 22f, -30f), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
		SetRemovingBot(true);
	}
	
	/// <summary>
	/// With the mouse, buttonIndex is the team that was clicked (clamped to 0 to 2) and always
	/// applies to the keyboard player's slot; clicks with no button index, or any click in removal
	/// mode, act as PressLink.
	/// </summary>
	public override void PressLinkMouse(int controller, int buttonIndex=-1) {
		if (!removingBot) {
			if (buttonIndex != -1) {
				controller = Options.currentOptions.keyboardController - 1;
				int prevIndex = buttonIndex;
				prevIndex = Mathf.Clamp(prevIndex, 0, 2);
				
				if (prevIndex == characterTeam[controller]) {
					return;
				}
				
				characterOnTeams[characterTeam[controller]].Remove(controller);
				characterOnTeams[prevIndex].Add(controller);
				characterTeam[controller] = prevIndex;
				
				// While a bot is being added, the moved figure is placed below the team object at
				// scale 40 rather than laid out.
				if (addingBot) {
					characterObjs[controller].transform.position = teamObjs[prevIndex].transform.position - new Vector3(0f, 20f, 20f);
					characterObjs[controller].transform.localScale = new Vector3(40f, 40f, 40f);
				}
				
				StopCoroutine("SetJersey" + controller);
				StartCoroutine("SetJersey" + controller, IsBot(controller));
				MoveSmallController(controller, teamObjs[prevIndex], false, false);
				MenuManager.menuManager.s_CharacterChange.PlaySound();
				if (!addingBot) {
					UpdateTeamPositions(false, characterObjs[controller]);
				}
				SetMenuButtons();
				return;
			}
		}
		
		PressLink(controller);
	}
	
	/// <summary>
	/// In removal mode, checks a screen rectangle 5 by 18 (times mouseScale) centered on the point
	/// 10 units above each bot; hovering one selects it and returns 0 without asking the base menu.
	/// </summary>
	public override int UpdateMouse(Vector3 mouseInput) {
		if (removingBot) {
			for (int i = 0; i < bots.Count; i++) {
				Rect rect = new Rect();
				rect.width = 5f * MenuManager.mouseScale;
				rect.height = 18f * MenuManager.mouseScale;
				Vector3 rectPos = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(characterObjs[bots[i].botIndex].transform.position + new Vector3(0f, 10f, 0f));
				rect.x = rectPos.x - rect.width / 2f;
				rect.y = rectPos.y - rect.height / 2f;
				if (rect.Contains(mouseInput)) {
					ChangeRemoveBot(bots[i], Vector3.zero);
					return 0;
				}
			}
		}
		return base.UpdateMouse(mouseInput);
	}
	
	
	/// <summary>
	/// Moves a slot one team left or right. Only joined slots may act, and in either bot mode only
	/// controller 0.
	/// </summary>
	public override void ChangeActiveLink(Vector2 dirVector, int controller) {
		
		if (!characterSelect.playerJoined[controller]) {
			return;
		}
		
		if (addingBot && controller != 0) {
			return;
		}
		
		if (removingBot) {
			if (controller != 0) {
				return;
			}
			// Left and right cycle the selected bot and wrap: with 3 bots, going right from the
			// last goes to index 0.
			int index = bots.IndexOf(removeBot);
			index += (int)dirVector.x;
			if (index < 0) {
				index = bots.Count - 1;
			}
			else if (index > bots.Count - 1) {
				index = 0;
			}
			ChangeRemoveBot(bots[index], Vector3.zero);
			return;
		}
		
		bool isbot = false;
		// While a bot is being added, controller 0 steers the most recently added bot, not its own
		// figure.
		if (addingBot && controller == 0) {
			controller = bots[bots.Count - 1].botIndex;
			isbot = true;
		}
		
		int dir = (int)dirVector.x;
		// Clamped to the three teams, e.g. team 2 plus 1 gives 3, clamped to 2, which equals the
		// current team, so nothing happens.
		int prevIndex = characterTeam[controller] + dir;
		prevIndex = Mathf.Clamp(prevIndex, 0, 2);
		
		if (prevIndex == characterTeam[controller]) {
			return;
		}
		
		characterOnTeams[characterTeam[controller]].Remove(controller);
		characterOnTeams[prevIndex].Add(controller);
		characterTeam[controller] = prevIndex;
		
		if (addingBot) {
			characterObjs[controller].transform.position = teamObjs[prevIndex].transform.position - new Vector3(0f, 20f, 20f);
			characterObjs[controller].transform.localScale = new Vector3(40f, 40f, 40f);
		}
		
		if (dir > 0) {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Right);
		}
		else {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Left);
		}
		
		// Restarts that slot's delayed jersey coroutine; the name only resolves for slots 0 to 5.
		StopCoroutine("SetJersey" + controller);
		StartCoroutine("SetJersey" + controller, IsBot(controller));
		MoveSmallController(controller, teamObjs[prevIndex], false, isbot);
		MenuManager.menuManager.s_CharacterChange.PlaySound();
		if (!addingBot) {
			UpdateTeamPositions(false, characterObjs[controller]);
		}
		
		SetMenuButtons();
	}
	
	public override void MouseChangeActiveLink(Vector2 indexVector, int controller) {
		base.MouseChangeActiveLink(indexVector, controller);
	}
	
	public override void ChangeActiveLinkMouseButton(Vector2 dirVector, int controller) {
		controller = Options.currentOptions.keyboardController - 1;
		base.ChangeActiveLinkMouseButton(dirVector, controller);
	}
	
	/// <summary>
	/// Only controller 0 confirms: it ends bot adding, removes the selected bot, or goes on to
	/// level select once CanContinue holds.
	/// </summary>
	public override void PressLink(int controller) {
		if (controller == 0) {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
			if (addingBot) {
				addingBot = false;
				SetMenuButtons();
				UpdateTeamPositions(false);
			}
			else if (removingBot) {
				RemoveBot(removeBot, false);
				if (bots.Count > 0) {
					// After a removal the first remaining bot is chosen, with the label aimed at
					// the world point of its spot in its team's new layout, where it is about to
					// settle.
					ChangeRemoveBot(bots[0], teamObjs[characterTeam[bots[0].botIndex]].transform.TransformPoint(teamPlayerPositions[characterOnTeams[characterTeam[bots[0].botIndex]].Count - 1][characterOnTeams[characterTeam[bots[0].botIndex]].IndexOf(bots[0].botIndex)].XYZ()));
				}
				else {
					removeBot = null;
					SetRemovingBot(false);
				}
				SetMenuButtons();
				UpdateTeamPositions(false);
			}
			else {
				if (CanContinue()) {
					MenuManager.menuManager.ChangeMenu(levelSelect, false);
					MenuManager.menuManager.s_Confirm2.PlaySound();
				}
			}
		}
	}
	
	/// <summary>
	/// Circle during bot adding throws away the bot just added; during removal it only leaves the
	/// mode; otherwise it marks pressBack and leaves the screen.
	/// </summary>
	public override void PressBack(int controller) {
		if (controller == 0) {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
			if (addingBot) {
				addingBot = false;
				RemoveBot(bots[bots.Count - 1], false);
				SetMenuButtons();
			}
			else if (removingBot) {
				SetRemovingBot(false);
				removeBot = null;
				SetMenuButtons();
			}
			else {
				pressBack = true;
				base.PressBack(controller);
			}
		}
	}
	
	public override void DeactivateMenu() {
		if (pressBack) {
			// The count is read first because RemoveBot shrinks bots, so index 0 is removed each
			// time until the list is empty.
			int len = bots.Count;
			for (int i = 0; i < len; i++) {
				RemoveBot(bots[0], true);
			}
		}
		// Every figure is parked at the shared rest position when the screen closes.
		for (int j = 0; j < characterObjs.Count; j++) {
			LeanTween.cancel(characterObjs[j]);
			characterObjs[j].transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
		}
		
		MenuManager.menuManager.SetXAlpha(true);
		
		base.DeactivateMenu();
	}
	
	/// <summary>
	/// Counts joined players among the active characters plus every bot; the six-character limit
	/// checks against this.
	/// </summary>
	int TotalCharacters() {
		int total = 0;
		for (int i = 0; i < characterSelect.activeCharacters.Count; i++) {
			if (characterSelect.playerJoined[i]) {
				total++;
			}
		}
		for (int i = 0; i < bots.Count; i++) {
			total++;
		}
		return total;
	}
	
	/// <summary>
	/// Plays the character's selection sound and, if a source comes back, makes the figure talk
	/// along with it.
	/// </summary>
	void PlayerCharacerAdded(StoryAnimator sAnimator, PlayerPublic.Character c) {
		if (c.hasSounds) {
			AudioSource sound = MenuManager.menuManager.PlaySound(new List<AudioClip>{c.s_selected});
			if (sound) {
				sAnimator.SetTalk(true, sound);
			}
		}
	}
	
	/// <summary>
	/// Adds a bot to the given team when fewer than six characters are present. It takes the lowest
	/// free slot, shows that slot's icon with the bot marker, and records the bot in bots,
	/// characterOnTeams and characterTeam.
	/// </summary>
	public void StartAddingBot(int team, int difficulty) {
		if (TotalCharacters() < 6) {
			Bot tempBot = new Bot();
			tempBot.face = GetRandomBotFace();
			tempBot.difficulty = difficulty;
			tempBot.botIndex = GetFreeIndex();
			smallControllers[tempBot.botIndex].SetActive(true);
			MoveSmallController(tempBot.botIndex, teamObjs[team], true, true);
			bots.Add(tempBot);
			characterOnTeams[team].Add(tempBot.botIndex);
			characterTeam[tempBot.botIndex] = team;
			PlayerCharacerAdded(characterObjs[tempBot.botIndex].GetComponent<StoryAnimator>(), PlayerPublic.playerPublic.characters[tempBot.face]);
			
			// In the direct-add flow the bot is placed under the team object at scale 40 and left
			// out of the layout until it is confirmed.
			if (addingBotMenu) {
				characterObjs[tempBot.botIndex].transform.position = teamObjs[team].transform.position - new Vector3(0f, 20f, 20f);
				characterObjs[tempBot.botIndex].transform.localScale = new Vector3(40f, 40f, 40f);
			}
		}
		if (!addingBotMenu) {
			UpdateTeamPositions(true);
		}
	}
	
	/// <summary>
	/// Draws a random unlocked character and draws again while a joined player or an existing bot
	/// already uses it.
	/// </summary>
	int GetRandomBotFace() {
		List<int> choices = new List<int>();
		for (int i = 0; i < PlayerPublic.playerPublic.characters.Count; i++) {
			if (!PlayerPublic.playerPublic.characters[i].locked) {
				choices.Add(i);
			}
		}
		int randFace = choices[Random.Range(0, choices.Count)];
		bool repeatRand = true;
		while (repeatRand) {
			repeatRand = false;
			for (int i = 0; i < characterSelect.activeCharacters.Count; i++) {
				if (characterSelect.playerJoined[i] && characterSelect.characterOrder[characterSelect.activeCharacters[i]] == randFace) {
					repeatRand = true;
					break;
				}
			}
			for (int i = 0; i < bots.Count; i++) {
				if (bots[i].face == randFace) {
					repeatRand = true;
					break;
				}
			}
			
			if (repeatRand) {
				randFace = choices[Random.Range(0, choices.Count)];
			}
		}
		return randFace;
	}
	
	/// <summary>
	/// snap parks the bot's figure at once; otherwise it tweens to the rest position and turns to
	/// 180 degrees on y over 0.15 s. Either way the slot is cleared from its team and the bot list,
	/// then the layout is refreshed.
	/// </summary>
	public void RemoveBot(Bot bot, bool snap) {
		smallControllers[bot.botIndex].SetActive(false); 
		if (snap) {
			LeanTween.cancel(characterObjs[bot.botIndex]);
			characterObjs[bot.botIndex].transform.parent = transform;
			characterObjs[bot.botIndex].transform.localPosition = new Vector3(0f, -47.27232f, 76.72582f);
		}
		else {
			// In the direct-add flow the figure was never reparented under a team, so it goes back
			// under this menu first.
			if (addingBotMenu) {
				characterObjs[bot.botIndex].transform.parent = transform;
			}
			LeanTween.cancel(characterObjs[bot.botIndex]);
			LeanTween.moveLocal(characterObjs[bot.botIndex], new Vector3(0f, -47.27232f, 76.72582f), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
			LeanTween.rotate(characterObjs[bot.botIndex], new Vector3(0f, 180, 0), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
		}
		characterOnTeams[characterTeam[bot.botIndex]].Remove(bot.botIndex);
		characterTeam[bot.botIndex] = -1;
		bots.Remove(bot);
		UpdateTeamPositions(true);
	}
	
	/// <summary>
	/// Returns the bot's position in bots, not its slot, or -1 when the slot belongs to a player.
	/// </summary>
	int IsBot(int index) {
		for (int i = 0; i < bots.Count; i++) {
			if (index == bots[i].botIndex) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Lowest slot from 0 to 5 not held by a joined player or a bot. Example: players in slots 0
	/// and 1 with a bot in slot 2 gives 3.
	/// </summary>
	int GetFreeIndex() {
		List<int> indexes = new List<int>();
		for (int i = 0; i < 6; i++) {
			indexes.Add(i);
		}
		for (int i = 0; i < characterSelect.activeCharacters.Count; i++) {
			if (characterSelect.playerJoined[i]) {
				indexes.Remove(i);
			}
		}
		for (int i = 0; i < bots.Count; i++) {
			indexes.Remove(bots[i].botIndex);
		}
		return indexes[0];
	}
	
	/// <summary>
	/// Square adds a bot when below six characters and not removing: either at once on team 1 at
	/// difficulty 0, or through the pop-up menu.
	/// </summary>
	public override void PressX(int controller) {
		base.PressX(controller);
		if (controller == 0 && TotalCharacters() < 6 && !removingBot) {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Square);
			MenuManager.menuManager.s_Confirm2.PlaySound();
			if (addingBotMenu) {
				StartAddingBot(1, 0);
				addingBot = true;
				SetMenuButtons();
			}
			else {
				MenuManager.menuManager.SetXAlpha(true);
				MenuManager.menuManager.SetPopUpMenu(popUpMenu, true, false);
			}
		}
	}
	
	/// <summary>
	/// Triangle enters removal mode with the first bot chosen, only when a bot exists and neither
	/// bot mode is active.
	/// </summary>
	public override void PressY(int controller) {
		if (controller == 0 && bots.Count > 0 && !addingBot && !removingBot) {
			removeBot = bots[0];
			SetRemovingBot(true);
			SetMenuButtons();
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Triangle);
		}
	}
}
