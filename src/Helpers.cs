/*
 * Small display helpers: fading a CanvasGroup in or out (as a LeanTween on an object or as a
 * coroutine) and setting the alpha of sprites and UI graphics.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Helpers
{
	/// <summary>
	/// Tweens the group's alpha from its current value to 1 over time seconds, as a tween of obj
	/// (so LeanTween.cancel(obj) stops it). With switchActive the object is activated first.
	/// </summary>
	public static void FadeInCanvasGroup(GameObject obj, CanvasGroup group, float time, bool switchActive = false)
	{
		if (group == null)
		{
			return;
		}
		if (switchActive && obj != null && !obj.activeSelf)
		{
			obj.SetActive(true);
		}
		LeanTween.value(obj, group.alpha, 1f, time).setOnUpdate((float val) =>
		{
			group.alpha = val;
		});
	}

	/// <summary>
	/// Tweens the group's alpha from its current value to 0 over time seconds, as a tween of obj.
	/// With switchActive the object is deactivated when the fade ends.
	/// </summary>
	public static void FadeOutCanvasGroup(GameObject obj, CanvasGroup group, float time, bool switchActive = false)
	{
		if (group == null)
		{
			return;
		}
		LeanTween.value(obj, group.alpha, 0f, time).setOnUpdate((float val) =>
		{
			group.alpha = val;
		}).setOnComplete(() =>
		{
			if (switchActive && obj != null)
			{
				obj.SetActive(false);
			}
		});
	}

	/// <summary>
	/// Coroutine: raises the group's alpha to 1 over time seconds of game time.
	/// </summary>
	public static IEnumerator FadeInCanvasGroup(CanvasGroup group, float time)
	{
		return FadeCanvasGroup(group, 1f, time);
	}

	/// <summary>
	/// Coroutine: lowers the group's alpha to 0 over time seconds of game time.
	/// </summary>
	public static IEnumerator FadeOutCanvasGroup(CanvasGroup group, float time)
	{
		return FadeCanvasGroup(group, 0f, time);
	}

	private static IEnumerator FadeCanvasGroup(CanvasGroup group, float target, float time)
	{
		if (group == null)
		{
			yield break;
		}

		float start = group.alpha;
		float elapsed = 0f;
		while (elapsed < time)
		{
			elapsed += Time.deltaTime;
			group.alpha = Mathf.Lerp(start, target, Mathf.Clamp01(elapsed / time));
			yield return null;
		}
		group.alpha = target;
	}

	/// <summary>
	/// Sets the alpha of every sprite, image and text on the object and its children, keeping
	/// their colours.
	/// </summary>
	public static void SetAlpha(GameObject obj, float alpha)
	{
		if (obj == null)
		{
			return;
		}

		foreach (SpriteRenderer sprite in obj.GetComponentsInChildren<SpriteRenderer>(true))
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
		foreach (Image image in obj.GetComponentsInChildren<Image>(true))
		{
			SetImageAlpha(image, alpha);
		}
		foreach (Text text in obj.GetComponentsInChildren<Text>(true))
		{
			Color color = text.color;
			color.a = alpha;
			text.color = color;
		}
	}

	/// <summary>
	/// Sets the image's alpha, keeping its colour.
	/// </summary>
	public static void SetImageAlpha(Image image, float alpha)
	{
		if (image == null)
		{
			return;
		}
		Color color = image.color;
		color.a = alpha;
		image.color = color;
	}
}
