/*
 * A reward slot whose text can be reparented to the slot's grandparent, keeping its world
 * position, and drawn last so it sits above the other slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactsRewardSlot : MonoBehaviour
{
    public Transform TextTransform;
    public CanvasGroup TextGroup;
    public Text Text;
    public Image RewardImage;
    public Image CheckmarkImage;

    public void MoveText()
    {
        TextTransform.SetParent(this.transform.parent.parent, true);
        TextTransform.SetAsLastSibling();
    }
}
