using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// General page of the level options: friendly fire, stun time, hit stars and harassment cooldown
/// in row 0, nutshots in row 1. A press changes Options.currentMatchOptions at once. An option that
/// differs from its default shows its enabled object; the level select copies these option objects
/// to list the variations, so the order of the entries is fixed.
/// </summary>
public class OptionsGeneral : MenuOptions {

	public GameObject General1;		// Friendly fire
	public GameObject General2;		// Stun time
	public GameObject General3;		// Hit stars
	public GameObject General4;		// Harassment cooldown
	public GameObject General5;		// Nutshot

	/// <summary>
	/// Tooltip words for the values of stunTime and hazardCooldown, indexed by the value.
	/// </summary>
	private string[] stunTimes = { "Normal", "Off", "Low" };
	private string[] cooldowns = { "Normal", "Slow", "Fast" };

	public override void InstantiateOptions()
	{
		base.InstantiateOptions();

		InstantiateHeadline("General", 0);

		List<OptionEntry> newRow = new List<OptionEntry>();
		newRow.Add(SpawnOption(General1, "Friendly Fire"));
		newRow.Add(SpawnOption(General2, "Stun Time"));
		newRow.Add(SpawnOption(General3, "Hit Stars"));
		newRow.Add(SpawnOption(General4, "Harassment Cooldown"));
		optionList.Add(newRow);

		newRow = new List<OptionEntry>();
		newRow.Add(SpawnOption(General5, "Nutshot"));
		optionList.Add(newRow);

		rowPosition.Add(0);
		rowPosition.Add(0);
	}

	public override void ActivateOptions()
	{
		base.ActivateOptions();
		UpdateOptions(true);
	}

	/// <summary>
	/// On/off options flip; stun time and cooldown step through their three values and wrap.
	/// </summary>
	public override void PressLink()
	{
		Options.MatchOptions m = Options.currentMatchOptions;
		if (currentOptionList == 0)
		{
			if (currentOption == 0)
				m.friendlyFire = !m.friendlyFire;
			else if (currentOption == 1)
				m.stunTime = (m.stunTime + 1) % 3;
			else if (currentOption == 2)
				m.hitStars = !m.hitStars;
			else if (currentOption == 3)
				m.hazardCooldown = (m.hazardCooldown + 1) % 3;
		}
		else if (currentOptionList == 1)
		{
			m.nutshot = !m.nutshot;
		}
		UpdateOptions(false);
	}

	public override void SetToDefault()
	{
		Options.MatchOptions m = Options.currentMatchOptions;
		m.friendlyFire = true;
		m.stunTime = 0;
		m.hitStars = true;
		m.hazardCooldown = 0;
		m.nutshot = true;
		UpdateOptions(false);
	}

	void UpdateOptions(bool fast)
	{
		Options.MatchOptions m = Options.currentMatchOptions;
		SetOption(0, 0, m.friendlyFire, "Friendly Fire", m.friendlyFire ? s_On : s_Off, fast);
		SetOption(0, 1, m.stunTime == 0, "Stun Time", LanguageManager.languageManager.GetToolTip(stunTimes[m.stunTime]), fast);
		SetOption(0, 2, m.hitStars, "Hit Stars", m.hitStars ? s_On : s_Off, fast);
		SetOption(0, 3, m.hazardCooldown == 0, "Harassment Cooldown", LanguageManager.languageManager.GetToolTip(cooldowns[m.hazardCooldown]), fast);
		SetOption(1, 0, m.nutshot, "Nutshot", m.nutshot ? s_On : s_Off, fast);
	}

	/// <summary>
	/// The tooltip reads as the option's name followed by its value, as on the gameplay page.
	/// </summary>
	void SetOption(int list, int option, bool set, string name, string value, bool fast)
	{
		SetOptionEnable(list, option, set, fast);
		UpdateToopTipString(optionList[list][option].tooltipObj, LanguageManager.languageManager.GetToolTip(name) + " " + value);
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
