/*
 * Starts the game host as a separate dotnet process on a given prefs file, types commands into its
 * standard input and returns everything it printed. NewPrefs gives each test its own temporary
 * prefs path. Calling Run twice on the same path starts the second session from what the first one
 * saved.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>Runs the host as a player would: a fresh process, typed commands, its output.</summary>
    public static class HostProcess
    {
        public static string NewPrefs()
        {
            // Only the path is made here; the host writes the file. The GUID in the name keeps
            // tests that run at the same time from sharing a file.
            return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
        }

        public static string Run(string prefs, params string[] commands)
        {
            // The relative Host.dll is resolved against the working directory set below, the test
            // output folder, so the host must be built beside the test assembly.
            var info = new ProcessStartInfo("dotnet", "Host.dll --prefs \"" + prefs + "\"")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            using (Process process = Process.Start(info))
            {
                // Both output streams are read asynchronously before any input is written, so a
                // host that fills an output pipe cannot stall while commands are still being sent.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                foreach (string command in commands)
                    process.StandardInput.WriteLine(command);
                // The trailing quit and the closed input end the session even when the given
                // commands do not.
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                // After 120000 ms (two minutes) the host is killed, and whatever it printed up to
                // then is still returned.
                if (!process.WaitForExit(120000))
                    process.Kill();
                // Standard error follows standard output in the result, so a check for "Exception"
                // covers both streams.
                return output.Result + error.Result;
            }
        }
    }
}
