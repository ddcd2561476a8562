/// <summary>
/// Serializable data for one shop offer: item, amount, tab, cost and resources.
/// </summary>
[System.Serializable]
public class ShopItemData
{
    public GameData.ShopItemType Id;
    public int Amount, Tab;
    public float Cost;
    public string CostType;
    public bool BestDeal;
    public int Wood, Stone;
}
