/*
 * Pools character GameObjects for dialog scenes. GetCharacter takes one from inactiveCharacters,
 * reparents it under a scene transform, recolors it and assigns its voice clip, and
 * ReturnAllCharacters moves every active one back and destroys objects handed to them through
 * GiveObject. StartTalking plays each active character's clip with its talk animation, and EndTalk
 * fades those clips out over about a second. When fake shadows are on, they are pooled in lists
 * kept index-aligned with activePlayers and follow the players in Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogCharacters : MonoBehaviour {
	public static DialogCharacters dialogCharacters;
	public static DialogEvent dialogEvent;
	
	bool useFakeShadows = false;
	public Transform charactersParent;
	public Transform shadowsParent;
	public RuntimeAnimatorController storyPlayerAnimator;
	public List<GameObject> inactiveCharacters = new List<GameObject>();
	public List<GameObject> activePlayers = new List<GameObject>();
	
	public List<Transform> inactiveShadows = new List<Transform>();
	/// <summary>
	/// Holds shadows in the same order as activePlayers, so index i in both lists refers to the
	/// same character; GetShadow, Update and ReturnAllCharacters all depend on this pairing.
	/// </summary>
	List<Transform> activeShadows = new List<Transform>();
	
	public List<GameObject> dialogObjects = new List<GameObject>();
	List<GameObject> returnItems = new List<GameObject>();
	
	[System.Serializable]
	public class DialogCharacter {
		public string CharacterName;
		public int CharacterFace;
		public Color CharacterColor = Color.white;
	}

	/// <summary>
	/// Local scale restored on return to charactersParent, because GetCharacter sets the scale to 1
	/// under the scene transform.
	/// </summary>
	Vector3 baseScale = new Vector3(7.585546f, 7.585546f, 7.585546f);
	
	public List<AudioClip> dialogAudioClips = new List<AudioClip>();

	void Awake() {
		dialogCharacters = this;
		dialogEvent = GetComponent<DialogEvent>();
		shadowsParent = transform.FindChild("CharacterShadows");
	}

	public void BCMessage(string message) {
		for(int i=0;i<activePlayers.Count;i++) {
			activePlayers[i].BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void RemoveRandomLevelHazards() {
		GameManager.gameManager.currentLevel.RemoveRandomLevelHazards();
	}

	public void StartTalking() {
		// Stops the fade by name, the same way EndTalk starts it, so that a running fade does not
		// keep lowering the volume of the playback started here.
		StopCoroutine("FadeOutTalk");
		for(int i=0;i<activePlayers.Count;i++) {
			// Only characters that were given a clip speak; GetCharacter clears the clip when it
			// receives none.
			if(activePlayers[i].GetComponent<AudioSource>().clip != null) {
				activePlayers[i].GetComponent<AudioSource>().volume = Options.currentOptions.sound_Dialog;
				activePlayers[i].GetComponent<AudioSource>().Play();
	        	activePlayers[i].GetComponent<StoryAnimator>().SetTalk(true);
			}
		}
    }

    public void EndTalk() {
    	StartCoroutine("FadeOutTalk");
    }

    IEnumerator FadeOutTalk() {
    	List<AudioSource> sources = new List<AudioSource>();
    	for(int i=0;i<activePlayers.Count;i++) {
			if(activePlayers[i].GetComponent<AudioSource>().clip != null) {
				sources.Add(activePlayers[i].GetComponent<AudioSource>());
			}
		}
		// i accumulates frame time, so the fade lasts about one second; at i = 0.5, for example,
		// the volume is half of sound_Dialog.
		for(float i=0;i<1;i+=Time.deltaTime) {
			for(int j=0;j<sources.Count;j++) {
				sources[j].volume = Options.currentOptions.sound_Dialog * (1-i);
			}
			yield return 0;
		}
		for(int j=0;j<sources.Count;j++) {
			sources[j].GetComponent<AudioSource>().Stop();
		}
    }

	public GameObject GetCharacter(PlayerPublic.Character c, int characterTeam, Transform characterTransform, AudioClip clip) {
		// Returns null when the pool is empty or no transform is given, and the caller must handle
		// that.
		if(inactiveCharacters.Count > 0 && characterTransform != null) {
			var player = inactiveCharacters[0];
			inactiveCharacters.RemoveAt(0);
			activePlayers.Add(player);
			player.GetComponent<AudioSource>().Stop();
			player.GetComponent<Animator>().runtimeAnimatorController = storyPlayerAnimator;
			player.transform.position = characterTransform.position;
			player.transform.rotation = characterTransform.rotation;
			// Parenting to the scene transform makes the character follow it; the world scale then
			// comes from that parent.
			player.transform.parent = characterTransform;
			player.transform.localScale = new Vector3(1f,1f,1f);

			// Team numbers are shifted down by one, so team 2 becomes index 1, and team 0 becomes
			// -1.
			if(characterTeam != 0) {
				player.GetComponent<PlayerVisuals>().UpdateColor(c, characterTeam-1, true);
			}
			else {
				player.GetComponent<PlayerVisuals>().UpdateColor(c, -1, true);
			}

			player.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
			player.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);

			player.SetActive(true);

			if(clip != null) {
				player.GetComponent<AudioSource>().clip = clip;
			}
			else {
				player.GetComponent<AudioSource>().Stop();
				player.GetComponent<AudioSource>().clip = null;
			}

			if(useFakeShadows) {
				// The shadow is taken in the same step as the player so that the two active lists
				// stay aligned.
				var shadow = inactiveShadows[0];
				inactiveShadows.RemoveAt(0);
				activeShadows.Add(shadow);
				shadow.gameObject.SetActive(true);
				shadow.position = new Vector3(player.transform.position.x-0.8690778f, 0.01f, player.transform.position.z+0.8448279f);
			}

			return player;
		}
		return null;
	}

	public GameObject GetDialogObj(string objName) {
		for(int i=0;i<dialogObjects.Count;i++) {
			if(dialogObjects[i].name == objName) {
				return dialogObjects[i];
			}
		}
		return null;
	}

	public Transform GetShadow(GameObject character) {
		// The character must be in activePlayers while shadows are on; its index there selects the
		// shadow.
		return activeShadows[activePlayers.IndexOf(character)];
	}

	void Update() {
		if(useFakeShadows) {
			for(int i=0;i<activePlayers.Count;i++) {
				activeShadows[i].position = new Vector3(activePlayers[i].transform.position.x-(0.2277031f*activeShadows[i].localScale.x), activeShadows[i].position.y, activePlayers[i].transform.position.z+(0.22134948f*activeShadows[i].localScale.x));
			}
		}
	}

	public void ReturnAllCharacters() {
		for(int i=0;i<activePlayers.Count;i++) {
			inactiveCharacters.Add(activePlayers[i]);
			// Broadcasts Stop to the character's components before it is deactivated, so receivers
			// can react while it is still active.
			activePlayers[i].BroadcastMessage("Stop", SendMessageOptions.DontRequireReceiver);
			activePlayers[i].SetActive(false);
			activePlayers[i].transform.parent = charactersParent;
			activePlayers[i].transform.localScale = baseScale;
			activePlayers[i].GetComponent<AudioSource>().clip = null;
			activePlayers[i].GetComponent<AudioSource>().Stop();
        	activePlayers[i].GetComponent<StoryAnimator>().SetTalk(false);

			if(useFakeShadows) {
				// Uses the same index as the player, which relies on the two active lists being
				// aligned.
				inactiveShadows.Add(activeShadows[i]);
				activeShadows[i].gameObject.SetActive(false);
				activeShadows[i].transform.parent = shadowsParent;
				activeShadows[i].localScale = new Vector3(3.816711f, 3.816711f, 3.816711f);
			}
		}

		// Objects attached through GiveObject are destroyed rather than pooled.
		for(int i=0;i<returnItems.Count;i++) {
			Destroy(returnItems[i]);
		}
		// The lists are replaced with new ones instead of cleared, which leaves the active lists
		// empty for the next scene.
		returnItems = new List<GameObject>();
		activePlayers = new List<GameObject>();
		activeShadows = new List<Transform>();
	}

	public void GiveObject(GameObject character, GameObject giveObject, bool moveToHand = true, bool leftHand = false, string customBone = "") {
		Transform rArmHand = character.transform.Find("Human_Pelvis/Human_Spine1/Human_Spine2/Human_Spine3/Human_Chest/Human_RArm1/Human_RArm2/Human_RArmHand");

		if(leftHand == true) {
			rArmHand = character.transform.Find("Human_Pelvis/Human_Spine1/Human_Spine2/Human_Spine3/Human_Chest/Human_LArm1/Human_LArm2/Human_LArmHand");
		}
		// A custom bone path, taken relative to Human_Pelvis, overrides the choice of left or
		// right hand.
		if(customBone != string.Empty) {
			rArmHand = character.transform.Find("Human_Pelvis/"+customBone);
		}

		// When moveToHand is false, the object keeps its world pose and is only reparented.
		if(moveToHand == true) {
			giveObject.transform.position = rArmHand.position;
			giveObject.transform.rotation = rArmHand.rotation;
		}
		giveObject.transform.parent = rArmHand;

		// Records the object so that ReturnAllCharacters destroys it.
		returnItems.Add(giveObject);
	}
}
