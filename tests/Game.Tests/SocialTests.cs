/*
 * The social jobs: the leaderboard (23), friends and requests to them (24), a real-money purchase
 * refused as unpaid (18) and a level's statistics posted to the stats server (27). Whole flows run
 * the host as a separate process; the others drive the game's classes in this process. The tests
 * share the engine and the SOCIAL_FILE setting, so they run one at a time, after the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using com.shephertz.app42.paas.sdk.csharp;
using LeaderBoard;
using Social;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// DisableParallelization makes xUnit run this collection's tests one after another and apart
    /// from the parallel collections. These tests change process-wide state
    /// (SocialNetwork.FilePath, App42LocalStore.FilePath, the SOCIAL_FILE and ZSTAT_URL environment
    /// variables and the GameManager singleton), and another test running at the same time would
    /// see it.
    /// </summary>
    [CollectionDefinition("Social", DisableParallelization = true)]
    public class SocialCollection
    {
    }

    /// <summary>
    /// xUnit makes a new SocialTests for each test and calls Dispose after it, even when an
    /// assertion threw, so the fields below hold the state from before that one test.
    /// </summary>
    [Collection("Social")]
    public class SocialTests : IDisposable
    {
        /// <summary>
        /// These are read when the instance is constructed, before the test body changes the static
        /// paths. Dispose writes both back, so the next test starts on the original files.
        /// </summary>
        private readonly string _socialFile = SocialNetwork.FilePath;
        private readonly string _app42File = App42LocalStore.FilePath;
        /// <summary>
        /// Only LogIn sets this. Tests that run the host as a separate process leave it null, and
        /// Dispose then skips the logout.
        /// </summary>
        private GameManager _game;

        /// <summary>The game in this process logs out and finds the networks where they were.</summary>
        public void Dispose()
        {
            if (_game != null)
            {
                // This logs the shared singleton out, so the next in-process test does not start
                // already logged in to this test's network.
                _game.Facebook.ClearUserDataFB();
            }
            // This runs after the logout, so any work the logout does on the network still goes to
            // this test's file before the path is switched back.
            SocialNetwork.FilePath = _socialFile;
            App42LocalStore.FilePath = _app42File;
        }

        /// <summary>
        /// The callback discards both the result and any exception. A seeding call that fails is
        /// noticed only later, when the scores the test reads back are wrong.
        /// </summary>
        private class NoAnswer : App42CallBack
        {
            public void OnSuccess(object response) { }
            public void OnException(Exception e) { }
        }

        /// <summary>A social network file: the player, two friends who play and one who doesn't.</summary>
        private static string SocialFile(string me, string anna, bool signedIn)
        {
            // Each file gets its own GUID name in "N" form (32 hex digits, no dashes), so tests
            // never share a file. Nothing here deletes the file.
            string path = Path.Combine(Path.GetTempPath(), "social-test-" + Guid.NewGuid().ToString("N") + ".json");
            // The JSON is built by concatenation, and the ids and names go in unescaped, so
            // callers pass only hex ids from NewId. Boris and Clara get me + "-b" and me + "-c",
            // which keeps them unique whenever me is. Clara's playsGame false is what puts her on
            // the play window as an invite and keeps her out of select_friends_window.
            File.WriteAllText(path, "{\"player\": {\"id\": \"" + me + "\", \"name\": \"Bob\"}, \"signedIn\": " + (signedIn ? "true" : "false") + ","
                + " \"friends\": [{\"id\": \"" + anna + "\", \"name\": \"Anna\", \"playsGame\": true},"
                + " {\"id\": \"" + me + "-b\", \"name\": \"Boris\", \"playsGame\": true},"
                + " {\"id\": \"" + me + "-c\", \"name\": \"Clara\", \"playsGame\": false}]}");
            return path;
        }

        private static string NewId()
        {
            // The id is the first 12 hex digits of a new GUID. Because each test uses fresh ids,
            // scores and requests stored under earlier ids cannot mix into its results.
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static string RunHost(string socialFile, string prefs, params string[] commands)
        {
            string old = Environment.GetEnvironmentVariable("SOCIAL_FILE");
            // The variable is set in this process only while Run is in progress, so the host
            // process started inside Run inherits it.
            Environment.SetEnvironmentVariable("SOCIAL_FILE", socialFile);
            try
            {
                return HostProcess.Run(prefs, commands);
            }
            finally
            {
                // This puts back the earlier value even if Run throws. A null value removes the
                // variable, so later tests do not keep pointing at this file.
                Environment.SetEnvironmentVariable("SOCIAL_FILE", old);
            }
        }

        /// <summary>The logged-in player Bob, on the map, with the play window of level 1 open.</summary>
        private static readonly string[] ToPlayWindow =
        {
            "wait 8", "click UICanvas/main_menu/ButtonPlay", "wait 30",
            "click UICanvas/horse_selection/ButtonHorse_0", "wait 2",
            "type UICanvas/input_window/InputWindowFon/InputField Star", "wait 2",
            "click Points/point_1", "wait 3",
        };

        /// <summary>The game in this process, logged in to the network of socialFile.</summary>
        private GameManager LogIn(string socialFile)
        {
            // A fresh prefs file keeps a player saved by an earlier in-process test out of this
            // one.
            PlayerPrefs.FilePath = HostProcess.NewPrefs();
            // The same singleton serves every in-process test. Keeping a reference to it here is
            // what lets Dispose log it out.
            GameManager gm = _game = Singleton<GameManager>.Instance;
            // The game is logged out before the path changes, because the singleton may still be
            // logged in to a previous test's network.
            gm.Facebook.ClearUserDataFB();
            // The path must be set before Login, because the login is made to the network that
            // this file describes.
            SocialNetwork.FilePath = socialFile;
            gm.Facebook.Login();
            // 0.05 s at 60 frames a second rounds to 3 frames, which is enough engine time for the
            // login to finish before the check.
            Saves.Frames(0.05f);
            Assert.True(gm.Facebook.IsLoggedIn());
            return gm;
        }

        [Fact]
        public void Job23_WonLevelScoreIsSavedAndRankedWithFriends()
        {
            string me = NewId(), anna = NewId();
            // A fresh local store means only the scores this test saves are on the board. Dispose
            // restores the previous path.
            App42LocalStore.FilePath = Path.Combine(Path.GetTempPath(), "app42-test-" + NewId() + ".json");
            GameManager gm = LogIn(SocialFile(me, anna, false));

            // Anna's game saved her score on level 1 earlier.
            ServiceAPI app42 = new ServiceAPI("key", "secret");
            // The game "level_1" is created before Anna's score is saved to the board of the same
            // name.
            app42.BuildGameService().CreateGame("level_1", "Level 1", new NoAnswer());
            app42.BuildScoreBoardService().SaveUserScore("level_1", anna, 2000, new NoAnswer());

            // Bob wins level "1" with a score of 1500. After a few frames, the ranking for group 1
            // is requested.
            gm.Player.OnWinLevel("1", 2, false, 1500);
            Saves.Frames(0.05f);
            LeaderboardManager.getLeaderboardPositionByGroup(1);
            Saves.Frames(0.05f);

            Assert.Equal(1500, LeaderboardManager.currentScore);
            Assert.Equal(2000, gm.Facebook.FriendsList.Single(f => f.name == "Anna").currentScore);
            // Boris plays the game but has no saved score, so his current score reads 0, while
            // Anna's 2000 comes from the store.
            Assert.Equal(0, gm.Facebook.FriendsList.Single(f => f.name == "Boris").currentScore);
        }

        [Fact]
        public void Job24_LoginInTheConnectWindowShowsFriendsInPlayAndSelectFriendsWindows()
        {
            // A new player logs in from the connect window; the session lasts into the next start.
            string social = SocialFile(NewId(), NewId(), false), prefs = HostProcess.NewPrefs();
            // Both runs share the same social file and prefs. The first logs in from the connect
            // window, and the second, starting again on those files, relies on the session from
            // the first.
            string login = RunHost(social, prefs, "wait 5", "click UICanvas/connect_facebook_window/PlayFacebook", "wait 2", "screen");
            string output = RunHost(social, prefs,
                ToPlayWindow.Concat(new[] { "screen", "click UICanvas/play_window/ButtonSendAll", "wait 2", "screen" }).ToArray());

            Assert.Contains("Social network login: Succesfull", login);
            Assert.Contains("FacebookLogo", Saves.Screens(login)[0]);
            Assert.Contains("Welcome, Bob!", Saves.Screens(login)[0]);
            // The search starts at the first printed play_window. If it is missing, IndexOf
            // returns -1 and Substring throws, which fails the test.
            string play = output.Substring(output.IndexOf("  play_window"));
            Assert.Contains("NameText text=\"Clara\"", play);
            Assert.Contains("PointsText text=\"Invite\"", play);
            // This text runs to the end of the output. The window is the one that ButtonSendAll
            // opened, and it lists only the friends whose playsGame is true.
            string select = output.Substring(output.IndexOf("  select_friends_window"));
            Assert.Contains("FriendName text=\"Anna\"", select);
            Assert.Contains("FriendName text=\"Boris\"", select);
            Assert.DoesNotContain("FriendName text=\"Clara\"", select);
        }

        [Fact]
        public void Job24_ALoggedInPlayerWithAnUnreadableSaveGetsNewSettings()
        {
            string prefs = HostProcess.NewPrefs();
            // The SilverTale string is plain text rather than the compressed JSON that Saves.Edit
            // decompresses, so the game cannot read the save.
            File.WriteAllText(prefs, "{\"ints\": {\"SettingsVersion\": 100}, \"floats\": {}, \"strings\": {\"SilverTale\": \"not a save\"}}");
            // signedIn is true here, so the player starts out logged in.
            string output = RunHost(SocialFile(NewId(), NewId(), true), prefs, "wait 5", "screen");

            Assert.Contains("creating new settings", output);
            Assert.Contains("main_menu", Saves.Screens(output)[0]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job24_LifeAndArtifactSentToAFriend()
        {
            string me = NewId(), anna = NewId();
            GameManager gm = LogIn(SocialFile(me, anna, false));
            UserData player = gm.Player;
            // The player holds two copies, so one is still there after sending, as the count
            // assertion checks.
            player.AddArtefactItem(GameData.FirstArtefact, 2);
            // Sending the artifact spends this single trade ticket, which is why the test expects
            // 0 afterwards.
            player.TradeTickets = 1;

            // Friends are named here by display name. The check below uses Anna's id.
            gm.Facebook.SendLife(new System.Collections.Generic.List<string> { "Anna" });
            gm.Facebook.SendArtifact(new System.Collections.Generic.List<string> { "Anna" }, GameData.FirstArtefact);

            Assert.False(player.IsReceiverHaveFreeLife(anna));
            Assert.Equal(1, player.GetArtefactItemsCount(GameData.FirstArtefact));
            Assert.Equal(0, player.TradeTickets);
            // The requests are written into the network file that LogIn set, which is how the test
            // checks both sends.
            string kept = File.ReadAllText(SocialNetwork.FilePath);
            Assert.Contains("\"type\": \"life\"", kept);
            Assert.Contains("\"data\": \"" + GameData.FirstArtefact + "\"", kept);
        }

        [Fact]
        public void Job18_RemoveAdsPurchaseIsRefusedAsUnpaid()
        {
            string output = RunHost(SocialFile(NewId(), NewId(), false), HostProcess.NewPrefs(),
                "wait 8", Saves.Guest, "wait 1", "type UICanvas/new_user_window/NewUserWindowFon/InputField Bob", "wait 1",
                "click UICanvas/new_user_window/NewUserButtonOkForce", "wait 3",
                "click UICanvas/main_menu/ButtonPlay", "wait 30",
                "key A", "wait 2", "click UICanvas/remove_ads_window/RemoveAdsBuy", "screen", "wait 2");

            // The screen is taken straight after the buy click, before any wait, while
            // purchase_fader is still up.
            Assert.Contains("purchase_fader", Saves.Screens(output)[0]);
            Assert.Contains("reason=PaymentDeclined", output);
            Assert.DoesNotContain("Purchased:", output);
        }

        [Fact]
        public void Job27_AWonLevelsStatisticsArePostedToTheStatsServer()
        {
            // Binding to port 0 makes the system pick a free port. The listener is stopped, and
            // the number is reused for the HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://localhost:" + port + "/");
            server.Start();
            try
            {
                // Only the first request is captured. Its body is read, and then the response is
                // closed so the game's request can finish.
                Task<string> post = server.GetContextAsync().ContinueWith(t =>
                {
                    string body = new StreamReader(t.Result.Request.InputStream).ReadToEnd();
                    t.Result.Response.Close();
                    return body;
                });
                // Level 1 won with the cheats (they show the statistic window's send button), then sent.
                Environment.SetEnvironmentVariable("ZSTAT_URL", "http://localhost:" + port + "/stat/poststat.php?");
                string output = HostProcess.Run(Saves.Save(), new[] { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6",
                    "click Points/point_1", "wait 2", "click UICanvas/play_window/PlayWindowPlayButton", "wait 8" }
                    .Concat("cheatswin".Select(c => "key " + c)).Concat(new[] { "wait 15",
                    "click UICanvas/statistic_window/StatisticWindowSendServerButton", "wait 300" }).ToArray());

                // The host run has already returned here. The wait allows up to 10 seconds for the
                // captured post to finish.
                Assert.True(post.Wait(10000));
                Assert.Contains("levelnumber=1", post.Result);
                Assert.Contains("iswin=1", post.Result);
                Assert.Contains("Craftmatch", post.Result);
                Assert.Contains("Send statistic to server Ok!", output);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZSTAT_URL", null);
                server.Stop();
            }
        }
    }
}
