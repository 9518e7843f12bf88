/*
 * Loads the game's localized text from XML resources and serves it to the rest of the program
 * through one static instance. StartUp claims the static slot or destroys a duplicate.
 * LoadLanguageFile then deserializes the chosen language into l, SetUpMenuNames pairs each English
 * string with its translation in lookup dictionaries, and SetUpChallengeNames packs challenge
 * texts into indexed lists. That order matters because both setup steps read l. Callers look up UI
 * text by passing the English wording and get back the translation, or the key itself when no pair
 * exists; GetChallengeTip keeps state between calls to rotate through a challenge's tips.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Nothing here runs from Awake or Start, so StartUp must be called with a language before any
/// lookup. Until then the dictionaries are empty, so the string getters echo their keys, and the
/// list getters throw because the lists are empty.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// Deserialized text of the selected language, or of English after the fallback in
	/// LoadLanguageFile. Both setup methods read from it, so it must be loaded before they run.
	/// </summary>
	public LanguageText l;
	/// <summary>
	/// Handle to the surviving instance, set in StartUp. Any other instance that calls StartUp
	/// destroys its own GameObject instead of replacing this one.
	/// </summary>
	public static LanguageManager languageManager;
	/// <summary>
	/// Each of these dictionaries maps an English string (the key, read from text_eng) to the
	/// selected language's string (the value). When English is selected, every key maps to itself.
	/// </summary>
	private Dictionary<string, string> menuNames = new Dictionary<string, string>();
	private Dictionary<string, string> menuTooltips = new Dictionary<string, string>();
	private Dictionary<string, string> transactionWords = new Dictionary<string, string>();
	private Dictionary<string, string> menuButtons = new Dictionary<string, string>();
	private Dictionary<string, string> challengeHits = new Dictionary<string, string>();
	
	/// <summary>
	/// One 10-entry list per challenge 0..12, in this order: c_NN, O1, O2, O3, O1H, O2H, O3H, D, T,
	/// H. For example, challengeList[4][7] is c_04D.
	/// </summary>
	public List<List<string>> challengeList = new List<List<string>>();
	/// <summary>
	/// Five two-entry lists: c_s_0N at position 0 and c_s_0NH at position 1.
	/// </summary>
	public List<List<string>> singlePlayerChallengeList = new List<List<string>>();
	/// <summary>
	/// Twelve three-entry lists. Index 0 holds the c01 tips and index 11 holds the c12 tips, so
	/// this list is not numbered the same way as challengeList.
	/// </summary>
	public List<List<string>> challengeTipList = new List<List<string>>();
	/// <summary>
	/// Nine entries, tip_0 through tip_8 in order, taken from the selected language only; they have
	/// no English key.
	/// </summary>
	public List<string> controlTips = new List<string>();
	/// <summary>
	/// Position within challengeTipList[lastChallengeTip] returned by the previous GetChallengeTip
	/// call, always 0, 1 or 2.
	/// </summary>
	private int currentChallengeTipIndex;
	/// <summary>
	/// Filled in StartUp with 33 slots, all -1 except five positions that hold 0..4.
	/// </summary>
	public List<int> singlePlayerUniqueAchievements = new List<int>();
	
	/// <summary>
	/// -1 matches no challenge index, so the first GetChallengeTip call always starts at position
	/// 0.
	/// </summary>
	private int lastChallengeTip = -1;
	
	
	/// <summary>
	/// The enum member's name becomes the resource suffix. For example, a value whose ToString() is
	/// X loads Language/text_X.
	/// </summary>
	public void StartUp(GameManager.Language language)
	{
		// Unity's overloaded bool check treats a destroyed object as false, so a destroyed former
		// instance does not block this one. The early return keeps the duplicate from touching any
		// shared state.
		if (languageManager && languageManager != this){
			Destroy(gameObject);
			return;
		}
		
		languageManager = this;
		
		// Any exception from loading, or from Dictionary.Add on a duplicate or null English key,
		// is discarded. Setup simply stops at that point: entries after the failure stay unfilled,
		// and if SetUpMenuNames throws, SetUpChallengeNames never runs. The achievement table
		// below is built in every case.
		try {
			LoadLanguageFile(language.ToString());
			
			SetUpMenuNames();
			
			SetUpChallengeNames();
			
		}
		catch {
		}
		
		
		// Builds the table from -1 slots, then marks five positions. For example,
		// singlePlayerUniqueAchievements[18] becomes 2 while [20] stays -1.
		for (int i=0; i<33; i++){
			singlePlayerUniqueAchievements.Add(-1);
		}
		
		singlePlayerUniqueAchievements[13] = 0;
		singlePlayerUniqueAchievements[14] = 1;
		singlePlayerUniqueAchievements[18] = 2;
		singlePlayerUniqueAchievements[19] = 3;
		singlePlayerUniqueAchievements[27] = 4;
		
	}

	// MENU //
	public string GetMenuName(string menuName)
	{
		// A missing key comes back unchanged, so untranslated text shows its English wording. The
		// ContainsKey check avoids a KeyNotFoundException, but a null key still makes ContainsKey
		// throw ArgumentNullException.
		if (menuNames.ContainsKey(menuName)){
			return menuNames[menuName];
		}
		return menuName;
	}
	
	/// <summary>
	/// Only three hit keys are registered: the English texts of l1BonerKill, l2Bus and l4Whale.
	/// </summary>
	public string GetChallengeHit(string hit)
	{
		if (challengeHits.ContainsKey(hit)){
			return challengeHits[hit];
		}
		return hit;
	}
	
	/// <summary>
	/// Besides the tool* texts, this dictionary also holds option value words such as low, on and
	/// fast, the language names, and the video settings.
	/// </summary>
	public string GetToolTip(string tooltip)
	{
		if (menuTooltips.ContainsKey(tooltip)){
			return menuTooltips[tooltip];
		}
		return tooltip;
	}
	
	/// <summary>
	/// Unlike the other getters, this one logs every miss before echoing the key, so untranslated
	/// transaction words show up in the console.
	/// </summary>
	public string GetTransactionWord(string word)
	{
		if (transactionWords.ContainsKey(word)){
			return transactionWords[word];
		}
		Debug.Log(" MISSING " + word);
		return word;
	}
	
	/// <summary>
	/// Also answers for m_pressStart, which SetUpMenuNames stores in the button dictionary rather
	/// than the menu one.
	/// </summary>
	public string GetMenuButton(string button)
	{
		if (menuButtons.ContainsKey(button)){
			return menuButtons[button];
		}
		return button;
	}

	// CHALLENGE //
	public List<string> GetChallengeList(int challenge)
	{
		// There is no bounds check: only 0..12 are valid after setup, and any other index, or any
		// index if setup failed, throws ArgumentOutOfRangeException.
		return challengeList[challenge];
	}
	
	/// <summary>
	/// Repeated calls for the same challenge step through its tips, and any other challenge
	/// restarts at position 0. For example, calls with 3, 3, 3, 3 return positions 0, 1, 2, 0. If
	/// position 1 holds an empty string, the second call wraps straight back to 0.
	/// </summary>
	public string GetChallengeTip(int challenge)
	{
		if (challenge == lastChallengeTip){
			currentChallengeTipIndex++;
			// The > 2 test runs first and short-circuits, so position 3 of the three-entry list is
			// never read.
			if (currentChallengeTipIndex > 2 || challengeTipList[challenge][currentChallengeTipIndex] == string.Empty){
				currentChallengeTipIndex = 0;
			}
		} else {
			currentChallengeTipIndex = 0;
		}
		lastChallengeTip = challenge;
		
		return challengeTipList[challenge][currentChallengeTipIndex];
	}
	
	private void LoadLanguageFile(string language)
	{
		// This first Load only tests whether the asset exists; the real load happens below with
		// the TextAsset type.
		UnityEngine.Object languageAsset = Resources.Load("Language/text_" + language);
		if (languageAsset == null){
			Debug.Log("Could not find " + language + " language file - Set to english");
			language = "eng";
		}
		// If the English file is missing too, text is null and text.text throws. That exception is
		// swallowed in StartUp, and l stays unset.
		var text = (TextAsset)Resources.Load("Language/text_" + language, typeof(TextAsset));
		StringReader sReader = new StringReader(text.text);
        XmlTextReader xReader = new XmlTextReader(sReader);
        // Clearing the resolver stops the reader from fetching external DTDs or entities named in
        // the XML.
        xReader.XmlResolver = null;
        // XmlSerializer matches XML elements to LanguageText's public field names. Elements it
        // does not recognise are ignored, and fields with no element stay null.
        XmlSerializer deserializer = new XmlSerializer(typeof(LanguageText));
        l = (LanguageText)deserializer.Deserialize(xReader);
	}
	
	public void SaveLanguageFile()
	{
	}
	
	public void SaveDKLanguageFile()
	{
	}

	/// <summary>
	/// Appends to the lists instead of replacing them, and reads only l. Each challengeList entry
	/// must keep the 10-slot order that callers index into.
	/// </summary>
	private void SetUpChallengeNames()
	{
		// Slot layout: 0 name, 1-3 O texts, 4-6 O..H texts, 7 D, 8 T, 9 H.
		challengeList.Add(new List<string>{l.c_00, l.c_00_O1, l.c_00_O2, l.c_00_O3, l.c_00_O1H, l.c_00_O2H, l.c_00_O3H, l.c_00D, l.c_00_T, l.c_00_H});
		challengeList.Add(new List<string>{l.c_01, l.c_01_O1, l.c_01_O2, l.c_01_O3, l.c_01_O1H, l.c_01_O2H, l.c_01_O3H, l.c_01D, l.c_01_T, l.c_01_H});
		challengeList.Add(new List<string>{l.c_02, l.c_02_O1, l.c_02_O2, l.c_02_O3, l.c_02_O1H, l.c_02_O2H, l.c_02_O3H, l.c_02D, l.c_02_T, l.c_02_H});
		challengeList.Add(new List<string>{l.c_03, l.c_03_O1, l.c_03_O2, l.c_03_O3, l.c_03_O1H, l.c_03_O2H, l.c_03_O3H, l.c_03D, l.c_03_T, l.c_03_H});
		challengeList.Add(new List<string>{l.c_04, l.c_04_O1, l.c_04_O2, l.c_04_O3, l.c_04_O1H, l.c_04_O2H, l.c_04_O3H, l.c_04D, l.c_04_T, l.c_04_H});
		challengeList.Add(new List<string>{l.c_05, l.c_05_O1, l.c_05_O2, l.c_05_O3, l.c_05_O1H, l.c_05_O2H, l.c_05_O3H, l.c_05D, l.c_05_T, l.c_05_H});
		challengeList.Add(new List<string>{l.c_06, l.c_06_O1, l.c_06_O2, l.c_06_O3, l.c_06_O1H, l.c_06_O2H, l.c_06_O3H, l.c_06D, l.c_06_T, l.c_06_H});
		challengeList.Add(new List<string>{l.c_07, l.c_07_O1, l.c_07_O2, l.c_07_O3, l.c_07_O1H, l.c_07_O2H, l.c_07_O3H, l.c_07D, l.c_07_T, l.c_07_H});
		challengeList.Add(new List<string>{l.c_08, l.c_08_O1, l.c_08_O2, l.c_08_O3, l.c_08_O1H, l.c_08_O2H, l.c_08_O3H, l.c_08D, l.c_08_T, l.c_08_H});
		challengeList.Add(new List<string>{l.c_09, l.c_09_O1, l.c_09_O2, l.c_09_O3, l.c_09_O1H, l.c_09_O2H, l.c_09_O3H, l.c_09D, l.c_09_T, l.c_09_H});
		challengeList.Add(new List<string>{l.c_10, l.c_10_O1, l.c_10_O2, l.c_10_O3, l.c_10_O1H, l.c_10_O2H, l.c_10_O3H, l.c_10D, l.c_10_T, l.c_10_H});
		challengeList.Add(new List<string>{l.c_11, l.c_11_O1, l.c_11_O2, l.c_11_O3, l.c_11_O1H, l.c_11_O2H, l.c_11_O3H, l.c_11D, l.c_11_T, l.c_11_H});
		challengeList.Add(new List<string>{l.c_12, l.c_12_O1, l.c_12_O2, l.c_12_O3, l.c_12_O1H, l.c_12_O2H, l.c_12_O3H, l.c_12D, l.c_12_T, l.c_12_H});
		
		// The tip fields start at c01, so challengeTipList[n] holds the tips of c(n+1).
		challengeTipList.Add(new List<string>(){l.c01_Tip1, l.c01_Tip2, l.c01_Tip3});
		challengeTipList.Add(new List<string>(){l.c02_Tip1, l.c02_Tip2, l.c02_Tip3});
		challengeTipList.Add(new List<string>(){l.c03_Tip1, l.c03_Tip2, l.c03_Tip3});
		challengeTipList.Add(new List<string>(){l.c04_Tip1, l.c04_Tip2, l.c04_Tip3});
		challengeTipList.Add(new List<string>(){l.c05_Tip1, l.c05_Tip2, l.c05_Tip3});
		challengeTipList.Add(new List<string>(){l.c06_Tip1, l.c06_Tip2, l.c06_Tip3});
		challengeTipList.Add(new List<string>(){l.c07_Tip1, l.c07_Tip2, l.c07_Tip3});
		challengeTipList.Add(new List<string>(){l.c08_Tip1, l.c08_Tip2, l.c08_Tip3});
		challengeTipList.Add(new List<string>(){l.c09_Tip1, l.c09_Tip2, l.c09_Tip3});
		challengeTipList.Add(new List<string>(){l.c10_Tip1, l.c10_Tip2, l.c10_Tip3});
		challengeTipList.Add(new List<string>(){l.c11_Tip1, l.c11_Tip2, l.c11_Tip3});
		challengeTipList.Add(new List<string>(){l.c12_Tip1, l.c12_Tip2, l.c12_Tip3});

		// Slot 0 is c_s_0N and slot 1 is its H variant.
		singlePlayerChallengeList.Add(new List<string>{l.c_s_01, l.c_s_01H});
		singlePlayerChallengeList.Add(new List<string>{l.c_s_02, l.c_s_02H});
		singlePlayerChallengeList.Add(new List<string>{l.c_s_03, l.c_s_03H});
		singlePlayerChallengeList.Add(new List<string>{l.c_s_04, l.c_s_04H});
		singlePlayerChallengeList.Add(new List<string>{l.c_s_05, l.c_s_05H});
	}
	
	/// <summary>
	/// Always parses the English file as l2, whatever language was chosen, so the English values
	/// can serve as lookup keys. Its parsing repeats the steps in LoadLanguageFile.
	/// </summary>
	private void SetUpMenuNames()
	{
		LanguageText l2;
		
		var text = (TextAsset)Resources.Load("Language/text_eng", typeof(TextAsset));
		StringReader sReader = new StringReader(text.text);
        XmlTextReader xReader = new XmlTextReader(sReader);
        xReader.XmlResolver = null;
        XmlSerializer deserializer = new XmlSerializer(typeof(LanguageText));
        l2 = (LanguageText)deserializer.Deserialize(xReader);
		
        // Dictionary.Add throws if an English value is repeated or null within the same
        // dictionary. When two fields share the same English text, the second Add aborts the rest
        // of this method and all of SetUpChallengeNames.
        menuNames.Add(l2.m_mainMenu, l.m_mainMenu);
        menuNames.Add(l2.m_options, l.m_options);
        menuNames.Add(l2.m_storyGamemode, l.m_storyGamemode);
        menuNames.Add(l2.m_chapterSelect, l.m_chapterSelect);
        menuNames.Add(l2.m_gameMode, l.m_gameMode);
        menuNames.Add(l2.m_characterSelect, l.m_characterSelect);
        menuNames.Add(l2.m_teamSelect, l.m_teamSelect);
        menuNames.Add(l2.m_FFASelect, l.m_FFASelect);
        menuNames.Add(l2.m_levelSelect, l.m_levelSelect);
        menuNames.Add(l2.m_levelOptions, l.m_levelOptions);
        menuNames.Add(l2.m_howToPlay, l.m_howToPlay);
        menuNames.Add(l2.m_pause, l.m_pause);
        menuNames.Add(l2.m_matchover, l.m_matchover);
        menuNames.Add(l2.m_storyMode, l.m_storyMode);
        menuNames.Add(l2.m_quickMatch, l.m_quickMatch);
        menuNames.Add(l2.m_demoMode, l.m_demoMode);
        menuNames.Add(l2.m_quit, l.m_quit);
        menuNames.Add(l2.m_saveSlots, l.m_saveSlots);
        menuNames.Add(l2.m_slot1, l.m_slot1);
        menuNames.Add(l2.m_slot2, l.m_slot2);
        menuNames.Add(l2.m_slot3, l.m_slot3);
        menuNames.Add(l2.m_empty, l.m_empty);
        menuNames.Add(l2.m_deleteSlot, l.m_deleteSlot);
        menuNames.Add(l2.m_o_gameplay, l.m_o_gameplay);
        menuNames.Add(l2.m_o_audio, l.m_o_audio);
        menuNames.Add(l2.m_o_video, l.m_o_video);
        menuNames.Add(l2.m_ffa, l.m_ffa);
        menuNames.Add(l2.m_team, l.m_team);
        menuNames.Add(l2.m_variation, l.m_variation);
        menuNames.Add(l2.m_singleplayer, l.m_singleplayer);
        menuNames.Add(l2.m_cooperative, l.m_cooperative);
        menuNames.Add(l2.m_add_addbot, l.m_add_addbot);
        menuNames.Add(l2.m_add_difficulty, l.m_add_difficulty);
        menuNames.Add(l2.m_add_team, l.m_add_team);
        menuNames.Add(l2.m_p_yes, l.m_p_yes);
        menuNames.Add(l2.m_p_no, l.m_p_no);
        menuNames.Add(l2.m_p_resume, l.m_p_resume);
        menuNames.Add(l2.m_p_restartMatch, l.m_p_restartMatch);
        menuNames.Add(l2.m_p_rematch, l.m_p_rematch);
        menuNames.Add(l2.m_p_nextlevel, l.m_p_nextlevel);
        menuNames.Add(l2.m_p_goToMain, l.m_p_goToMain);
        menuNames.Add(l2.m_p_skipCutscene, l.m_p_skipCutscene);
        menuNames.Add(l2.m_p_skipChallenge, l.m_p_skipChallenge);
        menuNames.Add(l2.m_ol_winconditions, l.m_ol_winconditions);
        menuNames.Add(l2.m_ol_general, l.m_ol_general);
        menuNames.Add(l2.m_ol_harassments, l.m_ol_harassments);
        menuNames.Add(l2.m_ol_levelHazards, l.m_ol_levelHazards);
		
        menuNames.Add(l2.m_ol_w_pointstoWin, l.m_ol_w_pointstoWin);
		menuNames.Add(l2.m_ol_w_pointsMode, l.m_ol_w_pointsMode);
		
        menuNames.Add(l2.m_o_language, l.m_o_language);
        menuNames.Add(l2.m_o_music, l.m_o_music);
        menuNames.Add(l2.m_o_soundFX, l.m_o_soundFX);
        menuNames.Add(l2.m_o_dialog, l.m_o_dialog);
		
		menuNames.Add(l2.m_c_rules, l.m_c_rules);
		menuNames.Add(l2.m_c_move, l.m_c_move);
		menuNames.Add(l2.m_c_shoot, l.m_c_shoot);
		menuNames.Add(l2.m_c_aim, l.m_c_aim);
		menuNames.Add(l2.m_c_push, l.m_c_push);
		menuNames.Add(l2.m_c_catch, l.m_c_catch);
		menuNames.Add(l2.m_c_curve, l.m_c_curve);
		
		menuNames.Add(l2.m_c_Cmove, l.m_c_Cmove);
		menuNames.Add(l2.m_c_Cdodgecatch, l.m_c_Cdodgecatch);
		menuNames.Add(l2.m_c_CthrowPush, l.m_c_CthrowPush);
		menuNames.Add(l2.m_c_CaimCurve, l.m_c_CaimCurve);
		
		
		// TOOLTIPS	
		menuTooltips.Add(l2.tooll1_1, l.tooll1_1);
        menuTooltips.Add(l2.tooll1_2, l.tooll1_2);
        menuTooltips.Add(l2.tooll1_3, l.tooll1_3);
        menuTooltips.Add(l2.tooll2_1, l.tooll2_1);
        menuTooltips.Add(l2.tooll2_2, l.tooll2_2);
        menuTooltips.Add(l2.tooll2_3, l.tooll2_3);
        menuTooltips.Add(l2.tooll3_1, l.tooll3_1);
        menuTooltips.Add(l2.tooll3_2, l.tooll3_2);
        menuTooltips.Add(l2.tooll3_3, l.tooll3_3);
        menuTooltips.Add(l2.tooll4_1, l.tooll4_1);
        menuTooltips.Add(l2.tooll4_2, l.tooll4_2);
        menuTooltips.Add(l2.tooll4_3, l.tooll4_3);
        menuTooltips.Add(l2.tooll5_1, l.tooll5_1);
        menuTooltips.Add(l2.tooll5_2, l.tooll5_2);
        menuTooltips.Add(l2.tooll5_3, l.tooll5_3);
        menuTooltips.Add(l2.toolh1_1, l.toolh1_1);
        menuTooltips.Add(l2.toolh2_1, l.toolh2_1);
        menuTooltips.Add(l2.toolh2_2, l.toolh2_2);
        menuTooltips.Add(l2.toolh2_3, l.toolh2_3);
        menuTooltips.Add(l2.toolh3_1, l.toolh3_1);
        menuTooltips.Add(l2.toolh3_2, l.toolh3_2);
        menuTooltips.Add(l2.toolh3_3, l.toolh3_3);
        menuTooltips.Add(l2.toolh4_1, l.toolh4_1);
        menuTooltips.Add(l2.toolh4_2, l.toolh4_2);
        menuTooltips.Add(l2.toolh4_3, l.toolh4_3);
        menuTooltips.Add(l2.toolh5_1, l.toolh5_1);
        menuTooltips.Add(l2.toolh5_2, l.toolh5_2);
		
		// This key is also registered in menuNames; the two dictionaries are separate, so the
		// repeat does not clash.
		menuTooltips.Add(l2.m_ol_w_pointstoWin, l.m_ol_w_pointstoWin);
		menuTooltips.Add(l2.toolPointTeam, l.toolPointTeam);
        menuTooltips.Add(l2.toolPointSurvivor, l.toolPointSurvivor);
		
		menuTooltips.Add(l2.m_ol_g_friendlyFire, l.m_ol_g_friendlyFire);
		
		menuTooltips.Add(l2.m_ol_g_stuntime, l.m_ol_g_stuntime);
		menuTooltips.Add(l2.m_ol_g_hitStars, l.m_ol_g_hitStars);
		menuTooltips.Add(l2.m_ol_g_harrasmentCooldown, l.m_ol_g_harrasmentCooldown);
		menuTooltips.Add(l2.m_ol_g_nutshot, l.m_ol_g_nutshot);
		
		menuTooltips.Add(l2.m_ol_low, l.m_ol_low);
        menuTooltips.Add(l2.m_ol_normal, l.m_ol_normal);
		menuTooltips.Add(l2.m_ol_off, l.m_ol_off);
        menuTooltips.Add(l2.m_ol_on, l.m_ol_on);
        menuTooltips.Add(l2.m_ol_high, l.m_ol_high);
        menuTooltips.Add(l2.m_ol_medium, l.m_ol_medium);
        menuTooltips.Add(l2.m_ol_slow, l.m_ol_slow);
        menuTooltips.Add(l2.m_ol_fast, l.m_ol_fast);
		
		menuTooltips.Add(l2.m_o_t_rumble, l.m_o_t_rumble);
        menuTooltips.Add(l2.m_o_t_musicVolume, l.m_o_t_musicVolume);
        menuTooltips.Add(l2.m_o_t_soundFXVolume, l.m_o_t_soundFXVolume);
        menuTooltips.Add(l2.m_o_t_dialogVolume, l.m_o_t_dialogVolume);
        
        menuTooltips.Add(l2.m_o_t_eng, l.m_o_t_eng);
        menuTooltips.Add(l2.m_o_t_ger, l.m_o_t_ger);
        menuTooltips.Add(l2.m_o_t_fra, l.m_o_t_fra);
        menuTooltips.Add(l2.m_o_t_esp, l.m_o_t_esp);
        menuTooltips.Add(l2.m_o_t_rus, l.m_o_t_rus);
        menuTooltips.Add(l2.m_o_t_dan, l.m_o_t_dan);
        
        menuTooltips.Add(l2.m_o_t_quality, l.m_o_t_quality);
        menuTooltips.Add(l2.m_o_t_resolution, l.m_o_t_resolution);
        menuTooltips.Add(l2.m_o_t_quality1, l.m_o_t_quality1);
        menuTooltips.Add(l2.m_o_t_quality2, l.m_o_t_quality2);
        menuTooltips.Add(l2.m_o_t_quality3, l.m_o_t_quality3);
        menuTooltips.Add(l2.m_o_t_fullscreen, l.m_o_t_fullscreen);
        menuTooltips.Add(l2.m_o_t_window, l.m_o_t_window);
		
		menuTooltips.Add(l2.m_o_t_zoomin, l.m_o_t_zoomin);
		menuTooltips.Add(l2.m_o_t_zoomout, l.m_o_t_zoomout);
		menuTooltips.Add(l2.m_o_t_colorBlind, l.m_o_t_colorBlind);
		
		// TRANSACTION WORDS
		transactionWords.Add(l2.t_match, l.t_match);
		transactionWords.Add(l2.t_point, l.t_point);
		transactionWords.Add(l2.t_winner, l.t_winner);
		transactionWords.Add(l2.t_points, l.t_points);
		transactionWords.Add(l2.t_firstTo, l.t_firstTo);
		transactionWords.Add(l2.t_red, l.t_red);
		transactionWords.Add(l2.t_green, l.t_green);
		transactionWords.Add(l2.t_blue, l.t_blue);
		transactionWords.Add(l2.t_team, l.t_team);
		
		transactionWords.Add(l2.t_challenge, l.t_challenge);
		transactionWords.Add(l2.t_defeat, l.t_defeat);
		transactionWords.Add(l2.t_complete, l.t_complete);
		transactionWords.Add(l2.t_matchWon, l.t_matchWon);
		transactionWords.Add(l2.t_tip, l.t_tip);
		transactionWords.Add(l2.t_unlocked, l.t_unlocked);
		transactionWords.Add(l2.t_draw, l.t_draw);
		
		// BUTTONS
		menuButtons.Add(l2.btn_back, l.btn_back);
		menuButtons.Add(l2.btn_select, l.btn_select);
		menuButtons.Add(l2.btn_continue, l.btn_continue);
		
		menuButtons.Add(l2.btn_addBot, l.btn_addBot);
		menuButtons.Add(l2.btn_removeBot, l.btn_removeBot);
		menuButtons.Add(l2.btn_changeTeam, l.btn_changeTeam);
		menuButtons.Add(l2.btn_ChangeLevel, l.btn_ChangeLevel);
		
		menuButtons.Add(l2.btn_joinSelect, l.btn_joinSelect);
		
		menuButtons.Add(l2.btn_options, l.btn_options);
		
		menuButtons.Add(l2.btn_Start, l.btn_Start);
		menuButtons.Add(l2.btn_Retry, l.btn_Retry);
		
		// QSAVE SCREEN
		menuButtons.Add(l2.btn_startNewGame, l.btn_startNewGame);
		menuButtons.Add(l2.btn_deleteSlot, l.btn_deleteSlot);
		
		// VIDEO
		menuButtons.Add(l2.btn_default, l.btn_default);
		
		// PRESS START
		menuButtons.Add(l2.m_pressStart, l.m_pressStart);
		
		// CONTROLS TIPS
		controlTips.Add(l.tip_0);
		controlTips.Add(l.tip_1);
		controlTips.Add(l.tip_2);
		controlTips.Add(l.tip_3);
		controlTips.Add(l.tip_4);
		controlTips.Add(l.tip_5);
		controlTips.Add(l.tip_6);
		controlTips.Add(l.tip_7);
		controlTips.Add(l.tip_8);
		
		
		
		//HITS
		challengeHits.Add(l2.l1BonerKill, l.l1BonerKill);
		challengeHits.Add(l2.l2Bus, l.l2Bus);
		challengeHits.Add(l2.l4Whale, l.l4Whale);
		
	}
	
	// REPLACES EMPTY STRING PROPERTIES WITH THE SUPPLIED STRING
	public static void ReplaceEmptyStrings<T>(T obj, string replacement)
	{
	    // Uses the static type T rather than obj's runtime type, so an object passed as a base
	    // type only has the base type's properties considered.
	    var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
		Debug.Log("This properties is : " + properties.Length);
	    foreach (var propertyInfo in properties)
	    {
	      if (propertyInfo.PropertyType != typeof(string))
	          continue;
	      if (!propertyInfo.CanWrite || !propertyInfo.CanRead)
	          continue;
	      // GetGetMethod(false) and GetSetMethod(false) return only public accessors, so a
	      // property with a non-public getter or setter is skipped even when CanRead and CanWrite
	      // are true.
	      var getMethod = propertyInfo.GetGetMethod(false);
	      var setMethod = propertyInfo.GetSetMethod(false);
	      if (getMethod == null)
	          continue;
	      if (setMethod == null)
	          continue;
	
	      // For example, with replacement "?", a property holding "" or null becomes "?", while
	      // one holding "Back" stays "Back".
	      if (string.IsNullOrEmpty((string)propertyInfo.GetValue(obj, null))){
	          propertyInfo.SetValue(obj, replacement, null);
			}
	    }
	}
	
	/// <summary>
	/// Plain record that XmlSerializer fills from a language file. Every field name must match an
	/// XML element name, so renaming a field means its value is no longer read from existing files.
	/// Fields with no element stay null.
	/// </summary>
	public class LanguageText{
		
	// GAME MISC TEXTS
		public string gamedone1;
		public string gamedone2;
		public string gamedone3;
		public string gamedone4;
		public string loading;
		public string subtitle;
		
	// HITS
		// LEVEL 1
			public string l1Boner;
			public string l1BonerKill;
			public string l1StreakerLove;
			public string l1StreakerHurt;

		// LEVEL 2
			public string l2SwanDie;
			public string l2SwanAttack;
			public string l2Fishingrod;
			public string l2FishingrodBreak;
			public string l2Bus;

		// LEVEL 3
			public string l3CrabSee;
			public string l3CrabAttach;
			public string l3BeachBallFizz;
			public string l3BeachBallPop;

		// LEVEL 4
			public string l4Whale;

		// LEVEL 5
			public string l5Arm;

		// TUTORIAL
			public string tutorial1;
			public string tutorial2;
			public string tutorial3;
			public string tutorial4;
			public string tutorial5;
			
		// MISC
			public string g_boxBreak;
			public string g_Go;
			public string g_nutshot;
		
		// REVIVE
			public string g_Revive;
		
		// AWARDS/ACHIEVEMENTS
			public string a_FirstBlood;
			public string a_TeamKill;
			public string a_Double;
			public string a_Tripple;
			public string a_LongShot;
			public string a_Domination;
			public string a_SuperStar;
			public string a_BananaShot;
		
		// LEVEL NAMES
			public string l_gym;		//Level 1
			public string l_roundabout;		//Level 2
			public string l_beach;		//Level 3
			public string l_oilrig;		//Level 4
			public string l_hell;		//Level 5
			public string l_random;
		
	// CHALLENGES
		
		//CHALLENGE INTRO
		
		public string c_00;
		public string c_01;
		public string c_02;
		public string c_03;
		public string c_04;
		public string c_05;
		public string c_06;
		public string c_07;
		public string c_08;
		public string c_09;
		public string c_10;
		public string c_11;
		public string c_12;
		
		public string c_00D;
		public string c_01D;
		public string c_02D;
		public string c_03D;
		public string c_04D;
		public string c_05D;
		public string c_06D;
		public string c_07D;
		public string c_08D;
		public string c_09D;
		public string c_10D;
		public string c_11D;
		public string c_12D;
		
		//WIN
		
		public string c_00_O1;
		public string c_00_O2;
		public string c_00_O3;
		
		public string c_01_O1;
		public string c_01_O2;
		public string c_01_O3;
		
		public string c_02_O1;
		public string c_02_O2;
		public string c_02_O3;
		
		public string c_03_O1;
		public string c_03_O2;
		public string c_03_O3;
		
		public string c_04_O1;
		public string c_04_O2;
		public string c_04_O3;
		
		public string c_05_O1;
		public string c_05_O2;
		public string c_05_O3;
		
		public string c_06_O1;
		public string c_06_O2;
		public string c_06_O3;
		
		public string c_07_O1;
		public string c_07_O2;
		public string c_07_O3;
		
		public string c_08_O1;
		public string c_08_O2;
		public string c_08_O3;
		
		public string c_09_O1;
		public string c_09_O2;
		public string c_09_O3;
		
		public string c_10_O1;
		public string c_10_O2;
		public string c_10_O3;
		
		public string c_11_O1;
		public string c_11_O2;
		public string c_11_O3;
		
		public string c_12_O1;
		public string c_12_O2;
		public string c_12_O3;
		
		//WIN HUNTER
		
		public string c_00_O1H;
		public string c_00_O2H;
		public string c_00_O3H;
		
		public string c_01_O1H;
		public string c_01_O2H;
		public string c_01_O3H;
		
		public string c_02_O1H;
		public string c_02_O2H;
		public string c_02_O3H;
		
		public string c_03_O1H;
		public string c_03_O2H;
		public string c_03_O3H;
		
		public string c_04_O1H;
		public string c_04_O2H;
		public string c_04_O3H;
		
		public string c_05_O1H;
		public string c_05_O2H;
		public string c_05_O3H;
		
		public string c_06_O1H;
		public string c_06_O2H;
		public string c_06_O3H;
		
		public string c_07_O1H;
		public string c_07_O2H;
		public string c_07_O3H;
		
		public string c_08_O1H;
		public string c_08_O2H;
		public string c_08_O3H;
		
		public string c_09_O1H;
		public string c_09_O2H;
		public string c_09_O3H;
		
		public string c_10_O1H;
		public string c_10_O2H;
		public string c_10_O3H;
		
		public string c_11_O1H;
		public string c_11_O2H;
		public string c_11_O3H;
		
		public string c_12_O1H;
		public string c_12_O2H;
		public string c_12_O3H;
		
		//TIME
		
		public string c_00_T;
		public string c_00_H;
		public string c_01_T;
		public string c_01_H;
		public string c_02_T;
		public string c_02_H;
		public string c_03_T;
		public string c_03_H;
		public string c_04_T;
		public string c_04_H;
		public string c_05_T;
		public string c_05_H;
		public string c_06_T;
		public string c_06_H;
		public string c_07_T;
		public string c_07_H;
		public string c_08_T;
		public string c_08_H;
		public string c_09_T;
		public string c_09_H;
		public string c_10_T;
		public string c_10_H;
		public string c_11_T;
		public string c_11_H;
		public string c_12_T;
		public string c_12_H;
		
	// SINGLE PLAYER CHALLENGES
		public string c_s_01;
		public string c_s_02;
		public string c_s_03;
		public string c_s_04;
		public string c_s_05;
		
		public string c_s_01H;
		public string c_s_02H;
		public string c_s_03H;
		public string c_s_04H;
		public string c_s_05H;
		
	// SP ACHIEVEMENT
		public string c_achievementText;
		
	// TIPS
		public string c01_Tip1;
		public string c01_Tip2;
		public string c01_Tip3;
		
		public string c02_Tip1;
		public string c02_Tip2;
		public string c02_Tip3;
		
		public string c03_Tip1;
		public string c03_Tip2;
		public string c03_Tip3;
		
		public string c04_Tip1;
		public string c04_Tip2;
		public string c04_Tip3;
		
		public string c05_Tip1;
		public string c05_Tip2;
		public string c05_Tip3;
		
		public string c06_Tip1;
		public string c06_Tip2;
		public string c06_Tip3;
		
		public string c07_Tip1;
		public string c07_Tip2;
		public string c07_Tip3;
		
		public string c08_Tip1;
		public string c08_Tip2;
		public string c08_Tip3;
		
		public string c09_Tip1;
		public string c09_Tip2;
		public string c09_Tip3;
		
		public string c10_Tip1;
		public string c10_Tip2;
		public string c10_Tip3;
		
		public string c11_Tip1;
		public string c11_Tip2;
		public string c11_Tip3;
		
		public string c12_Tip1;
		public string c12_Tip2;
		public string c12_Tip3;
		
		
		
	// MENU
		public string m_mainMenu;
		public string m_options;
		public string m_storyGamemode;
		public string m_chapterSelect;
		public string m_gameMode;
		public string m_characterSelect;
		public string m_teamSelect;
		public string m_FFASelect;
		public string m_levelSelect;
		public string m_levelOptions;
		public string m_howToPlay;
		public string m_pause;
		public string m_matchover;
		public string m_saveSlots;
		public string m_pressStart;
		public string m_QuitPriritix;
		
		public string m_slot1;
		public string m_slot2;
		public string m_slot3;
		public string m_empty;
		public string m_deleteSlot;
		public string m_ffa;
		public string m_team;
		
	// OPTIONS
		public string m_o_gameplay;
		public string m_o_audio;
		public string m_o_video;
		public string m_o_language;
		public string m_o_music;
		public string m_o_soundFX;
		public string m_o_dialog;
		
		public string m_o_t_rumble;
		public string m_o_t_musicVolume;
		public string m_o_t_soundFXVolume;
		public string m_o_t_dialogVolume;
		
		/// <summary>
		/// Language names are registered as tooltips, so they are translated through GetToolTip.
		/// </summary>
		public string m_o_t_eng;
		public string m_o_t_ger;
		public string m_o_t_fra;
		public string m_o_t_esp;
		public string m_o_t_rus;
		public string m_o_t_dan;
		
		public string m_o_t_quality;
		public string m_o_t_resolution;
		
		public string m_o_t_quality1;
		public string m_o_t_quality2;
		public string m_o_t_quality3;
		public string m_o_t_fullscreen;
		public string m_o_t_window;
		
		//NEW
		public string m_o_t_zoomin;
		public string m_o_t_zoomout;
		public string m_o_t_colorBlind;
		
	//ADD PLAYER
		public string m_add_addbot;
		public string m_add_difficulty;
		public string m_add_team;
		
	// OPTIONS LEVEL
		public string m_ol_winconditions;
		public string m_ol_general;
		public string m_ol_harassments;
		public string m_ol_levelHazards;
		
	// GAMEMODE
		public string m_storyMode;
		public string m_quickMatch;
		public string m_demoMode;
		public string m_quit;
		
		//NEW
		public string m_singleplayer;
		public string m_cooperative;
		public string m_variation;
		
	// PAUSE
		public string m_p_yes;
		public string m_p_no;
		public string m_p_resume;
		public string m_p_restartMatch;
		public string m_p_rematch;
		public string m_p_nextlevel;
		public string m_p_skipCutscene;
		public string m_p_skipChallenge;
		public string m_p_goToMain;
		
	// TOOLTIPS
		//QUICKMATCH 
		// NO.OF ROUNDS
		public string tooll1_1;
		public string tooll1_2;
		public string tooll1_3;
		
		// ROUND TIME 
		public string tooll2_1;
		public string tooll2_2;
		public string tooll2_3;
		
		// WIN CONDITION
		public string tooll3_1;
		public string tooll3_2;
		public string tooll3_3;
		
		// GAMEPLAY
		// ONLY KILLING
		public string tooll4_1;
		public string tooll4_2;
		public string tooll4_3;
				
		// KNOCKOUT COLORS
		public string tooll5_1;
		public string tooll5_2;
		public string tooll5_3;
		
		// TOOL TIP HELP
		public string toolh1_1;
		
		
		public string toolh2_1;
		public string toolh2_2;
		public string toolh2_3;
		
		
		public string toolh3_1;
		public string toolh3_2;
		public string toolh3_3;
		
		public string toolh4_1;
		public string toolh4_2;
		public string toolh4_3;
		
		public string toolh5_1;
		public string toolh5_2;
		
		// POINTS
		public string m_ol_w_pointstoWin;
		public string m_ol_w_pointsMode;
		
		public string toolPointTeam;
		public string toolPointSurvivor;
		
		// GENERAL
		public string m_ol_g_friendlyFire;
		
		public string m_ol_g_stuntime;
		public string m_ol_g_hitStars;
		public string m_ol_g_harrasmentCooldown;
		public string m_ol_g_nutshot;
		
		/// <summary>
		/// Option value words shared by several settings; they are registered in menuTooltips, so
		/// each English word may appear only once there.
		/// </summary>
		public string m_ol_low;
		public string m_ol_normal;
		public string m_ol_off;
		public string m_ol_on;
		public string m_ol_high;
		public string m_ol_medium;
		public string m_ol_slow;
		public string m_ol_fast;
		
		
		
	// TRANSACTION
		public string t_match;
		public string t_point;
		public string t_winner;
		public string t_points;
		public string t_firstTo;
		
		public string t_blue;
		public string t_green;
		public string t_red;
		public string t_team;
		
		public string t_challenge;
		public string t_complete;
		public string t_defeat;
		public string t_matchWon;
		public string t_tip;
		public string t_unlocked;
		public string t_draw;
		
		/// <summary>
		/// The English values of the btn_ fields are the keys for GetMenuButton.
		/// </summary>
		public string btn_back;
		public string btn_select;
		public string btn_continue;
		public string btn_addBot;
		public string btn_removeBot;
		public string btn_changeTeam;
		
		public string btn_joinSelect;
		public string btn_ChangeLevel;
		
		public string btn_options;
		
		public string btn_Start;
		public string btn_Retry;
		
		public string btn_startNewGame;
		public string btn_deleteSlot;
		
		public string btn_default;
		
	// MENU CONT.
		public string m_c_rules;
		public string m_c_move;
		public string m_c_shoot;
		public string m_c_aim;
		public string m_c_push;
		public string m_c_catch;
		public string m_c_curve;
		public string m_c_Cmove;
		public string m_c_Cdodgecatch;
		public string m_c_CthrowPush;
		public string m_c_CaimCurve;
		
	// CONTROL TIPS
		public string tip_0;
		public string tip_1;
		public string tip_2;
		public string tip_3;
		public string tip_4;
		public string tip_5;
		public string tip_6;
		public string tip_7;
		public string tip_8;
		
		public string d_1;
		public string d_2;
		public string d_3;
		
		public string d_1Description;
		public string d_2Description;
		public string d_3Description;
		public string d_3Locked;
		
		public string bam1;
		public string bam2;
		public string bam3;
		
		public string help1;
		public string help2;
		public string help3;

		public string hotdog1;
		public string hotdog2;
		public string hotdog3;
		
		public string dialogSkip;
		public string m_s_addAnotherPlayer;
		public string m_s_OK;
		public string m_s_Join;
		
		/// <summary>
		/// Marks every string field the XML left null with the text " XXX missing ", so gaps show
		/// on screen. Fields holding an empty string are not changed.
		/// </summary>
		public void SetStringsToBlank(){
			// GetFields() with no flags returns the public fields, which covers every string
			// declared in this class.
			System.Reflection.FieldInfo[] info = typeof(LanguageText).GetFields();
			for(int i = 0; i < info.Length; i++){
				if(info[i].FieldType == typeof(string) && info[i].GetValue(this) == null){
					info[i].SetValue(this, " XXX missing ");
				}
			}
		}
		
		/// <summary>
		/// Puts add in front of every string field that has a value; null fields are skipped. For
		/// example, add "#" turns "Back" into "#Back", and calling it again gives "##Back".
		/// </summary>
		public void AddStringToStrings(string add){
			System.Reflection.FieldInfo[] info = typeof(LanguageText).GetFields();
			for(int i = 0; i < info.Length; i++){
				if(info[i].FieldType == typeof(string) && info[i].GetValue(this) != null){
					// Reads the current value again while writing, so the prefix lands on whatever
					// the field holds at that moment.
					info[i].SetValue(this, add + info[i].GetValue(this));
				}
			}
		}
		
	}
	
}
