/*
 * Board strategy: the resources gathered in a level. Each colour chip taken off the board gives
 * its resource, chip 1 food, 2 wood, 3 stone, 4 power-up charge and 5 shield (the ResourceType
 * order), one plus the chip's upgrade level for food, wood and stone. Resources received from
 * pots and veins (BVT_ReceiveResource: id the type, value the amount) are added too. The level's
 * CollectedResources start at the player's stock, so the statistic window shows the difference;
 * a won level commits food, wood, stone and shields to the player (OnCommitResourcesEvent).
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcesStrategy : IBoardStrategy
{
    private bool _committed;

    public ResourcesStrategy()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _committed = false;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        switch (type)
        {
            case BoardValueType.BVT_ChipGet:
                if (id >= 1 && id <= MatchConsts.MaxChipsCount && board.MatchBoardData.LevelType != LevelType.Challenge)
                {
                    ResourceType res = (ResourceType)(id - 1);
                    float amount = 1f;
                    if (res == ResourceType.Food || res == ResourceType.Wood || res == ResourceType.Stone)
                    {
                        amount += UpgradeLevel(id - 1);
                    }
                    AddResource(board, res, amount);
                }
                break;

            case BoardValueType.BVT_ReceiveResource:
                AddResource(board, (ResourceType)id, value);
                break;

            case BoardValueType.BVT_AllLevelStuffCleared:
            case BoardValueType.BVT_AllChipsCleared:
            case BoardValueType.BVT_CaveLevelFinished:
                OnLevelComplete(board);
                break;
        }
    }

    private static int UpgradeLevel(int index)
    {
        UserData user = Singleton<GameManager>.Instance.Settings.User;
        int level;
        if (user.ChipUpgrades != null && user.ChipUpgrades.TryGetValue(index, out level))
        {
            return Mathf.Max(0, level);
        }
        return 0;
    }

    private static void AddResource(MatchBoard board, ResourceType res, float amount)
    {
        MatchBoardData data = board.MatchBoardData;
        if (data.CollectedResources == null || amount == 0f)
        {
            return;
        }
        float current;
        data.CollectedResources.TryGetValue(res, out current);
        data.CollectedResources[res] = current + amount;

        EventData eData = new EventData("OnResourceCollectedEvent");
        eData.Data["type"] = (int)res;
        eData.Data["amount"] = (int)data.CollectedResources[res];
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eData);
    }

    public void OnLevelComplete(MatchBoard board)
    {
        if (_committed)
        {
            return;
        }
        _committed = true;

        MatchBoardData data = board.MatchBoardData;
        UserData user = Singleton<GameManager>.Instance.Settings.User;
        ResourceType[] kept = { ResourceType.Food, ResourceType.Wood, ResourceType.Stone };
        foreach (ResourceType res in kept)
        {
            float collected;
            if (data.CollectedResources.TryGetValue(res, out collected))
            {
                user.Resources[res] = collected;
            }
        }
        float shields;
        if (data.CollectedResources.TryGetValue(ResourceType.Shield, out shields))
        {
            user.Shields = shields;
        }

        EventData eData = new EventData("OnCommitResourcesEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnCommitResourcesEvent(eData);
    }
}
