using UnityEngine;
using System.Collections.Generic;
using Apex.Units;
using Apex.WorldGeometry;

/// <summary>
/// The path unit an AI player follows. It sits on a child of that player: MoveTo plans a path from
/// the player to the target around blocked ground, and each frame this object stands on the next
/// point of the path that the player has not reached, so the AI can steer for it. With the path
/// done the unit is stopped and the AI goes straight for its target.
/// </summary>
[RequireComponent(typeof(UnitComponent))]
public class PlayerApex : MonoBehaviour {

	/// <summary>
	/// A path point counts as reached this close to the player.
	/// </summary>
	public float reachDistance = 1.5f;

	private List<Vector3> path = new List<Vector3>();

	Transform Player {
		get { return transform.parent ? transform.parent : transform; }
	}

	public void MoveTo (Vector3 position) {
		path = FindPath(Player.position, position);
		Update();
	}

	public bool IsStopped () {
		return path.Count == 0;
	}

	/// <summary>
	/// Shows the unit's marker, for the AI debug view.
	/// </summary>
	public void ShowApex (bool show) {
		GetComponent<Renderer>().enabled = show;
	}

	void Update () {
		Vector3 from = Player.position;
		while (path.Count > 0 && FlatDistance(from, path[0]) < reachDistance) {
			path.RemoveAt(0);
		}
		if (path.Count > 0) {
			transform.position = path[0];
		}
	}

	/// <summary>
	/// Straight when nothing blocks the way; otherwise through the nearest point beside the
	/// middle of the way, 4 to 16 units out on either side, from which both legs are clear. With
	/// no such point the path stays straight.
	/// </summary>
	List<Vector3> FindPath (Vector3 from, Vector3 to) {
		to.y = from.y;
		if (IsClear(from, to)) {
			return new List<Vector3>{to};
		}

		Vector3 middle = (from + to) / 2f;
		Vector3 side = Vector3.Cross(Vector3.up, to - from).normalized;
		for (float d = 4f; d <= 16f; d += 4f) {
			for (int s = -1; s <= 1; s += 2) {
				Vector3 detour = middle + side * d * s;
				if (!GridManager.instance.IsBlokked(detour) && IsClear(from, detour) && IsClear(detour, to)) {
					return new List<Vector3>{detour, to};
				}
			}
		}
		return new List<Vector3>{to};
	}

	/// <summary>
	/// Checks the ground every unit along the way, leaving out the start, where the player
	/// stands.
	/// </summary>
	bool IsClear (Vector3 from, Vector3 to) {
		float distance = FlatDistance(from, to);
		for (float f = 1f; f < distance; f += 1f) {
			if (GridManager.instance.IsBlokked(Vector3.Lerp(from, to, f / distance))) {
				return false;
			}
		}
		return true;
	}

	float FlatDistance (Vector3 a, Vector3 b) {
		a.y = 0f;
		b.y = 0f;
		return Vector3.Distance(a, b);
	}
}
