/*
 * Drives a button's normal, hover and click feedback: colour fades on its own material and scale
 * tweens on its parent through LeanTween. SetNormal and SetHover start a 0.1-second fade only when
 * currentState differs from the target state. StartMouseClick restarts a pop that scales the
 * parent to 1.5 times baseScale, then settles it back at the 1.2 hover size.
 */
using UnityEngine;
using System.Collections;

public class ArrowNextButton : MonoBehaviour {

    public enum mState
    {
        NORMAL,
        HOVER,
        CLICK,
    };

    public Color normal;
    public Color mouseover;
    public Color mouseclick;

    public float baseScale = 1f;

    private Color lerpedColor;

    public mState currentState;
    private Material m;

    void Start()
    {
        // Renderer.material gives this renderer its own material instance, so colour changes here
        // affect only this button.
        m = GetComponent<Renderer>().material;
        m.SetColor("_Color", normal);
    }

    public void SetNormal()
    {
        // NORMAL is the enum's first value and so the field's default unless set in the Inspector,
        // which makes this do nothing before the first hover.
        if (currentState != mState.NORMAL)
        {
            StartCoroutine(Normal());
        }
    }

    public void SetHover()
    {
        if (currentState != mState.HOVER)
        {
            StartCoroutine(MouseOver());
        }
    }

    IEnumerator Normal()
    {
        currentState = mState.NORMAL;
        StopCoroutine("MouseClick");

        LeanTween.scale(transform.parent.gameObject, baseScale * Vector3.one, 0.1f).setEase(LeanTweenType.easeSpring);
        float timer = 0f;
        while (timer < 0.1f)
        {
            // timer * 10 maps the 0.1-second window onto 0..1, so at timer 0.05 the colour is
            // halfway between the two.
            m.SetColor("_Color", Color.Lerp(mouseover, normal, timer * 10));
            yield return 0;
            timer += Time.deltaTime;
        }

        m.SetColor("_Color", normal);
    }

    IEnumerator MouseOver()
    {
        currentState = mState.HOVER;
        LeanTween.scale(transform.parent.gameObject, Vector3.one * baseScale * 1.2f, 0.1f).setEase(LeanTweenType.easeSpring);

        float timer = 0f;
        while (timer < 0.1f)
        {
            m.SetColor("_Color", Color.Lerp(normal, mouseover, timer * 10));
            yield return 0;
            timer += Time.deltaTime;
        }

        m.SetColor("_Color", mouseover);

    }

    public void StartMouseClick()
    {
        StopCoroutine("MouseClick");
        StartCoroutine("MouseClick");
    }

    IEnumerator MouseClick()
    {
        LeanTween.cancel(transform.parent.gameObject);
        LeanTween.scale(transform.parent.gameObject, Vector3.one * baseScale * 1.5f, 0.1f).setEase(LeanTweenType.easeSpring);

        yield return new WaitForSeconds(0.1f);

        LeanTween.scale(transform.parent.gameObject, Vector3.one * baseScale * 1.2f, 0.1f).setEase(LeanTweenType.easeSpring);
    }
}
