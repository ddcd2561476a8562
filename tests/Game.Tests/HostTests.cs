using System.IO;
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
            string output = HostProcess.Run(prefs, "wait 5", "screen");

            Assert.Contains("No saved settings found", output);
            Assert.Contains("main_menu", output);
            Assert.Contains("new_user_window", output);
            Assert.DoesNotContain("Exception", output);
            Assert.True(File.Exists(prefs));
        }

        [Fact]
        public void NewUserWithATypedNameIsSavedAndLoadedBack()
        {
            string prefs = HostProcess.NewPrefs();
            string first = HostProcess.Run(prefs, "wait 5", "type " + NameField + " Alice", "click " + NameOk, "wait 1", "screen");
            string second = HostProcess.Run(prefs, "wait 5", "screen");

            Assert.Contains("Welcome, Alice!", first);
            Assert.DoesNotContain("No saved settings found", second);
            Assert.Contains("Welcome, Alice!", second);
            Assert.DoesNotContain("new_user_window", second);
        }
    }
}
