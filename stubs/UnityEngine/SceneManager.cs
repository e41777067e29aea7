// Stand-in for UnityEngine.SceneManagement: the start registers each build index's scene as the code
// that builds it; a load replaces the loaded scene (keeping what DontDestroyOnLoad keeps) or, additive,
// adds to it. Asynchronous loads complete at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<KeyValuePair<AsyncOperation, Action>> pending = new List<KeyValuePair<AsyncOperation, Action>>();

        static SceneManager()
        {
            Frames.EndOfFrame += CompletePending;
            Frames.OnReset += pending.Clear;
        }

        /// <summary>Registers the scene of a build index, as the build settings list it.</summary>
        public static void Register(int buildIndex, Action build) { scenes[buildIndex] = build; }

        public static void LoadScene(int buildIndex) { LoadScene(buildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int buildIndex, LoadSceneMode mode)
        {
            if (!scenes.TryGetValue(buildIndex, out Action build))
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in Frames.Roots)
                    if (!go.persistent) Frames.DestroyNow(go);
            Frames.Suspend();
            build();
            Frames.Resume();
        }

        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Action>(operation, () => LoadScene(buildIndex, mode)));
            return operation;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(int buildIndex) { return false; }

        static void CompletePending()
        {
            var loads = pending.ToArray();
            pending.Clear();
            foreach (var load in loads)
            {
                load.Value();
                load.Key.isDone = true;
            }
        }
    }
}
