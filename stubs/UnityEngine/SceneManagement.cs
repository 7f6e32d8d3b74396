// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): scenes are built by the builder the start
// registered under their name. An async load reaches 0.9 on the next frame and, once allowSceneActivation is
// true, is built and activated on the frame after; an unload sends OnDestroy and removes the scene's objects the same
// way. As in Unity, a load held before activation holds every operation queued after it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public class Scene
    {
        internal readonly List<GameObject> objects = new List<GameObject>();

        public string name { get; internal set; }
        public bool isLoaded { get; internal set; }

        public GameObject[] GetRootGameObjects() => objects.Where(obj => obj.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        internal static Scene building;

        public static int sceneCount => loaded.Count;

        public static Scene GetSceneAt(int index) => loaded[index];

        /// <summary>
        /// The start registers how each scene is built; every load builds it anew.
        /// </summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static void LoadScene(string sceneName)
        {
            var scene = new Scene { name = sceneName, isLoaded = true };
            building = scene;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                building = null;
            }
            loaded.Add(scene);
            Engine.Awaken(scene);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation(() => LoadScene(sceneName));
            operations.Add(operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation(() =>
            {
                foreach (var scene in loaded.Where(scene => scene.name == sceneName).ToList())
                {
                    Engine.Destroy(scene);
                    scene.isLoaded = false;
                    loaded.Remove(scene);
                }
            });
            operations.Add(operation);
            return operation;
        }

        internal static void Step()
        {
            foreach (var operation in operations.ToList())
            {
                operation.Step();
                if (!operation.allowSceneActivation) break;
            }
            operations.RemoveAll(operation => operation.isDone);
        }

        internal static void Reset()
        {
            operations.Clear();
            loaded.Clear();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        readonly Action complete;

        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation(Action complete) => this.complete = complete;

        internal void Step()
        {
            if (progress < 0.9f)
            {
                progress = 0.9f;
                return;
            }
            if (!allowSceneActivation) return;
            complete();
            progress = 1f;
            isDone = true;
        }
    }
}
