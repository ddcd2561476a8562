/*
 * Base of the small popups that GameFlow puts beside the forms of a scene (UIConsts.POP_UP_ID):
 * a form that is shown at a given spot instead of sliding in, and hidden by parking it at the
 * start position and deactivating it. Input (click outside, pointer leaving) is read while it is
 * active.
 */
using UnityEngine;

public class BasePopUpController : BaseUIController
{
	/// <summary>
	/// The id GameFlow made this popup for.
	/// </summary>
	public UIConsts.POP_UP_ID PopUpID = UIConsts.POP_UP_ID.NONE;

	/// <summary>
	/// The popup is open (for popups that follow their own show and hide events).
	/// </summary>
	protected bool _active = false;

	/// <summary>
	/// Shows the popup with its anchored position at pos.
	/// </summary>
	public virtual void Show(Vector3 pos)
	{
		gameObject.SetActive(true);
		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null)
		{
			rt.anchoredPosition3D = pos;
		}
		Active = true;
		OnShowed();
	}

	public override void Show()
	{
		Show(UIConsts.STOP_POSITION);
	}

	public override void Hide()
	{
		Active = false;
		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null)
		{
			rt.anchoredPosition3D = UIConsts.START_POSITION;
		}
		gameObject.SetActive(false);
		OnHided();
	}

	/// <summary>
	/// A board (world) position to the popup's anchored position under its canvas: through the
	/// main camera to the screen, then into the parent's rectangle with the canvas camera.
	/// </summary>
	protected Vector3 UiCorrect(Vector3 pos)
	{
		Camera main = Camera.main;
		RectTransform parent = transform.parent as RectTransform;
		if (main == null || parent == null)
		{
			return pos;
		}

		Vector3 screen = main.WorldToScreenPoint(pos);
		Canvas canvas = parent.GetComponentInParent<Canvas>();
		Camera uiCamera = canvas != null ? canvas.worldCamera : null;
		Vector2 local;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, new Vector2(screen.x, screen.y), uiCamera, out local))
		{
			return pos;
		}
		return new Vector3(local.x, local.y, 0f);
	}

	protected override bool TakesInput
	{
		get { return gameObject.activeInHierarchy; }
	}
}
