/*
 * Shows a hint popup (an AutosizedPopup) while the pointer is over its object. The popup is made
 * from a prefab on first need (SetPopupPrefab, under SetParentForPopup's parent or the parent
 * ParentForPopupCascade levels up) or handed in ready (SetPopup); its text is a Localer id
 * (SetTextId) or a plain string (SetText). SetActive switches the trigger without disabling it;
 * a disabled or inactive trigger shows nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public UnityEngine.Object PopupPrefab;
	public GameObject Popup;
	public string TextId = string.Empty;
	public int ParentForPopupCascade = 1;
	public string CanvasLayer = string.Empty;
	public int CanvasSortingOrder = 0;

	/// <summary>
	/// While set, the popup keeps its place instead of following the trigger.
	/// </summary>
	public bool DontUpdatepos = false;

	protected Transform _parentForPopup;
	protected bool _isOver = false;
	protected bool _active = true;

	private string _text = null;

	public void SetPopupPrefab(UnityEngine.Object prefab)
	{
		PopupPrefab = prefab;
	}

	public void SetParentForPopup(Transform parent)
	{
		_parentForPopup = parent;
		if (Popup != null)
		{
			Popup.transform.SetParent(parent, false);
		}
	}

	public void SetPopup(GameObject popup)
	{
		Popup = popup;
		RefillText();
	}

	public void SetTextId(string textId)
	{
		TextId = textId;
		_text = null;
		RefillText();
	}

	public void SetText(string text)
	{
		_text = text;
		RefillText();
	}

	public void SetActive(bool active)
	{
		_active = active;
		if (!active && Popup != null)
		{
			AutosizedPopup script = Popup.GetComponent<AutosizedPopup>();
			if (script != null)
			{
				script.HidePopupForce();
			}
			_isOver = false;
		}
	}

	/// <summary>
	/// The popup's script, making the popup first when needed.
	/// </summary>
	public AutosizedPopup GetPopupScript()
	{
		CheckPopup();
		return Popup != null ? Popup.GetComponent<AutosizedPopup>() : null;
	}

	protected void CheckPopup()
	{
		if (Popup != null || PopupPrefab == null)
		{
			return;
		}

		Popup = Instantiate(PopupPrefab) as GameObject;
		if (Popup == null)
		{
			return;
		}
		if (_parentForPopup != null)
		{
			Popup.transform.SetParent(_parentForPopup, false);
		}
		else
		{
			Transform parent = transform;
			for (int i = 0; i < ParentForPopupCascade && parent.parent != null; ++i)
			{
				parent = parent.parent;
			}
			Popup.transform.SetParent(parent, false);
		}

		if (CanvasLayer != string.Empty)
		{
			Canvas canvas = Popup.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingLayerName = CanvasLayer;
			canvas.sortingOrder = CanvasSortingOrder;
		}
		Popup.transform.SetAsLastSibling();

		AutosizedPopup script = Popup.GetComponent<AutosizedPopup>();
		if (script != null)
		{
			script.HidePopupForce();
		}
		RefillText();
	}

	private void RefillText()
	{
		if (Popup == null)
		{
			return;
		}
		AutosizedPopup script = Popup.GetComponent<AutosizedPopup>();
		if (script == null)
		{
			return;
		}
		if (_text != null)
		{
			script.SetText(_text);
		}
		else if (!string.IsNullOrEmpty(TextId))
		{
			script.SetText(Localer.GetText(TextId));
		}
	}

	protected virtual void ShowPopup()
	{
		_isOver = true;
		CheckPopup();
		if (Popup == null)
		{
			return;
		}
		AutosizedPopup script = Popup.GetComponent<AutosizedPopup>();
		if (script == null)
		{
			return;
		}
		if (!DontUpdatepos)
		{
			Vector3 local = Popup.transform.parent != null
				? Popup.transform.parent.InverseTransformPoint(transform.position)
				: transform.position;
			RectTransform rt = GetComponent<RectTransform>();
			script.PlaceNear(local, rt != null ? rt.sizeDelta : Vector2.zero);
		}
		script.ShowPopup();
	}

	public virtual void HidePopup()
	{
		_isOver = false;
		if (Popup == null)
		{
			return;
		}
		AutosizedPopup script = Popup.GetComponent<AutosizedPopup>();
		if (script != null)
		{
			script.HidePopup();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!enabled || !_active)
		{
			return;
		}
		ShowPopup();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (!_isOver)
		{
			return;
		}
		HidePopup();
	}

	void OnDisable()
	{
		if (_isOver)
		{
			HidePopup();
		}
	}
}
