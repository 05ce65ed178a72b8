/*
 * Collects finished asynchronous operations in a queue and runs them on whichever thread calls
 * DispatchCallback, then gives each registered worker a turn. RequestCallback enqueues items and
 * AddCallbackWorker orders workers, putting priority workers at the front. DispatchCallback runs
 * and releases queued items until the queue is empty or a time limit is hit. It returns false when
 * items are left over or a worker reports unfinished work, so the caller should dispatch again.
 * m_bNotifyed is cleared at the start of each dispatch and raised again, when notification is
 * enabled, if work remains.
 */
using System;
using System.Collections.Generic;

namespace calrivio.FileSystem
{
    public class CallbackDispatcher : Singleton<CallbackDispatcher>
    {
        //异步结果队列
        CSwappingList<CallbackObject> m_ResultList = null;

        //回调工作队列
        
        System.Collections.Generic.List<ICallbackWorker> m_WorkerList = null;

        //触发异步操作完成事件
        object m_hEventHandle = null;
        /// <summary>
        /// Only the bool constructor sets this flag; the default constructor leaves it false, so
        /// m_bNotifyed is then never raised.
        /// </summary>
        bool m_bEventNotify = false;
        //避免反复通知,减少中断
        bool m_bNotifyed = false;

        /*
         *  构造函数
         */
        public CallbackDispatcher()
        {
            m_bNotifyed = false;
            m_ResultList = new CSwappingList<CallbackObject>();
            m_WorkerList = new List<ICallbackWorker>();
        }
        public CallbackDispatcher(bool notify)
        {
            m_bEventNotify = notify;
            m_bNotifyed = false;
            m_ResultList = new CSwappingList<CallbackObject>();
            m_WorkerList = new List<ICallbackWorker>();
        }
        //析构函数
        ~CallbackDispatcher()
        {
        }
        //
        // 获取回调分发器回调事件
        //
        public object GetEventHandle()
        {
            return m_hEventHandle;
        }

        //
        // 请求新的回调对象
        // 
        // 参数
        //  context 异步请求
        //
        public void RequestCallback(CallbackObject context)
        {
            if (context != null)
            {
                m_ResultList.Add(context);
            }

            //PC端模拟
            if (m_bEventNotify && !m_bNotifyed)
            {
                // The flag is raised at most once between dispatches, because DispatchCallback
                // clears it before draining the queue.
                m_bNotifyed = true;
            }
        }

        //
        // 添加新的回调处理器
        // 
        // 参数
        //  worker 回调处理器
        //
        public void AddCallbackWorker(ICallbackWorker worker)
        {
            // A positive priority inserts at index 0, so later priority workers run before earlier
            // ones, for example adding A(0), B(1), C(2) yields C, B, A; others append in
            // registration order.
            if (worker.GetHandlePriority() > 0)
                m_WorkerList.Insert(0, worker);
            else
                m_WorkerList.Add(worker);
        }

        //
        // 删除指定的回调处理器
        // 
        // 参数
        //  worker 回调处理器
        //
        public void RemoveCallbackWorker(ICallbackWorker worker)
        {
        }

        //
        // 处理异步回调事件,根据传入的时间决定检查返回值
        // 
        // 参数
        //  timeout 超时时间,为0时回调所有操作完成后退出
        //
        // 返回值
        //	true   处理完所有
        //  false  有事件未处理
        //
        public bool DispatchCallback(int timeout)
        {
            bool bRetVal = true;
            m_bNotifyed = false;

            int dwStartTicked = Api.GetTickCount();

            //需要处理的回调结果
            CallbackObject context = null;
            int dwPassed = 0;
            while (m_ResultList.Get(out context))
            {
                if (null == context)
                {
                    // 这里不应该break，如果break，用户的访问请求就会饿死。
                    continue;
                }
                //调用回调
                context.Run();

                context.Release();

                // Elapsed time is checked only after a callback finishes, so at least one item
                // runs and a long callback is never cut short; with timeout 20 and 8 ms callbacks
                // the pass stops after the third (24 >= 20), while timeout 0 skips this check.
                dwPassed = Api.GetTickCount() - dwStartTicked;
                // 超过指定时间或处理数量,以限制回调函数影响整体性能
                if (timeout != 0 && timeout <= dwPassed)
                {
                    // 事件未处理完成
                    bRetVal = false;
                    break;
                }

                //
                // 当大量异步消息回调的时候，需要处理完核心层的消息
                //
                if (m_ResultList.Count() > 100 && (dwPassed >= 50))
                {
                    // 事件未处理完成
                    bRetVal = false;
                    // The backlog check applies even when timeout is 0: more than 100 queued items
                    // after 50 ms ends the pass early.
                    break;
                }
            }

            //无效工作者
            bool bRemoveNeeded = false;
            // Indices are collected in ascending order and removed back to front below, so each
            // removal leaves the earlier indices valid.
            List<int> RemoveIndexLists = new List<int>();

            int idx = 0;
            while (idx < m_WorkerList.Count)
            {
                ICallbackWorker worker = m_WorkerList[idx];
                if (null == worker)
                {
                    bRemoveNeeded = true;
                    RemoveIndexLists.Add(idx);
                    idx++;
                    continue;
                }

                // Each worker receives the same fixed value 1, plus 128 if it has priority or 10
                // otherwise.
                uint dwWorkerResult = 1;

                // 设定下级处理器分发标记
                if (false == worker.HandleCallback(
                                dwWorkerResult,
                                (worker.GetHandlePriority() > 0 ? 128u : 10u)
                                )
                   )
                {
                    // A worker reporting false marks the pass incomplete, but the remaining
                    // workers still run.
                    bRetVal = false;
                }
                idx++;
            }

            if (!bRetVal)
            {
                // Raises the notification flag again when work remains, so the next request does
                // not set it a second time.
                if (m_bEventNotify && !m_bNotifyed)
                {
                    m_bNotifyed = true;
                }
            }

            if (bRemoveNeeded)
            {
                for (int i = RemoveIndexLists.Count - 1; i >= 0; i--)
                {
                    m_WorkerList.RemoveAt(RemoveIndexLists[i]);
                }
            }

            return bRetVal;
        }
    }
}
