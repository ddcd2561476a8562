/*
 * The splash screen of the splash scene: shows the logo ("art/Splash/logo"), fades it in and
 * out with LeanTween for SHOW_TIME seconds, then goes on to the main menu. A click skips the wait.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashWindowUIController : BaseUIController
{
	public const float SHOW_TIME = 2.0f;
	public const float FADE_TIME = 0.4f;

	private bool _done = false;
	private float _shownAt;

	protected override void Awake()
	{
		base.Awake();
		ClickOutside = false;
	}

	void Start()
	{
		_shownAt = Time.time;
		Image logo = transform.Find("Logo").GetComponent<Image>();
		logo.sprite = Resources.Load<Sprite>("art/Splash/logo");

		CanvasGroup group = GetComponent<CanvasGroup>();
		if (group == null)
		{
			group = gameObject.AddComponent<CanvasGroup>();
		}
		group.alpha = 0f;
		LeanTween.value(gameObject, 0f, 1f, FADE_TIME).setOnUpdate((float val) => group.alpha = val);
		Invoke("GoOn", SHOW_TIME);
	}

	void Update()
	{
		if (!_done && Time.time - _shownAt > FADE_TIME && Input.GetMouseButtonUp(0))
		{
			CancelInvoke("GoOn");
			GoOn();
		}
	}

	public override bool OpenForm(EventData e)
	{
		return true;
	}

	public override void Show()
	{
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

	private void GoOn()
	{
		if (_done)
		{
			return;
		}
		_done = true;
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
	}
}
