// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are not written; a load records the active scene,
// destroys the objects not kept by DontDestroyOnLoad (single mode) and raises sceneLoaded at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        static Scene _active = new Scene { name = "", buildIndex = -1 };
        static readonly List<(Scene scene, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(Scene, LoadSceneMode, AsyncOperation)>();
        internal static readonly List<Scene> loaded = new List<Scene>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(new Scene { name = sceneName, buildIndex = -1 }, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(new Scene { name = sceneName, buildIndex = -1 }, mode);

        static AsyncOperation Queue(Scene scene, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            _pending.Add((scene, mode, op));
            return op;
        }

        internal static void Reset()
        {
            _active = new Scene { name = "", buildIndex = -1 };
            _pending.Clear();
            loaded.Clear();
            sceneLoaded = null;
        }

        // Runs at the end of each frame: finishes the loads whose activation is allowed, in call order.
        internal static void ProcessLoads()
        {
            // Loads asked for while these load (from sceneLoaded handlers) wait for the next frame, as in Unity.
            for (int n = _pending.Count; n > 0 && _pending.Count > 0 && _pending[0].op.allowSceneActivation; n--)
            {
                var (scene, mode, op) = _pending[0];
                _pending.RemoveAt(0);
                scene.isLoaded = true;
                if (mode == LoadSceneMode.Single)
                {
                    Engine.UnloadSceneObjects();
                    loaded.Clear();
                    _active = scene;
                }
                loaded.Add(scene);
                op.isDone = true;
                Engine.Guard(() => sceneLoaded?.Invoke(scene, mode));
            }
        }
    }
}
