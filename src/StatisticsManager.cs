using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts the deaths and each player's kills in the current round, and has the announcer call
/// first blood, kill streaks and team kills.
/// </summary>
public class StatisticsManager : MonoBehaviour {

	public int dominationKills = 3;
	public int superStarKills = 5;

	private int roundDeaths;
	private Dictionary<PlayerMove, int> roundKills = new Dictionary<PlayerMove, int>();

	public void StartNewRound () {
		roundDeaths = 0;
		roundKills = new Dictionary<PlayerMove, int>();
	}

	/// <summary>
	/// Runs before the victim's AddDeath, so first blood is a kill that is the round's first death;
	/// a round opened by a hazard death has none.
	/// </summary>
	public void AddKill (PlayerMove killer, PlayerMove victim) {
		if (roundDeaths == 0) {
			GameManager.gameManager.announcer.FirstBlood(GameManager.gameManager.teamMode ? PlayerPublic.playerPublic.clothesColorTeam[killer.playerTeam] : killer.playerColor);
		}

		int kills = 1;
		if (roundKills.ContainsKey(killer)) {
			kills = roundKills[killer] + 1;
		}
		roundKills[killer] = kills;

		if (kills == dominationKills) {
			GameManager.gameManager.announcer.Domination(killer);
		}
		else if (kills == superStarKills) {
			GameManager.gameManager.announcer.SuperStar(killer);
		}
	}

	public void AddTeamKill (PlayerMove killer) {
		killer.GetComponent<PlayerStatistics>().AddTeamKill();
		GameManager.gameManager.announcer.TeamKill(killer);
	}

	public void AddDeath () {
		roundDeaths++;
	}
}
