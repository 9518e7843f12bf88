/*
 * Runs the in-game pause menu: ActivateMenu freezes time through PauseGame, builds the Pause
 * heading and relabels the second entry for the current state (cutscene, dialog, challenge or
 * match). During a challenge it lowers both text cameras by 5.5 units to make room for a box of
 * three flower stars, and SetChallenge fills their captions and restarts a coroutine that swaps
 * flowers and captions on unscaled time. Resuming always goes through PauseGame(false), reached
 * from the first entry, Back on controller 0 or player one's Start in Update; it restores time
 * scale and deactivates the menu object. The offset flag shared with UpdateMouse keeps mouse hits
 * aligned with the lowered cameras.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu2DPause : Menu2D {

	/// <summary>
	/// Heading spawned by ActivateMenu; the previous one is destroyed there first, so each
	/// activation leaves a single heading parented to this menu.
	/// </summary>
	private GameObject pauseText;

	/// <summary>
	/// True between PauseGame(true) and PauseGame(false); Update only forces time scale and watches
	/// Start while it is set.
	/// </summary>
	public bool pauseEnabled;
	/// <summary>
	/// Unscaled time recorded at pause; while paused, Update sets Time.timeScale back to 0 on every
	/// frame from this moment on.
	/// </summary>
	public float pauseTime;
	
	/// <summary>
	/// Level index cleared in the current slot's locked array when Main Menu is chosen; only 1 to
	/// 11 are written, so the default -1 unlocks nothing.
	/// </summary>
	public int unlockNextLevel = -1;

	[Header("CHALLENGE")]
	public GameObject challengeBox;
	public Transform textCamera;
	public Transform text3dCamera;

	public tk2dSprite star1Detail;
	public tk2dSprite star2Detail;
	public tk2dSprite star3Detail;

	public tk2dTextMesh star1Text;
	public tk2dTextMesh star2Text;
	public tk2dTextMesh star3Text;

	public tk2dTextMesh star1TextH;
	public tk2dTextMesh star2TextH;
	public tk2dTextMesh star3TextH;

	/// <summary>
	/// Flower scale used when a star's achievement flag is false; starSizeLocked is used when it is
	/// true, as the ternaries in ChangeBetweenFlowerAndText pick them.
	/// </summary>
	public float starSizeUnlocked;
	public float starSizeLocked;

	/// <summary>
	/// Set while the challenge box is shown, matching the -5.5 camera shift so UpdateMouse moves
	/// mouse input by the same amount.
	/// </summary>
	private bool offset;

	public override void InstantiateMenu () {
		base.InstantiateMenu();
	}
	
	/// <summary>
	/// Only the first and last button slots get labels; the four middle ones stay blank.
	/// </summary>
	public override void SetMenuButtons () {
		base.SetMenuButtons();

		MenuManager.menuManager.SetMenuButtonsList(new List<string>{"Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select"});
		MenuManager.menuManager.UpdateMenuButtons();
	}

	public override void DeactivateMenu () {
		// The 3D text camera is moved back before the base class hides the menu, since
		// ActivateMenu may have lowered it for the challenge box.
		text3dCamera.localPosition = Vector3.zero;
		base.DeactivateMenu();
	}

	/// <summary>
	/// A star counts as earned if the save slot holds achievement challengeIndex*3+k or the current
	/// run set gotAchievement[k]; e.g. challenge 4, second star checks achievement 13. The loop
	/// never exits on its own and ends only when stopped by name or when the menu object is
	/// deactivated.
	/// </summary>
	private IEnumerator ChangeBetweenFlowerAndText () {
		// Check achievements completed
		bool set = true;
		float first = 0;
		// Index of the highlighted menu entry; 11 makes the coroutine shrink everything and stop
		// instead of cycling.
		int activeInt = menuLinks.IndexOf(activeLink);

		BaseChallenge c = GameManager.gameManager.challengeManager.currentChallenge;

		bool achievement1 = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex * 3);
		if (!achievement1) achievement1 = GameManager.gameManager.challengeManager.gotAchievement[0];
		bool achievement2 = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + 1);
		if (!achievement2) achievement2 = GameManager.gameManager.challengeManager.gotAchievement[1];
		bool achievement3 = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(GameManager.gameManager.challengeManager.currentChallengeIndex * 3 + 2);
		if (!achievement3) achievement3 = GameManager.gameManager.challengeManager.gotAchievement[2];

		// The first child of each flower is shown only for stars the challenge manager marks as
		// lost.
		star1Detail.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = GameManager.gameManager.challengeManager.lostAchievement[0];
		star2Detail.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = GameManager.gameManager.challengeManager.lostAchievement[1];
		star3Detail.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = GameManager.gameManager.challengeManager.lostAchievement[2];

		star1Detail.SetSprite(achievement1 ? "Marguerit_unlocked" : "Marguerit_locked");
		star2Detail.SetSprite(achievement2 ? "Marguerit_unlocked" : "Marguerit_locked");
		star3Detail.SetSprite(achievement3 ? "Marguerit_unlocked" : "Marguerit_locked");

		star1Text.color = achievement1 ? MenuManager.menuManager.highlight2D : MenuManager.menuManager.normal2D;
		star2Text.color = achievement2 ? MenuManager.menuManager.highlight2D : MenuManager.menuManager.normal2D;
		star3Text.color = achievement3 ? MenuManager.menuManager.highlight2D : MenuManager.menuManager.normal2D;

		// Pending tweens from an earlier run are cancelled so they cannot fight the scales set
		// below.
		LeanTween.cancel(star1Detail.gameObject);
		LeanTween.cancel(star2Detail.gameObject);
		LeanTween.cancel(star3Detail.gameObject);

		LeanTween.cancel(star1Text.gameObject);
		LeanTween.cancel(star2Text.gameObject);
		LeanTween.cancel(star3Text.gameObject);

		// Captions start hidden and flowers start at their size, matching the first loop pass
		// where set is true.
		star1Text.transform.localScale = Vector3.zero;
		star2Text.transform.localScale = Vector3.zero;
		star3Text.transform.localScale = Vector3.zero;

		star1Detail.transform.localScale = Vector3.one * (!achievement1 ? starSizeUnlocked : starSizeLocked);
		star2Detail.transform.localScale = Vector3.one * (!achievement2 ? starSizeUnlocked : starSizeLocked);
		star3Detail.transform.localScale = Vector3.one * (!achievement3 ? starSizeUnlocked : starSizeLocked);

		if (activeInt == 11) {
			LeanTween.scale(star1Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star2Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star3Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);

			LeanTween.scale(star1Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star2Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star3Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);

			// Yields one frame and ends, leaving the shrink tweens to finish on their own.
			yield return 0;
		}
		else {
			while (true) {

				// set true shows flowers and hides captions, false does the reverse; grow tweens
				// take 0.2 s and shrink tweens 0.1 s.
				if (set) {
					LeanTween.scale(star1Detail.gameObject, Vector3.one * (!achievement1 ? starSizeUnlocked : starSizeLocked), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Detail.gameObject, Vector3.one * (!achievement2 ? starSizeUnlocked : starSizeLocked), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Detail.gameObject, Vector3.one * (!achievement3 ? starSizeUnlocked : starSizeLocked), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);

					LeanTween.scale(star1Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
				}
				else {
					LeanTween.scale(star1Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);

					LeanTween.scale(star1Text.gameObject, Vector3.one, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Text.gameObject, Vector3.one, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Text.gameObject, Vector3.one, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
				}
				
				set = !set;

				float pauseEndTime = 0;
				// Read as set ? 3 : (1 + first). After the first flower pass set is false and
				// first is 0, so flowers stay 1 s; captions then stay 3 s; later flower passes
				// stay 2 s because first has become 1.
				pauseEndTime += set ? 3f : 1f + first;
				
				float t = 0;
				while (t < pauseEndTime) {
					yield return 0;
					// Unscaled delta is needed because the pause holds Time.timeScale at 0, which
					// would stall scaled time and the wait.
					t += Time.unscaledDeltaTime;
				}

				first = 1;

			}
		}
	}

	/// <summary>
	/// Fills each star's normal and H caption. In a non-coop slot, a star whose
	/// singlePlayerUniqueAchievements entry (index*3+k) is not -1 takes columns 0 and 1 of that
	/// singlePlayerChallengeList row; otherwise it takes entries k+1 and k+4 of
	/// GetChallengeList(index), e.g. star 3 uses 3 and 6.
	/// </summary>
	private void SetChallenge () {
		int index = GameManager.gameManager.challengeManager.currentChallengeIndex;
		if (!MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].coop && LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3] != -1) {
			star1Text.text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3]][0];
			star1TextH.text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3]][1];
		}
		else {
			star1Text.text = LanguageManager.languageManager.GetChallengeList(index)[1];
			star1TextH.text = LanguageManager.languageManager.GetChallengeList(index)[4];
		}
		

		if (!MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].coop && LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3 + 1] != -1) {
			star2Text.text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3 + 1]][0];
			star2TextH.text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3 + 1]][1];
		}
		else {
			star2Text.text = LanguageManager.languageManager.GetChallengeList(index)[2];
			star2TextH.text = LanguageManager.languageManager.GetChallengeList(index)[5];
		}
		
		if (!MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].coop && LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3 + 2] != -1) {
			star3Text.text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3 + 2]][0];
			star3TextH.text = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[index * 3 + 2]][1];
		}
		else {
			star3Text.text = LanguageManager.languageManager.GetChallengeList(index)[3];
			star3TextH.text = LanguageManager.languageManager.GetChallengeList(index)[6];
		}

		// Stopping by name works because the coroutine is started by name; restarting resets the
		// cycle and re-reads achievement state.
		StopCoroutine("ChangeBetweenFlowerAndText");
		StartCoroutine("ChangeBetweenFlowerAndText");
	}

	public override int UpdateMouse(Vector3 mouseInput) {
		if (offset) {
			// Same 5.5 units the cameras are lowered by in ActivateMenu, scaled to screen units,
			// so hit tests line up with the lowered links.
			mouseInput.y += -5.5f * MenuManager.mouseScale;
		}
		return base.UpdateMouse(mouseInput);
	}

	public override void ChangeActiveLink (Vector2 dirVector, int controller) {
		base.ChangeActiveLink(dirVector, controller);
		// If text is too long expand
		int index = menuLinks.IndexOf(activeLink);
		
		// How far the active entry's estimated text width exceeds the highlight bar's x scale;
		// e.g. text 6 wide with a bar of 4 gives 2.
		float scale = menuLinks[index].GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(menuLinks[index].GetComponent<tk2dTextMesh>().text).extents.x * 2 - highLightBar.transform.localScale.x;
		if (scale > -.3f) {
			// Long text scrolls left by scale+1 and back in a ping-pong loop; with scale 2 it
			// targets x -3 over Mathf.Clamp(1, 1.5, 3) = 1.5 s.
			LeanTween.moveLocalX(menuLinks[index].gameObject, -scale - 1f, Mathf.Clamp(scale / 2f, 1.5f, 3f)).setLoopPingPong().setIgnoreTimeScale(true);
		}

		for (int i = 0; i < menuLinks.Count; i++) {
			if (i != index) {
				// Other entries drop their scroll loops and, if sitting at a negative x, ease back
				// to 0 in 0.2 s.
				LeanTween.cancel(menuLinks[i].gameObject);
				if (menuLinks[i].transform.localPosition.x < 0.1f)
					LeanTween.moveLocalX(menuLinks[i].gameObject, 0, 0.2f).setEase(LeanTweenType.easeInOutQuad).setIgnoreTimeScale(true);
			}
		}
	}

	public override void MouseChangeActiveLink (Vector2 indexVector, int controller) {
		base.MouseChangeActiveLink(indexVector, controller);
		// If text is too long expand
		int index = menuLinks.IndexOf(activeLink);
		
		// Same measurement as ChangeActiveLink, but the threshold is 0 rather than -0.3, so
		// hovering only scrolls text strictly wider than the bar.
		float scale = menuLinks[index].GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(menuLinks[index].GetComponent<tk2dTextMesh>().text).extents.x * 2 - highLightBar.transform.localScale.x;
		if (scale > -.0f) {
			LeanTween.moveLocalX(menuLinks[index].gameObject, -scale - 1f, Mathf.Clamp(scale / 2f, 1.5f, 3f)).setLoopPingPong().setIgnoreTimeScale(true);
		}

		for (int i = 0; i < menuLinks.Count; i++) {
			if (i != index) {
				LeanTween.cancel(menuLinks[i].gameObject);
				if (menuLinks[i].transform.localPosition.x < 0.1f)
					LeanTween.moveLocalX(menuLinks[i].gameObject, 0, 0.2f).setEase(LeanTweenType.easeInOutQuad).setIgnoreTimeScale(true);
			}
		}
	}

	public override void ActivateMenu () {
		base.ActivateMenu();

		// Entry 1 is unlocked and recoloured first because the branches below may lock it again
		// for this activation.
		menuNames[1].locked = false;
		menuLinks[1].GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.normal2D;

		MenuManager.menuManager.SetBackgroundMask(true, true);

		MenuManager.menuManager.SetPopUpMenu(popUpMenu, false, true);

		// Challenge index 11 is handled like having no challenge: no star box and no camera shift.
		if (GameManager.gameManager.challengeManager.currentChallenge && GameManager.gameManager.challengeManager.currentChallengeIndex != 11) {
			challengeBox.SetActive(true);

			// Both text cameras go down 5.5 units to make room for the box; DeactivateMenu and
			// PauseGame(false) move them back.
			textCamera.localPosition = new Vector3(0f, -5.5f, 0f);
			text3dCamera.localPosition = new Vector3(0f, -5.5f, 0f);

			SetChallenge();

			offset = true;

			// The confirmation popup is told about the shift so its mouse input is offset the same
			// way.
			popUpMenu.GetComponent<Menu2DAreYouSure>().offsetMouse = true;
		}
		else {
			challengeBox.SetActive(false);
			textCamera.localPosition = new Vector3(0f, 0f, 0f);
			text3dCamera.localPosition = new Vector3(0f, 0f, 0f);

			offset = false;
			popUpMenu.GetComponent<Menu2DAreYouSure>().offsetMouse = false;
		}

		if (pauseText)
			GameManager.gameManager.text3DManager.DestroyText3D(pauseText);

		pauseText = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetMenuName("Pause"), MenuManager.menuManager.highlight3D, Vector3.zero, 0f, 1.2f, Text3DManager.Text3DAlign.Center, false);
		pauseText.transform.parent = transform;
		pauseText.transform.localPosition = menuLinksAnchor.localPosition;
		// Only y is forced to 6.5 and x to 0; z is kept from the menuLinksAnchor position set on
		// the line above.
		pauseText.transform.localPosition = new Vector3(0f, 6.5f, pauseText.transform.localPosition.z);

		GameManager.gameManager.text3DManager.StartText3D(pauseText, 450f);

		// Highlights entry 0, the one that resumes, and clears the rest so every opening starts
		// there.
		for (int i = 0; i < menuLinks.Count; i++) {
			SetActiveLink(menuLinks[i], i == 0, true);
		}

		activeLink = menuLinks[0];

		// Entry 1 is relabelled by priority: an active cutscene gives a usable Skip Cutscene; any
		// other dialog object gives Skip Cutscene locked; a challenge in progress gives Restart
		// Challenge, locked while starting, after a Match round ended or when the challenge
		// disallows restart; otherwise Restart Match.
		if (GameManager.gameManager.dialogManager.dialogActive && GameManager.gameManager.dialogManager.dialogType == DialogManager.DialogType.Cutscene) {
			menuLinks[1].GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuName("Skip Cutscene");
		}
		else if (GameManager.gameManager.dialogManager.HasDialogGameObject()) {
			menuLinks[1].GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuName("Skip Cutscene");
			menuNames[1].locked = true;
			menuLinks[1].GetComponent<tk2dTextMesh>().color = lockedColor;
		}
		else if (GameManager.gameManager.challengeManager.IsChallengeInProgress()) {
			menuLinks[1].GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuName("Restart Challenge");

			if (GameManager.gameManager.starting || ((GameManager.gameManager.roundEnded && GameManager.gameManager.gameMode == GameManager.GameMode.Match) || !GameManager.gameManager.challengeManager.currentChallenge.canRestart)) {
				menuNames[1].locked = true;
				menuLinks[1].GetComponent<tk2dTextMesh>().color = lockedColor;
			}
		}
		else {
			menuLinks[1].GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetMenuName("Restart Match");
		}

		// Commit rebuilds the tk2d text mesh so the new label shows.
		menuLinks[1].GetComponent<tk2dTextMesh>().Commit();

		// Scroll tweens left from the last visit are cancelled and entries at a negative x are
		// snapped straight back to 0.
		for (int i = 0; i < menuLinks.Count; i++) {
			LeanTween.cancel(menuLinks[i].gameObject);
			if (menuLinks[i].transform.localPosition.x < 0.1f)
				menuLinks[i].transform.localPosition = new Vector3(0, menuLinks[i].transform.localPosition.y, menuLinks[i].transform.localPosition.z);
		}

		// Time is frozen only after the menu has been built.
		PauseGame(true);
		MenuManager.menuManager.s_Pause.PlaySound();
	}

	public override void PressBack (int controller) {
		// Back from any other controller is ignored.
		if (controller == 0) {
			PauseGame(false);
		}
	}

	public override void PressLink (int controller) {
		int index = menuLinks.IndexOf(activeLink);

		if (index == 0) {
			PauseGame(false);
		}
		else if (index == 1) {
			// Popup text and icon follow what entry 1 offers: icon 2 for a challenge restart, 0
			// for a match restart, 3 when a cutscene is playing.
			string buttonText = LanguageManager.languageManager.GetMenuName(GameManager.gameManager.challengeManager.IsChallengeInProgress() ? "Restart Challenge" : "Restart Match") + "?";

			int popupIconIndex = GameManager.gameManager.challengeManager.IsChallengeInProgress() ? 2 : 0;

			if (GameManager.gameManager.dialogManager.dialogActive && GameManager.gameManager.dialogManager.dialogType == DialogManager.DialogType.Cutscene) {
				buttonText = LanguageManager.languageManager.GetMenuName("Skip Cutscene") + "?";
				popupIconIndex = 3;
			}

			(popUpMenu as Menu2DAreYouSure).SetPopupText(buttonText, popupIconIndex);

			MenuManager.menuManager.SetPopUpMenu(popUpMenu, true, false);
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);

			MenuManager.menuManager.s_Confirm.PlaySound();

		}
		else if (index == 2) {
			(popUpMenu as Menu2DAreYouSure).SetPopupText(LanguageManager.languageManager.GetMenuName("Go to Main Menu") + "?", 1);
			
			// Runs when the popup is opened, before its answer is known.
			if (unlockNextLevel > 0 && unlockNextLevel < 12) {
				MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[unlockNextLevel] = false;
			}

			MenuManager.menuManager.SetPopUpMenu(popUpMenu, true, false);
			MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
			MenuManager.menuManager.s_Confirm.PlaySound();
		}
	}

	/// <summary>
	/// Applies or lifts the pause across blur, level music, dialog audio, time scale and sound
	/// effects. Lifting also closes the menu manager, resets the text cameras and deactivates this
	/// object, which stops the flower coroutine too.
	/// </summary>
	public void PauseGame (bool active) {

		CameraScript.cameraScript.blurEffect.SetActive(active);
		
		if (GameManager.gameManager.musicManager) {
			GameManager.gameManager.musicManager.PauseLevelMusic(active);
		}

		if (DialogManager.dialogManager) {
			for (int i = 0; i < DialogManager.dialogManager.dialogAudioSources.Count; i++) {
				if (active)
					DialogManager.dialogManager.dialogAudioSources[i].Pause();
				else
					DialogManager.dialogManager.dialogAudioSources[i].UnPause();
			}
		}

		if (active) {
			pauseEnabled = true;
			// Recorded with unscaled time because scaled time stops advancing once timeScale is 0.
			pauseTime = Time.unscaledTime;

			Time.timeScale = 0;
			SoundScript.PauseSounds(true);
		}
		else {
			pauseEnabled = false;
			Time.timeScale = 1;
			SoundScript.PauseSounds(false);
			MenuManager.menuManager.SetMenuManager(false, false, false, false);
			textCamera.localPosition = new Vector3(0f, 0f, 0f);
			text3dCamera.localPosition = new Vector3(0f, 0f, 0f);
			// Must stay last: deactivating the object stops its coroutines and its Update.
			gameObject.SetActive(false);
		}
	}

	private void Update () {
		if (pauseEnabled) {
			// Reapplies the freeze each frame, so a timeScale change made elsewhere during the
			// pause does not hold.
			if (Time.unscaledTime >= pauseTime) {
				Time.timeScale = 0;
			}

			// Player one's Start resumes only when no transaction is running, more than 0.3 s of
			// real time has passed since pauseStartTime, and the start button was released first;
			// real time is used because scaled time is stopped.
			if (!GameManager.gameManager.transactionManager.isTransactionInProgress() && Time.realtimeSinceStartup > MenuManager.menuManager.pauseStartTime + 0.3f && GameManager.gameManager.playerOneStartRelease && Controls.GetStart(1)) {
				GameManager.gameManager.PlayerOnePressStart();
				// The stamp is refreshed so a press within the next 0.3 s is not taken as another
				// one by this check.
				MenuManager.menuManager.pauseStartTime = Time.realtimeSinceStartup;
				PauseGame(false);
				MenuManager.menuManager.SetAllLastPress();
			}
		}
	}

}
