/*
 * The forms and windows as a player reaches them through the host: the start's splash, profiles
 * (intro, horse, user selection), the main menu, options, and the exit, confirm, help and loading
 * windows. Each test runs the host as a process and reads what its `screen` commands print.
 */
using System.IO;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    /// <summary>
    /// This class has no collection. Each test runs its own host process on a fresh prefs file, so
    /// the tests share no game state.
    /// </summary>
    public class UiTests
    {
        const string Play = "click UICanvas/main_menu/ButtonPlay";

        /// <summary>A new player named Alice, on the main menu.</summary>
        static readonly string[] NewUser = { "wait 5", Guest, "wait 1", "type " + NameField + " Alice", "click " + NameOk, "wait 2" };

        /// <summary>
        /// Joins two command lists. For example, With(NewUser, Play, "screen") gives eight
        /// commands: the six in NewUser followed by the two passed in.
        /// </summary>
        static string[] With(string[] first, params string[] then)
        {
            string[] all = new string[first.Length + then.Length];
            first.CopyTo(all, 0);
            then.CopyTo(all, first.Length);
            return all;
        }

        [Fact]
        public void StartShowsTheSplashThenTheMainMenu()
        {
            // The first screen is taken 0.5 s after start, during the splash, and the second 4 s
            // later, on the main menu.
            string output = HostProcess.Run(HostProcess.NewPrefs(), "wait 0.5", "screen", "wait 4", "screen");
            string[] screens = Screens(output);

            Assert.Contains("splash_window", screens[0]);
            Assert.Contains("Logo image=logo", screens[0]);
            Assert.DoesNotContain("main_menu", screens[0]);
            Assert.Contains("main_menu", screens[1]);
            Assert.DoesNotContain("splash_window", screens[1]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void NewPlayerHearsTheIntroThenChoosesAndNamesAHorse()
        {
            // Both runs use this one prefs file, so the second start reads the horse that the
            // first run saved.
            string prefs = HostProcess.NewPrefs();
            string first = HostProcess.Run(prefs, With(NewUser,
                Play, "wait 4", "screen",
                "click UICanvas/intro(Clone)/ButtonSkip", "wait 20", "screen",
                "click UICanvas/horse_selection/ButtonHorse_1", "wait 2", "screen",
                "type UICanvas/input_window/InputWindowFon/InputField Bolt", "wait 2", "screen"));
            // The second run skips NewUser, because the player Alice is already saved in the
            // prefs.
            string second = HostProcess.Run(prefs, "wait 5", Play, "wait 6", "screen");
            string[] screens = Screens(first);

            Assert.Contains("intro(Clone)", screens[0]);
            Assert.Contains("a faithful horse", screens[0]);
            Assert.DoesNotContain("intro(Clone)", screens[1]);
            Assert.Contains("horse_selection", screens[1]);
            Assert.Contains("input_window", screens[2]);
            Assert.Contains("Name your horse", screens[2]);
            // Once the horse's name is typed, the input window is gone.
            Assert.DoesNotContain("input_window", screens[3]);
            Assert.DoesNotContain("Exception", first);
            // The horse is saved: no intro and no horse selection any more.
            Assert.Contains("map_main_menu", second);
            Assert.DoesNotContain("intro(Clone)", second);
            Assert.DoesNotContain("horse_selection", second);
        }

        [Fact]
        public void UserSelectionRenamesAddsAndChoosesPlayers()
        {
            string prefs = HostProcess.NewPrefs();
            // The player renames Alice to Alicia, adds Bob through NewUserButtonOk, and then picks
            // User_0 from the list.
            string output = HostProcess.Run(prefs, With(NewUser,
                "click UICanvas/main_menu/UserButton", "wait 2",
                "click UICanvas/user_selection_window/ButtonRename", "wait 2", "screen",
                "type UICanvas/input_window/InputWindowFon/InputField Alicia", "wait 2", "screen",
                "click UICanvas/main_menu/UserButton", "wait 2",
                "click UICanvas/user_selection_window/ButtonAdd", "wait 2",
                "type " + NameField + " Bob", "click UICanvas/new_user_window/NewUserButtonOk", "wait 2", "screen",
                "click UICanvas/user_selection_window/UserSelectionWindowFon/UsersList/User_0", "wait 2", "screen"));
            // A third start with the same prefs shows which player the game remembered.
            string again = HostProcess.Run(prefs, "wait 5", "screen");
            string[] screens = Screens(output);

            Assert.Contains("Enter a new name", screens[0]);
            Assert.Contains("Welcome, Alicia!", screens[1]);
            Assert.Contains("Welcome, Bob!", screens[2]);
            Assert.Contains("text=\"Alicia\"", screens[2]);
            Assert.Contains("text=\"Bob\"", screens[2]);
            // Picking User_0 switches back to Alicia, the first player made.
            Assert.Contains("Welcome, Alicia!", screens[3]);
            Assert.Contains("Welcome, Alicia!", again);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void MainMenuPlaysToTheMapShowsCreditsAndExitsWithASave()
        {
            string prefs = HostProcess.NewPrefs();
            // Play is clicked, and the screen taken straight away shows the loading window. After
            // 6 more seconds the map is shown, and then Home and Escape bring up the exit window.
            string output = HostProcess.Run(prefs, With(NewUser,
                "click UICanvas/main_menu/ButtonOptions", "wait 2",
                "click UICanvas/options_window/ButtonCredits", "wait 1", "screen",
                "wait 10", Play, "screen", "wait 6", "screen",
                "click UICanvas/map_main_menu/MapButtonHome", "wait 4", "key escape", "wait 2", "screen",
                "click UICanvas/exit_game_window/ButtonYes", "wait 3", "screen"));
            string[] screens = Screens(output);

            Assert.Contains("credits", screens[0]);
            Assert.DoesNotContain("main_menu", screens[0]);
            Assert.Contains("temp_window", screens[1]);
            Assert.Contains("ProgressText", screens[1]);
            Assert.Contains("map_main_menu", screens[2]);
            Assert.Contains("exit_game_window", screens[3]);
            Assert.Contains("Do you really want to leave the game?", screens[3]);
            // Yes saves and quits: the last screen is never printed.
            Assert.Equal(4, screens.Length);
            // The prefs file is still there after the quit.
            Assert.True(File.Exists(prefs));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void FirstMapPointOpensThePlayWindowAndItsNestedButtonsWork()
        {
            string output = HostProcess.Run(HostProcess.NewPrefs(), With(NewUser,
                Play, "wait 6", "click Points/point_1", "wait 2", "screen",
                "click UICanvas/play_window/Item_0/InviteButton", "wait 2", "screen",
                "click UICanvas/select_friends_window/SelectFriendsDialog/ButtonClose", "wait 2", "screen"));
            string[] screens = Screens(output);

            Assert.DoesNotContain("Exception", output);
            Assert.Contains("play_window", screens[0]);
            Assert.Contains("text=\"Level 1\"", screens[0]);
            Assert.Contains("InviteButton [button]", screens[0]);
            Assert.Contains("select_friends_window", screens[1]);
            Assert.DoesNotContain("select_friends_window", screens[2]);
        }

        [Fact]
        public void OptionsSwitchesAndVolumesAreSavedAndShownAgain()
        {
            string prefs = HostProcess.NewPrefs();
            // The first run turns both switches off and drags the music bar to 0.3, then closes
            // options and leaves through the exit window's Yes, which saves.
            string first = HostProcess.Run(prefs, With(NewUser,
                "click UICanvas/main_menu/ButtonOptions", "wait 2",
                "click UICanvas/options_window/CheckBox_Tutorials", "click UICanvas/options_window/CheckBox_AutoDialogs",
                "drag UICanvas/options_window/ScrollBar_Music 0.3", "click UICanvas/options_window/ButtonClose", "wait 2", "screen",
                "key escape", "wait 2", "click UICanvas/exit_game_window/ButtonYes", "wait 2"));
            // A second run on the same prefs opens options again to show the saved values.
            string second = HostProcess.Run(prefs, "wait 5", "click UICanvas/main_menu/ButtonOptions", "wait 2", "screen");

            Assert.DoesNotContain("options_window", Screens(first)[0]);
            Assert.Contains("CheckBox_Tutorials [off]", second);
            Assert.Contains("CheckBox_AutoDialogs [off]", second);
            Assert.Contains("ScrollBar_Music value=0.3", second);
            Assert.Contains("text=\"Music\"", second);
            // The two outputs are joined so that one check covers both runs.
            Assert.DoesNotContain("Exception", first + second);
        }

        [Fact]
        public void HelpPagesTurnAndTheExitWindowCloses()
        {
            // ButtonExit brings up the help window on page 1/3, as screens[0] checks. Escape then
            // brings up the exit window, and No closes it.
            string output = HostProcess.Run(HostProcess.NewPrefs(), With(NewUser,
                "click UICanvas/main_menu/ButtonExit", "wait 2", "screen",
                "click UICanvas/help/ButtonNext", "wait 1", "screen",
                "click UICanvas/help/ButtonClose", "wait 2",
                "key escape", "wait 2", "screen",
                "click UICanvas/exit_game_window/ButtonNo", "wait 2", "screen"));
            string[] screens = Screens(output);

            Assert.Contains("PageText text=\"1/3\"", screens[0]);
            Assert.Contains("Swap two neighbouring chips", screens[0]);
            Assert.Contains("PageText text=\"2/3\"", screens[1]);
            Assert.DoesNotContain("help", screens[2].Replace("Help", ""));
            Assert.Contains("exit_game_window", screens[2]);
            Assert.DoesNotContain("exit_game_window", screens[3]);
            Assert.Contains("main_menu", screens[3]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ConfirmWindowAsksBeforeRestartingALevel()
        {
            // A new player still has tutorials on, so the tutor window is dismissed before the
            // match-3 menu's Restart is clicked.
            string output = HostProcess.Run(HostProcess.NewPrefs(), With(NewUser,
                Play, "wait 6", "click Points/point_1", "wait 2",
                "click UICanvas/play_window/PlayWindowPlayButton", "wait 8",
                "click UICanvas/tutor/ButtonOk", "wait 2",
                "click UICanvas/match_3_main_menu/ButtonMenu", "wait 2",
                "click UICanvas/options_window/ButtonRestart", "wait 2", "screen",
                "click UICanvas/confirm_window/ButtonNo", "wait 2", "screen"));
            string[] screens = Screens(output);

            Assert.Contains("confirm_window", screens[0]);
            Assert.Contains("Restart the level? The moves made will be lost.", screens[0]);
            Assert.Contains("ButtonYes [button]", screens[0]);
            // No closes the confirm window and leaves the level running.
            Assert.DoesNotContain("confirm_window", screens[1]);
            Assert.Contains("match_3_main_menu", screens[1]);
        }
    }
}
