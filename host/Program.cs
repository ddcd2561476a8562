/*
 * The start: plays the engine's part for the game. It registers a builder for each scene that
 * UIConsts.SCENE_NAMES names, loads the first one, runs frames of 1/60 s of game time and takes
 * commands from standard input, one a line (see README).
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        string prefs = "prefs.json";
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--prefs" && i + 1 < args.Length)
                prefs = args[++i];

        Start(prefs);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Commands.Run(line))
                break;
        }
        return 0;
    }

    /// <summary>Registers the scenes, loads the first one and runs its first frame.</summary>
    public static void Start(string prefsFile)
    {
        PlayerPrefs.FilePath = Path.GetFullPath(prefsFile);
        Scenes.Register();
        Prefabs.Make();
        SceneManager.LoadScene(UIConsts.SCENE_NAMES[0]);
        Engine.Step(FrameTime);
    }

    public static void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames && !Application.QuitRequested; i++)
            Engine.Step(FrameTime);
    }

    public static float ParseFloat(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
