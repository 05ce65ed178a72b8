using System.Collections;
using System.Collections.Generic;

namespace calrivio
{
    /// <summary>
    /// Yielded by a coroutine to resume on the next frame.
    /// </summary>
    public class WaitForOneFrame
    {
    }

    /// <summary>
    /// Yielded by a coroutine to run the given enumerator to its end before it resumes.
    /// </summary>
    public class WaitForIEnumerator
    {
        public IEnumerator m_enumerator;

        public WaitForIEnumerator(IEnumerator enumerator)
        {
            m_enumerator = enumerator;
        }
    }

    public enum RunnablePriority
    {
        PRI_NORMAL,
        PRIORITY_MAX,
    }

    /// <summary>
    /// An operation that CoroutinePoolExecutor runs as a coroutine.
    /// </summary>
    public interface IRunnable
    {
        IEnumerator OnExcute();
        void OnCanceled();
        bool CanCancel();
    }

    /// <summary>
    /// Runs coroutines on the host's thread: the host calls Tick once a frame, and each running
    /// coroutine goes on until it yields null, a WaitForOneFrame or any other value. A yielded
    /// WaitForIEnumerator is run inside the same step, and its caller resumes when it ends.
    /// </summary>
    public class CoroutineManager : Singleton<CoroutineManager>
    {
        private List<Stack<IEnumerator>> m_running = new List<Stack<IEnumerator>>();
        private List<Stack<IEnumerator>> m_started = new List<Stack<IEnumerator>>();
        private List<Stack<IEnumerator>> m_startedFirst = new List<Stack<IEnumerator>>();
        private int m_nFrames = 0;
        private int m_nFpsTick = 0;
        private float m_fFps = 0;

        public void Start(IEnumerator routine)
        {
            Start(routine, false);
        }

        /// <summary>
        /// With bFirst the coroutine is stepped before the ones already running.
        /// </summary>
        internal void Start(IEnumerator routine, bool bFirst)
        {
            if (routine == null)
                return;
            Stack<IEnumerator> stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (bFirst)
                m_startedFirst.Add(stack);
            else
                m_started.Add(stack);
        }

        /// <summary>
        /// Steps every running coroutine once; the host calls it each frame.
        /// </summary>
        public void Tick()
        {
            CountFrame();
            // Coroutines started since the last frame join here, so a coroutine that starts
            // another one during a step does not change the list being stepped.
            m_running.InsertRange(0, m_startedFirst);
            m_running.AddRange(m_started);
            m_startedFirst.Clear();
            m_started.Clear();

            for (int i = 0; i < m_running.Count; )
            {
                if (Step(m_running[i]))
                    i++;
                else
                    m_running.RemoveAt(i);
            }
        }

        /// <summary>
        /// Frames counted by Tick over the last second or more; 0 before the first second.
        /// </summary>
        public float GetFps()
        {
            return m_fFps;
        }

        private void CountFrame()
        {
            int now = Api.GetTickCount();
            if (m_nFrames == 0 && m_nFpsTick == 0)
                m_nFpsTick = now;
            m_nFrames++;
            int passed = now - m_nFpsTick;
            if (passed >= 1000)
            {
                m_fFps = m_nFrames * 1000f / passed;
                m_nFrames = 0;
                m_nFpsTick = now;
            }
        }

        /// <summary>
        /// Advances one coroutine until it waits for the next frame; false once it has ended.
        /// </summary>
        private static bool Step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                WaitForIEnumerator nested = top.Current as WaitForIEnumerator;
                if (nested != null)
                {
                    if (nested.m_enumerator != null)
                        stack.Push(nested.m_enumerator);
                    continue;
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Runs IRunnable operations as coroutines of CoroutineManager; PRIORITY_MAX ones are stepped
    /// before the others.
    /// </summary>
    public class CoroutinePoolExecutor
    {
        public void ExcuteOperation(IRunnable runnable, RunnablePriority priority)
        {
            if (runnable == null)
                return;
            CoroutineManager.Instance.Start(runnable.OnExcute(), priority == RunnablePriority.PRIORITY_MAX);
        }
    }
}
