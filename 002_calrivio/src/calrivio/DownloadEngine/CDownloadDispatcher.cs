/*
 * Splits each download task's missing data into 16 KiB pieces and hands them out to the task's
 * data pipes. A task gets a DISPATCH_INFO when its first pipe is added and loses it when its last
 * pipe is removed; that pipe's waiting ranges go back to the undownloaded set. After Start
 * registers the timers, the dispatch timer drives DispatchAll. Dispatch refreshes the task's
 * undownloaded ranges and then tops up each pipe in list order. Pieces given to one pipe are
 * subtracted from the shared set, so a later pipe in the same pass does not get the same bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
    class CDownloadDispatcher : Singleton<CDownloadDispatcher>, ITimerHandler
    {
        /// <summary>
        /// Per-task dispatch state: the pipes serving the task, the working set of ranges still to
        /// hand out, and the ranges handed out during the current pass.
        /// </summary>
        public class DISPATCH_INFO
        {
            public DISPATCH_INFO()
            {
                m_PipeList = new List<IDataPipe>();
                m_PieceBitmap = null;
                m_PriorityIndex = new Dictionary<byte, uint>();
                m_UndownloadRanges = new range_queue();
                m_PendingRanges = new range_queue();
            }

            public List<IDataPipe> m_PipeList;

            public byte[] m_PieceBitmap;

            // 某个优先级的片索引
            public Dictionary<byte, uint> m_PriorityIndex;

            public uint m_PieceSize;
            public uint m_PieceNum;

            public range_queue m_UndownloadRanges;
            public range_queue m_PendingRanges;

        }

        /// <summary>
        /// Timer ids (0 and 1) share this enum with their intervals; Start pairs each id with its
        /// interval.
        /// </summary>
        private enum EMTimerInfo
        {
            Dispatch_Timer = 0,
            Dispatch_Interval = 32,

            UpdateBitmap_Timer = 1,
            UpdateBitmap_Interval = 6 * 1000,
        };

        public const uint DISPATCH_PIECE_SIZE = 16 * 1024;

        public CDownloadDispatcher()
        {
            m_TaskMap = new Dictionary<IDispatchableTask, DISPATCH_INFO>();
        }


        /// <summary>
        /// Only the dispatch timer id does anything here; any other id, including
        /// UpdateBitmap_Timer, falls through the switch.
        /// </summary>
        public void OnTimer(TimerInfo ti)
        {
            EMTimerInfo emTimerInfo = (EMTimerInfo)ti.timerId;
            switch (emTimerInfo)
            {
                case CDownloadDispatcher.EMTimerInfo.Dispatch_Timer:
                    {
                        DispatchAll();
                    }
                    break;
	    }
        }
        public void AddPipe(IDispatchableTask task, IDataPipe pipe)
        {
            DISPATCH_INFO dispatchInfo;
            // The first pipe of a task creates its DISPATCH_INFO; later pipes join it.
            if (!m_TaskMap.TryGetValue(task, out dispatchInfo))
            {
                dispatchInfo = new DISPATCH_INFO();
            
                dispatchInfo.m_PipeList.Add(pipe);
                dispatchInfo.m_PieceSize = CDownloadDispatcher.DISPATCH_PIECE_SIZE;
                dispatchInfo.m_UndownloadRanges = task.GetDataManagerPtr().GetUndownloadRanges();
                // Rounds up so a partial last piece still counts: a total of 40000 gives (40000 +
                // 16383) / 16384 = 3 pieces.
                dispatchInfo.m_PieceNum = ((uint)task.GetDataManagerPtr().GetTotalSize() + CDownloadDispatcher.DISPATCH_PIECE_SIZE - 1) / CDownloadDispatcher.DISPATCH_PIECE_SIZE;
                dispatchInfo.m_PieceBitmap = new Byte[dispatchInfo.m_PieceNum];
                // Priority 0 starts its search at piece index 0.
                dispatchInfo.m_PriorityIndex.Add(0, 0);
                m_TaskMap.Add(task, dispatchInfo);
            }
            else
            {
                dispatchInfo.m_PipeList.Add(pipe);
            }
        }
        public void RemovePipe(IDispatchableTask task, IDataPipe pipe)
        {
            DISPATCH_INFO dispatchInfo;
            if (m_TaskMap.TryGetValue(task, out dispatchInfo))
            {
                // 将该管道上等待的数据range
                range_queue ranges = new range_queue();
                // The removed pipe's waiting ranges go back to the undownloaded set so that other
                // pipes can pick them up.
                pipe.GetWaitRecvDataRanges(ref ranges);

                // 加入未下载的range
                dispatchInfo.m_UndownloadRanges.Add(ranges);

                dispatchInfo.m_PipeList.Remove(pipe);
                // With no pipes left the task's state is dropped, and a later AddPipe rebuilds it
                // from the data manager.
                if (dispatchInfo.m_PipeList.Count <= 0)
                {
                    m_TaskMap.Remove(task);
                }
            }
        }

        public Boolean Start()
        {
            Help_Update.GetTimerAxis().AddTimer(this, (int)EMTimerInfo.Dispatch_Timer, (int)EMTimerInfo.Dispatch_Interval, "CDownloadDispatcher Connect_Timer");
            Help_Update.GetTimerAxis().AddTimer(this, (int)EMTimerInfo.UpdateBitmap_Timer, (int)EMTimerInfo.UpdateBitmap_Interval, "CDownloadDispatcher Connect_Timer");
            return true;
        }
        public void Stop()
        {
            Help_Update.GetTimerAxis().RemoveTimer(this, (int)EMTimerInfo.Dispatch_Timer);
            Help_Update.GetTimerAxis().RemoveTimer(this, (int)EMTimerInfo.UpdateBitmap_Timer);
        }

        // 为每个任务分配数据
        public void DispatchAll()
        {
            foreach (KeyValuePair<IDispatchableTask, DISPATCH_INFO> pairs in m_TaskMap)
            {
                Dispatch(pairs.Key);
            }
        }
        public void Dispatch(IDispatchableTask task)
        {
            DISPATCH_INFO dispatchInfo;
            if (m_TaskMap.TryGetValue(task, out dispatchInfo))
            {
                List<IDataPipe> pipes = dispatchInfo.m_PipeList;
                // If the working set is no larger than what was handed out in the last pass, it is
                // reloaded whole. Otherwise it is intersected with the current undownloaded
                // ranges, which removes data received since then but keeps earlier subtractions.
                if (dispatchInfo.m_UndownloadRanges.all_range_length() <= dispatchInfo.m_PendingRanges.all_range_length())
                {
                    dispatchInfo.m_UndownloadRanges = task.GetDataManagerPtr().GetUndownloadRanges();
                }
                else
                {
                    dispatchInfo.m_UndownloadRanges.same(task.GetDataManagerPtr().GetUndownloadRanges());
                }
                // Pending is rebuilt during this pass from each pipe's waiting ranges and is
                // compared at the next Dispatch.
                dispatchInfo.m_PendingRanges.clear();

                // 数据调度同步轮询调度
                for (int n = 0; n < pipes.Count; ++n)
                {
                    // Passes false because the undownloaded set was synced just above.
                    DispatchPieceToPipe(task, pipes[n], false);
                }
            }
        }
		
		// 为指定管道分配数据
        public void DispatchPieceToPipe(IDispatchableTask task, IDataPipe pipe, Boolean update)
        {
            DISPATCH_INFO dispatchInfo;
            if (m_TaskMap.TryGetValue(task, out dispatchInfo))
            {
                // 获取管道
                range_queue pipeTmpRanges = new range_queue();
                pipe.GetWaitRecvDataRanges(ref pipeTmpRanges);
                // pending ranges

                // 需要动态更新，否则会重复下载
                if (update)
                {
                    // When a single pipe is topped up outside Dispatch, the working set is first
                    // intersected with the latest undownloaded ranges.
                    dispatchInfo.m_UndownloadRanges.same(task.GetDataManagerPtr().GetUndownloadRanges());
                }

                uint pendingLength = (uint)pipeTmpRanges.all_range_length();
                // 计算管道可以测量的速度
                uint dispatchSize = dispatchInfo.m_PieceSize;
                // The target backlog is four times the measured throughput, rounded down to whole
                // pieces, with a floor of two pieces. For example, 10000 gives 40000, which rounds
                // to 32768, and 3000 gives 12000, which rounds to 0 and is raised to 32768.
                uint pipeSpeed = pipe.GetPipeThroughput(EMPIPE_DIR.PIPE_DIR_DOWNLOAD) * 4;
                pipeSpeed = (pipeSpeed / dispatchSize) * dispatchSize;
                if (pipeSpeed < (dispatchSize * 2))
                {
                    pipeSpeed = dispatchSize * 2;
                }

                // No new pieces are given to a pipe whose waiting data already meets the target.
                if (pendingLength < pipeSpeed)
                {
                    //  管道支持的数据
                    range_queue pipeRemoteDataRanges = new range_queue();
                    pipe.GetRemoteDataRanges(ref pipeRemoteDataRanges);
                    // 为了避免锁，在这里将服务器支持的数据和未下载的数据的交集求出来先
                    pipeRemoteDataRanges.same(dispatchInfo.m_UndownloadRanges);

                    // 根据优先级找到片的偏移的range
                    Dictionary<byte, uint> priorityIndex = dispatchInfo.m_PriorityIndex;
					
                    // Each priority entry adds at most one piece per call. The loop stops once the
                    // target is reached.
                    foreach (KeyValuePair<byte, uint> pairs in priorityIndex)
                    {
                        if (pendingLength >= pipeSpeed)
                        {
                            break;
                        }
						
                        uint index = pairs.Value;
                        // The offset is index × piece size. The pieces before the first range
                        // still to dispatch are done, so the priority's piece moves up to it.
                        if (pipeRemoteDataRanges.ranges().Count > 0)
                            index = Math.Max(index, (uint)(pipeRemoteDataRanges.ranges()[0].pos() / dispatchSize));
                        // The candidate is one piece-sized range starting at index × 16384.
                        range tmpRange = new range(index * dispatchSize, dispatchSize);

                        range_queue rangesFind = new range_queue();
                        // rangesFind receives only the part of that piece that the remote side has
                        // and that is still undownloaded, so it may be shorter than a whole piece
                        // or empty.
                        pipeRemoteDataRanges.same_to(tmpRange, rangesFind);
                        if (rangesFind.all_range_length() != 0)
                        {
                            pipeTmpRanges.Add(rangesFind);
                            pendingLength += (uint)rangesFind.all_range_length();
                            // Removing the piece from the local copy keeps the next priority entry
                            // from picking the same bytes.
                            pipeRemoteDataRanges.Subtract(rangesFind);

                            // 减掉这部分可以测量的长度，二次获取
                            dispatchInfo.m_UndownloadRanges.Subtract(rangesFind);
                        }
                    }
                }

				//  记录调度数据
                dispatchInfo.m_PendingRanges.Add(pipeTmpRanges);
            }
        }

        /// <summary>
        /// Holds one entry per task that has at least one pipe.
        /// </summary>
        Dictionary<IDispatchableTask, DISPATCH_INFO> m_TaskMap;


	}
}
