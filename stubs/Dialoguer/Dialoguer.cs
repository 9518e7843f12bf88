// Stands in for Dialoguer, the dialogue system, as the game customised it: it reads the game's
// dialogues from Resources/Dialoguer/dialogues.xml and runs one dialogue at a time phase by phase,
// raising the DialoguerEvents the game listens to.
//
// The data file, plain XML:
//   <dialogues>
//     <dialogue id="0" name="Generic"> phases... </dialogue>
//   </dialogues>
// A dialogue is a list of phases, run in order; any phase may carry label="..." for a goto.
//   <text speaker="1" dialogTime="2" ...>Line</text>
//       A text phase: raises onTextPhase and waits for ContinueDialogue. Its attributes set the
//       DialoguerTextData fields of the same name (enums by member name); the element's text is
//       the line. goto="label" continues there instead of with the next phase.
//   <choice ...>Question<option goto="label">Answer</option>...</choice>
//       A branched text phase: like text, with the options as choices; ContinueDialogue(i)
//       continues at option i's goto (or the next phase).
//   <message message="Shake" metadata=""/>   raises onMessageEvent and goes on.
//   <wait seconds="1.5"/>   raises onWaitStart, and onWaitComplete after that much game time.
//   <if global="f1" equals="2" goto="label"/>   goes to label if the global holds the value.
//   <end/>   ends the dialogue (so does running past the last phase).
// Globals are named by kind and index: f0 (float), b0 (boolean, true/false), s0 (string). In a
// line, {f1}, {b0} or {s0} is replaced by the global's value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public static class Dialoguer
{
	public static readonly DialoguerEvents events = new DialoguerEvents();

	static Dictionary<int, List<XmlElement>> dialogues = new Dictionary<int, List<XmlElement>>();
	static Dictionary<string, int> dialogueIds = new Dictionary<string, int>();
	static readonly Dictionary<string, string> globals = new Dictionary<string, string>();

	// The running dialogue: its phases and the current one. run counts the starts, so a listener
	// that starts another dialogue stops the walk of the one that raised the event.
	static List<XmlElement> phases;
	static int phase;
	static int run;
	static bool windowOpen;
	static float waitUntil;

	/// <summary>
	/// Reads the dialogues; a fresh start: no dialogue running, every global at its default.
	/// </summary>
	public static void Initialize()
	{
		EngineHost.frameStarted -= Tick;
		phases = null;
		globals.Clear();
		dialogues = new Dictionary<int, List<XmlElement>>();
		dialogueIds = new Dictionary<string, int>();

		TextAsset data = Resources.Load<TextAsset>("Dialoguer/dialogues");
		if(data == null)
		{
			Debug.LogError("Dialoguer: no dialogue data at Resources/Dialoguer/dialogues");
			return;
		}

		XmlDocument document = new XmlDocument();
		document.LoadXml(data.text);
		foreach(XmlNode node in document.DocumentElement.ChildNodes)
		{
			XmlElement dialogue = node as XmlElement;
			if(dialogue == null || dialogue.Name != "dialogue")
			{
				continue;
			}
			int id = int.Parse(dialogue.GetAttribute("id"), CultureInfo.InvariantCulture);
			List<XmlElement> list = new List<XmlElement>();
			foreach(XmlNode child in dialogue.ChildNodes)
			{
				if(child is XmlElement)
				{
					list.Add((XmlElement)child);
				}
			}
			dialogues[id] = list;
			dialogueIds[dialogue.GetAttribute("name")] = id;
		}
	}

	/// <summary>
	/// The id of the dialogue of that name, or -1 if there is none.
	/// </summary>
	public static int GetDialougeID(string dialogueName)
	{
		int id;
		if(dialogueIds.TryGetValue(dialogueName, out id))
		{
			return id;
		}
		Debug.LogWarning("Dialoguer: no dialogue named " + dialogueName);
		return -1;
	}

	public static void SetGlobalFloat(int globalId, float value)
	{
		globals["f" + globalId] = value.ToString(CultureInfo.InvariantCulture);
	}

	public static void SetGlobalBoolean(int globalId, bool value)
	{
		globals["b" + globalId] = value ? "true" : "false";
	}

	public static void SetGlobalString(int globalId, string value)
	{
		globals["s" + globalId] = value ?? "";
	}

	/// <summary>
	/// Starts a dialogue, in place of any that is running. A dialogue with no phases (or an id
	/// with no dialogue) starts and ends at once.
	/// </summary>
	public static void StartDialogue(int dialogueId)
	{
		EngineHost.frameStarted -= Tick;
		int thisRun = ++run;
		windowOpen = false;

		List<XmlElement> list;
		if(!dialogues.TryGetValue(dialogueId, out list))
		{
			// -1 is GetDialougeID's answer for a name it did not find, which it reported.
			if(dialogueId != -1)
			{
				Debug.LogWarning("Dialoguer: no dialogue " + dialogueId);
			}
			list = new List<XmlElement>();
		}
		phases = list;
		phase = 0;

		events.Started();
		if(thisRun == run)
		{
			Walk(thisRun);
		}
	}

	/// <summary>
	/// Moves on from the text phase shown last; choice picks the option of a branched text phase.
	/// Outside a text phase (waiting, or no dialogue running) it does nothing.
	/// </summary>
	public static void ContinueDialogue(int choice)
	{
		if(phases == null || phase >= phases.Count)
		{
			return;
		}
		XmlElement current = phases[phase];
		if(current.Name == "text")
		{
			phase = Next(current);
		}
		else if(current.Name == "choice")
		{
			phase = Next(Options(current)[choice]);
		}
		else
		{
			return;
		}
		Walk(run);
	}

	// Runs phases until one waits (text, choice, wait) or the dialogue ends.
	static void Walk(int thisRun)
	{
		while(thisRun == run && phases != null)
		{
			if(phase >= phases.Count)
			{
				End();
				return;
			}
			XmlElement current = phases[phase];
			switch(current.Name)
			{
				case "text":
				case "choice":
					windowOpen = true;
					events.TextPhase(TextData(current));
					return;
				case "message":
					phase++;
					events.MessageEvent(current.GetAttribute("message"), current.GetAttribute("metadata"));
					break;
				case "wait":
					waitUntil = Time.time + float.Parse(current.GetAttribute("seconds"), CultureInfo.InvariantCulture);
					EngineHost.frameStarted += Tick;
					events.WaitStart();
					return;
				case "if":
					phase = Holds(current.GetAttribute("global"), current.GetAttribute("equals")) ? Next(current) : phase + 1;
					break;
				case "end":
					End();
					return;
				default:
					Debug.LogError("Dialoguer: unknown phase <" + current.Name + ">");
					End();
					return;
			}
		}
	}

	static void Tick()
	{
		if(Time.time < waitUntil)
		{
			return;
		}
		EngineHost.frameStarted -= Tick;
		int thisRun = run;
		phase++;
		events.WaitComplete();
		if(thisRun == run)
		{
			Walk(thisRun);
		}
	}

	static void End()
	{
		phases = null;
		if(windowOpen)
		{
			windowOpen = false;
			events.WindowClose();
		}
		events.Ended();
	}

	// The phase after this one: its goto label, else the next in the list.
	static int Next(XmlElement element)
	{
		string label = element.GetAttribute("goto");
		if(label.Length == 0)
		{
			return phase + 1;
		}
		for(int i = 0; i < phases.Count; i++)
		{
			if(phases[i].GetAttribute("label") == label)
			{
				return i;
			}
		}
		Debug.LogError("Dialoguer: no phase labelled " + label);
		return phases.Count;
	}

	static List<XmlElement> Options(XmlElement choice)
	{
		List<XmlElement> options = new List<XmlElement>();
		foreach(XmlNode node in choice.ChildNodes)
		{
			if(node is XmlElement && node.Name == "option")
			{
				options.Add((XmlElement)node);
			}
		}
		return options;
	}

	static DialoguerTextData TextData(XmlElement element)
	{
		DialoguerTextData data = new DialoguerTextData();
		foreach(XmlAttribute attribute in element.Attributes)
		{
			if(attribute.Name == "label" || attribute.Name == "goto")
			{
				continue;
			}
			FieldInfo field = typeof(DialoguerTextData).GetField(attribute.Name);
			if(field == null)
			{
				Debug.LogError("Dialoguer: a line has no field " + attribute.Name);
				continue;
			}
			field.SetValue(data, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, attribute.Value) : Convert.ChangeType(attribute.Value, field.FieldType, CultureInfo.InvariantCulture));
		}

		StringBuilder text = new StringBuilder();
		foreach(XmlNode node in element.ChildNodes)
		{
			if(node is XmlText || node is XmlCDataSection)
			{
				text.Append(node.Value);
			}
		}
		data.text = Fill(text.ToString().Trim());

		if(element.Name == "choice")
		{
			data.windowType = DialoguerTextPhaseType.BranchedText;
			List<XmlElement> options = Options(element);
			data.choices = new string[options.Count];
			for(int i = 0; i < options.Count; i++)
			{
				data.choices[i] = Fill(options[i].InnerText.Trim());
			}
		}
		return data;
	}

	static string Global(string name)
	{
		string value;
		if(globals.TryGetValue(name, out value))
		{
			return value;
		}
		return name.StartsWith("f") ? "0" : name.StartsWith("b") ? "false" : "";
	}

	static bool Holds(string name, string value)
	{
		if(name.StartsWith("f"))
		{
			return float.Parse(Global(name), CultureInfo.InvariantCulture) == float.Parse(value, CultureInfo.InvariantCulture);
		}
		return Global(name) == value;
	}

	static string Fill(string line)
	{
		return Regex.Replace(line, @"\{([fbs]\d+)\}", match => Global(match.Groups[1].Value));
	}
}
