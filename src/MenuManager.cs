using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the menus: one menu is shown at a time, with at most one pop-up over it, and every frame
/// the buttons and left stick of each controller and the mouse are passed to the pop-up if one is
/// open, else to the menu. It also keeps the button row, the match, pause, match-over and demo
/// starts, and the story progression, saved in progression.dat under persistentDataPath.
/// </summary>
public class MenuManager : MonoBehaviour {

	/// <summary>
	/// The buttons of the button row that can pop: Circle is Back (slot 0), Left and Right the
	/// arrows (slot 2), Square is X (slot 3), Triangle is Y (slot 4), Cross is Select (slot 5).
	/// </summary>
	public enum ButtonName { Cross, Circle, Square, Triangle, Left, Right }

	public static MenuManager menuManager;
	/// <summary>
	/// Screen pixels per world unit of the foreground camera; menus size their mouse rectangles
	/// with it.
	/// </summary>
	public static float mouseScale = 1;
	/// <summary>
	/// What the cameras' aspect and zoom add to mouseScale; CameraAspectRatio leaves every camera
	/// at its size, so it stays 1.
	/// </summary>
	public static float mouseRatio = 1;

	[Header("Menus")]
	public Menu3DPressStart pressStartMenu;
	public Menu2DSelectLanguage selectLanguageMenu;
	public Menu2DChapterSelect chapterSelect;
	public Menu2DPause pauseMenu;
	public Menu2DMatchOver matchOverMenu;

	[Header("Input")]
	public int controllers = 4;
	public int maxPlayers = 6;
	public bool allowMouseControl;
	public bool showMouseIcons;
	public float pauseStartTime;

	[Header("Look")]
	public Camera foregroundCamera;
	public GameObject backgroundMask;
	/// <summary>
	/// The six buttons of the row, left to right: child 0 is the back plate, child 1 the text and
	/// child 3 the controller button sprite.
	/// </summary>
	public GameObject[] buttonSprites = new GameObject[6];
	public Object text2DPrefab;
	public Object tooltopPrefab;
	public Color normal2D = Color.white;
	public Color highlight2D = Color.yellow;
	public Color normal3D = Color.white;
	public Color highlight3D = Color.yellow;
	public Color lockedColor = Color.gray;

	[Header("Sounds")]
	public SoundScript s_Confirm;
	public SoundScript s_Confirm2;
	public SoundScript s_Back;
	public SoundScript s_Pause;
	public SoundScript s_PlayerJoin;
	public SoundScript s_CharacterChange;
	public SoundScript s_Slider;
	public SoundScript s_HitPlayer;

	[System.NonSerialized]
	public GameProgressionSave gameProgression;

	private MenuObj activeMenu;
	private MenuObj popUpMenu;

	private List<string> menuButtons = new List<string>();
	private Vector3[] buttonScales;
	private List<Rect> buttonRects = new List<Rect>();
	private Vector3 maskScale;
	private AudioSource voiceSource;

	// The stick counts once it is pushed past half way; held, it moves again after a pause and
	// then at a steady rate. Real time is used, so it works while the pause menu holds time.
	private const float stickThreshold = 0.5f;
	private const float firstRepeatDelay = 0.4f;
	private const float repeatDelay = 0.15f;

	private bool[] lastA;
	private bool[] lastB;
	private bool[] lastX;
	private bool[] lastY;
	private Vector2[] lastDir;
	private float[] nextMove;

	private Vector3 lastMousePosition;
	private int mouseIndex = -1;

	void Awake() {
		menuManager = this;
		LoadGameProgression();

		lastA = new bool[controllers];
		lastB = new bool[controllers];
		lastX = new bool[controllers];
		lastY = new bool[controllers];
		lastDir = new Vector2[controllers];
		nextMove = new float[controllers];

		buttonScales = new Vector3[buttonSprites.Length];
		for (int i = 0; i < buttonSprites.Length; i++) {
			buttonScales[i] = buttonSprites[i].transform.localScale;
		}
		maskScale = backgroundMask.transform.localScale;
	}

	/// <summary>
	/// Every menu is built and starts hidden. The language picker opens while no language has been
	/// chosen, the title screen otherwise; a stored replay opens none, as the match starts straight
	/// away.
	/// </summary>
	void Start() {
		MenuObj[] menus = FindObjectsOfType<MenuObj>();
		for (int i = 0; i < menus.Length; i++) {
			menus[i].Build();
			menus[i].gameObject.SetActive(false);
		}

		SetMenuButtonsList(new List<string>{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty});
		UpdateMenuButtons(true);
		ReCalculateMouseRect();

		if (GameManager.replay == null) {
			if (Options.currentOptions.language == GameManager.Language.NONE) {
				ChangeMenu(selectLanguageMenu, true);
			}
			else {
				ChangeMenu(pressStartMenu, true);
			}
		}
		SetAllLastPress();
	}

	#region Input

	void Update() {
		if (popUpMenu && !popUpMenu.gameObject.activeSelf) {
			popUpMenu = null;
		}

		// Nothing reaches the menus while a transition covers the screen.
		if (GameManager.gameManager.transactionManager.isTransactionInProgress()) {
			SetAllLastPress();
			return;
		}

		for (int c = 0; c < controllers; c++) {
			UpdateController(c);
		}

		if (allowMouseControl) {
			UpdateMouseInput();
		}
	}

	/// <summary>
	/// The pop-up takes the input while it is open.
	/// </summary>
	MenuObj InputMenu() {
		if (popUpMenu) {
			return popUpMenu;
		}
		return activeMenu;
	}

	/// <summary>
	/// Controls numbers controllers from 1, the menus from 0. A button counts in the frame it goes
	/// down.
	/// </summary>
	void UpdateController(int controller) {
		int pad = controller + 1;
		bool a = Controls.GetA(pad);
		bool b = Controls.GetB(pad);
		bool x = Controls.GetX(pad);
		bool y = Controls.GetY(pad);
		Vector2 dir = GetDirection(pad);

		if (a && !lastA[controller] && InputMenu() && !IsActiveLinkLocked(InputMenu())) {
			InputMenu().PressLink(controller);
		}
		if (b && !lastB[controller] && InputMenu()) {
			InputMenu().PressBack(controller);
		}
		if (x && !lastX[controller] && InputMenu()) {
			InputMenu().PressX(controller);
		}
		if (y && !lastY[controller] && InputMenu()) {
			InputMenu().PressY(controller);
		}

		if (dir != Vector2.zero && InputMenu()) {
			if (dir != lastDir[controller]) {
				InputMenu().ChangeActiveLink(dir, controller);
				nextMove[controller] = Time.realtimeSinceStartup + firstRepeatDelay;
			}
			else if (Time.realtimeSinceStartup >= nextMove[controller]) {
				InputMenu().ChangeActiveLink(dir, controller);
				nextMove[controller] = Time.realtimeSinceStartup + repeatDelay;
			}
		}

		lastA[controller] = a;
		lastB[controller] = b;
		lastX[controller] = x;
		lastY[controller] = y;
		lastDir[controller] = dir;
	}

	/// <summary>
	/// The left stick as a menu direction: x is 1 to the right, y is 1 downwards (the next link of
	/// a vertical menu, the next row of a grid), each 0 until pushed past the threshold.
	/// </summary>
	Vector2 GetDirection(int pad) {
		float h = Controls.GetLSH(pad);
		float v = Controls.GetLSV(pad);
		return new Vector2(Mathf.Abs(h) > stickThreshold ? Mathf.Sign(h) : 0f, Mathf.Abs(v) > stickThreshold ? -Mathf.Sign(v) : 0f);
	}

	/// <summary>
	/// A locked link cannot be pressed.
	/// </summary>
	bool IsActiveLinkLocked(MenuObj menu) {
		int index = menu.menuLinks.IndexOf(menu.activeLink);
		return index != -1 && index < menu.menuNames.Count && menu.menuNames[index].locked;
	}

	/// <summary>
	/// The mouse acts for the keyboard's controller: hovering highlights, the left button presses
	/// the link under it or a button of the row, the right button goes back, the wheel scrolls.
	/// </summary>
	void UpdateMouseInput() {
		MenuObj menu = InputMenu();
		if (!menu) {
			return;
		}

		int controller = Options.currentOptions.keyboardController - 1;
		Vector3 mousePosition = Input.mousePosition;
		bool click = Input.GetMouseButtonDown(0);

		if (mousePosition != lastMousePosition || click) {
			int index = menu.UpdateMouse(mousePosition);
			if (index != -1 && index != mouseIndex) {
				menu.MouseChangeActiveLink(new Vector2(0, index), controller);
			}
			mouseIndex = index;
			lastMousePosition = mousePosition;
		}

		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0) {
			menu.MouseScroll(scroll);
		}

		if (click) {
			int button = ButtonUnderMouse(mousePosition);
			if (button == 0) {
				menu.PressBackMouse(controller);
			}
			else if (button == 2) {
				menu.ChangeActiveLinkMouseButton(new Vector2(mousePosition.x < buttonRects[2].center.x ? -1 : 1, 0), controller);
			}
			else if (button == 3) {
				menu.PressX(controller);
			}
			else if (button == 4) {
				menu.PressY(controller);
			}
			else if ((button == 5 || (button == -1 && mouseIndex != -1)) && !IsActiveLinkLocked(menu)) {
				menu.PressLinkMouse(controller, button == 5 ? -1 : mouseIndex);
			}
		}

		if (Input.GetMouseButtonDown(1)) {
			menu.PressBackMouse(controller);
		}
	}

	int ButtonUnderMouse(Vector3 mousePosition) {
		for (int i = 0; i < buttonRects.Count; i++) {
			if (buttonSprites[i].activeSelf && buttonRects[i].Contains(mousePosition)) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Takes the buttons and sticks as they are now as already seen, so a button held while a
	/// menu opens does not press in it.
	/// </summary>
	public void SetAllLastPress() {
		for (int c = 0; c < controllers; c++) {
			lastA[c] = Controls.GetA(c + 1);
			lastB[c] = Controls.GetB(c + 1);
			lastX[c] = Controls.GetX(c + 1);
			lastY[c] = Controls.GetY(c + 1);
			lastDir[c] = GetDirection(c + 1);
			nextMove[c] = Time.realtimeSinceStartup + firstRepeatDelay;
		}
	}

	/// <summary>
	/// Mouse sizes follow the screen: the scale from the foreground camera, then the rectangles of
	/// the button row and of the menus on show.
	/// </summary>
	public void ReCalculateMouseRect() {
		mouseScale = Screen.height / (2f * foregroundCamera.orthographicSize);

		if (!allowMouseControl) {
			return;
		}

		buttonRects = new List<Rect>();
		for (int i = 0; i < buttonSprites.Length; i++) {
			Transform plate = buttonSprites[i].transform.GetChild(0);
			Rect r = new Rect();
			r.width = plate.localScale.x * mouseScale * mouseRatio;
			r.height = plate.localScale.y * mouseScale * mouseRatio;
			Vector3 centre = foregroundCamera.WorldToScreenPoint(plate.position);
			r.x = centre.x - r.width / 2;
			r.y = centre.y - r.height / 2;
			buttonRects.Add(r);
		}

		if (activeMenu) {
			activeMenu.CalculateMouseRect();
		}
		if (popUpMenu) {
			popUpMenu.CalculateMouseRect();
		}
	}

	#endregion

	#region Menus

	/// <summary>
	/// Hides the menu on show and shows the new one; unless snap, the new one pops in. Moving on
	/// to a menu remembers where it was reached from, which back returns to; going back to that
	/// menu leaves it as it was.
	/// </summary>
	public void ChangeMenu(MenuObj menu, bool snap = false) {
		if (activeMenu && activeMenu != menu) {
			if (menu != activeMenu.superMenu) {
				menu.superMenu = activeMenu;
			}
			activeMenu.DeactivateMenu();
		}

		activeMenu = menu;
		mouseIndex = -1;
		menu.ActivateMenu();

		if (!snap) {
			PopIn(menu.gameObject);
		}
	}

	/// <summary>
	/// Opens or closes a pop-up over the menu on show. While open it takes the input; closing it
	/// gives the menu its buttons back.
	/// </summary>
	public void SetPopUpMenu(MenuObj menu, bool active = true, bool snap = false) {
		if (active) {
			popUpMenu = menu;
			mouseIndex = -1;
			menu.ActivateMenu();
			if (!snap) {
				PopIn(menu.gameObject);
			}
		}
		else {
			LeanTween.cancel(menu.gameObject);
			menu.transform.localScale = Vector3.one;
			menu.DeactivateMenu();
			if (popUpMenu == menu) {
				popUpMenu = null;
				mouseIndex = -1;
				if (activeMenu) {
					activeMenu.SetMenuButtons();
				}
			}
		}
	}

	void PopIn(GameObject menu) {
		LeanTween.cancel(menu);
		menu.transform.localScale = Vector3.one * 0.9f;
		LeanTween.scale(menu, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
	}

	public MenuObj GetActiveMenu() {
		return activeMenu;
	}

	/// <summary>
	/// Forgets the menu on show without hiding it, so the next menu is shown without a way back.
	/// </summary>
	public void SetActiveMenuToNull() {
		activeMenu = null;
	}

	/// <summary>
	/// Switches the menus on or off. deactivateMenu also hides the menu and pop-up on show.
	/// Switching off hands the screen back to the game: mask (faded unless snap), blur and world
	/// camera off. resetInput takes the buttons held now as seen.
	/// </summary>
	public void SetMenuManager(bool active, bool deactivateMenu = false, bool snap = false, bool resetInput = true) {
		if (deactivateMenu) {
			if (popUpMenu) {
				SetPopUpMenu(popUpMenu, false, true);
			}
			if (activeMenu) {
				activeMenu.DeactivateMenu();
			}
			activeMenu = null;
		}

		if (!active) {
			SetBackgroundMask(false, snap);
			SetBlurOffAfter(false, 0f);
			SetWorldCameraAfter(false, 0f);
		}

		if (resetInput) {
			SetAllLastPress();
		}

		gameObject.SetActive(active);
	}

	public bool IsMenuManagerActive() {
		return gameObject.activeSelf;
	}

	/// <summary>
	/// The pause menu opens over the game; pauseStartTime keeps the same Start press from
	/// closing it.
	/// </summary>
	public void StartPause() {
		pauseStartTime = Time.realtimeSinceStartup;
		ChangeMenu(pauseMenu, true);
	}

	public void StartMatchOver() {
		ChangeMenu(matchOverMenu, true);
	}

	/// <summary>
	/// The title leaves and the game plays a match of bots, which hides the menus once it starts.
	/// </summary>
	public void StartDemo() {
		if (activeMenu) {
			activeMenu.DeactivateMenu();
		}
		activeMenu = null;
		GameManager.gameManager.StartDemoModeXXX();
	}

	/// <summary>
	/// Starts the match the menus set up, from the level select: the chosen level (a random one
	/// for the entry after the five levels), every joined player on their controller's slot and
	/// every bot on its own slot, in their teams, to the points the match options give.
	/// </summary>
	public void StartPriritix() {
		Menu3DLevelSelect levelSelect = activeMenu as Menu3DLevelSelect;
		Menu3DCharacterSelect characterSelect = levelSelect.characterSelect;

		int level = levelSelect.currentLevel;
		GameManager.gameManager.randomLevel = level == GameManager.gameManager.levels.Count;
		if (GameManager.gameManager.randomLevel) {
			level = Random.Range(0, GameManager.gameManager.levels.Count);
		}

		// SpawnPlayer dresses the players for the level on show, so it is told now whether they
		// will play on the beach, as the demo does.
		GameManager.gameManager.currentLevel.swimsuit = level == 2;

		if (GameManager.gameManager.teamMode) {
			for (int i = 0; i < levelSelect.teamSelect.characterTeam.Count; i++) {
				if (levelSelect.teamSelect.characterTeam[i] != -1) {
					SpawnMenuPlayer(i, levelSelect.teamSelect.characterTeam[i], levelSelect.teamSelect.bots, characterSelect);
				}
			}
		}
		else {
			for (int i = 0; i < levelSelect.ffaSelect.activePlayers.Count; i++) {
				SpawnMenuPlayer(levelSelect.ffaSelect.activePlayers[i], -1, levelSelect.ffaSelect.bots, characterSelect);
			}
		}

		AchievementManager.achievementManager.StartOnLevel(level);
		GameManager.gameManager.PlayPriritix(Options.currentMatchOptions.pointsToWin, level);
		SetMenuManager(false, true, false, true);
	}

	/// <summary>
	/// Slot i is player i + 1: a bot with its face and difficulty (the four skulls are the first
	/// four AI difficulties), else the player of controller i with the character picked.
	/// </summary>
	void SpawnMenuPlayer(int slot, int team, List<Menu3DTeamSelect.Bot> bots, Menu3DCharacterSelect characterSelect) {
		for (int i = 0; i < bots.Count; i++) {
			if (bots[i].botIndex == slot) {
				GameManager.gameManager.SpawnPlayer(slot + 1, true, team, bots[i].face, bots[i].difficulty);
				return;
			}
		}
		GameManager.gameManager.SpawnPlayer(slot + 1, false, team, characterSelect.characterOrder[characterSelect.activeCharacters[slot]]);
	}

	/// <summary>
	/// After a story chapter the chapter select opens on it and unlocks the next one.
	/// </summary>
	public void StartReturnToChapters(int storyIndex) {
		chapterSelect.forceResetTo = storyIndex;
		ChangeMenu(chapterSelect, true);
		chapterSelect.ForceWait(storyIndex);
	}

	#endregion

	#region Look

	public void SetMenuButtonsList(List<string> buttons) {
		menuButtons = buttons;
	}

	/// <summary>
	/// Shows the buttons that have a name, in the chosen language, and hides the others; unless
	/// snap, a button that was hidden pops in.
	/// </summary>
	public void UpdateMenuButtons(bool snap = false) {
		for (int i = 0; i < buttonSprites.Length; i++) {
			string buttonName = i < menuButtons.Count ? menuButtons[i] : string.Empty;
			bool show = buttonName != string.Empty;
			bool wasShown = buttonSprites[i].activeSelf;

			buttonSprites[i].SetActive(show);
			if (show) {
				string text = LanguageManager.languageManager.GetMenuButton(buttonName);
				tk2dTextMesh textMesh = buttonSprites[i].transform.GetChild(1).GetComponent<tk2dTextMesh>();
				if (!wasShown || textMesh.text != text) {
					textMesh.text = text;
					textMesh.Commit();
				}

				if (!snap && !wasShown) {
					LeanTween.cancel(buttonSprites[i]);
					buttonSprites[i].transform.localScale = Vector3.zero;
					LeanTween.scale(buttonSprites[i], buttonScales[i], 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
				}
			}
		}
	}

	public void StartPopButton(ButtonName button) {
		int index = 5;
		if (button == ButtonName.Circle) {
			index = 0;
		}
		else if (button == ButtonName.Left || button == ButtonName.Right) {
			index = 2;
		}
		else if (button == ButtonName.Square) {
			index = 3;
		}
		else if (button == ButtonName.Triangle) {
			index = 4;
		}

		LeanTween.cancel(buttonSprites[index]);
		buttonSprites[index].transform.localScale = buttonScales[index] * 1.2f;
		LeanTween.scale(buttonSprites[index], buttonScales[index], 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
	}

	/// <summary>
	/// Dims the Select button when selecting cannot go on.
	/// </summary>
	public void SetXAlpha(bool active) {
		float alpha = active ? 1f : 0.3f;
		tk2dTextMesh textMesh = buttonSprites[5].transform.GetChild(1).GetComponent<tk2dTextMesh>();
		if (textMesh.color.a == alpha) {
			return;
		}

		Color color = textMesh.color;
		color.a = alpha;
		textMesh.color = color;
		textMesh.Commit();

		tk2dSprite sprite = buttonSprites[5].transform.GetChild(3).GetComponent<tk2dSprite>();
		color = sprite.color;
		color.a = alpha;
		sprite.color = color;
	}

	/// <summary>
	/// The mask behind the menus; unless snap it grows in and shrinks away.
	/// </summary>
	public void SetBackgroundMask(bool active, bool snap) {
		LeanTween.cancel(backgroundMask);
		if (snap) {
			backgroundMask.transform.localScale = maskScale;
			backgroundMask.SetActive(active);
		}
		else if (active) {
			if (!backgroundMask.activeSelf) {
				backgroundMask.SetActive(true);
				backgroundMask.transform.localScale = Vector3.zero;
			}
			LeanTween.scale(backgroundMask, maskScale, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
		}
		else if (backgroundMask.activeSelf) {
			LeanTween.scale(backgroundMask, Vector3.zero, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInCubic).setOnComplete(HideBackgroundMask);
		}
	}

	void HideBackgroundMask() {
		backgroundMask.SetActive(false);
		backgroundMask.transform.localScale = maskScale;
	}

	/// <summary>
	/// Turns the blur behind the menus on or off after wait seconds of real time.
	/// </summary>
	public void SetBlurOffAfter(bool active = false, float wait = 0f) {
		StopCoroutine("BlurAfter");
		if (wait <= 0) {
			CameraScript.cameraScript.blurEffect.SetActive(active);
		}
		else {
			StartCoroutine("BlurAfter", new object[]{active, wait});
		}
	}

	IEnumerator BlurAfter(object[] parms) {
		float end = Time.realtimeSinceStartup + (float)parms[1];
		while (Time.realtimeSinceStartup < end) {
			yield return 0;
		}
		CameraScript.cameraScript.blurEffect.SetActive((bool)parms[0]);
	}

	/// <summary>
	/// Turns the world map camera on or off after wait seconds of real time; off gives the view
	/// back to the game camera.
	/// </summary>
	public void SetWorldCameraAfter(bool active, float wait) {
		StopCoroutine("WorldCameraAfter");
		if (wait <= 0) {
			SetWorldCamera(active);
		}
		else {
			StartCoroutine("WorldCameraAfter", new object[]{active, wait});
		}
	}

	IEnumerator WorldCameraAfter(object[] parms) {
		float end = Time.realtimeSinceStartup + (float)parms[1];
		while (Time.realtimeSinceStartup < end) {
			yield return 0;
		}
		SetWorldCamera((bool)parms[0]);
	}

	void SetWorldCamera(bool active) {
		GameManager.gameManager.worldMap.worldMapCamera.GetChild(0).GetComponent<Camera>().enabled = active;
		if (!active) {
			CameraScript.cameraScript.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Name of the sprite under the title logo, one per language.
	/// </summary>
	public string GetSubtitleString() {
		GameManager.Language language = Options.currentOptions.language;
		if (language == GameManager.Language.NONE) {
			language = GameManager.Language.eng;
		}
		return "subtitle_" + language;
	}

	/// <summary>
	/// Plays one of the clips, picked at random, at the dialog volume; the source is returned so
	/// a character can talk while it plays.
	/// </summary>
	public AudioSource PlaySound(List<AudioClip> clips) {
		if (!GameManager.gameManager.effectsOn || clips.Count == 0) {
			return null;
		}

		if (!voiceSource) {
			voiceSource = GetComponent<AudioSource>();
			if (!voiceSource) {
				voiceSource = gameObject.AddComponent<AudioSource>();
			}
		}

		voiceSource.clip = clips[Random.Range(0, clips.Count)];
		voiceSource.volume = Options.currentOptions.sound_Dialog;
		voiceSource.Play();
		return voiceSource;
	}

	#endregion

	#region Story progression

	/// <summary>
	/// A missing file or one that cannot be read gives a fresh progression.
	/// </summary>
	public void LoadGameProgression() {
		if (File.Exists(Application.persistentDataPath + "/progression.dat")) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SaveFileBinder("game progression", typeof(GameProgressionSave), typeof(GameProgression), typeof(List<GameProgression>), typeof(GameProgression[]), typeof(List<bool>), typeof(bool[]), typeof(BaseChallenge.ChallengeDifficulty));
			FileStream file = File.Open(Application.persistentDataPath + "/progression.dat", FileMode.Open);
			try {
				gameProgression = (GameProgressionSave)bf.Deserialize(file);
			} catch (System.Exception) {
				print("ERROR LOADING THE GAME PROGRESSION - RESETTING THE GAME PROGRESSION");
				gameProgression = new GameProgressionSave();
			}
			file.Close();
		} else {
			gameProgression = new GameProgressionSave();
		}
	}

	public void SaveGameProgression() {
		if (gameProgression != null) {
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Create(Application.persistentDataPath + "/progression.dat");
			bf.Serialize(file, gameProgression);
			file.Close();
		}
	}

	/// <summary>
	/// Empties the three slots and locks the characters again; saved with the next save.
	/// </summary>
	public void RestStoryProgression() {
		gameProgression = new GameProgressionSave();
	}

	/// <summary>
	/// Everything the story keeps: three save slots, the character unlocks of the character select
	/// grid, and whether the All-Star difficulty is open.
	/// </summary>
	[System.Serializable]
	public class GameProgressionSave {
		public List<GameProgression> slots = new List<GameProgression>();
		/// <summary>
		/// One per slot of the 18-slot character grid: the first six are open from the start,
		/// slot 6 + chapter opens when that chapter's challenge is won.
		/// </summary>
		public List<bool> unlocks = new List<bool>();
		public bool allStarUnlocked;

		public GameProgressionSave() {
			for (int i = 0; i < 3; i++) {
				slots.Add(new GameProgression());
			}
			for (int i = 0; i < 18; i++) {
				unlocks.Add(i < 6);
			}
		}
	}

	/// <summary>
	/// One save slot. locked and played hold one entry per chapter and grow when the chapter
	/// select first shows the slot; the daisies of chapter i are achievements i*3 to i*3+2.
	/// </summary>
	[System.Serializable]
	public class GameProgression {
		public bool empty = true;
		public bool coop;
		public BaseChallenge.ChallengeDifficulty difficulty = BaseChallenge.ChallengeDifficulty.NOTSET;
		public List<bool> locked = new List<bool>();
		public List<bool> played = new List<bool>();
		public List<bool> achievements = new List<bool>();

		public bool HasAchievement(int index) {
			return index < achievements.Count && achievements[index];
		}

		public void SetAchievement(int index) {
			while (achievements.Count <= index) {
				achievements.Add(false);
			}
			achievements[index] = true;
		}

		/// <summary>
		/// All three daisies of the chapter whose first daisy is firstIndex.
		/// </summary>
		public bool HasAllThree(int firstIndex) {
			return HasAchievement(firstIndex) && HasAchievement(firstIndex + 1) && HasAchievement(firstIndex + 2);
		}
	}

	#endregion
}
