/*
 * The speech bubble of a dialogue character: InitBubble hides it, ShowText (a coroutine the
 * character runs) pops it in and types the text out a few letters a frame, HideBubble pops it out,
 * HideBubbleForce hides it at once. Flip mirrors its text, so that the text of a bubble that a
 * mirrored character (Character.Flip) mirrors with itself reads the right way.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogBubble : MonoBehaviour
{
	public const float POP_TIME = 0.2f;

	/// <summary>
	/// Letters typed per second.
	/// </summary>
	public float LettersPerSecond = 60f;

	private bool _showing = false;
	private int _textVersion = 0;

	public bool IsShowing()
	{
		return _showing;
	}

	private Text BubbleText()
	{
		Transform child = transform.Find("Text");
		Text t = child != null ? child.GetComponent<Text>() : null;
		if (t == null)
		{
			t = GetComponentInChildren<Text>();
		}
		return t;
	}

	public void InitBubble()
	{
		HideBubbleForce();
	}

	public void Flip()
	{
		Text t = BubbleText();
		if (t != null)
		{
			Vector3 textScale = t.transform.localScale;
			textScale.x = -textScale.x;
			t.transform.localScale = textScale;
		}
	}

	public IEnumerator ShowText(string text)
	{
		int version = ++_textVersion;
		_showing = true;
		gameObject.SetActive(true);

		Text t = BubbleText();
		if (t != null)
		{
			t.text = string.Empty;
		}

		LeanTween.cancel(gameObject);
		transform.localScale = new Vector3(0f, 0f, 1f);
		LeanTween.value(gameObject, 0f, 1f, POP_TIME)
			.setEase(LeanTweenType.easeOutBack)
			.setOnUpdate((float val) => transform.localScale = new Vector3(val, val, 1f));
		yield return new WaitForSeconds(POP_TIME);

		if (t == null)
		{
			yield break;
		}

		float shown = 0f;
		while (version == _textVersion && _showing && (int)shown < text.Length)
		{
			shown += LettersPerSecond * Mathf.Max(Time.deltaTime, 1f / 60f);
			t.text = text.Substring(0, Mathf.Min(text.Length, (int)shown));
			yield return null;
		}
		if (version == _textVersion && _showing)
		{
			t.text = text;
		}
	}

	public void HideBubble()
	{
		if (!_showing)
		{
			return;
		}
		_showing = false;
		_textVersion++;
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 1f, 0f, POP_TIME)
			.setEase(LeanTweenType.easeInBack)
			.setOnUpdate((float val) => transform.localScale = new Vector3(val, val, 1f))
			.setOnComplete(() => gameObject.SetActive(false));
	}

	public void HideBubbleForce()
	{
		_showing = false;
		_textVersion++;
		LeanTween.cancel(gameObject);
		Text t = BubbleText();
		if (t != null)
		{
			t.text = string.Empty;
		}
		transform.localScale = new Vector3(1f, 1f, 1f);
		gameObject.SetActive(false);
	}
}
