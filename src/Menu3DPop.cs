/*
 * Animates a 3D text link's letters, one letter per child. The letters share one material copy, so
 * a single colour fade tints them all. PopLetters and PopLettersSnap scale every letter to a new
 * depth only when the popped flag changes. Setup runs lazily, so either call works before Start
 * has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu3DPop : MonoBehaviour {

    bool popped = false;
    Material sharedMaterial;
    bool instantiated = false;
    Transform t;
    int childCount = -1;

    void Start()
    {
        Instantiate();
    }

    void Instantiate()
    {
        if (instantiated)
            return;

        instantiated = true;
        t = transform;
        childCount = transform.childCount;

        // The copy is taken from the first child's material, so every letter takes on that
        // letter's look.
        sharedMaterial = new Material(t.GetChild(0).GetComponent<Renderer>().material);

        for (int i = 0; i < childCount; i++)
        {
            t.GetChild(i).GetComponent<Renderer>().material = sharedMaterial;
        }
    }

    public void DisableAfter(float wait)
    {
        StartCoroutine(DisableAfterTime(wait));
    }

    IEnumerator DisableAfterTime(float wait)
    {
        yield return new WaitForSeconds(wait);
        gameObject.SetActive(false);
    }

    public void StopCouroutines()
    {
        StopAllCoroutines();
    }

    
    public void PopLetters(float amount, Color newColor, bool pop)
    {
        Instantiate();

        if (pop != popped)
        {
            // Stopping all coroutines also cancels a pending DisableAfter and any colour fade
            // still running.
            StopCouroutines();

            StartCoroutine(PopLettersStart(amount, newColor));
        }
        popped = pop;
    }

    public void PopLettersSnap(float amount, Color newColor, bool pop)
    {
        Instantiate();

        if (pop != popped)
        {
            StopAllCoroutines();

            sharedMaterial.color = newColor;

            for (int i = 0; i < childCount; i++)
            {
                LeanTween.cancel(t.GetChild(i).gameObject);
                t.GetChild(i).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, amount);
            }
        }
        popped = pop;
    }

    IEnumerator PopLettersStart(float amount, Color newColor)
    {
        List<int> randomNumber = ShuffleList(t.childCount);

        for (int i = 0; i < childCount; i++)
        {
            LeanTween.cancel(t.GetChild(i).gameObject);
        }

        StartCoroutine("ChangeColor", newColor);

        for (int i = 0; i < childCount; i++)
        {
            // Letters start in shuffled order, one per frame, each with a 0.3-second spring that
            // ignores time scale.
            LeanTween.scale(t.GetChild(randomNumber[i]).gameObject, new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, amount), 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
            yield return 0;
        }
    }

    IEnumerator ChangeColor(Color newColor)
    {
        Color startColor = sharedMaterial.color;
        float timer = 0;
        while (timer < 0.15f)
        {
            sharedMaterial.color = Color.Lerp(startColor, newColor, timer / 0.15f);
            yield return 0;
            // Unscaled time keeps the 0.15-second fade running while the game is paused.
            timer += Time.unscaledDeltaTime;
        }

        sharedMaterial.color = newColor;
    }

    public static List<int> ShuffleList(int number)
    {

        List<int> list = new List<int>();

        for (int i = 0; i < number; i++)
        {
            list.Add(i);
        }


        while (number > 1)
        {
            number--;
            // Random.Range with int bounds excludes the upper bound, so a slot never swaps with
            // itself and no value stays in its starting place. For 3, picking 0 and then 0 gives
            // [2,1,0] and then [1,2,0]. An input of 0 or 1 yields [] or [0].
            int i = (int)Random.Range(0, number);
            int value = list[i];
            list[i] = list[number];
            list[number] = value;
        }
        return list;

    }
}
