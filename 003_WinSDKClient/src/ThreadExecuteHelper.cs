using System;
using System.Collections.Generic;
using System.Threading;

namespace WinSDK.Client
{
    /// <summary>
    /// Warn: 不要执行太长时间的任务，会阻塞线程，除非有优化措施
    /// </summary>
    public class ThreadExecuteHelper : IThreadExecuteHelper
    {
        /// <summary>
        /// 当前需要执行的方法
        /// </summary>
        private Queue<Action> _ExecuteMethod;
        /// <summary>
        /// Wakes the worker thread when work is queued; _Signal marks whether it is already set, so
        /// Set is not called on every add.
        /// </summary>
        private ManualResetEvent _SignalHandler;

        /// <summary>
        /// 线程
        /// </summary>
        private Thread _ExecuteThread;


        /// <summary>
        /// 是否需要再次同步
        /// </summary>
        private bool _Signal = true;


        /// <summary>
        /// The background thread lets the process exit without waiting for queued work.
        /// </summary>
        public ThreadExecuteHelper()
        {
            _ExecuteMethod = new Queue<Action>();
            _SignalHandler = new ManualResetEvent( false );
            _ExecuteThread = new Thread( new ParameterizedThreadStart( ExecuteWork ) );
            _ExecuteThread.IsBackground = true;
            _ExecuteThread.Start();

        }

        /// <summary>
        /// 在线程上添加任务
        /// </summary>
        /// <param name="executeMethod"></param>
        public void AddMethod( Action executeMethod )
        {
            if ( executeMethod == null )
            {
                return;
            }
            // Callers add from several threads (the UI thread and the HTTP callbacks): the queue
            // and the signal are changed under one lock, so the worker never sleeps on a queued
            // task.
            lock ( _ExecuteMethod )
            {
                _ExecuteMethod.Enqueue( executeMethod );

                if ( !_Signal )
                {
                    _Signal = true;
                    _SignalHandler.Set();
                }
            }
        }



        /// <summary>
        /// 线程逻辑
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteWork( object obj = null )
        {

            while ( true )
            {
                // Sleeps only when the queue is empty; Reset comes before WaitOne so a Set from an
                // earlier cycle does not wake it spuriously.
                bool wait;
                lock ( _ExecuteMethod )
                {
                    wait = _ExecuteMethod.Count == 0;
                    if ( wait )
                    {
                        _Signal = false;
                        _SignalHandler.Reset();
                    }
                }
                if ( wait )
                {
                    _SignalHandler.WaitOne();
                }

                Action executeMethod;

                lock ( _ExecuteMethod )
                {
                    executeMethod = _ExecuteMethod.Dequeue();
                }

                if ( executeMethod != null )
                {
                    // Each task runs asynchronously on the thread pool through delegate
                    // BeginInvoke, so the worker never waits for it and the order in which tasks
                    // finish is not kept.
                    executeMethod.BeginInvoke( ia => { }, null );
                }

            }
        }


    }
}
