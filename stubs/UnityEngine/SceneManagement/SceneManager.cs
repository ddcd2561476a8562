/*
 * Stand-in for UnityEngine.SceneManagement.SceneManager. The host registers one builder per
 * scene name (AddSceneBuilder); the registration order gives the build index. Loading a scene
 * (at the start of the next frame, as Unity does) destroys the root objects not kept by
 * DontDestroyOnLoad, runs the builder and raises sceneLoaded.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host: registers (or replaces) the builder of a scene.</summary>
        public static void AddSceneBuilder(string name, Action build)
        {
            if (!builders.ContainsKey(name))
                names.Add(name);
            builders[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            Queue(NameOf(sceneName), null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Queue(NameOf(sceneName), new AsyncOperation());
        }

        static string NameOf(string sceneName)
        {
            foreach (string n in names)
                if (string.Equals(n, sceneName, StringComparison.OrdinalIgnoreCase))
                    return n;
            Engine.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return null;
        }

        /// <summary>Queues a load for the next frame; nothing (and a null operation) for an unknown scene.</summary>
        static AsyncOperation Queue(string name, AsyncOperation op)
        {
            if (name == null)
                return null;
            pending.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        /// <summary>Engine: at the start of a frame, loads the queued scenes that may load now (in order).</summary>
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> next = pending[0];
                if (next.Value != null)
                {
                    if (!next.Value.allowSceneActivation)
                    {
                        next.Value.progress = 0.9f;
                        return;
                    }
                }
                pending.RemoveAt(0);
                Load(next.Key);
                if (next.Value != null)
                    next.Value.Complete();
            }
        }

        static void Load(string name)
        {
            Engine.UnloadScene();
            active = new Scene(name, names.IndexOf(name));
            try
            {
                builders[name]();
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
            if (sceneLoaded == null)
                return;
            foreach (Delegate handler in sceneLoaded.GetInvocationList())
            {
                try
                {
                    ((Action<Scene, LoadSceneMode>)handler)(active, LoadSceneMode.Single);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }
    }
}
