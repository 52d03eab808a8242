// Stand-in for the Unity engine: coroutines and what they may wait on.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator m_routine;
        private object m_wait;
        private float m_resumeAt;
        private int m_stepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            m_routine = routine;
        }

        internal bool done { get; private set; }

        // A step waits at least one frame; then a WaitForSeconds waits game time, a Coroutine its end,
        // a CustomYieldInstruction while it keeps waiting.
        internal bool Ready
        {
            get
            {
                if (done || m_stepFrame >= Frames.frameCount)
                {
                    return false;
                }
                if (m_wait is WaitForSeconds)
                {
                    return Time.time >= m_resumeAt - 0.0001f;
                }
                if (m_wait is Coroutine other)
                {
                    return other.done;
                }
                if (m_wait is CustomYieldInstruction custom)
                {
                    return !custom.keepWaiting;
                }
                // Any other yielded value, an IEnumerator included, waits just one frame here;
                // Unity runs a yielded IEnumerator as a nested coroutine.
                return true;
            }
        }

        internal void Step()
        {
            m_stepFrame = Frames.frameCount;
            bool more;
            try
            {
                more = m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                more = false;
            }
            if (!more)
            {
                Stop();
                return;
            }
            m_wait = m_routine.Current;
            if (m_wait is WaitForSeconds w)
            {
                m_resumeAt = Time.time + w.seconds;
            }
        }

        internal void Stop()
        {
            done = true;
            Frames.coroutines.Remove(this);
        }
    }
}
