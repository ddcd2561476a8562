/*
 * Level-completion window. OpenForm refreshes the statistics of resources collected on the level,
 * and Close and Keep Playing just hide it. Finish hides it and, after the show tween time, raises
 * OnFinishLevelButtonPressed. The btnFinishClicked flag blocks repeat presses until that delayed
 * call has run.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Контроллер окна завершения уровня.
/// </summary>
public class FinishLevelWindowController : BaseUIController
{
  
    bool btnFinishClicked = false;
    /// <summary>
    /// Процесс при открытии формы.
    /// </summary>
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        // обновление показателей инфо о собранных ресурсах на уровне на случай если окно не было
        // закрыто или не сгенерировался новый уровень
        GameObject FinishLevelBack = transform.Find("FinishLevelBack").gameObject;
        // Refreshed on every open, so the counts are current even if the window stayed open or no
        // new level was generated.
        FinishLevelBack.GetComponent<FinishLevelWindowStatistic>().InitData();
        return true;
    }

    void Start()
    {
        ReInit();
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Обработчик кнопки закрытия окна.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        Hide();
    }

    /// <summary>
    /// Обработчик кнопки завершения уровня.
    /// </summary>
    public void FinishLevelButtonOnClick()
    {
        // Clicks during the delay are ignored; FinishLevel clears the flag.
        if (!btnFinishClicked)
        {
            Hide();
            // Invoke finds FinishLevel by its name string, and the call waits
            // UIConsts.SHOW_TWEEN_TIME.
            Invoke("FinishLevel", UIConsts.SHOW_TWEEN_TIME);
            btnFinishClicked = true;
        }
    }


    void FinishLevel()
    {
        btnFinishClicked = false;
        EventData eventData = new EventData("OnFinishLevelButtonPressed");
        Singleton<GameManager>.Instance.EventManager.CallOnFinishLevelButtonPressed(eventData);
    }

    /// <summary>
    /// Обработчик кнопки возобновления игры.
    /// </summary>
    public void KeepPlayButtonOnClick()
	{
		Hide();
    }

    public override void ReInit()
    {
        base.ReInit();      
    }
}
