/*
 * Holds an ordered list of story events for editing, with duplicate, delete and move up or down
 * operations. Dublicate builds a new StoryEvent field by field. The copy gets its own addPlayers
 * list but shares the same StoryPlayer objects. specialEventBool4 is not copied, so the copy keeps
 * its default true. DublicateEvent inserts the copy at the original's index, which puts it just
 * before the original.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Timers;
using System;

public class Story : MonoBehaviour {


	public bool advanced;
	public int menuLevelCamera;
	public List<StoryEvent> storyEvents = new List<StoryEvent>();
	public List<Sprite> storyImages = new List<Sprite>();

	public void DublicateEvent(StoryEvent e) {
		// If e is not in the list, IndexOf gives -1 and Insert throws ArgumentOutOfRangeException.
		int index		= storyEvents.IndexOf(e);
		storyEvents.Insert(index, Dublicate(e));
	}

	public void DeleteEvent(StoryEvent e) {
		storyEvents.Remove(e);
	}

	public void MoveEventUp(StoryEvent e) {
		int index		= storyEvents.IndexOf(e);
		// The top event stays put. An event not in the list gives index -1, which passes this
		// check, and storyEvents[-2] then throws.
		if (index == 0) {
			return;
		}

		// Swaps e with the event above it through a temporary.
		StoryEvent newEvent 	= storyEvents[index - 1];
			storyEvents[index - 1]	= e;
			storyEvents[index]		= newEvent;
		
	}
	public void MoveEventDown(StoryEvent e) {
		int index		= storyEvents.IndexOf(e);
		// The bottom event stays put. Swapping with the next slot needs index + 1 to exist.
		if (index == storyEvents.Count - 1) {
			return;
		}

		StoryEvent newEvent 	= storyEvents[index + 1];
			storyEvents[index + 1]	= e;
			storyEvents[index]		= newEvent;
		
	}
	
	StoryEvent Dublicate(StoryEvent e) {
		StoryEvent newEvent		= new StoryEvent();
		newEvent.eventType		= e.eventType;
		newEvent.dialogName		= e.dialogName;
		newEvent.dialogObj		= e.dialogObj;
		newEvent.challengePrefab	= e.challengePrefab;
		newEvent.pointsToWin	= e.pointsToWin;
		newEvent.addPlayers		= new List<StoryPlayer>();
		newEvent.sendInBots		= e.sendInBots;
		for (int i = 0; i < e.addPlayers.Count; i++) {
			newEvent.addPlayers.Add(e.addPlayers[i]);
		}
		newEvent.specialEvent		= e.specialEvent;
		newEvent.specialEventBool	= e.specialEventBool;
		newEvent.specialEventBool2	= e.specialEventBool2;
		newEvent.specialEventBool3	= e.specialEventBool3;
		newEvent.specialEventInt	= e.specialEventInt;
		newEvent.specialEventInt2	= e.specialEventInt2;
		
		return newEvent;
	}

	[System.Serializable]
	public class StoryEvent {
		public StoryEventType eventType;
		public string dialogName	= string.Empty;
		public GameObject dialogObj, challengePrefab;
		/// <summary>
		/// A newly created event asks for 3 points unless it is edited.
		/// </summary>
		public int pointsToWin		= 3;
		public List<StoryPlayer> addPlayers	= new List<StoryPlayer>();
		public bool sendInBots;
		public SpecialEventType specialEvent;
		public int specialEventInt	= -1;
		public int specialEventInt2	= -1;
		public bool specialEventBool, specialEventBool2, specialEventBool3;
		public bool specialEventBool4	= true;
	}
	
	[System.Serializable]
	public class StoryPlayer {
		public bool AI				= true;
		public int playerAIdiff, playerHead	= -1,playerTeam	= -1;
	}

	public enum StoryEventType {Dialog, Challenge, Game, AddPlayer, Special}
	public enum SpecialEventType {RunIn, SetFreeForAll, SetTeamMode, SetLevel, RemoveAllBots, CameraZoomIn, CameraZoomOut, PlayTrailer, GetGameAchievements, ToMainMenu, PlayChallenge}
}
