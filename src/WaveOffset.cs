using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class WaveOffset : MonoBehaviour
{

    protected Animator animator;

    public int offset;

    // Use this for initialization
    void Start()
    {
        StartCoroutine("OffsetTimer");

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Staggers the animation start by half a second per offset step, e.g. offset 3 starts at 1.5
    /// s.
    /// </summary>
    IEnumerator OffsetTimer()
    {
        yield return new WaitForSeconds(0.5f * offset);
        transform.GetComponent<Animator>().SetTrigger("start");
    }
}
