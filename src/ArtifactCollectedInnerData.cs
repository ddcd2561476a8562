/*
 * Fills an artifact-found card with the artifact's title, name and atlas sprite. It then finds the
 * first set that requires the artifact and shows how many of that set's items are held.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactCollectedInnerData : MonoBehaviour {
	public Text ATitleText;
	public Text AArtifactNameText;
	public Text ASetNameText;
	public Text ACompletionText;
	
	public Image ArewardImage;

	/// <summary>
	/// An empty titleText falls back to the NewArtifact text. The method returns the matched set's
	/// Id, or an empty string when no set lists the artifact; in that case the set and completion
	/// texts keep their old values.
	/// </summary>
	public string Init(GameData.ItemType artifact, string titleText = "") {
        ATitleText.text = titleText != string.Empty ? titleText : Localer.GetText("NewArtifact");
		AArtifactNameText.text = Localer.GetText(artifact.ToString());
		ArewardImage.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", artifact + ".png");
		ArewardImage.SetNativeSize();

		foreach (var item in Singleton<GameManager>.Instance.GameData.XMLartifactSetsData) {
			for (int i=0; i<item.Value.RequiredItems.Count; i++) {
				if (item.Value.RequiredItems[i] == artifact) {
					ASetNameText.text = Localer.GetText("SetName").Replace("{0}", Localer.GetText(item.Value.Id));
                    // The found artifact is counted even when the user's count for it is still
                    // zero, so a five-item set with two others held shows 3/5.
                    int count = 0;
                    for (int j=0; j<item.Value.RequiredItems.Count; j++) {
                        if (Singleton<GameManager>.Instance.Settings.User.GetArtifactsCount(item.Value.RequiredItems[j]) > 0) {
                            count++;
                        } else if (item.Value.RequiredItems[j] == artifact) {
                            count++;
                        }
                    }
					ACompletionText.text = Localer.GetText("SetCompletion").Replace("{0}", count + "/" + item.Value.RequiredItems.Count);
					return item.Value.Id;
				}
			}	
		}

		return string.Empty;
	}
}
