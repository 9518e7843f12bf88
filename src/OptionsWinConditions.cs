using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Win conditions page of the level options, one row: points to win, then the score method as a
/// pair, Winner (one point for the winning side) and Survivor (one point per survivor). The
/// method in use shows its enabled object; the level select copies entry 2 when Survivor is set.
/// </summary>
public class OptionsWinConditions : MenuOptions {

	public GameObject WinCondition1;	// Points to win
	public GameObject WinCondition2;	// Winner
	public GameObject WinCondition3;	// Survivor

	public override void InstantiateOptions()
	{
		base.InstantiateOptions();

		InstantiateHeadline("Win Conditions", 0);

		List<OptionEntry> newRow = new List<OptionEntry>();
		newRow.Add(SpawnOption(WinCondition1, "Points To Win"));
		newRow.Add(SpawnOption(WinCondition2, "One point for the winning team"));
		newRow.Add(SpawnOption(WinCondition3, "One point for every survivor"));
		optionList.Add(newRow);

		SpawnSubHeadline("Points To Win", WinCondition1.transform.localPosition - new Vector3(0, 3, 0));
		SpawnSubHeadline("Points Mode", WinCondition2.transform.localPosition - new Vector3(0, 3, 0));

		rowPosition.Add(0);
	}

	public override void ActivateOptions()
	{
		base.ActivateOptions();
		UpdateOptions(true);
	}

	public override void PressLink()
	{
		Options.MatchOptions m = Options.currentMatchOptions;
		if (currentOption == 0)
		{
			// Each press adds one point, from 1 up to 10 and back to 1.
			m.pointsToWin++;
			if (m.pointsToWin > 10)
				m.pointsToWin = 1;
		}
		else if (currentOption == 1)
		{
			m.scoreMethod = Options.ScoreMethod.Winner;
		}
		else if (currentOption == 2)
		{
			m.scoreMethod = Options.ScoreMethod.Survivor;
		}
		UpdateOptions(false);
	}

	public override void SetToDefault()
	{
		Options.currentMatchOptions.pointsToWin = 5;
		Options.currentMatchOptions.scoreMethod = Options.ScoreMethod.Winner;
		UpdateOptions(false);
	}

	void UpdateOptions(bool fast)
	{
		UpdateToopTipString(optionList[0][0].tooltipObj, LanguageManager.languageManager.GetToolTip("Points To Win") + " " + Options.currentMatchOptions.pointsToWin);
		SetOptionEnable(0, 1, Options.currentMatchOptions.scoreMethod != Options.ScoreMethod.Winner, fast);
		SetOptionEnable(0, 2, Options.currentMatchOptions.scoreMethod != Options.ScoreMethod.Survivor, fast);
	}

	/// <summary>
	/// The option object needs at least two children: child 1 is its enabled object.
	/// </summary>
	OptionEntry SpawnOption(GameObject obj, string tooltip)
	{
		OptionEntry newEntry = new OptionEntry();
		newEntry.optionObj = obj;
		SetLayerRecursively(newEntry.optionObj, 28);

		newEntry.tooltipObj = CreateTooptip(tooltip);
		newEntry.tooltipObj.transform.parent = menuLinksAnchor;
		newEntry.tooltipObj.transform.localPosition = obj.transform.localPosition + new Vector3(0, 3.25f, -10f);
		newEntry.tooltipObj.transform.localScale = Vector3.zero;
		newEntry.highlighScaleX = 1.55f;
		newEntry.highlighScaleY = 1.3f;
		newEntry.enabledObj = newEntry.optionObj.transform.GetChild(1).gameObject;
		return newEntry;
	}
}
