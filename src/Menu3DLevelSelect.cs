/*
 * Runs the level-select screen of the match setup menus: the player cycles through levels, and
 * each change respawns the level title, preview video and icon rows. currentLevel drives the name,
 * sprite, video, spawn-instance icons and hazard icons, and it is shared by ChangeActiveLink,
 * SpawnLevelName, ChangeVideo and SpawnLevelIcons. A row of variation icons is built from
 * Options.currentMatchOptions, and resetting those options rebuilds the same views. Two arrow
 * buttons can be clicked with the mouse: their screen rectangles are built in
 * CalcLevelSelectMouseRect, hit-tested in UpdateMouse and acted on in PressLink through
 * mouseIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu3DLevelSelect : Menu3D {
	
	/// <summary>
	/// Index into levels, sprites and movies; ChangeActiveLink keeps it in 0..levels.Count
	/// inclusive, so there is one more slot than there are levels.
	/// </summary>
	public int currentLevel;
	public int pointsToWin = 5;
	public bool showOptions = true;

	GameObject levelNameObj;
	List<GameObject> levelIcons = new List<GameObject>();
	List<GameObject> levelHazards = new List<GameObject>();
	List<GameObject> notEnabledList = new List<GameObject>();
	List<GameObject> variationList = new List<GameObject>();

	public SpriteRenderer levelSprite;
	public List<Sprite> levelSprites = new List<Sprite>();
	public Material	movieTextureMaterial;
	public List<string> movieTextures = new List<string>();

	public ScoreInstanceScript ptwObj;

	public GameObject mainCamera;

	public Menu3DCharacterSelect characterSelect;
	public Menu3DTeamSelect teamSelect;
	public Menu3DFFASelect ffaSelect;

	public Menu2DLevelOptions levelOptions;
	public OptionsGeneral optionsGeneral;
	public OptionsWinConditions optionsWinConditions;
	public OptionsHazards optionsHazards;

	public tk2dTextMesh boxText;
	public tk2dTextMesh variationText;

	public GameObject optionNotSelectedPrefab;
	public List<GameObject> mouseChangeLevel = new List<GameObject>();
	public List<Rect> buttonRect = new List<Rect>();
	/// <summary>
	/// -1 when the cursor is over no arrow; otherwise 1 for the first arrow in mouseChangeLevel and
	/// 2 for the second, as set by UpdateMouse.
	/// </summary>
	private int mouseIndex = -1;
	public GameObject questionMarkObj;

	/// <summary>
	/// Set once the player confirms. After that, link, X, Y and back presses are all ignored.
	/// </summary>
	private bool started = false;

	/// <summary>
	/// Only the sign of the integer part of dirVector.x matters. Steps currentLevel by that amount,
	/// wraps it, and rebuilds the name and icons.
	/// </summary>
	public override void ChangeActiveLink(Vector2 dirVector, int controller)
	{
		int xDif = (int) dirVector.x;

		if (xDif == 0)
			return;

		currentLevel += xDif;

		if (xDif > 0)
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Right);
		else
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Left);

		// Wraps across levels.Count + 1 slots. With 5 levels, stepping left from 0 gives -1 + 6 =
		// 5, and stepping right from 5 gives 6 - 6 = 0.
		if (currentLevel < 0) {
			currentLevel += GameManager.gameManager.levels.Count + 1;
		} else if (currentLevel > GameManager.gameManager.levels.Count) {
			currentLevel -= GameManager.gameManager.levels.Count + 1;
		}

		// Icons are destroyed and the list is replaced here, so the pool-return loop at the start
		// of SpawnLevelIcons finds nothing to return on this path.
		for (int i = 0; i < levelIcons.Count; i++) {
			Destroy(levelIcons[i]);
		}

		levelIcons = new List<GameObject>();

		MenuManager.menuManager.s_CharacterChange.PlaySound();

		SpawnLevelName();
		SpawnLevelIcons();
	}

	/// <summary>
	/// Spins every spawned level icon one degree about Y on each physics step.
	/// </summary>
	void FixedUpdate () {
		for (int i = 0; i < levelIcons.Count; i++) {
			levelIcons[i].transform.Rotate(new Vector3(0, 1, 0));
		}
	}

	public override void InstantiateMenu()
	{
		// Arrow rectangles are computed before the base setup runs.
		CalcLevelSelectMouseRect();
		base.InstantiateMenu();
	}

	/// <summary>
	/// Builds a screen-space Rect for each of the first two arrow objects, sized from child 1's
	/// local scale times mouseScale and mouseRatio and centred on child 1's projected position.
	/// Skipped entirely when mouse control is off, which leaves buttonRect as it was.
	/// </summary>
	void CalcLevelSelectMouseRect()
	{
		if (MenuManager.menuManager.allowMouseControl) {

    		buttonRect = new List<Rect>();

			Rect r;
			Vector3 point;

			for (int i = 0; i < 2; i++) {
				mouseChangeLevel[i].SetActive(true);
				r = new Rect();  
		        r.width = mouseChangeLevel[i].transform.GetChild(1).localScale.x * MenuManager.mouseScale * MenuManager.mouseRatio;
		        r.height = mouseChangeLevel[i].transform.GetChild(1).localScale.y * MenuManager.mouseScale * MenuManager.mouseRatio;
		        
		        point = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(mouseChangeLevel[i].transform.GetChild(1).position);
		        
		        // Shifts the projected centre by half the size to get the lower-left corner, for
		        // example a centre at (400,300) with a 40x20 size gives (380,290).
		        point.x = r.x = point.x - r.width/2;
		        point.y = r.y = point.y - r.height/2;

		        buttonRect.Add(r);
			}
		}
	}

	public override void CalculateMouseRect()
	{
		base.CalculateMouseRect();
		CalcLevelSelectMouseRect();
	}

	public override void ActivateMenu()
	{
		base.ActivateMenu();

		SpawnLevelName();
		SpawnLevelIcons();
		SetDescriptionBox();

		// Syncs the points-to-win display with the current match options.
		ptwObj.ForceScore(Options.currentMatchOptions.pointsToWin);
	}

	/// <summary>
	/// Rebuilds the row of icons for options that differ from the checked values. Each shown icon
	/// takes the next slot, 2.34 units further right, so three variations sit at offsets 0, 2.34
	/// and 4.68.
	/// </summary>
	void SetDescriptionBox()
	{
		bool hasVariations = false;
		float x = 0;
		float distance = 2.34f;

		for (int i = 0; i < variationList.Count; i++) {
			Destroy(variationList[i]);
		}
		variationList = new List<GameObject>();

		if (Options.currentMatchOptions.scoreMethod != Options.ScoreMethod.Winner) {
			hasVariations = true;
			// Only the score-method icon hides its child 1, through removeIcon.
			SpawnVariation(optionsWinConditions.optionList[0][2].optionObj, x, true);
			x += distance;
		}
		if (!Options.currentMatchOptions.friendlyFire) {
			hasVariations = true;
			SpawnVariation(optionsGeneral.optionList[0][0].optionObj, x);
			x += distance;
		}
		if (Options.currentMatchOptions.stunTime != 0) {
			hasVariations = true;
			SpawnVariation(optionsGeneral.optionList[0][1].optionObj, x);
			x += distance;
		}
		if (!Options.currentMatchOptions.hitStars) {
			hasVariations = true;
			SpawnVariation(optionsGeneral.optionList[0][2].optionObj, x);
			x += distance;
		}
		if (Options.currentMatchOptions.hazardCooldown != 0) {
			hasVariations = true;
			SpawnVariation(optionsGeneral.optionList[0][3].optionObj, x);
			x += distance;
		}
		if (!Options.currentMatchOptions.nutshot) {
			hasVariations = true;
			SpawnVariation(optionsGeneral.optionList[1][0].optionObj, x);
			x += distance;
		}

		boxText.text = LanguageManager.languageManager.GetMenuName("Points To Win") + ":";
		// With no variations the label is blanked and hidden.
		variationText.text = hasVariations ? LanguageManager.languageManager.GetMenuName("Variations") + ":" : string.Empty;	
		variationText.Commit();
		boxText.Commit();	
		variationText.gameObject.SetActive(hasVariations);
	}

	/// <summary>
	/// Clones an option icon under this menu, switches its sprite to the name with "_s" appended,
	/// triples the sprite scale, and then shrinks the whole object to 0.3. The clone is moved to
	/// layer 0 and tracked in variationList so that SetDescriptionBox can destroy it on the next
	/// rebuild.
	/// </summary>
	void SpawnVariation(GameObject icon, float x, bool removeIcon = false)
	{
		icon = Instantiate(icon, transform.position, icon.transform.rotation) as GameObject;
		icon.transform.parent = transform;
		tk2dSprite sprite = icon.transform.GetChild(0).GetComponent<tk2dSprite>();
		sprite.SetSprite(sprite.CurrentSprite.name + "_s");
		sprite.scale *= 3;
		icon.transform.localPosition = new Vector3(13.2f, 1.67f, 90) + new Vector3(x, 0, 0);
		icon.transform.localScale = new Vector3(0.3f,0.3f,0.3f);
		
		if (removeIcon)
			icon.transform.GetChild(1).gameObject.SetActive(false);
		
		SetLayerRecursively(icon, 0);
		variationList.Add(icon);
	}

	/// <summary>
	/// Walks the hierarchy depth-first and assigns the layer to the object and all its descendants.
	/// </summary>
	public void SetLayerRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
		
		for (int i = 0; i < obj.transform.childCount; i++) {
			SetLayerRecursively(obj.transform.GetChild(i).gameObject, newLayer);
		}
	}

	public override void SetMenuButtons() {
		base.SetMenuButtons();

		// The Options and Set To Default labels are blank when their actions are unavailable,
		// matching the checks in PressX and PressY.
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{"Back","","Change Level",showOptions ? "Options" : string.Empty,Options.currentMatchOptions.IsNotDefault() ? "Set To Default" : string.Empty,"Continue"});
		MenuManager.menuManager.UpdateMenuButtons();
	}

	void SpawnLevelName()
	{
		string levelName = GameManager.gameManager.GetLevelName(currentLevel, false);

		StartCoroutine(ChangeVideo());

		// The previous title is despawned, with a 0.2 argument, before the new one replaces the
		// reference.
		if (levelNameObj) {
			GameManager.gameManager.text3DManager.DespawnText3D(levelNameObj, true, 0.2f);
		}

		GameObject text = GameManager.gameManager.text3DManager.SpawnText3D(levelName, MenuManager.menuManager.highlight3D, Vector3.zero, 0, 0.6f, Text3DManager.Text3DAlign.UpperCenter, false, 7);
		text.transform.parent = transform;
		text.transform.localPosition = menuLinksAnchor.localPosition;
		text.transform.localEulerAngles += new Vector3(-5f, 19.19f, -3.5f);

		GameManager.gameManager.text3DManager.StartText3D(text, 450);

		levelNameObj = text;
	}

	/// <summary>
	/// Shows the level's still sprite as a cover while the level's video starts. It waits until the
	/// media player reports playback and then four more end-of-frame waits before hiding the
	/// sprite, so the still stays up until the video is presumably on screen.
	/// </summary>
	IEnumerator ChangeVideo()
	{
		levelSprite.sprite = levelSprites[currentLevel];
		levelSprite.enabled = true;

		GameManager.gameManager.PlayVideo(movieTextures[currentLevel]);

		yield return 0;

		while (!GameManager.gameManager.mediaPlayer.Control.IsPlaying())
		{
			yield return 0;
		}

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		levelSprite.enabled = false;
	}

	/// <summary>
	/// Returns old icons to the pool and destroys the old hazard buttons and "not selected"
	/// markers, then rebuilds both rows for currentLevel. Index 5 only clears and spawns nothing.
	/// </summary>
	public void SpawnLevelIcons()
	{
		for (int i = 0; i < levelIcons.Count; i++) {
			ObjectPool.instance.PoolObject(levelIcons[i]);
		}

		for (int i = 0; i < notEnabledList.Count; i++) {
			Destroy(notEnabledList[i]);
		}
		for (int i = 0; i < levelHazards.Count; i++) {
			Destroy(levelHazards[i]);
		}

		notEnabledList = new List<GameObject>();
		levelIcons = new List<GameObject>();
		levelHazards = new List<GameObject>();

		if (currentLevel == 5)
			return;

		GameObject temp;
		GameObject temp2;
		for (int i = 0; i < GameManager.gameManager.levels[currentLevel].spawnInstances.Count; i++) {
			temp = ObjectPool.instance.GetObjectForType(GameManager.gameManager.levels[currentLevel].spawnInstances[i].GetComponent<InstanceSpawnScript>().prefabIcon.name, false);
			temp.transform.parent = transform;
			// Spawn icons are spaced 4.5 units apart starting at x 14.3. They start at 0.1 scale
			// and spring to 0.85 over 0.4 seconds, ignoring time scale.
			temp.transform.localPosition = new Vector3(14.3f + 4.5f * i, -9.5f, 50);
			temp.transform.localEulerAngles = new Vector3(30,180,0);
			temp.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
			
			// Disabled events and hazards get a marker placed in world space 10 units nearer on z
			// and 1 unit up from the icon.
			if (!Options.currentMatchOptions.levelEventsOn[currentLevel][i]) {
				temp2 = Instantiate(optionNotSelectedPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				temp2.transform.parent = transform;
				temp2.transform.position = temp.transform.position + new Vector3(0,1,-10);
				temp2.transform.localScale = new Vector3(1,1,1);
				notEnabledList.Add(temp2);
			}
			
			LeanTween.scale(temp, new Vector3(0.85f,0.85f,0.85f), 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
			
			levelIcons.Add(temp);
		}

		for (int i = 0; i < GameManager.gameManager.levels[currentLevel].levelHazards.Count; i++) {
			temp = Instantiate(optionsHazards.buttonPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			temp.transform.parent = transform;
			// Hazard buttons are spaced 2.5 units apart starting at x 13.3. The sprite name for
			// each comes from optionsHazards for this level and hazard index.
			temp.transform.localPosition = new Vector3(13.3f + 2.5f * i, -4, 50);
			temp.transform.localScale = new Vector3(0.45f,0.45f,0.45f);
			temp.transform.GetChild(0).GetComponent<tk2dSprite>().SetSprite(optionsHazards.GetHazardString(currentLevel, i));
			temp.SetActive(true);

			if (!Options.currentMatchOptions.levelHazardsOn[currentLevel][i]) {
				temp2 = Instantiate(optionNotSelectedPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				temp2.transform.parent = transform;
				temp2.transform.position = temp.transform.position + new Vector3(0,1,-10);
				temp2.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
				notEnabledList.Add(temp2);
			}

			levelHazards.Add(temp);
		}
	}

	/// <summary>
	/// Only controller 0 acts. With no arrow hovered it confirms the level. Otherwise arrow 1 steps
	/// left and arrow 2 steps right, and that arrow plays its click.
	/// </summary>
	public override void PressLink(int controller)
	{
		if (controller == 0 && !started) {

			if (mouseIndex == -1) {
				started = true;
				MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
				MenuManager.menuManager.s_Confirm2.PlaySound();
				MenuManager.menuManager.StartPriritix();
			}  else {
				ChangeActiveLink(new Vector2((mouseIndex == 1 ? -1 : 1), 0), 0);
				mouseChangeLevel[mouseIndex - 1].transform.GetChild(0).GetComponent<ArrowNextButton>().StartMouseClick();
			}
		}
	}

	public override void PressX(int controller)
	{
		base.PressX(controller);
		
		if (controller == 0 && !started && showOptions) {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Square);
			MenuManager.menuManager.s_Confirm2.PlaySound();
			MenuManager.menuManager.ChangeMenu(levelOptions, false);
		}
	}

	public override void PressY(int controller)
	{
		// Replaces the match options with new defaults, then refreshes the buttons, icons,
		// variation row and points display so they all reflect the reset.
		if (controller == 0 && !started && Options.currentMatchOptions.IsNotDefault()) {
			Options.currentMatchOptions = new Options.MatchOptions();
			base.PressY(controller);
			SetMenuButtons();

			SpawnLevelIcons();
			SetDescriptionBox();
			ptwObj.ForceScore(Options.currentMatchOptions.pointsToWin);
		}
	}

	/// <summary>
	/// Hover-tests every rect: the arrow under the cursor is highlighted and the others are set to
	/// normal. If two rects overlap, the later one wins mouseIndex.
	/// </summary>
	public override int UpdateMouse(Vector3 mouseInput) 
	{
		int mouse = -1;

		for (int i = 0; i < buttonRect.Count; i++){
            if(buttonRect[i].Contains(mouseInput)) {
				 mouseChangeLevel[i].transform.GetChild(0).GetComponent<ArrowNextButton>().SetHover();
				mouse = i + 1;
            } else {
                 mouseChangeLevel[i].transform.GetChild(0).GetComponent<ArrowNextButton>().SetNormal();
            }
        }

	    mouseIndex = mouse;
		return mouse;
	}
	
	public override void PressBack(int controller)
	{
		if (controller == 0 && !started) {
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
			MenuManager.menuManager.s_Back.PlaySound();
			
			// Goes back to the team or free-for-all selection, depending on the current team mode.
			if (GameManager.gameManager.teamMode) {
				MenuManager.menuManager.ChangeMenu(teamSelect, false);
			} else {
				MenuManager.menuManager.ChangeMenu(ffaSelect, false);
			}
		}
	}

	/// <summary>
	/// Stops the preview video before the base deactivation.
	/// </summary>
	public override void DeactivateMenu() {
		GameManager.gameManager.StopVideo();
		base.DeactivateMenu();
	}
}
