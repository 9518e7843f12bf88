/*
 * Computes a wind push for a position, either from a strip along this object's forward axis or
 * from a radial falloff around source. SetEnable switches both the push and any child particle
 * emission, and a disabled wind returns zero.
 */
using UnityEngine;

public class WindMovement : MonoBehaviour 
{
    public float spawnTime;
	public Transform source;
	public bool isEnabled = true;
	public float direction = 1f;
	public bool boxBased = true;

	public float radius = 800f;
	float varians = .5f;

	public void SetEnable( bool set )
	{
		isEnabled = set;

		var particler = GetComponentInChildren<ParticleSystem>( );
		if (particler)
			particler.enableEmission = set;
	}

	public Vector3 DistanceToWind(Vector3 position)
	{
		if (isEnabled)
		{
			if (boxBased)
			{
                Vector3 trans = new Vector3(transform.position.x, 0, transform.position.z);
                // The cross product with the unit forward vector gives the distance from the
                // forward line; strength falls to zero 6 units out and ramps in over 1 s after
                // spawnTime. For example, 3 units away and 0.5 s after spawn gives 0.5 × 0.5 =
                // 0.25.
                float distance = Mathf.Clamp01(1f - Vector3.Cross(transform.forward, (position - trans)).magnitude / 6f) * Mathf.Clamp01(Time.time - spawnTime);

                return distance * direction * transform.forward / 2f * Time.timeScale;
            }
			else
			{
				Vector3 dif = new Vector3 (position.x, 0, position.z) - source.position;
				dif.y = 0;
				varians = Mathf.Lerp (varians, Random.Range (.75f, 1f), .1f);
				// The squared distance is divided by radius, so with radius 800 the strength
				// reaches zero about 28.3 units out; varians drifts toward a random value from
				// 0.75 to 1 on every call.
				return Mathf.Clamp01 (1f - dif.sqrMagnitude / radius) * direction / 2f * Time.timeScale * dif.normalized * varians;
			}
		}
		else
		{
			return Vector3.zero;
		}
	}
}
