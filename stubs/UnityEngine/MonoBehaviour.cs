// Stand-in for the Unity engine: scripts, their messages found by reflection, and their coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        internal bool awoken;
        internal bool started;
        private bool m_enableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts the routine even when the object is inactive; Unity logs an error and does
            // not start it.
            Coroutine coroutine = new Coroutine(this, routine);
            Frames.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Frames.coroutines.ToArray())
            {
                if (c.owner == this) c.Stop();
            }
        }

        internal override void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !m_enableSent && !destroyed)
            {
                m_enableSent = true;
                Send("OnEnable");
            }
        }

        internal override void Deactivate()
        {
            // This also runs when only the script is disabled, so disabling it stops its
            // coroutines here; in Unity, disabling the script alone leaves them running.
            StopAllCoroutines();
            if (m_enableSent)
            {
                m_enableSent = false;
                Send("OnDisable");
            }
        }

        internal override void Destroyed()
        {
            if (awoken)
            {
                Send("OnDestroy");
            }
        }

        internal void CallStart()
        {
            started = true;
            if (Send("Start") is IEnumerator routine)
            {
                StartCoroutine(routine);
            }
        }

        // As in Unity, an exception a message throws is logged and the frame goes on.
        internal object Send(string message)
        {
            MethodInfo method = Find(GetType(), message);
            try
            {
                return method == null ? null : method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
                return null;
            }
        }

        // The message is looked up in the class, then in its base classes, whatever its access.
        private static MethodInfo Find(Type type, string message)
        {
            lock (s_messages)
            {
                if (!s_messages.TryGetValue((type, message), out MethodInfo method))
                {
                    for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    s_messages[(type, message)] = method;
                }
                return method;
            }
        }
    }
}
