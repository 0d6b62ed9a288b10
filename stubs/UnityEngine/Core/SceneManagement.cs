// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and UnityEngine.AsyncOperation:
// scenes are the builders registered with StubEngine.RegisterScene; loads happen at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Complete is never called here, while Unity calls a handler added
        /// after completion right away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string _name;
        internal readonly int handle;

        /// <summary>
        /// buildIndex is ignored here, while Unity's Scene reports it through its buildIndex
        /// property.
        /// </summary>
        internal Scene(string name, int buildIndex, int handle)
        {
            _name = name;
            this.handle = handle;
        }

        public string name { get { return _name; } }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return StubEngine.ActiveScene; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int i = StubEngine.SceneIndex(sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else StubEngine.LoadScene(i, mode);
        }
        public static void LoadScene(int sceneBuildIndex) { StubEngine.LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int i = StubEngine.SceneIndex(sceneName);
            if (i >= 0) return StubEngine.LoadSceneAsync(i, mode);
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
            {
                try { h(scene, mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ClearHandlers() { sceneLoaded = null; }
    }
}
