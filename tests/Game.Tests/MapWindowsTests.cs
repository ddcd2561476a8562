/*
 * The map windows (issue 11, jobs 15-22), each opened as the map opens it and used as a player
 * would: a craft at the blacksmith, the inventory's counters, an artifact set completed, a purchase
 * with gold, today's daily reward, a slot machine spin, the horse's meters, feeding and revive, and
 * the lives' timer and feather. The game runs in this process on the map scene that the host
 * builds. Parts that the editor's prefabs hold and no code asks for (the map menu's docks, the slot
 * machine's reels) are put on the cached blank prefabs first, as the prefabs would have them. The
 * tests share the engine, so they run one at a time. The Host tests run the host as a process
 * instead, a new player clicking through the windows with the host's own prefab parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    [CollectionDefinition("MapWindows", DisableParallelization = true)]
    public class MapWindowsCollection
    {
    }

    [Collection("MapWindows")]
    public class MapWindowsTests
    {
        /// <summary>A new player with a horse, prepared by prepare, on the map.</summary>
        private static UserData OnMap(Action<UserData> prepare = null)
        {
            PlayerPrefs.FilePath = HostProcess.NewPrefs();
            Scenes.Register();
            PrefabParts();
            GameManager gm = Singleton<GameManager>.Instance;
            Frames(0.1f);
            gm.Settings.ResetSettings();
            gm.Settings.User.Name = "Bob";
            gm.Settings.AddHorse(0);
            if (prepare != null)
            {
                prepare(gm.Settings.User);
            }
            SceneManager.LoadScene(UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.MAP]);
            Frames(3f);
            Assert.NotNull(Camera.main.GetComponent<MapScript>());
            return gm.Settings.User;
        }

        /// <summary>Asks for a form as the map's bubbles and buttons do.</summary>
        private static void Open(UIConsts.FORM_ID form, params (string key, object value)[] data)
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = form;
            foreach (var pair in data)
            {
                e.Data[pair.key] = pair.value;
            }
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
            Frames(1.5f);
        }

        private static T Find<T>(string path) where T : Component
        {
            GameObject go = Commands.FindPath(path);
            Assert.True(go != null, "no active object at " + path);
            return go.GetComponent<T>();
        }

        private static string TextAt(string path)
        {
            return Find<Text>(path).text;
        }

        private static bool _partsMade;

        /// <summary>The editor's parts of the prefabs, as the host puts them on (once a process).</summary>
        internal static void PrefabParts()
        {
            if (!_partsMade)
            {
                _partsMade = true;
                Prefabs.Make();
            }
        }

        [Fact]
        public void Job15_BlacksmithCraftsAChipUpgradeFromMaterialsAndACommendation()
        {
            UserData user = OnMap(u =>
            {
                u.LevelsCompleted = 20;
                u.SetTutorialShowed("killian");
                u.Resources[ResourceType.Stone] = 40;
                u.AddItem(GameData.ItemType.iron_ore, 2);
            });
            float commendations = user.RoyalCommendation;
            int shieldUpgrades = user.ChipUpgrades[(int)StructChipUpgrades.OLDSHIELDPIECE];

            Open(UIConsts.FORM_ID.BLACKSMITH);
            Find<Transform>("UICanvas/blacksmith").GetComponentsInChildren<BlacksmithSlot>()
                .Single(s => s.ItemType == GameData.CraftItemType.ShieldGamePiece2).OnClickSlot();
            Commands.Click("UICanvas/blacksmith/BlacksmithPopup/ButtonCraft");
            Frames(5.5f);

            Assert.Equal(0f, user.Resources[ResourceType.Stone]);
            Assert.Equal(0, user.GetItemsCount(GameData.ItemType.iron_ore));
            Assert.Equal(commendations - 1, user.RoyalCommendation);
            Assert.Equal(shieldUpgrades + 1, user.ChipUpgrades[(int)StructChipUpgrades.OLDSHIELDPIECE]);
            Assert.Equal(3, user.ShieldGamePieceTrigger);
            Assert.Equal(commendations - 1 + "", TextAt("UICanvas/blacksmith/BlacksmithCommodation/Text"));
        }

        [Fact]
        public void Job16_InventoryShowsHeldItemsAndCounters()
        {
            OnMap(u =>
            {
                u.AddItem(GameData.ItemType.coal, 3);
                u.AddItem(GameData.ItemType.rope, 2);
                u.SlotTokens = 4;
            });

            Commands.Click("UICanvas/map_main_menu/ButtonInventory");
            Frames(1.5f);

            Assert.Equal("4", TextAt("UICanvas/inventory/InventoryFon/STokens/Text"));
            var shown = Find<Transform>("UICanvas/inventory/SlotsContainer").GetComponentsInChildren<InventorySlot>()
                .Select(s => s.transform.Find("Icon").GetComponent<Image>().sprite)
                .Where(sprite => sprite != null).Select(sprite => sprite.name).ToList();
            Assert.Equal(new[] { "coal", "rope" }, shown);
            Assert.Null(Commands.FindPath("UICanvas/inventory/InventoryButtonRight"));
        }

        [Fact]
        public void Job17_FoundArtifactCompletesItsSetAndPaysTheReward()
        {
            UserData user = OnMap();
            int lanterns = user.Lantern;
            // the last of the bard's set found in a level
            foreach (GameData.ItemType artifact in new[] { GameData.ItemType.BardLute, GameData.ItemType.BardFlute, GameData.ItemType.BardDrum, GameData.ItemType.BardHarp })
            {
                user.AddArtefactItem(artifact, 1);
            }

            Open(UIConsts.FORM_ID.ARTIFACT_COLLECTED, ("artifact", GameData.ItemType.BardHarp));
            Assert.Equal("BardHarp", Find<Image>("UICanvas/artifact_collected/ArtifactCollectedInnerData/ArewardImage").sprite.name);
            Commands.Click("UICanvas/artifact_collected/ArtifactCollectedInnerData/ButtonViewArtifacts");
            Frames(8f);

            Assert.True(user.ArtefactSetsProgress["set_bard"]);
            Assert.Equal(lanterns + 1, user.Lantern);
            Assert.NotNull(Commands.FindPath("UICanvas/artefacts_window"));
        }

        [Fact]
        public void Job18_ShopSellsFeathersForGold()
        {
            UserData user = OnMap(u => u.Gold = 30);
            int feathers = user.Feathers;

            Commands.Click("UICanvas/map_main_menu/GoldDock/PlusButton");
            Frames(1.5f);
            Commands.Click("UICanvas/shop/ShopTabButton_2");
            Commands.Click("UICanvas/shop/ShopScrollRect/ItemsMaskObject/ItemsSlotsContainer_1/ItemSlot/ButtonBuy");
            Frames(1f);

            Assert.Equal(30 - 8, user.Gold);
            Assert.Equal(feathers + 1, user.Feathers);
        }

        [Fact]
        public void Job19_TodaysDailyRewardIsCollected()
        {
            UserData user = OnMap();
            Func<int> held = () => user.Gold + user.Feathers + user.SlotTokens + user.GetItemsCount(GameData.ItemType.gold_treasure_chest_key)
                + user.PowerUpCounter.Values.Sum() + user.ArtefactItems.Values.Sum();
            int before = held();

            Open(UIConsts.FORM_ID.DAILY_REWARDS, ("initiator", (int)UIConsts.FORM_ID.NONE));
            DailyRewardsSlot today = Find<DailyRewardsSlot>("UICanvas/daily_rewards/SlotsContainer/DailyRewardsSlot_1");
            Assert.Equal(0, user.DailyRewardsTable[0].Collected);
            Assert.Equal(-1, user.DailyRewardsTable[1].Collected);
            today.ButtonSlotOnClick();
            Frames(2f);

            Assert.Equal(1, user.DailyRewardsTable[0].Collected);
            Assert.Equal(before + user.DailyRewardsTable[0].Amount, held());
        }

        [Fact]
        public void Job20_SlotMachineSpinSpendsATokenAndPays()
        {
            UserData user = OnMap(u => u.SlotTokens = 2);
            Func<float> held = () => user.Gold + user.Feathers + user.RoyalCommendation + user.Lives + user.Resources.Values.Sum()
                + user.GetItemsCount(GameData.ItemType.silver_treasure_chest_key) + user.PowerUpCounter.Values.Sum();
            float before = held();

            Open(UIConsts.FORM_ID.SLOT_MACHINE, ("arrow", false));
            Assert.Equal("2", TextAt("UICanvas/slot_machine/SlotMachineObj/SlotMachine/RemainingTokens/TokenCount"));
            Find<SlotMachineController>("UICanvas/slot_machine/SlotMachineObj/SlotMachine").SpinKnobDown();
            Frames(12f);

            Assert.Equal(1, user.SlotTokens);
            Assert.True(held() > before);
            Assert.True(Find<Transform>("UICanvas/slot_machine").GetComponentInChildren<AfterQuestPopup>().IsShowing());
        }

        [Fact]
        public void Job21_HorseRunsDownIsFedAndRevivedWithAFeather()
        {
            UserData user = OnMap(u =>
            {
                // five days away: the main menu counts them on its start
                u.HorseLastTime = DateTime.UtcNow.AddDays(-5);
                GameManager.Instance.Settings.UpdateHorse();
                u.Resources[ResourceType.Food] = 150;
                u.Feathers = 1;
            });
            Assert.Equal(GameData.HorseState.Malnourished, user.HorseCurrentState);
            Commands.Click("UICanvas/map_main_menu/HorseAvatarDock/Button_2");
            Frames(1.5f);
            Assert.Contains("is malnourished", TextAt("UICanvas/horse_state/HorseStateWindowFon/Text"));

            float food = user.HorseFoodTimer;
            Commands.Click("UICanvas/map_main_menu/HorseFoodMeterDock/Base/PlusButton");
            Assert.Equal(0f, user.Resources[ResourceType.Food]);
            Assert.True(user.HorseFoodTimer > food);

            user.HorseFoodTimer = 0f;
            GameManager.Instance.Settings.UpdateHorseState();
            Assert.Equal(GameData.HorseState.Dying, user.HorseCurrentState);
            Frames(1f);
            Commands.Click("UICanvas/map_main_menu/HorseFoodMeterDock/Base/PlusButton");
            Frames(0.5f);
            Commands.Click("UICanvas/map_main_menu/HorseAvatarDock/HorseFeatherPopupPrefab(Clone)/FeatherButton");

            Assert.Equal(0, user.Feathers);
            Assert.Equal(GameData.HorseState.Healthy, user.HorseCurrentState);
            Assert.Equal(MapConsts.HORSE_FOOD_MAX_TIME, user.HorseFoodTimer);
        }

        [Fact]
        public void Job22_LifeIsSpentRefilledOnTheTimerAndByAFeather()
        {
            UserData user = OnMap(u => u.Feathers = 1);

            // level 1's play window, and the play request that starts the level
            Commands.Run("down");
            Commands.Click("Points/point_1");
            Commands.Run("up");
            Frames(2f);
            Open(UIConsts.FORM_ID.PLAY_WINDOW, ("play", true));
            Assert.Equal(Consts.MAX_LIVES_COUNT - 1, user.Lives);
            Assert.True((DateTime.Now - new DateTime(user.LivesStartCounterTime)).TotalMinutes < 1);

            // half an hour later, back on the map
            user.LivesStartCounterTime -= TimeSpan.FromMinutes(30).Ticks;
            SceneManager.LoadScene(UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.MAP]);
            Frames(3f);
            Assert.Equal(Consts.MAX_LIVES_COUNT, user.Lives);

            user.Lives = 1;
            GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(new EventData("OnLivesCountChangedEvent"));
            Commands.Click("UICanvas/map_main_menu/HeartDock/PlusButton");
            Frames(0.5f);
            Commands.Click("UICanvas/map_main_menu/HeartDock/LivesFeatherPopup(Clone)/FeatherButton");

            Assert.Equal(Consts.MAX_LIVES_COUNT, user.Lives);
            Assert.Equal(0, user.Feathers);
            Assert.Equal(Consts.MAX_LIVES_COUNT + "", TextAt("UICanvas/map_main_menu/HeartDock/CountText"));
        }

        /// <summary>The casino's upgrade on the map, whose bubble opens the slot machine.</summary>
        private static readonly string[] OpenSlotMachine = { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6", "down", "click SlotMachineBubble(Clone)", "up", "wait 2" };

        /// <summary>From the main menu to the map, then the commands.</summary>
        private static string ToMap(string prefs, params string[] commands)
        {
            return HostProcess.Run(prefs, new[] { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6" }.Concat(commands).ToArray());
        }

        /// <summary>The coloured (filled) sticks of the food meter on a screen.</summary>
        private static int FoodSticks(string screen)
        {
            return System.Text.RegularExpressions.Regex.Matches(Part(screen, "    HorseFoodMeterDock"), "image=(Red|Orange|Yellow|Green)Stick").Count;
        }

        [Fact]
        public void Host_Job21_TheHorseAvatarOpensItsStateAndTheFoodMeterFeedsIt()
        {
            // a horse half fed (so in normal state, its avatar's button 1 shown), food in store
            string prefs = Save(u =>
            {
                u["HorseFoodTimer"] = MapConsts.HORSE_FOOD_MAX_TIME / 2;
                u["Resources"]["values"][(int)ResourceType.Food] = 150;
            });
            string output = ToMap(prefs, "screen", "click UICanvas/map_main_menu/HorseAvatarDock/Button_1", "wait 1.5", "screen",
                "click UICanvas/map_main_menu/HorseFoodMeterDock/Base/PlusButton", "wait 2", "screen");
            string[] screens = Screens(output);

            Assert.Contains("StateText text=\"Normal\"", screens[0]);
            Assert.Contains("Button_1 [button]", Part(screens[0], "    HorseAvatarDock"));
            Assert.Null(Part(screens[0], "  horse_state"));
            string window = Part(screens[1], "  horse_state");
            Assert.Contains("Text text=\"Zagrava is fine.", window);
            Assert.Contains("Icon image=horse_0", window);
            Assert.InRange(FoodSticks(screens[0]), 1, FoodSticks(screens[2]) - 1);
            Assert.Contains("FoodTrail_particle(Clone)", Part(screens[2], "    HorseFoodMeterDock"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Host_Job22_TheHeartsPlusOpensTheFeatherPopupThatRefillsTheLives()
        {
            // one life left, its refill counting, a feather
            string prefs = Save(u =>
            {
                u["Lives"] = 1;
                u["LivesStartCounterTime"] = DateTime.Now.Ticks;
                u["Feathers"] = 1;
            });
            string output = ToMap(prefs, "screen", "click UICanvas/map_main_menu/HeartDock/PlusButton", "wait 1", "screen",
                "click UICanvas/map_main_menu/HeartDock/LivesFeatherPopup(Clone)/FeatherButton", "wait 1", "screen");
            string[] screens = Screens(output).Select(screen => Part(screen.Replace("\r", ""), "    HeartDock")).ToArray();

            Assert.Contains("PlusButton [button]\n      CountText text=\"1\"", screens[0]);
            Assert.Matches("DescriptionText text=\"[0-9]{2}:[0-9]{2}\"", screens[0]);
            Assert.Contains("LivesFeatherPopup(Clone) alpha=0", screens[0]);
            Assert.Contains("LivesFeatherPopup(Clone)\n        FeatherButton [button]\n          CountText text=\"1\"", screens[1]);
            Assert.Contains("CountText text=\"" + Consts.MAX_LIVES_COUNT + "\"\n      DescriptionText text=\"Full\"", screens[2]);
            Assert.DoesNotContain("PlusButton", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Host_Job15_APickedSlotIsCraftedFromHeldMaterials()
        {
            // the blacksmith's upgrade on the map, the bomb's materials gathered (the game keeps it as compressed JSON)
            string prefs = Save(user =>
            {
                Put(user, "UpgradesProgress", "Blacksmith", 0);
                user["InventoryItems"]["values"][(int)GameData.ItemType.coal] = 1;
                user["InventoryItems"]["values"][(int)GameData.ItemType.arcane_cinders] = 1;
                user["Resources"]["values"][(int)ResourceType.Stone] = 5;
            });

            string output = HostProcess.Run(prefs, new[] { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6",
                "down", "click BlacksmithBubble(Clone)", "up", "wait 2" }
                .Concat(Enumerable.Repeat(new[] { "down", "up", "wait 1.5" }, 4).SelectMany(c => c))
                .Concat(new[] { "click UICanvas/blacksmith/SlotsContainer/BlacksmithSlot/_trigger", "wait 0.5", "screen",
                    "click UICanvas/blacksmith/BlacksmithPopup/ButtonCraft", "wait 6", "screen" }).ToArray());
            string[] screens = Screens(output);

            Assert.Contains("Text_Name text=\"Bomb\"", screens[0]);
            Assert.Contains("ButtonCraft [button]", screens[0]);
            Assert.Contains("BlacksmithCommodation\n      Text text=\"4\"", screens[1].Replace("\r", ""));
            Assert.Contains("SoldOutText\n", screens[1].Replace("\r", ""));
            Assert.Contains("BonusNameText text=\"Bomb\"", screens[1]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Host_Job19_TodaysRewardIsCollectedFromTheSlotMachinesCalendar()
        {
            string output = HostProcess.Run(Save(u => Put(u, "UpgradesProgress", "Casino", 0)), OpenSlotMachine
                .Concat(new[] { "click UICanvas/slot_machine/SlotMachineObj/SlotMachine/btnDailyRewards", "wait 3", "screen",
                    "click UICanvas/daily_rewards/SlotsContainer/DailyRewardsSlot_1/ButtonSlot", "wait 3", "screen" }).ToArray());
            string[] screens = Screens(output);

            Assert.Contains("DailyRewardsSlot_1\n        SunburstPrefab(Clone)\n        ButtonSlot [button]", screens[0].Replace("\r", ""));
            Assert.DoesNotContain("ButtonSlot", screens[1]);
            Assert.DoesNotContain("SunburstPrefab", screens[1]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Host_Job20_TheSpinKnobSpendsATokenAndPays()
        {
            string output = HostProcess.Run(Save(u => Put(u, "UpgradesProgress", "Casino", 0)), OpenSlotMachine
                .Concat(new[] { "screen", "click UICanvas/slot_machine/SlotMachineObj/SlotMachine/knobeUp", "wait 12", "screen" }).ToArray());
            string[] screens = Screens(output);

            Assert.Contains("TokenCount text=\"1\"", screens[0]);
            Assert.Contains("Analytics: SpendResource currency=Token amount=1 itemType=SlotMachine", output);
            Assert.Contains("TokenCount text=\"Buy more\"", screens[1]);
            Assert.Contains("AfterQuestPopup(Clone) [button]", screens[1]);
            Assert.Matches("BonusNameText text=\"[^\"]+\"", screens[1]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Host_Job17_BackOnTheMapAHeldSetIsCompletedAndTheBubbleShowsItClaimed()
        {
            // level 2 won (so the map has its artifacts bubble) and the miner's three tools held, as
            // after the level that found the last of them
            string prefs = Save(u =>
            {
                Progress(u, 2);
                foreach (GameData.ItemType artifact in new[] { GameData.ItemType.MinerLamp, GameData.ItemType.MinerPick, GameData.ItemType.MinerCart })
                    Put(u, "ArtefactItems", (int)artifact, 1);
            });
            string output = ToMap(prefs, "screen", "wait 5", "click UICanvas/artefacts_window/ButtonClose", "wait 2", "screen",
                "down", "click ArtifactsBubble(Clone)", "up", "wait 2", "screen");
            string[] screens = Screens(output).Select(screen => screen.Replace("\r", "")).ToArray();
            Func<string, string> minerReward = screen => Part(Part(screen, "    set_miner"), "      ArtefactRewardSlotPrefab(Clone)");

            // the map's check opens the window on the set's page and pays the eight tokens
            Assert.Contains("SetText text=\"Artifact sets 1 / 8\"", Part(screens[0], "  artefacts_window"));
            Assert.Contains("ItemImage image=MinerCart", Part(screens[0], "    set_miner"));
            Assert.Contains("Analytics: AddResource currency=Token amount=8 itemType=ArtefactSet", output);
            Assert.Null(Part(screens[1], "  artefacts_window"));
            // the bubble opens it again with the set claimed: the checkmark in place of the reward
            Assert.Contains("SetText text=\"Artifact sets 1 / 8\"", Part(screens[2], "  artefacts_window"));
            Assert.Contains("Text text=\"8\"", minerReward(screens[0]));
            Assert.Contains("Text text=\"\"", minerReward(screens[2]));
            Assert.DoesNotContain("Exception", output);
        }
    }
}
