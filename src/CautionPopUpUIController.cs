/*
 * Shows a caution popup at a board spot sent by show events, and hides it on hide events. Awake
 * subscribes the two handlers and OnDestroy removes them. The show handler raises y by 0.45,
 * stores that spot and calls Show, which marks the popup as showing and plays its popup animation.
 * While it is showing, Update pins the world position to the stored spot every frame, overriding
 * any other movement. Hide clears the flag and parks the popup at the start position.
 */
using UnityEngine;
using UnityEngine.UI;

public class CautionPopUpUIController : BasePopUpController
{
	/// <summary>
	/// True between Show and Hide; it gates the per-frame position pinning in UpdatePosition.
	/// </summary>
	bool _showing = false;
	/// <summary>
	/// World-space spot the popup is held at while showing, set only by the show event handler.
	/// </summary>
	Vector3 _startPos;
	AutosizedPopup Popup;

	// Use this for initialization
    void Start()
    {
        FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "CautionPopUpFon");
        // Clicks outside the popup do not close it, and both size margins are zeroed before ReInit
        // applies the base setup.
        ClickOutside = false;
        _dWidth = 0f;
        _dHeight = 0f;
        ReInit();
        // Needs a child named CautionPopUpFon holding an AutosizedPopup; Show and Hide call into
        // it, so Start must have run first.
        Popup = transform.Find ("CautionPopUpFon").GetComponent<AutosizedPopup> ();
        _showing = false;
    }

    void Update()
    {
        UpdatePosition();
        UpdateInput();
    }

    protected void UpdatePosition()
    {
        if (_showing) {
            // Show set the anchored position from the same numbers, but this world-position write
            // is what places the popup each frame.
            transform.position = _startPos;
        }
    }

    public override void Show(Vector3 pos)
    {
        _showing = true;
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
        Popup.ShowPopup ();
    }
    public override void Hide()
    {
        _showing = false;
        Popup.HidePopup ();
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    private void OnShowCautionPopupEvent(EventData e)
    {
        // Event data must hold boxed floats under x and y, or the unboxing throws; x 2 and y 1
        // give (2, 1.45).
        Vector2 tmp = new Vector2((float)e.Data["x"], (float)e.Data["y"]+0.45f);
		Vector3 realpos = new Vector3((float)e.Data["x"],(float)e.Data["y"]+0.45f,0);
		_startPos = realpos;
        Show(tmp);
    }

    private void OnHideCautionPopupEvent(EventData e)
    {
        Hide();
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    void Awake()
    {
        // Subscribing in Awake rather than Start lets events sent before the first frame still
        // reach the handlers.
        EventManager.OnShowCautionPopupEvent += new EventController.MethodContainer(OnShowCautionPopupEvent);
        EventManager.OnHideCautionPopupEvent += new EventController.MethodContainer(OnHideCautionPopupEvent);
    }

    void OnDestroy()
    {
        // A fresh delegate for the same method removes the one added in Awake, since delegates
        // compare by target and method.
        EventManager.OnShowCautionPopupEvent -= new EventController.MethodContainer(OnShowCautionPopupEvent);
        EventManager.OnHideCautionPopupEvent -= new EventController.MethodContainer(OnHideCautionPopupEvent);
    }

    private Vector3 LocalToFixed(Vector3 pos)
    {
        // Moves the origin to the centre of the design resolution with y pointing up; an x of half
        // the design width becomes 0.
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2f - pos.x) * (-1f);
        pos.y = UIConsts.DESIGN_RESOLUTION.y / 2f - pos.y ;
        return pos;
    }

	public Vector3 ConvertPositionFromGameToScreenSpace(Vector3 localPos)
	{
		// Converts game units to pixels (times 100) and subtracts the camera offset. It then
		// shifts x by half the design width and takes y's distance from half the design height.
		Vector3 viewpoint = localPos * 100f;
		Vector2 boardOffset = Camera.main.transform.position * 100f;

		viewpoint.x -= boardOffset.x;
		viewpoint.y -= boardOffset.y;

		viewpoint.x += UIConsts.DESIGN_RESOLUTION.x/2;
		viewpoint.y = Mathf.Abs (-(UIConsts.DESIGN_RESOLUTION.y / 2) + viewpoint.y);

		return viewpoint;
	}
}
