/*
 * Every form of UIConsts.FORM_ID opened through its event, with the data its callers send, in the scene where they
 * send it, and closed as the game closes it (its close button's method, or Hide); the scenes' own forms shown as their
 * scenes load. A form that does not show or hide, throws, or makes the game print an error is a failure. The game runs
 * in this process on a prepared save, with the map windows' prefab parts and in their collection (one test at a time).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Game.Tests.Saves;
using F = UIConsts.FORM_ID;
using S = UIConsts.SCENE_ID;
using P = GameData.PowerUpType;
using W = SelectFriendsUIController.WindowMode;

namespace Game.Tests
{
    /// <summary>
    /// Shares the MapWindows collection with MapWindowsTests, whose PrefabParts it calls, so xUnit
    /// runs the two classes one after the other instead of in parallel.
    /// </summary>
    [Collection("MapWindows")]
    public class FormsTests
    {
        /// <summary>A form, its close method (null: Hide, "": it closes itself) and its data as key, value pairs.</summary>
        static (F form, string close, object[] data) R(F form, string close, params object[] data) => (form, close, data);

        /// <summary>What a map point sends for its play window.</summary>
        static object[] Point(int level, string type) => new object[] { "level", level, "type", type, "x", 0f, "y", 0f };

        /// <summary>
        /// Passed wherever a window's data needs a callback; running it does nothing.
        /// </summary>
        static readonly UnityAction Nothing = () => { };
        /// <summary>
        /// These are method names looked up by reflection on the form's component. A name the
        /// component lacks makes GetMethod return null, and the Invoke call then throws, which Step
        /// records as that row's failure.
        /// </summary>
        const string No = "ButtonNoOnClick", Ok = "ButtonOkOnClick", Close = "ButtonCloseOnClick", Cancel = "ButtonCancelOnClick",
            PlayClose = "StatisticWindowCloseButtonOnClick", Inventory = "InventoryButtonCloseOnClick";
        /// <summary>
        /// Collects messages from every step so that one bad form never stops the rest. The test
        /// asserts once, at the end.
        /// </summary>
        readonly List<string> _failures = new List<string>();
        /// <summary>
        /// Every form id that was opened or expected is added here. Any FORM_ID value other than
        /// NONE that is missing at the end is reported as "not tried".
        /// </summary>
        readonly HashSet<F> _tried = new HashSet<F>();
        /// <summary>
        /// Receives everything the game writes to the console. Step reads only what was added since
        /// it began.
        /// </summary>
        StringWriter _log;
        GameManager _gm;

        [Fact]
        public void EveryFormOpensAndClosesThroughItsEvent()
        {
            string prefs = Save(u => Progress(u, 20));
            TextWriter console = Console.Out;
            // The console is redirected before the game starts so its printed errors land in _log;
            // the finally block restores it even if setup throws.
            Console.SetOut(_log = new StringWriter());
            try
            {
                // The prefs path is set before the GameManager singleton is fetched and
                // LoadSettings runs, so the settings come from the prepared save.
                PlayerPrefs.FilePath = prefs;
                Scenes.Register();
                MapWindowsTests.PrefabParts();
                _gm = Singleton<GameManager>.Instance;
                Frames(0.1f);
                _gm.LoadSettings();
                UserData user = _gm.Settings.User;
                // The exit and help forms are tried again in each of the three scenes that get
                // rows.
                var everywhere = new[] { R(F.EXIT_GAME_WINDOW, No), R(F.HELP, Close, "caller", "options", "page", 0) };
                string[] confirms = { "confirm_restart", "confirm_quit", "confirm_facebook_logout", "information_dialog" };
                // Each confirm type opens CONFIRM_WINDOW with an empty parameter. Only
                // information_dialog is closed with Ok; the others are closed with No.
                Scene(S.MAINMENU, F.MAIN_MENU, everywhere.Concat(confirms.Select(t =>
                    R(F.CONFIRM_WINDOW, t == "information_dialog" ? Ok : No, "type", t, "parameter", ""))).Concat(new[] {
                    R(F.OPTIONS_WINDOW, Close, "scene", "mainmenu"), R(F.USER_SELECTION_WINDOW, Close), R(F.MORE_GAMES, Close),
                    R(F.CONFIRM_WINDOW_BIG, "ButtonBigNoOnClick", "caption", "Quit?", "textYes", "Yes", "textNo", "No",
                        "callbackYes", Nothing, "callbackNo", Nothing),
                    R(F.INPUT_WINDOW, Cancel, "type", InputWindowUIController.TYPE_RENAME), R(F.CONNECTFACEBOOK_WINDOW, "PlayGuestOnClick"),
                    R(F.NEW_USER_WINDOW, "NewUserButtonCancelOnClick", "isforce", false), R(F.PURCHASE_FADER, null) }));
                // Each "type/parameter" string is split on '/'. Split keeps a trailing empty part,
                // so "final_200/" gives type final_200 with parameter "". The rows, and so
                // AddRandomArtefactItem's item, are built before Scene loads the map.
                Scene(S.MAP, F.MAP_MAIN_MENU, everywhere.Concat(new[] { "final_200/", "confirm_abandon/normal", "confirm_abandon/cave",
                    "confirm_abandon/challenge", "confirm_adforpowerup/normal" }.Select(t => t.Split('/'))
                    .Select(t => R(F.CONFIRM_WINDOW, No, "type", t[0], "parameter", t[1]))).Concat(new[] {
                    R(F.PLAY_WINDOW, PlayClose, Point(5, "normal")), R(F.SPECIAL_PLAY_WINDOW, PlayClose, Point(15, MapConsts.MPT_CAVE)),
                    R(F.CHALLENGE_PLAY_WINDOW, PlayClose, Point(10, MapConsts.MPT_CHALLENGE)),
                    R(F.HORSE_SELECTION, null), R(F.INPUT_WINDOW, Cancel, "type", InputWindowUIController.TYPE_HORSES),
                    R(F.QUEST_WINDOW, null, "quest", "MillersBread"), R(F.AFTERQUEST_WINDOW, Close, "quest", "MillersBread"),
                    R(F.SLOT_MACHINE, Close, "arrow", false), R(F.SIMPLE_SLOT_MACHINE, Close), R(F.DAILY_REWARDS, Close, "initiator", F.SLOT_MACHINE),
                    R(F.ARTIFACT_COLLECTED, Close, "artifact", user.AddRandomArtefactItem(), "force", true, "initiator", F.DAILY_REWARDS),
                    R(F.ARTEFACTS_WINDOW, Close, "ischeck", false), R(F.ARTEFACTS_WINDOW, Close, "ischeck", true, "open", true),
                    R(F.BLACKSMITH, Close), R(F.INVENTORY, Inventory), R(F.HORSE_STATE, null), R(F.OUTRO, null),
                    R(F.SHOP, Close, "tab", "gold"), R(F.SHOP, Close, "tab", "feathers"), R(F.SHOP, Close, "tab", "misc"),
                    R(F.SHOP, Close, "tab", "SlotToken", "fromScreen", "slotmachine"),
                    R(F.SELECTFRIENDS_WINDOW, null, "WindowMode", W.SendLife), R(F.SELECTFRIENDS_WINDOW, null, "WindowMode", W.AskLife),
                    R(F.SELECTFRIENDS_WINDOW, null, "WindowMode", W.SendInvite, "NoFriendsMessage", "none"),
                    R(F.SELECTFRIENDS_WINDOW, null, "WindowMode", W.SendArtifact, "MaxSelect", 1, "ArtifactType", GameData.FirstArtefact),
                    R(F.CONFIRM_WINDOW, No, "type", "confirmation_dialog", "parameter", "Spin?", "callbackYes", Nothing),
                    R(F.OPTIONS_WINDOW, Close, "scene", "map"), R(F.REMOVE_ADS_WINDOW, "RemoveAdsSkipOnClick"),
                    R(F.REMOVE_ADS_WINDOW, "RemoveAdsSkipOnClick", "callback", Nothing), R(F.PURCHASE_FADER, null),
                    R(F.TUTOR, Ok, "id", "30", "exclusive", false, "toqueue", false) }));
                // Set before the board scene loads so that the board has a level to build.
                user.CurrentLevelNumber = 1; // the level the board plays
                // ARTIFACT_COLLECTED is tried here without an initiator. RESHUFFLE_ANIMATION has
                // an empty close name, so it must hide itself.
                Scene(S.MATCH3, F.MATCH3_MAIN_MENU, everywhere.Concat(new[] {
                    R(F.OPTIONS_WINDOW, Close, "scene", "match3"), R(F.INVENTORY, Inventory),
                    R(F.ARTIFACT_COLLECTED, Close, "artifact", user.AddRandomArtefactItem()), R(F.POWERUP_BUY, Close, "powerup", P.Bomb),
                    R(F.POWERUP_BUY, Close, "powerup", P.Boots, "one_boots", true),
                    R(F.POWERUP_BUY, Close, "powerup", P.Boots, "fromScreen", "", "resurrect_patch", true),
                    R(F.SHOP, Close, "tab", "gold", "powerup", P.Bomb), R(F.RESHUFFLE_ANIMATION, ""), R(F.LEADERBOARD, null),
                    R(F.FINISHLEVEL_WINDOW, Close), R(F.NOMOVE_WINDOW, null), R(F.RESURRECT_WINDOW, null),
                    R(F.STATISTIC_WINDOW, null, "giveMoveBonus", true), R(F.CHALLENGE_STATISTIC_WINDOW, null), R(F.CAVE_STATISTIC_WINDOW, null),
                    R(F.CONFIRM_WINDOW, Ok, "type", "information_dialog", "parameter", "text"),
                    R(F.TUTOR, Ok, "id", "4", "exclusive", false, "toqueue", false) }));
                // The scenes from here on get no rows, so only their own form is checked.
                Scene(S.CREDITS_SCENE, F.CREDITS);
                // Level 10 is set before the challenge scene loads, for the same reason level 1
                // was set before the board.
                user.CurrentLevelNumber = 10; // a challenge
                Scene(S.MATCH3_CHALLANGE, F.CHALLENGE_MAIN_MENU);
                Scene(S.SPLASH_SCENE, F.SPLASH_WINDOW);
            }
            finally { Console.SetOut(console); }
            _failures.AddRange(Enum.GetValues<F>().Where(f => f != F.NONE && !_tried.Contains(f)).Select(f => f + ": not tried"));
            Assert.True(_failures.Count == 0, string.Join("\n", _failures));
        }

        /// <summary>Goes to the scene as the game does (through the loading scene), checks its own form, then tries each row.</summary>
        void Scene(S scene, F main, IEnumerable<(F form, string close, object[] data)> rows = null)
        {
            // The scene load is one step, so a wrong scene, a form that is not shown, or errors
            // printed while loading are all reported under "<scene> loads".
            Step(scene + " loads", () =>
            {
                _gm.GameFlow.TransitToScene(scene);
                // Up to 600 zero-length frames are run until the target scene is current and its
                // UI creator is ready. TEMP_WINDOW counts as tried if it was seen at any point. If
                // the scene never becomes ready, the loop ends and the check below reports the
                // scene actually current.
                for (int i = 0; i < 600 && !(_gm.GameFlow.GetCurrentScene() == scene && _gm.GameFlow.IsUICreatorReady()); i++, Frames(0f))
                    if (Shown(F.TEMP_WINDOW))
                        _tried.Add(F.TEMP_WINDOW);
                Frames(0.5f);
                // The main form is counted as tried whether or not it showed; a form that did not
                // show is reported through the failure text instead.
                _tried.Add(main);
                S now = _gm.GameFlow.GetCurrentScene();
                // A wrong scene takes precedence over "not shown". The result is computed before
                // the long wait, so a form that leaves by itself afterwards is not held against
                // it.
                string failure = now != scene ? "scene is " + now : Shown(main) ? null : "not shown";
                Frames(6f); // the splash and the credits go on to the main menu by themselves meanwhile
                return failure;
            });
            // A null rows argument becomes an empty array, so such scenes only run the load step.
            // Each row's step name lists its data, for example "MAP SHOP {tab, gold}".
            foreach (var row in rows ?? new (F, string, object[])[0])
                Step(scene + " " + row.form + " {" + string.Join(", ", row.data) + "}", () => OpenAndClose(row.form, row.close, row.data));
        }

        /// <summary>
        /// This is false both when GetFormFromID gives null and when the object is inactive
        /// anywhere up its hierarchy.
        /// </summary>
        bool Shown(F form) => _gm.GameFlow.GetFormFromID(form)?.activeInHierarchy == true;

        string OpenAndClose(F id, string close, object[] data)
        {
            // Recorded before opening, so a form that fails still counts as tried.
            _tried.Add(id);
            _gm.Settings.User.Tutorials = id == F.TUTOR; // a hint shows only with tutorials on
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = id;
            // The pairs are copied from index 0 in steps of two. Point(5, "normal") gives level 5,
            // type normal, x 0, y 0. A lone trailing element would be skipped by the i + 1 bound.
            for (int i = 0; i + 1 < data.Length; i += 2)
                e.Data[(string)data[i]] = data[i + 1];
            _gm.EventManager.CallOnOpenFormNeededEvent(e);
            Frames(1f);
            GameObject go = _gm.GameFlow.GetFormFromID(id);
            if (go == null || !go.activeInHierarchy)
                return "not shown";
            // The component is looked up by the class name that CLASS_NAMES stores at the form
            // id's integer value.
            Component form = go.GetComponent(UIConsts.CLASS_NAMES[(int)id]);
            // A null close name calls Hide through BaseUIController, and an empty one calls
            // nothing, leaving the form to close itself. Any other name invokes that parameterless
            // instance method, whether it is public or not.
            if (close == null)
                ((BaseUIController)form).Hide();
            else if (close != "")
                form.GetType().GetMethod(close, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(form, null);
            Frames(3f);
            // activeSelf is checked, not activeInHierarchy, so the form's own object must have
            // been switched off. Otherwise the message names the close that was tried, such as
            // "not hidden by Hide".
            return go.activeSelf ? "not hidden by " + (close == "" ? "itself" : close ?? "Hide") : null;
        }

        /// <summary>Runs a step; what it returns or throws and the errors the game prints meanwhile are failures.</summary>
        void Step(string name, Func<string> step)
        {
            // This is the log's length before the step, so that only this step's output is scanned
            // for errors.
            int start = _log.GetStringBuilder().Length;
            string failure;
            try { failure = step(); }
            catch (Exception ex) { failure = (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).ToString(); }
            string[] lines = _log.ToString().Substring(start).Split('\n');
            // At most the first two lines containing Error: or Exception are kept. Each is
            // reported with up to four following lines, indented under it.
            var errors = lines.Select((l, i) => (l, i)).Where(p => p.l.Contains("Error:") || p.l.Contains("Exception")).Take(2)
                .Select(p => string.Join("\n    ", lines.Skip(p.i).Take(5)));
            if (failure != null || errors.Any())
                _failures.Add(name + ": " + string.Join("\n  ", new[] { failure }.Where(f => f != null).Concat(errors)));
            // windows that a close opened (an initiator reopened) or that waited for it close before the next row
            for (int i = 0; i < 5 && GameFlow.CurrentActiveWindowId != F.NONE; i++, Frames(1f))
                _gm.GameFlow.GetFormFromID(GameFlow.CurrentActiveWindowId).GetComponent<BaseUIController>().Hide();
        }
    }
}
