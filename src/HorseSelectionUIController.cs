/*
 * Horse picker. Each button stores horse index 0, 1 or 2 as User.HorseType, plays a sound, hides
 * the window and requests the input window with type "horses". OpenForm only rescales, and Start
 * calls Reset and hides windows that are not dynamic.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер окна выбора лошади.
/// </summary>
public class HorseSelectionUIController : BaseUIController 
{
    /// <summary>
    /// Процесс при открытии формы.
    /// </summary>
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        return true;
    }

    void Start()
    {
		Reset();
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Обработчик выбора лошади 1.
    /// </summary>
    public void ButtonHorse_0OnClick()
    {
		Hide();
		OnHorseSelected(0);   
    }

    /// <summary>
    /// Обработчик выбора лошади 2.
    /// </summary>
    public void ButtonHorse_1OnClick()
    {
        OnHorseSelected(1);
    }

    /// <summary>
    /// Обработчик выбора лошади 3.
    /// </summary>
    public void ButtonHorse_2OnClick()
    {
        OnHorseSelected(2);
    }

    private void OnHorseSelected(int htype)
    {
        MusicManager.playSound("horse");
        // Stored before the next window is requested.
        Singleton<GameManager>.Instance.Settings.User.HorseType = htype;

        Hide();
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.INPUT_WINDOW;
        e.Data["type"] = "horses";
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }


    public override void ReInit()
	{
		base.ReInit();
	}

}
