/*
 * Reveals a given number of stars, each dropping in from above while it shrinks from ten times its
 * size and fades in, then bursting with an effect, a pulse and a sound. PlayStars copies the star
 * thresholds, fills the popup labels, and schedules the stars one after another. Stars are hidden
 * in Start, so only the first starsCount ever appear.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarsController : MonoBehaviour
{
	private const float STAR_ANIM_ALL_TIME = 0.35f;
	private const float STAR_ANIM_EXTRA_DELAY = 0.3f;
	private const float STAR_ANIM_SCALE_PART = 1.0f;
	private const float STAR_ANIM_OPACITY_PART = 0.3f;

	public List<GameObject> Stars;
	public List<GameObject> StarsPopups;
	private List<int> _pointsForStars;
	private List<GameObject> _targetScorePopups;
	public GameObject EffectPrefab;

	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < BaseMatchBoardController.MAX_STARS; i++)
		{
			Stars[i].SetActive(false);
		}
	}

	public void PlayStars(int starsCount)
	{
		_pointsForStars = new List<int>();
		for (int i = 0; i < BaseMatchBoardController.MAX_STARS; i++)
		{
			_pointsForStars.Add(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i]);
		}

		_targetScorePopups = new List<GameObject>();
		// The bubbles are siblings named PlayWindowBubble_1 to PlayWindowBubble_3 under this
		// object's parent.
		for (int i = 1; i < 4; i++)
		{
			_targetScorePopups.Add(transform.parent.Find("PlayWindowBubble_" + i).gameObject);
		}

		UpdateStarsPopups(starsCount);

		float delay = 0.5f; // start delay
		// Star i starts at 0.5 + 0.65 × i seconds, so three stars start at 0.5, 1.15 and 1.8 s; ii
		// copies i so that each closure keeps its own index.
		for (int i = 0; i < starsCount; i++)
		{
			int ii = i;
			LeanTween.delayedCall(delay, () =>
			{
				PlayStar(ii);
			});
			delay += STAR_ANIM_ALL_TIME + STAR_ANIM_EXTRA_DELAY;
		}
	}

	private void PlayStar(int starNumber)
	{
		var star = Stars[starNumber];
		if (star == null)
			return;

		star.SetActive(true);
		var starGroup = star.GetComponent<CanvasGroup>();

		starGroup.alpha = 0;

		float animTime = 0.105f;
		Helpers.FadeInCanvasGroup(star, starGroup, animTime, true);

		var scale = star.transform.localScale;
		// Scale returns to its original value over STAR_ANIM_ALL_TIME while the position moves
		// back from 1200 units up, shifted 800 left for star 0 and 800 right for star 2, so the
		// side stars come in diagonally.
		star.transform.localScale = new Vector3(scale.x * 10f, scale.y * 10f, 1);

		float totalAnim = STAR_ANIM_ALL_TIME;
		LeanTween.scale(star, scale, totalAnim)
			 .setOnComplete(() =>
			 {
				 CreateEffect(starNumber);
			 });

		Vector3 startPosition = star.transform.localPosition;

		Vector3 summandPosition = startPosition;
		summandPosition.y += 1200;

		if (starNumber == 0)
			summandPosition.x -= 800;
		else if (starNumber == 2)
			summandPosition.x += 800;

		star.transform.localPosition = summandPosition;

		LeanTween.moveLocal(star, startPosition, totalAnim);
	}

	private void UpdateStarsPopups(int starsCount)
	{
		int i = 0;
		for (i = 0; i < starsCount; i++)
		{
			StarsPopups[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i].ToString() + " " + Localer.GetText("pts"));
		}
		for (int j = i; j < BaseMatchBoardController.MAX_STARS; j++)
		{
			StarsPopups[j].GetComponent<PopupTrigger>().SetText(_pointsForStars[j].ToString() + " " + Localer.GetText("pts"));
		}

		// All bubbles are hidden in both cases; only when every star is earned are the first three
		// star popup triggers enabled as well.
		if (starsCount >= BaseMatchBoardController.MAX_STARS)
		{
			for (int i1 = 0; i1 < _targetScorePopups.Count; i1++)
			{
				_targetScorePopups[i1].SetActive(false);
				StarsPopups[i1].GetComponent<PopupTrigger>().enabled = true;
			}
		}
		else
		{
			for (int i1 = 0; i1 < _targetScorePopups.Count; i1++)
			{
				_targetScorePopups[i1].SetActive(false);
			}
		}
	}

	void CreateEffect(int starNumber)
	{
		GameObject star = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		star.transform.SetParent(Stars[starNumber].transform);
		star.transform.localScale = new Vector3(3, 3, 1);
		star.transform.localPosition = new Vector3(0, 0, 0);
		Destroy(star, 4f);

		// The star pulses to 1.2 over 0.1 s per leg, ping-ponging twice, and then plays "star1" to
		// "star3" by one-based index.
		LeanTween.scale(Stars[starNumber], new Vector3(1.2f, 1.2f, 1f), .1f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);

		MusicManager.playSound("star" + (starNumber + 1));
	}
}
