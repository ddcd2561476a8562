/*
 * The map windows (jobs 15-22), each opened as the map opens it and used as a player would. The
 * Host tests run the host as a process, a player clicking through the windows: a craft at the
 * blacksmith, an artifact set completed, today's daily reward, a slot machine spin, the horse's
 * state and feeding, the lives' feather. The inventory's counters and a purchase with gold run the
 * game in this process on the map scene that the host builds, with the host's prefab parts put on
 * the cached blank prefabs first; those tests share the engine, so they run one at a time.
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
            var shown = Find<Transform>("UICanvas/inventory/SlotsContainer").GetComponentsInChildren<InventorySlot>(false)
                .Select(s => s.transform.Find("Icon").GetComponent<Image>().sprite)
                .Where(sprite => sprite != null).Select(sprite => sprite.name).ToList();
            Assert.Equal(new[] { "coal", "rope" }, shown);
            Assert.Null(Commands.FindPath("UICanvas/inventory/InventoryButtonRight"));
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
        public void Job22_EveryLifeEarnedWhileAwayIsGivenAtOnce()
        {
            UserData user = OnMap(u =>
            {
                u.Lives = 1;
                u.LivesStartCounterTime = DateTime.Now.Ticks;
            });
            // back after two refill periods and a half: two lives, and the half period still runs
            user.LivesStartCounterTime = DateTime.Now.AddMinutes(-65).AddSeconds(-30).Ticks;
            Frames(0.5f);

            Assert.Equal(3, user.Lives);
            Assert.InRange(new TimeSpan(DateTime.Now.Ticks - user.LivesStartCounterTime).TotalMinutes, 5, 6);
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

            Assert.Contains("PlusButton [button]", screens[0]);
            Assert.Contains("\n      CountText text=\"1\"", screens[0]);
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
