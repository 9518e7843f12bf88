using UnityEngine;

/// <summary>
/// Angle and distance helpers on the ground plane.
/// </summary>
public class PriritixMath {

	/// <summary>
	/// Signed angle in degrees from a to b, -180 to 180; positive when b lies counter-clockwise
	/// of a (x right, y up). With ground vectors (x, z), positive is a turn to the left.
	/// </summary>
	public static float FullAngle (Vector2 a, Vector2 b) {
		return Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// FullAngle of the two vectors seen from above, on x and z; y is ignored.
	/// </summary>
	public static float FullAngleV3 (Vector3 a, Vector3 b) {
		return FullAngle(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
	}

	/// <summary>
	/// Distance from point to the line through linePoint along lineDirection.
	/// </summary>
	public static float DistanceToLine (Vector3 linePoint, Vector3 lineDirection, Vector3 point) {
		return Vector3.Cross(lineDirection.normalized, point - linePoint).magnitude;
	}
}
