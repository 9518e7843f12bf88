/*
 * Runs the full-screen transitions that sit between gameplay and menus: level loads, credits,
 * versus intros, round points, challenge results and draws. Each one is a coroutine started by a
 * public Show method, which first activates this object with ActivateTransaction(true), because
 * Unity cannot start a coroutine on an inactive object. While a sequence runs it owns two shared
 * flags: transactionInProgress blocks further Show calls, and transactionMidway marks the moment
 * the screen is covered, which ForceCameraZoom and WaitMoveCameraDepth wait for before changing
 * the level, camera and menu behind it. Character models on the panels come from the PointsPlayers
 * pool or from the single shared skeletonAnimator, and cleanup hands pooled models back. Most
 * sequences end with ActivateTransaction(false), which deactivates this object and stops any
 * coroutines still running on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransactionManager : MonoBehaviour {
	
	/// <summary>
	/// transactionInProgress is set when a sequence starts and cleared during its cleanup, and
	/// every Show method checks it so two sequences cannot overlap. transactionMidway turns true
	/// once the screen is fully covered and is polled by ForceCameraZoom, WaitMoveCameraDepth and
	/// the replay branch of SceneFadeIn.
	/// </summary>
	private bool transactionInProgress, transactionMidway;
	public GameObject VSscreen, pointsScreenObj, changeLevelObj, creditsObjPrefab, confettiPrefab, confettiSmallPrefab;
	private PlayerMove vsTauntPlayer;
	public List<Camera> cameraList = new List<Camera>();
	/// <summary>
	/// Depths recorded in Start, in the same order as cameraList. MoveCameraDepth indexes both
	/// lists together, so a camera added to cameraList after Start has no recorded depth to match.
	/// </summary>
	private List<float> cameraDepthList = new List<float>();
	public GameObject background, risingSun;
	public GameObject VS2TeamMidt, VS2TeamMask, VS3TeamMidt1, VS3TeamMidt2, VS3TeamMask, VS3Camera, FFA;
	public List<SkinnedMeshRenderer> changeLevelRenders = new List<SkinnedMeshRenderer>();
	public GameObject ChallengeStats, ChallengeFail, pointsToWinObj, ChallengeStatsContinue;
	public TutorialControls tutorialControls;
	private Material backgroundColor;
	public SoundScript s_Achievement, s_Matchpoint, unlockSound, s_CelebrateUnlock, s_confetti;
	/// <summary>
	/// One shared model used for every character whose customAnimators or customAnimator flag is
	/// set. Because there is only one, several such characters on screen at once all get this same
	/// object, and cleanup keeps it out of the PointsPlayers pool.
	/// </summary>
	public GameObject skeletonAnimator;
	private GameObject tempCharacterObj;
	/// <summary>
	/// waitTime is split into two halves around the midway point of the points, challenge-result
	/// and tie sequences; with 4 seconds the midway flag turns true after 2 seconds. pointsScale is
	/// the size a panel shrinks to after its intro, and SetPositions and SetPositionsChallenge
	/// overwrite it to match the layout.
	/// </summary>
	private float waitTime = 4f, pointsScale = 0.5f;
	/// <summary>
	/// Last celebration pick made by SetCelebrate, kept between calls so that two consecutive
	/// random picks always differ.
	/// </summary>
	private int lastCelebrateInt = -1;
	/// <summary>
	/// Base scale for a model placed on a points panel; custom-animated models are further
	/// multiplied by skeletonSize.
	/// </summary>
	private Vector3 pointsPlayerScale = new Vector3(3.489374f, 3.489374f, 3.489374f);
	/// <summary>
	/// Score panels indexed by team number in team mode and by playerIndex minus one otherwise.
	/// Each holds a home position in its position field and a players list of the models shown on
	/// it.
	/// </summary>
	public List<PointScreen> PointScreens = new List<PointScreen>();
	public List<PointScreen> VSScreens = new List<PointScreen>(), VSFFAScreens = new List<PointScreen>();
	/// <summary>
	/// PointsPlayers is a pool of reusable character models. Panels take the model at index 0 and
	/// remove it from the list, and cleanup code parents it back to this object, hides it and
	/// re-adds it. The pool has to hold at least as many models as a layout needs, or
	/// PointsPlayers[0] will throw.
	/// </summary>
	public List<GameObject> VSScreensPlayer = new List<GameObject>(), PointsPlayers = new List<GameObject>();
	public List<SoundScript> soundScripts = new List<SoundScript>();
	
	public tk2dTextMesh tipText;
	public ParticleSystem unlockParticle;
	public Color unlockColor;
	/// <summary>
	/// Handle of the running Points coroutine, kept so SceneFadeOut can stop it if a scene change
	/// starts while the points screen is up.
	/// </summary>
	private Coroutine pointsCoroutine;
	public Color changeLevelColor = Color.white;
	
	/// <summary>
	/// Layout tables built by SetUpPlayerPositions. The outer index is the number of models on a
	/// panel minus one and the inner index is the model's slot; each entry gives a local position,
	/// a yaw in degrees and a uniform scale.
	/// </summary>
	public List<List<XYZRS>> pointPlayerPositions = new List<List<XYZRS>>(), vs2TeamPlayerPositions = new List<List<XYZRS>>(), vs3TeamPlayerPositions = new List<List<XYZRS>>(), vs3TeamMidPlayerPositions = new List<List<XYZRS>>();
	private List<Vector3> ffaTextRotation = new List<Vector3>();
	/// <summary>
	/// Optional pairs of display lines per team: entry n*2 is the first line and n*2+1 the second
	/// for team or side n. When the list is empty, translated team colour words are used instead.
	/// </summary>
	public List<string> customTeamNames = new List<string>();
	
	/// <summary>
	/// Extra scale factor applied to skeletonAnimator wherever it replaces a pooled model, so its
	/// size matches the others.
	/// </summary>
	private float skeletonSize = 0.4f;
	
	/// <summary>
	/// Screen-space hit areas for mouse clicks: slot 0 is the Continue button on the results
	/// screen, slots 1 and 2 are Retry and Main Menu on the failure screen. They are rebuilt each
	/// time those screens appear.
	/// </summary>
	private List<Rect> transactionButtons = new List<Rect>();
	
	/// <summary>
	/// One-time setup: record camera depths, prepare the click areas and per-panel home positions,
	/// build layout tables, then start the opening fade-in.
	/// </summary>
	void Start () {
		
		// The values stored here are the baseline that MoveCameraDepth adds to and restores to.
		foreach (Camera cam in cameraList) {
			cameraDepthList.Add(cam.depth);
		}
		
		// Three empty rects so that later code can assign transactionButtons[0] to [2] by index
		// without growing the list.
		for (int i = 0; i < 3; i++) {
			transactionButtons.Add(new Rect(0, 0, 0, 0));
		}
		
		skeletonAnimator.GetComponent<CustomAnimator>().Instantiate();
		
		// Moving the particle system up to this object's parent means it stays active when
		// ActivateTransaction(false) deactivates this object, and its transform no longer follows
		// this one.
		unlockParticle.transform.parent = transform.parent;
		
		// The rising-sun renderer gets its own material copy so later changes to it touch only
		// this renderer.
		backgroundColor = new Material(risingSun.GetComponent<Renderer>().material);
		risingSun.GetComponent<Renderer>().material = backgroundColor;
		
		// Each panel's current local position is saved as its home. VSScreen2Teams and
		// VSScreen3Teams snap back to it before sliding in; for PointScreens, SetPositions and
		// SetPositionsChallenge later overwrite it.
		for (int i = 0; i < PointScreens.Count; i++) {
			PointScreens[i].position = PointScreens[i].transform.localPosition;
		}
		
		for (int i = 0; i < VSScreens.Count; i++) {
			VSScreens[i].position = VSScreens[i].transform.localPosition;
		}
		
		for (int i = 0; i < VSFFAScreens.Count; i++) {
			VSFFAScreens[i].position = VSFFAScreens[i].transform.localPosition;
		}
		
		// For these three languages one child of the failure screen is moved to a fixed local
		// position.
		if (Options.currentOptions.language == GameManager.Language.rus || Options.currentOptions.language == GameManager.Language.fra || Options.currentOptions.language == GameManager.Language.esp) {
			ChallengeFail.transform.GetChild(1).localPosition = new Vector3(-2.1f, -3.68f, 0.28f);
		}
		
		// SetUpPlayerPositions appends to the tables, so it has to run once, before any panel is
		// laid out.
		SetUpPlayerPositions();
		
		// Start runs while this object is active, so the coroutine can begin here without
		// ActivateTransaction.
		StartCoroutine(SceneFadeIn());
	}
	
	/// <summary>
	/// Switches the button-prompt sprites on the failure and continue screens to a platform variant
	/// by appending a suffix to the sprite's current name. Because the suffix is added to whatever
	/// sprite is showing, a second call adds a second suffix; if no branch matches, the sprites
	/// stay as they are.
	/// </summary>
	public void SetConsoleButtons() {
		if (GameManager.gameManager.controllerType == GameManager.ContorllerType.PS3 || GameManager.gameManager.controllerType == GameManager.ContorllerType.PS4) {
			ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_PS");
			ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_PS");
			ChallengeStatsContinue.transform.GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeStatsContinue.transform.GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_PS");
		} else if (GameManager.gameManager.controllerType == GameManager.ContorllerType.WIIU1 || GameManager.gameManager.controllerType == GameManager.ContorllerType.WIIU2) {
			ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_WII");
			ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_WII");
			ChallengeStatsContinue.transform.GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeStatsContinue.transform.GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_WII");
		} else if (GameManager.gameManager.controllerType == GameManager.ContorllerType.MOUSEKEYBOARD) {
			ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_PC");
			ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_PC");
			ChallengeStatsContinue.transform.GetChild(0).GetChild(3).GetComponent<tk2dSprite>().SetSprite(ChallengeStatsContinue.transform.GetChild(0).GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name + "_PC");
		}
	}
	
	/// <summary>
	/// Opening reveal when a scene begins. It raises the cameras, shows the overlay and a loading
	/// label, waits until GameManager has a current level, then either hides the overlay right away
	/// when a replay exists or scales the overlay piece out and ends the transaction.
	/// </summary>
	private IEnumerator SceneFadeIn() {
		MoveCameraDepth(true);
		
		transactionInProgress = true;
		transactionMidway = false;

		// Started by name so StopCoroutine("ChangeLevelMusic") can stop it later; stopping by name
		// ends every coroutine of that name on this behaviour.
		StartCoroutine("ChangeLevelMusic");
		
		List<GameObject> texts = new List<GameObject>();
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(true);
		
		// Child 2 starts at zero scale here and grows to 25,1,25 below. The other sequences do the
		// reverse: they start full and shrink to zero to cover the screen.
		changeLevelObj.transform.GetChild(2).localScale = Vector3.zero;
		
		// Every loading-label spawn in this class flattens the label's z scale to 0.05 right after
		// spawning.
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.l.loading, changeLevelColor, new Vector3(75f, 37f, 0f), 0f, 1f, Text3DManager.Text3DAlign.Right, false));
		texts[0].transform.localScale = new Vector3(texts[0].transform.localScale.x, texts[0].transform.localScale.y, 0.05f);
		texts[0].SetActive(true);
		Transform text = texts[0].transform;
		// This spawn also gives each child of the label a fixed scale, which the other
		// loading-label spawns do not.
		for (int i = 0; i < text.childCount; i++)
			text.GetChild(i).localScale = new Vector3(16.67077f, 16.67077f, 900);
		// The flag is set before the wait for a level, so anything polling transactionMidway can
		// proceed while loading is still going on.
		transactionMidway = true;

		// Yields one frame at a time until a level exists. Nothing below runs if the level never
		// appears.
		while (GameManager.gameManager.currentLevel == null)
			yield return 0;
		
		yield return new WaitForSeconds(0.3f);
		
		GameManager.gameManager.text3DManager.DespawnText3D(texts[0]);
		
		// When a replay is present the transaction flag is cleared first and overlay child 3 is
		// shown for half a second. The children are then hidden directly, without the grow tween
		// used in the other branch.
		if (GameManager.replay != null) {
			transactionInProgress = false;
			changeLevelObj.transform.GetChild(3).gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			
			while (!transactionMidway)
				yield return 0;
			
			changeLevelObj.transform.GetChild(3).gameObject.SetActive(false);
			changeLevelObj.transform.GetChild(0).gameObject.SetActive(false);
			changeLevelObj.transform.GetChild(1).gameObject.SetActive(false);
			changeLevelObj.transform.GetChild(2).gameObject.SetActive(false);
		} else {
			// Tweens ignore Time.timeScale, so the overlay animates even when the game is paused
			// or slowed.
			LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, new Vector3(25f, 1f, 25f), 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
			
			// The two waits add up to 0.81 seconds, just past the 0.8-second tween. WaitForSeconds
			// follows Time.timeScale, so at a slower time scale the wait lasts longer in real time
			// than the tween.
			yield return new WaitForSeconds(0.6f);
			yield return new WaitForSeconds(0.21f);
			
			StopCoroutine("ChangeLevelMusic");
			
			changeLevelObj.transform.GetChild(0).gameObject.SetActive(false);
			changeLevelObj.transform.GetChild(1).gameObject.SetActive(false);
			changeLevelObj.transform.GetChild(2).gameObject.SetActive(false);
			
			transactionInProgress = false;
			transactionMidway = false;
			
			MoveCameraDepth(false);
			ActivateTransaction(false);
		}
	}
	
	/// <summary>
	/// Activation must come first, since StartCoroutine on an inactive object does not start the
	/// coroutine.
	/// </summary>
	public void StartSceneFadeOut() {
		ActivateTransaction(true);
		
		StartCoroutine(SceneFadeOut());
	}
	
	/// <summary>
	/// Covers the screen before a scene change. It leaves transactionInProgress set, the cameras
	/// raised and the loading label showing, so the covered state carries on until the next scene
	/// replaces it.
	/// </summary>
	private IEnumerator SceneFadeOut() {
		MoveCameraDepth(true);
		
		transactionInProgress = true;
		transactionMidway = false;
		
		StartCoroutine("ChangeLevelMusic");
		
		List<GameObject> texts = new List<GameObject>();
		
		changeLevelObj.transform.GetChild(2).localScale = new Vector3(25f, 1f, 25f);
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(true);
		
		// The points screen counts as showing only when its x scale is exactly 1; in that case the
		// Points coroutine is stopped, the screen shrinks, and all 3D texts are removed so none of
		// them stay on top of the overlay.
		if (pointsScreenObj.transform.localScale.x == 1f) {
			if (pointsCoroutine != null)
				StopCoroutine(pointsCoroutine);
			LeanTween.scale(pointsScreenObj, Vector3.one * 0.01f, 1f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
			GameManager.gameManager.text3DManager.RemoveAllTexts();
		}
		
		// Shrinking child 2 from 25,1,25 to zero over 0.8 seconds is what covers the screen in
		// this class.
		LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, Vector3.zero, 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.4f);
		
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.l.loading, changeLevelColor, new Vector3(75f, 37f, 0f), 0f, 1f, Text3DManager.Text3DAlign.Right));
		texts[0].transform.localScale = new Vector3(texts[0].transform.localScale.x, texts[0].transform.localScale.y, 0.05f);
		
		// The sequence simply ends here; flags and the overlay are left as they are.
		yield return new WaitForSeconds(0.8f);
	}
	
	/// <summary>
	/// Fills the four layout tables with five rows each. Row k holds k+1 entries, so a panel
	/// showing three models reads row 2 and slots 0 to 2. Each call appends again, so a second call
	/// would put duplicate entries into rows that already exist.
	/// </summary>
	public void SetUpPlayerPositions() {
		
		for (int i = 0; i < 5; i++) {
			pointPlayerPositions.Add(new List<XYZRS>());
			vs2TeamPlayerPositions.Add(new List<XYZRS>());
			vs3TeamPlayerPositions.Add(new List<XYZRS>());
			vs3TeamMidPlayerPositions.Add(new List<XYZRS>());
		}
		
		// Points-panel slots: one model sits centred, two stand 0.55 to each side, and larger
		// groups use staggered depths and yaws of up to ±10 degrees.
		pointPlayerPositions[0].Add(new XYZRS(0f, -1.259709f, 2.338626f, 0f, 1f));
		                            
		pointPlayerPositions[1].Add(new XYZRS(0.55f, -1.259709f, 2.338626f, 0f, 1f));
		pointPlayerPositions[1].Add(new XYZRS(-0.55f, -1.259709f, 2.338626f, 0f, 1f));
		
		pointPlayerPositions[2].Add(new XYZRS(0.55f, -1.259709f, 1.292433f, 10.00f, 1f));
		pointPlayerPositions[2].Add(new XYZRS(-0.55f, -1.259709f, 1.292433f, -10.00f, 1f));
		pointPlayerPositions[2].Add(new XYZRS(0f, -1.648509f, 2.338626f, 0f, 1f));
		
		pointPlayerPositions[3].Add(new XYZRS(-0.2902231f, -1.046838f, 1.455856f, -5f, 1f));
		pointPlayerPositions[3].Add(new XYZRS(0.7103412f, -1.046837f, 1.455869f, 10.00f, 1f));
		pointPlayerPositions[3].Add(new XYZRS(0.3176815f, -1.822306f, 2.338630f, 5.00f, 1f));
		pointPlayerPositions[3].Add(new XYZRS(-0.6828828f, -1.822306f, 2.338617f, -10.00f, 1f));
		
		pointPlayerPositions[4].Add(new XYZRS(0f, -0.9296598f, 0.9030432f, 0f, 1f));
		pointPlayerPositions[4].Add(new XYZRS(-0.8885043f, -1.312315f, 1.693681f, -10.00f, 1f));
		pointPlayerPositions[4].Add(new XYZRS(0.8885099f, -1.312315f, 1.693681f, 10.00f, 1f));
		pointPlayerPositions[4].Add(new XYZRS(-0.4f, -1.936565f, 2.798013f, -5.00f, 1f));
		pointPlayerPositions[4].Add(new XYZRS(0.4f, -1.936565f, 2.798013f, 5, 1f));
		
		// Versus layout for two sides. Entries carry their own scale (19.5 for one model down to 9
		// for four or five), and VSScreen2Teams mirrors x for the right-hand side.
		vs2TeamPlayerPositions[0].Add(new XYZRS(-6.176636f, -12.85345f, 7.932948f, 0f, 19.51153f));

		vs2TeamPlayerPositions[1].Add(new XYZRS(-4.99939f, -9.368244f, 11.91974f, 0f, 13.2f));
		vs2TeamPlayerPositions[1].Add(new XYZRS(-8.071472f, -9.368244f, 7.932948f, 0f, 13.2f));

		vs2TeamPlayerPositions[2].Add(new XYZRS(-4.179382f, -7.132765f, 8.803518f, 0f, 10f));
		vs2TeamPlayerPositions[2].Add(new XYZRS(-8.071472f, -6.976711f, 8.803518f, 0f, 10f));
		vs2TeamPlayerPositions[2].Add(new XYZRS(-6.168457f, -7.904437f, 6.879029f, 0f, 10f));
		
		vs2TeamPlayerPositions[3].Add(new XYZRS(-4.028564f, -6.59614f, 8.803518f, 0f, 9f));
		vs2TeamPlayerPositions[3].Add(new XYZRS(-7.54364f, -6.440086f, 8.803518f, 0f, 9f));
		vs2TeamPlayerPositions[3].Add(new XYZRS(-5.866821f, -7.367812f, 6.879029f, 0f, 9f));
		vs2TeamPlayerPositions[3].Add(new XYZRS(-9.029724f, -7.367812f, 6.879029f, 0f, 9f));
		
		vs2TeamPlayerPositions[4].Add(new XYZRS(-4.028564f, -6.59614f, 8.803518f, 0f, 9f));
		vs2TeamPlayerPositions[4].Add(new XYZRS(-7.54364f, -6.440086f, 8.803518f, 0f, 9f));
		vs2TeamPlayerPositions[4].Add(new XYZRS(-5.866821f, -7.367812f, 6.879029f, 0f, 9f));
		vs2TeamPlayerPositions[4].Add(new XYZRS(-9.029724f, -7.367812f, 6.879029f, 0f, 9f));
		vs2TeamPlayerPositions[4].Add(new XYZRS(-7.32f, -8.75f, 4.17f, 0f, 9f));
		
		// Side-panel layout for three teams. Only rows 0 to 3 are filled, so a side of five models
		// has no slots here. VSScreen3Teams turns the yaw differently for the left and right
		// panels.
		vs3TeamPlayerPositions[0].Add(new XYZRS(-6.206604f, -10.03879f, 5.648788f, -40f, 13.60898f));

		vs3TeamPlayerPositions[1].Add(new XYZRS(-5.015686f, -9.21055f, 6.935261f, -40f, 12f));
		vs3TeamPlayerPositions[1].Add(new XYZRS(-7.871704f, -9.21055f, 4.499149f, -30f, 12f));

		vs3TeamPlayerPositions[2].Add(new XYZRS(-4.895203f, -8.779409f, 5.803088f, -40f, 10f));
		vs3TeamPlayerPositions[2].Add(new XYZRS(-8.052429f, -8.779409f, 4.319684f, -30f, 10f));
		vs3TeamPlayerPositions[2].Add(new XYZRS(-6.548096f, -7f, 8.92208f, -35f, 10f));
		
		vs3TeamPlayerPositions[3].Add(new XYZRS(-5.983093f, -7.60095f, 5.803088f, -40f, 8f));
		vs3TeamPlayerPositions[3].Add(new XYZRS(-4.776306f, -5.821541f, 9.9857f, -50f, 8f));
		vs3TeamPlayerPositions[3].Add(new XYZRS(-8.719238f, -7.60095f, 4.319684f, -30f, 8f));
		vs3TeamPlayerPositions[3].Add(new XYZRS(-7.39502f, -5.821541f, 8.520892f, -35f, 8f));
		
		
		// Layout for the middle panel of the three-team versus screen, again with rows 0 to 3
		// filled.
		vs3TeamMidPlayerPositions[0].Add(new XYZRS(0f, -4.023241f, 5.648788f, 0f, 13.60898f));

		vs3TeamMidPlayerPositions[1].Add(new XYZRS(-1.549805f, -3.485548f, 5.648788f, -10f, 12f));
		vs3TeamMidPlayerPositions[1].Add(new XYZRS(1.549805f, -3.485548f, 5.648788f, 10f, 12f));

		vs3TeamMidPlayerPositions[2].Add(new XYZRS(-1.549805f, -1.926687f, 8.109951f, -15f, 10f));
		vs3TeamMidPlayerPositions[2].Add(new XYZRS(0f, -3.232108f, 4.512296f, 0f, 10f));
		vs3TeamMidPlayerPositions[2].Add(new XYZRS(1.549805f, -1.926687f, 8.109951f, 15f, 10f));
		
		vs3TeamMidPlayerPositions[3].Add(new XYZRS(-1.961182f, -0.6700794f, 8.117144f, -15f, 8f));
		vs3TeamMidPlayerPositions[3].Add(new XYZRS(-0.8850098f, -1.626202f, 5.241761f, -5f, 8f));
		vs3TeamMidPlayerPositions[3].Add(new XYZRS(0.8850098f, -1.626202f, 3.816393f, 5f, 8f));
		vs3TeamMidPlayerPositions[3].Add(new XYZRS(1.961182f, -0.6700794f, 8.117144f, 15f, 8f));
	}
	
	/// <summary>
	/// True from the start of a sequence until its cleanup clears it.
	/// </summary>
	public bool isTransactionInProgress() {
		return transactionInProgress;
	}
	
	/// <summary>
	/// True from the moment the screen is fully covered until cleanup.
	/// </summary>
	public bool isTransactionMidway() {
		return transactionMidway;
	}
	
	public List<GameObject> risingSuns = new List<GameObject>();
	
	/// <summary>
	/// Spins each object in risingSuns about its local z at 20 degrees per second. Time.deltaTime
	/// is scaled, so the spin stops when time is paused.
	/// </summary>
	private void Update() {
		foreach (GameObject ray in risingSuns)
			ray.transform.localEulerAngles += new Vector3(0f, 0f, 20f * Time.deltaTime);
	}
	
	/// <summary>
	/// Unlike StartSceneFadeOut, this refuses to start while another transition is running.
	/// </summary>
	public void ShowCredits() {
		if (!transactionInProgress) {
			ActivateTransaction(true);
			
			StartCoroutine(Credits());
		}
	}
	
	/// <summary>
	/// Covers the screen, scrolls the credits object upward until its logo rises past world y 0,
	/// then hands control back to the menu while still covered and reveals it.
	/// </summary>
	private IEnumerator Credits() {
		
		if (GameManager.gameManager.musicManager) {
			GameManager.gameManager.musicManager.DialogMusicFadeOut();
			GameManager.gameManager.musicManager.PlayMenuMusic();
		}
		
		MoveCameraDepth(true);
		
		transactionInProgress = true;
		transactionMidway = false;
		
		StartCoroutine("ChangeLevelMusic");
		
		List<GameObject> texts = new List<GameObject>();
		
		changeLevelObj.transform.GetChild(2).localScale = new Vector3(25f, 1f, 25f);
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(true);
		
		LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, Vector3.zero, 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.4f);
		
		yield return new WaitForSeconds(0.2f);
		
		// The credits object is parented to this object, so deactivating this object also hides
		// it; it is destroyed once the reveal finishes.
		GameObject creditsObj = Instantiate(creditsObjPrefab, transform.position, creditsObjPrefab.transform.rotation) as GameObject;
		creditsObj.transform.parent = transform;
		creditsObj.transform.localPosition = new Vector3(0f, 4f, 0f);
		
		Transform bg = changeLevelObj.transform.GetChild(0);
		Transform creditsLogo = creditsObj.transform.GetChild(0);
		// speed ramps from 0 to 1 over roughly one second of scaled time and then holds. moveSpeed
		// is that value, times 6 while A or the left mouse button is held; for example at full
		// speed with A held, the credits rise 6 units per second.
		float speed = 0f, moveSpeed = speed;
		
		while (true) {
			if (speed < 1f) {
				speed += Time.deltaTime;
				if (speed > 1f)
					speed = 1f;
			}
			
			moveSpeed = speed;
			
			// The controller check uses player index 1 only. The mouse check applies only while
			// the menu allows mouse control.
			if (Controls.GetA(1) || MenuManager.menuManager.allowMouseControl && Input.GetMouseButton(0))
				moveSpeed *= 6f;
			
			creditsObj.transform.localPosition += new Vector3(0f, Time.deltaTime * moveSpeed, 0f);
			// The background moves at half the credits speed and wraps back to 0,0,60 once its
			// local y reaches 5.51, so it repeats without end.
			bg.transform.localPosition += new Vector3(0f, Time.deltaTime * moveSpeed * 0.5f, 0f);
			if (bg.transform.localPosition.y >= 5.51f)
				bg.transform.localPosition = new Vector3(0f, 0f, 60f);
			
			yield return 0;
			
			// The check runs after the frame's yield, so the logo's position already includes this
			// frame's movement; the loop then lingers one more second before breaking.
			if (creditsLogo.position.y > 0f) {
				yield return new WaitForSeconds(1f);
				break;
			}
		}

		// Fades menu music toward zero while the screen is still covered.
		if (GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.MenuMusicFadeTo(0f, 0f, 2.5f);
		
		yield return new WaitForSeconds(1.5f);
		
		background.SetActive(false);
		risingSun.SetActive(false);
		
		// Background and rising sun are hidden before the midway flag flips, so anything waiting
		// on the flag sees them already gone.
		transactionMidway = true;

		GameManager.gameManager.dialogManager.SetShadows(true);
		
		yield return new WaitForSeconds(0.3f);
		
		LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, new Vector3(25f, 1f, 25f), 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
		
		// The menu is rebuilt while the overlay is opening, so it is already in place when the
		// overlay clears.
		ReturnToMenu();
		
		yield return new WaitForSeconds(0.6f);
		yield return new WaitForSeconds(0.21f);
		
		// Stops every ChangeLevelMusic instance started by name, including the one started at the
		// top of this sequence.
		StopCoroutine("ChangeLevelMusic");
		
		Destroy(creditsObj);
		
		// Resets the scrolling background to its start so the next sequence that shows it starts
		// from the same place.
		bg.transform.localPosition = new Vector3(0f, 0f, 60f);
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(false);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(false);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(false);
		
		transactionInProgress = false;
		transactionMidway = false;
		
		MoveCameraDepth(false);
		ActivateTransaction(false);
	}
	
	/// <summary>
	/// Guarded the same way as ShowCredits; a call made while another sequence runs is dropped.
	/// </summary>
	public void ShowReturnToChapter() {
		if (!transactionInProgress) {
			ActivateTransaction(true);
			
			StartCoroutine(ReturnToChapter());
		}
	}
	
	/// <summary>
	/// Covers the screen with a loading label, rebuilds the menu via ReturnToMenu, then reveals it.
	/// Passing false for disableAtTheEnd leaves the flags, the camera depth and this object's
	/// active state for the caller to reset, which ChallengeWin and Points do after awaiting this
	/// coroutine.
	/// </summary>
	private IEnumerator ReturnToChapter(bool disableAtTheEnd = true) {
		MoveCameraDepth(true);
		
		transactionInProgress = true;
		transactionMidway = false;

		StartCoroutine("ChangeLevelMusic");
		
		List<GameObject> texts = new List<GameObject>();
		
		changeLevelObj.transform.GetChild(2).localScale = new Vector3(25f, 1f, 25f);
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(true);
		
		LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, Vector3.zero, 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.4f);
		
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.l.loading, changeLevelColor, new Vector3(75f, 37f, 0f), 0f, 1f, Text3DManager.Text3DAlign.Right));
		texts[0].transform.localScale = new Vector3(texts[0].transform.localScale.x, texts[0].transform.localScale.y, 0.05f);
		
		yield return new WaitForSeconds(0.8f);
		
		background.SetActive(false);
		risingSun.SetActive(false);

		transactionMidway = true;

		GameManager.gameManager.dialogManager.SetShadows(true);
		
		yield return new WaitForSeconds(0.3f);
		
		GameManager.gameManager.text3DManager.DespawnText3D(texts[0]);
		
		LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, new Vector3(25f, 1f, 25f), 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
		
		ReturnToMenu();
		
		yield return new WaitForSeconds(0.6f);
		yield return new WaitForSeconds(0.21f);
		
		StopCoroutine("ChangeLevelMusic");
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(false);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(false);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(false);
		
		// With the default true, this coroutine ends its own transaction; with false it ends with
		// the overlay hidden but the flags still set.
		if (disableAtTheEnd) {
			transactionInProgress = false;
			transactionMidway = false;
			
			MoveCameraDepth(false);
			ActivateTransaction(false);
		}
	}

	/// <summary>
	/// changeDialogCamera is passed on to ForceCameraZoom through ActivateTransaction;
	/// boolPlayDialogMusic decides whether dialog music keeps playing during the load.
	/// </summary>
	public void ShowChangeLevel(int newLevel, GameObject earlyDialogObj, bool changeDialogCamera, bool boolPlayDialogMusic) {
		if (!transactionInProgress) {
			ActivateTransaction(true, changeDialogCamera);
			
			StartCoroutine(ChangeLevel(newLevel, earlyDialogObj, boolPlayDialogMusic));
		}
	}
	
	/// <summary>
	/// Runs every frame until stopped by name. Each overlay renderer takes one of six music visual
	/// values as its first blend-shape weight, scaled by 16; renderer i uses band i % 6, so with
	/// eight renderers the seventh and eighth reuse bands 0 and 1, and a band value of 2.5 gives a
	/// weight of 40.
	/// </summary>
	private IEnumerator ChangeLevelMusic() {
		while (true) {
			if (GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.UpdateVisuals();
			for (int i = 0; i < changeLevelRenders.Count; i++) {
				if (GameManager.gameManager.musicManager)
					changeLevelRenders[i].SetBlendShapeWeight(0, GameManager.gameManager.musicManager.visualSix[i%6] * 16);
			}
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Covers the screen, waits for GameManager.ChangeLevel to finish loading, optionally puts the
	/// given dialog object in place, then reveals. Unlike the other sequences it does not call
	/// MoveCameraDepth itself.
	/// </summary>
	private IEnumerator ChangeLevel(int newLevel, GameObject earlyDialogObj, bool playMusic, bool endEarly = false) {
		transactionInProgress = true;
		transactionMidway = false;
		
		StartCoroutine("ChangeLevelMusic");
		
		// When playMusic is false the dialog music fades out during the load; when true it keeps
		// playing.
		if (!playMusic && GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.DialogMusicFadeOut();
		
		List<GameObject> texts = new List<GameObject>();
		
		changeLevelObj.transform.GetChild(2).localScale = new Vector3(25f, 1f, 25f);
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(true);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(true);
		
		LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, Vector3.zero, 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.4f);
		
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.l.loading, changeLevelColor, new Vector3(75f, 37f, 0f), 0f, 1f, Text3DManager.Text3DAlign.Right));
		texts[0].transform.localScale = new Vector3(texts[0].transform.localScale.x, texts[0].transform.localScale.y, 0.05f);
		
		yield return new WaitForSeconds(0.8f);
		
		// Yielding on the nested coroutine pauses this sequence until the level load has
		// completed.
		yield return StartCoroutine(GameManager.gameManager.ChangeLevel(newLevel, false));
		
		// Characters are reset before the dialog object is enabled, so the dialog starts from the
		// reset cast.
		if (earlyDialogObj) {
			GameManager.gameManager.dialogManager.ResetCharacters();
			GameManager.gameManager.dialogManager.EnableDialogObj(earlyDialogObj);
		}

		transactionMidway = true;
		
		GameManager.gameManager.dialogManager.SetShadows(true);
		
		yield return new WaitForSeconds(0.3f);
		
		GameManager.gameManager.text3DManager.DespawnText3D(texts[0]);
		
		LeanTween.scale(changeLevelObj.transform.GetChild(2).gameObject, new Vector3(25f, 1f, 25f), 0.8f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.1f);
		
		// With endEarly, transactionInProgress clears about 0.1 seconds into the reveal, so a new
		// Show call can start while the overlay is still clearing. The flag is cleared again at
		// the end either way.
		if (endEarly)
			transactionInProgress = false;
		
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForSeconds(0.21f);
		
		StopCoroutine("ChangeLevelMusic");
		
		changeLevelObj.transform.GetChild(0).gameObject.SetActive(false);
		changeLevelObj.transform.GetChild(1).gameObject.SetActive(false);
		changeLevelObj.transform.GetChild(2).gameObject.SetActive(false);
		
		transactionInProgress = false;
		transactionMidway = false;
		ActivateTransaction(false);
	}
	
	/// <summary>
	/// Starts the challenge intro; requests made during another transition are dropped.
	/// </summary>
	public void ShowChallenge(BaseChallenge challenge) {
		if (!transactionInProgress) { 
			ActivateTransaction(true);
			
			StartCoroutine(Challenge(challenge));
		}
	}
	
	/// <summary>
	/// Challenge intro. In team mode it shows the challengee team against the challenge's special
	/// opponent on the two-team versus screen. Otherwise only the versus root is shown for the
	/// wait. The midway point hides the backdrop and turns on playable characters.
	/// </summary>
	private IEnumerator Challenge(BaseChallenge challenge) {
		
		transactionInProgress = true;
		transactionMidway = false;
		
		float vsWait = 4f;
		
		foreach (PointScreen tempVSScreen in VSScreens)
			tempVSScreen.gameObject.SetActive(false);
		
		VSscreen.SetActive(true);
		
		// Team mode lengthens the total wait from 4 to 4.6 seconds, and the two sides slide in 0.4
		// and 0.9 seconds after the start.
		if (GameManager.gameManager.teamMode) {
			vsWait = 4.6f;
			VS2TeamMidt.SetActive(true);
			VS2TeamMask.SetActive(true);
			
			StartCoroutine(FadeIn(VS2TeamMidt, 0.6f, 0.2f));
			
			yield return new WaitForSeconds(0.4f);
			
			StartCoroutine(VSScreen2Teams(challenge.challengee, VSScreens[0], 0));
			
			yield return new WaitForSeconds(0.5f);
			
			StartCoroutine(VSScreen2TeamsSpecial(challenge.special, VSScreens[1], 1));
		}
		
		// The total wait is split in two: for example, 4.6 seconds gives 2.3 seconds before the
		// midway flag and 2.3 after.
		yield return new WaitForSeconds(vsWait / 2f);
		transactionMidway = true;
		
		GameManager.gameManager.dialogManager.SetShadows(false);
		DialogManager.dialogManager.ShowPlayableCharacters(true);
		
		risingSun.SetActive(false);
		background.SetActive(false);
		
		yield return new WaitForSeconds(vsWait / 2f);
		
		VSscreen.SetActive(false);
		
		// Pooled models go back into PointsPlayers. Objects with a SpecialPlayer component are not
		// pooled; they are hidden and moved under the current challenge's transform instead.
		foreach (PointScreen vsScreen in VSScreens) {
			foreach (GameObject player in vsScreen.players) {
				if (player.GetComponent<SpecialPlayer>() == null) {
					player.SetActive(false);
					player.transform.parent = transform;
					player.transform.localPosition = new Vector3(0f, 0f, 0f);
					PointsPlayers.Add(player);
					LeanTween.cancel(player);
				} else {
					player.SetActive(false);
					player.transform.parent = GameManager.gameManager.challengeManager.currentChallenge.transform;
				}
			}
			vsScreen.players = new List<GameObject>();
		}
		
		VS2TeamMidt.SetActive(false);
		VS2TeamMask.SetActive(false);
		
		transactionInProgress = false;
		transactionMidway = false;
		
		ActivateTransaction(false);
	}
	
	/// <summary>
	/// Always asks ForceCameraZoom to switch to the dialog camera at midway.
	/// </summary>
	public void ShowChallengeWin(BaseChallenge challenge) {
		if (!transactionInProgress) {
			ActivateTransaction(true, true);
			
			StartCoroutine(ChallengeWin(challenge));
		}
	}
		
	/// <summary>
	/// Shows the challenge-complete celebration on panel 0, runs the between-rounds reset at
	/// midway, then plays WinScreen. Afterwards it either reloads the current level with the next
	/// story dialog or returns to the chapter menu when the story event has no dialog object.
	/// </summary>
	private IEnumerator ChallengeWin(BaseChallenge challenge) {
		
		pointsScreenObj.transform.localScale = new Vector3(1f, 1f, 1f);

		foreach (PointScreen ps in PointScreens)
			ps.gameObject.SetActive(false);
		
		// SetPositionsChallenge puts every challengee's model on panel 0. FindWinner then picks a
		// panel from the first challengee; in team mode that is the panel for their team.
		SetPositionsChallenge(challenge);
		
		PointScreen winnerScreen = FindWinner(challenge.challengee[0]);
		
		transactionInProgress = true;
		transactionMidway = false;
		
		winnerScreen.gameObject.SetActive(true);
		
		StartCoroutine(SetCelebrate(winnerScreen.players, 1f));
		winnerScreen.score.transform.parent.gameObject.SetActive(false);
		
		background.SetActive(true);
		risingSun.SetActive(true);
		risingSun.transform.localPosition = new Vector3(0f, 0f, 76);
		risingSun.transform.localScale = new Vector3(66f, 66f, 66f);
		background.GetComponent<Renderer>().material.color = challenge.challengee[0].playerColor;
		
		StartCoroutine(FadeIn(background, 0.15f, 0.2f));
		StartCoroutine(FadeIn(risingSun, 0.15f, 0.2f));
		
		SetPointScreenColor(PointScreens[0], challenge.challengee[0].playerColor);
		
		List<GameObject> texts = new List<GameObject>();
		
		PlayCheer(challenge.challengee[0], winnerScreen.players, SoundType.CHEER, GameManager.gameManager.teamMode);
		
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("Challenge"), challenge.challengee[0].playerColor, new Vector3(0f, -8f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center));
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("Complete"), challenge.challengee[0].playerColor, new Vector3(0f, -3f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center));
		
		winnerScreen.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		winnerScreen.transform.localPosition = new Vector3(0, 0, 0);
		
		LeanTween.scale(winnerScreen.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		// Confetti appears 0.4 seconds later, 28 units beyond the winner panel in world z.
		StartCoroutine(SpawnConfetti(0.4f, winnerScreen.gameObject.transform.position + new Vector3(0f, 0f, 28f)));
		
		yield return new WaitForSeconds(waitTime / 2f);
		transactionMidway = true;
		
		// Runs at the midway point, while the screen is covered by the celebration.
		GameManager.gameManager.currentLevel.RunBetweenRounds();
		
		// With waitTime 4 this is 2 − 0.95 = 1.05 seconds before the texts are removed.
		yield return new WaitForSeconds(waitTime / 2f - 0.95f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
		
		StartCoroutine(FadeTo(risingSun, 0.3f, 0f, 0.5f));
		
		yield return new WaitForSeconds(0.35f);
		
		// WinScreen waits for the player's confirmations before this continues.
		yield return StartCoroutine(WinScreen(challenge, winnerScreen));

		bool returnToMenu = false;

		// A story event without a dialog object sends the player back to the chapter menu instead
		// of reloading the level.
		if (!GameManager.gameManager.storyManager.GetCurrentEventStory().dialogObj)
			returnToMenu = true;
		
		GameManager.gameManager.dialogManager.SetShadows(true);
		
		LeanTween.scale(pointsScreenObj, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		// ChangeLevel is started, not awaited, so it runs alongside the rest of this coroutine. It
		// sets transactionInProgress again and clears both flags and deactivates this object at
		// its end, which is why this branch does not clear them itself below.
		if (!returnToMenu) {
			StartCoroutine(ChangeLevel(GameManager.gameManager.currentLevelInt, GameManager.gameManager.storyManager.GetCurrentEventStory().dialogObj, true, true));
			
			yield return new WaitForSeconds(1.5f);
			
			StartCoroutine(FadeOut(background, 0.05f, 0.15f));
			StartCoroutine(FadeOut(risingSun, 0.05f, 0.15f));
		}
		
		yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(0.2f);

        ChallengeStats.SetActive(false);
        ChallengeStatsContinue.SetActive(false);
		
		foreach (PointScreen ps in PointScreens)
			ps.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(0.1f);
		
		// Every model on every points panel is stopped talking, hidden, reparented to this object
		// and put back in the pool, and each panel's player list is replaced with an empty one.
		foreach (PointScreen point in PointScreens) {
			foreach (GameObject player in point.players) {
				player.GetComponent<StoryAnimator>().MenuTalk(false);
				player.SetActive(false);
				player.transform.parent = transform;
				player.transform.localPosition = new Vector3(0f, 0f, 0f);
				PointsPlayers.Add(player);
				LeanTween.cancel(player);
			}
			point.players = new List<GameObject>();
		}
		
		// Passing false keeps the flags set so the cleanup below stays part of this transaction.
		if (returnToMenu)
			yield return StartCoroutine(ReturnToChapter(false));
		
		background.SetActive(false);
		risingSun.SetActive(false);
		
		if (returnToMenu) {
			transactionInProgress = false;
			transactionMidway = false;
			
			ActivateTransaction(false);
        }
	}
	
	/// <summary>
	/// Results panel for a won challenge. It fills the three objective lines and checkboxes (or the
	/// game-complete text when the challenge index is 11), awards newly met objectives, waits for a
	/// confirm, optionally shows a character unlock and a tip video, each waiting for a confirm,
	/// then shrinks the stats. Yielding this coroutine blocks the caller for all of those steps.
	/// </summary>
	private IEnumerator WinScreen(BaseChallenge challenge, PointScreen winnerScreen) {
		
		ChallengeStats.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
		ChallengeStats.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
		
		// The rising sun is parented to the winner panel so it follows the panel's shrink and
		// move; it is reparented to this object again before the panel is hidden.
		risingSun.transform.parent = winnerScreen.transform;
		
		LeanTween.scale(winnerScreen.gameObject, Vector3.one * pointsScale, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		LeanTween.moveLocal(winnerScreen.gameObject, PointScreens[0].position, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		LeanTween.scale(winnerScreen.score.transform.parent.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.2f);
		
		LeanTween.cancel(ChallengeStats.transform.GetChild(0).gameObject);
		ChallengeStats.transform.GetChild(0).gameObject.SetActive(true);
		ChallengeStats.transform.GetChild(0).localScale = Vector3.one;
		ChallengeStats.SetActive(true);
        ChallengeStatsContinue.SetActive(true);
		
		string continueString = LanguageManager.languageManager.GetMenuButton("Continue");
		ChallengeStatsContinue.transform.GetChild(0).GetChild(1).GetComponent<tk2dTextMesh>().text = continueString;
		ChallengeStatsContinue.transform.GetChild(0).GetChild(2).GetComponent<tk2dTextMesh>().text = continueString;
		
		// Button width in world units: the sprite's full width plus 1, plus the full estimated
		// width of the label text.
		float xAdd = ChallengeStatsContinue.transform.GetChild(0).GetComponent<tk2dSprite>().GetBounds().extents.x * 2f + 1f;
		xAdd += ChallengeStatsContinue.transform.GetChild(0).transform.GetChild(1).GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(continueString).extents.x * 2f;
		
		Vector3 pos = GetComponent<Camera>().WorldToScreenPoint(ChallengeStatsContinue.transform.GetChild(0).position);
		
		// Rect x starts at the button's screen position and y is centred on it. Height is 2.5 ×
		// mouseScale and width is (xAdd − 2) × mouseScale; for example xAdd 10 with mouseScale 20
		// gives a 160 by 50 hit area.
		transactionButtons[0] = new Rect((pos.x), (pos.y) - (2.5f * MenuManager.mouseScale) / 2f, (xAdd - 2) * MenuManager.mouseScale, 2.5f * MenuManager.mouseScale);
		
		// Challenge index 11 takes the other branch, which shows a game-complete message in place
		// of objectives.
		if (GameManager.gameManager.challengeManager.currentChallengeIndex != 11) {
			MenuManager.menuManager.pauseMenu.unlockNextLevel = GameManager.gameManager.challengeManager.currentChallengeIndex + 1;
			for (int i = 0; i < challenge.objectives.Count; i++) {
				// Objective i of challenge c is stored at c × 3 + i; for example challenge 4,
				// objective 2 is entry 14. In single player, an entry other than −1 in the
				// unique-achievement table selects alternative texts for that objective.
				if (GameManager.gameManager.singlePlayer && LanguageManager.languageManager.singlePlayerUniqueAchievements[GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + i] != -1) {
					ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + i]][0];
					ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + i]][1];
				} else {
					ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetChallengeList(GameManager.gameManager.challengeManager.currentChallengeIndex)[i + 1];
					ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetChallengeList(GameManager.gameManager.challengeManager.currentChallengeIndex)[i + 4];
				}
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetComponent<tk2dTextMesh>().Commit();
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetChild(1).GetComponent<tk2dTextMesh>().Commit();
				// Already earned objectives show the unlocked sprite at 1.6 scale; the rest show
				// the locked sprite at scale 1.
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).FindChild("CheckBox").GetComponent<tk2dSprite>().SetSprite(MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + i) ? "Marguerit_unlocked" : "Marguerit_locked");
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).FindChild("CheckBox").transform.localScale = new Vector3(1f, 1f, 1f) * (MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + i) ? 1.6f : 1f);
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).FindChild("CheckBox").GetComponent<Renderer>().enabled = true;
			}
			ChallengeStats.transform.GetChild(2).gameObject.SetActive(false);
		} else {
			for (int i = 0; i < challenge.objectives.Count; i++) {
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetComponent<tk2dTextMesh>().text = string.Empty;
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetComponent<tk2dTextMesh>().Commit();
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetChild(1).GetComponent<tk2dTextMesh>().text = string.Empty;
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).GetChild(1).GetComponent<tk2dTextMesh>().Commit();
				ChallengeStats.transform.GetChild(0).FindChild("Text" + i).FindChild("CheckBox").GetComponent<Renderer>().enabled = false;
			}
			ChallengeStats.transform.GetChild(2).gameObject.SetActive(true);
			
			// The text shown depends on the story difficulty. The casual and professional branches
			// embed '^' markers, which the loop below turns into colour codes.
			string winString = LanguageManager.languageManager.l.gamedone1 + "\n\n" + LanguageManager.languageManager.l.gamedone2 + " ";
			
			if (GameManager.gameManager.storyDifficulty == BaseChallenge.ChallengeDifficulty.CASUAL)
				winString += LanguageManager.languageManager.l.d_1 + "\n\n^" + LanguageManager.languageManager.l.d_3 + " " + LanguageManager.languageManager.l.gamedone3;
			else if (GameManager.gameManager.storyDifficulty == BaseChallenge.ChallengeDifficulty.PROFESSIONAL)
				winString += LanguageManager.languageManager.l.d_2 + "\n\n^" + LanguageManager.languageManager.l.d_3 + " " + LanguageManager.languageManager.l.gamedone3;
			else
				winString += LanguageManager.languageManager.l.d_3 + "\n\n" + LanguageManager.languageManager.l.gamedone4;
			
			// After each '^' one of two five-character codes is inserted, alternating. textLength
			// grows by 5 each time so the loop still covers the lengthened string; the index then
			// walks through the inserted characters, which contain no '^'.
			bool blackText = true;
			int textLength = winString.Length;
			for (int i = 0; i < textLength; i++) {
				if (winString[i] == '^') {
					winString = winString.Insert(i + 1, blackText ? "cED4f" : "cffff");
					textLength += 5;
					blackText = !blackText;
				}
			}
			
			ChallengeStats.transform.GetChild(2).GetComponent<tk2dTextMesh>().text = winString;
		}
		
		ChallengeStats.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        ChallengeStatsContinue.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        LeanTween.scale(ChallengeStats, new Vector3(8.413695f, 8.413695f, 8.413695f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);

        LeanTween.scale(ChallengeStatsContinue, Vector3.one, 0.2f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);

        List<GameObject> texts = new List<GameObject>();

        // Special challenges show their own heading line from the challenge list with '#' replaced
        // by spaces; other challenges show the match-won word.
        if (challenge.special) {
			string addText = LanguageManager.languageManager.GetChallengeList(GameManager.gameManager.challengeManager.currentChallengeIndex)[8];
			if (addText.Contains("#"))
				addText = addText.Replace("#", " ");
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(addText, challenge.challengee[0].playerColor, new Vector3(17f, 13f, 0f), 0f, 0.8f, Text3DManager.Text3DAlign.Center, true, -1));
		} else {
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("Match Won"), challenge.challengee[0].playerColor, new Vector3(17f, 13f, 0f), 0f, 0.8f, Text3DManager.Text3DAlign.Center, true, -1));
		}
		texts[0].transform.localEulerAngles += new Vector3(0f, 5f, -1f);
		
		yield return new WaitForSeconds(0.11f);
		
		winnerScreen.score.transform.parent.gameObject.SetActive(false);

		winnerScreen.score.transform.parent.transform.localScale = new Vector3(2.018324f, 2.018324f, 1f);
		
		yield return new WaitForSeconds(0.2f);
		
		if (GameManager.gameManager.challengeManager.currentChallengeIndex != 11) {
			for (int i = 0; i < challenge.objectives.Count; i++) {
				// An objective is awarded only if it is met now and was not already recorded. Each
				// award waits 0.4 seconds, pops its checkbox to 1.6 scale, plays a sound, counts
				// the daisy and records it in the current save slot.
				if (challenge.objectives[i].archived && !MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + i)) {
					yield return new WaitForSeconds(0.4f);
					LeanTween.scale(ChallengeStats.transform.GetChild(0).FindChild("Text" + i).FindChild("CheckBox").gameObject, Vector3.one * 1.6f, 0.15f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
					ChallengeStats.transform.GetChild(0).FindChild("Text" + i).FindChild("CheckBox").GetComponent<tk2dSprite>().SetSprite("Marguerit_unlocked");
					s_Achievement.PlaySound(0, false);
					AchievementManager.achievementManager.AddDaisiesUnlocked();
					MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].SetAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + i);
				}
			}
			
			// When all three objectives of the challenge are recorded, the achievement with the
			// challenge's own index is set.
			if (MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAllThree(GameManager.gameManager.challengeManager.currentChallengeIndex * 3))
				AchievementManager.achievementManager.SetAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex);
		}
		
		// Waits, one frame at a time, for the first challengee's A button or a click inside the
		// Continue rect; nothing happens until one of them occurs.
		while (true) {
			yield return 0;
			if (Controls.GetA(challenge.challengee[0].playerIndex))
				break;
			if (MenuManager.menuManager.allowMouseControl) {
				Vector3 mousePos = Input.mousePosition;
                if (transactionButtons[0].Contains(mousePos) && Input.GetMouseButtonDown(0))
                    break;
            }
		}

        PointScreen emptyPointsScreen = null;

        bool showUnlock = true;
		// A slot already marked in unlocks at 6 + challenge index means the reward was given
		// before, so it is not shown again. Challenge 11 shows it only on the ALLSTAR difficulty.
		if (MenuManager.menuManager.gameProgression.unlocks[6 + GameManager.gameManager.challengeManager.currentChallengeIndex])
			showUnlock = false;
		
		if (GameManager.gameManager.challengeManager.currentChallengeIndex == 11 && GameManager.gameManager.storyDifficulty != BaseChallenge.ChallengeDifficulty.ALLSTAR)
			showUnlock = false;
		
		// When the unlock is granted, its slot is marked in the save data right away, before
		// anything is shown.
		if (showUnlock && challenge.characterUnlock != -1) {
			if (challenge.characterUnlock == 33 && GameManager.gameManager.storyDifficulty == BaseChallenge.ChallengeDifficulty.ALLSTAR)
				AchievementManager.achievementManager.SetAchievement(47);
			
			MenuManager.menuManager.gameProgression.unlocks[6 + GameManager.gameManager.challengeManager.currentChallengeIndex] = true;
			s_CelebrateUnlock.PlaySound(0.7f, false);
			
			StartCoroutine(PopGameObject(ChallengeStatsContinue.transform.GetChild(0).GetChild(3).gameObject));

			unlockParticle.enableEmission = true;
			
			for (int i = 0; i < texts.Count; i++)
				GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
			texts = new List<GameObject>();
			
			// The rising sun's x is saved here so it can be slid back if a tip follows.
			float risingSunX = risingSun.transform.localPosition.x;
			
			LeanTween.moveLocalX(risingSun, 0, 0.6f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
			
			yield return new WaitForSeconds(0.2f);
			
			risingSun.transform.parent = transform;
			
			LeanTween.scale(ChallengeStats, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			LeanTween.scale(winnerScreen.gameObject, Vector3.one * 0.01f, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			emptyPointsScreen = winnerScreen;
			
			// The first inactive points panel is reused for the unlocked character; if every panel
			// is active, the winner panel itself is used.
			for (int i = 0; i < PointScreens.Count; i++)
				if (!PointScreens[i].gameObject.activeInHierarchy) {
					emptyPointsScreen = PointScreens[i];
					break;
				}
				
			SetPointScreenColor(emptyPointsScreen, unlockColor);
			emptyPointsScreen.transform.parent = transform;
			emptyPointsScreen.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			emptyPointsScreen.transform.localPosition = new Vector3(0, 0, 0);
			
			emptyPointsScreen.score.transform.parent.gameObject.SetActive(false);

			emptyPointsScreen.gameObject.SetActive(true);
			
			int unlockCharacterIndex = challenge.characterUnlock;
			
			// Unlock index 55 is given team value 2 and every other index 0. AddPlayers turns that
			// value into team colours only for custom-animated characters, and only in team mode.
			AddPlayers(PlayerPublic.playerPublic.characters[unlockCharacterIndex], emptyPointsScreen, unlockCharacterIndex == 55 ? 2 : 0);
			
			StartCoroutine(SetCelebrate(emptyPointsScreen.players, 1f));
			
			LeanTween.scale(emptyPointsScreen.gameObject, new Vector3(1f, 1f, 1f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			yield return new WaitForSeconds(0.2f);
			
			// Only characters with sounds play their cheer, and the first model on the panel
			// lip-syncs to it.
			if (PlayerPublic.playerPublic.characters[unlockCharacterIndex].hasSounds) {
				unlockSound.audioClips = PlayerPublic.playerPublic.characters[unlockCharacterIndex].s_cheer;
				unlockSound.PlaySound(0, false);
				emptyPointsScreen.players[0].GetComponent<BaseAnimator>().SetTalk(true, unlockSound.GetAudioSource());
			}
			
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("unlocked"), unlockColor, new Vector3(0f, -3f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center, true, -1));
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(PlayerPublic.playerPublic.characters[unlockCharacterIndex].characterName, unlockColor, new Vector3(0f, 0f, 0f), -10f, 1f, Text3DManager.Text3DAlign.Center, true, -1));
			
			yield return new WaitForSeconds(0.5f);
			
			while (true) {
				yield return 0;
				if (Controls.GetA(challenge.challengee[0].playerIndex))
					break;
				if (MenuManager.menuManager.allowMouseControl) {
					Vector3 mousePos = Input.mousePosition;
                    if (transactionButtons[0].Contains(mousePos) && Input.GetMouseButtonDown(0))
                        break;
                }
			}

            unlockParticle.enableEmission = false;

            LeanTween.scale(emptyPointsScreen.gameObject, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			for (int i = 0; i < texts.Count; i++)
				GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
			texts = new List<GameObject>();
			
			yield return new WaitForSeconds(0.2f);
			
			ChallengeStats.transform.GetChild(0).localScale = new Vector3(0.01f, 0.01f, 0.01f);
			
			// When a tip follows, the stats panel and winner panel grow back and the winner models
			// are hidden to make room for the tip presenter.
			if (challenge.showTip) {
				LeanTween.moveLocalX(risingSun, risingSunX, 0.6f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
				LeanTween.scale(ChallengeStats, new Vector3(8.413695f, 8.413695f, 8.413695f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
				LeanTween.scale(winnerScreen.gameObject, Vector3.one * pointsScale, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
				for (int i = 0; i < winnerScreen.players.Count; i++)
					winnerScreen.players[i].gameObject.SetActive(false);
			}
		}
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
		
		// The game-complete path shrinks everything, calls RestartToMain, then yields every frame
		// forever, so the caller never resumes past WinScreen on this path.
		if (GameManager.gameManager.challengeManager.currentChallengeIndex == 11) {
			yield return new WaitForSeconds(0.3f);
			
			risingSun.transform.parent = transform;
			
			LeanTween.scale(ChallengeStatsContinue, Vector3.zero, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			LeanTween.scale(ChallengeStats, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			LeanTween.scale(winnerScreen.gameObject, Vector3.one * 0.01f, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			yield return new WaitForSeconds(0.1f);
			
			GameManager.gameManager.RestartToMain(false);

			while (true)
				yield return 0;
		}
		
		texts = new List<GameObject>();
		
		GameObject tipPlayer = null;
		// The tip shows on every difficulty except ALLSTAR, with a heading that reads as the tip
		// owner's name followed by the possessive and the tip word.
		if (challenge.showTip && GameManager.gameManager.storyDifficulty != BaseChallenge.ChallengeDifficulty.ALLSTAR) {
			string addText = PlayerPublic.playerPublic.characters[challenge.tipShowerIndex].characterName + "'s " + LanguageManager.languageManager.GetTransactionWord("tip");
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(addText, challenge.challengee[0].playerColor, new Vector3(9f, 13f, 0f), 0f, 0.8f, Text3DManager.Text3DAlign.Center, true, -1));
			
			StartCoroutine(PopGameObject(ChallengeStatsContinue.transform.GetChild(0).GetChild(3).gameObject));
			
			ChallengeStats.transform.GetChild(1).GetChild(0).localScale = new Vector3(0.01f, 0.01f, 0.01f);
			ChallengeStats.transform.GetChild(1).GetChild(1).localScale = new Vector3(0.01f, 0.01f, 0.01f);
			ChallengeStats.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
			ChallengeStats.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
			tutorialControls.UpdateTutorialControls(string.Empty, GameTipManager.gameTipManager.helpTipList[challenge.tipIndex].controllerType);

			string text = GameTipManager.gameTipManager.helpTipList[challenge.tipIndex].text;
			bool blackText = false;
			int textLength = text.Length;
			// Same alternating '^' code insertion as above but with a different pair of codes,
			// starting from the other code first.
			for (int i = 0; i < textLength; i++) {
				if (text[i] == '^') {
					text = text.Insert(i + 1, blackText ? "c555f" : "cffff");
					textLength += 5;
					blackText = !blackText;
				}
			}
			
			// A leading code is added so the text begins in a set colour before the first marker.
			text = text.Insert(0, "^c555f");
			
			tipText.text = text;
			tipText.Commit();
			
			// The line count comes from the formatted text after Commit, so it includes wrapping.
			// Seven lines tighten spacing to −0.1 and eight to −0.25; any other count uses 0.
			int lines = tipText.FormattedText.Split("\n"[0]).Length;
			
			if (lines == 7)
				tipText.LineSpacing = -0.1f;
			else if (lines == 8)
				tipText.LineSpacing = -0.25f;
			else
				tipText.LineSpacing = 0f;
			
			tipText.Commit();
			
			LeanTween.scale(ChallengeStats.transform.GetChild(0).gameObject, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			LeanTween.scale(ChallengeStats.transform.GetChild(1).GetChild(0).gameObject, new Vector3(35.4f, 8.5f, 1f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			LeanTween.scale(ChallengeStats.transform.GetChild(1).GetChild(1).gameObject, new Vector3(35.5f, 14f, 1f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			for (int i = 0; i < winnerScreen.players.Count; i++)
				LeanTween.moveLocal(winnerScreen.players[i].gameObject, winnerScreen.players[i].gameObject.transform.localPosition + new Vector3(0, -10f, 0), 0.4f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
			
			// The presenter comes from the pool and is added to the winner panel's players, so the
			// usual panel cleanup returns it to the pool.
			tipPlayer = PointsPlayers[0];
			PointsPlayers.Remove(tipPlayer);
			winnerScreen.players.Add(tipPlayer);
			tipPlayer.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[challenge.tipShowerIndex], -1, true);
			tipPlayer.transform.parent = winnerScreen.players[0].transform.parent;
			tipPlayer.transform.localPosition = new Vector3(0f, winnerScreen.players[0].transform.localPosition.y, winnerScreen.players[0].transform.localPosition.z) - new Vector3(0f, 15f, 0f);
			tipPlayer.transform.localScale = winnerScreen.players[0].transform.localScale;
			tipPlayer.transform.localEulerAngles = new Vector3(0f, -15f, 0f);
			tipPlayer.SetActive(true);
			tipPlayer.GetComponent<PlayerVisuals>().ForceExpression(PlayerPublic.playerPublic.characters[challenge.tipShowerIndex].standardExpression, false);
			tipPlayer.GetComponent<StoryAnimator>().MenuTalk(true);
			// After an unlock the presenter appears at once at the first model's height; otherwise
			// it rises from 15 units below to local y −1.29.
			if (showUnlock)
				tipPlayer.transform.localPosition = new Vector3(0f, winnerScreen.players[0].transform.localPosition.y, winnerScreen.players[0].transform.localPosition.z);
			else
				LeanTween.moveLocalY(tipPlayer, -1.29f, 0.4f).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(true);
			
			GameManager.gameManager.PlayVideo(GameTipManager.gameTipManager.helpTipList[challenge.tipIndex].path);
			
			yield return new WaitForSeconds(0.41f);
			
			if (emptyPointsScreen)
				emptyPointsScreen.gameObject.SetActive(false);
			// Hides every winner-panel model except the last, which is the presenter that was just
			// appended.
			for (int i = 0; i < winnerScreen.players.Count - 1; i++)
				winnerScreen.players[i].gameObject.SetActive(false);
			
			ChallengeStats.transform.GetChild(0).gameObject.SetActive(false);
			
			yield return new WaitForSeconds(0.59f);
			
			// Same confirm wait as the earlier ones; the tip video keeps playing until StopVideo
			// below.
			while (true) {
				yield return 0;
				if (Controls.GetA(challenge.challengee[0].playerIndex))
					break;
				if (MenuManager.menuManager.allowMouseControl) {
					Vector3 mousePos = Input.mousePosition;
                    if (transactionButtons[0].Contains(mousePos) && Input.GetMouseButtonDown(0))
                        break;
                }
			}
		}

		// Level-end music stops here on both the tip and no-tip paths.
		if (GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.StopLevelEnd();
		
		StartCoroutine(PopGameObject(ChallengeStatsContinue.transform.GetChild(0).GetChild(3).gameObject));
		yield return new WaitForSeconds(0.1f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
		
		risingSun.transform.parent = transform;
		yield return new WaitForSeconds(0.3f);
		
		GameManager.gameManager.StopVideo();
		
		LeanTween.scale(ChallengeStats, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
        LeanTween.scale(ChallengeStatsContinue, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);

        yield return new WaitForSeconds(0.1f);
    }
	
	/// <summary>
	/// Activation must happen first for the coroutine to start on this object.
	/// </summary>
	public void ShowChallengeFailed(BaseChallenge challenge) {
		if (!transactionInProgress) {
			ActivateTransaction(true);
			
			StartCoroutine(ChallengeFailed(challenge));
		}
	}
	
	/// <summary>
	/// Defeat screen for a failed challenge: it shows the challengee on panel 0 with a defeat
	/// label, then a Retry / Main Menu choice with a tip from the challenge. Retry restarts the
	/// challenge and tears the screen down; Main Menu calls RestartToMain and never returns.
	/// </summary>
	private IEnumerator ChallengeFailed(BaseChallenge challenge) {
		
		LeanTween.cancel(pointsScreenObj);
		
		pointsScreenObj.transform.localScale = new Vector3(1f, 1f, 1f);
		
		foreach (PointScreen ps in PointScreens)
			ps.gameObject.SetActive(false);

		if (GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.PlayLevelEnd(3);
		
		SetPositionsChallenge(challenge);
		
		PointScreen winnerScreen = FindWinner(challenge.challengee[0]);
		
		transactionInProgress = true;
		transactionMidway = false;
		
		winnerScreen.gameObject.SetActive(true);
		
		// A fixed celebrate value of 0.4 with rank 3 skips the random pick in SetCelebrate.
		StartCoroutine(SetCelebrate(winnerScreen.players, 3f, 0.4f));
		winnerScreen.score.transform.parent.gameObject.SetActive(false);
		
		background.SetActive(true);
		risingSun.SetActive(true);
		risingSun.transform.localPosition = new Vector3(0f, 0f, 76);
		risingSun.transform.localScale = new Vector3(66f, 66f, 66f);
		background.GetComponent<Renderer>().material.color = challenge.challengee[0].playerColor;
		
		StartCoroutine(FadeIn(background, 0.15f, 0.2f));
		StartCoroutine(FadeIn(risingSun, 0.15f, 0.2f));
		
		SetPointScreenColor(PointScreens[0], challenge.challengee[0].playerColor);
		
		List<GameObject> texts = new List<GameObject>();
		
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("Defeat") + "!", challenge.challengee[0].playerColor, new Vector3(0f, -3f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center));
		
		winnerScreen.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		winnerScreen.transform.localPosition = new Vector3(0, 0, 0);
		
		LeanTween.scale(winnerScreen.gameObject, Vector3.one * 1f, 0.5f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(waitTime / 2f);
		transactionMidway = true;
		
		yield return new WaitForSeconds(waitTime / 2f - 0.95f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
		
		StartCoroutine(FadeTo(risingSun, 0.3f, 0f, 0.5f));
		
		yield return new WaitForSeconds(0.35f);
		
		risingSun.transform.parent = winnerScreen.transform;
		
		LeanTween.scale(winnerScreen.gameObject, Vector3.one * pointsScale, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.2f);

		string retryText = LanguageManager.languageManager.GetMenuButton("Retry");
		ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<tk2dTextMesh>().text = retryText;
		ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<tk2dTextMesh>().text = retryText;
		
		string mainmenuText = LanguageManager.languageManager.GetMenuName("Main Menu");
		ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<tk2dTextMesh>().text = mainmenuText;
		ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<tk2dTextMesh>().text = mainmenuText;
		
		ChallengeFail.SetActive(true);

		float xAdd = ChallengeFail.transform.GetChild(0).GetChild(0).GetComponent<tk2dSprite>().GetBounds().extents.x * 2f + 1f;
		xAdd += ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(retryText).extents.x * 2f;
		
		Vector3 pos = GetComponent<Camera>().WorldToScreenPoint(ChallengeFail.transform.GetChild(0).GetChild(0).position);

		// Same rect formula as the Continue button: rect 1 is Retry and rect 2 is Main Menu, each
		// centred vertically on its button's screen position.
		transactionButtons[1] = new Rect((pos.x), (pos.y) - (2.5f * MenuManager.mouseScale) / 2f, (xAdd - 2) * MenuManager.mouseScale, 2.5f * MenuManager.mouseScale);

		xAdd = ChallengeFail.transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().GetBounds().extents.x * 2f + 1f +
			ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(mainmenuText).extents.x * 2f;
		
		pos = GetComponent<Camera>().WorldToScreenPoint(ChallengeFail.transform.GetChild(1).GetChild(0).position);

		transactionButtons[2] = new Rect((pos.x), (pos.y) - (2.5f * MenuManager.mouseScale) / 2f, (xAdd - 2) * MenuManager.mouseScale, 2.5f * MenuManager.mouseScale);
			
		string tipString = "^c555f" + LanguageManager.languageManager.GetTransactionWord("tip").ToUpper() + ": ^cffff";
		
		string partTwoText = LanguageManager.languageManager.GetChallengeTip(GameManager.gameManager.challengeManager.currentChallengeIndex);
		
		bool twoLine = false;
		// Tips longer than 90 characters get one line break at the first space from the middle
		// onward; for example a 100-character tip is searched from index 50 to 99. If none of
		// those characters is a space, the tip stays on one line.
		if (partTwoText.Length > 90) {
			int half = partTwoText.Length/2;
			for (int i = half; i < half * 2; i++) {
				if (partTwoText[i] == ' ') {
					partTwoText = partTwoText.Insert(i, "\n");
					twoLine = true;
					break;
				}
			}
		}
		
		bool blackText = true;
		int textLength = partTwoText.Length;
		for (int i = 0; i < textLength; i++) {
			if (partTwoText[i] == '^') {
				partTwoText = partTwoText.Insert(i + 1, blackText ? "cED4f" : "cffff");
				textLength += 5;
				blackText = !blackText;
			}
		}
		
		tipString += partTwoText;
		
		tk2dTextMesh tipTextMesh = ChallengeFail.transform.GetChild(2).GetChild(0).GetComponent<tk2dTextMesh>();
		
		tipTextMesh.text = tipString;
		float textSize = tipTextMesh.GetEstimatedMeshBoundsForString(tipString).size.x + 4f;
		
		// The three background layers behind the tip are sized from the measured text width plus
		// 4, each one unit narrower and one unit shorter than the last. A 30-unit measure gives
		// widths 30, 29, 28 and heights 4.5, 3.5, 2.5, or 6.5, 5.5, 4.5 when the tip has two
		// lines.
		for (int i = 0; i < 3; i++)
			ChallengeFail.transform.GetChild(2).GetChild(i + 1).localScale = new Vector3(textSize - i, 4.5f - i + (twoLine ? 2f : 0f), 1);
		
		ChallengeFail.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		LeanTween.scale(ChallengeFail, Vector3.one, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		texts = new List<GameObject>();
		
		yield return new WaitForSeconds(0.2f);
		
		// A (or a click on Retry) chooses retry and B (or a click on Main Menu) chooses the menu.
		// The mouse check runs after the controller check in the same frame, so a click on either
		// rect sets the final choice.
		bool canContenue = false, pressA = false;
		while (!canContenue) {
			if (Controls.GetA(challenge.challengee[0].playerIndex)) {
				canContenue = true;
				pressA = true;
			} else if (Controls.GetB(challenge.challengee[0].playerIndex)) {
				canContenue = true;
				pressA = false;
			} if (MenuManager.menuManager.allowMouseControl) {
				Vector3 mousePos = Input.mousePosition;
                if (transactionButtons[1].Contains(mousePos) && Input.GetMouseButtonDown(0)) {
                    canContenue = true;
                    pressA = true;
                } else if (transactionButtons[2].Contains(mousePos) && Input.GetMouseButtonDown(0)) {
                    canContenue = true;
                    pressA = false;
                }
            }
			yield return 0;
		}

		// Every challengee has its ragdoll stopped if active and its ball removed before either
		// path continues.
		for (int i = 0; i < challenge.challengee.Count; i++) {
			if (challenge.challengee[i].ragdoll)
				challenge.challengee[i].StopRagdoll();
			challenge.challengee[i].playerShoot.RemoveBall();
		}
		
		if (pressA)
			StartCoroutine(PopGameObject(ChallengeFail.transform.GetChild(0).GetChild(0).GetChild(3).gameObject));
		else
			StartCoroutine(PopGameObject(ChallengeFail.transform.GetChild(1).GetChild(0).GetChild(3).gameObject));
		
		// The menu path shrinks both screens, calls RestartToMain, and then yields forever, so the
		// cleanup below never runs on it.
		if (!pressA) {
			yield return new WaitForSeconds(0.2f);
			
			risingSun.transform.parent = transform;

			LeanTween.scale(ChallengeFail, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true);
			LeanTween.scale(pointsScreenObj, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true);
			
			GameManager.gameManager.RestartToMain(false);

			while (true)
				yield return 0;
		}

		yield return new WaitForSeconds(0.15f);
		
		GameManager.gameManager.challengeManager.RestartChallenge(ChallengeManager.StartType.RETRY);
		risingSun.transform.parent = transform;

		LeanTween.scale(ChallengeFail, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true);
		LeanTween.scale(pointsScreenObj, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true);
		
		// The flags clear before the 0.4-second shrink finishes, so a new Show call can start
		// while this coroutine is still tidying up.
		transactionInProgress = false;
		transactionMidway = false;
		
		if (GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.StopLevelEnd();
		
		yield return new WaitForSeconds(0.4f);
		
		ChallengeFail.SetActive(false);
		
		foreach (PointScreen ps in PointScreens)
			ps.gameObject.SetActive(false);
		
		// Models go back to the pool here; this sequence leaves this object active because
		// ActivateTransaction(false) is never called on this path.
		foreach (PointScreen point in PointScreens) {
			foreach (GameObject player in point.players) {
				player.SetActive(false);
				player.transform.parent = transform;
				player.transform.localPosition = new Vector3(0f, 0f, 0f);
				
				PointsPlayers.Add(player);

				LeanTween.cancel(player);
			}
			point.players = new List<GameObject>();
		}
	}
	
	/// <summary>
	/// Plays the confetti sound after the delay and spawns the large or small prefab, which is
	/// destroyed after 4 seconds.
	/// </summary>
	private IEnumerator SpawnConfetti(float wait, Vector3 position, bool small = false) {
		yield return new WaitForSeconds(wait);
		s_confetti.PlaySound(0.2f);
		GameObject confetti = Instantiate(small ? confettiSmallPrefab : confettiPrefab, position, Quaternion.identity) as GameObject;
		Destroy(confetti, 4f);
	}
	
	/// <summary>
	/// Starts the versus intro; requests made during another transition are dropped.
	/// </summary>
	public void ShowVS() {
		if (!transactionInProgress) {
			ActivateTransaction(true);
			
			StartCoroutine(VS());
		}
	}
	
	/// <summary>
	/// Versus intro before a match. It counts the characters present, picks one taunter, and
	/// chooses between panel layouts for two or three sides and a free-for-all row of small panels.
	/// The total wait is split around the midway flag and the models are returned to the pool at
	/// the end.
	/// </summary>
	private IEnumerator VS() {
		
		transactionInProgress = true;
		transactionMidway = false;
		
		float vsWait = 4f;
		
		int players = 0;
		List<PlayerMove> tauntPlayers = new List<PlayerMove>();
		// Null entries in Characters are empty slots and are skipped in every loop over that list.
		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
			if (GameManager.gameManager.Characters[i]) {
				players++;
				if (GameManager.gameManager.Characters[i].character.hasSounds)
					tauntPlayers.Add(GameManager.gameManager.Characters[i]);
			}
		
		// One taunter is drawn at random from the characters that have sounds; the per-panel
		// coroutines play its taunt 0.5 seconds after its model is placed. With no such character
		// nobody taunts.
		vsTauntPlayer = null;
		if (tauntPlayers.Count > 0)
			vsTauntPlayer = tauntPlayers[Random.Range(0, tauntPlayers.Count)];
		
		// Team mode, or exactly two or three players without teams, uses the side panels; every
		// other count, including one player, uses the free-for-all layout.
		if (GameManager.gameManager.teamMode || (!GameManager.gameManager.teamMode && (players == 2 || players == 3))) {
			
			foreach (PointScreen vsScreen in VSScreens)
				vsScreen.gameObject.SetActive(false);
			
			VSscreen.SetActive(true);
			
			List<int> teamList = new List<int>();
			List<PlayerMove> team1 = new List<PlayerMove>(), team2 = new List<PlayerMove>(), team3 = new List<PlayerMove>();

			// teamList holds the indices of non-empty teams in order, and each character goes into
			// team1, team2 or team3 by matching its playerTeam against teamList[0], [1], [2].
			if (GameManager.gameManager.teamMode) {
				if (GameManager.gameManager.team1.Count > 0)
					teamList.Add(0);
				if (GameManager.gameManager.team2.Count > 0)
					teamList.Add(1);
				if (GameManager.gameManager.team3.Count > 0)
					teamList.Add(2);
				
				for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
					if (GameManager.gameManager.Characters[i]) {
						if (GameManager.gameManager.Characters[i].playerTeam == teamList[0])
							team1.Add(GameManager.gameManager.Characters[i]);
						else if (GameManager.gameManager.Characters[i].playerTeam == teamList[1])
							team2.Add(GameManager.gameManager.Characters[i]);
						else if (GameManager.gameManager.Characters[i].playerTeam == teamList[2])
							team3.Add(GameManager.gameManager.Characters[i]);
					}
			} else {
				// Without teams each player forms a side of one, in list order; teamList is filled
				// with one placeholder per player so its count picks the two- or three-side layout
				// below.
				teamList = new List<int>();
				
				for (int i = 0; i < players; i++)
					teamList.Add(0);
				
				for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
					if (GameManager.gameManager.Characters[i]) {
						if (team1.Count == 0)
							team1.Add(GameManager.gameManager.Characters[i]);
						else if (team2.Count == 0)
							team2.Add(GameManager.gameManager.Characters[i]);
						else if (team3.Count == 0)
							team3.Add(GameManager.gameManager.Characters[i]);
					}
			}
			
			// Two sides: wait 4.6 seconds, left panel slides in after 0.4 seconds and right panel
			// 0.5 seconds after that.
			if (teamList.Count == 2) {

				vsWait = 4.6f;
				VS2TeamMidt.SetActive(true);
				VS2TeamMask.SetActive(true);
				
				StartCoroutine(FadeIn(VS2TeamMidt, 0.6f, 0.2f));
				
				yield return new WaitForSeconds(0.4f);
				
				StartCoroutine(VSScreen2Teams(team1, VSScreens[0], 0));
				
				yield return new WaitForSeconds(0.5f);
				
				StartCoroutine(VSScreen2Teams(team2, VSScreens[1], 1));
			} else {
				
				// Three sides: wait 5.6 seconds, panels VSScreens 2, 3 and 4 start 0.5 seconds
				// apart.
				vsWait = 5.6f;
				VS3TeamMidt1.SetActive(true);
				VS3TeamMidt2.SetActive(true);
				VS3Camera.SetActive(true);
				VS3TeamMask.SetActive(true);
				
				StartCoroutine(FadeIn(VS3TeamMidt1, 0.6f, 0.2f));
				StartCoroutine(FadeIn(VS3TeamMidt2, 1.1f, 0.2f));
				
				StartCoroutine(VSScreen3Teams(team1, VSScreens[2], 0));
				
				yield return new WaitForSeconds(0.5f);
				
				StartCoroutine(VSScreen3Teams(team2, VSScreens[3], 1));
				
				yield return new WaitForSeconds(0.5f);
				
				StartCoroutine(VSScreen3Teams(team3, VSScreens[4], 2));
			}
			
		} else {
			// Free-for-all wait is 5.1 seconds plus 0.2 per player over four; for example six
			// players give 5.5 seconds and seven give 5.7.
			vsWait = 5.1f + (players - 4) * 0.2f;
			VS3Camera.SetActive(true);
			
			StartCoroutine(VSScreenFFA());
		}
		
		// The first half of vsWait ends with the midway flag, then the backdrop is hidden and
		// playable characters shown while the panels are still up.
		yield return new WaitForSeconds(vsWait / 2f);
		transactionMidway = true;
		
		risingSun.SetActive(false);
		background.SetActive(false);
		
		GameManager.gameManager.dialogManager.SetShadows(false);
		DialogManager.dialogManager.ShowPlayableCharacters(true);
		
		yield return new WaitForSeconds(vsWait / 2f);
		
		// Cleanup repeats the layout test from above so it clears whichever set of panels was
		// used. The shared skeleton model is hidden and reparented but not added to the pool.
		if (GameManager.gameManager.teamMode || (!GameManager.gameManager.teamMode && (players == 2 || players == 3))) {
			VSscreen.SetActive(false);
			
			foreach (PointScreen vsScreen in VSScreens) {
				foreach (GameObject player in vsScreen.players) {
					player.SetActive(false);
					player.transform.parent = transform;
					player.transform.localPosition = new Vector3(0f, 0f, 0f);
					
					if (player != skeletonAnimator)
						PointsPlayers.Add(player);

					LeanTween.cancel(player);
				}
				vsScreen.players = new List<GameObject>();
			}
			
			VS2TeamMidt.SetActive(false);
			VS2TeamMask.SetActive(false);
			
			VS3TeamMidt1.SetActive(false);
			VS3TeamMidt2.SetActive(false);
			VS3Camera.SetActive(false);
			VS3TeamMask.SetActive(false);
		} else {
			foreach (PointScreen vsScreen in VSFFAScreens) {
				foreach (GameObject player in vsScreen.players) {
					player.SetActive(false);
					player.transform.parent = transform;
					player.transform.localPosition = new Vector3(0f, 0f, 0f);
					
					if (player != skeletonAnimator)
						PointsPlayers.Add(player);

					LeanTween.cancel(player);
				}
				vsScreen.players = new List<GameObject>();
			}
			
			FFA.SetActive(false);
			VS3Camera.SetActive(false);
		}
		
		transactionInProgress = false;
		transactionMidway = false;
		
		ActivateTransaction(false);
	}
	
	/// <summary>
	/// Free-for-all versus screen. It counts the players, sets panel scale, position and name-text
	/// rotation for four, five or six players, then starts one VSFFAScreen per player 0.2 seconds
	/// apart.
	/// </summary>
	private IEnumerator VSScreenFFA() {
		FFA.SetActive(true);

		foreach (PointScreen vsFFAScreen in VSFFAScreens)
			vsFFAScreen.gameObject.SetActive(false);

		// j is the number of non-null characters and picks the preset layout; counts other than 4,
		// 5 or 6 leave panels and the rotation list unset.
		int j = 0;
		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
			if (GameManager.gameManager.Characters[i])
				j++;
		
		ffaTextRotation = new List<Vector3>();
		
		// Four players: full-size panels alternating below and above, with x from about −7.2 to
		// 7.3.
		if (j == 4) {
			VSFFAScreens[0].transform.localScale = new Vector3(1f, 1f, 1f);
			VSFFAScreens[1].transform.localScale = new Vector3(1f, 1f, 1f);
			VSFFAScreens[2].transform.localScale = new Vector3(1f, 1f, 1f);
			VSFFAScreens[3].transform.localScale = new Vector3(1f, 1f, 1f);

			VSFFAScreens[0].transform.localPosition = new Vector3(-7.210022f, -6.201637f, 40.00934f);
			VSFFAScreens[1].transform.localPosition = new Vector3(-2.324768f, 6.269593f, 40.00934f);
			VSFFAScreens[2].transform.localPosition = new Vector3(2.529297f, -6.201637f, 40.00934f);
			VSFFAScreens[3].transform.localPosition = new Vector3(7.312256f, 6.269593f, 40.00934f);
			
			ffaTextRotation.Add(new Vector3(14f, 337.3f, 0f));
			ffaTextRotation.Add(new Vector3(345.6184f, 352.9117f, 359.801f));
			ffaTextRotation.Add(new Vector3(13.99966f, 8.117686f, 359.4087f));
			ffaTextRotation.Add(new Vector3(345.6184f, 22.86458f, 2.381467f));
		} else if (j == 5) {
			// Five players: panels at 0.8 scale, alternating down, up, down, up, down.
			VSFFAScreens[0].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			VSFFAScreens[1].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			VSFFAScreens[2].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			VSFFAScreens[3].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			VSFFAScreens[4].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			
			VSFFAScreens[0].transform.localPosition = new Vector3(-7.700195f, -4.385429f, 40.00934f);
			VSFFAScreens[1].transform.localPosition = new Vector3(-3.795288f, 6.269593f, 40.00934f);
			VSFFAScreens[2].transform.localPosition = new Vector3(0.07843018f, -4.385429f, 40.00934f);
			VSFFAScreens[3].transform.localPosition = new Vector3(3.98999f, 6.269593f, 40.00934f);
			VSFFAScreens[4].transform.localPosition = new Vector3(7.930908f, -4.385429f, 40.00934f);
			
			ffaTextRotation.Add(new Vector3(14f, 336.0263f, 1.28958f));
			ffaTextRotation.Add(new Vector3(348.8f, 348.2f, 0.1690056f));
			ffaTextRotation.Add(new Vector3(13.99967f, 359.7384f, 0.8720613f));
			ffaTextRotation.Add(new Vector3(348.801f, 13.30202f, 1.821339f));
			ffaTextRotation.Add(new Vector3(13.99966f, 24.07291f, 358.4126f));
		} else if (j == 6) {
			// Six players: panels at 0.666 scale alternating down and up across x from about −8 to
			// 8.1.
			VSFFAScreens[0].transform.localScale = new Vector3(0.666f, 0.666f, 0.666f);
			VSFFAScreens[1].transform.localScale = new Vector3(0.666f, 0.666f, 0.666f);
			VSFFAScreens[2].transform.localScale = new Vector3(0.666f, 0.666f, 0.666f);
			VSFFAScreens[3].transform.localScale = new Vector3(0.666f, 0.666f, 0.666f);
			VSFFAScreens[4].transform.localScale = new Vector3(0.666f, 0.666f, 0.666f);
			VSFFAScreens[5].transform.localScale = new Vector3(0.666f, 0.666f, 0.666f);
			
			VSFFAScreens[0].transform.localPosition = new Vector3(-8.035156f, -3.373001f, 40.00934f);
			VSFFAScreens[1].transform.localPosition = new Vector3(-4.733154f, 6.269593f, 40.00934f);
			VSFFAScreens[2].transform.localPosition = new Vector3(-1.529236f, -3.373001f, 40.00934f);
			VSFFAScreens[3].transform.localPosition = new Vector3(1.712524f, 6.269593f, 40.00934f);
			VSFFAScreens[4].transform.localPosition = new Vector3(4.916443f, -3.373001f, 40.00934f);
			VSFFAScreens[5].transform.localPosition = new Vector3(8.127441f, 6.269593f, 40.00934f);
			
			ffaTextRotation.Add(new Vector3(14.00492f, 335.1682f, 0.2551831f));
			ffaTextRotation.Add(new Vector3(350.676f, 345.4061f, 358.3398f));
			ffaTextRotation.Add(new Vector3(13.98424f, 354.7892f, 358.7899f));
			ffaTextRotation.Add(new Vector3(350.6762f, 5.848653f, 359.4683f));
			ffaTextRotation.Add(new Vector3(14.00000f, 15.18151f, 358.6056f));
			ffaTextRotation.Add(new Vector3(350.6762f, 24.70000f, 2.137464f));
		}
		
		// players counts only non-null characters, so the panel and text rotation indexes stay
		// dense even when slots are empty.
		int players = 0;
		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
			if (GameManager.gameManager.Characters[i]) {
				PlayerMove playerMove = GameManager.gameManager.Characters[i];
				
				// Even positions give up = false (a lower panel) and odd positions give up = true,
				// matching the alternating rows above.
				bool up = true;
				if (players%2 == 0)
					up = !up;
				
				StartCoroutine(VSFFAScreen(playerMove, VSFFAScreens[players], up, ffaTextRotation[players], j));
				
				players++;
				
				yield return new WaitForSeconds(0.2f);
			}
		}
	}
	
	/// <summary>
	/// One free-for-all panel: colour it, dress the model in the player's look, slide the panel in
	/// from double its y, drop the model in from above or below, pose it, show the name for 3
	/// seconds, then fade and slide everything out.
	/// </summary>
	private IEnumerator VSFFAScreen(PlayerMove player, PointScreen screen, bool up, Vector3 textRotation, int players) {
		screen.gameObject.SetActive(true);
		
		if (screen.transform.FindChild("Midt"))
			StartCoroutine(FadeIn(screen.transform.FindChild("Midt").gameObject, 0.6f, 0.2f));
		
		GameObject playerObj;
		// A custom-animated player uses the shared skeleton model with team colours (value 2
		// outside team mode); everyone else takes a model from the pool.
		if (player.customAnimators) {
			playerObj = (GameObject)skeletonAnimator;
			playerObj.GetComponent<CustomAnimator>().SetTeamColors(GameManager.gameManager.teamMode ? player.playerTeam : 2);
		} else {
			playerObj = PointsPlayers[0];
			PointsPlayers.Remove(playerObj);
		}
		
		if (vsTauntPlayer == player)
			StartCoroutine(PlayCheerWait(player, new List<GameObject>{playerObj}, SoundType.TAUNT, false, 0.5f));
		
		screen.players.Add(playerObj);
		
		SetPointScreenColor(screen, player.playerColor);
		screen.transform.FindChild("Background").GetComponent<Renderer>().material.color = player.playerColor;
		
		// In a swimsuit level the outfit index comes from the character's team table in team mode
		// or its unique entry otherwise; in other levels the default look is used.
		if (GameManager.gameManager.currentLevel.swimsuit) {
			screen.players[0].GetComponent<PlayerVisuals>().UpdateColor(player.character, GameManager.gameManager.teamMode ? player.character.teamNude[player.playerTeam] : player.character.uniqueNude, true, true);
		} else {
			screen.players[0].GetComponent<PlayerVisuals>().UpdateColor(player.character, -1, true);
		}
		
		StartCoroutine(FadeIn(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));
		
		screen.players[0].transform.position = screen.transform.FindChild("PlayerPos").position;
		screen.players[0].transform.rotation = screen.transform.FindChild("PlayerPos").rotation;
		// Model scale is the anchor's scale times the panel's x scale, times skeletonSize for the
		// skeleton; for example a 0.8 panel shrinks a model to 0.8 of its anchor size.
		screen.players[0].transform.localScale = screen.transform.FindChild("PlayerPos").localScale * screen.transform.localScale.x * (player.customAnimators ? skeletonSize : 1f);
		
		// The panel starts at twice its target y and springs back; a panel at y 6.27 starts at
		// 12.54.
		Vector3 tempPos = screen.transform.localPosition;
		screen.transform.localPosition = new Vector3(tempPos.x, tempPos.y * 2f, tempPos.z);
		LeanTween.moveLocalY(screen.gameObject, tempPos.y, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.2f);
		
		screen.players[0].SetActive(true);
		tempPos = screen.players[0].transform.localPosition;
		// Upper panels drop their model in from local y 5 and lower panels raise it from −15, each
		// springing back to its placed height.
		if (up)
			screen.players[0].transform.localPosition = new Vector3(tempPos.x, 5f, tempPos.z);
		else
			screen.players[0].transform.localPosition = new Vector3(tempPos.x, -15f, tempPos.z);

		LeanTween.moveLocalY(screen.players[0].gameObject, tempPos.y, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		// Posing waits until the end of the frame after activation.
		yield return new WaitForEndOfFrame();
		
		for (int i = 0; i < screen.players.Count; i++) {
			screen.players[i].GetComponent<StoryAnimator>().VSPose(true, Random.Range(0, 4));
			screen.players[i].GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry, 0f, true);
		}
		
		List<GameObject> texts = new List<GameObject>();
		
		float scale = 0.8f;
		
		// Names over five characters shrink the text by 0.1 per extra character; for example a
		// seven-character name gives scale 0.6. That scale is then multiplied by the panel scale.
		if (player.playerName.Length > 5)
			scale -= (player.playerName.Length - 5) * 0.1f;
		
		// Upper-panel names sit above the panel, scaled and shifted by the panel scale and lowered
		// by 2 in the four-player layout; lower-panel names sit at y −22. Both take x from the
		// model's local x times 8.6.
		if (up)
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(player.playerName, player.playerColor, new Vector3(screen.players[0].transform.localPosition.x * 8.6f, (15f * screen.transform.localScale.x) + ((players == 4) ? -2 : 0), 0f), -14f * screen.transform.localScale.x, scale * screen.transform.localScale.x, Text3DManager.Text3DAlign.Center, true, -1));
		else
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(player.playerName, player.playerColor, new Vector3(screen.players[0].transform.localPosition.x * 8.6f, -22f, 0f), 14f, scale * screen.transform.localScale.x, Text3DManager.Text3DAlign.Center, true, -1));
		texts[texts.Count - 1].transform.localEulerAngles = textRotation;
		
		yield return new WaitForSeconds(3f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
		
		yield return new WaitForSeconds(0.4f);
		
		StartCoroutine(FadeOut(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));

		if (screen.transform.FindChild("Midt"))
			StartCoroutine(FadeOut(screen.transform.FindChild("Midt").gameObject, 0.1f, 0.2f));
		
		yield return new WaitForSeconds(0.2f);
		
		// Slides the panel out to 2.9 times its current y and moves the model back to its starting
		// height.
		LeanTween.moveLocalY(screen.gameObject, screen.transform.localPosition.y * 2.9f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		LeanTween.moveLocalY(screen.players[0].gameObject, up ? 5f : -15f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
	}

	/// <summary>
	/// One panel of the three-side versus screen. number 0 is the left panel, 1 the middle one and
	/// 2 the right one. It fills the panel from the list, positions models from the layout tables,
	/// slides the panel down into place, shows the side's name for 3 seconds and slides everything
	/// back out.
	/// </summary>
	private IEnumerator VSScreen3Teams(List<PlayerMove> playerList, PointScreen screen, int number) {
		screen.gameObject.SetActive(true);
		
		for (int i = 0; i < playerList.Count; i++) {
			GameObject player;
			if (playerList[i].customAnimators) {
				player = (GameObject)skeletonAnimator;
				player.GetComponent<CustomAnimator>().SetTeamColors(GameManager.gameManager.teamMode ? playerList[i].playerTeam : 2);
			} else {
				player = PointsPlayers[0];
				PointsPlayers.Remove(player);
			}
			
			if (vsTauntPlayer == playerList[i])
				StartCoroutine(PlayCheerWait(playerList[i], new List<GameObject>{player}, SoundType.TAUNT, false, 0.5f));
			
			screen.players.Add(player);
		}
		
		SetPointScreenColor(screen, playerList[0].playerColor);
		screen.transform.FindChild("Background").GetComponent<Renderer>().material.color = playerList[0].playerColor;
		
		for (int i = 0; i < playerList.Count; i++) {
			if (GameManager.gameManager.currentLevel && GameManager.gameManager.currentLevel.swimsuit)
				screen.players[i].GetComponent<PlayerVisuals>().UpdateColor(playerList[i].character, GameManager.gameManager.teamMode ? playerList[i].character.teamNude[playerList[i].playerTeam] : playerList[i].character.uniqueNude, true, true);
			else
				screen.players[i].GetComponent<PlayerVisuals>().UpdateColor(playerList[i].character, GameManager.gameManager.teamMode ? playerList[i].playerTeam : -1, true);
		}
		
		StartCoroutine(FadeIn(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));
		StartCoroutine(FadeIn(screen.transform.FindChild("RisingSun").gameObject, 0.2f, 0.2f));
		
		// Side panels use vs3TeamPlayerPositions, with the right panel (number 2) mirroring x and
		// turning yaw to 180 − r and the left panel using 180 + r. The middle panel uses
		// vs3TeamMidPlayerPositions with 180 − r. The row is the side's size minus one, so a side
		// of five has no row in these tables.
		for (int i = 0; i < screen.players.Count; i++) {
			if (number != 1) {
				screen.players[i].transform.localPosition = vs3TeamPlayerPositions[playerList.Count-1][i].XYZ();
				if (number == 2) {
					screen.players[i].transform.localPosition = new Vector3(-screen.players[i].transform.localPosition.x, screen.players[i].transform.localPosition.y, screen.players[i].transform.localPosition.z);
					screen.players[i].transform.localEulerAngles = new Vector3(0, 180 - vs3TeamPlayerPositions[playerList.Count-1][i].r, 0);
				} else {
					screen.players[i].transform.localEulerAngles = new Vector3(0, 180 + vs3TeamPlayerPositions[playerList.Count-1][i].r, 0);
				}
				screen.players[i].transform.localScale = Vector3.one * vs3TeamPlayerPositions[playerList.Count-1][i].s * (playerList[i].customAnimators ? skeletonSize : 1f);
			} else {
				screen.players[i].transform.localPosition = vs3TeamMidPlayerPositions[playerList.Count-1][i].XYZ();
				screen.players[i].transform.localEulerAngles = new Vector3(0, 180 - vs3TeamMidPlayerPositions[playerList.Count-1][i].r, 0);
				screen.players[i].transform.localScale = Vector3.one * vs3TeamMidPlayerPositions[playerList.Count-1][i].s * (playerList[i].customAnimators ? skeletonSize : 1f);
			}
		}
		
		// Snapping to the home position first means a panel whose earlier slide-out moved it still
		// starts from the same place.
		screen.transform.localPosition = screen.position;
		Vector3 tempPos = screen.transform.localPosition;
		screen.transform.localPosition = new Vector3(tempPos.x, tempPos.y * 2f, tempPos.z);
		LeanTween.moveLocalY(screen.gameObject, tempPos.y, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.2f);
		
		for (int i = 0; i < screen.players.Count; i++) {
			tempPos = screen.players[i].transform.localPosition;

			screen.players[i].SetActive(true);
			// The middle panel's models drop in from y 5; the side panels' models rise from −15.
			if (number == 1)
				screen.players[i].transform.localPosition = new Vector3(tempPos.x, 5f, tempPos.z);
			else
				screen.players[i].transform.localPosition = new Vector3(tempPos.x, -15f, tempPos.z);

			LeanTween.moveLocalY(screen.players[i].gameObject, tempPos.y, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		}
		
		yield return new WaitForEndOfFrame();
		
		for (int i = 0; i < screen.players.Count; i++) {
			screen.players[i].GetComponent<StoryAnimator>().VSPose(true, Random.Range(0, 4));
			screen.players[i].GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry, 0f, true);
		}
		
		List<GameObject> texts = new List<GameObject>();
		
		// Left and right panels show the side name angled outward at x ±51.5; the middle panel
		// shows it near the centre.
		if (number == 0) {
			
			if (GameManager.gameManager.teamMode) {
				string s1, s2;
				// The two lines are a team-colour word and the team word; in French their order is
				// swapped, and both are passed through GetTransactionWord.
				s1 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam] : "Team");
				s2 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? "Team" : PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam]);
				
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s1, playerList[0].playerColor, new Vector3(-51.5f, -8f, 0f), 12f, 1f, Text3DManager.Text3DAlign.Center));
				texts[0].transform.localEulerAngles += new Vector3(0f, -18.5f, 0f);
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s2, playerList[0].playerColor, new Vector3(-51.5f, -13f, 0f), 12f, 1f, Text3DManager.Text3DAlign.Center));
				texts[1].transform.localEulerAngles += new Vector3(0f, -18.5f, 0f);
			} else {
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(playerList[0].playerName, playerList[0].playerColor, new Vector3(-51.5f, -13f, 0f), 12f, 1f, Text3DManager.Text3DAlign.Center));
				texts[0].transform.localEulerAngles += new Vector3(0f, -18.5f, 0f);
			}
			
			yield return new WaitForSeconds(2f);
			
			// The left panel fades out the first divider after 2 seconds and the middle panel
			// fades the second after 1 second, each with a further 3.5-second delay inside
			// FadeOut.
			StartCoroutine(FadeOut(VS3TeamMidt1, 3.5f, 0.1f));
			
		} else if (number == 1) {
			
			if (GameManager.gameManager.teamMode) {
				string s1, s2;
				s1 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam] : "Team");
				s2 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? "Team" : PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam]);
				
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s1, playerList[0].playerColor, new Vector3(0f, 4f, 0f), -10f, 1f, Text3DManager.Text3DAlign.Center));
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s2, playerList[0].playerColor, new Vector3(0f, -1f, 0f), -10f, 1f, Text3DManager.Text3DAlign.Center));
			} else {
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(playerList[0].playerName, playerList[0].playerColor, new Vector3(0f, 4f, 0f), -10f, 1f, Text3DManager.Text3DAlign.Center));
			}
			
			yield return new WaitForSeconds(1f);
			
			StartCoroutine(FadeOut(VS3TeamMidt2, 3.5f, 0.1f));
		} else if (number == 2) {
			
			if (GameManager.gameManager.teamMode) {
				string s1, s2;
				s1 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam] : "Team");
				s2 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? "Team" : PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam]);
				
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s1, playerList[0].playerColor, new Vector3(51.5f, -8f, 0f), 12f, 1f, Text3DManager.Text3DAlign.Center));
				texts[0].transform.localEulerAngles += new Vector3(0f, 18.5f, 0f);
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s2, playerList[0].playerColor, new Vector3(51.5f, -13f, 0f), 12f, 1f, Text3DManager.Text3DAlign.Center));
				texts[1].transform.localEulerAngles += new Vector3(0f, 18.5f, 0f);
			} else {
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(playerList[0].playerName, playerList[0].playerColor, new Vector3(51.5f, -13f, 0f), 12f, 1f, Text3DManager.Text3DAlign.Center));
				texts[0].transform.localEulerAngles += new Vector3(0f, 18.5f, 0f);
			}
		}
		
		yield return new WaitForSeconds(3f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
		
		yield return new WaitForSeconds(0.4f);
		
		// Slides the panel out to 3.1 times its current y; the models head back to y 5 for the
		// middle panel or −15 for the sides.
		LeanTween.moveLocalY(screen.gameObject, screen.transform.localPosition.y * 3.1f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		StartCoroutine(FadeOut(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));
		StartCoroutine(FadeOut(screen.transform.FindChild("RisingSun").gameObject, 0.2f, 0.2f));
		
		yield return new WaitForSeconds(0.2f);
		
		for (int i = 0; i < screen.players.Count; i++) {
			screen.players[i].SetActive(true);
			LeanTween.moveLocalY(screen.players[i].gameObject, number == 1 ? 5 : -15, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		}
	}
	
	/// <summary>
	/// One side of the two-side versus screen: number 0 on the left and 1 on the right. Models come
	/// from the shared skeleton or the pool, are placed from vs2TeamPlayerPositions, the panel and
	/// models slide in along x, the side's name shows for 3 seconds, then everything slides out.
	/// </summary>
	private IEnumerator VSScreen2Teams(List<PlayerMove> playerList, PointScreen screen, int number) {
		screen.gameObject.SetActive(true);
		
		for (int i = 0; i < playerList.Count; i++) {
			GameObject player;
			if (playerList[i].customAnimators) {
				player = (GameObject)skeletonAnimator;
				player.GetComponent<CustomAnimator>().SetTeamColors(GameManager.gameManager.teamMode ? playerList[i].playerTeam : 2);
			} else {
				player = PointsPlayers[0];
				PointsPlayers.Remove(player);
			}
			
			if (vsTauntPlayer == playerList[i])
				StartCoroutine(PlayCheerWait(playerList[i], new List<GameObject>{player}, SoundType.TAUNT, false, 0.5f));
			
			screen.players.Add(player);
		}
		
		SetPointScreenColor(screen, playerList[0].playerColor);
		screen.transform.FindChild("Background").GetComponent<Renderer>().material.color = playerList[0].playerColor;
		
		for (int i = 0; i < playerList.Count; i++) {
			if (GameManager.gameManager.currentLevel.swimsuit)
				screen.players[i].GetComponent<PlayerVisuals>().UpdateColor(playerList[i].character, GameManager.gameManager.teamMode ? playerList[i].character.teamNude[playerList[i].playerTeam] : playerList[i].character.uniqueNude, true, true);
			else
				screen.players[i].GetComponent<PlayerVisuals>().UpdateColor(playerList[i].character, GameManager.gameManager.teamMode ? playerList[i].playerTeam : -1, true);
		}
		
		StartCoroutine(FadeIn(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));
		StartCoroutine(FadeIn(screen.transform.FindChild("RisingSun").gameObject, 0.2f, 0.2f));
		
		// The panel's matching entry in VSScreensPlayer gives the x from which models slide in and
		// to which they slide out, at twice that x.
		Transform playerParent = VSScreensPlayer[VSScreens.IndexOf(screen)].transform;
		Vector3 playerOffset = new Vector3(0f, 5.519573f, 0f);
		
		for (int i = 0; i < screen.players.Count; i++) {
			screen.players[i].transform.localPosition = vs2TeamPlayerPositions[playerList.Count-1][i].XYZ();
			
			// The right panel shifts each model up by about 5.52 and mirrors its x, so its layout
			// faces the left panel's.
			if (number == 1) {
				screen.players[i].transform.localPosition += playerOffset;
				screen.players[i].transform.localPosition = new Vector3(-screen.players[i].transform.localPosition.x, screen.players[i].transform.localPosition.y, screen.players[i].transform.localPosition.z);
			}
			
			screen.players[i].transform.rotation = screen.transform.FindChild("WinnerRing").FindChild("Player1Pos").rotation;
			
			screen.players[i].transform.localScale = Vector3.one * vs2TeamPlayerPositions[playerList.Count-1][i].s * (playerList[i].customAnimators ? skeletonSize : 1f);
		}
		
		screen.transform.localPosition = screen.position;
		Vector3 tempPos = screen.transform.localPosition;
		// The panel starts at twice its home x and springs back, for example from −20 to −10.
		screen.transform.localPosition = new Vector3(tempPos.x * 2f, tempPos.y, tempPos.z);
		LeanTween.moveLocalX(screen.gameObject, tempPos.x, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.2f);
		
		for (int i = 0; i < screen.players.Count; i++) {
			tempPos = screen.players[i].transform.localPosition;
			// Each model starts at twice the player parent's x on the current row and springs to
			// its placed x.
			screen.players[i].transform.localPosition = new Vector3(playerParent.transform.localPosition.x * 2f, tempPos.y, tempPos.z);
			
			screen.players[i].SetActive(true);

			LeanTween.moveLocalX(screen.players[i].gameObject, tempPos.x, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		}
		
		// Posing waits for the next physics step.
		yield return new WaitForFixedUpdate();
		
		for (int i = 0; i < screen.players.Count; i++) {
			screen.players[i].GetComponent<StoryAnimator>().VSPose(true, Random.Range(0, 4));
			screen.players[i].GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry, 0f, true);
		}
		
		List<GameObject> texts = new List<GameObject>();
		
		float sizeFactor = 1.5f;
		
		if (number == 0) {
			
			if (GameManager.gameManager.teamMode) {
				// With custom names present, a name longer than six characters on either line
				// lowers text size from 1.5 to 1.3 for both lines.
				if (customTeamNames.Count > 0) {
					if (customTeamNames[number * 2].Length > 6)
						sizeFactor = 1.3f;
					else if (customTeamNames[number * 2 + 1].Length > 6)
						sizeFactor = 1.3f;
					
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(customTeamNames[number * 2], playerList[0].playerColor, new Vector3(-22.5f, -19f, 0f), 5f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[0].transform.localEulerAngles += new Vector3(0f, -20f, 0f);
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(customTeamNames[number * 2 + 1], playerList[0].playerColor, new Vector3(-22.5f, -26f, 0f), 5f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[1].transform.localEulerAngles += new Vector3(0f, -20f, 0f);
				} else {
					string s1, s2;
					s1 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam] : "Team");
					s2 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? "Team" : PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam]);
					
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s1, playerList[0].playerColor, new Vector3(-22.5f, -19f, 0f), 5f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[0].transform.localEulerAngles += new Vector3(0f, -20f, 0f);
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s2, playerList[0].playerColor, new Vector3(-22.5f, -26f, 0f), 5f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[1].transform.localEulerAngles += new Vector3(0f, -20f, 0f);
				}
			} else {
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(playerList[0].playerName, playerList[0].playerColor, new Vector3(-22.5f, -19f, 0f), 5f, sizeFactor, Text3DManager.Text3DAlign.Center));
				texts[0].transform.localEulerAngles += new Vector3(0f, -20f, 0f);
			}
			
			yield return new WaitForSeconds(1f);
			
			StartCoroutine(FadeOut(VS2TeamMidt, 3.5f, 0.1f));
			
		} else {
			
			if (GameManager.gameManager.teamMode) {
				if (customTeamNames.Count > 0) {
					if (customTeamNames[number * 2].Length > 6)
						sizeFactor = 1.3f;
					else if (customTeamNames[number * 2 + 1].Length > 6)
						sizeFactor = 1.3f;
					
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(customTeamNames[number * 2], playerList[0].playerColor, new Vector3(22.5f, 20f, 0f), -5.0f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[0].transform.localEulerAngles += new Vector3(0f, 20f, 0f);
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(customTeamNames[number * 2 + 1], playerList[0].playerColor, new Vector3(22.5f, 13f, 0f), -5.0f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[1].transform.localEulerAngles += new Vector3(0f, 20f, 0f);
				} else {
					string s1, s2;
					s1 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam] : "Team");
					s2 = LanguageManager.languageManager.GetTransactionWord(!(Options.currentOptions.language == GameManager.Language.fra) ? "Team" : PlayerPublic.playerPublic.teamColors[playerList[0].playerTeam]);
					
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s1, playerList[0].playerColor, new Vector3(22.5f, 20f, 0f), -5f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[0].transform.localEulerAngles += new Vector3(0f, 20f, 0f);
					texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(s2, playerList[0].playerColor, new Vector3(22.5f, 13f, 0f), -5f, sizeFactor, Text3DManager.Text3DAlign.Center));
					texts[1].transform.localEulerAngles += new Vector3(0f, 20f, 0f);
				}
			} else {
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(playerList[0].playerName, playerList[0].playerColor, new Vector3(22.5f, 20f, 0f), -5f, sizeFactor, Text3DManager.Text3DAlign.Center));
				texts[0].transform.localEulerAngles += new Vector3(0f, 20f, 0f);
			}
		}
		
		yield return new WaitForSeconds(3f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);

		yield return new WaitForSeconds(0.4f);
		
		LeanTween.moveLocalX(screen.gameObject, screen.transform.localPosition.x * 2.1f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		StartCoroutine(FadeOut(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));
		StartCoroutine(FadeOut(screen.transform.FindChild("RisingSun").gameObject, 0.2f, 0.2f));
		
		yield return new WaitForSeconds(0.2f);
		
		for (int i = 0; i < screen.players.Count; i++) {
			LeanTween.moveLocalX(screen.players[i].gameObject, playerParent.transform.localPosition.x * 2f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		}
	}
	
	/// <summary>
	/// Special opponent's panel on the two-side versus screen. It shows the challenge's
	/// SpecialPlayer in slot 0 of the one-model layout, coloured with its special colour; its name
	/// lines come only from customTeamNames, so with that list empty the panel shows no text.
	/// </summary>
	private IEnumerator VSScreen2TeamsSpecial(SpecialPlayer special, PointScreen screen, int number) {
		screen.gameObject.SetActive(true);
		
		screen.players.Add(special.gameObject);
		special.transform.parent = transform;
		
		SetPointScreenColor(screen, special.specialColor);
		
		screen.transform.FindChild("Background").GetComponent<Renderer>().material.color = special.specialColor;
		
		StartCoroutine(FadeIn(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));
		StartCoroutine(FadeIn(screen.transform.FindChild("RisingSun").gameObject, 0.2f, 0.2f));
		
		Transform playerParent = VSScreensPlayer[VSScreens.IndexOf(screen)].transform;
		Vector3 playerOffset = new Vector3(0f, 5.519573f, 0f);
		
		for (int i = 0; i < screen.players.Count; i++) {

			screen.players[i].transform.localPosition = vs2TeamPlayerPositions[0][i].XYZ();
			
			if (number == 1) {
				screen.players[i].transform.localPosition += playerOffset;
				screen.players[i].transform.localPosition = new Vector3(-screen.players[i].transform.localPosition.x, screen.players[i].transform.localPosition.y, screen.players[i].transform.localPosition.z);
			}
			
			screen.players[i].transform.rotation = screen.transform.FindChild("WinnerRing").FindChild("Player1Pos").rotation;
		}
		
		screen.transform.localPosition = screen.position;
		
		Vector3 tempPos = screen.transform.localPosition;

		screen.transform.localPosition = new Vector3(screen.transform.localPosition.x * 2f, tempPos.y, tempPos.z);
		LeanTween.moveLocalX(screen.gameObject, tempPos.x, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.2f);
		
		for (int i = 0; i < screen.players.Count; i++) {
			tempPos = screen.players[i].transform.localPosition;
			screen.players[i].transform.localPosition = new Vector3(playerParent.transform.localPosition.x * 2f, tempPos.y, tempPos.z);
			
			screen.players[i].SetActive(true);

			LeanTween.moveLocalX(screen.players[i].gameObject, tempPos.x, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		}
		
		yield return new WaitForFixedUpdate();
		
		List<GameObject> texts = new List<GameObject>();
		
		float sizeFactor = 1.5f;
		float plusY = 0f;
		float plusX = 0f;
		// Text size is 1.5 by default, 1.3 if either line exceeds six characters and 1.15 (shifted
		// 5 units left) if either exceeds nine. An empty second line moves the first down by 3.5.
		if (customTeamNames.Count > 0) {
			if (customTeamNames[number * 2].Length > 6)
				sizeFactor = 1.3f;
			else if (customTeamNames[number * 2 + 1].Length > 6)
				sizeFactor = 1.3f;
			if (customTeamNames[number * 2].Length > 9) {
				sizeFactor = 1.15f;
				plusX = 5f;
			} else if (customTeamNames[number * 2 + 1].Length > 9) {
				sizeFactor = 1.15f;
				plusX = 5f;
			} if (customTeamNames[number * 2 + 1].Length == 0)
				plusY = -3.5f;
			
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(customTeamNames[number * 2], special.specialColor, new Vector3(22.5f - plusX, 20f + plusY, 0f), -5.0f, sizeFactor, Text3DManager.Text3DAlign.Center));
			texts[0].transform.localEulerAngles += new Vector3(0f, 20f, 0f);
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(customTeamNames[number * 2 + 1], special.specialColor, new Vector3(22.5f - plusX, 13f, 0f), -5.0f, sizeFactor, Text3DManager.Text3DAlign.Center));
			texts[1].transform.localEulerAngles += new Vector3(0f, 20f, 0f);
		}
		
		yield return new WaitForSeconds(3f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);

		yield return new WaitForSeconds(0.4f);
		
		// The panel slides out to twice its current x, and the special object is left under this
		// object's transform.
		LeanTween.moveLocalX(screen.gameObject, screen.transform.localPosition.x * 2f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		StartCoroutine(FadeOut(screen.transform.FindChild("Background").gameObject, 0.2f, 0.2f));
		StartCoroutine(FadeOut(screen.transform.FindChild("RisingSun").gameObject, 0.2f, 0.2f));
		
		yield return new WaitForSeconds(0.2f);
		
		for (int i = 0; i < screen.players.Count; i++)
			LeanTween.moveLocalX(screen.players[i].gameObject, playerParent.transform.localPosition.x * 2f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
	}
	
	/// <summary>
	/// Plays a cheer or taunt and lip-syncs the matching panel models. In team mode up to two
	/// teammates with sounds speak, the first after 0.3 seconds and the second after 0.6; otherwise
	/// the given player speaks after 0.5 seconds. The j-th speaking teammate drives players[j], so
	/// players needs at least as many entries as speakers.
	/// </summary>
	public void PlayCheer(PlayerMove player, List<GameObject> players, SoundType soundType, bool teamMode) {
		if (teamMode) {
			int j = 0;
			
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
				if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i].playerTeam == player.playerTeam && GameManager.gameManager.Characters[i].character.hasSounds) {
					if (soundType == SoundType.CHEER)
						soundScripts[j].audioClips = GameManager.gameManager.Characters[i].character.s_cheer;
					else if (soundType == SoundType.TAUNT)
						soundScripts[j].audioClips = GameManager.gameManager.Characters[i].character.s_taunt;
					// The delay grows by 0.3 per speaker so the voices do not start together.
					soundScripts[j].PlaySound(0.3f + .3f*j);
					players[j].GetComponent<BaseAnimator>().SetTalk(true, soundScripts[j].GetAudioSource());
					
					j++;
					if (j >= 2)
						break;
				}
			}
		} else {
			// Characters without sounds are silent and their model does not talk.
			if (player.character.hasSounds) {
				if (soundType == SoundType.CHEER)
					soundScripts[0].audioClips = player.character.s_cheer;
				else if (soundType == SoundType.TAUNT)
					soundScripts[0].audioClips = player.character.s_taunt;
				soundScripts[0].PlaySound(0.5f);
				players[0].GetComponent<BaseAnimator>().SetTalk(true, soundScripts[0].GetAudioSource());
			}
		}
	}
	
	/// <summary>
	/// Delayed form of PlayCheer, used by the versus panels to start a taunt after the model has
	/// appeared.
	/// </summary>
	private IEnumerator PlayCheerWait(PlayerMove player, List<GameObject> players, SoundType soundType, bool teamMode, float wait) {
		yield return new WaitForSeconds(wait);
		PlayCheer(player, players, soundType, teamMode);
	}
	
	public enum SoundType { CHEER, TAUNT, SELECTED }
	
	/// <summary>
	/// Passing a challenge makes ForceCameraZoom switch to the dialog camera and makes Points end
	/// on the challenge result screens.
	/// </summary>
	public void ShowPoints(PlayerMove player, int points, BaseChallenge challenge = null) {
		if (!transactionInProgress) {
			ActivateTransaction(true, challenge == null ? false : true);
			
			pointsCoroutine = StartCoroutine(Points(player, points, challenge));
		}
	}
	
	/// <summary>
	/// Round-point screen. The scorer's panel grows in with their name and "+points", shrinks to
	/// its slot, and the other panels appear beside it. The score then counts up by the awarded
	/// points, and the sequence ends in one of three ways: challenge results, match winner, or a
	/// match-point notice.
	/// </summary>
	private IEnumerator Points(PlayerMove player, int points, BaseChallenge challenge) {
		
		LeanTween.cancel(pointsScreenObj);
		
		pointsScreenObj.transform.localScale = new Vector3(1f, 1f, 1f);
		
		foreach (PointScreen ps in PointScreens) {
			LeanTween.cancel(ps.score.transform.parent.gameObject);
			ps.gameObject.SetActive(false);
		}
		
		// SetPositions must come before FindWinner so the winner panel already holds its models.
		SetPositions();
		
		PointScreen winnerScreen = FindWinner(player);
		
		transactionInProgress = true;
		transactionMidway = false;
		
		winnerScreen.gameObject.SetActive(true);
		
		PlayCheer(player, winnerScreen.players, SoundType.CHEER, GameManager.gameManager.teamMode);
		
		StartCoroutine(SetCelebrate(winnerScreen.players, 1f));
		winnerScreen.score.transform.parent.gameObject.SetActive(false);
		
		background.SetActive(true);
		risingSun.SetActive(true);
		risingSun.transform.localPosition = new Vector3(0f, 0f, 76);
		risingSun.transform.localScale = new Vector3(66f, 66f, 66f);
		background.GetComponent<Renderer>().material.color = player.playerColor;
		
		StartCoroutine(FadeIn(background, 0.15f, 0.2f));
		StartCoroutine(FadeIn(risingSun, 0.15f, 0.2f));
		
		SetPointScreenColor(PointScreens[0], player.playerColor);
		
		List<GameObject> texts = new List<GameObject>();
		
		string playerString = player.playerName;
		float plusDistance = 0f;

        // With custom names, team 0 uses the first pair and every other team uses the second pair.
        if (customTeamNames.Count > 0) {

			int j = 0;
			if (player.playerTeam == 0)
				j = 0;
			else
				j = 1;
				
			playerString = customTeamNames[j * 2];
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(customTeamNames[j * 2 + 1], player.playerColor, new Vector3(-6.5f, -8f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center));
			
			if (customTeamNames[j * 2 + 1].Length > 4)
				plusDistance = (customTeamNames[j * 2 + 1].Length - 4) * (GameManager.gameManager.teamMode ? 2 : 1);
		} else if (GameManager.gameManager.teamMode) {
			// In team mode without custom names, the colour word and team word swap lines in
			// French.
			if (Options.currentOptions.language == GameManager.Language.fra) {
				playerString = LanguageManager.languageManager.GetTransactionWord("Team");
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord(PlayerPublic.playerPublic.teamColors[player.playerTeam]), player.playerColor, new Vector3(-6.5f, -8f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center));
			} else {
				playerString = LanguageManager.languageManager.GetTransactionWord(PlayerPublic.playerPublic.teamColors[player.playerTeam]);
				texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("Team"), player.playerColor, new Vector3(-6.5f, -8f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center));
			}
		}
		
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(playerString, player.playerColor, new Vector3(-6.5f, -3f, 0f), -5f, 1f, Text3DManager.Text3DAlign.Center));
		
		// Names longer than four characters push the "+points" text right by one unit per extra
		// character, doubled in team mode; for example "Player" (six letters) gives 2, or 4 with
		// teams.
		if (playerString.Length > 4)
			plusDistance = (playerString.Length - 4) * (GameManager.gameManager.teamMode ? 2 : 1);
		
		// The point total is shown at double text size.
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D("+" + points, player.playerColor, new Vector3(6.5f + plusDistance, -8f, 0f), -5, 2f, Text3DManager.Text3DAlign.Center));
		
		winnerScreen.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		winnerScreen.transform.localPosition = new Vector3(0, 0, 0);
		
		LeanTween.scale(winnerScreen.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		

		
		// Same 2 + 1.05 second split as the challenge screens when waitTime is 4.
		yield return new WaitForSeconds(waitTime / 2f);
		transactionMidway = true;
		
		yield return new WaitForSeconds(waitTime / 2f - 0.95f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
		
		StartCoroutine(FadeTo(risingSun, 0.3f, 0f, 0.5f));
		
		yield return new WaitForSeconds(0.35f);
		
		// The sun is parented to the panel for the shrink so it travels with it.
		risingSun.transform.parent = winnerScreen.transform;
		
		LeanTween.scale(winnerScreen.gameObject, Vector3.one * pointsScale, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		LeanTween.moveLocal(winnerScreen.gameObject, winnerScreen.position, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.2f);
		
		winnerScreen.score.transform.parent.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		
		winnerScreen.score.transform.parent.gameObject.SetActive(true);
		LeanTween.scale(winnerScreen.score.transform.parent.gameObject, new Vector3(2.018324f, 2.018324f, 1f), 0.5f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		pointsToWinObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		// The goal label sits lower in free-for-all than in team mode and grows to 0.7 scale there
		// instead of 1.
		pointsToWinObj.transform.localPosition = new Vector3(0.00f, GameManager.gameManager.teamMode ? -5.06238f : -5.341317f, 0.7103796f);
		pointsToWinObj.SetActive(true);
		
		pointsToWinObj.transform.GetChild(0).GetChild(2).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetTransactionWord("FIRST TO");
		pointsToWinObj.transform.GetChild(0).GetChild(3).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetTransactionWord("POINTS");
		
		pointsToWinObj.transform.GetChild(0).GetComponent<Renderer>().material.color = player.playerColor;
		pointsToWinObj.GetComponentInChildren<ScoreInstanceScript>().ForceScore(GameManager.gameManager.pointsToWin);
		
		LeanTween.scale(pointsToWinObj, Vector3.one * ((GameManager.gameManager.teamMode) ? 1f : 0.7f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		// GetRank returns the highest score in x and the lowest in y.
		Vector2 rankVector = GetRank();
		
		int highScore = (int)rankVector.x, lowScore = (int)rankVector.y;
		
		FindOther(player, highScore, lowScore);
		
		yield return new WaitForSeconds(0.5f);
		
		risingSun.transform.parent = transform;
		
		// ScoreUp is called once per point awarded.
		for (int i = 0; i < points; i++)
			winnerScreen.score.ScoreUp();
		
		// One second plus one per point, for example 3 seconds for 2 points, gives the score
		// counter time to tick.
		yield return new WaitForSeconds(1f + 1f * points);
		
		bool returnToMenu = false;
		
		// Challenge rounds skip the normal win check: the panel moves to this object, the stats
		// screen plays, and the next story dialog is enabled or, without one, returnToMenu is set.
		if (challenge) {
			if (GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.PlayLevelEnd(1);
			
			yield return new WaitForSeconds(0.2f);
			
			SetPositionsChallenge(challenge, false);
			winnerScreen.transform.parent = transform;
			
			LeanTween.scale(pointsScreenObj, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			StartCoroutine(SpawnConfetti(0.4f, winnerScreen.gameObject.transform.position + new Vector3(0f, 0f, 28f), true));
			
			PlayCheer(player, winnerScreen.players, SoundType.CHEER, GameManager.gameManager.teamMode);
			
			yield return StartCoroutine(WinScreen(challenge, winnerScreen));
			
			GameManager.gameManager.dialogManager.SetShadows(true);
			
			if (GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.StopLevelEnd();

			LeanTween.scale(winnerScreen.gameObject, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			// With a dialog object, the dialog is enabled and playable characters hidden while the
			// backdrop fades.
			if (GameManager.gameManager.storyManager.GetCurrentEventStory().dialogObj) {
				GameManager.gameManager.dialogManager.EnableDialogObj(GameManager.gameManager.storyManager.GetCurrentEventStory().dialogObj);
				GameManager.gameManager.dialogManager.ShowPlayableCharacters(false);
				
				yield return new WaitForSeconds(0.1f);

				StartCoroutine(FadeOut(background, 0.05f, 0.15f));
				StartCoroutine(FadeOut(risingSun, 0.05f, 0.15f));
			} else {
				returnToMenu = true;
			}
			
			yield return new WaitForSeconds(0.3f);
			
			ChallengeStats.SetActive(false);
            ChallengeStatsContinue.SetActive(false);
		} else if (winnerScreen.score.score >= GameManager.gameManager.pointsToWin) {
			if (GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.PlayLevelEnd(1);
			
			yield return new WaitForSeconds(0.2f);

			PlayCheer(player, winnerScreen.players, SoundType.CHEER, GameManager.gameManager.teamMode);
			
			risingSun.transform.parent = winnerScreen.transform;

			winnerScreen.transform.parent = transform;
			LeanTween.scale(winnerScreen.gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			LeanTween.moveLocal(winnerScreen.gameObject, Vector3.zero, 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			LeanTween.scale(pointsScreenObj, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			LeanTween.scale(winnerScreen.score.transform.parent.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			yield return new WaitForSeconds(0.301f);
			
			winnerScreen.score.transform.parent.gameObject.SetActive(false);
			winnerScreen.score.transform.parent.transform.localScale = new Vector3(2.018324f, 2.018324f, 1f);
			
			texts = new List<GameObject>();
			
			texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("Winner"), player.playerColor, new Vector3(0f, -6f, 0f), -5f, 1.5f, Text3DManager.Text3DAlign.Center));

			StartCoroutine(SpawnConfetti(0f, winnerScreen.transform.position + new Vector3(0f, 0f, 28f)));
			
			yield return new WaitForSeconds(3.9f);
			
			risingSun.transform.parent = transform;
			
			winnerScreen.transform.parent = pointsScreenObj.transform;
			
			for (int i = 0; i < texts.Count; i++)
				GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);
			
			yield return new WaitForSeconds(0.3f);

			LeanTween.scale(winnerScreen.gameObject, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
			
			StartCoroutine(FadeOut(background, 0.05f, 0.15f));
			StartCoroutine(FadeOut(risingSun, 0.05f, 0.15f));
			
			yield return new WaitForSeconds(0.1f);
			
			yield return new WaitForSeconds(0.2f);
		} else {
			// Every panel whose score is exactly one below pointsToWin shows a match-point label;
			// for a goal of 5 that is any panel at 4. Each costs 0.2 seconds, and if any is found
			// the sequence waits a further 1.3 seconds.
			bool matchPoint = false;
			for (int i = 0; i < PointScreens.Count; i++) {
				if (PointScreens[i].score.score == GameManager.gameManager.pointsToWin - 1) {
					matchPoint = true;
					
					PointScreens[i].transform.GetChild(0).GetChild(5).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetTransactionWord("MATCH");
					PointScreens[i].transform.GetChild(0).GetChild(5).GetComponent<Renderer>().enabled = true;
					
					PointScreens[i].transform.GetChild(0).GetChild(5).transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
					LeanTween.scale(PointScreens[i].transform.GetChild(0).GetChild(5).gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
					s_Matchpoint.PlaySound(0, false);
					
					yield return new WaitForSeconds(0.1f);
					
					PointScreens[i].transform.GetChild(0).GetChild(6).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetTransactionWord("POINT");
					PointScreens[i].transform.GetChild(0).GetChild(6).GetComponent<Renderer>().enabled = true;
					
					PointScreens[i].transform.GetChild(0).GetChild(6).transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
					LeanTween.scale(PointScreens[i].transform.GetChild(0).GetChild(6).gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
					
					yield return new WaitForSeconds(0.1f);
				}
			}
			
			if (matchPoint)
				yield return new WaitForSeconds(1.3f);

            yield return new WaitForSeconds(0.4f);

            if (GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.StopLevelEnd();

            yield return new WaitForSeconds(0.2f);
            yield return new WaitForSeconds(0.1f);
			LeanTween.scale(pointsScreenObj, new Vector3(0.01f, 0.01f, 0.01f), 0.4f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);

            StartCoroutine(FadeOut(background, 0.05f, 0.15f));
			StartCoroutine(FadeOut(risingSun, 0.05f, 0.15f));
			yield return new WaitForSeconds(0.1f);

            yield return new WaitForSeconds(0.2f);
		}
		
		// Shared cleanup for all three endings: hide panels, hide the goal label, reset score
		// scales and match labels, reparent panels to the points screen and return models to the
		// pool.
		foreach (PointScreen ps in PointScreens)
			ps.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(0.1f);
		
		pointsToWinObj.SetActive(false);
		
		foreach (PointScreen point in PointScreens) {
			foreach (GameObject player2 in point.players) {
				player2.SetActive(false);
				player2.transform.parent = transform;
				player2.transform.localPosition = new Vector3(0f, 0f, 0f);
				
				point.transform.GetChild(0).GetChild(5).GetComponent<Renderer>().enabled = false;
				point.transform.GetChild(0).GetChild(6).GetComponent<Renderer>().enabled = false;
				
				LeanTween.cancel(point.score.transform.parent.gameObject);
				point.score.transform.parent.transform.localScale = new Vector3(2.018324f, 2.018324f, 1f);
				
				point.transform.parent = pointsScreenObj.transform;
				
				// The shared skeleton model is kept out of the pool so it is not handed out as a
				// pooled model.
				if (player2 != skeletonAnimator) {
					PointsPlayers.Add(player2);
				}

				LeanTween.cancel(player2);
			}
			
			point.players = new List<GameObject>();
		}
		
		// ReturnToChapter is passed false so this coroutine clears the flags itself below.
		if (returnToMenu)
			yield return StartCoroutine(ReturnToChapter(false));
		
		background.SetActive(false);
		risingSun.SetActive(false);

		transactionInProgress = false;
		transactionMidway = false;
		
		ActivateTransaction(false);
	}
	
	/// <summary>
	/// Picks the scorer's panel: the team index in team mode, otherwise playerIndex − 1
	/// (playerIndex 1 maps to panel 0). It also colours that panel with the player's colour.
	/// </summary>
	private PointScreen FindWinner(PlayerMove player) {
		PointScreen winnerScreen;
		
		if (GameManager.gameManager.teamMode) {
			winnerScreen = PointScreens[player.playerTeam];
		} else {
			winnerScreen = PointScreens[player.playerIndex - 1];
		}
		
		SetPointScreenColor(winnerScreen, player.playerColor);
		
		return winnerScreen;
	}
	
	/// <summary>
	/// Fills the points panels and sets their home positions and pointsScale. Team mode uses one
	/// panel per team, keyed by team number; free-for-all uses up to six panels in a two-by-three
	/// grid at 0.5 scale.
	/// </summary>
	private void SetPositions() {
		if (GameManager.gameManager.teamMode) {
			List<int> teamList = new List<int>();
			if (GameManager.gameManager.team1.Count > 0)
				teamList.Add(0);
			if (GameManager.gameManager.team2.Count > 0)
				teamList.Add(1);
			if (GameManager.gameManager.team3.Count > 0)
				teamList.Add(2);
			
			AddPlayers(GameManager.gameManager.team1, PointScreens[0]);
			AddPlayers(GameManager.gameManager.team2, PointScreens[1]);
			AddPlayers(GameManager.gameManager.team3, PointScreens[2]);
			
			if (teamList.Count == 1) {
				PointScreens[teamList[0]].position = new Vector3(-3.5f, 0f, 0f);
				pointsScale = 1f;
			} if (teamList.Count == 2) {
				PointScreens[teamList[0]].position = new Vector3(-3.5f, 0f, 0f);
				PointScreens[teamList[1]].position = new Vector3(3.5f, 0f, 0f);
				pointsScale = 0.8f;
			} else {
				PointScreens[0].position = new Vector3(-5f, 0f, 0f);
				PointScreens[1].position = new Vector3(0f, 0f, 0f);
				PointScreens[2].position = new Vector3(5f, 0f, 0f);
				pointsScale = 0.7f;
			}
		} else {
			// Free-for-all fills panel i from Characters[i]. The panel that FindWinner later picks
			// by playerIndex − 1 must be this same one.
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
				if (GameManager.gameManager.Characters[i])
					AddPlayers(GameManager.gameManager.Characters[i], PointScreens[i]);

			PointScreens[0].position = new Vector3(-5f, 2.2f, 0f);
			PointScreens[1].position = new Vector3(5f, 2.2f, 0f);
			PointScreens[2].position = new Vector3(0f, 2.2f, 0f);
			PointScreens[3].position = new Vector3(-5f, -2.5f, 0f);
			PointScreens[4].position = new Vector3(5f, -2.5f, 0f);
			PointScreens[5].position = new Vector3(0f, -2.5f, 0f);
			pointsScale = 0.5f;
		}
	}
	
	/// <summary>
	/// Puts all challengees on panel 0, keyed by their playerIndex, and sets that panel's home and
	/// pointsScale 0.8. Passing false keeps the models already placed.
	/// </summary>
	private void SetPositionsChallenge(BaseChallenge challenge, bool addPlayers = true) {
		List<int> teamList = new List<int>();
		for (int i = 0; i < challenge.challengee.Count; i++)
			teamList.Add(challenge.challengee[i].playerIndex);
		
		if (addPlayers)
			AddPlayers(teamList, PointScreens[0]);

		PointScreens[0].position = new Vector3(-5.3f, -0.9f, 0f);
		pointsScale = 0.8f;
	}
	
	/// <summary>
	/// Replaces the panel's model list with one model per listed player, dressed in their character
	/// and team look, parented to the panel's ring and scaled. They are placed from
	/// pointPlayerPositions for the list's size; a list of three uses row 2, and more than five has
	/// no row.
	/// </summary>
	private void AddPlayers(List<int> teamList, PointScreen teamPointScreen) {
		
		teamPointScreen.players = new List<GameObject>();
		
		for (int i = 0; i < teamList.Count; i++) {
			// Entries are playerIndex values, so the character is looked up at index − 1.
			PlayerMove tempPlayerMove = GameManager.gameManager.Characters[teamList[i]-1];
			GameObject tempPlayer;
			if (tempPlayerMove.customAnimators) {
				tempPlayer = (GameObject)skeletonAnimator;
				tempPlayer.GetComponent<CustomAnimator>().SetTeamColors(GameManager.gameManager.teamMode ? tempPlayerMove.playerTeam : 2);
			} else {
				tempPlayer = PointsPlayers[0];
				PointsPlayers.Remove(tempPlayer);
			}
			
			teamPointScreen.players.Add(tempPlayer);
			
			tempPlayer.SetActive(true);
			if (GameManager.gameManager.currentLevel && GameManager.gameManager.currentLevel.swimsuit) {
				tempPlayer.GetComponent<PlayerVisuals>().UpdateColor(tempPlayerMove.character, tempPlayerMove.character.teamNude[tempPlayerMove.playerTeam], true, true);
			} else {
				tempPlayer.GetComponent<PlayerVisuals>().UpdateColor(tempPlayerMove.character, tempPlayerMove.playerTeam, true);
			}
			
			tempPlayer.transform.parent = teamPointScreen.transform.FindChild("WinnerRing");
			tempPlayer.transform.localScale = pointsPlayerScale * (tempPlayerMove.customAnimators ? skeletonSize : 1f);
		}
		
		for (int i = 0; i < teamPointScreen.players.Count; i++) {
			teamPointScreen.players[i].transform.localPosition = pointPlayerPositions[teamList.Count-1][i].XYZ();
			teamPointScreen.players[i].transform.localEulerAngles = new Vector3(0, pointPlayerPositions[teamList.Count-1][i].r, 0);
		}
	}
	
	/// <summary>
	/// Single-character form taking its team from the player.
	/// </summary>
	private void AddPlayers(PlayerMove playerMove, PointScreen pointScreen) {
		AddPlayers(playerMove.character, pointScreen, playerMove.playerTeam);
	}
	
	/// <summary>
	/// Adds one model for a character to the panel without clearing its list and places only the
	/// first model at the single-model slot. The team value is used for skeleton colours in team
	/// mode, and any other character takes a model from the pool.
	/// </summary>
	private void AddPlayers(PlayerPublic.Character c, PointScreen pointScreen, int team) {
		GameObject tempPlayer;
		if (c.customAnimator) {
			tempPlayer = (GameObject)skeletonAnimator;
			tempPlayer.GetComponent<CustomAnimator>().SetTeamColors(GameManager.gameManager.teamMode ? team : 2);
		} else {
			tempPlayer = PointsPlayers[0];
			PointsPlayers.Remove(tempPlayer);
		}
		pointScreen.players.Add(tempPlayer);
		
		tempPlayer.SetActive(true);
		if (GameManager.gameManager.currentLevel && GameManager.gameManager.currentLevel.swimsuit) {
			tempPlayer.GetComponent<PlayerVisuals>().UpdateColor(c, c.uniqueNude, true, true);
		} else {
			tempPlayer.GetComponent<PlayerVisuals>().UpdateColor(c, -1, true);
		}
		
		tempPlayer.transform.parent = pointScreen.transform.FindChild("WinnerRing");
		tempPlayer.transform.localScale = pointsPlayerScale * (c.customAnimator ? skeletonSize : 1f);
		
		pointScreen.players[0].transform.localPosition = pointPlayerPositions[0][0].XYZ();
		pointScreen.players[0].transform.localEulerAngles = new Vector3(0, pointPlayerPositions[0][0].r, 0);
	}
	
	/// <summary>
	/// Starts a celebration on each model one physics step later. With force left at −1, each model
	/// gets a random value from 0.24, 0.49, 0.74 or 0.99 (0.25 × pick − 0.01, pick 1 to 4), never
	/// the same pick as the previous call; a given force is used as is.
	/// </summary>
	private IEnumerator SetCelebrate(List<GameObject> players, float rank, float force = -1) {
		yield return new WaitForFixedUpdate();
		
		float celebrate = force;
		for (int i = 0; i < players.Count; i++) {
			if (force == -1f) {
				int celebrateInt = Random.Range(1, 5);
				while (celebrateInt == lastCelebrateInt)
					celebrateInt = Random.Range(1, 5);
				celebrate = 0.25f * celebrateInt - 0.01f;
				lastCelebrateInt = celebrateInt;
			}
			players[i].GetComponent<StoryAnimator>().StartCelebrate(celebrate, rank);
		}
	}
	
	/// <summary>
	/// Shows the panels of every other character whose panel is not yet active, each scaled from
	/// 0.1 to pointsScale with its score visible and a random rank of 2 or 3. The activity check
	/// means a team panel shared by several characters is shown once.
	/// </summary>
	private void FindOther(PlayerMove player, int highScore, int lowScore) {
		if (GameManager.gameManager.teamMode) {
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
				if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i] != player && !PointScreens[GameManager.gameManager.Characters[i].playerTeam].gameObject.activeInHierarchy) {
					PointScreen pointScreen = PointScreens[GameManager.gameManager.Characters[i].playerTeam];
					PlayerMove playerMove = GameManager.gameManager.Characters[i];
					
					SetPointScreenColor(pointScreen, playerMove.playerColor);
					
					pointScreen.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
					pointScreen.transform.localPosition = pointScreen.position;
					
					pointScreen.gameObject.SetActive(true);
					
					// Random.Range with integer bounds excludes the top, so the rank is 2 or 3.
					float rankShim = Random.Range(2, 4);
					StartCoroutine(SetCelebrate(pointScreen.players, rankShim));
					
					pointScreen.score.transform.parent.transform.localScale = new Vector3(2.018324f, 2.018324f, 1f);
					pointScreen.score.transform.parent.gameObject.SetActive(true);
					
					LeanTween.scale(pointScreen.gameObject, Vector3.one * pointsScale, 0.5f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
				}
			}
		} else {
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
				if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i] != player && !PointScreens[GameManager.gameManager.Characters[i].playerIndex - 1].gameObject.activeInHierarchy) {
					PointScreen pointScreen = PointScreens[GameManager.gameManager.Characters[i].playerIndex - 1];
					PlayerMove playerMove = GameManager.gameManager.Characters[i];
					
					SetPointScreenColor(pointScreen, playerMove.playerColor);
					
					pointScreen.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
					pointScreen.transform.localPosition = pointScreen.position;
					
					pointScreen.gameObject.SetActive(true);
					
					float rankShim = Random.Range(2, 4);
					StartCoroutine(SetCelebrate(pointScreen.players, rankShim));
					
					pointScreen.score.transform.parent.transform.localScale = new Vector3(2.018324f, 2.018324f, 1f);
					pointScreen.score.transform.parent.gameObject.SetActive(true);
					
					LeanTween.scale(pointScreen.gameObject, Vector3.one * pointsScale, 0.5f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Collects one score per team (team mode) or per player (keyed by playerTeam − 1 otherwise)
	/// from the level's playerScores and returns the highest and lowest. For example, scores of 3
	/// and 5 give (5, 3). With no characters the result is int.MinValue, int.MaxValue as floats.
	/// </summary>
	private Vector2 GetRank() {
		Dictionary<int, int> scoreDictionary = new Dictionary<int, int>();
		
		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
			if (GameManager.gameManager.Characters[i]) {
				PlayerMove playerMove = GameManager.gameManager.Characters[i];
				
				int j = playerMove.playerTeam;
				if (!GameManager.gameManager.teamMode)
					j--;
				if (!scoreDictionary.ContainsKey(j))
					scoreDictionary.Add(j, GameManager.gameManager.currentLevel.playerScores[j].score);
			}
		}
		
		int lowScore = int.MaxValue, highScore = int.MinValue;
		
		foreach (KeyValuePair<int, int> temp in scoreDictionary) {
			if (temp.Value >= highScore)
				highScore = temp.Value;
			if (temp.Value <= lowScore)
				lowScore = temp.Value;
		}
		
		return new Vector2(highScore, lowScore);
	}
	
	/// <summary>
	/// Tints the panel's ring and its first rim material; the lower rim and score box are tinted
	/// only when a RimLower child exists.
	/// </summary>
	private void SetPointScreenColor(PointScreen pointscreen, Color color) {
		pointscreen.transform.FindChild("WinnerRing").GetComponent<Renderer>().material.color = color;
		pointscreen.transform.FindChild("WinnerRing").FindChild("Rim").GetComponent<Renderer>().materials[0].color = color;
		
		if (pointscreen.transform.FindChild("WinnerRing").FindChild("RimLower")) {
			pointscreen.transform.FindChild("WinnerRing").FindChild("RimLower").GetComponent<Renderer>().materials[0].color = color;
			pointscreen.transform.FindChild("WinnerRing").FindChild("ScoreBox").GetComponent<Renderer>().materials[0].color = color;
		}
	}
	
	/// <summary>
	/// Starts the draw screen; requests made during another transition are dropped.
	/// </summary>
	public void ShowTie() {
		if (!transactionInProgress) {
			ActivateTransaction(true);
			
			StartCoroutine(Tie());
		}
	}
	
	/// <summary>
	/// Draw screen: a grey backdrop with a DRAW label, midway after 2 seconds, then fades out and
	/// ends the transaction.
	/// </summary>
	private IEnumerator Tie() {
		transactionInProgress = true;
		transactionMidway = false;
		
		background.SetActive(true);
		risingSun.SetActive(true);
		
		background.GetComponent<Renderer>().material.color = Color.gray;
		risingSun.transform.localPosition = new Vector3(0f, 0f, 76);
		risingSun.transform.localScale = new Vector3(66f, 66f, 66f);
		
		StartCoroutine(FadeIn(background, 0.15f, 0.2f));
		StartCoroutine(FadeIn(risingSun, 0.15f, 0.2f));
		
		List<GameObject> texts = new List<GameObject>();
		
		texts.Add(GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetTransactionWord("DRAW"), Color.gray, new Vector3(0f, 1f, 0f), -4f, 2f, Text3DManager.Text3DAlign.Center));
		
		yield return new WaitForSeconds(waitTime / 2f);
		transactionMidway = true;
		
		// With waitTime 4 this is 1.4 seconds, then 0.3 seconds before the fade and 0.3 for it.
		yield return new WaitForSeconds(waitTime / 2f - 0.6f);
		
		for (int i = 0; i < texts.Count; i++)
			GameManager.gameManager.text3DManager.DespawnText3D(texts[i]);

		if (GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.StopLevelEnd();

        yield return new WaitForSeconds(0.3f);
		
		StartCoroutine(FadeOut(background, 0.15f, 0.15f));
		StartCoroutine(FadeOut(risingSun, 0.15f, 0.15f));

        yield return new WaitForSeconds(0.3f);
        
		background.SetActive(false);
		risingSun.SetActive(false);
		
		transactionInProgress = false;
		transactionMidway = false;
		
		ActivateTransaction(false);
	}
	
	/// <summary>
	/// Sets alpha to 0 at once, waits, then raises it linearly over time seconds; for example time
	/// 0.2 gives alpha 0.5 at 0.1 seconds. It ends at exactly 1 so a short last frame cannot leave
	/// it partly transparent.
	/// </summary>
	private IEnumerator FadeIn(GameObject obj, float wait, float time) {
		Color startColor = obj.GetComponent<Renderer>().material.color;
		
		startColor.a = 0f;
		obj.GetComponent<Renderer>().material.color = startColor;
		
		yield return new WaitForSeconds(wait);
		
		// Time.deltaTime is scaled, so this fade pauses when time is paused.
		for (float f = 0f; f < time; f += Time.deltaTime) {
			float alpha = f / time;
			
			startColor.a = alpha;
			obj.GetComponent<Renderer>().material.color = startColor;
			
			yield return 0;
		}
		
		startColor.a = 1f;
		obj.GetComponent<Renderer>().material.color = startColor;
	}
	
	/// <summary>
	/// Fades from the current alpha down to 0 after a delay, in proportion to the starting alpha,
	/// and then sets it to exactly 0.
	/// </summary>
	private IEnumerator FadeOut(GameObject obj, float wait, float time) {

		Color startColor = obj.GetComponent<Renderer>().material.color;
		float startAlpha = obj.GetComponent<Renderer>().material.color.a;

		obj.GetComponent<Renderer>().material.color = startColor;
		
		yield return new WaitForSeconds(wait);
		
		// Dividing deltaTime by timeScale turns scaled frame time back into real seconds, so the
		// fade length holds when the game is slowed.
		for (float f = 0f; f < time; f += Time.deltaTime / Time.timeScale) {
			float alpha = 1f - (f / time);
			
			startColor.a = alpha * startAlpha;
			obj.GetComponent<Renderer>().material.color = startColor;
			
			yield return 0;
		}
		
		startColor.a = 0f;
		obj.GetComponent<Renderer>().material.color = startColor;
	}
	
	/// <summary>
	/// Springs the object to 1.5 times its current scale and back over 0.3 seconds in total, as
	/// button-press feedback.
	/// </summary>
	private IEnumerator PopGameObject(GameObject obj) {
		Vector3 scale = obj.transform.localScale;
		
		LeanTween.scale(obj, scale * 1.5f, 0.15f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
		
		yield return new WaitForSeconds(0.15f);
		
		LeanTween.scale(obj, scale, 0.15f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
	}
	
	/// <summary>
	/// Fades alpha from its start toward to × start after a delay. Alpha is 1 − (f / time) × (1 −
	/// to); with to 0.3 it falls from 1 toward 0.3. No final value is set after the loop.
	/// </summary>
	private IEnumerator FadeTo(GameObject obj, float to, float wait, float time) {
		
		Color startColor = obj.GetComponent<Renderer>().material.color;
		float startAlpha = obj.GetComponent<Renderer>().material.color.a;

		obj.GetComponent<Renderer>().material.color = startColor;
		
		yield return new WaitForSeconds(wait);
		
		for (float f = 0f; f < time; f += Time.deltaTime / Time.timeScale) {
			float alpha = 1f - (f / time * (1f - to));
			
			startColor.a = alpha * startAlpha;
			obj.GetComponent<Renderer>().material.color = startColor;
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Activating or deactivating this object is what enables the whole transition; deactivation
	/// stops every coroutine on it. On activation the dialog camera change is scheduled for midway,
	/// and if the menu is showing the cameras are raised until midway.
	/// </summary>
	private void ActivateTransaction(bool set, bool setDialogCamera = false) {
		gameObject.SetActive(set);
		if (set) {
			StartCoroutine(ForceCameraZoom(setDialogCamera));
			if (MenuManager.menuManager.gameObject.activeInHierarchy) {
				MoveCameraDepth(true);
				StartCoroutine(WaitMoveCameraDepth());
			}
		}
	}
	
	/// <summary>
	/// Lowers the cameras again once the running sequence reaches its midway point.
	/// </summary>
	private IEnumerator WaitMoveCameraDepth() {
		yield return new WaitForSeconds(0.2f);
		while (!isTransactionMidway())
			yield return 0;
		MoveCameraDepth(false);
	}
	
	/// <summary>
	/// Adds 5 to each camera's recorded depth while set and restores the recorded depth otherwise;
	/// for example depth −1 becomes 4. The 3D text cameras are moved the same way.
	/// </summary>
	public void MoveCameraDepth(bool set) {
		for (int i = 0; i < cameraList.Count; i++)
			cameraList[i].depth = cameraDepthList[i] + (set ? 5 : 0);
		
		GameManager.gameManager.text3DManager.MoveCameraDepth(set);
	}
	
	/// <summary>
	/// Waits for midway, then resets the level between rounds, switches the dialog camera on or
	/// off, removes random level hazards when switching to it, and resets dialog characters when no
	/// dialog is active and no reset is pending.
	/// </summary>
	private IEnumerator ForceCameraZoom(bool setDialogCamera) {
		yield return new WaitForSeconds(0.2f);
		
		while (!isTransactionMidway())
			yield return 0;
		
		GameManager.gameManager.currentLevel.RunBetweenRounds();
		
		CameraScript.cameraScript.SetDialogCamera(setDialogCamera, true);
		
		if (setDialogCamera)
			DialogCharacters.RemoveRandomLevelHazards();
		
		if (!GameManager.gameManager.dialogManager.dialogActive && !GameManager.gameManager.dialogManager.resetCharacters)
			GameManager.gameManager.dialogManager.ResetCharacters();
	}
	
	/// <summary>
	/// Rebuilds the menu behind the covered screen: leaves the dialog camera, shows the world map,
	/// raises the cameras, clears the active menu and sets six empty button labels.
	/// </summary>
	public void ReturnToMenu() {
		CameraScript.cameraScript.SetDialogCamera(false, true);
		
		GameManager.gameManager.worldMap.gameObject.SetActive(true);
		
		MoveCameraDepth(true);
		
		MenuManager.menuManager.SetActiveMenuToNull();
		MenuManager.menuManager.SetMenuManager(true, false, false, true);
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty});
		MenuManager.menuManager.UpdateMenuButtons(true);
		
		GameManager.gameManager.dialogManager.ShowPlayableCharacters(false);
	}
	
	/// <summary>
	/// Returns the numbers 0 to number − 1 in random order. Each pass swaps the last unshuffled
	/// slot with a lower index; for example number 3 first swaps slot 2 with slot 0 or 1, then slot
	/// 1 with slot 0.
	/// </summary>
	public static List<int> ShuffleList(int number) {
		List<int> list = new List<int>();
		
		for (int i = 0; i < number; i++)
			list.Add(i);
		
		while (number > 1) {
			number--;
			
			// Random.Range with integers excludes its upper bound, so rand is below number.
			int rand = UnityEngine.Random.Range(0, number);
			
			int tempItem = list[rand];
			list[rand] = list[number];
			list[number] = tempItem;
		}
		
		return list;
	}
	
	/// <summary>
	/// Layout entry: x, y, z give a local position, r a yaw in degrees, and s a uniform scale
	/// factor applied to the model.
	/// </summary>
	public class XYZRS {
		public float x, y, z, r, s;
		
		public XYZRS(float _x, float _y, float _z, float _r, float _s) {
			x = _x;
			y = _y;
			z = _z;
			
			r = _r;
			s = _s;
		}
		
		public Vector3 XYZ() {
			return new Vector3(x, y, z);
		}
	}
}
