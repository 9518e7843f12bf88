using UnityEngine;

/// <summary>
/// What the console cannot show of the menus: they highlight the chosen entry by colour and scale,
/// so a line "> entry" is written whenever the highlighted entry of the menu on show (or of its
/// pop-up) changes.
/// </summary>
public static class ConsoleScreen
{
	static GameObject shown;

	public static void Attach ()
	{
		EngineHost.frameStarted += ShowHighlight;
	}

	static void ShowHighlight ()
	{
		MenuObj menu = MenuManager.menuManager ? MenuManager.menuManager.GetActiveMenu () : null;
		if (menu && menu.popUpMenu && menu.popUpMenu.gameObject.activeInHierarchy)
			menu = menu.popUpMenu;
		GameObject link = menu && menu.activeLink && menu.activeLink.activeInHierarchy ? menu.activeLink : null;
		if (link == shown)
			return;
		shown = link;
		string text = link ? Text (link) : null;
		if (!string.IsNullOrEmpty (text))
			EngineHost.Show ("> " + text);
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
