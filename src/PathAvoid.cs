/*
 * Produces a horizontal steering offset that pushes a mover away from obstacles that lie between
 * it and its target. Each enabled instance registers itself in the static pathAvoidList, and
 * GetInfluence adds up GetWallInfluence over all of them. An instance with a SphereCollider acts
 * as a circle. Any other instance builds four corner transforms from its BoxCollider in Start and
 * tests the straight path to the target against those four edges. OnEnable runs before Start, so a
 * box obstacle can be in the list while its lineSegments is still empty, and it then adds zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathAvoid : MonoBehaviour {
    /// <summary>
    /// One edge between two corner transforms. Repulse recomputes the flattened direction from a to
    /// b using the current positions, overwriting the value stored by the constructor.
    /// </summary>
    public class LineSegment {
        public Transform a;
        public Transform b;
        public Vector3 a_b;
        Vector3 repulse;

        public LineSegment(Transform _a, Transform _b) {
            a = _a;
            b = _b;
            a_b = b.position - a.position;
            repulse = new Vector2(a_b.z, -a_b.x).normalized;
        }

        public Vector3 Repulse() {
            repulse = b.position - a.position;
            repulse.y = 0;
            return repulse.normalized;
        }
    }

    public SphereCollider sphereCollider;
    /// <summary>
    /// World radius: collider radius times lossyScale.x, set by UpdateSphereRadius.
    /// </summary>
    float sphereRadius;
    public bool botCover = false;
    public bool staticWall = false; 
    public List<LineSegment> lineSegments = new List<LineSegment>();
    public List<Transform> transforms = new List<Transform>();
    /// <summary>
    /// Multiplies this obstacle's whole result, after strength clamping.
    /// </summary>
    public float influenceWeight = 1.5f;
    public static List<PathAvoid> pathAvoidList = new List<PathAvoid>();
    public static List<PathAvoid> pathJumpFrom = new List<PathAvoid>();
    public bool botPushInto;
    Vector3 colliderSize;
    Vector3 objSize;
    Vector3 influence = Vector3.zero;

    /// <summary>
    /// Scratch values, reset at the start of every GetWallInfluence call.
    /// </summary>
    float distance = float.MaxValue;
    float maxDistance;
    Vector3 testIntersection = Vector3.zero;
    Vector3 intersection = Vector3.zero;

    Vector3 debugPos;

    // Use this for initialization
    void Start() {
        // Registers through OnEnable as well. The Contains check keeps an instance from being
        // listed twice.
        OnEnable();
        sphereCollider = GetComponent<SphereCollider>();

        if (!sphereCollider) {

            // The corners are made children, so they follow the obstacle when it moves, and
            // LineSegment reads their positions live.
            for (int i = 0; i < 4; i++) {
                transforms.Add(new GameObject().transform);
                transforms[i].name = "corner" + i;
                transforms[i].parent = transform;
            }

            colliderSize = GetComponent<BoxCollider>().size;
            // Half-extents are collider size times lossy scale, halved. Size (1,1,1) at scale
            // (4,1,2) puts the corners at (±2,0,±1), rotated by the object's rotation around its
            // position.
            objSize = transform.lossyScale;

            // corner 1
            transforms[0].position = transform.position + Quaternion.Euler(transform.eulerAngles) * new Vector3(objSize.x * colliderSize.x, 0, objSize.z * colliderSize.z) / 2;
            // corner 2
            transforms[1].position = transform.position + Quaternion.Euler(transform.eulerAngles) * new Vector3(-objSize.x * colliderSize.x, 0, objSize.z * colliderSize.z) / 2;
            // corner 3
            transforms[2].position = transform.position + Quaternion.Euler(transform.eulerAngles) * new Vector3(-objSize.x * colliderSize.x, 0, -objSize.z * colliderSize.z) / 2;
            // corner 4
            transforms[3].position = transform.position + Quaternion.Euler(transform.eulerAngles) * new Vector3(objSize.x * colliderSize.x, 0, -objSize.z * colliderSize.z) / 2;


            // The edges close the rectangle 0→1→2→3→0.
            lineSegments.Add(new LineSegment(transforms[0], transforms[1]));
            lineSegments.Add(new LineSegment(transforms[1], transforms[2]));
            lineSegments.Add(new LineSegment(transforms[2], transforms[3]));
            lineSegments.Add(new LineSegment(transforms[3], transforms[0]));
        }
        else {
            UpdateSphereRadius();
        }
    }

    void OnEnable() {
        if (!pathAvoidList.Contains(this)) {
            pathAvoidList.Add(this);
        }
    }

    void OnDisable() {
        if (pathAvoidList.Contains(this)) {
            pathAvoidList.Remove(this);
        }
    }

    /// <summary>
    /// Heights are zeroed so every test runs in the XZ plane. The direction passed on is the full
    /// vector to the target, so each edge test covers exactly the path up to the target.
    /// </summary>
    public static Vector3 GetInfluence(Vector3 position, Vector3 targetPosition) {
        position.y = 0;
        targetPosition.y = 0;

        Vector3 _influence = Vector3.zero;
        for (int i = 0; i < pathAvoidList.Count; i++) {
            _influence += pathAvoidList[i].GetWallInfluence(position, targetPosition - position, targetPosition);
        }
        Debug.DrawLine(position, position + _influence * 10, Color.green, 1);
        return _influence;
    }

    public Vector3 GetWallInfluence(Vector3 position, Vector3 optimalDir, Vector3 target) {
        influence = Vector3.zero;
        distance = float.MaxValue;
        maxDistance = (position - target).sqrMagnitude;
        testIntersection = Vector3.zero;
        intersection = Vector3.zero;

        if (sphereCollider) {
            // Squared distance from the position to the nearest point on the sphere's surface. The
            // sphere counts only if that is closer than the target.
            distance = (position - (transform.position + (position - transform.position).normalized * sphereRadius)).sqrMagnitude;

            if (distance < maxDistance) {
                influence = (position - transform.position);
                influence.y = 0;
                // Strength is clamp(50 - d² + r², 0, 50)/50, where d is the distance to the
                // centre. With r=2 and d=5: 50-25+4 = 29, giving 0.58. The value is 1 inside the
                // sphere and 0 beyond about 7.35 units.
                influence = influence.normalized * Mathf.Clamp(50 - Vector3.SqrMagnitude(position - transform.position) + sphereRadius * sphereRadius, 0, 50) / 50;
                // When the push points within 10° of straight back along the desired direction, a
                // copy rotated 90° about y is added. The result then points 45° sideways at √2
                // times the length, so the mover is sent around the obstacle.
                if (Vector3.Angle(optimalDir, influence) > 170) {
                    influence += (Quaternion.Euler(new Vector3(0, 90, 0)) * influence);
                }
            }
        }
        else {
            for (int i = 0; i < lineSegments.Count; i++) {
                // Keeps the nearest edge crossing on the path that is closer than the target.
                if (LineSegmentIntersection(position, position + optimalDir, lineSegments[i].a.position, lineSegments[i].b.position, ref testIntersection)) {
                    float _distance = (position - testIntersection).sqrMagnitude;

                    if (_distance < distance && _distance < maxDistance) {
                        distance = _distance;
                        intersection = testIntersection;
                        influence = (intersection - transform.position);
                        influence.y = 0;
                        // The push points from the obstacle's centre to the crossing point. Its
                        // strength is clamp(100 - d², 0, 100)/100, where d is the distance to that
                        // point, so a crossing 6 units away gives 0.64 and one 10 or more units
                        // away gives 0.
                        influence = influence.normalized * Mathf.Clamp(100 - Vector3.SqrMagnitude(position - intersection), 0, 100) / 100;
                    }
                }
            }
            debugPos = intersection;

        }
        Debug.DrawLine(position, position + influence * 10, Color.red, 1);

        return influence * influenceWeight;

    }

    /// <summary>
    /// Tests two segments in the XZ plane. A zero denominator means the segments are parallel or
    /// collinear, and that counts as no crossing. Otherwise both numerators must lie between 0 and
    /// the denominator, which keeps both segment parameters in 0..1. The test is split by sign to
    /// avoid a division.
    /// </summary>
    static bool LineSegmentIntersection(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, ref Vector3 intersection) {

        Vector3 a = p2 - p1;
        Vector3 b = p3 - p4;
        Vector3 c = p1 - p3;

        float alphaNumerator = b.z * c.x - b.x * c.z;
        float betaNumerator = a.x * c.z - a.z * c.x;
        float denominator = a.z * b.x - a.x * b.z;

        if (denominator == 0) {
            return false;
        }
        else if (denominator > 0) {
            if (alphaNumerator < 0 || alphaNumerator > denominator) {
                return false;
            }

            if (betaNumerator < 0 || betaNumerator > denominator) {
                return false;
            }
        }
        else {
            if (alphaNumerator > 0 || alphaNumerator < denominator) {
                return false;
            }

            if (betaNumerator > 0 || betaNumerator < denominator) {
                return false;
            }
        }

        float t1 = a.z * p1.x + -a.x * p1.z;
        float t2 = -b.z * p3.x + b.x * p3.z;

        intersection.x = (b.x * t1 - (-a.x * t2)) / denominator;
        // The y of the result is always 2.6. It is not taken from the segment heights.
        intersection.y = 2.6f;
        intersection.z = (a.z * t2 - (-b.z * t1)) / denominator;

        return true;
    }

    /// <summary>
    /// Can be called again after a scale change. Only lossyScale.x is used, so non-uniform scale
    /// does not change the radius.
    /// </summary>
    public void UpdateSphereRadius() {
        if (!sphereCollider) {
            sphereCollider = GetComponent<SphereCollider>();
        }
        if (sphereCollider) {
            sphereRadius = sphereCollider.radius * transform.lossyScale.x;
        }

    }

    public float GetSphereRadius() {
        return sphereRadius;
    }

    public Vector3 GetBoxSize() {

        // colliderSize is set only in Start for box obstacles, so a sphere obstacle gets the zero
        // vector here.
        return new Vector3(colliderSize.x * transform.lossyScale.x, colliderSize.y * transform.lossyScale.y, colliderSize.z * transform.lossyScale.z);
    }

    private void OnDrawGizmos() {
        if (GameManager.gameManager && GameManager.gameManager.AIdebugMode) {
            // Draws the last box crossing, only in AI debug mode. A zero position means no
            // crossing was found on the last call.
            if (debugPos != Vector3.zero) {
                Gizmos.DrawSphere(debugPos, 0.7f);
            }
        }
    }

}
