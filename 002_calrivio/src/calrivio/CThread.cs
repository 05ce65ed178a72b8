/*
 * Provides a double-buffered queue, a lock over Monitor and a task runner. CSwappingList lets
 * producers Add to a front list under CMutex while the consumer takes from a back list, and the
 * two lists are swapped when the back one runs empty. It tracks the pending count with
 * Interlocked. CTaskThread runs an IRunning task through a delegate's BeginInvoke, whose
 * completion callback ends the call. WorkerThreadPool, a singleton, makes one CTaskThread per
 * added task and keeps them in a list.
 */
namespace calrivio {
using System.Collections.Generic;
using System.Threading;
using calrivio.Common;
using System;

namespace FileSystem {
    /// <summary>
    /// 双缓冲交换队列
    /// </summary>
    public class CSwappingList<T> {
        static int s_last_trace = 0;
        public CSwappingList() {
            m_frontList = new List<T>();
            m_backList = new List<T>();
            m_frontMutex = new CMutex();
            m_nCount = 0;
        }
        ~CSwappingList() {
            if (m_frontList != null) {
                m_frontList.Clear();
            }
            if (m_backList != null) {
                m_backList.Clear();
            }
        }
        /// <summary>
        /// The count rises before the item is in the list, so Get may see a positive count, find
        /// nothing and return false. The return value reads the front list's Count after unlocking.
        /// </summary>
        public int Add(T obj) {
            Interlocked.Increment(ref m_nCount);
            m_frontMutex.Lock();
            m_frontList.Add(obj);
            m_frontMutex.Unlock();
            return m_frontList.Count;
        }
        /// <summary>
        /// Items come out in Add order: a whole front batch moves over at once and is drained from
        /// index 0 before the next swap. Only Add and Swap take the lock, and the back list is read
        /// outside it.
        /// </summary>
        public bool Get(out T obj) {
            if (!(m_nCount > 0)) {
                obj = default(T);
                return false;
            }
            // Logs a backlog warning when more than 1000 items wait and at least 10000
            // GetTickCount units have passed since the last warning; s_last_trace is static, so
            // every list of the same T shares it.
            if (m_nCount > 1000 && Api.GetTickCount() - s_last_trace > 10000) {
                s_last_trace = Api.GetTickCount();
                Help_Update.WarningLn("The queues that packet blocking" + m_nCount);
            }
            if (m_backList == null) {
                TRACE.ErrorLn("CSwappingList Get:m_backList==null");
                obj = default(T);
                return false;
            }
            if (!(m_backList.Count > 0)) {
                // The lists swap only when the back list is empty, so newer items never overtake
                // older back items.
                Swap();
            }
            if (!(m_backList.Count > 0)) {
                obj = default(T);
                return false;
            }
            try {
                Interlocked.Decrement(ref m_nCount);
            } catch (Exception ex) {
                TRACE.ErrorLn("CSwappingList Get:" + ex.Message);
            }
            obj = m_backList[0];
            try {
                m_backList.RemoveAt(0);
            } catch (Exception ex) {
                TRACE.ErrorLn("CSwappingList RemoveAt:" + ex.Message);
                obj = default(T);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The pending count kept by Add and Get, read without locking.
        /// </summary>
        public int Count() {
            return m_nCount;
        }

        public void Clear() {
            m_backList.Clear();
            m_frontList.Clear();
        }
        private void Swap() {
            m_frontMutex.Lock();
            List<T> temp = m_backList;
            m_backList = m_frontList;
            m_frontList = temp;
            m_frontMutex.Unlock();
        }
        private List<T> m_frontList;
        private List<T> m_backList;
        private CMutex m_frontMutex;
        private int m_nCount;
    }

    /// <summary>
    /// 互斥锁: Lock and Unlock must come in pairs on one thread; the same thread may lock again.
    /// </summary>
    public class CMutex {
        public CMutex() {

        }

        ~CMutex() {

        }

        /// <summary>
        /// Locks on the CMutex instance itself, so any other code that locks the same object waits
        /// as well.
        /// </summary>
        public void Lock() {
            Monitor.Enter(this);
        }

        public void Unlock() {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// 线程类
    /// </summary>
    public class CTaskThread {
        public delegate bool TaskDelegate(IRunning task);
        public CTaskThread() {
            m_pDelegate = _dispatch;
            m_AsyncResult = null;
        }
        ~CTaskThread() {
            if (m_AsyncResult != null && m_pDelegate != null) {
                m_pDelegate.EndInvoke(m_AsyncResult);
                m_AsyncResult = null;
            }
            m_pDelegate = null;
        }
        /// <summary>
        /// Ends any earlier call first, which waits until that task has finished. It then starts
        /// the task asynchronously with End as the completion callback and always returns true.
        /// </summary>
        public bool Spawn(IRunning task, int priority = 0) {
            if (m_AsyncResult != null) {
                m_pDelegate.EndInvoke(m_AsyncResult);
                m_AsyncResult = null;
            }
            if (m_pDelegate == null) {
                m_pDelegate = _dispatch;
            }
            // BeginInvoke runs _dispatch, which calls task.Run and returns true, off the calling
            // thread; m_pDelegate is passed as the callback state.
            m_AsyncResult = m_pDelegate.BeginInvoke(task, End, m_pDelegate);
            return true;
        }
        private bool _dispatch(IRunning task) {
            task.Run();
            return true;
        }
        /// <summary>
        /// Completion callback that ends the call through Release.
        /// </summary>
        private void End(IAsyncResult result) {
            Release();
        }
        /// <summary>
        /// m_pDelegate is set to null after this; a later Spawn on the same instance creates it
        /// again.
        /// </summary>
        private void Release() {
            if (m_AsyncResult != null && m_pDelegate != null) {
                m_pDelegate.EndInvoke(m_AsyncResult);
                m_AsyncResult = null;
            }
            m_pDelegate = null;
        }
        private TaskDelegate m_pDelegate;
        private IAsyncResult m_AsyncResult;

        public class WorkerThreadPool : Singleton<WorkerThreadPool> {
            private List<CTaskThread> m_workerList;
            /// <summary>
            /// On finalization each worker's pending call is ended, which waits for any running
            /// task.
            /// </summary>
            ~WorkerThreadPool() {
                if (m_workerList == null) {
                    return;
                }
                for (int i = 0; i < m_workerList.Count; i++) {
                    m_workerList[i].Release();
                }
                m_workerList.Clear();
            }
            /// <summary>
            /// Each task gets its own CTaskThread. The list is created on the first call, and
            /// entries stay in it after their tasks end.
            /// </summary>
            private CTaskThread Add(IRunning task, int priority = 0) {
                if (m_workerList == null) {
                    m_workerList = new List<CTaskThread>();
                }
                CTaskThread worker = new CTaskThread();
                if (!worker.Spawn(task, priority))
                    return null;
                m_workerList.Add(worker);
                return worker;
            }
            public void Remove(CTaskThread thread) {

            }
            /// <summary>
            /// Returns 0 before the first Add, and afterwards the number of workers held in the
            /// list.
            /// </summary>
            public int GetThreadCount() {
                if (m_workerList == null) {
                    return 0;
                }
                return m_workerList.Count;
            }
            public WorkerThreadPool() { }
        }
    }
}
}
