/*
 * Base of every form (window) that GameFlow creates from UIConsts: its FORM_ID, whether it was made
 * on demand (Dynamic) or with its scene, the slide-in Show and slide-out Hide with LeanTween between
 * UIConsts.START_POSITION and STOP_POSITION, the hide event that tells GameFlow the window closed,
 * closing on a click outside (or a pointer leaving) its background, and the optional rescale to
 * the screen. Subclasses override OpenForm (fill from the event data), ReInit (texts), Reset, and
 * the Show/Hide hooks.
 */
using UnityEngine;

public class BaseUIController : MonoBehaviour
{
	/// <summary>
	/// The id GameFlow made this form for; NONE for a form made by other code.
	/// </summary>
	public UIConsts.FORM_ID FormID = UIConsts.FORM_ID.NONE;

	/// <summary>
	/// True when GameFlow made the form on demand for an open request; a form made with its scene
	/// (false) hides itself after its setup and waits to be opened.
	/// </summary>
	public bool Dynamic = false;

	/// <summary>
	/// When set, TryRescale fits the design resolution into the screen.
	/// </summary>
	public bool NeedRescale = false;

	/// <summary>
	/// True while the form is shown and takes input; cleared by Hide.
	/// </summary>
	public bool Active = false;

	/// <summary>
	/// Hide the form when the pointer is released outside its background (FonGameObject).
	/// </summary>
	public bool ClickOutside = true;

	/// <summary>
	/// Hide the form when the pointer leaves its background after having been over it.
	/// </summary>
	public bool MouseOutside = false;

	/// <summary>
	/// The background whose rectangle counts as "inside" for ClickOutside and MouseOutside; the form
	/// itself when not set.
	/// </summary>
	public GameObject FonGameObject;

	/// <summary>
	/// The pointer was over the background at the last UpdateInput.
	/// </summary>
	protected bool _isOver = false;

	/// <summary>
	/// A hide slide is running.
	/// </summary>
	protected bool _isHiding = false;

	/// <summary>
	/// Extra margin, in the background's local units, added on each side of its rectangle for the
	/// inside test.
	/// </summary>
	protected float _dWidth = 0f;
	protected float _dHeight = 0f;

	private int _lastInputFrame = -10;

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Called by GameFlow with the open request's data before Show; false keeps the form closed.
	/// </summary>
	public virtual bool OpenForm(EventData e)
	{
		return true;
	}

	/// <summary>
	/// Slides the form down from the start position into place.
	/// </summary>
	public virtual void Show()
	{
		// A hide still sliding would deactivate the form at its end.
		LeanTween.cancel(gameObject);
		_isHiding = false;
		RectTransform rt = GetComponent<RectTransform>();
		if (rt != null)
		{
			rt.anchoredPosition3D = UIConsts.START_POSITION;
		}
		MusicManager.playSound("menu_slide_out");
		LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME)
			.setEase(UIConsts.SHOW_EASE)
			.setDelay(UIConsts.SHOW_DELAY_TIME)
			.setOnUpdate((Vector3 val) =>
			{
				if (rt != null)
				{
					rt.anchoredPosition3D = val;
				}
			})
			.setOnComplete(() =>
			{
				Active = true;
				OnShowed();
			});
	}

	/// <summary>
	/// Announces the close (OnHideWindowEvent with this FormID), slides the form up out of view and
	/// deactivates it.
	/// </summary>
	public virtual void Hide()
	{
		Active = false;

		EventData evt = new EventData("OnHideWindowEvent");
		evt.Data["form"] = FormID;
		if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.EventManager != null)
		{
			Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent(evt);
		}

		if (!gameObject.activeInHierarchy || _isHiding)
		{
			return;
		}

		// A show still sliding would mark the form active at its end.
		LeanTween.cancel(gameObject);
		_isHiding = true;
		MusicManager.playSound("menu_slide_in");
		RectTransform rt = GetComponent<RectTransform>();
		LeanTween.value(gameObject, UIConsts.STOP_POSITION, UIConsts.START_POSITION, UIConsts.HIDE_TWEEN_TIME)
			.setEase(UIConsts.HIDE_EASE)
			.setDelay(UIConsts.HIDE_DELAY_TIME)
			.setOnUpdate((Vector3 val) =>
			{
				if (rt != null)
				{
					rt.anchoredPosition3D = val;
				}
			})
			.setOnComplete(() =>
			{
				_isHiding = false;
				gameObject.SetActive(false);
				OnHided();
			});
	}

	/// <summary>
	/// Refills the texts; subclasses call it first.
	/// </summary>
	public virtual void ReInit()
	{
		TryRescale();
	}

	/// <summary>
	/// Returns the form to its first state (first page, scroll at the top).
	/// </summary>
	public virtual void Reset()
	{
	}

	protected virtual void OnShowed()
	{
	}

	protected virtual void OnHided()
	{
	}

	/// <summary>
	/// The form becomes usable again after another window over it closed.
	/// </summary>
	protected virtual void OnActivate()
	{
	}

	/// <summary>
	/// Another window opened over the form.
	/// </summary>
	protected virtual void OnDeactivate()
	{
	}

	/// <summary>
	/// GameFlow: a window opened over this form (false) or the last one closed (true).
	/// </summary>
	public void SetFormActive(bool on)
	{
		if (on)
		{
			OnActivate();
		}
		else
		{
			OnDeactivate();
		}
	}

	/// <summary>
	/// Scales the form down when the screen is narrower than the design resolution's aspect.
	/// </summary>
	public void TryRescale()
	{
		if (!NeedRescale || Screen.width <= 0 || Screen.height <= 0)
		{
			return;
		}

		float designAspect = UIConsts.DESIGN_RESOLUTION.x / UIConsts.DESIGN_RESOLUTION.y;
		float screenAspect = (float)Screen.width / (float)Screen.height;
		float scale = Mathf.Min(1f, screenAspect / designAspect);
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	/// <summary>
	/// UpdateInput acts only while this holds: a form once its show slide ended (Active).
	/// </summary>
	protected virtual bool TakesInput
	{
		get { return Active; }
	}

	/// <summary>
	/// Called from a subclass's Update: tracks whether the pointer is over the background and hides
	/// the form on a release outside it (ClickOutside) or when the pointer leaves it (MouseOutside).
	/// </summary>
	protected void UpdateInput()
	{
		if (!TakesInput || _isHiding)
		{
			return;
		}

		// The first check after the form (re)appeared only notes where the pointer is, so the
		// release of the click that opened it does not close it again.
		int frame = Time.frameCount;
		bool fresh = frame - _lastInputFrame > 1;
		_lastInputFrame = frame;

		bool wasOver = _isOver;
		_isOver = IsPointerOver();
		if (fresh)
		{
			return;
		}

		if (ClickOutside && !_isOver && Input.GetMouseButtonUp(0))
		{
			Hide();
			return;
		}

		if (MouseOutside && wasOver && !_isOver)
		{
			Hide();
		}
	}

	/// <summary>
	/// The pointer was over the form's background at its last input check.
	/// </summary>
	public bool IsOver()
	{
		return _isOver;
	}

	/// <summary>
	/// The pointer lies in the background's rectangle, widened by _dWidth and _dHeight.
	/// </summary>
	protected bool IsPointerOver()
	{
		GameObject fon = FonGameObject != null ? FonGameObject : gameObject;
		RectTransform rt = fon.GetComponent<RectTransform>();
		if (rt == null)
		{
			return false;
		}

		Camera cam = null;
		Canvas canvas = GetComponentInParent<Canvas>();
		if (canvas != null)
		{
			cam = canvas.worldCamera;
		}

		Vector2 local;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, Input.mousePosition, cam, out local))
		{
			return false;
		}

		Rect r = rt.rect;
		return local.x >= r.xMin - _dWidth && local.x <= r.xMax + _dWidth
			&& local.y >= r.yMin - _dHeight && local.y <= r.yMax + _dHeight;
	}
}
