/*
 * Runs Dialoguer conversations in two modes: cutscenes, which spawn a scene object with characters
 * and take speaker colours and expressions from each text phase, and in-game lines shown with a
 * single face. The start methods set the mode, show this object, reset the skip meter, re-register
 * the Dialoguer handlers and start the dialogue. A text phase stores its data and launches
 * ChangeText or ChangeTextIngame, which slide the box in and style it, then run StringIn to type
 * the line. After a delay, StringIn continues the dialogue and shows the next line, or ends it.
 * EndDialog slides the box out, stops those coroutines and hides this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour
{
	/// <summary>
	/// Singleton assigned in Awake.
	/// </summary>
	public static DialogManager dialogManager;
	public DialogType dialogType;
	
	/// <summary>
	/// Local resting position of the box while shown; MoveDialogIn and MoveDialogOut tween between
	/// this and the same x and z at y 12.
	/// </summary>
	Vector3 dialogPos = new Vector3(0, 7.113815f, 8.805305f);
	
	public tk2dFont fontNormal;
	public tk2dFont fontDemon;
	public tk2dSlicedSprite dialogBG;
	public tk2dSlicedSprite dialogBGOutline;
	public Renderer dialogOverlay;	
	public Renderer dialogOverlay2;
	public tk2dTextMesh dialogText;
	public GameObject dialogObj;
    public GameObject spiralMask;
    public GameObject spiralText;
    public float spiralSize = 1f;
	public Transform dialogMask;
	/// <summary>
	/// Captured in Start; each new line puts the text back here before StringIn scrolls it up.
	/// </summary>
	Vector3 dialogTextStartPosition;
	
	
	
	public PlayerVisuals dialogFace;
	DialogObj dialogObjScript;
	GameObject dialogGameObject;
	public List<AudioSource> dialogAudioSources = new List<AudioSource>();
	
	public Transform crossfadeCamera;
	
	/// <summary>
	/// Latest Dialoguer text phase, written by onTextPhaseHandler and read by the display
	/// coroutines, StringIn and SetSpeak.
	/// </summary>
	DialoguerTextData currentDialouge;
	
	public float wait = 0.3f;
	
	/// <summary>
	/// Character index, team and expression for the in-game face, set by StartIngameDialog and used
	/// by ChangeTextIngame.
	/// </summary>
	int ingameDialogFace;
	int ingameDialogTeam;
	BaseAnimator.FacialExpressions ingameExpression;
	
	
	public float lastPress;
	int currentCameraPos;
   
	string showString;
	string totalString;
	
	public bool resetCharacters = true;
	
	/// <summary>
	/// Set by EndDialog and cleared by the start methods; once set, StringIn no longer starts the
	/// next cutscene line.
	/// </summary>
	bool dialogEnded;
	/// <summary>
	/// True between Dialoguer's wait start and wait complete events; StringIn does not start the
	/// next cutscene line while it is set.
	/// </summary>
	bool waiting;
	
	public bool dialogActive;
	
	public bool speakBasedOnAudio; 
	bool dialoguerInitialized;
	/// <summary>
	/// True once MoveDialogIn finishes and false after MoveDialogOut; text phases only launch a
	/// display coroutine while it is false, and StringIn only advances while it is true.
	/// </summary>
	bool dialogIn;
	
	public AudioSource audioSource;
	public AudioSource audioSourceMouth;
	public GameObject ligheSource;
	public Color lightColor = Color.white;
	
	public enum DialogType
	{
		Cutscene,
		InGame
	}
	
	void Awake()
	{
		dialogManager = this;
	}
	
	public bool HasDialogGameObject()
	{
		if(dialogGameObject)
		{
			return true;
		}
		
		return false;
	}
	
	void Start()
	{
		if(!dialoguerInitialized)
		{
			Dialoguer.Initialize();
			dialoguerInitialized = true;
		}
		
		// Gives this renderer its own material copy, so later colour writes change only this
		// overlay.
		dialogOverlay.material = new Material(dialogOverlay.material);
		dialogTextStartPosition = dialogText.transform.localPosition;
		
		// Reparents the light so it is not hidden along with this object when it is deactivated;
		// its visibility then depends on SetShadows alone.
		ligheSource.transform.parent = transform.parent;
		
        spiralText.GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.dialogSkip;
        spiralText.transform.GetChild(0).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.dialogSkip;

		// Labels longer than 9 characters shrink the skip label to 0.7, the target scale PopSkip
		// tweens to.
		if(LanguageManager.languageManager.l.dialogSkip.Length > 9)
		{
			spiralSize = 0.7f;
		}
			
		SetShadows(false);
		
		// The manager starts hidden; each start method reactivates it.
		gameObject.SetActive(false);
	}
	

	
	/// <summary>
	/// Seconds the skip button has been held in the current press.
	/// </summary>
	float skipTime;
	float skipWaitTime = 1.33f;
	/// <summary>
	/// Set by SkipStory and cleared by the start methods; while set, text phases, message events
	/// and onEnded are ignored, so a skip does not start a second EndDialog.
	/// </summary>
	bool hasSkipped;
	
	/// <summary>
	/// Does nothing unless a dialogue is active; sets hasSkipped before EndDialog so Dialoguer's
	/// own end event cannot trigger EndDialog again.
	/// </summary>
	public void SkipStory()
	{
		if(dialogActive)
		{
			hasSkipped = true;
			StartCoroutine(EndDialog());

			DialogCharacters.dialogCharacters.EndTalk();
		}
	}
	
	public void SetShadows(bool set)
	{
		RenderSettings.ambientLight = set ? lightColor : Color.white;
				
		ligheSource.SetActive(set);
	}
	

	/// <summary>
	/// The string overload does nothing while a transaction is in progress; the int overload has no
	/// such check.
	/// </summary>
	public void StartIngameDialog(string dialouge, int face, int team, int textIndex, BaseAnimator.FacialExpressions expression)
	{
		if(!GameManager.gameManager.transactionManager.isTransactionInProgress())
		{
			StartIngameDialog(Dialoguer.GetDialougeID(dialouge), face, team, textIndex, expression);
		}
	}
	
	public void StartIngameDialog(int dialouge, int face, int team, int textIndex, BaseAnimator.FacialExpressions expression)
	{
		dialogType = DialogType.InGame;
		
		
		ingameDialogFace = face;
		ingameDialogTeam = team;
		ingameExpression = expression;
		
		// The line index is handed to the dialogue through Dialoguer global float 1.
		Dialoguer.SetGlobalFloat(1, textIndex);
		
		// In-game boxes are drawn at two thirds of the cutscene size; the cutscene start restores
		// full scale.
		dialogObj.transform.localScale = Vector3.one * 0.66f;
		
		gameObject.SetActive(true);
		
		hasSkipped = false;
		skipTime = 0;
        spiralText.SetActive(false);
		// With the type already InGame, HandleSkip takes its reset branch: skipTime stays 0 and
		// the spiral mask goes back to z 1.9.
		HandleSkip();
		
		dialogEnded = false;
		dialogActive = true;
		
		// Clearing first keeps handlers from piling up across dialogues; otherwise each handler
		// would run once per earlier registration.
		Dialoguer.events.ClearAll();
		addDialoguerEvents();
		Dialoguer.StartDialogue(dialouge);
	}

	public void StartCutsceneDialog(string dialouge, GameObject dialogObj)
	{
		StartCutsceneDialog(Dialoguer.GetDialougeID(dialouge), dialogObj);
	}
	
	public void StartCutsceneDialog(int dialouge, GameObject dialogGameObject)
	{
		dialogType = DialogType.Cutscene;

		dialogObj.transform.localScale = Vector3.one;
				
		gameObject.SetActive(true);
		

		hasSkipped = false;
		skipTime = 0;
        spiralText.SetActive(false);
		HandleSkip();
		
		// Moves the audio listener one unit in front of the crossfade camera, facing its way, so
		// cutscene audio is heard from that view; EndDialog moves it back.
		GameManager.gameManager.audioListener.transform.parent = CameraScript.cameraScript.crossfadeCamera.transform;
		GameManager.gameManager.audioListener.transform.position = CameraScript.cameraScript.crossfadeCamera.transform.position + CameraScript.cameraScript.crossfadeCamera.transform.forward;
		GameManager.gameManager.audioListener.transform.rotation = CameraScript.cameraScript.crossfadeCamera.transform.rotation;
		
		dialogEnded = false;
		resetCharacters = false;
        dialogActive = true;
        

        // The scene object must exist before Dialoguer starts, because ChangeText reads speakers
        // from its DialogObj.
        EnableDialogObj(dialogGameObject);

        DialogCharacters.dialogCharacters.StartTalking();

        Dialoguer.events.ClearAll();
        addDialoguerEvents();
        Dialoguer.StartDialogue(dialouge);

		
		// Each cutscene starts with no accumulated timing overrun.
		scaleDifference = 0;
	}

	
	/// <summary>
	/// Shows this object and resets the skip and end state; it starts no Dialoguer conversation and
	/// leaves dialogActive unchanged.
	/// </summary>
	public void ShowIngameDialog(string text, int character)
	{
		gameObject.SetActive(true);

        hasSkipped = false;
        spiralText.SetActive(false);
		skipTime = 0;
        scaleDifference = 0;
        HandleSkip();

		dialogEnded = false;
	}
	
	/// <summary>
	/// Clones the object only when one is given and none exists yet, so there is at most one at a
	/// time until DisableDialogObj. It hides the playable characters and, for each character entry,
	/// fetches an instance through DialogCharacters for the player's character at that entry's
	/// index, then preloads its voice clip.
	/// </summary>
	public void EnableDialogObj(GameObject obj)
	{
		if(obj && !dialogGameObject)
		{
			dialogGameObject = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
            	dialogGameObject.SetActive(true);

			dialogObjScript = dialogGameObject.GetComponent<DialogObj>();
			
			ShowPlayableCharacters(false);
          
			for(int i=0; i<dialogObjScript.characterObjs.Count; i++)
			{
				if(dialogObjScript.characterObjs[i].isCharacter)
				{
					
					dialogObjScript.characterObjs[i].characterInstance = DialogCharacters.dialogCharacters.GetCharacter(PlayerPublic.playerPublic.characters[dialogObjScript.characterObjs[i].dialogCharacterIndex], dialogObjScript.characterObjs[i].dialogCharacterTeam, dialogObjScript.characterObjs[i].characterTransform, dialogObjScript.characterObjs[i].dialogClip);
				
				
					if(dialogObjScript.characterObjs[i].dialogClip)
					{
						dialogObjScript.characterObjs[i].dialogClip.LoadAudioData();				
					}
				}
			}
			               
		}
		
	}
	
	/// <summary>
	/// Running total of seconds by which cutscene waits ran past their target; timed waits add to
	/// it and EliminateTheDifference clears it before the next wait.
	/// </summary>
	float scaleDifference;
	
	public void AddToScaleDifference(float difference)
	{
		scaleDifference += difference;
	}
	
	public float EliminateTheDifference()
	{
		scaleDifference = 0;
		return scaleDifference;
	}
	
	
	/// <summary>
	/// Does nothing without a scene object; anything parented here is destroyed with it in
	/// DisableDialogObj.
	/// </summary>
	public void ParentToDialogObj(GameObject obj)
	{
		if(dialogGameObject)
		{
			obj.transform.parent = dialogGameObject.transform;
		}
	}
	
	/// <summary>
	/// Fetches DialogObj again from the instance because EndDialog may already have cleared
	/// dialogObjScript. It unloads each preloaded clip, destroys the clone and clears the reference
	/// so EnableDialogObj can build a new one.
	/// </summary>
	public void DisableDialogObj()
	{
		if(dialogGameObject)
		{
			dialogObjScript = dialogGameObject.GetComponent<DialogObj>();
			
			for(int i=0; i<dialogObjScript.characterObjs.Count; i++)
			{
				if(dialogObjScript.characterObjs[i].dialogClip)
				{
					dialogObjScript.characterObjs[i].dialogClip.UnloadAudioData();					
				}
			}
			Destroy (dialogGameObject);
			dialogGameObject = null;
			
		}
	}
	
	/// <summary>
	/// Returns null once dialogObjScript is cleared, for example after EndDialog; the index is not
	/// range-checked.
	/// </summary>
	public GameObject GetCharacterByIndex(int index)
	{
		if(dialogObjScript)
		{
			return dialogObjScript.characterObjs[index].characterInstance;
		}
		
		return null;
	}
	
	void onStartedHandler()
	{		
	}

	void onEndedHandler()
	{
		if(!hasSkipped)
		{
				StartCoroutine(EndDialog());
		}
	}

	void onInstantlyEndedHandler()
	{
	}

	/// <summary>
	/// Always stores the data unless skipped, but only launches a display coroutine while the box
	/// is out; once it is in, StringIn starts the next display itself. The coroutines are started
	/// by name so EndDialog can stop them by name.
	/// </summary>
	void onTextPhaseHandler(DialoguerTextData data)
	{			
		if(hasSkipped)
		{
			return;
		}

		
		currentDialouge = data;
		
		if(!dialogIn)
		{
			if(dialogType == DialogType.Cutscene)
			{
				StartCoroutine("ChangeText");
			}
			else if(dialogType == DialogType.InGame)
			{
				StartCoroutine("ChangeTextIngame");
			}
		}
	}

	void onWindowCloseHandler()
	{
		
	}

	void onWaitStartHandler()
	{
		waiting = true;
	}

	void onWaitCompleteHandler()
	{
		waiting = false;
	}
	
	/// <summary>
	/// Message events are handled like line metadata, through SpecialCase, unless the dialogue was
	/// skipped.
	/// </summary>
	void onMessageEvent(string message, string metadata) 
	{
		if(hasSkipped)
		{
			return;
		}
		
		StartCoroutine(SpecialCase(message));
	}
	
	public void addDialoguerEvents()
	{
		Dialoguer.events.onStarted += onStartedHandler;
		Dialoguer.events.onEnded += onEndedHandler;
		Dialoguer.events.onInstantlyEnded += onInstantlyEndedHandler;
		Dialoguer.events.onTextPhase += onTextPhaseHandler;
		Dialoguer.events.onWindowClose += onWindowCloseHandler;
		Dialoguer.events.onMessageEvent += onMessageEvent;
		Dialoguer.events.onWaitStart += onWaitStartHandler;
		Dialoguer.events.onWaitComplete += onWaitCompleteHandler;
	}
	
	
	
	
	/// <summary>
	/// Resets the outline to white, puts the box off-screen at y 12 with empty text, and tweens it
	/// to its resting position in 0.3 s. For cutscenes it measures how far the 0.4 s wait overshot;
	/// for example, 0.43 s elapsed adds 0.03 to scaleDifference. dialogIn is set only after the
	/// wait.
	/// </summary>
	IEnumerator MoveDialogIn()
	{		
		dialogBGOutline.color = Color.white;
		dialogObj.transform.localPosition = new Vector3(dialogPos.x, 12, dialogPos.z);
		dialogText.text = string.Empty;
		dialogText.Commit();
		LeanTween.moveLocal(dialogObj, dialogPos, 0.3f).setEase(LeanTweenType.easeInOutQuad);
		
		float startTime = Time.time;
		
		float waitTime = 0.4f;
		
		if(dialogType == DialogType.Cutscene)
		{
			waitTime = 0.4f - EliminateTheDifference();
		}
		
		yield return new WaitForSeconds(waitTime);
		
		if(dialogType == DialogType.Cutscene)
		{
			AddToScaleDifference((Time.time - startTime) - waitTime);
		}
		
		dialogIn = true;
	}
	
	/// <summary>
	/// Tweens the box back up to y 12 and clears dialogIn after 0.4 s, so the next text phase
	/// slides it in again.
	/// </summary>
	IEnumerator MoveDialogOut()
	{		
		LeanTween.moveLocal(dialogObj, new Vector3(dialogPos.x, 12, dialogPos.z), 0.3f).setEase(LeanTweenType.easeInOutQuad);
		
		yield return new WaitForSeconds(0.4f);
		dialogIn = false;
	}
	
	/// <summary>
	/// Only cutscenes can be skipped: holding A fills the meter and anything else resets it. The
	/// mask's z is lerped from 1.9 to 5.1; for example, 0.665 s of the 1.33 s gives half, z 3.5.
	/// Lerp clamps, so the mask stops at 5.1. Reaching the limit calls SkipStory, and Update stops
	/// calling this once hasSkipped is set.
	/// </summary>
	void HandleSkip()
	{	
		if(dialogType == DialogType.Cutscene && Controls.GetA(1))
		{
			// The first frame of a press pops the label.
			if(skipTime == 0)
			{
				StopCoroutine("PopSkip");
				StartCoroutine("PopSkip");
			}
			
			skipTime += Time.deltaTime;
		
			if(!spiralText.activeInHierarchy)
			{
				spiralText.SetActive(true);
			}
		}
		else
		{
			skipTime = 0;
			if(spiralText.activeInHierarchy)
			{
				spiralText.SetActive(false);
			}
		}
		
		spiralMask.transform.localPosition = new Vector3(spiralMask.transform.localPosition.x, spiralMask.transform.localPosition.y, Mathf.Lerp(1.9f, 5.1f, skipTime / skipWaitTime));
		
		if(skipTime >= skipWaitTime)
		{	
			
			SkipStory();
						
			StopCoroutine("PopSkip");
			StartCoroutine("PopSkip");
		}
	}

	/// <summary>
	/// Cancels running tweens on the label, resets it to scale 1, springs it to 1.2 times
	/// spiralSize in 0.05 s, then settles it at spiralSize in 0.1 s; both tweens ignore time scale.
	/// </summary>
	IEnumerator PopSkip()
	{
		LeanTween.cancel(spiralText);
		spiralText.transform.localScale = new Vector3(1,1,1);
		LeanTween.scale(spiralText, Vector3.one * 1.2f * spiralSize, 0.05f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
		
		yield return new WaitForSeconds(0.05f);
		
		LeanTween.scale(spiralText, Vector3.one * spiralSize, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
	}
	
	void Update()
	{	
		if(!dialogActive)
		{
			return;
		}
		
		if(hasSkipped)
		{
			return;
		}
		
		HandleSkip();
		
		// While the pause menu is open, lastPress keeps being refreshed to the current time.
		if(MenuManager.menuManager.pauseMenu.pauseEnabled)
		{
			lastPress = Time.time;
		}		
	}
	
	void SetDialogObjSize()
	{
		
	}
	
	/// <summary>
	/// Colours the box and overlays from the in-game character's dialog colour and sets up the
	/// face. It waits for the slide-in to finish before typing, starting the voice and handling
	/// metadata.
	/// </summary>
	IEnumerator ChangeTextIngame()
	{		
		if(!dialogIn)
		{
			StartCoroutine(MoveDialogIn());
		}
		

		dialogText.transform.localPosition = dialogTextStartPosition;

		
		
		dialogBGOutline.color = PlayerPublic.playerPublic.characters[ingameDialogFace].dialogColor;
		dialogOverlay.material.color = dialogBGOutline.color;
		dialogOverlay2.material.color = dialogBGOutline.color;
		
		dialogFace.gameObject.SetActive(true);
		dialogFace.UpdateColor(PlayerPublic.playerPublic.characters[ingameDialogFace], ingameDialogTeam, true);
	
		if(GameManager.gameManager.currentLevel.swimsuit)
		{
			dialogFace.SetSwimSuit(true, ingameDialogTeam);
		}
		
		dialogFace.ForceDeactivateNonFaceAccessory();
		dialogFace.ForceExpression(ingameExpression, false);
		
		while(!dialogIn)
		{
			yield return 0;
		}
		
		StartCoroutine("StringIn");
		
		SetDialogObjSize();
		
		SetSpeak();
		
		if(currentDialouge.metadata != string.Empty)
		{
			StartCoroutine(SpecialCase(currentDialouge.metadata));
		}
	}
	
	/// <summary>
	/// Speaker 0 is narration, drawn in the neutral colour with the face hidden; speaker n uses
	/// character entry n-1 of the scene object.
	/// </summary>
	IEnumerator ChangeText()
	{		
		if(!dialogIn)
		{
			StartCoroutine(MoveDialogIn());
		}
		

		dialogText.transform.localPosition = dialogTextStartPosition;

		if(currentDialouge.speaker == 0)
		{
			dialogBGOutline.color = PlayerPublic.playerPublic.noDialogColor;
			dialogOverlay.material.color = dialogBGOutline.color;
			dialogOverlay2.material.color = dialogBGOutline.color;
			dialogFace.gameObject.SetActive(false);
		}
		else
		{
            dialogBGOutline.color = PlayerPublic.playerPublic.characters[dialogObjScript.characterObjs[currentDialouge.speaker - 1].dialogCharacterIndex].dialogColor;
			dialogOverlay.material.color = dialogBGOutline.color;
			dialogOverlay2.material.color = dialogBGOutline.color;
			
			dialogFace.gameObject.SetActive(true);
			
			// Teams are stored one-based with 0 meaning none: team 2 is passed as 1, and team 0 as
			// -1.
			if(dialogObjScript.characterObjs[currentDialouge.speaker-1].dialogCharacterTeam != 0)
			{
				dialogFace.UpdateColor(PlayerPublic.playerPublic.characters[dialogObjScript.characterObjs[currentDialouge.speaker - 1].dialogCharacterIndex], dialogObjScript.characterObjs[currentDialouge.speaker-1].dialogCharacterTeam-1, true);
				if(GameManager.gameManager.currentLevel.swimsuit)
				{
				dialogFace.SetSwimSuit(true, dialogObjScript.characterObjs[currentDialouge.speaker-1].dialogCharacterTeam - 1);
				}
			}
			else
			{
				dialogFace.UpdateColor(PlayerPublic.playerPublic.characters[dialogObjScript.characterObjs[currentDialouge.speaker - 1].dialogCharacterIndex], -1, true);			
				if(GameManager.gameManager.currentLevel.swimsuit)
				{
				dialogFace.SetSwimSuit(true, -1);
				}
			}
			dialogFace.ForceDeactivateNonFaceAccessory();
			
			// Speakers 1 to 3 take the left expressions 1 to 3, and speakers 4 to 6 the right
			// ones; any other value leaves the face unchanged.
			switch(currentDialouge.speaker)
			{
				case 1:
					
					dialogFace.ForceExpression(currentDialouge.leftExpression, false);
					
					break;
				case 2:
					dialogFace.ForceExpression(currentDialouge.leftExpression2, false);
					break;
				case 3:
					dialogFace.ForceExpression(currentDialouge.leftExpression3, false);
					break;
				case 4:
					dialogFace.ForceExpression(currentDialouge.rightExpression, false);
					break;
				case 5:
					dialogFace.ForceExpression(currentDialouge.rightExpression2, false);
					break;
				case 6:
					dialogFace.ForceExpression(currentDialouge.rightExpression3, false);
					break;
			}
		}
		
		while(!dialogIn)
		{
			yield return 0;
		}
		
		StartCoroutine("StringIn");
		
		SetDialogObjSize();
		
		// Character slots 0 to 5 follow the same left 1 to 3 then right 1 to 3 order, each applied
		// after its own delay; slots beyond 5 and non-character entries are left alone.
		for(int i=0; i<dialogObjScript.characterObjs.Count; i++)
		{
			if(dialogObjScript.characterObjs[i].isCharacter)
			{
				if(i == 0)	
				{
					StartCoroutine(SetExpressionAndAnimation(dialogObjScript.characterObjs[i].characterInstance, currentDialouge.leftExpression, currentDialouge.leftAnimation, currentDialouge.leftDelay));
				}
				else if(i == 1)	
				{
					StartCoroutine(SetExpressionAndAnimation(dialogObjScript.characterObjs[i].characterInstance, currentDialouge.leftExpression2, currentDialouge.leftAnimation2, currentDialouge.leftDelay2));
				}
				else if(i == 2)	
				{
					StartCoroutine(SetExpressionAndAnimation(dialogObjScript.characterObjs[i].characterInstance, currentDialouge.leftExpression3, currentDialouge.leftAnimation3, currentDialouge.leftDelay3));
				}
				else if(i == 3)	
				{
					StartCoroutine(SetExpressionAndAnimation(dialogObjScript.characterObjs[i].characterInstance, currentDialouge.rightExpression, currentDialouge.rightAnimation, currentDialouge.rightDelay));
				}
				else if(i == 4)	
				{
					StartCoroutine(SetExpressionAndAnimation(dialogObjScript.characterObjs[i].characterInstance, currentDialouge.rightExpression2, currentDialouge.rightAnimation2, currentDialouge.rightDelay2));
				}
				else if(i == 5)	
				{
					StartCoroutine(SetExpressionAndAnimation(dialogObjScript.characterObjs[i].characterInstance, currentDialouge.rightExpression3, currentDialouge.rightAnimation3, currentDialouge.rightDelay3));
				}
			}
		}
		

		
		
		
		if(currentDialouge.metadata != string.Empty)
		{
			StartCoroutine(SpecialCase(currentDialouge.metadata));
		}
	}
	
	/// <summary>
	/// Skips lines with audioInt -1 and lines whose clip is already loaded, so a repeated clip is
	/// not restarted. The main source plays 0.1 s late and the mouth source at once.
	/// </summary>
	void SetSpeak()
	{
		if(currentDialouge.audioInt != -1 && DialogCharacters.dialogCharacters.dialogAudioClips[currentDialouge.audioInt] != audioSource.clip)
		{
			audioSource.clip = DialogCharacters.dialogCharacters.dialogAudioClips[currentDialouge.audioInt];
			audioSourceMouth.clip = DialogCharacters.dialogCharacters.dialogAudioClips[currentDialouge.audioInt];
			
			audioSource.PlayDelayed(0.1f);
			audioSourceMouth.Play();
		}
	}
	
	/// <summary>
	/// Applies the expression after the given delay.
	/// </summary>
	IEnumerator SetExpressionAndAnimation(GameObject character, BaseAnimator.FacialExpressions pExpression, StoryAnimator.DialogAnimation pAnimation, float wait)
	{
		yield return new WaitForSeconds(wait);
		character.GetComponent<StoryAnimator>().SetFacialExpression(pExpression);
	}
	
	/// <summary>
	/// Special characters are only ever hidden here; passing true re-enables just the regular
	/// characters.
	/// </summary>
	public void ShowPlayableCharacters(bool set)
	{
		for(int i=0; i<GameManager.gameManager.Characters.Count; i++)
		{
			if(GameManager.gameManager.Characters[i])
			{
				GameManager.gameManager.Characters[i].SetPlayer(set);
			}
		}
	
	    if(!set)
		{
		    for(int i=0; i<GameManager.gameManager.CharactersSpecial.Count; i++)
		    {
			    if(GameManager.gameManager.CharactersSpecial[i])
			    {
				    GameManager.gameManager.CharactersSpecial[i].SetPlayer(set);
			    }
		    }
		}
	}
	
	/// <summary>
	/// Sets dialogEnded first so a running StringIn will not start another line. It moves the
	/// listener back under the GameManager at the main camera's position, slides the box out, and
	/// after 0.3 s stops the typing and display coroutines. After another 0.3 s it hides this
	/// object; the scene object stays until ResetCharacters.
	/// </summary>
	IEnumerator EndDialog()
	{
		dialogEnded = true;
		
		GameManager.gameManager.audioListener.transform.parent = GameManager.gameManager.transform;
		GameManager.gameManager.audioListener.transform.position = CameraScript.cameraScript.transform.position;
		
		DialogCharacters.dialogCharacters.BCMessage("EndTalk");
		
		audioSource.Stop();
		StartCoroutine(MoveDialogOut());
		yield return new WaitForSeconds(0.3f);
		
		StopCoroutine("StringIn");
		StopCoroutine("ChangeText");
		StopCoroutine("ChangeTextIngame");
		
		dialogObjScript = null;
		
		dialogActive = false;
		yield return new WaitForSeconds(0.3f);
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns all characters, marks them reset and destroys the scene object.
	/// </summary>
	public void ResetCharacters()
	{
		DialogCharacters.dialogCharacters.ReturnAllCharacters();
		resetCharacters = true;
		DisableDialogObj();
	}
	
	/// <summary>
	/// Text up to the first colon is treated as a speaker prefix and shown at once, while the rest
	/// is typed. '#' characters are not shown; each one adds a 0.5 s pause.
	/// </summary>
	IEnumerator StringIn()
	{		
		string newString = dialogText.FormatText(currentDialouge.text);
		string lettersString = newString;	
		string tempString = string.Empty;
		string startString = string.Empty;
		
		dialogText.font = currentDialouge.demonText ? fontDemon.data : fontNormal.data;

		if(newString.Contains(":"))
		{
			tempString = newString.Split(':')[0] + ":";
			startString = tempString;
			newString = newString.Split(':')[1];
		}
		
		if(currentDialouge.text.Contains(":"))
		{
			lettersString = lettersString.Split(':')[1];
		}
		
		int stringLength = 0;
		string endString = string.Empty;
		
		// Counts only visible characters, so the pauses do not shorten the letter spacing.
		for(int i=0; i<lettersString.Length; i++)
		{
			if(lettersString[i] != '#')
			{
				endString += lettersString[i];
				stringLength++;
			}
		}
		
		// For example, a dialogTime of 3 s over 60 letters gives 0.05 s per letter.
		float timeBetweenLetters = currentDialouge.dialogTime / stringLength;
		float nextLetter = 0;
		int nextLetterIndex = 0;
		float dialogTime = currentDialouge.dialogTime;
		float startTime = Time.time;
		
		int lineShifts = 0;
		
		dialogText.text = string.Empty;
		dialogText.Commit();
		
		for(float t=0; t<dialogTime; t+=Time.deltaTime)
		{
			// Several letters may be added in one frame when a frame runs longer than the letter
			// spacing.
			while(t > nextLetter && nextLetterIndex < newString.Length)
			{
				if(newString[nextLetterIndex] == '#')
				{
					dialogTime += 0.5f;
					nextLetter += 0.5f;
				}
				else
				{
					if(newString[nextLetterIndex] == '\n')
					{
						lineShifts++;
						// From the second line break on, the text scrolls up 1.1 units per extra
						// line; the third line, where lineShifts is 2, moves it up by 1.1.
						if(lineShifts > 1)
						{
							LeanTween.cancel(dialogText.gameObject);
							LeanTween.moveLocal(dialogText.gameObject, dialogTextStartPosition + new Vector3(0, 1.1f * (lineShifts-1), 0), 0.3f).setEase(LeanTweenType.easeOutExpo);
						}
					}
					
					nextLetter += timeBetweenLetters;					
					tempString += newString[nextLetterIndex];
					dialogText.text = tempString;
					dialogText.Commit();
				}
				
				nextLetterIndex++;
			}
			
			yield return 0;
		}
		
		// Prefix plus the text without '#' marks, so the whole line shows even if the loop ended
		// before every letter was typed.
		dialogText.text = startString + endString;
		dialogText.Commit();
		if(dialogType == DialogType.Cutscene)
		{
			AddToScaleDifference((Time.time - startTime) - dialogTime);
		}
		
		// In-game lines hold for 3 s and cutscene lines for 1 s plus nextDelay; metadata "C"
		// removes 1.5 s, so a continued in-game line holds 1.5 s.
		float wait = 1.0f + (dialogType == DialogType.InGame ? 2.0f : currentDialouge.nextDelay);
        
		if(currentDialouge.metadata == "C")
			wait -= 1.5f;
		
		if(dialogType == DialogType.Cutscene)
		{
			wait -= EliminateTheDifference();
		}
		
		startTime = Time.time;
		yield return new WaitForSeconds(wait);

		if(dialogType == DialogType.Cutscene)
		{
			AddToScaleDifference((Time.time - startTime) - wait);
		}
		
		// Advances only while the box is still in, so a "DialogOut" command stops the sequence
		// here. In-game lines continue only with metadata "C" and otherwise end the dialogue;
		// cutscenes always continue, then show the next line unless the dialogue ended or a wait
		// is running.
		if(dialogIn)
		{
			
			if(dialogType == DialogType.InGame)
			{
				if(currentDialouge.metadata == "C")
				{
					Dialoguer.ContinueDialogue(0);
					StartCoroutine("ChangeTextIngame");
				}
				else
				{
					StartCoroutine(EndDialog());
				}
			}
			else if(dialogType == DialogType.Cutscene)
			{
				Dialoguer.ContinueDialogue(0);
				
				if(!dialogEnded && !waiting)
				{
					StartCoroutine("ChangeText");
				}
			}
		}
	}
	
	/// <summary>
	/// Handles the named commands; any other string is broadcast to the scene object as a method
	/// name, and a missing receiver is ignored. "MainMenu" ends the dialogue and restarts to the
	/// main menu, clearing the replay before and after the restart.
	/// </summary>
	IEnumerator SpecialCase(string c)
	{
		switch(c)
		{
			case "Shake":
			{
				CameraScript.cameraScript.StartShake(0f, 5f);
			} break;
			case "DialogOut":
			{
				StartCoroutine(MoveDialogOut());
			} break;
			case "End Dialog":
			{
				StartCoroutine(EndDialog());
			} break;
			case "MainMenu":
			{
				StartCoroutine(EndDialog());
				GameManager.replay = null;
				GameManager.gameManager.RestartToMain(false);
				GameManager.replay = null;
			} break;
			default:
			{
				if(dialogGameObject)
				{
					dialogGameObject.BroadcastMessage(c, SendMessageOptions.DontRequireReceiver);
				}
				
				break;
			}
		}
		
		yield return 0;
	}
}
