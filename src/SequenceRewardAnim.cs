/*
 * Plays a reward popup that scales and fades in over 0.25 s, floats its icon upward, adds the
 * amount to the board's collected resources and announces the new total. It then fades out and
 * destroys itself about 3.25 s after starting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SequenceRewardAnim : MonoBehaviour
{
	public List<Sprite> IconsSprites;

	public Image Icon { get; set; }
	public Text Text { get; set; }

	public void ShowAnim(int prizeType, int prizeAmount)
	{
		Icon = transform.Find("Icon").GetComponent<Image>();
		Text = Icon.transform.Find("Text").GetComponent<Text>();

		// prizeType indexes IconsSprites directly, so the list needs one sprite for each type from
		// 0 to 2.
		Icon.sprite = IconsSprites[prizeType];
		Text.text = "+" + prizeAmount;


		StartCoroutine(AnimationCoroutine(prizeType, prizeAmount));
	}

	protected IEnumerator AnimationCoroutine(int prizeType, int prizeAmount)
	{
		var group = transform.GetComponent<CanvasGroup>();
		group.alpha = 0;

		transform.localScale = new Vector3(0, 0, 1);
		StartCoroutine(Helpers.FadeInCanvasGroup(group, .25f));

		LeanTween.scale(gameObject, new Vector3(1, 1, 1), .25f);
		yield return new WaitForSeconds(0.25f);

		GameObject g = Icon.gameObject;
		Vector3 pos = Icon.transform.localPosition;
		LeanTween.moveLocalY(g, pos.y + 100, 3.3f);

		// The event's "amount" is the new running total for that resource type, not the amount
		// just added.
		Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[(ResourceType)prizeType] += prizeAmount;

		EventData e = new EventData("OnResourceCollectedEvent");
		e.Data["type"] = prizeType;
		e.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[(ResourceType)prizeType];
		Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(e);

		yield return new WaitForSeconds(2.5f);
		StartCoroutine(Helpers.FadeOutCanvasGroup(group, .5f));
		Destroy(gameObject, .5f);
	}
}
