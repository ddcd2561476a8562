/*
 * The board jobs: a level read from its TMX file into the board (7), swaps that match, clear and
 * score, and a quick restart (7), leaving, resuming and abandoning a level (7), level 3's chest,
 * obstacle, vein, rock and crate (7), a power-up used on the board (8), a level lost (9; a won one
 * ends ExtrasTests' Job26), the cave (10) and challenge (11) levels; then the match rules, read off
 * the chips a screen shows: a new and a reshuffled board have no run of three but a move; a swap
 * that makes no run goes back. Each runs the host as a process on a save made for it (a new
 * player's save, written by the host once, with progress edited in) and drags the mouse over the
 * board as a player would: every horizontal pair of cells on the screen, so some swaps match
 * whatever chips the level drew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    public class BoardTests
    {
        // The board's cells on the 1280x720 screen are 73.67 by 73.5 pixels; a normal level's columns
        // start 20 pixels in, a cave's or challenge's half a cell further; rows 16.5 pixels up.
        const float CellW = 73.67f, CellH = 73.5f, NormalX = 20f, SpecialX = 57f, RowY = 16.5f;

        /// <summary>From the main menu to the map, the point's play window, Play, then the commands.</summary>
        static string Play(string prefs, int point, string window, params string[] commands)
        {
            string[] start = { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6", "click Points/point_" + point, "wait 2",
                "click UICanvas/" + window + "/PlayWindowPlayButton", "wait 8" };
            return HostProcess.Run(prefs, start.Concat(commands).ToArray());
        }

        /// <summary>A drag from one cell of the screen grid to the next one right (or up), and the time the swap takes.</summary>
        static string[] Drag(float x0, int col, int row, float wait = 0.7f, bool vertical = false)
        {
            string y = ((int)(RowY + row * CellH)).ToString(), y2 = ((int)(RowY + (vertical ? row + 1 : row) * CellH)).ToString();
            return new[] { "mouse " + (int)(x0 + col * CellW) + " " + y, "down", "mouse " + (int)(x0 + (vertical ? col : col + 1) * CellW) + " " + y2, "up",
                "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture) };
        }

        /// <summary>Drags over every horizontal (or vertical) pair of cells on the screen, in the rows from fromRow to toRow (bottom up).</summary>
        static string[] Swaps(float x0, int fromRow = 0, int toRow = 9, bool vertical = false)
        {
            var commands = new List<string>();
            for (int row = fromRow; row <= toRow; row++)
                for (int col = 0; col < 16; col++)
                    commands.AddRange(Drag(x0, col, row, vertical: vertical));
            return commands.ToArray();
        }

        /// <summary>The number a Text shows on a screen, e.g. Number(screen, "CounterText").</summary>
        static int Number(string screen, string text)
        {
            Match m = Regex.Match(screen, " " + text + " text=\"(-?\\d+)");
            Assert.True(m.Success, text + " not on screen");
            return int.Parse(m.Groups[1].Value);
        }

        /// <summary>The chips of a level on a screen: the chip type in each cell that shows one.</summary>
        static Dictionary<(int x, int y), int> Chips(string screen, string level)
        {
            var chips = new Dictionary<(int, int), int>();
            foreach (Match m in Regex.Matches(Part(screen, "  " + level), "\n    Cell_(\\d+)_(\\d+)((?:\n      .*)*)"))
            {
                Match chip = Regex.Match(m.Groups[3].Value, "\n      Chip_(\\d+)");
                if (chip.Success)
                    chips[(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))] = int.Parse(chip.Groups[1].Value);
            }
            return chips;
        }

        /// <summary>Runs of three or more of one chip in a row or column.</summary>
        static int Runs(Dictionary<(int x, int y), int> chips)
        {
            int runs = 0;
            foreach (var c in chips)
                foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
                {
                    int t;
                    bool starts = !chips.TryGetValue((c.Key.x - dx, c.Key.y - dy), out t) || t != c.Value;
                    int n = 1;
                    while (chips.TryGetValue((c.Key.x + dx * n, c.Key.y + dy * n), out t) && t == c.Value)
                        n++;
                    if (starts && n >= 3)
                        runs++;
                }
            return runs;
        }

        /// <summary>Whether swapping some two neighbouring chips makes a run.</summary>
        static bool HasMove(Dictionary<(int x, int y), int> chips)
        {
            foreach (var a in chips.Keys.ToList())
                foreach (var b in new[] { (a.x + 1, a.y), (a.x, a.y + 1) })
                {
                    if (!chips.ContainsKey(b))
                        continue;
                    var swapped = new Dictionary<(int x, int y), int>(chips) { [a] = chips[b], [b] = chips[a] };
                    if (Runs(swapped) > 0)
                        return true;
                }
            return false;
        }

        static void NoErrors(string output)
        {
            Assert.DoesNotContain("Exception", output);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Job07_ALevelLoadsFromItsTmxFileIntoTheBoard()
        {
            string output = Play(Save(), 1, "play_window", "screen");
            string level = Part(Screens(output)[0], "  level_1");

            // level_1.tmx: 9 by 9 cells, goal tiles at columns 3-5 of rows 3 and 4, a chip in each
            Assert.Equal(81, Regex.Matches(level, "\n    Cell_").Count);
            Assert.Contains("LevelTile", Part(level, "    Cell_4_3"));
            Assert.Contains("BaseTile", Part(level, "    Cell_0_0"));
            Assert.Equal(81, Regex.Matches(level, "\n      Chip_[1-5]_1").Count);
            Assert.True(Number(Screens(output)[0], "CounterText") >= 25, "moveslimit and the horse's moves");
            NoErrors(output);
        }

        [Fact]
        public void Job07_SwapsThatMatchClearAndScoreAndUseMoves()
        {
            // level 3 (it can't be won without a chest key, so the swaps never end it)
            string prefs = Save(u => Progress(u, 2));
            string output = Play(prefs, 3, "play_window", new[] { "screen" }.Concat(Swaps(NormalX)).Concat(new[] { "wait 3", "screen",
                "click UICanvas/match_3_main_menu/ButtonMenu", "wait 1", "click UICanvas/options_window/ButtonRestart", "wait 1",
                "click UICanvas/confirm_window/ButtonYes", "wait 4", "screen" }).ToArray());
            string[] screens = Screens(output);
            Func<string, int> chips = screen => Regex.Matches(Part(screen, "  level_3"), "\n      Chip_").Count;

            Assert.Equal(0, Number(screens[0], "PointsText"));
            Assert.InRange(Number(screens[1], "CounterText"), 1, Number(screens[0], "CounterText") - 1);
            Assert.True(Number(screens[1], "PointsText") >= 30, "points");   // three chips of a run, ten each
            // refilled (a broken crate or rock, a depleted vein take chips too)
            Assert.InRange(chips(screens[1]), chips(screens[0]), chips(screens[0]) + 3);
            Assert.Equal(0, Number(screens[2], "PointsText"));      // a quick restart: a new board, its score
            Assert.Equal(Number(screens[0], "CounterText"), Number(screens[2], "CounterText"));
            NoErrors(output);
        }

        [Fact]
        public void Job07_ALeftLevelIsSavedAndResumed()
        {
            string prefs = Save(u => Progress(u, 2));
            string output = Play(prefs, 3, "play_window", new[] { "screen" }.Concat(Swaps(NormalX)).Concat(new[] { "wait 3", "screen",
                "click UICanvas/match_3_main_menu/ButtonMenu", "wait 1", "click UICanvas/options_window/ButtonQuit", "wait 1",
                "click UICanvas/confirm_window/ButtonYes", "wait 6" }).ToArray());
            string[] left = Screens(output);
            Assert.Equal(3, (int)Saved(prefs)["SavedLevel"]);

            string resumed = Play(prefs, 3, "play_window", "screen");
            string screen = Screens(resumed)[0];
            Assert.True(Number(left[1], "CounterText") < Number(left[0], "CounterText"), "a move was made");
            Assert.Equal(Number(left[1], "CounterText"), Number(screen, "CounterText"));
            Assert.Equal(Number(left[1], "PointsText"), Number(screen, "PointsText"));
            NoErrors(output + resumed);

            // Another level's Play asks to abandon the saved one; Yes plays it.
            string abandoned = Play(prefs, 2, "play_window", "click UICanvas/confirm_window/ButtonYes", "wait 8", "screen");
            Assert.NotNull(Part(Screens(abandoned)[0], "  level_2"));
        }

        [Fact]
        public void Job07_Level3sChestOpensWithItsKey()
        {
            string prefs = Save(u => { Progress(u, 2); Put(u, "InventoryItems", (int)GameData.ItemType.silver_treasure_chest_key, 1); });
            // the chest is cell (2, 9) of area 0, at the bottom left; its popup's button uses the key
            string output = Play(prefs, 3, "play_window", "screen", "mouse 315 90", "down", "up", "wait 1", "screen",
                "click UICanvas/treasure_chest_pop-up/TCButtonOk", "wait 3", "screen");
            string[] screens = Screens(output);

            Assert.DoesNotContain("Chip_", Part(screens[0], "    Cell_2_9"));     // closed: no chip
            Assert.DoesNotContain("Chip_", Part(screens[0], "    Cell_6_9"));     // the obstacle's cells
            Assert.DoesNotContain("Chip_", Part(screens[0], "    Cell_13_9"));    // the vein
            Assert.Contains("ItemRock", Part(screens[0], "    Cell_13_1"));
            Assert.Contains("CrateBlocker", Part(screens[0], "    Cell_12_5"));
            Assert.Contains("labrlItem text=\"Silver keys you have: 1\"", Part(screens[1], "  treasure_chest_pop-up"));
            Assert.Contains("Chip_", Part(screens[2], "    Cell_2_9"));         // opened, filled
            NoErrors(output);
        }

        [Fact]
        public void Job08_ABombPowerUpBlowsChipsOnTheBoard()
        {
            const int Bomb = (int)GameData.PowerUpType.Bomb;
            string prefs = Save(u =>
            {
                Put(u, "PowerUpsState", Bomb, 1);
                Put(u, "PowerUpCounter", Bomb, 2);
            });
            // chosen on the dock, the bomb is put on cell (2, 4) (the cursor holds it a cell above
            // the pointer) with one click and set off with a second
            string output = Play(prefs, 1, "play_window", "screen",
                "click UICanvas/match_3_main_menu/PowerUpsDock/PowerUpBomb", "wait 0.5",
                "mouse 536 322", "down", "up", "wait 0.3", "down", "up", "wait 4", "screen");
            string[] screens = Screens(output);

            Assert.Contains("PowerUpBomb [button]", screens[0]);
            Assert.Equal(2, Number(Part(screens[0], "      PowerUpBombCounter"), "LabelCount"));
            Assert.Equal(1, Number(Part(screens[1], "      PowerUpBombCounter"), "LabelCount"));
            Assert.True(Number(screens[1], "PointsText") > 0, "the blown chips score");
            Assert.Equal(Number(screens[0], "CounterText"), Number(screens[1], "CounterText"));   // not a move
            NoErrors(output);
        }

        [Fact]
        public void Job08_APlacedPowerUpHeldOffTheBoardThrowsNothing()
        {
            const int Bomb = (int)GameData.PowerUpType.Bomb;
            string prefs = Save(u =>
            {
                Put(u, "PowerUpsState", Bomb, 1);
                Put(u, "PowerUpCounter", Bomb, 2);
            });
            // the bomb is put on cell (2, 4), then the pressed pointer leaves the board to the right
            string output = Play(prefs, 1, "play_window",
                "click UICanvas/match_3_main_menu/PowerUpsDock/PowerUpBomb", "wait 0.5",
                "mouse 536 322", "down", "up", "wait 0.3", "down", "mouse 1250 400", "wait 0.3", "screen");
            NoErrors(output);
        }

        [Fact]
        public void Job09_ALevelOutOfMovesShowsTheNoMoveWindow()
        {
            // level 3 can't be won without the chest's key: its moves run out
            string prefs = Save(u => Progress(u, 2));
            string[] play = Enumerable.Range(0, 6).SelectMany(i => Swaps(NormalX, vertical: i % 2 == 1)).ToArray();
            string output = Play(prefs, 3, "play_window", play.Concat(new[] { "wait 4", "screen" }).ToArray());
            string screen = Screens(output)[0];

            Assert.Equal(0, Number(screen, "CounterText"));
            Assert.NotNull(Part(screen, "  nomove_window"));
            Assert.Null(Part(screen, "  statistic_window"));
            NoErrors(output);
        }

        [Fact]
        public void Job09_OutOfMovesWithTheBootsOffersTheResurrectWindow()
        {
            string prefs = Save(u =>
            {
                Progress(u, 2);
                Put(u, "PowerUpsState", (int)GameData.PowerUpType.Boots, 1);
                Put(u, "PowerUpCounter", (int)GameData.PowerUpType.Boots, 1);
            });
            string[] play = Enumerable.Range(0, 6).SelectMany(i => Swaps(NormalX, vertical: i % 2 == 1)).ToArray();
            string output = Play(prefs, 3, "play_window", play.Concat(new[] { "wait 4", "screen" }).ToArray());
            string screen = Screens(output)[0];

            Assert.Equal(0, Number(screen, "CounterText"));
            Assert.NotNull(Part(screen, "  resurrect_window"));
            Assert.Null(Part(screen, "  nomove_window"));
            NoErrors(output);
        }

        [Fact]
        public void Job10_ACaveLevelIsPlayedToItsLastMoveAndShowsItsStatistic()
        {
            // point 15 is cave_1, behind the first gate
            string prefs = Save(u => { Progress(u, 14); Put(u, "MapGatesProgress", 1, 2); });
            string[] play = Enumerable.Range(0, 4).SelectMany(i => Swaps(SpecialX, vertical: i % 2 == 1)).ToArray();
            string output = Play(prefs, 15, "special_play_window", new[] { "screen" }.Concat(play).Concat(new[] { "wait 5", "screen" }).ToArray());
            string[] screens = Screens(output);

            Assert.Contains("match_3_main_menu", screens[0]);
            Assert.Null(Part(screens[0], "    ScoreDock"));                  // a cave keeps no score
            Assert.Equal(20, Number(screens[0], "CounterText"));
            Assert.NotNull(Part(screens[1], "  cave_statistic_window"));
            NoErrors(output);
        }

        [Fact]
        public void Job11_AChallengeLevelIsWonByClearingItsChips()
        {
            // point 10 is challenge_1: few chips, no new ones; clearing them all wins, after a restart from its menu bar
            string prefs = Save(u => Progress(u, 9));
            string output = Play(prefs, 10, "challenge_play_window", new[] { "click UICanvas/challenge_main_menu/RestartCLButton", "wait 3", "screen" }
                .Concat(Swaps(SpecialX)).Concat(new[] { "wait 5", "screen" }).ToArray());
            string[] screens = Screens(output);

            Assert.Contains("challenge_1", screens[0]);
            Assert.Equal(2, Regex.Matches(output, "LevelStarted level=challenge_1").Count);
            Assert.Null(Part(screens[0], "  match_3_main_menu"));
            Assert.Equal(6, Chips(screens[0], "challenge_1").Count);
            Assert.Empty(Chips(screens[1], "challenge_1"));
            Assert.NotNull(Part(screens[1], "  challenge_statistic_window"));
            NoErrors(output);
        }

        // The match rules, on boards the game drew or the level fixed.

        [Fact]
        public void Rules_ANewBoardAndAReshuffledOneHaveNoRunButAMove()
        {
            // the debug cheats: typing "cheats" turns them on, "shuffle" reshuffles the chips
            string[] keys = "cheatsshuffle".Select(c => "key " + char.ToUpperInvariant(c)).ToArray();
            string output = Play(Save(), 1, "play_window", new[] { "screen" }.Concat(keys).Concat(new[] { "wait 2", "screen" }).ToArray());
            string[] screens = Screens(output);
            var start = Chips(screens[0], "level_1");
            var shuffled = Chips(screens[1], "level_1");

            Assert.Equal(81, start.Count);
            Assert.Equal(0, Runs(start));
            Assert.True(HasMove(start), "a move on the new board");
            Assert.Equal(81, shuffled.Count);
            Assert.NotEqual(start, shuffled);
            Assert.Equal(0, Runs(shuffled));
            Assert.True(HasMove(shuffled), "a move after the reshuffle");
            NoErrors(output);
        }

        [Fact]
        public void Rules_ASwapMakingNoRunGoesBackAndChipsOnlySwapWithChips()
        {
            // challenge_1's bottom row, columns 2 to 7: chips 1 1 2 1 2 2, nothing above them
            string prefs = Save(u => Progress(u, 9));
            string output = Play(prefs, 10, "challenge_play_window", "screen",
                "mouse 499 237", "down", "mouse 573 237", "up", "wait 1.5",     // (3,4) with (4,4): 1 2 1 1 2 2, no run
                "mouse 573 237", "down", "mouse 573 311", "up", "wait 1.5",     // (4,4) up to the empty (4,3)
                "screen");
            string[] screens = Screens(output);

            Assert.Equal(Chips(screens[0], "challenge_1"), Chips(screens[1], "challenge_1"));
            Assert.Equal(1, Chips(screens[1], "challenge_1")[(3, 4)]);
            Assert.Equal(2, Chips(screens[1], "challenge_1")[(4, 4)]);
            Assert.Null(Part(screens[1], "  challenge_statistic_window"));
            NoErrors(output);
        }
    }
}
