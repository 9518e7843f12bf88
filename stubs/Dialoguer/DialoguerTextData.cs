// Stands in for Dialoguer's DialoguerTextData, as the game customised it: what a text phase of a
// dialogue hands to the onTextPhase listeners. It names the game's own types (the speakers'
// expressions and animations), so the Dialoguer stand-in is compiled with the game's scripts.

/// <summary>
/// One line of a dialogue. Speaker 0 is the narrator; speakers 1 to 3 are the left slots and 4 to 6
/// the right slots, whose expression, animation and delay fields are left, left2, left3, right,
/// right2 and right3.
/// </summary>
public class DialoguerTextData
{
	public DialoguerTextPhaseType windowType;
	public string text = "";
	/// <summary>
	/// The option texts of a branched text phase, in the order ContinueDialogue picks them.
	/// </summary>
	public string[] choices = new string[0];
	public string metadata = "";

	public int speaker;
	/// <summary>
	/// Index of the voice clip; -1 means no voice.
	/// </summary>
	public int audioInt = -1;
	public bool demonText;
	/// <summary>
	/// Seconds over which the line is typed.
	/// </summary>
	public float dialogTime;
	/// <summary>
	/// Seconds added to the time the line stays up in a cutscene.
	/// </summary>
	public float nextDelay;

	public BaseAnimator.FacialExpressions leftExpression, leftExpression2, leftExpression3;
	public BaseAnimator.FacialExpressions rightExpression, rightExpression2, rightExpression3;
	public StoryAnimator.DialogAnimation leftAnimation, leftAnimation2, leftAnimation3;
	public StoryAnimator.DialogAnimation rightAnimation, rightAnimation2, rightAnimation3;
	public float leftDelay, leftDelay2, leftDelay3;
	public float rightDelay, rightDelay2, rightDelay3;
}
