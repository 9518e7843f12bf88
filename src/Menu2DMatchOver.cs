/*
 * Shows a "Match Over" title over three links: the first and second call RestartToMain(true), the
 * second after moving the replay to another level, the third calls RestartToMain(false), and Back
 * does nothing.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class Menu2DMatchOver : Menu2D
{
	public override void ActivateMenu()
	{
		base.ActivateMenu();

		GameObject o = GameManager.gameManager.text3DManager.SpawnText3D (LanguageManager.languageManager.GetMenuName("Match Over"), MenuManager.menuManager.highlight3D, Vector3.zero, 0, 0.8f, Text3DManager.Text3DAlign.Center, false);
		o.transform.parent = transform;
		o.transform.localPosition = menuLinksAnchor.localPosition;
		// Only the anchor's z is kept; x and y are fixed at 0 and 5.8.
		o.transform.localPosition = new Vector3(0, 5.8f, o.transform.localPosition.z);
		GameManager.gameManager.text3DManager.StartText3D(o, 450);

		MenuManager.menuManager.SetBackgroundMask(true, true);
	}

	public override void SetMenuButtons()
	{
		base.SetMenuButtons();
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select"});
		MenuManager.menuManager.UpdateMenuButtons(false);
	}

	public override void PressLink (int controller)
	{
		int activeLinkIndex = menuLinks.IndexOf(activeLink);					
		if(activeLinkIndex == 0)
		{
			GameManager.gameManager.RestartToMain(true);
		}
		else if(activeLinkIndex == 1)
		{
			int previousLevel = GameManager.replay.level;

			// The level steps forward and wraps: with 5 levels, level 4 becomes 0. With
			// randomLevel set it is instead drawn from 0 to 4 and redrawn until it differs from
			// the previous level.
			GameManager.replay.level++;
			if(GameManager.replay.level > GameManager.gameManager.levels.Count -1)
			{
				GameManager.replay.level = 0;
			}
			if (GameManager.replay.randomLevel)
			{
				GameManager.replay.level = UnityEngine.Random.Range(0, 5);
				while (GameManager.replay.level == previousLevel)
				{
					GameManager.replay.level = UnityEngine.Random.Range(0, 5);
				}
			}
			

			GameManager.gameManager.RestartToMain(true);
		}
		else if(activeLinkIndex == 2)
		{
			GameManager.gameManager.RestartToMain(false);
		}		

	}

	public override void PressBack (int controller)
	{
	}		
}
