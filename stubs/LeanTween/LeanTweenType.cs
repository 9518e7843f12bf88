// Stands in for LeanTween's LeanTweenType (the LeanTween tweening library): the easing curves the game names.

/// <summary>
/// Easing curve of a LeanTween tween.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeInOutQuad,
	easeInCubic,
	easeOutCubic,
	easeInOutCubic,
	easeOutQuart,
	easeInOutQuart,
	easeInExpo,
	easeOutExpo,
	easeInOutExpo,
	easeOutCirc,
	easeInOutCirc,
	easeInBack,
	easeOutBack,
	easeOutBounce,
	easeInOutBounce,
	easeSpring
}
