/*
 * Map strategy: the dialogues on the map. OnCreate makes the map's DialogsViewer (from
 * MapScript.DialogsViewerPrefab). A clicked new-quest bubble plays the quest's dialogue
 * (GameData.XMLdialogsData by quest id); a completed quest plays "QUESTID_complete", or, when it
 * has none, ends at once with "no_after_quest_dialog" so that the after-quest window hands over the
 * reward. When a dialogue starts, each quest named by its speeches is queued for the quests
 * strategy (MVT_NeedAddQuest), which adds them when the dialogue ends; the map music is lowered
 * while it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDialogsStrategy : IMapStrategy
{
    public const string COMPLETE_SUFFIX = "_complete";
    public const string NO_AFTER_QUEST_DIALOG = "no_after_quest_dialog";

    /// <summary>The dialogue this strategy asked the viewer for, until it starts.</summary>
    private string _startingDialog = string.Empty;
    private bool _showing;

    public void OnCreate(MapScript map)
    {
        _startingDialog = string.Empty;
        _showing = false;

        GameObject go;
        if (map.DialogsViewerPrefab != null)
        {
            go = GameObject.Instantiate(map.DialogsViewerPrefab) as GameObject;
        }
        else
        {
            go = new GameObject();
        }
        go.name = "DialogsViewer";
        DialogsViewer viewer = go.GetComponent<DialogsViewer>();
        if (viewer == null)
        {
            viewer = go.AddComponent<DialogsViewer>();
        }
        map.DialogsViewer = viewer;
    }

    public void OnInit(MapScript map)
    {
    }

    public void Update(MapScript map, float dt)
    {
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {
        switch (type)
        {
            case MapValueType.MVT_NewQuestBubbleClicked:
                if (HasDialog(str))
                {
                    ShowDialog(map, str);
                }
                else
                {
                    // no dialogue: the quest is taken at once
                    map.SetMapValue(MapValueType.MVT_NeedAddQuest, 0, 0f, str);
                    map.SetMapValue(MapValueType.MVT_DialogsEnded, 0, 0f, string.Empty);
                }
                break;
            case MapValueType.MVT_QuestCompleted:
                if (HasDialog(str + COMPLETE_SUFFIX))
                {
                    ShowDialog(map, str + COMPLETE_SUFFIX);
                }
                else
                {
                    map.SetMapValue(MapValueType.MVT_DialogsEnded, 0, 0f, NO_AFTER_QUEST_DIALOG);
                }
                break;
            case MapValueType.MVT_DialogsStarted:
                OnDialogStarted(map, string.IsNullOrEmpty(str) ? _startingDialog : str);
                break;
            case MapValueType.MVT_DialogsEnded:
                if (_showing)
                {
                    _showing = false;
                    MusicManager.setMusicVolume(Singleton<GameManager>.Instance.Settings.User.MusicVolume, 0.5f);
                }
                break;
        }
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
    }

    private bool HasDialog(string dialogId)
    {
        DialogsData dialog;
        return Singleton<GameManager>.Instance.GameData.XMLdialogsData.TryGetValue(dialogId, out dialog) && dialog.Speeches.Count > 0;
    }

    private void ShowDialog(MapScript map, string dialogId)
    {
        _startingDialog = dialogId;
        map.DialogsViewer.ShowDialog(dialogId);
        _startingDialog = string.Empty;
    }

    /// <summary>Queues the quests that the dialogue's speeches offer and lowers the music.</summary>
    private void OnDialogStarted(MapScript map, string dialogId)
    {
        _showing = true;
        MusicManager.setMusicVolume(Mathf.Min(Singleton<GameManager>.Instance.Settings.User.MusicVolume, MapConsts.DIALOGS_MUSIC_VOLUME), 0.5f);

        DialogsData dialog;
        if (string.IsNullOrEmpty(dialogId) || !Singleton<GameManager>.Instance.GameData.XMLdialogsData.TryGetValue(dialogId, out dialog))
        {
            return;
        }
        List<string> queued = new List<string>();
        for (int i = 0; i < dialog.Speeches.Count; i++)
        {
            string quest = dialog.Speeches[i].quest;
            // a quest already taken, or named twice, is not queued again
            if (!string.IsNullOrEmpty(quest) && !queued.Contains(quest) &&
                !Singleton<GameManager>.Instance.Settings.User.CurrentQuests.Contains(quest))
            {
                queued.Add(quest);
                map.SetMapValue(MapValueType.MVT_NeedAddQuest, 0, 0f, quest);
            }
        }
    }
}
