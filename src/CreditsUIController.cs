/*
 * Shows and hides the credits panel by moving it between UIConsts.STOP_POSITION and START_POSITION
 * instead of activating it. Every frame it asks Settings to update the horse meters by 1.
 */
using UnityEngine;

/// <summary>
/// Контроллер окна благодарностей.
/// </summary>
public class CreditsUIController : BaseUIController 
{
	private void Start()
	{
		ReInit();
		transform.Find("Credits").GetComponent<CreditsScript>().InitCredits();
	}

	/// <summary>
	/// Отображает окно благодарностей.
	/// </summary>
	public override void Show()
	{
        GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;	
	}

	/// <summary>
	/// Скрывает окно благодарностей.
	/// </summary>
	public override void Hide()
    {
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;

        GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = true;
	}

    /// <summary>
    /// Runs every frame while the object is active; Hide only moves the panel, so this keeps
    /// running after Hide.
    /// </summary>
    void Update()
    {
        Singleton<GameManager>.Instance.Settings.UpdateHorseMeters(1f);
    }
    public override void ReInit()
    {
        base.ReInit();
    }

}
