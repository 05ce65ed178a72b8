/*
 * Manages the connection side of downloads: tasks register data resources here, and timers on the
 * update engine's timer axis drive the opening of pipes on those resources. Start must run before
 * anything happens, and Stop removes the timers again. Every second, the connect tick first drops
 * resources whose pipes are no longer opening from the pending list, then opens new pipes until
 * the pending list reaches the cap (8 by default). Every five minutes, the retry tick reopens one
 * closed pipe per resource for tasks that are not yet complete. The pending list is shared by both
 * paths, so together they limit how many connections are opening at once.
 */
using System;
using System.Collections.Generic;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
    /** 链接调度
    */
    public class CConnectDispatcher : Singleton<CConnectDispatcher>, ITimerHandler
    {  
        /// <summary>
        /// Timer ids and their intervals share one enum: the ids are 1, 2 and 3, and the intervals
        /// are in milliseconds. OnTimer casts the id back into this enum to pick the action.
        /// </summary>
        public enum EMTimerInfo
		{
            Connect_Timer   = 1,
            Connect_Interval = 1000,

            Retry_Timer     = 2,
            Retry_Interval = 5*60*1000,

			Abandon_Timer   = 3,
			Abandon_Interval = 10*1000,
		};
	
		public CConnectDispatcher()
		{
			m_PendingList = new List<IDataResource>();
			m_TaskMap = new Dictionary<IDispatchableTask, List<IDataResource>>();
            // The cap on pending entries is compared against m_PendingList.Count, not against the
            // number of distinct resources.
            m_nMaxPending = 8;
			m_PendingListTemp = new List<int>();
		}

		// 全局
		public Boolean Start()
		{
            Help_Update.GetTimerAxis().AddTimer(this, (int)EMTimerInfo.Connect_Timer, (int)EMTimerInfo.Connect_Interval, "CConnectDispatcher Connect_Timer");
            // 5*60*1000 = 300000 ms, so the retry tick runs far less often than the connect tick.
            Help_Update.GetTimerAxis().AddTimer(this, (int)EMTimerInfo.Retry_Timer, (int)EMTimerInfo.Retry_Interval, "CConnectDispatcher Retry_Timer");
            Help_Update.GetTimerAxis().AddTimer(this, (int)EMTimerInfo.Abandon_Timer, (int)EMTimerInfo.Abandon_Interval, "CConnectDispatcher Abandon_Timer");
            return true;
		}
		public void Stop()
		{
            Help_Update.GetTimerAxis().RemoveTimer(this, (int)EMTimerInfo.Connect_Timer);
            Help_Update.GetTimerAxis().RemoveTimer(this, (int)EMTimerInfo.Retry_Timer);
            Help_Update.GetTimerAxis().RemoveTimer(this, (int)EMTimerInfo.Abandon_Timer);
            
		}
        public void OnTimer(TimerInfo ti)
        {
            EMTimerInfo emTimerInfo = (EMTimerInfo)ti.timerId;
            switch (emTimerInfo)
            {
                case EMTimerInfo.Connect_Timer:
                    {
                        // 检查处于输入输出状态的连接
                        CheckPendingConnect();

                        // Pruning runs first, so pipes that finished opening since the last tick
                        // free their slots before new connections are counted against the cap.
                        ConnectNewResource();
                    }
                    break;
                case EMTimerInfo.Retry_Timer:
                    {
                        RetryDisconnectedResource();
                    }
                    break;
                case EMTimerInfo.Abandon_Timer:
                    {
                        AbandonResource();
                    }
                    break;
            }
        }


		// 任务
		public void AddResource(IDispatchableTask task, IDataResource resource)
		{
			List<IDataResource> list = null;
			// The first resource added for a task creates its list. The same resource added twice
			// is stored twice.
			if (!m_TaskMap.TryGetValue(task, out list))
			{
				list = new List<IDataResource>();
				m_TaskMap.Add(task, list);
			}
			list.Add(resource);
		}
		public void RemoveResource(IDispatchableTask task, IDataResource resource)
		{
            List<IDataResource> list;                                                     
			if (m_TaskMap.TryGetValue(task, out list))
			{
				list.Remove(resource);
				// A task with no resources left is dropped from the map, so the timer passes no
				// longer visit it.
				if (list.Count <= 0)
				{
					m_TaskMap.Remove(task);
				}
			}

            // The resource leaves the pending list even if the task was not found. List.Remove
            // drops only the first matching entry.
            m_PendingList.Remove(resource);
		}
		public void SetHalfConnLimit(uint value)
		{
			// A value of 0 makes ConnectNewResource and RetryDisconnectedResource return at once,
			// before they open any pipe.
			m_nMaxPending = value;
		}
		private void ConnectNewResource()
		{
            foreach (KeyValuePair<IDispatchableTask, List<IDataResource>> pairs in m_TaskMap)
            {
                List<IDataResource> list = pairs.Value;
                for (int i = 0; i < list.Count; ++i)
                {
                    IDataResource resource = list[i];
                    // 无力连接
					if (m_PendingList.Count >= m_nMaxPending)  
					{
						// This return ends the whole pass, not just the current task. Tasks later
						// in dictionary order wait for the next tick.
						return;  
					}
					
					// 不连废弃的
					uint taskid = 0;

					// The id passed here is always 0.
					if (resource.IsAbandon(taskid))
					{
						continue; 
					}
					
					
                    // 连接管道数量小于规定最大连接数
                    if (resource.GetPipeCount() < resource.GetMaxPipeAllow())
                    {
                        // CreatePipe may return null. Only a pipe that was actually created and
                        // opened adds a pending entry.
                        IDataPipe pipe = resource.CreatePipe();
                        if (pipe != null)
                        {
                          pipe.Open();
                          m_PendingList.Add(resource);
                        }
						
						// 性能分析导致缓慢，主要表现在http的传输速度
						string type = resource.GetID();
						type = type.ToUpper();

						// An ID containing "HTTP" in any letter case gets a second pipe opened in
						// the same tick, and each opened pipe adds its own pending entry. The cap
						// is checked only before each resource, so with 7 pending and a cap of 8,
						// an HTTP resource brings the count to 9.
						if(type.Contains("HTTP"))
						{
							IDataPipe pipeA = resource.CreatePipe();
							if (pipeA != null)
							{
								pipeA.OnMessage(2, 1);  
								pipeA.Open();
								m_PendingList.Add(resource);
							}
						}

						
						
					}
                }						
            }
		}
		

		/// <summary>
		/// Resources whose pipes are no longer opening leave the pending list, so they stop
		/// counting toward the cap. They stay with their task, which releases them.
		/// </summary>
		private void CheckPendingConnect()
		{
			for (int i = 0; i < m_PendingList.Count; ++i)
			{
				IDataResource resource = m_PendingList[i];
				// A resource counts as still opening if any of its pipes is in the opening state
				// in the download direction. A resource with no pipes leaves the list.
				Boolean bStillOpening = false;
				for (uint j = 0; j < resource.GetPipeCount(); ++j)
				{
					IDataPipe pipe = resource.GetPipePtr(j);
                    if (pipe.GetPipeState(EMPIPE_DIR.PIPE_DIR_DOWNLOAD) == EMPIPE_STATE.PIPE_STATE_OPENING)
					{
						bStillOpening = true;
						break;
					}
				}
				if (!bStillOpening)
				{
					// Indices are saved in ascending order, which is what the backward removal
					// loop below depends on.
					m_PendingListTemp.Add(i);
				}
			}

			// Removed from the highest saved index down, so the lower ones stay valid.
			for (int i = m_PendingListTemp.Count - 1; i >= 0; --i)
			{
				m_PendingList.RemoveAt(m_PendingListTemp[i]);
			}
			// The scratch list is a field reused on every tick, so it has to be emptied here.
			m_PendingListTemp.Clear();
		}
		// redownload


        private void RetryDisconnectedResource()
        {
            foreach (KeyValuePair<IDispatchableTask, List<IDataResource>> pairs in m_TaskMap)
            {                
                // 1. 如果任务已经完成，则不调度							
				//2. 先找出关闭的连接，看是否可抢连
				IDispatchableTask task = pairs.Key;
				// Only a task whose data manager reports all data complete is skipped. A null task
				// or a null data manager is still scanned.
				if (task != null && task.GetDataManagerPtr() != null && task.GetDataManagerPtr().IsAllCompleted())
				{
					continue;
				}
			
                List<IDataResource> list = pairs.Value;                
                for (int i = 0; i < list.Count; ++i)
                {
                    // The cap is checked before each resource, and hitting it ends the whole retry
                    // pass.
                    if (m_PendingList.Count >= m_nMaxPending)
                    {
                        return;
                    }
					
                    IDataResource resource = list[i];
                    for (uint j = 0; j < resource.GetPipeCount(); ++j)
                    {
                        IDataPipe pipe = resource.GetPipePtr(j);
                        if (pipe.GetPipeState(EMPIPE_DIR.PIPE_DIR_DOWNLOAD) == EMPIPE_STATE.PIPE_STATE_CLOSED)
                        {
                            pipe.Open();
                            m_PendingList.Add(resource);
                            // Only the first closed pipe of each resource is reopened, so one
                            // retry tick adds at most one pending entry per resource.
                            break;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Download pipes in the error state are closed and deleted unless their upload side is
		/// still transferring.
		/// </summary>
		private void DispatchPieceToDownload()
		{
		    foreach (KeyValuePair<IDispatchableTask, List<IDataResource>> pairs in m_TaskMap)
			{
                List<IDataResource> list = pairs.Value;
                for (int i = 0; i < list.Count; ++i)
                {
                    IDataResource resource = list[i];
                    // Resources that already had no pipes are skipped here, so the abandon step
                    // below applies only to resources that lost all their pipes in this sweep.
                    if (resource.GetPipeCount() == 0)
                    {
                        continue;
                    }
                    for (uint j = 0; j < resource.GetPipeCount(); ++j)
                    {
                        IDataPipe pipe = resource.GetPipePtr(j);
                        if (pipe.GetPipeState(EMPIPE_DIR.PIPE_DIR_DOWNLOAD) == EMPIPE_STATE.PIPE_STATE_ERROR)
                        {
                            if (pipe.GetPipeState(EMPIPE_DIR.PIPE_DIR_UPLOAD) != EMPIPE_STATE.PIPE_STATE_TRANSFERING)
                            {
                                pipe.Close();
                                resource.DeletePipe(pipe);
                            }
                        }
                    }
                    if (resource.GetPipeCount() == 0)
                    {
                        resource.Abandon(1);
                    }
                }
			}
		}

		private void AbandonResource()
		{
            
		}

        /// <summary>
        /// Each task maps to its own list of resources.
        /// </summary>
        Dictionary<IDispatchableTask, List<IDataResource>> m_TaskMap;			// 1 : N

	    /// <summary>
	    /// Holds one entry per opened pipe, so a resource can appear more than once.
	    /// </summary>
	    List<IDataResource> m_PendingList;                  // 在处于连接状态的连接

		uint m_nMaxPending;								// 支持并发连接数					
			
		List<int> m_PendingListTemp;						// 暂存待会要去掉的

	

    }

}
