/*
 * A help screen that offers only a Back prompt and overrides directional input with an empty
 * method, so the active link never moves.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class Menu2DHowToPlay : Menu2D
{
	public override void SetMenuButtons()
	{
		base.SetMenuButtons();
		MenuManager.menuManager.SetMenuButtonsList(new List<string>{ "Back", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
		MenuManager.menuManager.UpdateMenuButtons(false);
	}

	public override void ChangeActiveLink (Vector2 dirVector, int controller)
	{
		
	}							
}
