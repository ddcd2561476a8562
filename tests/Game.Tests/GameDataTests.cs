/*
 * GameData reads the XML tables under Resources/Data through its own loader: a quest, a craft
 * recipe, and the links between the tables that the game relies on.
 */
using System.Linq;
using Xunit;

public class GameDataTests
{
    [Fact]
    public void ReadsAQuestAndACraftRecipe()
    {
        GameData data = new GameData();

        QuestData quest = data.XMLquestsData["ForgedInTheFire"];
        Assert.Equal("killian", quest.Giver);
        Assert.Equal(GameData.RewardType.RT_Blacksmith, quest.Reward);
        Assert.Equal("Blacksmith", quest.MapUpgrade);
        Assert.Contains(quest.RequiredItems, item => item.Id == GameData.ItemType.coal && item.Count == 1);

        CraftItemData bomb = data.XMLcraftItemsData[GameData.CraftItemType.Bomb];
        Assert.True(bomb.AtStart);
        Assert.Equal(3, bomb.RequiredItems.Count);
        Assert.Contains(bomb.RequiredItems, item => item.Id == GameData.ItemType.arcane_cinders && item.Count == 1);
    }

    [Fact]
    public void TablesFitTogether()
    {
        GameData data = new GameData();

        // every giver is a character, every artifact is in one set, every level has its fake scores
        Assert.All(data.XMLquestsData.Values, quest => Assert.Contains(quest.Giver, data.CharactersNames));
        var setItems = data.XMLartifactSetsData.Values.SelectMany(set => set.RequiredItems).ToList();
        Assert.Equal((int)GameData.LastArtefact - (int)GameData.FirstArtefact + 1, setItems.Distinct().Count());
        Assert.Equal(setItems.Count, setItems.Distinct().Count());
        Assert.Equal(data.XMLmapData.Items.Count, data.XMLfakePointsData.Count);
        Assert.Equal("challenge", data.XMLmapData.Items[9].Type);
        Assert.Equal(GameData.ItemType.None, GameData.GetInventoryItemFromString("no_such_item"));
        Assert.True(GameData.IsItemArtefact("HousRuins"));
    }
}
