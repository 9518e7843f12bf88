/*
 * Gathers achievement identifier strings in one place as named compile-time constants, one
 * constant per achievement. Code that reports progress can take an ID by name instead of repeating
 * the literal text.
 */
using UnityEngine;

/// <summary>
/// Because these values are const, each one is copied into the calling code at compile time. Any
/// assembly that reads them must therefore be rebuilt after a value changes. Each value has to
/// equal the identifier registered for that achievement, because it is passed through unchanged as
/// the achievement ID.
/// </summary>
public static class GPGSIDs
{
	public const string achievement_finally_finals = "YOUR_ACHIEVEMENT_ID_FINALLY_FINALS";
	public const string achievement_unexpected_reunion = "YOUR_ACHIEVEMENT_ID_UNEXPECTED_REUNION";
	public const string achievement_keep_it_reel = "YOUR_ACHIEVEMENT_ID_KEEP_IT_REEL";
	public const string achievement_sausage_feast = "YOUR_ACHIEVEMENT_ID_SAUSAGE_FEAST";
	public const string achievement_completionist = "YOUR_ACHIEVEMENT_ID_COMPLETIONIST";
	public const string achievement_superstars = "YOUR_ACHIEVEMENT_ID_SUPERSTARS";
	public const string achievement_a_shady_fellowship = "YOUR_ACHIEVEMENT_ID_A_SHADY_FELLOWSHIP";
	public const string achievement_prodigies = "YOUR_ACHIEVEMENT_ID_PRODIGIES";
	public const string achievement_a_sweet_ride = "YOUR_ACHIEVEMENT_ID_A_SWEET_RIDE";
	public const string achievement_untouchable = "YOUR_ACHIEVEMENT_ID_UNTOUCHABLE";
	public const string achievement_pacifist = "YOUR_ACHIEVEMENT_ID_PACIFIST";
	public const string achievement_critical_hit = "YOUR_ACHIEVEMENT_ID_CRITICAL_HIT";
	public const string achievement_legend_schmegend = "YOUR_ACHIEVEMENT_ID_LEGEND_SCHMEGEND";
	public const string achievement_imba = "YOUR_ACHIEVEMENT_ID_IMBA";
	public const string achievement_blind_redemption = "YOUR_ACHIEVEMENT_ID_BLIND_REDEMPTION";
	public const string achievement_ridiculous_fishing = "YOUR_ACHIEVEMENT_ID_RIDICULOUS_FISHING";
	public const string achievement_hard_knocks = "YOUR_ACHIEVEMENT_ID_HARD_KNOCKS";
	public const string achievement_warming_up = "YOUR_ACHIEVEMENT_ID_WARMING_UP";
	public const string achievement_lord_of_darkness = "YOUR_ACHIEVEMENT_ID_LORD_OF_DARKNESS";
	public const string achievement_adventurer = "YOUR_ACHIEVEMENT_ID_ADVENTURER";
	public const string achievement_beached_bikers = "YOUR_ACHIEVEMENT_ID_BEACHED_BIKERS";
	public const string achievement_hall_of_famers = "YOUR_ACHIEVEMENT_ID_HALL_OF_FAMERS";
	public const string achievement_somethings_cooking = "YOUR_ACHIEVEMENT_ID_SOMETHINGS_COOKING";
	public const string achievement_whale_sign = "YOUR_ACHIEVEMENT_ID_WHALE_SIGN";
	public const string achievement_airborne = "YOUR_ACHIEVEMENT_ID_AIRBORNE";
	public const string achievement_home_game = "YOUR_ACHIEVEMENT_ID_HOME_GAME";
}
