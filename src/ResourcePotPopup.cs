/*
 * The "+amount" popup that rises from a collected reward: StartAnimation writes the amount,
 * then the popup floats up and fades out with LeanTween and destroys itself. PotImage shows the
 * reward's icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcePotPopup : MonoBehaviour
{
	public Image PotImage;
	public Text AmountText;

	public float RiseDistance = 80f;
	public float RiseTime = 1.2f;

	private string _resourceName = string.Empty;

	void Awake()
	{
		FindParts();
	}

	private void FindParts()
	{
		if (PotImage == null)
		{
			Transform image = transform.Find("PotImage");
			PotImage = image != null ? image.GetComponent<Image>() : GetComponentInChildren<Image>();
		}
		if (AmountText == null)
		{
			Transform text = transform.Find("Text");
			AmountText = text != null ? text.GetComponent<Text>() : GetComponentInChildren<Text>();
		}
	}

	public void StartAnimation(string resourceName, int amount)
	{
		FindParts();
		_resourceName = resourceName;
		if (AmountText != null)
		{
			AmountText.text = "+" + amount.ToString();
		}

		CanvasGroup group = GetComponent<CanvasGroup>();
		if (group == null)
		{
			group = gameObject.AddComponent<CanvasGroup>();
		}
		group.alpha = 1f;

		Vector3 start = transform.localPosition;
		Vector3 end = start + new Vector3(0f, RiseDistance, 0f);
		LeanTween.value(gameObject, 0f, 1f, RiseTime)
			.setEase(LeanTweenType.easeOutCubic)
			.setOnUpdate((float val) =>
			{
				transform.localPosition = Vector3.Lerp(start, end, val);
				group.alpha = val < 0.5f ? 1f : 1f - (val - 0.5f) * 2f;
			})
			.setOnComplete(() => Destroy(gameObject));
	}
}
