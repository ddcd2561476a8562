/*
 * Checks, end to end, the host's first start and its save file. Each test gets a fresh prefs path,
 * runs the host on it one or more times, and asserts on the combined output, on the screens
 * printed by each screen command and on the file itself. A second run on the same path shows what
 * the first session saved being read back.
 */
using System.IO;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    public class HostTests
    {
        [Fact]
        public void FirstStartSavesNewSettingsAndShowsTheMainMenu()
        {
            string prefs = HostProcess.NewPrefs();
            // The two screen commands give screens[0] before the guest choice and screens[1] after
            // it, so the connect window must be gone and the new-user window shown.
            string output = HostProcess.Run(prefs, "wait 5", "screen", Guest, "wait 1", "screen");
            string[] screens = Screens(output);

            Assert.Contains("No saved settings found", output);
            Assert.Contains("main_menu", screens[0]);
            Assert.Contains("connect_facebook_window", screens[0]);
            Assert.DoesNotContain("connect_facebook_window", screens[1]);
            Assert.Contains("new_user_window", screens[1]);
            Assert.DoesNotContain("Exception", output);
            Assert.True(File.Exists(prefs));
        }

        [Fact]
        public void NewUserWithATypedNameIsSavedAndLoadedBack()
        {
            string prefs = HostProcess.NewPrefs();
            string first = HostProcess.Run(prefs, "wait 5", Guest, "wait 1", "type " + NameField + " Alice", "click " + NameOk, "wait 1", "screen");
            // This uses the same prefs path, so the second run starts from the first run's save,
            // with no settings message and no new-user window.
            string second = HostProcess.Run(prefs, "wait 5", "screen");

            Assert.Contains("Welcome, Alice!", first);
            Assert.DoesNotContain("No saved settings found", second);
            Assert.Contains("Welcome, Alice!", second);
            Assert.DoesNotContain("new_user_window", second);
        }

        [Fact]
        public void ASaveOfAnOlderStructureIsUpgradedAndLoaded()
        {
            string prefs = Save();
            // The settings sit as compressed JSON under strings/SilverTale inside the prefs file.
            // They are unpacked, set to the older StructureVersion 82 and packed back, so the host
            // has to upgrade them when it loads.
            JsonNode file = JsonNode.Parse(File.ReadAllText(prefs));
            JsonNode settings = JsonNode.Parse(GZipHelper.Decompress((string)file["strings"]["SilverTale"]));
            settings["StructureVersion"] = 82;
            file["strings"]["SilverTale"] = GZipHelper.Compress(settings.ToJsonString());
            File.WriteAllText(prefs, file.ToJsonString());
            string output = HostProcess.Run(prefs, "wait 5", "screen");

            // Each upgrade step must appear in the output, and the saved player must still be
            // welcomed by name after both steps.
            Assert.Contains("XX->83", output);
            Assert.Contains("83->84", output);
            Assert.Contains("Welcome, Alice!", output);
        }
    }
}
