// Stand-in for the Unity engine: the frame loop that Unity's player runs. Not a Unity type.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Frames
    {
        internal const float Step = 1f / 30f;

        internal static int frameCount;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static List<Action> s_later = new List<Action>();

        // Raised by Reset, so stand-ins can clear their static state.
        internal static event Action Resetting;

        // Runs n frames of 1/30 s; ends early once Application.Quit was called.
        public static void Run(int n)
        {
            for (int i = 0; i < n && !Application.quitRequested; i++)
            {
                RunFrame();
            }
        }

        // Destroys everything and zeroes time, for tests.
        public static void Reset()
        {
            // Again while a destroyed script's OnDestroy made new objects.
            while (GameObject.All.Count > 0)
            {
                foreach (GameObject go in GameObject.All.ToArray())
                {
                    Object.DestroyImmediate(go);
                }
            }
            frameCount = 0;
            coroutines.Clear();
            s_later.Clear();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.quitRequested = false;
            SceneManager.Reset();
            Resetting?.Invoke();
        }

        // Runs the action at the start of the next frame, as a service answers.
        internal static void Later(Action action)
        {
            s_later.Add(action);
        }

        private static void RunFrame()
        {
            SceneManager.LoadPending();
            frameCount++;
            List<Action> now = s_later;
            s_later = new List<Action>();
            foreach (Action action in now)
            {
                action();
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (mb && !mb.started && mb.awoken && mb.isActiveAndEnabled) mb.CallStart();
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (mb && mb.started && mb.isActiveAndEnabled) mb.Send("Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready) c.Step();
            }
        }

        private static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.All.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb) list.Add(mb);
                }
            }
            return list;
        }
    }
}
