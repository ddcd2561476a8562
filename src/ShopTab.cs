/*
 * Switches a shop tab between normal and selected looks; the selected tab becomes last sibling so
 * it draws over the others, and SetNativeSize fits each sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTab : MonoBehaviour
{
    public Sprite NormalSprite;
    public Sprite SelectedSprite;
    public Image BackImage;

    public void SetSelectedState()
    {
        transform.SetAsLastSibling();
        BackImage.sprite = SelectedSprite;
        BackImage.SetNativeSize();
    }

    public void SetNormalState()
    {
        transform.SetAsFirstSibling();
        BackImage.sprite = NormalSprite;
        BackImage.SetNativeSize();
    }
}
