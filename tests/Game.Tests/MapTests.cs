/*
 * The world map jobs: the map with its points, stars, gates, clouds and bubbles, scrolled with the
 * mouse (5), a point opening the play window and the board (6), quests (12), dialogues (13) and
 * tutorials (14), then the rules they rest on: the points' states from the saved data, completing
 * a quest with items. Each runs the host as a process on a save made for it: a new player's save,
 * written by the host once, with the player's progress edited in (the game keeps its settings as
 * compressed JSON in the prefs file), and reads what `screen` prints and what the game saved. MapTestsInProcess runs the game in this process for what the
 * host's commands can't reach: the levels list and the map editor (26), a score added while the
 * board's score counts up, a reward card opened with a reward of no picture of its own.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own save, runs the host from the main menu to the map and on through
    /// its commands, then asserts on the printed screens, on the output and on the save read back
    /// after the run.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// The enums are cast to int because the save's item and resource maps are keyed by the
        /// number: Put takes it as an int, and Get reads it back by its string.
        /// </summary>
        static readonly int Wheat = (int)GameData.ItemType.wheat;
        static readonly int Food = (int)ResourceType.Food;

        /// <summary>
        /// These commands press Play on the main menu and wait for the map to load, so every run in
        /// this class begins on the map.
        /// </summary>
        static readonly string[] ToMap = { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6" };
        /// <summary>
        /// Clicking the map's home button leaves the map. Tests that read map state back from the
        /// save end with it and a short wait.
        /// </summary>
        const string Home = "click UICanvas/map_main_menu/MapButtonHome";

        /// <summary>Runs the host on the save, from the main menu to the map, then the commands.</summary>
        static string Run(string prefs, params string[] commands)
        {
            // ToMap is put first, so a test's own commands start once the map is up.
            return HostProcess.Run(prefs, ToMap.Concat(commands).ToArray());
        }

        [Fact]
        public void Job05_MapShowsWonPointsWithStarsBadgesBubblesAndAClosedGate_AndScrolls()
        {
            // Ten points have been won, and gate 1 has saved progress. The checks below expect
            // that gate still closed, with point 11 hidden behind it.
            string prefs = Save(u => { Progress(u, 10, 3, 2); Put(u, "MapGatesProgress", 1, 1); });
            // This is the scroll position saved before the run, to compare with what the drag
            // leaves in the save.
            float x = (float)Saved(prefs)["MapLastPosX"];
            // The pointer is pressed at x=900, moved to 700 and then 300, and released: a drag of
            // 600 pixels to the left. Home and the wait then let the position be saved.
            string output = Run(prefs, "screen", "mouse 900 400", "down", "mouse 700 400", "mouse 300 400", "up", "wait 1", Home, "wait 2");
            string map = Screens(output)[0];

            for (int i = 1; i <= 10; i++)
                Assert.Contains("StarsNormal_2", Part(map, "  point_" + i));
            Assert.Contains("Badge", Part(map, "  point_2"));
            Assert.DoesNotContain("Badge", Part(map, "  point_3"));
            Assert.Null(Part(map, "  point_11"));            // behind the closed gate
            Assert.NotNull(Part(map, "  gate_1"));
            Assert.Null(Part(map, "  zone_1"));              // the clouds over the reached zone are gone
            Assert.NotNull(Part(map, "  zone_2"));
            // Both bubbles are prefab instances, so their names carry Unity's (Clone) suffix.
            Assert.NotNull(Part(map, "ArtifactsBubble(Clone)"));
            Assert.NotNull(Part(map, "SlotMachineBubble(Clone)"));
            // dragging the map to the left moves the view right, and the place is kept
            Assert.True((float)Saved(prefs)["MapLastPosX"] > x + 5f, "map scrolled from " + x + " to " + Saved(prefs)["MapLastPosX"]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job05_TheMapScrollsWithAQuestBubbleOnIt()
        {
            // A quest in progress puts a quest bubble on the map. The same 600-pixel drag as in
            // the test above is repeated with the bubble present.
            string prefs = Save(u => { Progress(u, 5, 3); u["CurrentQuests"] = new JsonArray("MillersBread"); });
            float x = (float)Saved(prefs)["MapLastPosX"];
            string output = Run(prefs, "screen", "mouse 900 400", "down", "mouse 700 400", "mouse 300 400", "up", "wait 1", Home, "wait 2");

            Assert.NotNull(Part(Screens(output)[0], "QuestBubble(Clone)"));
            // The saved position must move more than 5 units to the right even with the bubble on
            // the map.
            Assert.True((float)Saved(prefs)["MapLastPosX"] > x + 5f, "map scrolled from " + x + " to " + Saved(prefs)["MapLastPosX"]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job05_TheCautionPopupShowsOnHoverAndClosesWhenThePointerLeaves()
        {
            // As the next test notes, a set HorseFoodTimer brings up the caution marker, so there
            // is something to hover.
            string prefs = Save(u => { Progress(u, 9, 3); u["HorseFoodTimer"] = 1f; });
            // Hovering point_9 moves the pointer off the marker. The two screens show the popup
            // while hovered and after the pointer has left.
            string output = Run(prefs, "hover Caution", "wait 1", "screen", "hover Points/point_9", "wait 1", "screen");
            string[] screens = Screens(output);

            // Visibility is read from alpha. The popup's background must not print alpha=0 while
            // hovered, and must print it once the pointer is gone.
            Assert.DoesNotContain("alpha=0", Part(screens[0], "  caution_pop-up"));
            Assert.Contains("CautionPopUpFon alpha=0", Part(screens[1], "  caution_pop-up"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job05_UpgradesBoatAndCautionFollowTheSave()
        {
            // The two saves differ only in which upgrade is recorded and whether the horse is
            // starving. Each save gets its own run and one screen.
            string weak = Run(Save(u =>
            {
                Progress(u, 9, 3);
                // The casino is recorded at level 0, and that is enough for the test to expect it
                // under Upgrades.
                Put(u, "UpgradesProgress", "Casino", 0);
                u["HorseFoodTimer"] = 1f;            // a starving horse: the caution marker at the newest point
            }), "wait 1", "screen");
            string fine = Run(Save(u => { Progress(u, 9, 3); Put(u, "UpgradesProgress", "Boat", 0); }), "wait 1", "screen");
            string map = Screens(weak)[0], map2 = Screens(fine)[0];

            Assert.Contains("  Casino", Part(map, "Upgrades"));
            Assert.DoesNotContain("  Mine", Part(map, "Upgrades"));
            // The boat appears only in the save with the Boat upgrade, and the caution marker only
            // in the save with the timer set.
            Assert.Null(Part(map, "Boat"));
            Assert.NotNull(Part(map, "Caution"));
            Assert.DoesNotContain("  Casino", Part(map2, "Upgrades"));
            Assert.NotNull(Part(map2, "Boat"));
            Assert.Null(Part(map2, "Caution"));
            Assert.DoesNotContain("Exception", weak + fine);
        }

        [Fact]
        public void Job06_APointOpensThePlayWindowAndPlayLoadsTheBoard()
        {
            // The save's progress leads to point 3, whose play window and board must both name
            // level 3.
            string prefs = Save(u => Progress(u, 2, 3));
            // The star's popup shows only under hover, so the hover comes before the first screen.
            // The 8-second wait covers loading the board scene.
            string output = Run(prefs, "click Points/point_3", "wait 2", "hover UICanvas/play_window/PlayWindowStar_1", "wait 1", "screen",
                "click UICanvas/play_window/PlayWindowPlayButton", "wait 8", "screen");
            string[] screens = Screens(output);

            Assert.Contains("LevelText text=\"Level 3\"", Part(screens[0], "  play_window"));
            Assert.Contains("PlayWindowPlayButton [button]", screens[0]);
            // Carriage returns are stripped first, so the expected newline-and-indent pattern
            // matches whichever line endings the host printed.
            Assert.Contains("      Popup\n        Text text=\"", Part(screens[0].Replace("\r", ""), "    PlayWindowStar_1"));   // its points, hovered
            Assert.Contains("match_3_main_menu", screens[1]);
            Assert.Contains("LevelNameFlag", screens[1]);
            Assert.Contains("text=\"Level 3\"", Part(screens[1], "    LevelNameFlag"));
            // The board screen no longer holds the map's Points, which shows the map scene was
            // replaced.
            Assert.Null(Part(screens[1], "Points"));
            // The chosen level is also written to the save as CurrentLevelNumber.
            Assert.Equal(3, (int)Saved(prefs)["CurrentLevelNumber"]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job12_AQuestDoneWithItsItemsPaysItsGoldAfterTheAfterQuestWindow()
        {
            string prefs = Save(u =>
            {
                Progress(u, 5, 3);
                u["CurrentQuests"] = new JsonArray("MillersBread");   // 3 wheat and 20 food, for 50 gold
                // The save holds 5 wheat and 25 food, more than the quest takes, so what is left
                // over can be checked afterwards.
                Put(u, "InventoryItems", Wheat, 5);
                Put(u, "Resources", Food, 25);
            });
            // This gives four screens: the map, the quest window, the after-quest window, and the
            // map once OK has closed it.
            string output = Run(prefs, "screen", "click QuestBubble(Clone)", "wait 1", "screen",
                "click UICanvas/quest_window/QuestWindowButton", "wait 7", "screen",
                "click UICanvas/afterquest_window/ButtonOk", "wait 3", "screen", Home, "wait 2");
            string[] screens = Screens(output);
            JsonObject saved = Saved(prefs);

            Assert.Contains("particle", Part(screens[0], "QuestBubble(Clone)"));   // it can be done
            Assert.Contains("QuestWindowButton [button]", Part(screens[1], "  quest_window"));
            Assert.Contains("BonusNameText text=\"50 ", Part(screens[2], "  afterquest_window"));
            Assert.Null(Part(screens[3], "  afterquest_window"));
            // The gold reaches 150 because the 50-gold reward is added to the gold the save
            // started with.
            Assert.Equal(150, (int)saved["Gold"]);
            Assert.Empty(saved["CurrentQuests"].AsArray());
            // Only what the quest asks for is taken: 5 − 3 = 2 wheat and 25 − 20 = 5 food remain,
            // and the quest has left CurrentQuests.
            Assert.Equal(2, (int)Get(saved, "InventoryItems", Wheat.ToString()));
            Assert.Equal(5f, (float)Get(saved, "Resources", Food.ToString()));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job12_AQuestsUpgradeRewardOpensTheCasinoWithItsTutorialAndArrow()
        {
            string prefs = Save(u =>
            {
                Progress(u, 9, 3);
                // Tutorials are on, and 17, 18, 19 and 29 are marked as shown. The tutorial that
                // opens after the reward is then the casino's (tutor_23), not one of the map hints
                // that Job14 sees at this progress.
                u["Tutorials"] = true;
                u["TutorialsShowed"] = new JsonArray("17", "18", "19", "29");
                u["CurrentQuests"] = new JsonArray("RoyalCommission");   // 30 stone and 2 iron ore, for the casino
                Put(u, "InventoryItems", (int)GameData.ItemType.iron_ore, 2);
                Put(u, "Resources", (int)ResourceType.Stone, 30);
            });
            // No screen is printed between the quest button and OK. screens[1] comes after the
            // after-quest window closes, and screens[2] after the tutorial's OK.
            string output = Run(prefs, "screen", "click QuestBubble(Clone)", "wait 1", "click UICanvas/quest_window/QuestWindowButton", "wait 7",
                "click UICanvas/afterquest_window/ButtonOk", "wait 6", "screen", "click UICanvas/tutor/ButtonOk", "wait 3", "screen", Home, "wait 2");
            string[] screens = Screens(output);
            JsonObject saved = Saved(prefs);

            Assert.DoesNotContain("  Casino", Part(screens[0], "Upgrades"));
            Assert.Contains("  Casino", Part(screens[1], "Upgrades"));
            Assert.Contains("image=tutor_23", Part(screens[1], "  tutor"));
            Assert.Contains("  arrow", Part(screens[2], "SlotMachineBubble(Clone)"));
            // The reward itself records the casino, at level 0, in the save.
            Assert.Equal(0, (int)Get(saved, "UpgradesProgress", "Casino"));
            Assert.DoesNotContain("Exception", output);

            // the first quest's blacksmith upgrade opens the blacksmith (the map stays paused till it closes)
            prefs = Save(u =>
            {
                Progress(u, 1, 3);
                u["CurrentQuests"] = new JsonArray("ForgedInTheFire");   // 10 wood, 2 coal, 1 arcane cinders and 5 stone
                Put(u, "InventoryItems", (int)GameData.ItemType.coal, 2);
                Put(u, "InventoryItems", (int)GameData.ItemType.arcane_cinders, 1);
                Put(u, "Resources", (int)ResourceType.Wood, 10);
                Put(u, "Resources", (int)ResourceType.Stone, 5);
            });
            // The same quest path runs on a different save, and after OK the printed screen must
            // contain the blacksmith.
            output = Run(prefs, "click QuestBubble(Clone)", "wait 1", "click UICanvas/quest_window/QuestWindowButton", "wait 7",
                "click UICanvas/afterquest_window/ButtonOk", "wait 6", "screen");
            Assert.NotNull(Part(Screens(output)[0], "  blacksmith"));
        }

        [Fact]
        public void Job13_AQuestGiversDialogueShowsItsSpeakersThenGivesTheQuest()
        {
            // A quest not yet taken shows as a NewQuestBubble. Taking it through the dialogue must
            // move it from NewQuests to CurrentQuests.
            string prefs = Save(u => { Progress(u, 4, 3); u["NewQuests"] = new JsonArray("MillersBread"); });
            // screens[1] is taken during the dialogue. The 8-second wait lets the dialogue run to
            // its end before screens[2].
            string output = Run(prefs, "screen", "click NewQuestBubble(Clone)", "wait 1", "screen", "wait 8", "screen", Home, "wait 2");
            string[] screens = Screens(output);

            Assert.NotNull(Part(screens[0], "NewQuestBubble(Clone)"));
            Assert.Null(Part(screens[0], "QuestBubble(Clone)"));
            string dialog = Part(screens[1], "DialogsViewer");
            Assert.Contains("  miller", dialog);                  // the giver speaks first, in a bubble
            Assert.Contains("BubblePlace", dialog);
            Assert.Contains("  hero mirrored", dialog);           // the hero answers from the right: mirrored, his text not
            Assert.DoesNotContain("miller mirrored", dialog);
            Assert.DoesNotContain("\" mirrored", dialog);
            Assert.NotNull(Part(screens[2], "QuestBubble(Clone)"));
            Assert.Null(Part(screens[2], "NewQuestBubble(Clone)"));
            // Exactly the one quest is current after the dialogue, and none are left waiting.
            Assert.Equal(new[] { "MillersBread" }, Saved(prefs)["CurrentQuests"].AsArray().Select(q => (string)q));
            Assert.Empty(Saved(prefs)["NewQuests"].AsArray());
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job14_AMapTutorialShowsOnceAndANewPlayerGetsAnArrowAtTheFirstPoint()
        {
            // Tutorials 17 and 18 are already shown at this progress, so 19 is the hint expected.
            // The second run on the same save checks that it does not come back once closed.
            string prefs = Save(u => { Progress(u, 7, 3); u["Tutorials"] = true; u["TutorialsShowed"] = new JsonArray("17", "18"); });
            string first = Run(prefs, "screen", "click UICanvas/tutor/ButtonOk", "wait 2", "screen", Home, "wait 2");
            string second = Run(prefs, "screen");
            // A save with nothing set but tutorials on is enough for the new player's arrow at the
            // first point.
            string fresh = Run(Save(u => u["Tutorials"] = true), "screen");
            // level 9 reached: hint 29 points, once closed, an arrow at the inventory button
            string inventory = Run(Save(u => { Progress(u, 8, 3); u["Tutorials"] = true; u["TutorialsShowed"] = new JsonArray("17", "18", "19"); }),
                "screen", "click UICanvas/tutor/ButtonOk", "wait 2", "screen");

            Assert.Contains("image=tutor_19", Part(Screens(first)[0], "  tutor"));
            Assert.Null(Part(Screens(first)[1], "  tutor"));
            // Closing the hint records its number in TutorialsShowed, and that record is what
            // keeps the second run free of it.
            Assert.Contains("19", Saved(prefs)["TutorialsShowed"].AsArray().Select(t => (string)t));
            Assert.Null(Part(Screens(second)[0], "  tutor"));
            Assert.Contains("    arrow", Part(Screens(fresh)[0], "  point_1"));
            Assert.Contains("image=tutor_29", Part(Screens(inventory)[0], "  tutor"));
            Assert.Contains("      arrow", Part(Screens(inventory)[1], "    ButtonInventory"));
            Assert.DoesNotContain("Exception", first + second + fresh + inventory);
        }

        [Fact]
        public void Job05_AGateOpensFromItsPopupAndShowsThePointBehindIt()
        {
            // Gate 1 is saved with progress 1 after ten won points. Clicking the gate opens its
            // popup, and the open button must reveal point 11 within the 5-second wait.
            string prefs = Save(u => { Progress(u, 10, 2); Put(u, "MapGatesProgress", 1, 1); });
            string output = Run(prefs, "click Points/gate_1", "wait 1", "screen", "click UICanvas/gates_pop-up/GatesPopUpFon/ButtonOpenGate", "wait 5", "screen");
            string[] screens = Screens(output);

            Assert.Contains("ButtonOpenGate [button]", Part(screens[0], "  gates_pop-up"));
            Assert.NotNull(Part(screens[1], "  point_11"));
        }

        [Fact]
        public void PointsTakeTheirStateFromTheSave()
        {
            string prefs = Save(u =>
            {
                // Hand-made point records stand in for Progress here, so each point's stars, badge
                // and shown flag can be set on its own.
                Put(u, "MapPointsData", "1", Point(1, 1, 2));
                Put(u, "MapPointsData", "2", Point(2, 2, 2, badge: true));
                Put(u, "MapPointsData", "3", Point(3, 0, 1, shown: false));   // opened, not shown yet
                // The totals agree with the records: 1 + 2 = 3 stars, and one badge on point 2.
                u["Stars"] = 3;
                u["Badges"] = 1;
            });
            string output = Run(prefs, "screen", Home, "wait 2");
            string map = Screens(output)[0];

            // Star images are numbered from 0. Point 1's single star prints StarsNormal_0, and its
            // next slot shows grayed as StarsGrayed_1.
            Assert.Contains("StarsNormal_0", Part(map, "  point_1"));
            Assert.DoesNotContain("StarsNormal_1", Part(map, "  point_1"));
            Assert.Contains("StarsGrayed_1", Part(map, "  point_1"));
            Assert.DoesNotContain("Badge", Part(map, "  point_1"));
            // Point 2 has two stars, so StarsNormal_1 is lit and StarsGrayed_2 is its first empty
            // slot.
            Assert.Contains("StarsNormal_1", Part(map, "  point_2"));
            Assert.Contains("StarsGrayed_2", Part(map, "  point_2"));
            Assert.Contains("Badge", Part(map, "  point_2"));
            // Point 3 has no result yet, so it prints no star images and no badge.
            Assert.DoesNotContain("Stars", Part(map, "  point_3"));
            Assert.DoesNotContain("Badge", Part(map, "  point_3"));
            // Point 4 has no record, so it is not on the map at all.
            Assert.Null(Part(map, "  point_4"));
            Assert.True((bool)Get(Saved(prefs), "MapPointsData", "3")["AnimationShowed"]);   // it appeared, once

            // a point behind a gate shows once the gate is open
            string gated = Run(Save(u => { Progress(u, 10, 3); Put(u, "MapGatesProgress", 1, 2); }), "screen");
            // With gate 1 saved at 2, the gate is gone and point 11 shows.
            Assert.NotNull(Part(Screens(gated)[0], "  point_11"));
            Assert.Null(Part(Screens(gated)[0], "  gate_1"));
        }

        [Fact]
        public void AQuestCanBeDoneOnlyWithAllItsItems()
        {
            // Each call builds and runs its own save, then reports the bubble's glow and the quest
            // button's state as one string, such as "glow enabled" or "disabled".
            Func<int, int, string> quest = (wheat, food) =>
            {
                string output = Run(Save(u =>
                {
                    Progress(u, 5, 3);
                    u["CurrentQuests"] = new JsonArray("MillersBread");
                    Put(u, "InventoryItems", Wheat, wheat);
                    Put(u, "Resources", Food, food);
                }), "screen", "click QuestBubble(Clone)", "wait 1", "screen");
                string[] screens = Screens(output);
                bool particle = Part(screens[0], "QuestBubble(Clone)").Contains("particle");
                // The button's line carries "[button disabled]" when the quest cannot be done yet.
                string button = Part(screens[1], "    QuestWindowButton");
                return (particle ? "glow " : "") + (button.Contains("[button disabled]") ? "disabled" : "enabled");
            };

            // Falling one short of either need (2 of 3 wheat, or 19 of 20 food) must leave the
            // button disabled and the bubble without its glow.
            Assert.Equal("disabled", quest(2, 20));
            Assert.Equal("disabled", quest(3, 19));
        }
    }
}

namespace Game.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running at the same time as any other
    /// collection, not only its own tests.
    /// </summary>
    [CollectionDefinition("MapTestsInProcess", DisableParallelization = true)]
    public class MapTestsInProcessCollection
    {
    }

    /// <summary>
    /// Map tests with the game in this process: the debug levels list and the map editor (job 26),
    /// scenes that only the editor opens (no button reaches them outside it), loaded as the editor
    /// would; a board opened from the levels list, and a reward card, take events and calls that no
    /// host command sends. The tests share the engine, so they run one at a time.
    /// </summary>
    [Collection("MapTestsInProcess")]
    public class MapTestsInProcess
    {
        /// <summary>
        /// Each test gets a new player in this process. The prefs file is pointed at a fresh temp
        /// path, scenes are registered, the GameManager is fetched and given 0.1 s of frames, then
        /// the settings are reset, a name is set and horse 0 is added.
        /// </summary>
        static GameManager NewPlayer()
        {
            // This is set before the GameManager is first fetched, so each test's settings go to a
            // file of its own.
            UnityEngine.PlayerPrefs.FilePath = HostProcess.NewPrefs();
            Scenes.Register();
            GameManager gm = Singleton<GameManager>.Instance;
            Frames(0.1f);
            gm.Settings.ResetSettings();
            gm.Settings.User.Name = "Bob";
            gm.Settings.AddHorse(0);
            return gm;
        }

        [Fact]
        public void Job26_TheLevelsListJumpsToTheChosenLevelAndTheMapRestoresTheLevelAfter()
        {
            GameManager gm = NewPlayer();
            UnityEngine.SceneManagement.SceneManager.LoadScene("LevelsListScene");
            // Half a second of frames lets the list scene build its buttons before they are looked
            // up by name.
            Frames(0.5f);
            UnityEngine.Transform list = UnityEngine.GameObject.Find("LevelsList").transform;

            // The list holds 200 level buttons.
            Assert.Equal(200, list.childCount);
            list.Find("LevelBtn_7").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // The six seconds of frames cover loading the board scene that the button opens.
            Frames(6f);

            Assert.Equal(UIConsts.SCENE_ID.MATCH3, gm.GameFlow.GetCurrentScene());
            Assert.Equal(7, gm.Player.CurrentLevelNumber);
            // The level to go back to is kept as 1 while level 7 is played. Loading the map
            // restores CurrentLevelNumber to 1 and clears the remembered value to 0.
            Assert.Equal(1, gm.Player.RestoreLevelNumberAfterLevelList);
            UnityEngine.SceneManagement.SceneManager.LoadScene("MapScene");
            Frames(1f);
            Assert.Equal(1, gm.Player.CurrentLevelNumber);
            Assert.Equal(0, gm.Player.RestoreLevelNumberAfterLevelList);
        }

        [Fact]
        public void Job09_AForcedScoreAddDuringTheCountUpShowsTheWholeScore()
        {
            GameManager gm = NewPlayer();
            UnityEngine.SceneManagement.SceneManager.LoadScene("LevelsListScene");
            Frames(0.5f);
            UnityEngine.GameObject.Find("LevelsList").transform.Find("LevelBtn_1").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames(6f);
            // This is the star score before the test's two additions, so only their sum is
            // checked.
            int before = gm.Player.MatchBoardData.Scores.StarPoints;

            // a chip's points count up, then the statistic window's move bonus comes in at once
            EventData add = new EventData("OnAddScorePoints");
            // The first add is a plain 100 points with no animation, as a chip's points would be.
            add.Data["x"] = 0;
            add.Data["y"] = 0;
            add.Data["points"] = 100;
            add.Data["dontneedanim"] = true;
            gm.EventManager.CallOnAddScorePoints(add);
            EventData bonus = new EventData("OnAddScorePoints");
            bonus.Data["x"] = 0;
            bonus.Data["y"] = 0;
            bonus.Data["points"] = 50;
            bonus.Data["dontneedanim"] = true;
            // With force set, this 50-point add comes in while the first add is still counting up.
            bonus.Data["force"] = true;
            gm.EventManager.CallOnAddScorePoints(bonus);
            // Two seconds of frames let the count-up finish before the dock's text is read.
            Frames(2f);

            UnityEngine.UI.Text points = UnityEngine.Object.FindObjectOfType<ScoreDock>().transform.Find("PointsText").GetComponent<UnityEngine.UI.Text>();
            // The dock's text must show both adds: before + 100 + 50.
            Assert.Equal((before + 150).ToString(), points.text);
        }

        [Fact]
        public void Job12_ARewardWithoutItsOwnPictureStillOpensTheRewardCard()
        {
            NewPlayer();
            // The popup prefab is loaded and instantiated directly, because no host command opens
            // it with this reward.
            UnityEngine.GameObject popup = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Quests/AfterQuestPopup"));
            // the one-reel slot machine's gold-bar win
            popup.GetComponent<AfterQuestPopup>().ShowAfterQuestPopup(GameData.RewardType.RT_HardCurrency, "1");
            Frames(1f);

            Assert.True(popup.activeSelf);
        }

        [Fact]
        public void Job26_TheMapEditorShowsEveryPointAndDragsOne()
        {
            GameManager gm = NewPlayer();
            UnityEngine.SceneManagement.SceneManager.LoadScene("MapeditorScene");
            Frames(1f);
            // The editor script is found on the main camera.
            MapEditorScript editor = UnityEngine.Camera.main.GetComponent<MapEditorScript>();

            // There must be one editor point for each item in the map data, each active and in the
            // won state.
            Assert.Equal(gm.GameData.XMLmapData.Items.Count, editor.Points.Count);
            Assert.All(editor.Points.Values, p => Assert.True(p.gameObject.activeSelf && p.GetPointState() == MapConsts.MPS_WIN));
            MapPoint point = editor.Points["5"];
            UnityEngine.Vector3 start = point.transform.position;
            // The point's world position is converted to screen pixels, so the mouse command lands
            // on it.
            UnityEngine.Vector3 at = UnityEngine.Camera.main.WorldToScreenPoint(start);
            Commands.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", at.x, at.y));
            // the point hears the press before the map's frame, as Unity sends mouse events first
            UnityEngine.Input.SetMouseButton(0, true);
            point.gameObject.SendMessage("OnMouseDown");
            Frames(0.1f);
            // The pointer moves 100 pixels to the right, then is released.
            Commands.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", at.x + 100f, at.y));
            Commands.Run("up");

            // The point must follow the drag by more than 1 unit to the right.
            Assert.True(point.transform.position.x > start.x + 1f, "dragged from " + start + " to " + point.transform.position);
            // The drag is horizontal only, so the point's height must match its start to 3 decimal
            // places.
            Assert.Equal(start.y, point.transform.position.y, 3);
        }
    }
}
