using System.Reflection;
using UnityEngine;

/// <summary>
/// What the console cannot show of the menus: they highlight the chosen entry by colour and scale,
/// so a line "> entry" is written whenever the highlighted entry of the menu on show (or of its
/// pop-up, or of its open options panel) changes. A panel's entry reads as its tooltip; a volume
/// slider adds the segments it lights, a zoom button the picture's size, a bot's difficulty the
/// skulls it lights. In the character select each joined controller has a cursor of its own: its
/// character, once picked marked "selected", after the controller's number from 2 on. The dialog
/// box of a cutscene or of a challenge's line shows each new line as it comes: "> " and its text,
/// or the line's place in its dialogue ("> line 3") for a line with no text.
/// </summary>
public static class ConsoleScreen
{
	static string shown;
	static readonly string[] cursors = new string[8];
	static readonly FieldInfo currentLine = typeof (DialogManager).GetField ("currentDialouge", BindingFlags.NonPublic | BindingFlags.Instance);
	static object line;
	static int lines;

	public static void Attach ()
	{
		EngineHost.frameStarted += ShowHighlight;
		EngineHost.frameStarted += ShowLine;
	}

	static void ShowLine ()
	{
		DialogManager dialog = DialogManager.dialogManager;
		if (!dialog || !dialog.dialogActive) {
			lines = 0;
			return;
		}
		object current = currentLine.GetValue (dialog);
		if (current == null || current == line)
			return;
		line = current;
		string text = ((DialoguerTextData)current).text;
		EngineHost.Show ("> " + (text.Length > 0 ? text : "line " + ++lines));
	}

	static void ShowHighlight ()
	{
		MenuObj menu = MenuManager.menuManager ? MenuManager.menuManager.GetActiveMenu () : null;
		if (menu && menu.popUpMenu && menu.popUpMenu.gameObject.activeInHierarchy)
			menu = menu.popUpMenu;
		Menu3DCharacterSelect characters = menu as Menu3DCharacterSelect;
		for (int c = 0; c < cursors.Length; c++) {
			string cursor = characters && c < characters.playerJoined.Count && characters.playerJoined [c] ? Cursor (characters, c) : null;
			if (cursor != cursors [c] && cursor != null)
				EngineHost.Show ("> " + (c > 0 ? (c + 1) + " " : "") + cursor);
			cursors [c] = cursor;
		}
		MenuOptions[] panels = menu ? menu.GetComponentsInChildren<MenuOptions> () : new MenuOptions[0];
		string text = panels.Length > 0 ? Entry (panels [0]) : Link (menu);
		if (text == shown)
			return;
		shown = text;
		if (!string.IsNullOrEmpty (text))
			EngineHost.Show ("> " + text);
	}

	static string Cursor (Menu3DCharacterSelect menu, int controller)
	{
		PlayerPublic.Character character = PlayerPublic.playerPublic.characters [menu.characterOrder [menu.activeCharacters [controller]]];
		return character.characterName + (menu.playerSelected [controller] ? " selected" : "");
	}

	static string Link (MenuObj menu)
	{
		if (!menu || !menu.activeLink || !menu.activeLink.activeInHierarchy)
			return null;
		string text = Text (menu.activeLink);
		Menu2DAddBot addBot = menu as Menu2DAddBot;
		if (addBot && menu.menuLinks.IndexOf (menu.activeLink) == (addBot.FFA ? 0 : 1)) {
			int lit = 0;
			foreach (GameObject skull in addBot.difficultySkulls)
				if (!skull.transform.GetChild (0).GetComponent<Renderer> ().material.GetTexture ("_DecalTex"))
					lit++;
			text += " " + lit + "/" + addBot.difficultySkulls.Count;
		}
		return text;
	}

	static string Entry (MenuOptions panel)
	{
		if (panel.optionList.Count == 0)
			return null;
		MenuOptions.OptionEntry entry = panel.optionList [panel.currentOptionList] [panel.currentOption];
		string text = entry.tooltipObj ? Text (entry.tooltipObj.transform.GetChild (1).gameObject) : null;
		OptionsAudio audio = panel as OptionsAudio;
		if (audio) {
			int lit = 0;
			for (int i = 0; i < 9; i++)
				if (entry.optionObj.transform.GetChild (i).GetComponent<Renderer> ().material.color == audio.audioActive)
					lit++;
			text += " " + lit + "/9";
		}
		else if (panel is OptionsVideo && panel.currentOptionList == 2)
			text += " " + Mathf.RoundToInt (CameraAspectRatio.zoomValue * 100) + "%";
		return text;
	}

	/// <summary>
	/// A 3D link is a TextMesh, a 2D link a tk2dTextMesh; looked up without making blanks.
	/// </summary>
	static string Text (GameObject link)
	{
		TextMesh[] mesh = link.GetComponents<TextMesh> ();
		if (mesh.Length > 0)
			return mesh [0].text;
		tk2dTextMesh[] mesh2D = link.GetComponents<tk2dTextMesh> ();
		return mesh2D.Length > 0 ? mesh2D [0].text : null;
	}
}
