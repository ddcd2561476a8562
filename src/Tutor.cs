/*
 * The content of the tutorial hint window: ShowData fills its text (and picture) for a hint id.
 * Also makes the pointing arrows that hints use: a UI arrow for windows, a world arrow for objects
 * on the map, and the arrow of hint 37 over the match-3 screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutor : MonoBehaviour
{
	public const string ARROW_UI_PREFAB = "Prefabs/UI/tutor/ArrowUI";
	public const string ARROW_WORLD_PREFAB = "Prefabs/UI/tutor/Arrow";
	public const string TUTOR_IMAGES_PATH = "art/tutor/tutor_";

	/// <summary>
	/// The hint shown last.
	/// </summary>
	private string _id;

	/// <summary>
	/// Shows the hint's text (Localer key "tutor_ID") and picture. With force the content changes at
	/// once; otherwise the new content fades in.
	/// </summary>
	public void ShowData(string id, bool force)
	{
		_id = id;

		Transform textObj = transform.Find("Text");
		if (textObj != null)
		{
			Text text = textObj.GetComponent<Text>();
			if (text != null)
			{
				text.text = Localer.GetText("tutor_" + id);
			}
		}

		Transform imageObj = transform.Find("Image");
		if (imageObj != null)
		{
			Image image = imageObj.GetComponent<Image>();
			if (image != null)
			{
				image.sprite = Resources.Load<Sprite>(TUTOR_IMAGES_PATH + id);
			}
		}

		CanvasGroup group = GetComponent<CanvasGroup>();
		if (group != null)
		{
			LeanTween.cancel(gameObject);
			if (force)
			{
				group.alpha = 1f;
			}
			else
			{
				group.alpha = 0f;
				Helpers.FadeInCanvasGroup(gameObject, group, 0.3f);
			}
		}
	}

	/// <summary>
	/// A new arrow under parent at its local origin: a UI arrow when isUI, else a world (map) one.
	/// </summary>
	public static ArrowScript CreateArrow(bool isUI, Transform parent)
	{
		Object prefab = Resources.Load(isUI ? ARROW_UI_PREFAB : ARROW_WORLD_PREFAB);
		GameObject arrow = Instantiate(prefab) as GameObject;
		arrow.name = "arrow";
		arrow.transform.SetParent(parent, false);
		arrow.transform.localPosition = Vector3.zero;
		arrow.SetActive(true);

		ArrowScript script = arrow.GetComponent<ArrowScript>();
		if (script == null)
		{
			script = arrow.AddComponent<ArrowScript>();
		}
		return script;
	}

	/// <summary>
	/// The UI arrow of hint 37, on the match-3 main window.
	/// </summary>
	public static ArrowScript CreateArrowTutor37()
	{
		GameObject form = GameManager.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
		ArrowScript arrow = CreateArrow(true, form.transform);
		arrow.gameObject.name = "arrow_tutor_37";
		return arrow;
	}
}
