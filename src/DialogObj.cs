/*
 * Holds a dialog's editable list of character entries. AddNewCharacterObj appends an entry that
 * copies the transform, index, isCharacter flag and clip of the last entry, so consecutive rows
 * start alike. Team and instance are never copied, and an empty list yields an all-default entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Timers;
using System;

public class DialogObj : MonoBehaviour {
	public bool advanced;
	public List<DialogObjCharacter> characterObjs = new List<DialogObjCharacter>();
	public List<GameObject> testCharacters = new List<GameObject>();
	public bool showCharacters = true;
	
	public void DeleteCharacterObj(DialogObjCharacter c) {
		// Removes the first entry matching by reference; nothing happens if c is absent.
		characterObjs.Remove(c);
	}
	
	public void AddNewCharacterObj() {
		DialogObjCharacter newCharacter	= new DialogObjCharacter();
		
		if (characterObjs.Count > 0) {
			newCharacter.characterTransform	= characterObjs[characterObjs.Count - 1].characterTransform;
			newCharacter.dialogCharacterIndex	= characterObjs[characterObjs.Count - 1].dialogCharacterIndex;
			newCharacter.isCharacter		= characterObjs[characterObjs.Count - 1].isCharacter;
			newCharacter.dialogClip			= characterObjs[characterObjs.Count - 1].dialogClip;
		}

		characterObjs.Add(newCharacter);
	}
	
	[System.Serializable]
	public class DialogObjCharacter {
		/// <summary>
		/// Starts at -1 unless AddNewCharacterObj copies the last entry's index.
		/// </summary>
		public int dialogCharacterIndex	= -1;
		public int dialogCharacterTeam;
		public bool isCharacter			= true;
		public AudioClip dialogClip;
		public Transform characterTransform;
		public GameObject characterInstance;
	}
}
