using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level options page that switches events on and off, one row per level and one button per entry:
/// the harassments eliminated players send (the level's spawnInstances) when harassments is set,
/// else the level hazards. Edits Options.currentMatchOptions.levelEventsOn or levelHazardsOn, which
/// are indexed like the rows. A switched-off entry shows its enabled object.
/// </summary>
public class OptionsHazards : MenuOptions {

	/// <summary>
	/// Button made for each entry: child 0 holds the icon sprite and child 1 the enabled object.
	/// The level select makes its hazard icons from it too.
	/// </summary>
	public GameObject buttonPrefab;
	public bool harassments;

	public override void InstantiateOptions()
	{
		base.InstantiateOptions();

		InstantiateHeadline(harassments ? "Harassments" : "Level Hazards", 0);

		// Every level needs at least one entry, because the option grid can't stand on an empty
		// row.
		List<LevelOptions> levels = GameManager.gameManager.levels;
		for (int level = 0; level < levels.Count; level++)
		{
			List<OptionEntry> newRow = new List<OptionEntry>();
			int count = harassments ? levels[level].spawnInstances.Count : levels[level].levelHazards.Count;
			for (int i = 0; i < count; i++)
			{
				newRow.Add(SpawnButton(level, i));
			}
			optionList.Add(newRow);
			rowPosition.Add(0);
		}
	}

	public override void ActivateOptions()
	{
		base.ActivateOptions();
		UpdateOptions(true);
	}

	public override void PressLink()
	{
		bool[] row = GetLevelsOn()[currentOptionList];
		row[currentOption] = !row[currentOption];
		UpdateOptions(false);
	}

	public override void SetToDefault()
	{
		bool[][] levelsOn = GetLevelsOn();
		for (int level = 0; level < levelsOn.Length; level++)
		{
			for (int i = 0; i < levelsOn[level].Length; i++)
			{
				levelsOn[level][i] = true;
			}
		}
		UpdateOptions(false);
	}

	/// <summary>
	/// The sprite name of a level hazard's icon is the hazard's name.
	/// </summary>
	public string GetHazardString(int level, int hazard)
	{
		return GameManager.gameManager.levels[level].levelHazards[hazard].name;
	}

	bool[][] GetLevelsOn()
	{
		return harassments ? Options.currentMatchOptions.levelEventsOn : Options.currentMatchOptions.levelHazardsOn;
	}

	void UpdateOptions(bool fast)
	{
		bool[][] levelsOn = GetLevelsOn();
		for (int level = 0; level < optionList.Count; level++)
		{
			for (int i = 0; i < optionList[level].Count; i++)
			{
				SetOptionEnable(level, i, levelsOn[level][i], fast);
				UpdateToopTipString(optionList[level][i].tooltipObj, LanguageManager.languageManager.GetToolTip(GetName(level, i)) + " " + (levelsOn[level][i] ? s_On : s_Off));
			}
		}
	}

	/// <summary>
	/// The tooltip of an entry is looked up by its name: the harassment's object name or the
	/// hazard's name.
	/// </summary>
	string GetName(int level, int i)
	{
		return harassments ? GameManager.gameManager.levels[level].spawnInstances[i].name : GetHazardString(level, i);
	}

	/// <summary>
	/// Buttons sit 4 units apart, a row per level below the headline.
	/// </summary>
	OptionEntry SpawnButton(int level, int i)
	{
		OptionEntry newEntry = new OptionEntry();
		newEntry.optionObj = Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		newEntry.optionObj.transform.parent = menuLinksAnchor;
		newEntry.optionObj.transform.localPosition = new Vector3(-4f + 4f * i, -4f * (level + 1), 0);
		newEntry.optionObj.SetActive(true);
		newEntry.optionObj.transform.GetChild(0).GetComponent<tk2dSprite>().SetSprite(harassments ? GameManager.gameManager.levels[level].spawnInstances[i].GetComponent<InstanceSpawnScript>().prefabIcon.name : GetHazardString(level, i));
		SetLayerRecursively(newEntry.optionObj, 28);

		newEntry.tooltipObj = CreateTooptip(GetName(level, i));
		newEntry.tooltipObj.transform.parent = menuLinksAnchor;
		newEntry.tooltipObj.transform.localPosition = newEntry.optionObj.transform.localPosition + new Vector3(0, 3.25f, -10f);
		newEntry.tooltipObj.transform.localScale = Vector3.zero;
		newEntry.highlighScaleX = 1.2f;
		newEntry.highlighScaleY = 1.2f;
		newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;
		return newEntry;
	}
}
