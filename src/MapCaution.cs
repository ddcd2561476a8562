/*
 * Drives a hoverable warning marker that asks for a popup. Show places and activates the marker
 * and enables its collider, which Awake disabled. Once the pointer has rested on the marker for a
 * total of 0.2 seconds, not counting time over UI elements, ShowPopup raises the caution-popup
 * event with the marker's position relative to the main camera. ToNormal closes the popup again.
 * _popupVisible keeps each popup from being requested twice.
 */
using UnityEngine;

public class MapCaution : MonoBehaviour 
{
	private const float CHANGE_SPEED = 0.25f;
	
	public PolygonCollider2D PolygonCollider;
	
	private bool _isOver;
	private bool _isOverGameObject;
	
	protected MouseState _mouseState;

	private bool _popupVisible = false;
	private float _overTimer = 0f;
	
	#region Unity Events

	private void Awake()
	{
		PolygonCollider.enabled = false;
	}

	private void Start()
	{
		_popupVisible = false;
		_overTimer = 0f;
	}
	#endregion
	
	public void Show(Vector2 pos)
	{
		
		gameObject.SetActive(true);
		
		PolygonCollider.enabled = true;
		
		_isOverGameObject = false;
		_isOver = false;
		
		// Keeps the existing z, so the marker's draw depth does not change.
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}
	
	public void Hide()
	{
		
		gameObject.SetActive(false);
		
		PolygonCollider.enabled = false;
	}
	
	protected virtual void ToOver()
	{

		_mouseState = MouseState.Over;
		
		// The state is recorded before the window and UI checks, and this version has no visuals
		// to change.
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || _isOverGameObject)
		{
			
			return;
		}
	}
	
	protected virtual void ToNormal()
	{
		
		_mouseState = MouseState.Normal;
		
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow())
		{
			
			return;
		}
		// An open window leaves the popup up, because of the early return above.
		ClosePopup();
	}

	private void ShowPopup()
	{
		// Return if popup is already visible
		if (_popupVisible) {
			return;
		}

		Vector3 pos = transform.localPosition;
		
		EventData ed = new EventData ("OnCautionPopupEvent");
		
		// The offsets are the marker's local x and y minus the main camera's world position, sent
		// as "x" and "y" in the event data.
		ed.Data ["x"] = pos.x - Camera.main.transform.position.x;
		ed.Data ["y"] = pos.y - Camera.main.transform.position.y;
		
		Singleton<GameManager>.Instance.EventManager.CallOnShowCautionPopupEvent(ed);

		_popupVisible = true;
	}

	public void ClosePopup()
	{
		EventData ed = new EventData("OnHideObstaclePopupEvent");
		
		Singleton<GameManager>.Instance.EventManager.CallOnHideCautionPopupEvent(ed);

		_popupVisible = false;
		// Resetting here means the next popup needs a fresh 0.2 seconds of hover.
		_overTimer = 0f;
	}
	
	protected virtual void ToNormalForce()
	{
		_mouseState = MouseState.Normal;
	}
	
	protected virtual void ToDown()
	{
		_mouseState = MouseState.Down;
	}
	
	private void OnMouseEnter()
	{
		
		_isOver = true;

		if (_mouseState == MouseState.Normal)
		{
			ToOver();
		}
	}
	
	private void OnMouseExit()
	{
		
		_isOver = false;

		if (_mouseState == MouseState.Over)
		{
			ToNormal();
		}
		else
		if (_mouseState == MouseState.Down)
		{
			ToNormal();
		}
	}

	public bool IsMouseOver()
	{
		return ((_mouseState == MouseState.Over) || (_mouseState == MouseState.Down));
	}

	private void Update()
	{
		// The timer only advances while hovering, with no popup shown and the pointer not over UI;
		// it pauses rather than resets when UI covers the marker.
		if (_isOver && !_popupVisible && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
			_overTimer += Time.deltaTime;
			if (_overTimer >= 0.2f) {
				ShowPopup();
				_overTimer = 0f;
			}
		}
	}
}
