using UnityEngine;
using System.Collections.Generic;

public class PlayerStatistics : MonoBehaviour {

	// Private variables.
	private int distance;
	private int teamKills;
	private List<PlayerMove> playersKilled;

	// Use this for initialization
	void Start () {

	}

	// Statistic adding.
	public void AddLongShot(int dist) {
		// Keeps only the longest shot seen so far.
		if (dist > distance)
			distance = dist;
	}

	public void AddTeamKill() {
		teamKills += 1;
	}
}
