/*
 * Runs the title screen. Activation rebuilds the character that the logo animation hits, plays
 * that animation, scales in the subtitle and then the press-start text, and keeps the text
 * pulsing. It also starts a 40-second timer that hides the background mask and starts the demo.
 * Each frame, Update checks for any button or held mouse button while no transaction is in
 * progress. When it finds one, it stops the timer and moves to the main menu. Any link press
 * restarts the timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu3DPressStart : Menu3D
{
	public LogoAnimator logoAnimator;

	public MenuObj mainMenu;

	public GameObject hitCharacterPrefab;

	public GameObject hitCharacter;

	public GameObject pressStartObj;

	public GameObject subTitleObj;

	public override void InstantiateMenu()
	{
		base.InstantiateMenu();
        // The subtitle sprite comes from the menu manager at setup, so it is set once rather than
        // on every activation.
        subTitleObj.transform.GetChild(0).GetComponent<tk2dSprite>().SetSprite(MenuManager.menuManager.GetSubtitleString());
	}

	public override void ActivateMenu()
	{
		base.ActivateMenu();
        ResetHitCharacter();
        // The fresh character is passed in so the logo animation acts on the instance created just
        // above, not on one already destroyed.
        logoAnimator.PlayPriritixAnimation(hitCharacter.GetComponent<LogoHitCharacter>());
		StartCoroutine(SpawnText());
        // Started by name because Unity's StopCoroutine(string) only stops coroutines started by
        // name, which Update and PressLink rely on.
        StartCoroutine("WaitForDemoMode");
		// Pending tweens are cancelled before the scales are reset, so a tween from an earlier
		// activation cannot overwrite the collapsed scale that SpawnText grows from.
		LeanTween.cancel(pressStartObj);
		LeanTween.cancel(subTitleObj);
		subTitleObj.transform.localScale = new Vector3(0f, 0.2f, 1f);
		pressStartObj.transform.localScale = new Vector3(0f, 0.2f, 1f);
		pressStartObj.transform.GetChild(0).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_pressStart;
		pressStartObj.transform.GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_pressStart;
		MenuManager.menuManager.SetBlurOffAfter(true, 0f);
		MenuManager.menuManager.SetWorldCameraAfter(true, 0f);
	}

    IEnumerator WaitForDemoMode()
    {
        yield return new WaitForSeconds(40f);
        MenuManager.menuManager.SetBackgroundMask(false, false);
        MenuManager.menuManager.StartDemo();
    }

    /// <summary>
    /// Destroys any previous instance before spawning, so repeated activations leave only one
    /// character under this menu.
    /// </summary>
    void ResetHitCharacter()
    {
        if (hitCharacter)
        {
            Destroy(hitCharacter);
        }
        hitCharacter = Instantiate(hitCharacterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        hitCharacter.transform.parent = transform;
        hitCharacter.transform.localPosition = new Vector3(12.15381f, -9.604313f, 81.42695f);
        hitCharacter.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
    }

	public override void SetMenuButtons()
	{
		base.SetMenuButtons();
		List<string> buttonNames = new List<string> { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
		MenuManager.menuManager.SetMenuButtonsList(buttonNames);
		MenuManager.menuManager.UpdateMenuButtons(false);
	}

	/// <summary>
	/// After a 2.5 s delay it pops the subtitle, then 1.1 s later the press-start text. It then
	/// loops without end: it shrinks the text to 96% over 0.3 s, springs it back, and waits 1 s
	/// between pulses. The tweens ignore time scale.
	/// </summary>
	IEnumerator SpawnText()
	{
		yield return new WaitForSeconds(2.5f);
		LeanTween.scale(subTitleObj, Vector3.one, 0.35f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
		yield return new WaitForSeconds(1.1f);
		LeanTween.scale(pressStartObj, Vector3.one, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
		yield return new WaitForSeconds(1f);
		while (true)
		{
			yield return new WaitForSeconds(1f);
			LeanTween.scale(pressStartObj, Vector3.one * 0.96f, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.3f);
			LeanTween.scale(pressStartObj, Vector3.one, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
			yield return new WaitForSeconds(1f);
		}
	}

	private void Update()
	{
		// GetMouseButton is true on every frame the button is held, so mouse input counts only
		// when the menu manager allows mouse control.
		if (!GameManager.gameManager.transactionManager.isTransactionInProgress() && (Controls.GetAnyButton(1) || (MenuManager.menuManager.allowMouseControl && Input.GetMouseButton(0))))
		{
            StopCoroutine("WaitForDemoMode");
			(mainMenu as Menu3DMain).StartUpLogo();
			MenuManager.menuManager.SetBackgroundMask(false, false);
			MenuManager.menuManager.SetBlurOffAfter(false, 0.2f);
			MenuManager.menuManager.SetWorldCameraAfter(false, 0.2f);
			MenuManager.menuManager.ChangeMenu(mainMenu, true);
			MenuManager.menuManager.SetAllLastPress();
		}
	}

    /// <summary>
    /// Stopping before starting keeps a single 40-second countdown, so any link press counts as
    /// activity and pushes the demo back.
    /// </summary>
    public override void PressLink(int controller)
    {
        StopCoroutine("WaitForDemoMode");
        StartCoroutine("WaitForDemoMode");
    }
}
