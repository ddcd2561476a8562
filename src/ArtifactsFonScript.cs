/*
 * Reparents the reward and set texts to this object's parent, keeping their world positions, and
 * places them last so they draw on top.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactsFonScript : MonoBehaviour {

    public Transform RewardText;
    public Transform SetText;

    public void MoveText()
    {
        RewardText.SetParent(this.transform.parent, true);
        RewardText.SetAsLastSibling();

        SetText.SetParent(this.transform.parent, true);
        SetText.SetAsLastSibling();
    }
}
