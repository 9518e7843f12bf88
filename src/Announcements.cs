/*
 * Shows announcement texts one at a time. AnnounceText spawns a 3D text right away and queues it.
 * Update takes one from the queue when nothing is showing, starts it, schedules its despawn after
 * 2 s plus 0.4 s, and a coroutine clears the busy flag after the same 2.4 s so the next one can
 * start. A text dequeued during a transaction is destroyed unshown, and the named methods build
 * localized strings and pass them to AnnounceText.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Announcements : MonoBehaviour
{
	public static Announcements announcements;

	public GameObject textPrefabAnnouncement;

	public SoundScript s_boo;
	public SoundScript s_suicide;

	void Awake ()
	{
		announcements = this;
	}

	Queue<GameObject> announceQ;

	void Start ()
	{
		announceQ = new Queue<GameObject> ();
	}

	private bool bIsBusy;
	
	void Update ()
	{
		// bIsBusy stays true for 2.4 s after each shown text, so queued texts wait their turn.
		if (announceQ.Count >= 1 && !bIsBusy)
		{
			GameObject textGame = announceQ.Dequeue();
			
			if (!GameManager.gameManager.transactionManager.isTransactionInProgress()){
				GameManager.gameManager.text3DManager.StartText3D(textGame, -1);
				GameManager.gameManager.text3DManager.DespawnText3DAfter(textGame, false, 2f,0.4f);
				StartCoroutine(AnnounceDone(2f+0.4f));
				bIsBusy = true;
			} else {
				// Discarded texts leave bIsBusy false, so the next queued text is tried on the
				// following frame.
				Destroy(textGame);
			}
		}
	}
	
	string mainText;
	
	public void FirstBlood (Color col)
	{
		mainText = LanguageManager.languageManager.l.a_FirstBlood;
		AnnounceText (this.transform.position, mainText, col);
	}
	private float announcerDelay;
	/// <summary>
	/// Colours the text by the victim's team clothes and plays the boo after announcerDelay, which
	/// is 0 until SetAnnouncerDelay is called.
	/// </summary>
	public void TeamKill (PlayerMove playerMove)
	{
		mainText = LanguageManager.languageManager.l.a_TeamKill;
		mainText += playerMove.playerName;
		mainText += "?!";
		AnnounceText (this.transform.position, mainText, PlayerPublic.playerPublic.clothesColorTeam[playerMove.playerTeam]);
		s_boo.PlaySound(announcerDelay);
	}

	public void Double (Color col)
	{
		mainText = LanguageManager.languageManager.l.a_Double;
		AnnounceText (this.transform.position, mainText, col);
	}

	public void Triple (Color col)
	{
		mainText = LanguageManager.languageManager.l.a_Tripple;
		AnnounceText (this.transform.position, mainText, col);
	}

	public void LongShot (Color col, int dist)
	{
		mainText = LanguageManager.languageManager.l.a_LongShot;
		AnnounceText (this.transform.position, mainText + " " + dist + "M!", col);
	}

	public void Domination (PlayerMove player)
	{
		string name = player.playerName;
		mainText = LanguageManager.languageManager.l.a_Domination;
		AnnounceText (this.transform.position, name + mainText, player.playerColor);
	}

	public void SuperStar (PlayerMove player)
	{
		mainText = LanguageManager.languageManager.l.a_SuperStar;
		mainText += player.playerName;
		mainText += "!!";
		AnnounceText (this.transform.position, mainText, player.playerColor);
	}

	public void BananaShot (Color col)
	{
		mainText = LanguageManager.languageManager.l.a_BananaShot;
		AnnounceText (this.transform.position, mainText, col);
	}


	public void AnnounceText (Vector3 position, string text, Color col, bool stdMsg = true, SoundScript snd = null)
	{
		// With text off nothing is spawned or queued, though callers such as TeamKill still play
		// their sounds.
		if (!GameManager.gameManager.textOn) {
			return;
		}
		
		// Every announcement spawns at the same fixed point above the arena, so showing them one
		// at a time keeps them from overlapping.
		GameObject newText = GameManager.gameManager.text3DManager.SpawnText3D(text, col, new Vector3(0,61.5f,0), -30, 0.8f, Text3DManager.Text3DAlign.Center);
		
		announceQ.Enqueue (newText);
	}
	
	private IEnumerator AnnounceDone(float wait){
		yield return new WaitForSeconds(wait);
		finishAnnouncement();
	}
	
	public void SetAnnouncerDelay(float f){
		announcerDelay = f;
	}

	
	public void finishAnnouncement(){
		bIsBusy = false;
	}
}
