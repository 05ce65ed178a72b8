/*
 * Tracks one HTTP data channel for a task: its state in each direction, the ranges in flight,
 * waiting and received, and a download speed. Open registers the pipe with the download dispatcher
 * and Close removes it; work comes in through RequestRecvData. In normal mode the next request is
 * the first range the data manager still lacks; in whole-download mode one request from position 0
 * is made and no other starts while it is pending. A request with no answer before the timeout
 * goes to OnError, which chokes the pipe and moves its in-flight ranges back to the wait queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
	public class CHttpPipe : IDataPipe
	{

		private const int PIPE_SPEED_SAMPLING = 300;

		public CHttpPipe ()
		{
			m_pResource = null;

			m_RecvedDataRanges = new range_queue();

			m_RecvingDataRanges = new range_queue();

			m_WaitRecvDataRanges = new range_queue();

			m_PipeState = new EMPIPE_STATE[(int)EMPIPE_DIR.PIPE_DIR_NUM];
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD] = EMPIPE_STATE.PIPE_STATE_CLOSED;
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_UPLOAD] = EMPIPE_STATE.PIPE_STATE_CLOSED;

			m_DownloadSpeed = new CSpeedCalculator(PIPE_SPEED_SAMPLING, 1000);

			m_dwSendTick = 0;
			m_nDataStreamPos = 0;
		}

		/// <summary>
		/// bWholeDownload picks the mode: on, one request from 0; off, requests follow the missing
		/// ranges.
		/// </summary>
		public CHttpPipe (CHttpResource pResource , bool bWholeDownload)
		{
			m_pResource = pResource;
			m_RecvedDataRanges = new range_queue();
			m_RecvingDataRanges = new range_queue();
			m_WaitRecvDataRanges = new range_queue();

			m_PipeState = new EMPIPE_STATE[(int)EMPIPE_DIR.PIPE_DIR_NUM];
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD] = EMPIPE_STATE.PIPE_STATE_CLOSED;
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_UPLOAD] = EMPIPE_STATE.PIPE_STATE_CLOSED;

			m_DownloadSpeed = new CSpeedCalculator(PIPE_SPEED_SAMPLING, 1000);

			m_dwSendTick = 0;
			m_nDataStreamPos = 0;
			m_bWholeDownload = bWholeDownload;
		}

		~CHttpPipe ()
		{
			Close();
		}

		public bool Open()
		{
			// Both directions start unchoked, and waiting or in-flight ranges left from an earlier
			// opening are cleared.
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD] = EMPIPE_STATE.PIPE_STATE_UNCHOKED;
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_UPLOAD] = EMPIPE_STATE.PIPE_STATE_UNCHOKED;
			m_WaitRecvDataRanges.clear();
			m_RecvingDataRanges.clear();

			CDownloadDispatcher.Instance.AddPipe(m_pResource.GetTask(), this);
			return true;
		}

		public bool Close()
		{
			// A pipe already closed both ways returns early, so closing twice, or finalizing a
			// never-opened pipe, doesn't reach the dispatcher or the resource.
			if (m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD] == EMPIPE_STATE.PIPE_STATE_CLOSED
				&& m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_UPLOAD] == EMPIPE_STATE.PIPE_STATE_CLOSED)
			{
				return true;
			}
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD]= EMPIPE_STATE.PIPE_STATE_CLOSED;
			m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_UPLOAD] = EMPIPE_STATE.PIPE_STATE_CLOSED;
			CDownloadDispatcher.Instance.RemovePipe(m_pResource.GetTask(), this);

			return true;
		}

		public IDataResource GetResourcePtr()
		{
			return m_pResource;
		}

		public EMPIPE_STATE GetPipeState(EMPIPE_DIR dir)
		{
			// Any direction past the known ones reads as PIPE_STATE_ERROR.
			if (dir < EMPIPE_DIR.PIPE_DIR_NUM)
			{
				return m_PipeState[(int)dir];
			}
			return EMPIPE_STATE.PIPE_STATE_ERROR;
		}

        public void GetLocalDataRanges(ref range_queue ranges)
		{
			// Returns the data manager's own done queue, not a copy.
			ranges = m_pResource.GetTask().GetDataManagerPtr().GetCompleteRanges();
		}

		public void GetRemoteDataRanges(ref range_queue ranges)
		{
			// The server is taken to have the whole file, [0, total size).
			ranges.Assignment(new range(0, m_pResource.GetTask().GetDataManagerPtr().GetTotalSize()));
		}

		public void GetRecvedDataRanges(ref range_queue ranges)
		{
			ranges = m_RecvedDataRanges;
		}

		public void GetSendedDataRanges(ref range_queue ranges)
		{
			ranges.clear();
		}

		public void GetRecvingDataRanges(ref range_queue ranges)
		{
			ranges = m_RecvingDataRanges;
		}

		public void GetSendingDataRanges(ref range_queue ranges)
		{
			ranges.clear();
		}

		/// <summary>
		/// Checks for a timed-out request first. In whole-download mode, while the stream position
		/// is below the total, the result is a fresh copy of the missing ranges passed to same()
		/// with [pos, half the rest); a total of 1000 at position 0 gives range(0, 500). The next
		/// request is also started. Otherwise the pipe's own wait queue is returned.
		/// </summary>
		public void GetWaitRecvDataRanges(ref range_queue ranges)
		{
			CheckRequestTimeout();
			if (m_bWholeDownload)
			{
				UInt64 nTotalSize = m_pResource.GetTask().GetDataManagerPtr().GetTotalSize();
				if (nTotalSize > m_nDataStreamPos)
				{
                    ranges = m_pResource.GetTask().GetDataManagerPtr().GetUndownloadRanges();
                    ranges.same(new range(m_nDataStreamPos, (nTotalSize - m_nDataStreamPos) / 2));
                    RecvNextPieceData();
                    return;
				}
			}
			ranges = m_WaitRecvDataRanges;
		}

		public void GetWaitSendDataRanges(ref range_queue ranges)
		{
			ranges.clear();
		}

		public bool RequestSendData(ref range_queue ranges)
		{
			return false;
		}

		public bool RequestRecvData(ref range_queue ranges)
		{
			// The given queue is kept by reference, not copied; a new request starts only when
			// nothing is in flight.
			m_WaitRecvDataRanges = ranges;
			if (m_RecvingDataRanges.all_range_length() == 0)
			{
				RecvNextPieceData();
			}

			return true;
		}

		public void RecvNextPieceData()
		{
			if (m_bWholeDownload)
			{
				//相当于连接速度测试,必须等上个请求结束才能钓度下一个请求
				if (m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD] == EMPIPE_STATE.PIPE_STATE_TRANSFERING || m_dwSendTick != 0)
				{
					return;
				}

				// Whole-download always restarts from position 0, with a first in-flight range of
				// 64 KiB (65536 bytes).
				m_nDataStreamPos = 0;

				// A nonzero send tick marks a pending request: CheckRequestTimeout measures from
				// it and OnError clears it.
				m_dwSendTick = (uint)Api.GetTickCount();

				//重发完整请求
				m_RecvingDataRanges.Add(new range(0, 1024*64));

				Help_Update.ErrorLn("Send request  peer[ip:" + m_pResource.GetIP() + ",port:" + m_pResource.GetPort() + "]");
			}
			else
			{
				// Normal mode: the wait queue is refreshed from the data manager's missing ranges
				// and its first range goes in flight; nothing is requested when none are missing.
				range_queue ranges = m_pResource.GetTask().GetDataManagerPtr().GetUndownloadRanges();

				m_WaitRecvDataRanges.same(ranges);

                System.Collections.Generic.List<range> ptrRanges = m_WaitRecvDataRanges.ranges();

				if (ptrRanges.Count > 0)
				{
					range range = ptrRanges[0];
					m_RecvingDataRanges.Add(range );

					m_dwSendTick = (uint)Api.GetTickCount();

					Help_Update.ErrorLn("Send request " + range.to_string() + " peer[ip:" + m_pResource.GetIP() + ",port:" + m_pResource.GetPort() + "]");
				}
			}
		}

		public void CheckRequestTimeout()
		{
			const  int TRIBBLE_DOWNLOAD_TIMEOUT = 1000*20;

			// Fires only when a request is pending longer than 20 * 1000 ticks and a range is
			// still in flight. Code 55555 is neither 6 nor in 400–599, so OnError takes its
			// choke-and-retry path.
			if (m_dwSendTick != 0 && (Api.GetTickCount() - m_dwSendTick) > TRIBBLE_DOWNLOAD_TIMEOUT)
			{
				if (m_RecvingDataRanges.all_range_length() != 0)
				{
					Help_Update.ErrorLn("Overtime without a response, retransmission request, and switching HTTP requests");
					this.OnError(55555, m_pResource.GetID());
				}
			}
		}

		/// <summary>
		/// Error 6 is ignored. Any other error leaves whole-download mode and clears the pending
		/// tick. Codes 400 to 599 mark both directions as failed. Others choke the pipe and, when
		/// ranges were in flight, move them to the wait queue and start the next request at once.
		/// </summary>
		public void  OnError(UInt32 dwError,string url)
		{
			if (dwError == 6)
			{
				return;
			}

			m_nDataStreamPos = 0;
			m_bWholeDownload = false;
			m_dwSendTick = 0;

            if (400 <= dwError && dwError < 600)
            {
            	m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD] = EMPIPE_STATE.PIPE_STATE_ERROR;
            	m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_UPLOAD] = EMPIPE_STATE.PIPE_STATE_ERROR;
            }
            else
            {
            	m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_DOWNLOAD]= EMPIPE_STATE.PIPE_STATE_CHOKED;
            	m_PipeState[(int)EMPIPE_DIR.PIPE_DIR_UPLOAD] = EMPIPE_STATE.PIPE_STATE_CHOKED;
            	
            	 TRACE.TraceLn("HTTP_Pipe::OnError" + url);
            	//更新已经接收的数据,转到待接受的数据队列中
            	if (m_RecvingDataRanges.all_range_length() != 0)
            	{
            		m_WaitRecvDataRanges.Add(m_RecvingDataRanges);
            		m_RecvingDataRanges.clear();
            		RecvNextPieceData();
            	}
            }
		}

		public UInt32 GetPipeSpeed(EMPIPE_DIR dir)
		{
			 // Upload speed is always 0.
			 if (dir == EMPIPE_DIR.PIPE_DIR_UPLOAD) return 0;
             
             return (uint)m_DownloadSpeed.SpeedValue();
		}

        public uint GetPipeThroughput(EMPIPE_DIR dir)
        {
		    if (dir == EMPIPE_DIR.PIPE_DIR_UPLOAD)
        	{
        		return 0;
        	}
            // Keeps the highest download speed seen, so the reported throughput never falls.
            m_dwPipeThroughput = Math.Max(m_dwPipeThroughput, (uint)m_DownloadSpeed.SpeedValue());
            return m_dwPipeThroughput;
        }

        public Int32 OnMessage(Int32 msg, Int32 param)
		{
			// Only the whole-download message is acted on: param 1 turns the mode on and any other
			// value turns it off. Every message returns 1.
			if (msg == (int)EMPIPE_MSG.PIPE_MSG_WHOLE_DOWNLOAD)
			{
				TRACE.TraceLn("HTTP_PIPE 整体下载");
				m_bWholeDownload = (param == 1 ? true : false);
			}
			return 1;
		}

		

		private CHttpResource m_pResource;
		private object m_hSafeHandle;
		private range_queue m_RecvedDataRanges;
		private range_queue m_RecvingDataRanges;
		private range_queue m_WaitRecvDataRanges;
		private CSpeedCalculator m_DownloadSpeed;
		private EMPIPE_STATE[] m_PipeState;
		private uint m_dwPipeThroughput;
		private uint m_dwSendTick;
		private bool m_bWholeDownload;
		private UInt64 m_nDataStreamPos;
	}
}
