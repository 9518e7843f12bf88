using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mouse targets of a menu whose choices are not its links (the character grid): each target is a
/// transform whose x and y scale give the size of its screen rectangle, and an index the menu
/// reads back through MouseChangeActiveLink.
/// </summary>
public class MenuMouseControl : MonoBehaviour {

	public List<MouseLink> mouseLinks = new List<MouseLink>();

	[System.Serializable]
	public class MouseLink {
		public Transform t;
		public int index;
		[System.NonSerialized]
		public Rect rect;

		public MouseLink(Transform t, int index) {
			this.t = t;
			this.index = index;
		}
	}

	/// <summary>
	/// Centres each rectangle on where the foreground camera sees its transform, sized like the
	/// menus' own rectangles.
	/// </summary>
	public void CalculateRects() {
		for (int i = 0; i < mouseLinks.Count; i++) {
			Rect r = new Rect();
			r.width = mouseLinks[i].t.localScale.x * MenuManager.mouseScale * MenuManager.mouseRatio;
			r.height = mouseLinks[i].t.localScale.y * MenuManager.mouseScale * MenuManager.mouseRatio;
			Vector3 centre = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(mouseLinks[i].t.position);
			r.x = centre.x - r.width / 2;
			r.y = centre.y - r.height / 2;
			mouseLinks[i].rect = r;
		}
	}
}
