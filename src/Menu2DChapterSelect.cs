/*
 * Runs the chapter-select menu: it builds one menu link and one ChapterLink per story, and fills
 * their locked state and three stars from the current save slot. Selecting a chapter updates a
 * detail panel with stars, challenge texts and animated pictures, scrolls the list, moves the
 * world-map camera and switches music. Call order matters: InstantiateMenu creates links and
 * complete markers, ActivateMenu refreshes progression before ResetChapterSelect, and navigation
 * goes through ChangeActiveChapter. The shared `waiting` flag blocks input while ForceWait plays
 * an unlock animation, and mouse input is split between the list rectangle and two scroll arrows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu2DChapterSelect : Menu2D {

	public GameObject chapterCompletePrefab;


	public tk2dSprite star1Detail;
	public tk2dSprite star2Detail;
	public tk2dSprite star3Detail;
	public tk2dTextMesh star1Text;
	public tk2dTextMesh star2Text;
	public tk2dTextMesh star3Text;
	public tk2dTextMesh star1TextH;
	public tk2dTextMesh star2TextH;
	public tk2dTextMesh star3TextH;
	public tk2dTextMesh chapterDescription;
	public SpriteRenderer detailPic1;
	public SpriteRenderer detailPic2;
	public SpriteRenderer detailPic3;
	/// <summary>
	/// Seconds; used both as each picture's drift duration and to time the waits between picture
	/// swaps in MoveDetailPics.
	/// </summary>
	private float pictureMoveTime = 9;
	
	/// <summary>
	/// Uniform scale given to a star sprite whose achievement is not earned; starSizeUnlocked is
	/// used for earned ones.
	/// </summary>
	public float starSizeLocked;
	public float starSizeUnlocked;

	/// <summary>
	/// Only applies to progression slot 0, where SetTheCurrentProgression unlocks every chapter and
	/// marks it played.
	/// </summary>
	public bool unlockAll = true;
	/// <summary>
	/// Forces every chapter after the fifth (index above 4) locked; applied after unlockAll, so it
	/// overrides it.
	/// </summary>
	public bool lockForBuild = true;

	/// <summary>
	/// Passed to GameManager.StartStory when a chapter is launched from the detail box.
	/// </summary>
	public bool startAsCoop = true;
	public int coopIndex = 1;

	/// <summary>
	/// Index of the chapter ChangeActiveChapter last handled; a repeat of the same index skips the
	/// label scroll, list scroll and camera move.
	/// </summary>
	private int lastActive;
	
	/// <summary>
	/// Cached per-chapter state; `level` is the story's menuLevelCamera, used for the world-map
	/// camera and dialog music. `lastActive` records whether the chapter's complete marker was
	/// shown in the previous HideChapterComplete pass.
	/// </summary>
	[System.Serializable]
	public class ChapterLink{
		public int level;
		public bool star1;
		public bool star2;
		public bool star3;
		public bool lastActive;
		
		/// <summary>
		/// True only when all three stars are earned; HideChapterComplete shows the complete marker
		/// only for such chapters.
		/// </summary>
		public bool isComplete(){
			if(star1 && star2 && star3){
				return true;
			}
			return false;
		}
	}
	
	public List<ChapterLink> chapterLinks = new List<ChapterLink>();
	
	//VERTICAL MOVE

	private float menuLinksAnchorY = 11.9f;
	
	
	public GameObject detailBox;
	
	/// <summary>
	/// -1 makes ActivateMenu reset to chapter 0; any other value is the chapter to open on. It is
	/// set back to -1 after each activation.
	/// </summary>
	public int forceResetTo = -1;
	
	
	/// <summary>
	/// Number of rows the list is scrolled, kept in 0..5; the anchor sits at 11.9 +
	/// currentScrollPos * menuLinkDistance, and UpdateMouse offsets the pointer by the same amount.
	/// </summary>
	public int currentScrollPos = 0;

	/// <summary>
	/// Screen-space rectangle over the link list, built by CalculateUniqueMouseRect from
	/// mouseRectTransform.
	/// </summary>
	public Rect mouseRect;
	public Transform mouseRectTransform;
	
	/// <summary>
	/// The two scroll arrows. Child 0 carries the ArrowNextButton hover visuals, and child 1
	/// defines the clickable area. Index 0 scrolls up and index 1 scrolls down.
	/// </summary>
	public List<GameObject> mouseChangeScroll = new List<GameObject>();
	
	/// <summary>
	/// Screen rectangles for the arrows, in the same order as mouseChangeScroll.
	/// </summary>
	public List<Rect> buttonRect = new List<Rect>();

	/// <summary>
	/// True from ForceWait until DisableWait finishes; PressLink, PressBack and both active-link
	/// changes return early while it is set.
	/// </summary>
	private bool waiting = false;
	
	/// <summary>
	/// Fills menuNames and chapterLinks first, one entry per story in the same order, so index i in
	/// either list and in menuLinks refers to story i. Labels start as "???" and get real names in
	/// SetTheCurrentProgression. menuLinks is read only after the base call.
	/// </summary>
	public override void InstantiateMenu() {
		
		menuNames = new List<MenuObj.MenuLink>();
		
		chapterLinks = new List<ChapterLink>();
		
		for(int i = 0; i < GameManager.gameManager.storyManager.stories.Count; i++){
			MenuObj.MenuLink newMenuLink = new MenuObj.MenuLink();
			menuNames.Add(newMenuLink);
			newMenuLink.name = "???";
			
			ChapterLink newLink = new ChapterLink();
			newLink.level =  GameManager.gameManager.storyManager.stories[i].menuLevelCamera;
			chapterLinks.Add(newLink);
		}
		
		base.InstantiateMenu();
		
		for(int i = 0; i < menuLinks.Count; i++){
			CreateChapterComplete(menuLinks[i]);
		}
		
		// Stars are still all false here, so no chapter counts as complete and this hides every
		// marker CreateChapterComplete just activated.
		HideChapterComplete(0);
		
		
		if(MenuManager.menuManager.allowMouseControl){
			CalculateMouseRect();
		}
	}
	
	public override void CalculateMouseRect(){
		base.CalculateMouseRect();
		
		CalculateUniqueMouseRect();
	}
	
	/// <summary>
	/// Converts a world-space scale into pixels (localScale * mouseScale * mouseRatio) and centres
	/// it on the foreground camera's projection. For example, a scale x of 4 with mouseScale 10 and
	/// ratio 1 gives 40 px, so x = centre - 20. It needs at least two arrow entries, each with a
	/// child at index 1.
	/// </summary>
	private void CalculateUniqueMouseRect(){
		if(MenuManager.menuManager.allowMouseControl){
			
			buttonRect = new List<Rect>();
			for(int i = 0; i < 2; i++){
				mouseChangeScroll[i].SetActive(true);
				Rect newButtonRect = new Rect();
				newButtonRect.width = mouseChangeScroll[i].transform.GetChild(1).localScale.x * MenuManager.mouseScale * MenuManager.mouseRatio;
				newButtonRect.height = mouseChangeScroll[i].transform.GetChild(1).localScale.y * MenuManager.mouseScale * MenuManager.mouseRatio;
				Vector3 centerP = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(mouseChangeScroll[i].transform.GetChild(1).position);
				newButtonRect.x = centerP.x - newButtonRect.width / 2;
				newButtonRect.y = centerP.y - newButtonRect.height / 2;
				buttonRect.Add(newButtonRect);
			}
			
			
			mouseRect = new Rect();
			mouseRect.width = mouseRectTransform.localScale.x * MenuManager.mouseScale * MenuManager.mouseRatio;
			mouseRect.height = mouseRectTransform.localScale.y * MenuManager.mouseScale * MenuManager.mouseRatio;
			Vector3 centerPoint = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(mouseRectTransform.position);
			mouseRect.x = centerPoint.x - mouseRect.width / 2;
			mouseRect.y = centerPoint.y - mouseRect.height / 2;
		}
	}
	
	/// <summary>
	/// Grows the slot's parallel locked and played lists to one entry per chapter, adding one entry
	/// each time index i is missing. Only a newly added first chapter is unlocked. It then applies
	/// the unlockAll and lockForBuild overrides, writes each label and refreshes its stars.
	/// </summary>
	private void SetTheCurrentProgression(){
		
		for(int i = 0; i < menuNames.Count; i++){
			if(i > MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked.Count - 1){
				AddChapterToLevelProgression();
				
				if(i == 0){
					MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[i] = false;
					
				}
			}
			
			if(unlockAll && GameManager.gameManager.currentGameProgression == 0){
				MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[i] = false;
				MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].played[i] = true;
			}
			
			if(lockForBuild && i > 4){
				MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[i] = true;
			}
			
			// Label is the 1-based number plus either "???" or the first item of the chapter's
			// challenge list; an unlocked index 2 becomes "3 " followed by that item.
			string newName = (i + 1).ToString() + (MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[i] ? " ???" : " " + LanguageManager.languageManager.GetChallengeList(i)[0]);
			
			menuNames[i].name = newName;
			menuLinks[i].GetComponent<tk2dTextMesh>().text = newName;
			
			menuLinks[i].GetComponent<tk2dTextMesh>().scale = Vector3.one * 1.6f;
			menuLinks[i].GetComponent<tk2dTextMesh>().LineSpacing = -0.02f;
			menuLinks[i].GetComponent<tk2dTextMesh>().Commit();

			SetChapterLinkStars(i);
		}
	}
	
	/// <summary>
	/// Entry point for revealing the chapter after unlockNext; the background mask and `waiting`
	/// stay in place until DisableWait finishes.
	/// </summary>
	public void ForceWait(int unlockNext){
		MenuManager.menuManager.SetBackgroundMask(true, true);
		
		waiting = true;
		
		StartCoroutine(DisableWait(unlockNext));
	}
	
	/// <summary>
	/// After 0.5 s, unlocks chapter unlockNext + 1 if it is still locked. The label grows to 1.15,
	/// is rewritten at its peak 0.2 s later, and shrinks back. The highlight is then moved and the
	/// detail refreshed, and after a further 0.5 s the camera depth is restored, input is released
	/// and the progression is saved.
	/// </summary>
	IEnumerator DisableWait(int unlockNext){
		
		yield return new WaitForSeconds(0.5f);
		
		// Only indices below 12 are unlocked; unlockNext 11 or more skips straight to the
		// highlight reset.
		if(unlockNext + 1 < 12){
			
			if(MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[unlockNext + 1]){
				int unlockTo = unlockNext + 1;
				
				MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[unlockNext + 1] = false;
				
				LeanTween.scale(menuLinks[unlockTo].gameObject, Vector3.one * 1.15f, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
				
				yield return new WaitForSeconds(0.2f);
				
				string storyName = (unlockTo + 1).ToString() + (MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[unlockTo] ? " ???" : " " + LanguageManager.languageManager.GetChallengeList(unlockTo)[0]);
				
				menuNames[unlockTo].name = storyName;
				menuNames[unlockTo].locked = false;
				menuLinks[unlockTo].GetComponent<tk2dTextMesh>().text = storyName;
				menuLinks[unlockTo].GetComponent<tk2dTextMesh>().LineSpacing = -0.02f;
				menuLinks[unlockTo].GetComponent<tk2dTextMesh>().Commit();
				
				LeanTween.scale(menuLinks[unlockTo].gameObject, Vector3.one, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
				
				yield return new WaitForSeconds(0.4f);
			}else{
				// Chapter was already unlocked, so there is only a short pause instead of the pop
				// animation.
				yield return new WaitForSeconds(0.25f);
			}
		}
		
		
		
		
		
		// Calls the base method directly because this class's ChangeActiveLink override returns at
		// once while `waiting` is true.
		base.ChangeActiveLink(new Vector2(0, 1), 0);
		
		ChangeActiveChapter();
		
		yield return new WaitForSeconds(0.5f);
		GameManager.gameManager.transactionManager.MoveCameraDepth(false);
		
		waiting = false;
		
		MenuManager.menuManager.SaveGameProgression();
	}
	
	/// <summary>
	/// Hides the markers of the first 11 chapters and clears their flags, moves the highlight to
	/// resetTo and snaps the world camera and level graphics there. It then recomputes the list
	/// anchor without tweening.
	/// </summary>
	public void ResetChapterSelect(int resetTo = 0){
		
		for(int i = 0; i < 11; i++){
			chapterCompompleteList[i].SetActive(false);
			chapterLinks[i].lastActive = false;
		}
		
		SetActiveLink(activeLink, false, true);
		
		
		activeLink = menuLinks[resetTo];
		lastActive = resetTo;
		SetActiveLink(activeLink, true, true);
		
		
		int activeInt = resetTo;
		
		HideChapterComplete(GetNewScroll(resetTo));
		
		GameManager.gameManager.worldMap.MoveCameraTo(chapterLinks[activeInt].level, activeInt, true);
			
		GameManager.gameManager.worldMap.ChangeLevelGraphics(activeInt, true);
		
		menuLinksAnchorY = 11.9f;
		
		// Adds one row for each index up to resetTo that lies strictly between 3 and Count - 3.
		// With 12 links and resetTo 6, indices 4, 5 and 6 add three rows, matching GetNewScroll(6)
		// = 3.
		for(int i = 0; i <= activeInt; i++){
			if(i > 3 && i < menuLinks.Count - 3){
				menuLinksAnchorY += 1 * menuLinkDistance;
			}
		}
		
		menuLinksAnchor.localPosition = new Vector3(menuLinksAnchor.localPosition.x, menuLinksAnchorY, menuLinksAnchor.localPosition.z);
		
	}
	
	/// <summary>
	/// Endless slideshow in which each picture drifts linearly for pictureMoveTime, and the one
	/// before it fades out over 0.5 s once the next starts moving. Order: pic1 runs, then pic2
	/// moves and pic1 fades, then pic3 moves and pic2 fades, then pic1 restarts at alpha 0 and
	/// fades in. The fades advance with Time.deltaTime while the tweens ignore time scale. The
	/// coroutine only ends through StopCoroutine("MoveDetailPics").
	/// </summary>
	IEnumerator MoveDetailPics(){
		LeanTween.cancel(detailPic1.gameObject);
		LeanTween.cancel(detailPic2.gameObject);
		LeanTween.cancel(detailPic3.gameObject);
		
		detailPic1.transform.localPosition = new Vector3(2.26f, 8.48f, 105.2f);
		detailPic1.color = Color.white;
		LeanTween.moveLocal(detailPic1.gameObject, new Vector3(-2.04f, 7.48f, 105.2f), pictureMoveTime).setIgnoreTimeScale(true).setEase(LeanTweenType.linear);
		
		
		while(true){
			detailPic2.transform.localPosition = new Vector3(-1.54f, 8.14f, 105.5f);
			detailPic2.color = Color.white;
			
			
			yield return new WaitForSeconds(pictureMoveTime - 0.5f);
			
			LeanTween.moveLocal(detailPic2.gameObject, new Vector3(1.23f, 3.93f, 105.5f), pictureMoveTime).setIgnoreTimeScale(true).setEase(LeanTweenType.linear);
			
			Color fadeColor = Color.white;
			float alpha = 1;
			for (float t = 0f; t < 0.5f; t += Time.deltaTime) {
				alpha = 1f - (t/0.5f);
				fadeColor.a = alpha;
				detailPic1.color = fadeColor;
				yield return 0;
			}
			
			fadeColor.a = 0;
			detailPic1.color = fadeColor;
			yield return new WaitForSeconds(pictureMoveTime - 1);
			detailPic3.transform.localPosition = new Vector3(-0f, 9.51f, 105.7f);
			detailPic3.color = Color.white;
			
			LeanTween.moveLocal(detailPic3.gameObject, new Vector3(-0f, 5.82f, 105.7f), pictureMoveTime).setIgnoreTimeScale(true).setEase(LeanTweenType.linear);
			
			for (float t = 0f; t < 0.5f; t += Time.deltaTime) {
				alpha = 1f - (t/0.5f);
				fadeColor.a = alpha;
				detailPic2.color = fadeColor;
				yield return 0;
			}
			
			fadeColor.a = 0;
			detailPic2.color = fadeColor;
			yield return new WaitForSeconds(pictureMoveTime - 1);
			detailPic1.transform.localPosition = new Vector3(2.26f, 8.48f, 105.2f);
			fadeColor.a = 0;
			detailPic1.color = fadeColor;
			
			LeanTween.moveLocal(detailPic1.gameObject, new Vector3(-2.04f, 7.48f, 105.2f), pictureMoveTime).setIgnoreTimeScale(true).setEase(LeanTweenType.linear);
			
			for (float t = 0f; t < 0.5f; t += Time.deltaTime) {
				alpha = t/0.5f;
				fadeColor.a = alpha;
				detailPic1.color = fadeColor;
				yield return 0;
			}
			
			fadeColor.a = 1;
			detailPic1.color = fadeColor;
		}
	}
	
	/// <summary>
	/// Appends a matching locked/played pair so both lists stay the same length.
	/// </summary>
	private void AddChapterToLevelProgression(){
		MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked.Add(true);
		MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].played.Add(false);
	}
	
	/// <summary>
	/// Copies the slot's locked flag into the menu entry. A locked chapter gets no stars. An
	/// unlocked one reads achievements i*3, i*3+1 and i*3+2, so chapter 2 uses 6, 7 and 8. Index 11
	/// is left with whatever star values it already had.
	/// </summary>
	private void SetChapterLinkStars(int i){
		menuNames[i].locked = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].locked[i];
		
		if(menuNames[i].locked){
			chapterLinks[i].star1 = false;
			chapterLinks[i].star2 = false;
			chapterLinks[i].star3 = false;
		}else{
			if(i != 11){
				chapterLinks[i].star1 = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(i * 3 + 0);
				chapterLinks[i].star2 = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(i * 3 + 1);
				chapterLinks[i].star3 = MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(i * 3 + 2);
			}
		}
	}
	
	private void UpdateChapterLinks(){
		for(int i = 0; i < chapterLinks.Count; i++){
			SetChapterLinkStars(i);
		}
	}
	
	/// <summary>
	/// One complete marker per menu link, in the same index order as menuLinks and chapterLinks.
	/// </summary>
	public List<GameObject> chapterCompompleteList = new List<GameObject>();
	
	/// <summary>
	/// Parents the marker to the label only long enough to place it at a label-relative offset. It
	/// is then reparented to the label's parent, which keeps its world position while stopping it
	/// from following the label's sideways marquee tween.
	/// </summary>
	public void CreateChapterComplete(GameObject textObj){
		GameObject chapterCompleteObj = Instantiate(chapterCompletePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		chapterCompleteObj.transform.parent = textObj.transform;
		chapterCompleteObj.transform.localPosition = new Vector3(20.6f, 1, -97f);
		chapterCompleteObj.transform.parent = textObj.transform.parent;
		
		chapterCompompleteList.Add(chapterCompleteObj);
		
		chapterCompleteObj.SetActive(true);
	}

	/// <summary>
	/// The order matters: progression and stars must be current before ResetChapterSelect, because
	/// its HideChapterComplete call reads isComplete. The detail texts, pictures, camera and music
	/// are then set for whichever link ResetChapterSelect made active.
	/// </summary>
	public override void ActivateMenu(){
		base.ActivateMenu();
		
		
		CameraScript.cameraScript.gameObject.SetActive(false);
		
		GameManager.gameManager.SetShadowDistance(true);
		
		for(int i = 0; i < menuLinks.Count; i++){
			LeanTween.cancel(menuLinks[i].gameObject);
			// A label with x below 0.1, such as one left shifted by the marquee tween, is snapped
			// back to 0 once its tween is cancelled.
			if(menuLinks[i].transform.localPosition.x < 0.1f){
				menuLinks[i].transform.localPosition = new Vector3(0, menuLinks[i].transform.localPosition.y, menuLinks[i].transform.localPosition.z);
			}
		}
		
		SetTheCurrentProgression();
		
		MenuManager.menuManager.SetWorldCameraAfter(true, 0);
		
		MenuManager.menuManager.SetBackgroundMask(true, false);
		
		GameManager.gameManager.dialogManager.SetShadows(true);
		
		detailBox.SetActive(false);
		
		
		UpdateChapterLinks();
		
		if(forceResetTo == -1){
			ResetChapterSelect();
		}else{
			ResetChapterSelect(forceResetTo);
		}
		
		forceResetTo = -1;
		
		int activeInt = menuLinks.IndexOf(activeLink);
		SetStar(star1Detail, chapterLinks[activeInt].star1, star1Text);
		SetStar(star2Detail, chapterLinks[activeInt].star2, star2Text);
		SetStar(star3Detail, chapterLinks[activeInt].star3, star3Text);
		
		star1Text.text = LanguageManager.languageManager.GetChallengeList(activeInt)[1];
		star2Text.text = LanguageManager.languageManager.GetChallengeList(activeInt)[2];
		star3Text.text = LanguageManager.languageManager.GetChallengeList(activeInt)[3];
		
		star1TextH.text = LanguageManager.languageManager.GetChallengeList(activeInt)[4];
		star2TextH.text = LanguageManager.languageManager.GetChallengeList(activeInt)[5];
		star3TextH.text = LanguageManager.languageManager.GetChallengeList(activeInt)[6];
		
		
		// Any non-empty image list is read at indices 0 to 2, so a story with images needs at
		// least three.
		if(GameManager.gameManager.storyManager.stories[activeInt].storyImages.Count > 0){
			detailPic1.sprite = GameManager.gameManager.storyManager.stories[activeInt].storyImages[0];
			detailPic2.sprite = GameManager.gameManager.storyManager.stories[activeInt].storyImages[1];
			detailPic3.sprite = GameManager.gameManager.storyManager.stories[activeInt].storyImages[2];
		}
		
		chapterDescription.text = LanguageManager.languageManager.GetChallengeList(activeInt)[7];
		
		GameManager.gameManager.worldMap.SetToLevelCamera(chapterLinks[activeInt].level);
		if(GameManager.gameManager.musicManager){
			GameManager.gameManager.musicManager.MenuMusicFadeTo(0, 0, 0.75f);
			GameManager.gameManager.musicManager.PlayDialogMusic(chapterLinks[activeInt].level, 0);
		}
	}
	
	public override void DeactivateMenu(){
		GameManager.gameManager.SetShadowDistance(false);
		
		
		
		
		base.DeactivateMenu();
	}
	
	/// <summary>
	/// For index 11 it shrinks all stars and texts away. Otherwise it alternates between showing
	/// the star sprites, sized by earned state, and showing the challenge texts. Trace: stars
	/// appear and stay 1 s (first is 0), texts stay 4 s, then stars stay 2 s, and so on. It runs
	/// until stopped by name.
	/// </summary>
	IEnumerator ChangeBetweenFlowerAndText(){
		bool set = true;
		float first = 0;
		int activeInt = menuLinks.IndexOf(activeLink);
		
		LeanTween.cancel(star1Detail.gameObject);
		LeanTween.cancel(star2Detail.gameObject);
		LeanTween.cancel(star3Detail.gameObject);
		
		LeanTween.cancel(star1Text.gameObject);
		LeanTween.cancel(star2Text.gameObject);
		LeanTween.cancel(star3Text.gameObject);
		
		if(activeInt == 11){
			LeanTween.scale(star1Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star2Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star3Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star1Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star2Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			LeanTween.scale(star3Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
			yield return 0;
		}else{
			while(true){
				if(set){
					LeanTween.scale(star1Detail.gameObject, Vector3.one * (chapterLinks[activeInt].star1 ? starSizeUnlocked : starSizeLocked), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Detail.gameObject, Vector3.one * (chapterLinks[activeInt].star2 ? starSizeUnlocked : starSizeLocked), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Detail.gameObject, Vector3.one * (chapterLinks[activeInt].star3 ? starSizeUnlocked : starSizeLocked), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star1Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Text.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
				}else{
					LeanTween.scale(star1Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Detail.gameObject, Vector3.zero, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star1Text.gameObject, Vector3.one, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star2Text.gameObject, Vector3.one, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
					LeanTween.scale(star3Text.gameObject, Vector3.one, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutExpo);
				}
				
				set = !set;
				yield return new WaitForSeconds(set ? 4f : 1f + first);
				first = 1;
			}
		}
	}

	public override void SetMenuButtons(){
		base.SetMenuButtons();
		
		// Six button slots: "Back" first, "Select" last, the four between left empty.
		MenuManager.menuManager.SetMenuButtonsList(new List<string>(){"Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select"});
		
		MenuManager.menuManager.UpdateMenuButtons(false);
	}
	
	/// <summary>
	/// While the pointer is over an arrow, a press scrolls instead of selecting: arrow 0 calls
	/// MouseScroll(1), which moves up a row, and arrow 1 moves down. For controller 0, the first
	/// press opens the detail box and a second press marks the chapter played and starts its story.
	/// </summary>
	public override void PressLink(int controller){
		if(waiting){
			return;
		}
		if(MenuManager.menuManager.allowMouseControl){
			if(mouseIndex != -1){
				if(mouseIndex == 0){
					MouseScroll(1);
				}else{
					MouseScroll(-1);
				}
				
				
				return;
			}
		}
		MenuManager.menuManager.s_Confirm2.PlaySound();
		
		MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
		
		
		if(controller == 0){
			if(detailBox.activeInHierarchy){
				int activeInt = menuLinks.IndexOf(activeLink);
				MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].played[activeInt] = true;
				
				GameManager.gameManager.StartStory(activeInt, startAsCoop, false);
				
				GameManager.gameManager.SetShadowDistance(false);
			}else{
				SetDetailBox(true);
			}
		}
	}
	
	/// <summary>
	/// Opening snaps stars and texts to the same state the flower coroutine's first step tweens to,
	/// restarts that coroutine and the slideshow, and pops the box from 0.9 to 1 in 0.1 s. Closing
	/// stops the slideshow, shrinks the box and deactivates it once the 0.1 s tween ends.
	/// </summary>
	private void SetDetailBox(bool set){
		LeanTween.cancel(detailBox);
		
		if(set){
			int activeInt = menuLinks.IndexOf(activeLink);
			star1Detail.transform.localScale = Vector3.one * (chapterLinks[activeInt].star1 ? starSizeUnlocked : starSizeLocked);
			star2Detail.transform.localScale = Vector3.one * (chapterLinks[activeInt].star2 ? starSizeUnlocked : starSizeLocked);
			star3Detail.transform.localScale = Vector3.one * (chapterLinks[activeInt].star3 ? starSizeUnlocked : starSizeLocked);
			star1Text.transform.localScale = Vector3.zero;
			star2Text.transform.localScale = Vector3.zero;
			star3Text.transform.localScale = Vector3.zero;
			StopCoroutine("ChangeBetweenFlowerAndText");
			StartCoroutine("ChangeBetweenFlowerAndText");
			StartCoroutine("MoveDetailPics");
			
			detailBox.SetActive(true);
			MenuManager.menuManager.SetBlurOffAfter(set, 0);
			
			detailBox.transform.localScale = new Vector3(0.9f, 0.9f, 1);
			LeanTween.scale(detailBox, Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
		}else{
			StopCoroutine("MoveDetailPics");
			detailBox.transform.localScale = Vector3.one;
			LeanTween.scale(detailBox, new Vector3(0.9f, 0.9f, 1), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
			StartCoroutine(DisableObjAfter(detailBox));
			MenuManager.menuManager.SetBlurOffAfter(set, 0.1f);
		}
	}
	
	/// <summary>
	/// Waits 0.1 s, the length of the closing scale tween, before deactivating the object.
	/// </summary>
	IEnumerator DisableObjAfter(GameObject obj){
		yield return new WaitForSeconds(0.1f);
		
		obj.SetActive(false);
	}
	
	/// <summary>
	/// If the detail box is open, Back only closes it; otherwise it restores the mask, shadows,
	/// world camera after 0.2 s and menu music before the base class handles leaving.
	/// </summary>
	public override void PressBack(int controller){
		if(waiting){
			return;
		}
		if(detailBox.activeInHierarchy){
			SetDetailBox(false);
			MenuManager.menuManager.s_Back.PlaySound();
		}else{
			MenuManager.menuManager.SetBackgroundMask(false, false);
			GameManager.gameManager.dialogManager.SetShadows(false);
			
			MenuManager.menuManager.SetWorldCameraAfter(false, 0.2f);
			
			if(GameManager.gameManager.musicManager){
				GameManager.gameManager.musicManager.StopAllFade();
				GameManager.gameManager.musicManager.DialogMusicFadeOut();
				GameManager.gameManager.musicManager.PlayMenuMusic();
			}
			
			base.PressBack(controller);
		}
	}
	public override void SetActiveLink(GameObject link, bool active, bool snap){
		base.SetActiveLink(link, active, snap);
	}

	public override void ChangeActiveLink(Vector2 dirVector, int controller){
		if(waiting){
			return;
		}
		base.ChangeActiveLink(dirVector, controller);
		
		ChangeActiveChapter();
	}
	
	/// <summary>
	/// Hover selection is ignored while the pointer is on an arrow, and it passes false so hovering
	/// never scrolls the list.
	/// </summary>
	public override void MouseChangeActiveLink(Vector2 indexVector, int controller){
		if(waiting){
			return;
		}
		if(mouseIndex == -1){
			base.MouseChangeActiveLink(indexVector, controller);
			
			ChangeActiveChapter(false);
		}
	}

	/// <summary>
	/// Maps a chapter index to the scroll row that keeps it in view: 0–3 give 0, 4 through 7 give 1
	/// through 4, and 8–11 give 5, the same maximum MouseScroll clamps to.
	/// </summary>
	private int GetNewScroll(int checkInt){
		switch(checkInt){
			case 4:
				return 1;
			case 5:
				return 2;
			case 6:
				return 3;
			case 7:
				return 4;
			case 8:
			case 9:
			case 10:
			case 11:
				return 5;
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// In a non-coop slot whose singlePlayerUniqueAchievements entry at activeInt*3 + star is not
	/// -1, the text and hint come from items 0 and 1 of that single-player challenge. Otherwise
	/// they are items 1+star and 4+star of the chapter list. Chapter 2, star 1 looks up entry 7 or
	/// falls back to items 2 and 5.
	/// </summary>
	private void SetChallengeText(int activeInt, int star, tk2dTextMesh text, tk2dTextMesh textH){
		if(!MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].coop && LanguageManager.languageManager.singlePlayerUniqueAchievements[activeInt * 3 + star] != -1){
			var challenge = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[activeInt * 3 + star]];
			text.text = challenge[0];
			textH.text = challenge[1];
		}else{
			text.text = LanguageManager.languageManager.GetChallengeList(activeInt)[1 + star];
			textH.text = LanguageManager.languageManager.GetChallengeList(activeInt)[4 + star];
		}
	}
	
	/// <summary>
	/// Refreshes stars, challenge texts, description and pictures on every call. If the index
	/// equals lastActive it stops there; otherwise it also runs the label marquee, list scroll,
	/// camera move and level graphics change, then records the index.
	/// </summary>
	private void ChangeActiveChapter(bool withScrool = true){
		int activeInt = menuLinks.IndexOf(activeLink);
		SetStar(star1Detail, chapterLinks[activeInt].star1, star1Text);
		SetStar(star2Detail, chapterLinks[activeInt].star2, star2Text);
		SetStar(star3Detail, chapterLinks[activeInt].star3, star3Text);
		
		if(activeInt != 11){
			SetChallengeText(activeInt, 0, star1Text, star1TextH);
			SetChallengeText(activeInt, 1, star2Text, star2TextH);
			SetChallengeText(activeInt, 2, star3Text, star3TextH);
		}else{
			star1Text.text = string.Empty;
			star1TextH.text = string.Empty;
			star2Text.text = string.Empty;
			star2TextH.text = string.Empty;
			star3Text.text = string.Empty;
			star3TextH.text = string.Empty;
		}
		
		chapterDescription.text = LanguageManager.languageManager.GetChallengeList(activeInt)[7];
		
		StopCoroutine("ChangeBetweenFlowerAndText");
		StartCoroutine("ChangeBetweenFlowerAndText");
		
		if(GameManager.gameManager.storyManager.stories[activeInt].storyImages.Count > 0){
			detailPic1.sprite = GameManager.gameManager.storyManager.stories[activeInt].storyImages[0];
			detailPic2.sprite = GameManager.gameManager.storyManager.stories[activeInt].storyImages[1];
			detailPic3.sprite = GameManager.gameManager.storyManager.stories[activeInt].storyImages[2];
		}
		
		if(activeInt == lastActive){
			return;
		}
		
		tk2dTextMesh activeText = menuLinks[activeInt].GetComponent<tk2dTextMesh>();
		// Overflow is the label's estimated width minus the highlight bar width. An overflow of 4
		// ping-pongs the label to x = -5 over Mathf.Clamp(2, 1.5, 3) = 2 s.
		float overflow = activeText.GetEstimatedMeshBoundsForString(activeText.text).extents.x * 2 - highLightBar.transform.localScale.x;
		if(overflow > 0){
			LeanTween.moveLocalX(menuLinks[activeInt].gameObject, -overflow - 1, Mathf.Clamp(overflow / 2, 1.5f, 3f)).setLoopPingPong();
		}
		
		for(int i = 0; i < menuLinks.Count; i++){
			if(i != activeInt){
				LeanTween.cancel(menuLinks[i].gameObject);
				if(menuLinks[i].transform.localPosition.x < 0.1f){
					LeanTween.moveLocalX(menuLinks[i].gameObject, 0, 0.2f).setEase(LeanTweenType.easeInOutQuad);
				}
			}
		}
		
		if(withScrool){
			ScrollTo(GetNewScroll(activeInt));
		}
		
		// Camera travel and a music change happen only when the new chapter has a different level.
		// The music coroutine is restarted by name, so only the latest choice plays once its 0.3 s
		// delay ends.
		if(chapterLinks[activeInt].level != chapterLinks[lastActive].level){
			GameManager.gameManager.worldMap.MoveCameraTo(chapterLinks[activeInt].level, activeInt, false);
			StopCoroutine("WaitToChangeMusic");
			StartCoroutine("WaitToChangeMusic", chapterLinks[activeInt].level);
		}else{
			GameManager.gameManager.worldMap.StartCameraPop();
		}
		
		GameManager.gameManager.worldMap.ChangeLevelGraphics(activeInt, false);
		
		lastActive = activeInt;
	}
	
	IEnumerator WaitToChangeMusic(int newMusic){
		yield return new WaitForSeconds(0.3f);
		
		if(GameManager.gameManager.musicManager){
			GameManager.gameManager.musicManager.PlayDialogMusic(newMusic, 0);
		}
	}
	
	/// <summary>
	/// Inside the list rectangle, the y offset caused by scrolling is subtracted so the base class
	/// hit-tests unscrolled positions. For example, a scroll of 2 with distance 1.5 and scale*ratio
	/// 40 subtracts 120. Outside it, it updates arrow hover and returns the arrow index, or -1.
	/// </summary>
	public override int UpdateMouse(Vector3 mouseInput){
		if(  mouseRect.Contains(mouseInput)){
			mouseInput.y -= currentScrollPos * menuLinkDistance * MenuManager.mouseScale * MenuManager.mouseRatio;
			mouseIndex = -1;
			return base.UpdateMouse(mouseInput);
		}else{
			int newIndex = -1;
			for(int i = 0; i < buttonRect.Count; i++){
				if(buttonRect[i].Contains(mouseInput)){
					mouseChangeScroll[i].transform.GetChild(0).GetComponent<ArrowNextButton>().SetHover();
					newIndex = i;
				}else{
					mouseChangeScroll[i].transform.GetChild(0).GetComponent<ArrowNextButton>().SetNormal();
				}
			}
			mouseIndex = newIndex;
			return mouseIndex;
		}
	}
	
	/// <summary>
	/// -1 when the pointer is over the list or over nothing; 0 or 1 when it is on that arrow.
	/// </summary>
	private int mouseIndex = -1;
	
	/// <summary>
	/// A negative dir moves one row further down the list and a positive dir one row up, clamped to
	/// rows 0..5.
	/// </summary>
	public override void MouseScroll(float dir){
		base.MouseScroll(dir);
		
		int newScroll = currentScrollPos + (dir < 0 ? 1 : -1);
		newScroll = Mathf.Clamp(newScroll, 0, 5);
		
		ScrollTo(newScroll);
	}
	
	/// <summary>
	/// Ignores a request for the current row; otherwise it updates the markers for the new window
	/// and tweens the anchor for 0.1 s.
	/// </summary>
	private void ScrollTo(int newScroll){
		if(currentScrollPos == newScroll){
			return;
		}
		currentScrollPos = newScroll;
		menuLinksAnchorY = 11.9f + currentScrollPos * menuLinkDistance;
		HideChapterComplete(currentScrollPos);
		LeanTween.cancel(menuLinksAnchor.gameObject);
		LeanTween.moveLocal(menuLinksAnchor.gameObject, new Vector3(menuLinksAnchor.localPosition.x, menuLinksAnchorY, menuLinksAnchor.localPosition.z), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
	}
	
	/// <summary>
	/// Shows complete markers only for complete chapters in the seven-link window starting at
	/// `active`; for active 2 that is indices 2 to 8. Markers that were not shown before pop in
	/// from 0.1 scale. The x scale is -1, so the marker is mirrored. Markers that leave the window
	/// shrink to 0.2 and disable after 0.15 s; the rest stay hidden. The lastActive flags are then
	/// updated for the next pass.
	/// </summary>
	private void HideChapterComplete(int active){
		for(int i= 0; i < menuLinks.Count; i++){
			LeanTween.cancel(chapterCompompleteList[i]);
			chapterCompompleteList[i].SetActive(false);
		}
		
		List<ChapterLink> tempNotDoneChapter = new List<ChapterLink>();
		for(int i = 0; i < chapterLinks.Count; i++){
			tempNotDoneChapter.Add(chapterLinks[i]);
		}
		
		
		
		for(int i = active; i < active + 7; i++){
			if(i > -1 && i < menuLinks.Count){
				if(chapterLinks[i].isComplete()){
					chapterCompompleteList[i].SetActive(true);
					chapterCompompleteList[i].transform.localScale = new Vector3(-1, 1, 1);
					if(!chapterLinks[i].lastActive){
						chapterCompompleteList[i].GetComponent<Menu3DPop>().StopCouroutines();
						chapterCompompleteList[i].transform.localScale = new Vector3(-0.1f, 0.1f, 1);
						LeanTween.scale(chapterCompompleteList[i], new Vector3(-1, 1, 1), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
					}
					
					chapterLinks[i].lastActive = true;
					tempNotDoneChapter.Remove(chapterLinks[i]);
				}
			}
		}
		
		
		for(int i = 0; i < tempNotDoneChapter.Count; i++){
			GameObject currentComplete = chapterCompompleteList[chapterLinks.IndexOf(tempNotDoneChapter[i])];
			
			if(tempNotDoneChapter[i].lastActive){
				
				currentComplete.SetActive(true);
				currentComplete.transform.localScale = new Vector3(-1, 1, 1);
				LeanTween.scale(currentComplete, new Vector3(-0.2f, 0.2f, 1), 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBounce);
				currentComplete.GetComponent<Menu3DPop>().StopCouroutines();
				currentComplete.GetComponent<Menu3DPop>().DisableAfter(0.15f);
			}else{
				currentComplete.SetActive(false);
			}
				
			tempNotDoneChapter[i].lastActive = false;
		}
	}
	
	/// <summary>
	/// Picks the earned or unearned star sprite and, when a text is given, colours it with the
	/// menu's highlight or normal colour.
	/// </summary>
	public void SetStar(tk2dSprite star, bool on, tk2dTextMesh textObj = null){
		LeanTween.cancel(star.gameObject);
		
		if(on){
			star.SetSprite("Marguerit_unlocked");
			
		}else{
			star.SetSprite("Marguerit_locked");
			
		}
		
		if(textObj){
			textObj.color = on ? MenuManager.menuManager.highlight2D : MenuManager.menuManager.normal2D;
		}
	}
}
