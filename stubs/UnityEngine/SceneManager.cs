// Stand-in for the Unity engine: scene loading. The host builds each scene's objects in sceneLoaded.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        private readonly int m_handle;

        internal Scene(int handle, string name)
        {
            m_handle = handle;
            this.name = name;
        }

        public string name { get; }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_handle == b.m_handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_handle != b.m_handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s == this;
        }

        public override int GetHashCode()
        {
            return m_handle;
        }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene in place before any LoadScene has an empty name and handle 1, whereas in Unity
        /// the first scene carries its own name.
        /// </summary>
        private static Scene s_active = new Scene(1, string.Empty);
        private static string s_pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Takes effect at the start of the next frame.
        public static void LoadScene(string sceneName)
        {
            s_pending = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return s_active;
        }

        public static Scene GetSceneByName(string name)
        {
            return name == s_active.name ? s_active : default(Scene);
        }

        internal static void LoadPending()
        {
            if (s_pending == null)
            {
                return;
            }
            string name = s_pending;
            s_pending = null;
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (go.transform.parent == null && !go.keptOnLoad) Object.DestroyImmediate(go);
            }
            s_active = new Scene(s_active.GetHashCode() + 1, name);
            sceneLoaded?.Invoke(s_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            s_active = new Scene(1, string.Empty);
            s_pending = null;
        }
    }
}
