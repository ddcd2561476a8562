/*
 * The helpers the test classes share: a new player's save, written by the host once, copied and
 * edited (the game keeps its settings as compressed JSON in the prefs file), the game's saved
 * dictionaries read and written, what the host's `screen` commands printed, and engine frames.
 * The test classes take them with `using static Game.Tests.Saves;`.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Game.Tests
{
    public static class Saves
    {
        public const string NameField = "UICanvas/new_user_window/NewUserWindowFon/InputField";
        public const string NameOk = "UICanvas/new_user_window/NewUserButtonOkForce";
        /// <summary>A new player plays as a guest in the connect window, and the new-user window opens.</summary>
        public const string Guest = "click UICanvas/connect_facebook_window/PlayGuest";

        /// <summary>The prefs file's text once a new player, Alice, is made.</summary>
        static readonly Lazy<string> NewPlayerSave = new Lazy<string>(() =>
        {
            string prefs = HostProcess.NewPrefs();
            HostProcess.Run(prefs, "wait 5", Guest, "wait 1", "type " + NameField + " Alice", "click " + NameOk, "wait 1");
            return File.ReadAllText(prefs);
        });

        /// <summary>A prefs file with Alice's save, a horse chosen and (unless tutorialsOff is false) tutorials off, then edited.</summary>
        public static string Save(Action<JsonObject> edit = null, bool tutorialsOff = true)
        {
            string path = HostProcess.NewPrefs();
            File.WriteAllText(path, NewPlayerSave.Value);
            Edit(path, user =>
            {
                user["HorseType"] = 0;
                if (tutorialsOff)
                    user["Tutorials"] = false;
                edit?.Invoke(user);
            });
            return path;
        }

        /// <summary>Edits the first player in a prefs file and writes the file back.</summary>
        public static void Edit(string prefs, Action<JsonObject> edit)
        {
            JsonNode file = JsonNode.Parse(File.ReadAllText(prefs));
            JsonNode settings = JsonNode.Parse(GZipHelper.Decompress((string)file["strings"]["SilverTale"]));
            edit(settings["Users"]["values"][0].AsObject());
            file["strings"]["SilverTale"] = GZipHelper.Compress(settings.ToJsonString());
            File.WriteAllText(prefs, file.ToJsonString());
        }

        /// <summary>The player as the game saved it.</summary>
        public static JsonObject Saved(string prefs)
        {
            JsonNode node = JsonNode.Parse(File.ReadAllText(prefs));
            return JsonNode.Parse(GZipHelper.Decompress((string)node["strings"]["SilverTale"]))["Users"]["values"][0].AsObject();
        }

        /// <summary>The value under a key of one of the player's saved dictionaries, or null.</summary>
        public static JsonNode Get(JsonObject user, string dict, string key)
        {
            JsonArray keys = user[dict]["keys"].AsArray();
            int i = keys.Select(k => k.ToJsonString().Trim('"')).ToList().IndexOf(key);
            return i >= 0 ? user[dict]["values"][i] : null;
        }

        /// <summary>Sets the value under a key of one of the player's saved dictionaries, adding the key if new.</summary>
        public static void Put(JsonObject user, string dict, JsonNode key, JsonNode value)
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

        /// <summary>A map point's saved data.</summary>
        public static JsonObject Point(int id, int stars, int state, bool badge = false, bool shown = true)
        {
            return new JsonObject
            {
                ["Id"] = id.ToString(), ["Stars"] = stars, ["State"] = state, ["Badge"] = badge, ["AnimationShowed"] = shown,
                ["MaxPoints"] = 0, ["DepletedResourceVeins"] = new JsonArray(), ["OpenedTreasureChests"] = new JsonArray(),
                ["DestroyedRocks"] = new JsonArray(),
            };
        }

        /// <summary>Levels 1..won won with the given stars (a badge on the listed ones), the next one opened.</summary>
        public static void Progress(JsonObject user, int won, int stars = 3, params int[] badges)
        {
            for (int i = 1; i <= won + 1; i++)
                Put(user, "MapPointsData", i.ToString(), Point(i, i <= won ? stars : 0, i <= won ? 2 : 1, badges.Contains(i)));
            user["Stars"] = won * stars;
            user["Badges"] = badges.Length;
            user["CurrentLevelNumber"] = won + 1;
        }

        /// <summary>What each `screen` command printed, in order (up to the next command).</summary>
        public static string[] Screens(string output)
        {
            return output.Split("> screen").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
        }

        /// <summary>The lines of a screen under the object at the given indented line, up to its next sibling.</summary>
        public static string Part(string screen, string line)
        {
            string[] lines = screen.Split('\n');
            int start = Array.FindIndex(lines, l => l == line || l.StartsWith(line + " "));
            if (start < 0)
                return null;
            int depth = line.Length - line.TrimStart().Length;
            return string.Join("\n", lines.Skip(start).TakeWhile((l, i) => i == 0 || l.Length - l.TrimStart().Length > depth));
        }

        /// <summary>Runs the engine for the given seconds at 60 frames a second (one frame at least).</summary>
        public static void Frames(float seconds)
        {
            for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds * 60f)); i++)
                UnityEngine.Engine.Step(1f / 60f);
        }
    }
}
