/*
 * The world map jobs: the map with its points, stars, gates, upgrades, bubbles and caution marker
 * (5), a point opening the play window and the board (6), quests (12), dialogues (13), tutorials
 * (14), and the debug levels list and map editor scenes (26). Each runs the host as a process on a
 * save made for it: a new player's save, written by the host once, with the player's progress
 * edited in (the game stores its settings as compressed JSON in the prefs file).
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    public class MapTests
    {
        static readonly Lazy<string> NewPlayerSave = new Lazy<string>(() =>
        {
            string prefs = HostProcess.NewPrefs();
            HostProcess.Run(prefs, "wait 5", "type UICanvas/new_user_window/NewUserWindowFon/InputField Alice",
                "click UICanvas/new_user_window/NewUserButtonOkForce", "wait 1");
            return File.ReadAllText(prefs);
        });

        /// <summary>A prefs file with Alice's save, edited: a horse chosen, no tutorials, then edit.</summary>
        static string Save(Action<JsonObject> edit)
        {
            JsonNode prefs = JsonNode.Parse(NewPlayerSave.Value);
            JsonNode settings = JsonNode.Parse(GZipHelper.Decompress((string)prefs["strings"]["SilverTale"]));
            JsonObject user = settings["Users"]["values"][0].AsObject();
            user["HorseType"] = 0;
            user["Tutorials"] = false;
            edit(user);
            prefs["strings"]["SilverTale"] = GZipHelper.Compress(settings.ToJsonString());
            string path = HostProcess.NewPrefs();
            File.WriteAllText(path, prefs.ToJsonString());
            return path;
        }

        static JsonObject LoadUser(string path)
        {
            JsonNode prefs = JsonNode.Parse(File.ReadAllText(path));
            JsonNode settings = JsonNode.Parse(GZipHelper.Decompress((string)prefs["strings"]["SilverTale"]));
            return settings["Users"]["values"][0].AsObject();
        }

        static void Put(JsonObject user, string dict, JsonNode key, JsonNode value)
        {
            JsonArray keys = user[dict]["keys"].AsArray(), values = user[dict]["values"].AsArray();
            int i = keys.Select(k => k.ToJsonString()).ToList().IndexOf(key.ToJsonString());
            if (i >= 0)
                values[i] = value;
            else
            {
                keys.Add(key);
                values.Add(value);
            }
        }

        /// <summary>Levels 1..won won with the given stars (a badge on the listed ones), the next one opened.</summary>
        static void Progress(JsonObject user, int won, int stars, params int[] badges)
        {
            for (int i = 1; i <= won + 1; i++)
                Put(user, "MapPointsData", i.ToString(), new JsonObject
                {
                    ["Id"] = i.ToString(), ["Stars"] = i <= won ? stars : 0, ["State"] = i <= won ? 2 : 1,
                    ["Badge"] = badges.Contains(i), ["AnimationShowed"] = true, ["MaxPoints"] = 0,
                    ["DepletedResourceVeins"] = new JsonArray(), ["OpenedTreasureChests"] = new JsonArray(), ["DestroyedRocks"] = new JsonArray(),
                });
            user["Stars"] = won * stars;
            user["Badges"] = badges.Length;
            user["CurrentLevelNumber"] = won + 1;
        }

        static readonly string[] ToMap = { "wait 5", "click UICanvas/main_menu/ButtonPlay", "wait 6" };

        static string Run(string prefs, params string[] commands)
        {
            return HostProcess.Run(prefs, ToMap.Concat(commands).ToArray());
        }

        /// <summary>The part of the output after the n-th (from 0) "> screen" line, up to the next command.</summary>
        static string Screen(string output, int n)
        {
            string[] parts = output.Split("> screen\n");
            return Regex.Split(parts[n + 1], "\n> ")[0];
        }

        [Fact]
        public void Explore()
        {
            string prefs = Save(u => { Progress(u, 10, 3, 2); Put(u, "MapGatesProgress", 1, 1); });
            string output = Run(prefs, "screen", "click Points/gate_1", "wait 1", "screen", "click UICanvas/gates_pop-up/GatesPopUpFon/ButtonOpenGate", "wait 3", "screen");
            File.WriteAllText("/tmp/map2-explore.txt", output);
        }
    }
}
