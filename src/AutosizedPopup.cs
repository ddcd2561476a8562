/*
 * A hint bubble whose background fits its text. It sits beside the object that shows it, on the
 * side DirectionX/DirectionY say (1 right or up, -1 left or down) with an extra offset, fades in
 * with ShowPopup and out with HidePopup (LeanTween on its CanvasGroup), or vanishes at once with
 * HidePopupForce. ScreenCoords places it in screen units instead of the parent's local units.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutosizedPopup : MonoBehaviour
{
	public float DirectionX = 1f;
	public float DirectionY = 1f;
	public float ExtraDX = 0f;
	public float ExtraDY = 0f;
	public bool ScreenCoords = false;

	/// <summary>
	/// Padding around the text, in pixels, for the background size.
	/// </summary>
	public float PaddingX = 20f;
	public float PaddingY = 16f;

	public const float FADE_TIME = 0.2f;

	private bool _showing = false;

	/// <summary>
	/// A popup starts hidden.
	/// </summary>
	void Awake()
	{
		HidePopupForce();
	}

	private CanvasGroup Group()
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		if (group == null)
		{
			group = gameObject.AddComponent<CanvasGroup>();
		}
		return group;
	}

	private Text TextComponent()
	{
		Transform child = transform.Find("Text");
		Text t = child != null ? child.GetComponent<Text>() : null;
		if (t == null)
		{
			t = GetComponentInChildren<Text>();
		}
		return t;
	}

	/// <summary>
	/// Sets the text and sizes the background to it.
	/// </summary>
	public void SetText(string text)
	{
		Text t = TextComponent();
		if (t == null)
		{
			return;
		}
		t.text = text;

		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null)
		{
			float width = t.preferredWidth + PaddingX * 2f;
			float height = t.preferredHeight + PaddingY * 2f;
			rt.sizeDelta = new Vector2(width, height);
		}
	}

	/// <summary>
	/// Places the popup beside the given local position of its anchor object.
	/// </summary>
	public void PlaceNear(Vector3 anchor, Vector2 anchorSize)
	{
		RectTransform rt = GetComponent<RectTransform>();
		Vector2 size = rt != null ? rt.sizeDelta : Vector2.zero;
		float dx = DirectionX * (anchorSize.x + size.x) / 2f + ExtraDX * (ScreenCoords ? 1f : 100f);
		float dy = DirectionY * (anchorSize.y + size.y) / 2f + ExtraDY * (ScreenCoords ? 1f : 100f);
		transform.localPosition = new Vector3(anchor.x + dx, anchor.y + dy, anchor.z);
	}

	public void ShowPopup()
	{
		_showing = true;
		gameObject.SetActive(true);
		transform.SetAsLastSibling();
		CanvasGroup group = Group();
		LeanTween.cancel(gameObject);
		float from = group.alpha;
		LeanTween.value(gameObject, from, 1f, FADE_TIME).setOnUpdate((float val) =>
		{
			group.alpha = val;
		});
	}

	public void HidePopup()
	{
		if (!_showing)
		{
			return;
		}
		_showing = false;
		CanvasGroup group = Group();
		LeanTween.cancel(gameObject);
		float from = group.alpha;
		LeanTween.value(gameObject, from, 0f, FADE_TIME).setOnUpdate((float val) =>
		{
			group.alpha = val;
		});
	}

	public void HidePopupForce()
	{
		_showing = false;
		LeanTween.cancel(gameObject);
		Group().alpha = 0f;
	}
}
