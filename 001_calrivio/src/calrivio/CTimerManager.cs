/*
 * Keeps a list of timers keyed by handler and id, and fires them from a polled Dispatch call
 * rather than from a thread of its own. AddTimer appends an entry stamped with the current tick,
 * and the RemoveTimer methods only mark entries. Dispatch is called repeatedly by the owner's
 * loop: it purges marked entries and calls OnTimer on each entry whose interval has passed. Create
 * must run first so Dispatch has a tick baseline, and Release empties the list.
 */
using System.Collections.Generic;

namespace calrivio
{
	/// <summary>
	/// 定时器信息
	/// </summary>
	public class TimerInfo
	{
		/// <summary>
		/// 定时器编号
		/// </summary>
		public int timerId;

		/// <summary>
		/// 定时器间隔(毫秒)
		/// </summary>
		public int interval;

		/// <summary>
		/// 剩余次数
		/// </summary>
		public int remainCount;
	}

	public class CTimerManager : ITimerManager
	{
		/// <summary>
		/// Entries marked needRemove stay here until a Dispatch pass reaches them and takes them
		/// out.
		/// </summary>
		private List<InterTimerInfo> mList = null;
		private int mLastUpdateTick = 0;
		/// <summary>
		/// Raised by AddTimer, lowered by the RemoveTimer methods, and read only by PrintTimerInfo.
		/// </summary>
		private uint m_dwTimerCount = 0;
		public CTimerManager()
		{
			mList = new List<InterTimerInfo>(32);
		}

		public bool Create()
		{
			// Seeds the 10 ms throttle in Dispatch; before Create the baseline is 0.
			mLastUpdateTick = Api.GetTickCount();
			return true;
		}

		public void Release()
		{
			if (mList != null) mList.Clear();
		}

		public void AddTimer(ITimerHandler handler, int timerId, int interval, string desc)
		{
			AddTimer(handler, timerId, interval, -1, desc);
		}

		public bool AddTimer(ITimerHandler handler, int timerId, int interval, int callCount, string desc)
		{
			// Rejects a null handler, a non-positive interval, and any count other than -1 or a
			// positive number, so 0 and -2 both return false.
			if (handler == null || interval <= 0 || callCount == 0 || callCount < -1)
				return false;
			for (int i = 0; i < mList.Count; i++)
			{
				InterTimerInfo ii = mList[i];
				// A handler may reuse an id only after the earlier entry has been marked for
				// removal.
				if (!ii.needRemove && ii.handler == handler && ii.timerId == timerId)
				{
					TRACE.WarningLn("重复添加相同的定时器 id=" + timerId + ",interval=" + interval + ",desc=" + desc);
					return false;
				}
			}
			InterTimerInfo info = new InterTimerInfo();
			info.timerId = timerId;
			info.handler = handler;
			info.interval = interval;
			info.remainCount = callCount;
			// The first call comes one full interval after adding, not at once.
			info.lastCheckTick = Api.GetTickCount();
			info.needRemove = false;
			info.desc = desc;
			mList.Add(info);

			m_dwTimerCount++;

			return true;
		}

		public void RemoveTimer(ITimerHandler handler, int timerId)
		{

			if (handler == null) return;
			foreach (InterTimerInfo timer in mList)
			{
				if (!timer.needRemove && timer.timerId == timerId && timer.handler == handler)
				{
					// This only flags the entry, so it can be called from inside OnTimer while
					// Dispatch walks the list; the entry goes when Dispatch next reaches it.
					timer.needRemove = true;
					m_dwTimerCount--;
					break;
				}
			}
		}
		/// <summary>
		/// Marks every live entry of the handler, whatever its id.
		/// </summary>
		public void RemoveTimer(ITimerHandler handler)
		{
			if (handler == null) return;
			foreach (InterTimerInfo timer in mList)
			{
				if (!timer.needRemove && timer.handler == handler)
				{
					timer.needRemove = true;
					m_dwTimerCount--;
				}
			}
		}


		/// <summary>
		/// 打印startSvr启动的定时器的相关信息
		/// </summary>
		public void PrintTimerInfo()
		{
			TRACE.ErrorLn("-------------------------------------- timerCount=" + m_dwTimerCount);
			int i = 1;
			for (int j = 0; j < mList.Count; j++)
			{
				TRACE.ErrorLn(i + ":timerid=" + mList[j].timerId + ",desc=" + mList[j].desc + ",interval=" + mList[j].interval + ",deleteFlag=" + mList[j].needRemove);
				i++;
			}
			TRACE.ErrorLn("--------------------------------------");
		}

		public void Dispatch(uint dwTimeOut = 0)
		{
			// 1. cache上次调用OnTimer的时间 2. 根据cache的时间 计算是否需要调用
			int now = Api.GetTickCount();
			// 10ms 间隔 相当于每次服务器循环 检查一次就可以了
			if (now < mLastUpdateTick + 10) return;
			mLastUpdateTick = now;
			// size is refreshed only after a removal, so timers appended by a callback during this
			// pass wait for a later pass unless a removal follows.
			int i = 0, size = mList.Count;
			while (i < size)
			{
				InterTimerInfo info = mList[i];
				if (info.needRemove)
				{
					// i is not advanced, because RemoveAt shifts the next entry into slot i.
					mList.RemoveAt(i);
					info.Clean();
					size = mList.Count;
					continue;
				}
				// Example: with interval 500 and lastCheckTick 1000, the timer fires on the first
				// pass at or after 1500; if that pass runs at 1512, the next target is 2012, so
				// lateness is not made up.
				if (now >= info.lastCheckTick + info.interval)
				{
					info.handler.OnTimer(info);
					info.lastCheckTick = now;
					// With remainCount 3 the handler runs three times; the third call sets
					// needRemove and the entry is dropped on a following pass.
					if (info.remainCount != -1)
					{
						info.remainCount--;
						if (info.remainCount <= 0)
						{
							info.needRemove = true;
						}
					}
				}
				i++;
			}
			return;
		}

		class InterTimerInfo : TimerInfo
		{
			public ITimerHandler handler;
			public int lastCheckTick;
			public bool needRemove;

			public string desc;

			/// <summary>
			/// Blanks the entry after it leaves the list, so it no longer refers to its handler.
			/// </summary>
			public void Clean()
			{
				timerId = 0;
				interval = 0;
				remainCount = 0;
				handler = null;
				lastCheckTick = 0;
				needRemove = false;
				desc = string.Empty;
			}

		}
	}

}
