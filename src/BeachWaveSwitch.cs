/*
 * Steps through four child objects in a loop, turning on the next one and turning off the previous
 * one every speed seconds. Separately, startWave raises the object and its breaking particle with
 * LeanTween, holds them for waveUpTime, and then lowers them.
 */
using System.Collections;
using UnityEngine;

public class BeachWaveSwitch : MonoBehaviour
{

    public float speed;
    public float waveStartOffset;
    public float waveUpTime;

    public GameObject waveBreakingParticle;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine("WaveSwitch");
	}

    // Update is called once per frame
    void Update ()
    {
		
	}

    /// <summary>
    /// Each step turns on the next frame before it turns off the current one; at the end, starting
    /// a new copy by name restarts the cycle while this one finishes.
    /// </summary>
    IEnumerator WaveSwitch()
    {
        transform.GetChild(3).gameObject.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(speed);
        transform.GetChild(1).gameObject.SetActive(true);
        transform.GetChild(0).gameObject.SetActive(false);
        yield return new WaitForSeconds(speed);
        transform.GetChild(2).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(false);
        yield return new WaitForSeconds(speed);
        transform.GetChild(3).gameObject.SetActive(true);
        transform.GetChild(2).gameObject.SetActive(false);
        yield return new WaitForSeconds(speed);
        StartCoroutine("WaveSwitch");
    }

    public void startWave()
    {
        StartCoroutine("MoveWaveUpDown");
    }

    /// <summary>
    /// After waveStartOffset it grows to full scale over 0.7 s, then flattens to zero Y scale over
    /// 0.6 s once waveUpTime has passed.
    /// </summary>
    IEnumerator MoveWaveUpDown()
    {
        yield return new WaitForSeconds(waveStartOffset);
        LeanTween.moveLocal(waveBreakingParticle, new Vector3(-0.6419987f,0.587f,0f), 0.7f).setEase(LeanTweenType.easeInOutCubic);
        LeanTween.scale(gameObject, new Vector3(0.5209081f,0.5209081f, 0.5209081f), 0.7f).setEase(LeanTweenType.easeInOutCubic);

        yield return new WaitForSeconds(waveUpTime);
        LeanTween.moveLocal(waveBreakingParticle, new Vector3(-0.6419987f, -0.4587f, 0f), 0.7f).setEase(LeanTweenType.easeInOutCubic);
        LeanTween.scale(gameObject, new Vector3(0.5209081f, 0.0f, 0.5209081f), 0.6f).setEase(LeanTweenType.easeInOutCubic);
    }
}
