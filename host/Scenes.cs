/*
 * The scene builders: each makes the root objects that its scene's code looks up or needs, with
 * the project's own components on them. Objects standing for the editor's content (canvases,
 * prefab-filled views) are blank placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Scenes
{
    static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>
    {
        { "StartGameScene", () => { Common(); Root("GameManager", false, typeof(GameManager)); } },
        { "MainMenu", Common },
        { "MapScene", Common },
        { "GameBoardScene", Common },
        { "GameBoardChallengeScene", Common },
        { "LevelsListScene", Common },
        { "MapeditorScene", Common },
        { "CreditsScene", Common },
        { "TempScene", () => { Common(); Root("Loading", true, typeof(LoadingScene)); } },
        { "SplashScene", Common },
    };

    public static void Register()
    {
        foreach (string name in UIConsts.SCENE_NAMES)
        {
            Action build;
            SceneManager.AddSceneBuilder(name, Builders.TryGetValue(name, out build) ? build : Common);
        }
    }

    /// <summary>The camera, the event system and the UI canvas that every scene has.</summary>
    static void Common()
    {
        GameObject camera = Root("Main Camera", false, typeof(Camera));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographic = true;
        Root("EventSystem", false, typeof(EventSystem));
        Root("UICanvas", true, typeof(Canvas));
    }

    /// <summary>A root object with the given components, a blank placeholder when asked.</summary>
    public static GameObject Root(string name, bool placeholder, params Type[] components)
    {
        var go = new GameObject(name);
        if (placeholder)
            Engine.MarkPlaceholder(go);
        foreach (Type type in components)
            go.AddComponent(type);
        return go;
    }
}
