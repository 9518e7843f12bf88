/*
 * Drives one player's aiming marker. SetColor runs first: it keeps and colors one of six numbered
 * child markers, caches it in numberRender and sets up the progress bar. SetActive swaps in the
 * pooled icon for a game instance. Its first call applies visibility at once, and later state
 * changes run the fade coroutine. SetReload reads Time.time on each call, so the ready-blink only
 * animates when it is called repeatedly with the last fire time and the cooldown.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CrosshairScript : MonoBehaviour
{
	private Color playerColor;

	public PlayerMove playerMove;

	public GameObject crossHairObj;

	public SoundScript s_Charged;

	public Renderer arrowRender;

	public Renderer arrowRenderBG;

	public Renderer blinkRender;

	public Renderer numberRender;

	public GameObject meshIcon;

	private float readyTime;

	private bool rumbleing;

	private bool bBlink = true;

	public bool currentActive;

	public ProgressBar progressbar;

	private bool lastActive = true;

	private bool firstTime = true;

	private float yPos = 0.1f;

	private int leanTweenMoveY = -1;

	private int rumbles;

	public void SetColor (Color color, int playerIndex, bool destroy = true)
	{
		// Children are named "1" to "6". Only the one matching playerIndex is colored and kept;
		// the others are destroyed unless destroy is false. If playerIndex is outside 1..6,
		// numberRender keeps its old value.
		for (int i=1; i<7; i++)
		{
			if(i == playerIndex)
			{
				crossHairObj.transform.FindChild(i.ToString()).GetComponent<Renderer>().material.color = color;
				numberRender = crossHairObj.transform.FindChild(i.ToString()).GetComponent<Renderer>();
			}
			else
			{
				if (destroy)
					Destroy(crossHairObj.transform.FindChild(i.ToString()).gameObject);
			}
		}

		arrowRender.material.SetColor("_Color", color);
		progressbar.InitializeProgressBar(color, crossHairObj.transform);

		Color color2 = color;
		color2.a = color2.a/2;

		SetCrossHairPos ();

	}

	public void SetCrossHairPos() {
		crossHairObj.transform.localPosition = new Vector3(0, crossHairObj.transform.localPosition.y, GameManager.gameManager.currentLevel.crosshairPos);
	}

	public void SetActive(bool active, int gameInstance)
	{
		bBlink = true;

		// Resetting the count lets each activation rumble up to three times again.
		if(active)
			rumbles = 0;
		
		// Repeated calls with an unchanged state do nothing here; only a change, or the very first
		// call, updates the visuals.
		if(active != lastActive || firstTime)
		{
			currentActive = active;
			if(active)
			{
				// The previous icon goes back to the pool before the one for this instance's
				// spawner prefabIcon is fetched. The new icon stays hidden until SetGraphics shows
				// it.
				if(meshIcon)
					ObjectPool.instance.PoolObject(meshIcon);
				meshIcon = ObjectPool.instance.GetObjectForType(GameManager.gameManager.hazardSpawnerObjs[gameInstance].GetComponent<InstanceSpawnScript>().prefabIcon.name, false);
				meshIcon.transform.parent = crossHairObj.transform;
				meshIcon.transform.localPosition = Vector3.zero;
				meshIcon.transform.localEulerAngles = Vector3.zero;
				meshIcon.transform.localScale = Vector3.one;
				meshIcon.SetActive(false);
			}
			else
			{
				blinkRender.enabled = false;
			}

			if(!firstTime)
			{
				// The running fade is stopped first so two fades never fight over the scale.
				// Starting by name is what lets StopCoroutine find it.
				StopCoroutine ("fade");
				StartCoroutine ("fade");
			}
			else
			{
				firstTime = false;
				SetGraphics(active);
			}
		}
		
		lastActive = active;
	}

	void SetGraphics(bool active) {
		if(numberRender)
			numberRender.enabled = active;

		arrowRender.enabled = active;
		arrowRenderBG.enabled = active;
		if(meshIcon)
			meshIcon.SetActive(active);
		blinkRender.enabled = false;
	}

	public void MoveTo(float yVal) 
	{
		// A repeated target is skipped so a tween already running is not restarted. Otherwise the
		// old tween is cancelled by its id.
		if(yVal != yPos) {
			LeanTween.cancel(gameObject, leanTweenMoveY);
			leanTweenMoveY = LeanTween.moveY(gameObject, yVal, 0.3f).setEase(LeanTweenType.easeOutQuad).uniqueId;
			yPos = yVal;
		}			
	}

	public void SetReload(float last, float cooldown)
	{
		progressbar.UpdateBar (last, cooldown);

		// For example, with last 10 and cooldown 2 the arrow turns opaque from Time.time 12.
		// Before that it sits at half alpha.
		if(Time.time >= last + cooldown)
		{
			Color c = arrowRender.material.GetColor("_Color");
			c.a = 1;
			arrowRender.material.SetColor("_Color", c);
			if(arrowRender.enabled && bBlink)
			{
				// readyTime is only set on the frame the overlay first appears, so the pulse
				// starts from that moment.
				if(!blinkRender.enabled)
					readyTime = Time.time;
				// The alpha is |sin((readyTime - t)*3 + 0.2)|. It starts near 0.2 and peaks
				// roughly every 1.05 seconds.
				c.a = Mathf.Abs(Mathf.Sin((readyTime - Time.time) * 3 + 0.2f));
				// A rumble starts near each peak. The rumbleing flag blocks a restart during the
				// coroutine's 0.6 s wait.
				if(!rumbleing && Mathf.Abs(Mathf.Sin((readyTime - Time.time) * 3 + 0.2f)) > 0.98f)
		        	StartCoroutine("Rumble");
				blinkRender.enabled = true;
				blinkRender.material.SetColor("_Color",c);
				// The bar hides once the marker has been ready for more than a second.
				if(Time.time - readyTime > 1) {
					progressbar.ShowProgressBar(false);
				}
			}
		}
		else
		{
			Color c = arrowRender.material.GetColor("_Color");
			c.a = 0.5f;
			arrowRender.material.SetColor("_Color",c);
		}
	}

	IEnumerator Rumble() {
		rumbleing = true;
		rumbles++;
		// The counter keeps rising, so only the first three peaks after activation shake the
		// controller.
		if(rumbles < 4)
			playerMove.StartRumble(0.5f,0.2f);
		yield return new WaitForSeconds(0.6f);
		rumbleing = false;
	}
	
	IEnumerator fade() {
		// On deactivation the marker shrinks for 0.5 s before SetGraphics hides it.
		if(!currentActive)
		{
			progressbar.ShowProgressBar(false);
			crossHairObj.transform.localScale = new Vector3(1f,1f,1f);
			LeanTween.scale(crossHairObj, new Vector3(0.01f,0.01f,0.01f), 0.5f).setEase(LeanTweenType.easeSpring);
			yield return new WaitForSeconds(0.5f);
			
		}
		else
		{
			yield return new WaitForSeconds(2.5f);
			// If the round ended during the 2.5 s wait, the marker is treated as inactive and
			// stays hidden.
			if(GameManager.gameManager.roundEnded)
			{
				currentActive = false;
			}
		}
		
		SetGraphics(currentActive);
		if(currentActive)
		{
			// On activation it springs from tiny to full size, and the bar reappears halfway
			// through.
			crossHairObj.transform.localScale = new Vector3(0.01f,0.01f,0.01f);
			LeanTween.scale(crossHairObj, new Vector3(1f,1f,1f), 1f).setEase(LeanTweenType.easeSpring);
			yield return new WaitForSeconds(0.5f);
			progressbar.ShowProgressBar(true);
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(1.0f);
	}
}
