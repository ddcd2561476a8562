/*
 * Shows the current level's name from the user settings on start, and offers a handler that
 * switches to the debug level list scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchBoardGUI : MonoBehaviour
{
    public Text LevelNameText;
    
    //--------------------------------------
    // Mono Behavior Methods
    //--------------------------------------

    public void Start()
    {
        LevelNameText.text = GameManager.Instance.Settings.User.GetCurrentLevelName();
    }

    public void ShowLevelSelectScreen()
    {
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
    }
}
