/*
 * Holds a cursor name, three images for selection state, and private selected, hidden and
 * event-trigger fields, with no methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomCursorSelector : MonoBehaviour {

	public string CursorName;

	public Image Selection { get; set; }

	public Image CursorSelected { get; set; }

	public Image CursorUnselected { get; set; }

	private bool _isSelected;
	private bool _isHided;
	
	private EventTrigger _eventTrigger;
}
