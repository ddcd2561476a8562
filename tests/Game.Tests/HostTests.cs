using System.IO;
using Xunit;

namespace Game.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartShowsTheFirstSceneAndSavesNewSettings()
        {
            string prefs = HostProcess.NewPrefs();
            string output = HostProcess.Run(prefs, "wait 1", "screen");

            Assert.Contains("GameManager", output);
            Assert.Contains("UICanvas", output);
            Assert.DoesNotContain("Exception", output);
            Assert.True(File.Exists(prefs));
        }

        [Fact]
        public void SecondStartLoadsTheSavedUserBack()
        {
            string prefs = HostProcess.NewPrefs();
            HostProcess.Run(prefs, "wait 1");
            string output = HostProcess.Run(prefs, "wait 1");

            Assert.Contains("No saved settings found", HostProcess.Run(HostProcess.NewPrefs(), "wait 1"));
            Assert.DoesNotContain("No saved settings found", output);
        }
    }
}
