using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spawns the 3D texts of the menus and transitions: one child per letter, each a copy of
/// letterPrefab with its glyph mesh, popped in and out on their z scale. The text object also
/// carries a TextMesh with the whole string.
/// </summary>
public class Text3DManager : MonoBehaviour
{
	public enum Text3DAlign {Left, Center, Right, UpperCenter}

	/// <summary>
	/// A letter: MeshFilter and Renderer. Its mesh is swapped for the glyph in letterMeshes named
	/// after the character, when there is one.
	/// </summary>
	public GameObject letterPrefab;
	public List<Mesh> letterMeshes = new List<Mesh>();

	/// <summary>
	/// Letter scale; z is the depth a started text pops to.
	/// </summary>
	public Vector3 normalScale = new Vector3(16.67077f, 16.67077f, 450f);
	// In the text's own units, before its size.
	public float letterSpacing = 3f;
	public float lineSpacing = 5f;
	public float popTime = 0.3f;

	public Camera text3DCamera;
	private float cameraDepth;

	/// <summary>
	/// Texts spawned here; RemoveAllTexts only takes those still parented to this manager, since
	/// the menus keep theirs.
	/// </summary>
	private List<GameObject> texts = new List<GameObject>();

	void Awake ()
	{
		cameraDepth = text3DCamera.depth;
	}

	/// <summary>
	/// rotation tilts the text about x. A text spawned with start false stays inactive with flat
	/// letters until the caller shows it or calls StartText3D. lineLength above 0 wraps the words
	/// into lines of at most that many characters.
	/// </summary>
	public GameObject SpawnText3D (string text, Color color, Vector3 position, float rotation, float size, Text3DAlign align, bool start = true, int lineLength = -1)
	{
		texts.RemoveAll(t => t == null || t.transform.parent != transform);

		GameObject textObj = new GameObject(text);
		textObj.SetActive(false);
		textObj.transform.parent = transform;
		textObj.transform.localPosition = position;
		textObj.transform.localEulerAngles = new Vector3(rotation, 0f, 0f);
		textObj.transform.localScale = Vector3.one * size;
		textObj.AddComponent<TextMesh>().text = text;

		List<string> lines = SplitLines(text, lineLength);
		for (int l = 0; l < lines.Count; l++)
		{
			float width = (lines[l].Length - 1) * letterSpacing;
			float x = -width / 2f;
			if (align == Text3DAlign.Left)
				x = 0f;
			else if (align == Text3DAlign.Right)
				x = -width;
			// UpperCenter hangs the lines down from the position; the others centre them on it.
			float y = align == Text3DAlign.UpperCenter ? -l * lineSpacing : ((lines.Count - 1) / 2f - l) * lineSpacing;

			for (int i = 0; i < lines[l].Length; i++)
			{
				char c = lines[l][i];
				if (c == ' ')
					continue;

				GameObject letter = Instantiate(letterPrefab) as GameObject;
				letter.name = c.ToString();
				letter.transform.parent = textObj.transform;
				letter.transform.localPosition = new Vector3(x + i * letterSpacing, y, 0f);
				letter.transform.localRotation = Quaternion.identity;
				letter.transform.localScale = new Vector3(normalScale.x, normalScale.y, 0.01f);

				Mesh glyph = FindLetterMesh(letter.name);
				if (glyph)
					letter.GetComponent<MeshFilter>().mesh = glyph;
				letter.GetComponent<Renderer>().material.color = color;
			}
		}

		texts.Add(textObj);

		if (start)
			StartText3D(textObj, -1);

		return textObj;
	}

	List<string> SplitLines (string text, int lineLength)
	{
		List<string> lines = new List<string>();
		foreach (string paragraph in text.Split('\n'))
		{
			string line = string.Empty;
			foreach (string word in paragraph.Split(' '))
			{
				// A word longer than lineLength gets a line of its own.
				if (lineLength > 0 && line.Length > 0 && line.Length + 1 + word.Length > lineLength)
				{
					lines.Add(line);
					line = word;
				}
				else
				{
					line = line.Length > 0 ? line + " " + word : word;
				}
			}
			lines.Add(line);
		}
		return lines;
	}

	Mesh FindLetterMesh (string letter)
	{
		for (int i = 0; i < letterMeshes.Count; i++)
		{
			if (letterMeshes[i] && letterMeshes[i].name == letter)
				return letterMeshes[i];
		}
		return null;
	}

	/// <summary>
	/// Shows the text and pops its letters in random order to the given depth; -1 is the normal
	/// depth. Runs on unscaled time.
	/// </summary>
	public void StartText3D (GameObject textObj, float depth)
	{
		if (depth == -1)
			depth = normalScale.z;

		textObj.SetActive(true);

		Transform t = textObj.transform;
		List<int> order = Menu3DPop.ShuffleList(t.childCount);
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject letter = t.GetChild(order[i]).gameObject;
			LeanTween.cancel(letter);
			letter.transform.localScale = new Vector3(normalScale.x, normalScale.y, 0.01f);
			// One letter starts every 0.02 s.
			LeanTween.scale(letter, new Vector3(normalScale.x, normalScale.y, depth), popTime).setEase(LeanTweenType.easeSpring).setDelay(i * 0.02f).setIgnoreTimeScale(true);
		}
	}

	/// <summary>
	/// Shrinks the letters away over time and then destroys the text.
	/// </summary>
	public void DespawnText3D (GameObject textObj, bool ignoreTimeScale = true, float time = 0.2f)
	{
		if (!textObj)
			return;

		Transform t = textObj.transform;
		if (t.childCount == 0)
		{
			Destroy(textObj);
			return;
		}

		for (int i = 0; i < t.childCount; i++)
		{
			GameObject letter = t.GetChild(i).gameObject;
			LeanTween.cancel(letter);
			LTDescr tween = LeanTween.scale(letter, Vector3.one * 0.01f, time).setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(ignoreTimeScale);
			// The last letter's tween destroys the text, so the wait follows the same clock.
			if (i == t.childCount - 1)
				tween.setOnComplete(() => Destroy(textObj));
		}
	}

	public void DespawnText3DAfter (GameObject textObj, bool ignoreTimeScale, float wait, float time)
	{
		StartCoroutine(DespawnAfter(textObj, ignoreTimeScale, wait, time));
	}

	IEnumerator DespawnAfter (GameObject textObj, bool ignoreTimeScale, float wait, float time)
	{
		float t = 0f;
		while (t < wait)
		{
			yield return 0;
			t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		}
		DespawnText3D(textObj, ignoreTimeScale, time);
	}

	public void DestroyText3D (GameObject textObj)
	{
		Destroy(textObj);
	}

	public void RemoveAllTexts ()
	{
		for (int i = 0; i < texts.Count; i++)
		{
			if (texts[i] && texts[i].transform.parent == transform)
				Destroy(texts[i]);
		}
		texts = new List<GameObject>();
	}

	/// <summary>
	/// Lifts the text camera by 5 with the other overlay cameras, from the depth it started with.
	/// </summary>
	public void MoveCameraDepth (bool set)
	{
		text3DCamera.depth = cameraDepth + (set ? 5 : 0);
	}
}
