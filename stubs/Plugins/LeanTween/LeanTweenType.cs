/*
 * Stand-in for LeanTween's LeanTweenType (LeanTween tweening library): the easing curves the game
 * names. LeanTween.Ease maps each to its Penner equation.
 */
public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInOutQuad,
	easeInCubic,
	easeOutCubic,
	easeInOutCubic,
	easeInSine,
	easeOutSine,
	easeInOutSine,
	easeInBack,
	easeOutBack,
	easeInOutBack,
	easeInOutBounce
}
