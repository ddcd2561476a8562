/*
 * The extra jobs, each run from the start as a player would, with the host as a process: the
 * credits scene from the options and the narrated ending on the map once level 200 is won (25),
 * the board cheats typed during a level (26), the Glow SDK found at the splash (29), and the
 * slot machine's free spin after an ad, with the analytics calls printed (30). A save is a new player's, written by the host once, with the player's progress edited in
 * (the game keeps its settings as compressed JSON in the prefs file).
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    public class ExtrasTests
    {
        /// <summary>A prefs file with Alice's save, a horse chosen, and the given map points.</summary>
        static string Save(params (int id, int state)[] points)
        {
            // Builds on Saves.Save with tutorials left on and adds one MapPointsData entry per
            // (id, state) pair, keyed by the id as a string. A state of 2 is written with 3 as
            // Point's second argument, and any other state with 0. For example, Save((200, 2))
            // stores Point(200, 3, 2) under "200".
            return Saves.Save(user =>
            {
                foreach (var (id, state) in points)
                    Put(user, "MapPointsData", id.ToString(), Point(id, state == 2 ? 3 : 0, state));
            }, tutorialsOff: false);
        }

        /// <summary>
        /// Turns each character into its own key command and keeps its case, so Keys("win") gives
        /// "key w", "key i", "key n".
        /// </summary>
        static string[] Keys(string word)
        {
            return word.Select(c => "key " + c).ToArray();
        }

        [Fact]
        public void Job25_CreditsScrollBackToTheMenu_AndTheEndingPlaysOnceLevel200IsWon()
        {
            // Starts from fresh prefs and signs in as the guest Alice before opening the credits
            // from the options. The first screen is taken one second after the credits open and
            // the second three seconds later, so the two checks straddle the scroll's return to
            // the menu.
            string credits = HostProcess.Run(HostProcess.NewPrefs(), "wait 5", Guest, "wait 1", "type " + NameField + " Alice", "click " + NameOk,
                "wait 1", "click UICanvas/main_menu/ButtonOptions", "wait 1", "click UICanvas/options_window/ButtonCredits",
                "wait 1", "screen", "wait 3", "screen");
            string[] screens = Screens(credits);
            Assert.Contains("  credits", screens[0]);
            Assert.Contains("ImageA image=AvailableSprites_0", screens[0]);
            Assert.DoesNotContain("main_menu", screens[0]);
            Assert.Contains("main_menu", screens[1]);

            // Point 200 with state 2 is all the ending needs; no other map point is written.
            string prefs = Save((200, 2));
            // The outro's Ok is pressed three times. Screens are taken on arrival at the map,
            // after the first press, and after the third. The confirm window's Ok, Home and Play
            // then enter the map a second time for the fourth screen.
            string ending = HostProcess.Run(prefs, "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 5", "screen",
                "click UICanvas/outro/Outro/ButtonOk", "wait 2", "screen",
                "click UICanvas/outro/Outro/ButtonOk", "wait 2", "click UICanvas/outro/Outro/ButtonOk", "wait 2", "screen",
                "click UICanvas/confirm_window/ButtonOk", "click UICanvas/map_main_menu/MapButtonHome", "wait 5",
                "click UICanvas/main_menu/ButtonPlay", "wait 5", "screen");
            screens = Screens(ending);
            Assert.Contains("AText text=\"And so the kingdom flourished again", screens[0]);
            Assert.Contains("outro_shadow", screens[0]);
            Assert.Contains("AText text=\"The forge burns", screens[1]);
            // Carriage returns are stripped so that the outro's own line, two spaces then "outro"
            // then a newline, is matched whatever line ending the host prints.
            Assert.DoesNotContain("  outro\n", screens[2].Replace("\r", ""));
            Assert.Contains("confirm_window", screens[2]);
            Assert.DoesNotContain("confirm_window", screens[3]);   // the final window is shown once
            Assert.DoesNotContain("Exception", credits + ending);
        }

        [Fact]
        public void Job26_CheatsTypedOnTheBoardTurnOnThenAddMovesAndWin()
        {
            string prefs = Save();
            // Cheats are typed first, then "moves", then "win", with a screen after each. This
            // gives four screens: the board as it started, then one after each word.
            string output = HostProcess.Run(prefs, new[] { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 5",
                "click Points/point_1", "wait 2", "click UICanvas/play_window/PlayWindowPlayButton", "wait 6", "screen" }
                .Concat(Keys("cheats")).Concat(new[] { "wait 0.5", "screen" })
                .Concat(Keys("moves")).Concat(new[] { "wait 2", "screen" })
                .Concat(Keys("win")).Concat(new[] { "wait 8", "screen" }).ToArray());
            string[] screens = Screens(output);

            // The counter reads 35 on screen 0 and 45 on screen 2, so in this run the moves cheat
            // adds 10 moves.
            Assert.Contains("CounterText text=\"35\"", screens[0]);
            // ButtonSelectLevel is absent before the cheats are typed and must appear as a button
            // once they are on.
            Assert.DoesNotContain("ButtonSelectLevel", screens[0]);
            Assert.Contains("CHEATS: on", output);
            Assert.Contains("Text text=\"Cheats enabled!\"", screens[1]);
            Assert.Contains("ButtonSelectLevel [button]", screens[1]);
            Assert.Contains("CHEAT: moves", output);
            Assert.Contains("CounterText text=\"45\"", screens[2]);
            Assert.Contains("CHEAT: win", output);
            Assert.Contains("statistic_window", screens[3]);
            Assert.Contains("StatisticWindowSendServerButton [button]", screens[3]);
        }

        [Fact]
        public void Job29_TheSplashFindsTheGlowSdkVersion3()
        {
            // A fresh prefs file. The screen is taken after one second, and the last four seconds
            // let the splash print its SDK lines before the host stops.
            string output = HostProcess.Run(HostProcess.NewPrefs(), "wait 1", "screen", "wait 4");

            Assert.Contains("Found Glow Unity SDK API version: 3", output);
            Assert.DoesNotContain("Could not find SDK library", output);
            Assert.DoesNotContain("version mismatch", output);
            Assert.Contains("splash_window", Screens(output)[0]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job30_WithNoTokenLeftAnAdGivesAFreeSpinAndTheAnalyticsArePrinted()
        {
            string knob = "UICanvas/slot_machine/SlotMachineObj/SlotMachine/";
            // One spin pulls the knob, waits twelve seconds for the reels, then presses Ok on the
            // popup that follows. The script runs it twice, once for each of the save's two
            // tokens.
            string[] spin = { "click " + knob + "knobeUp", "wait 12", "click " + knob + "AfterQuestPopup(Clone)/ButtonOk", "wait 3" };
            // The save holds 2 slot tokens and Casino upgrade progress 0. The mouse is held down
            // while the slot machine bubble is clicked. After both spins the screen is taken and
            // the free-spin offer is accepted with Yes.
            string output = HostProcess.Run(Saves.Save(u => { u["SlotTokens"] = 2; Saves.Put(u, "UpgradesProgress", "Casino", 0); }), new[] { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6",
                "down", "click SlotMachineBubble(Clone)", "up", "wait 2" }.Concat(spin).Concat(spin)
                .Concat(new[] { "screen", "click UICanvas/confirm_window/ButtonYes", "wait 12", "screen" }).ToArray());
            string[] screens = Screens(output);

            Assert.Contains("Watch a short video for a free spin?", screens[0]);
            Assert.Contains("Ads stand-in: a blank interstitial ad was shown and closed.", output);
            // Exactly two SpendResource Token lines are expected, one for each token spin; the
            // free spin after the ad adds none.
            Assert.Equal(2, Regex.Matches(output, "Analytics: SpendResource currency=Token").Count);
            Assert.Matches("BonusNameText text=\"[^\"]+\"", screens[1]);
            Assert.Contains("TokenCount text=\"Buy more\"", screens[1]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
