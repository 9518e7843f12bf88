// Stands in for 2D Toolkit's tk2dTextMesh: a text mesh that keeps its text, colour, scale, anchor
// and font, and, as there is no renderer, shows its text on the console when it is committed while
// its object is active in the hierarchy (the console is the screen).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	// Without glyph data every character takes a fixed advance, and a line a fixed height, in
	// local units at scale 1.
	const float CharAdvance = 0.5f;
	const float LineHeight = 1f;

	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public tk2dFontData font;
	public float LineSpacing;

	bool dirty;
	bool shown;
	string shownText;

	public string text
	{
		get { return _text; }
		set { _text = value; dirty = true; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; dirty = true; }
	}

	/// <summary>
	/// The text as the mesh lays it out.
	/// </summary>
	public string FormattedText
	{
		get { return FormatText(_text); }
	}

	/// <summary>
	/// Lays a string out as this mesh would. No wrap width is set on any mesh, so the lines are the
	/// string's own.
	/// </summary>
	public string FormatText(string unformattedString)
	{
		return unformattedString ?? "";
	}

	/// <summary>
	/// Measures the string as this mesh would draw it: its longest line in characters times the
	/// advance, its lines times the line height (plus LineSpacing between lines), times the scale.
	/// </summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = FormatText(str).Split('\n');
		int longest = 0;
		foreach(string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		float width = longest * CharAdvance * scale.x;
		float height = (lines.Length * LineHeight + (lines.Length - 1) * LineSpacing) * scale.y;
		return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
	}

	/// <summary>
	/// Builds the mesh: shows the text, one line on the console, if the object is active in the
	/// hierarchy and the text changed or the object became visible since it was last shown.
	/// </summary>
	public void Commit()
	{
		dirty = false;
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		string formatted = FormatText(_text);
		if(shown && formatted == shownText)
		{
			return;
		}
		shown = true;
		shownText = formatted;
		string line = formatted.Replace("\r", "").Replace('\n', ' ').Trim();
		if(line.Length > 0)
		{
			EngineHost.Show(line);
		}
	}

	void OnEnable()
	{
		dirty = true;
	}

	void OnDisable()
	{
		shown = false;
	}

	// A change not committed by its setter's caller is committed at the end of the frame.
	void LateUpdate()
	{
		if(dirty)
		{
			Commit();
		}
	}
}
