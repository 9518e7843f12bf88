/*
 * Loops a pool of heart objects drifting upward under this transform. Instantiate builds
 * particleAmount children once, along with parallel speed and active-flag lists. StartParticles
 * resets every heart, and Update raises the active ones with a sine sway; past yMax each one
 * shrinks with LeanTween and restarts itself through RestartParticleLean. StopParticles shrinks
 * them all and stops Update from moving them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomParticles : MonoBehaviour
{
    public GameObject heartPrefab;
    public int particleAmount = 10;
    public float overallSpeed = 0.7f;
    public float yMax = 3;
    public bool particlesActive=false;

    /// <summary>
    /// The three lists share indices, and every loop uses particleAmount as its bound, so that
    /// count must match what Instantiate built.
    /// </summary>
    public List<Transform> particles = new List<Transform>();
    public List<float> particleSpeed = new List<float>();
    public List<bool> particleActive = new List<bool>();

    void Start()
    {
        Instantiate();
    }

    private bool instantiated = false;
    /// <summary>
    /// Guarded so that both Start and StartParticles can call it, whichever runs first.
    /// </summary>
    void Instantiate()
    {
        if (instantiated)
            return;

        instantiated = true;
        Vector3 pos = transform.position;

        for (int i=0;i<particleAmount;i++)
        {
            Transform particle = ((GameObject)Instantiate(heartPrefab, pos, Quaternion.identity)).transform;
            particle.parent = transform;
            
            particles.Add(particle);
            particleSpeed.Add(Random.Range(0.8f, 1.2f));
            particleActive.Add(false);
        }
    }

    /// <summary>
    /// An inspector trigger that Update consumes once.
    /// </summary>
    public bool forceStart = false;
    void Update()
    {
        if (particlesActive)
        {
            for (int i = 0; i < particleAmount; i++)
            {
                if (particleActive[i])
                {
                    // Per second, the heart sways sideways by up to 0.1 and rises by speed times
                    // overallSpeed. With speed 1 and overallSpeed 0.7 it climbs 0.7 per second,
                    // reaching yMax 3 in about 4.3 seconds. Its roll is 3 degrees per unit of x.
                    particles[i].localPosition += new Vector3(Mathf.Sin(Time.time * particleSpeed[i]) * 0.1f, particleSpeed[i] * overallSpeed, 0) * Time.deltaTime;
                    particles[i].localEulerAngles = new Vector3(0,0,particles[i].localPosition.x * 3);

                    if (particles[i].localPosition.y > yMax)
                    {
                        // Clearing the flag first stops Update from moving the heart or
                        // re-triggering the shrink while the tween runs.
                        particleActive[i] = false;
                        // The index is passed boxed in an object array and unpacked by
                        // RestartParticleLean.
                        LeanTween.scale(particles[i].gameObject, Vector3.zero, Random.Range(0.3f, 0.6f)).setDelay(Random.Range(0f, 0.3f)).setEase(LeanTweenType.easeInQuad).setOnComplete(RestartParticleLean, new object[] { i }); ;
                    }
                }
            }
        }

        if (forceStart)
        {
            StartParticles();
            forceStart = false;
        }
    }

    public void StartParticles()
    {
        Instantiate();
        for (int i = 0; i < particleAmount; i++)
        {
            // Cancelling any pending shrink tween keeps its onComplete from restarting the heart
            // after this reset.
            LeanTween.cancel(particles[i].gameObject);
            RestartParticle(i);
        }
        particlesActive = true;
    }

    /// <summary>
    /// particleActive flags are left as they are; StartParticles restarts every heart anyway.
    /// </summary>
    public void StopParticles()
    {
        for (int i=0;i<particleAmount;i++)
        {
            LeanTween.cancel(particles[i].gameObject);
            LeanTween.scale(particles[i].gameObject, Vector3.zero, Random.Range(0.05f, 0.2f)).setDelay(Random.Range(0f, 0.05f)).setEase(LeanTweenType.easeSpring);
        }
        particlesActive = false;
    }

    /// <summary>
    /// Places the heart randomly in a flattened ellipsoid, with half the radius on x and y and
    /// almost none on z, then grows it from zero to about unit scale after a short random delay.
    /// </summary>
    public void RestartParticle(int index)
    {
        particles[index].gameObject.SetActive(true);

        particles[index].localScale = Vector3.zero;
        Vector3 pos = Vector3.zero + Random.insideUnitSphere * 1f;

        pos.x *= 0.5f;
        pos.y *= 0.5f;
        pos.z *= 0.01f;

        particles[index].localPosition = pos;
        LeanTween.scale(particles[index].gameObject, Vector3.one * Random.Range(0.9f, 1.1f), Random.Range(0.3f, 0.6f)).setDelay(Random.Range(0f, 0.3f)).setEase(LeanTweenType.easeInQuad); ;
        particleActive[index] = true;
    }

    public void RestartParticleLean(object val)
    {
        object[] inputval = (object[])val;
        int index = (int)inputval[0];

        RestartParticle(index);
    }
}
