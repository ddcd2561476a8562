/*
 * Connects a ScrollRect to the shop controller, asking ShopUIController to snap to the nearest
 * position when a drag ends. Init must run first, or OnEndDrag uses a null controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    ShopUIController _shopUIController;

    public GameObject ItemsMaskObject;
    public ScrollRect AScrollRect;

    public void Init(ShopUIController suc)
    {
        _shopUIController = suc;
    }

    public void SetContent(RectTransform cont)
    {
        AScrollRect.content = cont;
    }

    public void OnBeginDrag(PointerEventData data)
    {

    }

    public void OnEndDrag(PointerEventData data)
    {
        _shopUIController.ScrollToNearest();
    }

    public void ScrollViewOnValueChanged(Vector2 pos)
    {

    }

}
