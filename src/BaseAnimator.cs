using UnityEngine;
using System.Collections;

/// <summary>
/// Shared base of the player and story animators: the Animator, the head and face blend shapes
/// (expressions eased over time, and the talking mouth), layer fades and celebrations.
/// </summary>
public class BaseAnimator : MonoBehaviour
{
	public enum FacialExpressions {Default, Normal, Happy, Jolly, Angry, Annoyed, Sigh, Supercilious, Surprised, Scared, Afraid1, Worried, Confused1, Confused2, Crying, Hurt, Pathetic, Peculiar, Shamed, Shouting1, Shouting2}

	/// <summary>
	/// One entry per FacialExpressions member, in order: head shape index, head weight, face shape
	/// index, face weight. Head shape 0 is left to the talking mouth, so expressions only use head
	/// shapes 1 (shout), 2 (open) and 3 (pulled down); Default leaves every shape at 0.
	/// </summary>
	static readonly Vector4[] expressionVectors = {
		new Vector4(1, 0, 0, 0),		// Default
		new Vector4(1, 0, 0, 100),		// Normal
		new Vector4(1, 0, 1, 100),		// Happy
		new Vector4(1, 0, 2, 100),		// Jolly
		new Vector4(1, 0, 3, 100),		// Angry
		new Vector4(1, 0, 4, 100),		// Annoyed
		new Vector4(1, 0, 5, 100),		// Sigh
		new Vector4(1, 0, 6, 100),		// Supercilious
		new Vector4(2, 60, 7, 100),		// Surprised
		new Vector4(2, 40, 8, 100),		// Scared
		new Vector4(2, 30, 9, 100),		// Afraid1
		new Vector4(1, 0, 10, 100),		// Worried
		new Vector4(1, 0, 11, 100),		// Confused1
		new Vector4(1, 0, 12, 100),		// Confused2
		new Vector4(3, 70, 13, 100),	// Crying
		new Vector4(3, 50, 14, 100),	// Hurt
		new Vector4(1, 0, 15, 100),		// Pathetic
		new Vector4(1, 0, 16, 100),		// Peculiar
		new Vector4(1, 0, 17, 100),		// Shamed
		new Vector4(1, 80, 18, 100),	// Shouting1
		new Vector4(1, 100, 19, 100)	// Shouting2
	};

	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public PlayerVisuals playerVisuals;

	// Head and face, set by PlayerVisuals when a head is built; custom rigs set them in the prefab.
	public GameObject head;
	public SkinnedMeshRenderer headSkinned;
	public SkinnedMeshRenderer faceSkinned;

	/// <summary>
	/// Seconds an expression takes to blend in. A changeFaceOverrideSpeed above 0 is used instead
	/// for the next change only.
	/// </summary>
	public float changeFaceSpeed = 0.15f;
	[HideInInspector]
	public float changeFaceOverrideSpeed = -1f;

	/// <summary>
	/// While talking the mouth swings between this and fully open (0 to 100).
	/// </summary>
	public float talkMouthMinimum = 0f;
	/// <summary>
	/// The mouth keeps moving at least this long after SetTalk, even if the source has not started.
	/// </summary>
	public float minTalkWait = 0.5f;

	/// <summary>
	/// Seconds FadeInLayer and FadeOutLayer take.
	/// </summary>
	public float layerWeightFade = 0.5f;

	// Face and head shapes an expression can touch: face 0..20 and head 1..3.
	const int faceShapes = 21;
	const int headShapes = 4;

	FacialExpressions standingExpression = FacialExpressions.Normal;
	Vector4 targetExpression;
	float fadeTime;
	AudioSource talkSource;

	void Awake ()
	{
		animator = GetComponent<Animator>();
		playerVisuals = GetComponent<PlayerVisuals>();
	}

	public static Vector4 GetExpressionVector (FacialExpressions expression)
	{
		return expressionVectors[(int)expression];
	}

	/// <summary>
	/// A new head is a new character, whose standard expression is then the one timed expressions
	/// go back to.
	/// </summary>
	public void SetHeadAndFace (GameObject newHead, GameObject newFace)
	{
		head = newHead;
		headSkinned = newHead.GetComponent<SkinnedMeshRenderer>();
		faceSkinned = newFace.GetComponent<SkinnedMeshRenderer>();

		PlayerVisuals visuals = GetComponent<PlayerVisuals>();
		if (visuals && visuals.character != null)
			standingExpression = visuals.character.standardExpression;
	}

	/// <summary>
	/// A wait above 0 shows the expression for that many seconds and then goes back to the last
	/// expression set without a wait. instant skips the blend.
	/// </summary>
	public void SetFacialExpression (FacialExpressions expression, float wait = -1, bool instant = false)
	{
		if (headSkinned == null || faceSkinned == null)
			return;

		StopCoroutine("ResetExpression");
		ChangeExpression(expression, instant);

		if (wait > 0)
		{
			if (gameObject.activeInHierarchy)
				StartCoroutine("ResetExpression", wait);
		}
		else
		{
			standingExpression = expression;
		}
	}

	IEnumerator ResetExpression (float wait)
	{
		yield return new WaitForSeconds(wait);
		ChangeExpression(standingExpression, false);
	}

	void ChangeExpression (FacialExpressions expression, bool instant)
	{
		targetExpression = GetExpressionVector(expression);
		fadeTime = changeFaceOverrideSpeed > 0 ? changeFaceOverrideSpeed : changeFaceSpeed;
		changeFaceOverrideSpeed = -1f;

		StopCoroutine("FadeExpression");
		// Coroutines cannot run on an inactive object, so the face is set at once there.
		if (instant || fadeTime <= 0 || !gameObject.activeInHierarchy)
		{
			SetExpressionWeights(ReadWeights(faceSkinned, 0, faceShapes), ReadWeights(headSkinned, 1, headShapes), 1f);
		}
		else
		{
			StartCoroutine("FadeExpression");
		}
	}

	/// <summary>
	/// Blends from whatever the shapes hold now, so a change in the middle of another, or after a
	/// forced expression, starts where the face is.
	/// </summary>
	IEnumerator FadeExpression ()
	{
		float[] faceFrom = ReadWeights(faceSkinned, 0, faceShapes);
		float[] headFrom = ReadWeights(headSkinned, 1, headShapes);
		float t = 0f;
		while (t < fadeTime)
		{
			SetExpressionWeights(faceFrom, headFrom, t / fadeTime);
			yield return 0;
			t += Time.deltaTime;
		}
		SetExpressionWeights(faceFrom, headFrom, 1f);
	}

	float[] ReadWeights (SkinnedMeshRenderer skinned, int first, int count)
	{
		float[] weights = new float[count];
		for (int i = first; i < count; i++)
		{
			weights[i] = skinned.GetBlendShapeWeight(i);
		}
		return weights;
	}

	void SetExpressionWeights (float[] faceFrom, float[] headFrom, float alpha)
	{
		for (int i = 0; i < faceShapes; i++)
		{
			faceSkinned.SetBlendShapeWeight(i, Mathf.Lerp(faceFrom[i], i == (int)targetExpression.z ? targetExpression.w : 0f, alpha));
		}
		for (int i = 1; i < headShapes; i++)
		{
			headSkinned.SetBlendShapeWeight(i, Mathf.Lerp(headFrom[i], i == (int)targetExpression.x ? targetExpression.y : 0f, alpha));
		}
	}

	/// <summary>
	/// With a source the mouth moves while it plays (and at least minTalkWait); without one it
	/// moves until SetTalk(false).
	/// </summary>
	public void SetTalk (bool talking, AudioSource audioSource = null)
	{
		StopCoroutine("Talk");
		talkSource = audioSource;
		if (talking && headSkinned != null && gameObject.activeInHierarchy)
		{
			StartCoroutine("Talk");
		}
		else if (headSkinned != null)
		{
			headSkinned.SetBlendShapeWeight(0, 0f);
		}
	}

	IEnumerator Talk ()
	{
		float elapsed = 0f;
		while (talkSource == null || talkSource.isPlaying || elapsed < minTalkWait)
		{
			// Head shape 0 opens the mouth; it swings from talkMouthMinimum to fully open about
			// four times a second.
			headSkinned.SetBlendShapeWeight(0, Mathf.Lerp(talkMouthMinimum, 100f, Mathf.Abs(Mathf.Sin(elapsed * 12f))));
			yield return 0;
			elapsed += Time.deltaTime;
		}
		headSkinned.SetBlendShapeWeight(0, 0f);
	}

	public void SetLayerWeight (int layer, float weight)
	{
		animator.SetLayerWeight(layer, weight);
	}

	/// <summary>
	/// Started by name from the cutscenes as well, with the layer as the argument.
	/// </summary>
	public IEnumerator FadeInLayer (int layer)
	{
		float t = 0f;
		while (t < layerWeightFade)
		{
			animator.SetLayerWeight(layer, Mathf.Clamp01(t / layerWeightFade));
			yield return 0;
			t += Time.deltaTime;
		}
		animator.SetLayerWeight(layer, 1f);
	}

	public IEnumerator FadeOutLayer (int layer)
	{
		float t = 0f;
		while (t < layerWeightFade)
		{
			animator.SetLayerWeight(layer, Mathf.Clamp01(1f - t / layerWeightFade));
			yield return 0;
			t += Time.deltaTime;
		}
		animator.SetLayerWeight(layer, 0f);
	}

	/// <summary>
	/// -1 picks a random speed between 0.8 and 1.2, so characters side by side do not move in step.
	/// </summary>
	public void SetCharacterSpeed (float speed)
	{
		animator.speed = speed == -1 ? Random.Range(0.8f, 1.2f) : speed;
	}

	/// <summary>
	/// celebrate picks the pose (the blend values 0.24, 0.49, 0.74 and 0.99 are the four poses) and
	/// rank the place: 1 is the winner, higher ranks celebrate less.
	/// </summary>
	public void StartCelebrate (float celebrate, float rank)
	{
		animator.SetFloat("celebrate", celebrate);
		animator.SetFloat("rank", rank);
		animator.SetBool("celebrating", true);
	}

	public void StopCelebrate ()
	{
		animator.SetBool("celebrating", false);
	}

	/// <summary>
	/// A winner's celebration with the given pose, used as the dance on the character select.
	/// </summary>
	public void CharacterDance (float dance)
	{
		StartCelebrate(dance, 1f);
	}
}
