/*
 * Drives one clickable map bubble through Normal, Over and Down looks and turns a completed press
 * into a call to OnClickBubble. Bouncing bubbles show a state by cross-setting the alpha of three
 * stacked objects, while other bubbles swap the Back sprite from StateSprites (index 0 normal, 1
 * over, 2 down). Every mouse handler first asks the map main menu whether the pointer is over it,
 * and hover visuals are skipped while a window is open or the pointer is over a UI element.
 * InitBubble must run first: it hides the bubble, blocks clicks and re-enables them 0.5 seconds
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapBubble : MonoBehaviour 
{
	/// <summary>
	/// Seconds of fade for a full 0-to-1 alpha change, so the time scales with the distance left:
	/// at alpha 0.6, fading in takes (1 - 0.6) * 0.25 = 0.1 seconds.
	/// </summary>
	protected const float CHANGE_SPEED = 0.25f;
	
	#region Members

	public GameObject Back;
	public bool IsBouncing;
	
	public List<Sprite> StateSprites;
	
	public PolygonCollider2D PolygonCollider;

	public AudioClip ClickSound;

	public GameObject CommonObj;
	
	public GameObject NormalObj;
	public GameObject OverObj;
	public GameObject DownObj;
	
	/// <summary>
	/// Set while a bouncing bubble's delayed click is pending, so a second press in that
	/// 0.15-second window is ignored.
	/// </summary>
	private bool _disabled = false;
	
	public GameObject Icon;
	
	public delegate void OnClickBubbleDelegate(MapBubble bubble);
	
	public OnClickBubbleDelegate OnClickBubble;
	
	protected string _id = string.Empty;
	
	protected MouseState _mouseState;
	
	protected float _overSpeed;
	
	/// <summary>
	/// Gates presses: false from InitBubble until SetCanBeClicked runs, and toggled by Enable,
	/// Disable and their aliases.
	/// </summary>
	protected bool _canBeClicked;
	
	/// <summary>
	/// Whether the pointer was over an EventSystem UI element at the last Update; it suppresses
	/// hover and press looks so UI on top of the map wins.
	/// </summary>
	protected bool _isOverGameObject;

	protected bool _isOver = false;

	public List<Sprite> IconSprites;
	public List<string> IconNames;
	public List<Vector2> IconPositions;

	#endregion

	#region Public

	/// <summary>
	/// Resets state and forces the hidden, normal-looking, unclickable state before positioning. If
	/// the id has quest data, a new bubble takes X/Y and any other takes X2/Y2; an unknown id
	/// leaves position and scale as they were.
	/// </summary>
	public virtual void InitBubble(string id, bool isNew, bool affectFlip = true)
	{
		
		_id = id;
		ToNormalForce();
		_overSpeed = 0.2f;
		
		_canBeClicked = false;
		
		_isOverGameObject = false;
		
		HideBubbleForce();
		
		Disable();

		_isOver = false;
		
		// The delay keeps a click that arrives in the first 0.5 seconds after setup from
		// registering.
		Invoke("SetCanBeClicked", 0.5f);
		
		if (Singleton<GameManager>.Instance.GameData.XMLquestsData.ContainsKey(_id))
		{
			Vector3 pos = transform.position;
			
			if (isNew)
			{
				
				pos.x = Singleton<GameManager>.Instance.GameData.XMLquestsData[_id].X;
				pos.y = Singleton<GameManager>.Instance.GameData.XMLquestsData[_id].Y;
			}
			else
			{
				
				pos.x = Singleton<GameManager>.Instance.GameData.XMLquestsData[_id].X2;
				pos.y = Singleton<GameManager>.Instance.GameData.XMLquestsData[_id].Y2;
			}
			
			transform.position = pos;
		
			if (affectFlip)
			{
				if (Singleton<GameManager>.Instance.GameData.XMLquestsData[_id].Flip)
				{
					Vector3 scale = transform.localScale;
				
					// Negates rather than sets the x scale, so each InitBubble call with Flip set
					// toggles the mirror.
					scale.x *= -1;
				
					transform.localScale = scale;
				}
			}
		}
	}
	
	/// <summary>
	/// IconNames, IconSprites and IconPositions are parallel lists read by the same index; the
	/// first matching name wins, and no match leaves the icon unchanged.
	/// </summary>
	public void SetIconByName(string aname)
	{
		for (int i = 0; i < IconNames.Count; i++) {
			if (IconNames[i] == aname) {
				Icon.GetComponent<SpriteRenderer>().sprite = IconSprites[i];
				Icon.transform.localPosition = new Vector3(IconPositions[i].x, IconPositions[i].y, Icon.transform.localPosition.z);
				break;
			}
		}
	}
	
	public string GetId()
	{
		
		return (_id);
	}

	protected void PlayClickedAnimation()
	{
		// Cancelling first keeps a new dip from stacking on one still running on CommonObj.
		LeanTween.cancel(CommonObj);
		LeanTween.moveLocalY(CommonObj, -0.1f, 0.075f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutBounce);
	}
	
	protected virtual void ToOver()
	{
		
		// When the map main menu reports the pointer over itself, the method returns before even
		// recording the Over state.
		GameObject mapMenu =  Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
		if (mapMenu != null)
		{
			BaseUIController bm = mapMenu.GetComponent<BaseUIController>();
			if (bm != null)
			{
				if (bm.IsOver())
				{
					return;
				}
			}
		}
		
		_mouseState = MouseState.Over;
		
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || _isOverGameObject)
		{
			
			return;
		}
		
		
		if (IsBouncing)
		{
			
			LeanTween.cancel(NormalObj);
			LeanTween.cancel(OverObj);
			LeanTween.cancel(DownObj);
			
			Helpers.SetAlpha(NormalObj, 0f);
			Helpers.SetAlpha(OverObj, 1f);
			Helpers.SetAlpha(DownObj, 0f);
		}
		else
		{
			if (StateSprites.Count > 1)
			{
				// Requires at least two sprites; with fewer, the Back keeps its current sprite.
				Back.GetComponent<SpriteRenderer>().sprite = StateSprites[1];
			}
		}
	}
	
	protected virtual void ToNormal()
	{
		
		_mouseState = MouseState.Normal;
		
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow())
		{
			
			return;
		}
		
		if (IsBouncing)
		{
			
			LeanTween.cancel(NormalObj);
			LeanTween.cancel(OverObj);
			LeanTween.cancel(DownObj);			
			
			Helpers.SetAlpha(NormalObj, 1f);
			Helpers.SetAlpha(OverObj, 0f);
			Helpers.SetAlpha(DownObj, 0f);
		}
		else
		{
			if (StateSprites.Count > 0)
			{
				Back.GetComponent<SpriteRenderer>().sprite = StateSprites[0];
			}
		}
	}
	
	/// <summary>
	/// Unlike ToNormal, it ignores open windows and cancels no tweens, so it also works during
	/// setup.
	/// </summary>
	protected virtual void ToNormalForce()
	{
		_mouseState = MouseState.Normal;

		if (IsBouncing)
		{
			
			Helpers.SetAlpha(NormalObj, 1f);
			Helpers.SetAlpha(OverObj, 0f);
			Helpers.SetAlpha(DownObj, 0f);
		}
		else
		{
			if (StateSprites.Count > 0)
			{
				Back.GetComponent<SpriteRenderer>().sprite = StateSprites[0];
			}
		}
	}
	
	protected virtual void ToDown()
	{
		_mouseState = MouseState.Down;
		
		if (IsBouncing)
		{
			
			LeanTween.cancel(NormalObj);
			LeanTween.cancel(OverObj);
			LeanTween.cancel(DownObj);
			
			Helpers.SetAlpha(NormalObj, 0f);
			Helpers.SetAlpha(OverObj, 0f);
			Helpers.SetAlpha(DownObj, 1f);
		}
		else
		{
			if (StateSprites.Count > 2)
			{
				Back.GetComponent<SpriteRenderer>().sprite = StateSprites[2];
			}
		}
	}
	
	protected virtual void OnMouseDown()
	{
		
		GameObject mapMenu =  Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
		if (mapMenu != null)
		{
			BaseUIController bm = mapMenu.GetComponent<BaseUIController>();
			if (bm != null)
			{
				if (bm.IsOver())
				{
					return;
				}
			}
		}
		
		// Input.GetKey("mouse 0") limits presses to the left button being held.
		if (!Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() && 
		    !_isOverGameObject && Input.GetKey("mouse 0"))
		{
			if (!_canBeClicked)
			{
				return;
			}
			if (!_disabled)
			{
				ToDown();
			}
		}
	}
	
	protected virtual void OnMouseUp()
	{
		
		GameObject mapMenu =  Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
		if (mapMenu != null)
		{
			BaseUIController bm = mapMenu.GetComponent<BaseUIController>();
			if (bm != null)
			{
				if (bm.IsOver())
				{
					return;
				}
			}
		}
		
		// A release counts only after a press reached Down. A bubble that is not yet clickable
		// falls back to the hover look.
		if (_mouseState == MouseState.Down)
		{
			if (_canBeClicked)
			{
				
				ToNormal();
				if (ClickSound != null){
					MusicManager.playSound(ClickSound);
				}
				// Bouncing bubbles play the dip first and report the click 0.15 seconds later
				// through CallOnClickBubble, with _disabled blocking repeats until then.
				// OnClickBubble must be assigned, since it is called without a null check.
				if (IsBouncing)
				{
					if (!_disabled)
					{
						PlayClickedAnimation();
						_disabled = true;
						Invoke("CallOnClickBubble", 0.15f);
					}
				}
				else
				{
					OnClickBubble(this);
				}
			}
			else
			{
				ToOver();
			}
		}
	}
	
	private void CallOnClickBubble()
	{
		_disabled = false;
		
		OnClickBubble(this);
	}
	
	private void OnMouseEnter()
	{
		
		GameObject mapMenu =  Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
		if (mapMenu != null)
		{
			BaseUIController bm = mapMenu.GetComponent<BaseUIController>();
			if (bm != null)
			{
				if (bm.IsOver())
				{
					return;
				}
			}
		}

		_isOver = true;

		if (_mouseState == MouseState.Normal)
		{
			ToOver();
		}
	}
	
	private void OnMouseExit()
	{
		
		_isOver = false;

		// Both Over and Down end in ToNormal, which also cancels a press whose pointer left the
		// bubble before release.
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
	
	public virtual void HideBubbleForce()
	{

		// OnMouse events need an enabled collider, so hiding also stops all clicks and hovers.
		PolygonCollider.enabled = false;
		
		if (IsBouncing)
		{
			Helpers.SetAlpha(NormalObj, 0f);
			Helpers.SetAlpha(OverObj, 0f);
			Helpers.SetAlpha(DownObj, 0f);
		}
		else
		{
			Helpers.SetAlpha(Back, 0f);
		}
		
		if (Icon != null)
		{
			Helpers.SetAlpha(Icon, 0f);
		}
	}
	
	public virtual void ShowBubbleForce()
	{
		
		PolygonCollider.enabled = true;
		
		if (IsBouncing)
		{
			Helpers.SetAlpha(NormalObj, 1f);
			Helpers.SetAlpha(OverObj, 0f);
			Helpers.SetAlpha(DownObj, 0f);
		}
		else
		{
			
			Helpers.SetAlpha(Back, 1f);
		}
		
		if (Icon != null)
		{
			Helpers.SetAlpha(Icon, 1f);
		}
	}
	
	public virtual void HideBubble()
	{
		
		PolygonCollider.enabled = false;
		
		if (IsBouncing)
		{
			// Each fade lasts current alpha times 0.25 seconds; an object already at 0 gets a
			// zero-length tween.
			LeanTween.alpha(NormalObj, 0f, NormalObj.GetComponent<SpriteRenderer>().color.a * CHANGE_SPEED);
			LeanTween.alpha(OverObj, 0f, OverObj.GetComponent<SpriteRenderer>().color.a * CHANGE_SPEED);
			LeanTween.alpha(DownObj, 0f, DownObj.GetComponent<SpriteRenderer>().color.a * CHANGE_SPEED);
		}
		else
		{
			LeanTween.alpha(Back, 0f, 0.5f);
		}
		
		if (Icon != null)
		{
			LeanTween.alpha(Icon, 0f, Icon.GetComponent<SpriteRenderer>().color.a * CHANGE_SPEED);
		}
		
		// A child named "particle" shrinks to zero over 1 second and is destroyed at 1.1 seconds,
		// after the shrink has finished.
		Transform particle = transform.Find("particle");
		if (particle != null)
		{
			
			LeanTween.scale(particle.gameObject, new Vector3(0f, 0f, 1f), 1f);
			Destroy(particle.gameObject, 1.1f);
		}
	}
	
	public virtual void ShowBubble()
	{
		
		PolygonCollider.enabled = true;
		
		if (IsBouncing)
		{
			LeanTween.alpha(NormalObj, 1f, (1f - NormalObj.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
			Helpers.SetAlpha(OverObj, 0f);
			Helpers.SetAlpha(DownObj, 0f);
		}
		else
		{
			LeanTween.alpha(Back, 1f, 0.5f);
		}
		
		if (Icon != null)
		{
			LeanTween.alpha(Icon, 1f, (1f - Icon.GetComponent<SpriteRenderer>().color.a) * CHANGE_SPEED);
		}
	}
	
	public void SetCanBeClicked()
	{
		
		_canBeClicked = true;
	}
	
	public void SetCantBeClicked()
	{
		
		_canBeClicked = false;
	}
	
	public void Disable()
	{
		
		_canBeClicked = false;
	}
	
	public void Enable()
	{
		
		_canBeClicked = true;
	}
	#endregion
	
	#region Unity events
	
	/// <summary>
	/// Compares last frame's UI-pointer flag with this frame's. When the pointer has just left a UI
	/// element while still over the bubble, ToOver restores the hover
	/// look that the UI had suppressed. EventSystem.current must exist in the scene.
	/// </summary>
	private void Update()
	{
		
		bool isPointerOver = _isOverGameObject;
		_isOverGameObject = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
		
		if (_mouseState != MouseState.Normal)
		{
			if (_isOverGameObject)
			{
				ToNormal();
			}
		}
		else
		if (isPointerOver && !_isOverGameObject && _isOver)
		{
			
			GameObject mapMenu =  Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
			if (mapMenu != null)
			{
				BaseUIController bm = mapMenu.GetComponent<BaseUIController>();
				if (bm != null)
				{
					if (bm.IsOver())
					{
						return;
					}
				}
			}
			
			
			ToOver();
		}
	}
	#endregion

	public void DisableCollider()
	{
		PolygonCollider.enabled = false;
	}

	public void EnableCollider()
	{
		PolygonCollider.enabled = true;
	}
}
