/*
 * The reward card shown over the blacksmith and the slot machines: the card's contents come from
 * its AfterQuestWindowInnerData (Set...Type chooses the caption, ShowAfterQuestPopup fills the
 * reward). It pops in with LeanTween, a click on it (or its ButtonOk) closes it, and onHide tells
 * the owner it closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AfterQuestPopup : MonoBehaviour
{
	public const float POP_TIME = 0.3f;

	/// <summary>
	/// Raised when the popup has closed.
	/// </summary>
	public event System.Action onHide;

	private AfterQuestWindowInnerData _innerData;
	private bool _showing = false;
	private bool _canClose = false;

	void Awake()
	{
		FindParts();
	}

	private void FindParts()
	{
		if (_innerData != null)
		{
			return;
		}
		_innerData = GetComponentInChildren<AfterQuestWindowInnerData>();
		if (_innerData == null)
		{
			Transform inner = transform.Find("AfterQuestWindowInnerData");
			if (inner != null)
			{
				_innerData = inner.GetComponent<AfterQuestWindowInnerData>();
			}
		}

		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.onClick.AddListener(OnPopupClick);
		}
		Transform ok = transform.Find("ButtonOk");
		if (ok != null && ok.GetComponent<Button>() != null)
		{
			ok.GetComponent<Button>().onClick.AddListener(OnPopupClick);
		}
	}

	public void SetBlacksmithType()
	{
		FindParts();
		_innerData.SetBlacksmithType();
	}

	public void SetSlotMachineType()
	{
		FindParts();
		_innerData.SetSlotMachineType();
	}

	public void ShowAfterQuestPopup(GameData.CraftItemType craftedType)
	{
		FindParts();
		_innerData.Init(craftedType);
		ShowPopup();
	}

	public void ShowAfterQuestPopup(GameData.RewardType reward, string rewardInfo)
	{
		FindParts();
		_innerData.InitBase(reward, rewardInfo);
		ShowPopup();
	}

	private void ShowPopup()
	{
		_showing = true;
		_canClose = false;
		gameObject.SetActive(true);
		MusicManager.playSound("rewarding_chime_2");
		LeanTween.cancel(gameObject);
		transform.localScale = Vector3.zero;
		LeanTween.value(gameObject, 0f, 1f, POP_TIME)
			.setEase(LeanTweenType.easeOutBack)
			.setOnUpdate((float val) => transform.localScale = new Vector3(val, val, 1f))
			.setOnComplete(() => _canClose = true);
	}

	public void OnPopupClick()
	{
		if (_showing && _canClose)
		{
			HidePopup();
		}
	}

	void Update()
	{
		if (_showing && _canClose && Input.GetMouseButtonUp(0))
		{
			HidePopup();
		}
	}

	public void HidePopup()
	{
		if (!_showing)
		{
			return;
		}
		_showing = false;
		_canClose = false;
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 1f, 0f, POP_TIME)
			.setEase(LeanTweenType.easeInBack)
			.setOnUpdate((float val) => transform.localScale = new Vector3(val, val, 1f))
			.setOnComplete(() =>
			{
				gameObject.SetActive(false);
				if (onHide != null)
				{
					onHide();
				}
			});
	}

	public void HidePopupForce()
	{
		_showing = false;
		_canClose = false;
		LeanTween.cancel(gameObject);
		transform.localScale = Vector3.one;
		gameObject.SetActive(false);
	}
}
