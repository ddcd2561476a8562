/*
 * Extends the map bubble with a blacksmith badge. While the user's royal commendation count is
 * zero, it swaps the normal icon for NoIcon and a blinking commendation image. It also shows
 * NewText once the keyed tutorial has been shown and some craft item's progress has Y equal to 1.
 * Start and the blacksmith-update event both refresh this state; the handler added in Awake is
 * removed in OnDestroy, so the static event never keeps a destroyed bubble.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlacksmithBubble : MapBubble
{
	public GameObject NoIcon;
	public GameObject CommedationImage;

	public GameObject NewText;

	#region Unity Events

	private void Awake()
	{
		
		EventManager.OnNeedUpdateBlacksmithBubbleEvent += OnNeedUpdateBlacksmithBubble;
	}
	
	private void OnDestroy()
	{
		
		EventManager.OnNeedUpdateBlacksmithBubbleEvent -= OnNeedUpdateBlacksmithBubble;
	}

	public void OnNeedUpdateBlacksmithBubble(EventData e)
	{
		UpdateState();
	}

	#endregion

	private void Start()
	{
		this.BlinkIcon();
		UpdateState();
	}

	public void UpdateState()
	{
		if(Singleton<GameManager>.Instance.Settings.User.RoyalCommendation == 0)
		{
			this.Icon.SetActive(false);
			this.NoIcon.SetActive(true);
			this.CommedationImage.SetActive(true);
		}
		else
		{
			this.Icon.SetActive(true);
			this.NoIcon.SetActive(false);
			this.CommedationImage.SetActive(false);
		}

		if(Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("killian") && this.IsNeedNewText())
		{
			this.NewText.SetActive(true);
		}
		else
		{
			this.NewText.SetActive(false);
		}
	}

	public void BlinkIcon()
	{
		// One burst fades the commendation image toward half alpha and back with sine easing. The
		// Invoke below schedules the next burst 4 seconds later, so blinking continues for as long
		// as the object keeps running invokes.
		LeanTween.alpha(this.CommedationImage, 0.5f, 0.15f).setLoopPingPong().setLoopCount(6).setEase(LeanTweenType.easeInOutSine);
		this.Invoke("BlinkIcon", 4f);
	}

	private bool IsNeedNewText()
	{
		// Returns true at the first entry whose progress Y is 1. An empty dictionary returns
		// false.
		foreach(KeyValuePair<GameData.CraftItemType, SerVect2i> k in Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress)
		{
			if(k.Value.Y == 1)
			{
				return true;
			}
		}
		return false;
	}

	public override void ShowBubble()
	{
		
		PolygonCollider.enabled = true;
		
		if (IsBouncing)
		{
			LeanTween.alpha(NormalObj, 1f, (1f - NormalObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
			Helpers.SetAlpha(OverObj, 0f);
			Helpers.SetAlpha(DownObj, 0f);
		}
		else
		{
			LeanTween.alpha(Back, 1f, 0.5f);
		}
		
		if (Icon != null)
		{
			LeanTween.alpha(Icon, 1f, (1f - Icon.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}

		// This is the only step not in the base ShowBubble: NewText fades in at the same
		// remaining-alpha-based speed as the icon.
		if (NewText != null)
		{
			LeanTween.alpha(NewText, 1f, (1f - NewText.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}
	}
}
