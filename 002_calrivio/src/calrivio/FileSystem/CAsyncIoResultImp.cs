/*
 * Holds the state of one asynchronous operation and runs the event loop that drives handlers.
 * CAsyncIoResultImp keeps the handler, device, type, error code, transferred count and
 * MAX_ASYN_IO_BUFF_COUNT buffer slots. CAsyncFileResult adds the file offset, the user data and
 * the fill position for resumed reads. CReactor queues register and unregister requests and
 * applies them from its own OnEvent, so the handler list changes only inside a HandleEvents pass.
 * Create must run before any registration.
 */
using System.Collections.Generic;
using calrivio.Common;

namespace calrivio.FileSystem
{
	//////////////////////////////////////////////////////////////////////////
	// CAsyncIoResultImp.cpp
	#region CAsyncIoResult Imp
	public class CAsyncIoResultImp : IAsyncIoResult
	{
		private IAsyncIoHandler		m_pHandler;
		private IAsyncIoDevice		m_pDevice;
		private CAsyncIoBuffer[]	m_BuffList;
		private int					m_dwBuffCount;
		private int					m_dwTransferredBytes;
		private uint				m_dwErrorCode;
		private EMAsyncIoType		m_Type;
        private bool                m_bSimulation;

		public CAsyncIoResultImp()
		{
			m_pHandler = null;
			m_pDevice = null;
            // Every result preallocates all the slot objects, so PrepareBuffer can write into slot
            // 0 without allocating the slot object.
            m_BuffList = new CAsyncIoBuffer[AsynIoFrame.MAX_ASYN_IO_BUFF_COUNT];
            for (int i = 0; i < AsynIoFrame.MAX_ASYN_IO_BUFF_COUNT; i++)
            {
                m_BuffList[i] = new CAsyncIoBuffer();
            }

			m_dwBuffCount = 0;
			m_dwTransferredBytes = 0;
			m_dwErrorCode = 0;
			m_Type = EMAsyncIoType.ASYN_IO_UNKOWN;
            m_bSimulation = false;
		}

        public CAsyncIoResultImp(
			EMAsyncIoType			opType,
			IAsyncIoHandler			handler)
		{
			m_pHandler	= handler;
            m_pDevice = null;
            m_BuffList = new CAsyncIoBuffer[AsynIoFrame.MAX_ASYN_IO_BUFF_COUNT];
            for (int i = 0; i < AsynIoFrame.MAX_ASYN_IO_BUFF_COUNT; i++)
            {
                m_BuffList[i] = new CAsyncIoBuffer();
            }

            m_dwBuffCount = 0;
			m_dwTransferredBytes = 0;
			m_dwErrorCode = 0;
			m_Type = opType;
            m_bSimulation = false;
		}

		public void		SetHandler(IAsyncIoHandler handler)
		{
			// Set-once: a second handler is ignored. Only handlers set this way get AddRef; the
			// constructor's handler does not.
			if(m_pHandler != null)
				return;
			m_pHandler = handler;
			if(m_pHandler != null)
				m_pHandler.AddRef();
		}

		public IAsyncIoHandler	GetHandler()
		{
			return m_pHandler;
		}

		public void		PrepareBuffer(int len)
		{
			// keep consistence
            for (int i = 0; i < m_dwBuffCount; i++)
                m_BuffList[i].buf = null;

			// Older buffers are dropped first. With len 0 the count becomes 0 and GetBufferList
			// returns null. Otherwise slot 0 gets a fresh array; for example, len 4096 gives count
			// 1 and a 4096-byte buffer.
			if(len == 0)
			{
				m_dwBuffCount = 0;
				return;
			}

			m_dwBuffCount	= 1;
			m_BuffList[0].buf	= new byte[len];
			m_BuffList[0].len	= len;
		}

		public void		SetBuffer(CAsyncIoBuffer[] pBuffList, int dwBuffCount)
		{
			// Counts above the slot limit are ignored silently. Otherwise the slot references are
			// replaced by the caller's objects; a count of 0 reads nothing from pBuffList, so null
			// is accepted.
			if(dwBuffCount > AsynIoFrame.MAX_ASYN_IO_BUFF_COUNT)
				return;
            for (int i = 0; i < dwBuffCount; i++)
            {
                m_BuffList[i] = pBuffList[i];
            }
			m_dwBuffCount   =   dwBuffCount;
		}

		public CAsyncIoBuffer[]	GetBufferList()
		{
			// Returns the whole slot array, not a copy sized to the count, so callers must stop at
			// GetBufferCount.
			return m_dwBuffCount==0? null : m_BuffList;
		}

		public int GetBufferCount()
		{
			return m_dwBuffCount;
		}

		public int GetTransferredBytes()
		{
			return m_dwTransferredBytes;
		}

		public void		SetTransferredBytes(int bytes)
		{
			m_dwTransferredBytes = bytes;
		}

		public bool		Success()
		{
			return m_dwErrorCode==0;
		}

		public uint	GetErrorCode()
		{
			return m_dwErrorCode;
		}

		public void		SetErrorCode(uint err)
		{
			m_dwErrorCode = err;
		}

		public IAsyncIoDevice	GetAsyncDevice()
		{
			return m_pDevice;
		}

		public void				SetAsyncDevice(IAsyncIoDevice device)
		{
			// Set-once, like SetHandler; the device gets AddRef when it is stored.
			if(m_pDevice != null)
				return;
			m_pDevice = device;
			if(m_pDevice != null)
				m_pDevice.AddRef();
		}

		public EMAsyncIoType		GetType()
		{
			return m_Type;
		}

		public void				SetType(EMAsyncIoType op_type)
		{
			m_Type = op_type;
		}

		public virtual void	Release()
		{
            // After Release the slot array is gone, so the result must not be prepared or given
            // buffers again.
            for (int i = 0; i < m_dwBuffCount; i++)
                m_BuffList[i].buf = null;
		    m_BuffList = null;
        }
	}
	#endregion

	// CAsyncFileResult.cpp
	#region CAsyncFileResult
    public class CAsyncFileResult : CAsyncIoResultImp
	{
		private int			m_dwContinueReadOffset;
		private ulong		m_nOffsetBytes;
		private object		m_objUserData;

        public CAsyncFileResult()
            : base()
		{
		}

        public CAsyncFileResult(EMAsyncIoType opType, IAsyncIoHandler handler)
            : base(opType, handler)
		{
		}

		public ulong		GetOffsetBytes()
		{
			return m_nOffsetBytes;
		}

		public void			SetOffsetBytes(ulong offset)
		{
			m_nOffsetBytes = offset;
		}

		public void			SetUserData(object userData)
		{
			m_objUserData = userData;
		}

		public object			GetUserData()
		{
			return m_objUserData;
		}

		/// <summary>
		/// Checks the offset against the byte length of the first buffer.
		/// </summary>
		public bool			SetContinueReadOffset(int offset)
		{
			// An offset equal to the buffer length is accepted and means the buffer is full; the
			// wrapper ignores the return value.
			if(	GetBufferList() == null || 
                GetBufferList()[0].len < offset )
				return false;
			m_dwContinueReadOffset = offset;
			return true;
		}

		public int			GetContinueReadOffset()
		{
			return m_dwContinueReadOffset;
		}

		public override void Release()
		{
			base.Release();
		}
	}
	#endregion

	// CReactor.cpp
	#region CReactor
	public class CReactorTask
	{
		public EMReactor		type;
		public IEventHandler	handler;
        public CReactorTask()
        {
        }
	};

	public class CReactor : Singleton<CReactor>, IReactor, IEventHandler
	{
        private System.Collections.Generic.List<IEventHandler> m_listHandlers;
        private CSwappingList<CReactorTask> m_TaskList;

        /// <summary>
        /// Static, so every CReactor shares one wake-up event; GetEvent lets other code set it to
        /// wake HandleEvents.
        /// </summary>
        private static System.Threading.AutoResetEvent myResetEvent = new System.Threading.AutoResetEvent(false);

		public CReactor()
		{
		}

        public static System.Threading.AutoResetEvent GetEvent()
        {
            return CReactor.myResetEvent;
        }

		public bool			Create()
		{
            // The lists exist only after Create; a RegisterEventHandler call before it has no task
            // list to add to.
            m_listHandlers = new System.Collections.Generic.List<IEventHandler>();
            m_TaskList = new CSwappingList<CReactorTask>();

			RegisterEventHandler(this);
			return true;
		}

		~CReactor()
		{
		}

		private bool		RegisterEventHandlerAux(IEventHandler handler)
		{
			m_listHandlers.Add(handler);
			return true;
		}

		private void		UnRegisterEventHandlerAux(IEventHandler handler)
		{
            for (int i = 0; i < m_listHandlers.Count; i++)
            {
                if (handler == m_listHandlers[i])
                    m_listHandlers.RemoveAt(i);
            }
		}

		public bool			RegisterEventHandler(IEventHandler handler)
		{
			// Registration is deferred: the task is queued and the event is set. The handler joins
			// the list when OnEvent drains the queue.
			CReactorTask t = new CReactorTask();
			t.type = EMReactor.REGISTER;
			t.handler = handler;
			m_TaskList.Add(t);
            CReactor.myResetEvent.Set();
			return true;
		}

		public void			UnRegisterEventHandler(IEventHandler handler)
		{
			CReactorTask t = new CReactorTask();
			t.type = EMReactor.UNREGISTER;
			t.handler = handler;
			m_TaskList.Add(t);
            CReactor.myResetEvent.Set();
		}

		public bool		HandleEvents(int wait)
		{
            if (CReactor.myResetEvent == null)
                return false;

            // Blocks until the event is set; wait is not used. The event resets when it releases a
            // waiter, so several Set calls before WaitOne wake only one pass.
            CReactor.myResetEvent.WaitOne();

            // Handlers run in list order on the calling thread. When the reactor itself is in the
            // list, its OnEvent applies the queued changes during this loop.
            for (int i = 0; i < m_listHandlers.Count; i++)
            {
                IEventHandler pHandler = m_listHandlers[i];
                pHandler.OnEvent();
            }

            return true;
		}

        public bool HandleEventsLoop()
        {
            // Runs one pass: returns false once HandleEvents succeeds, and true only when it
            // returns false.
            while (HandleEvents(0))
            {
                return false;
            }

            return true;
        }

		// IEventHandler Implemetation
		public void	OnEvent()
		{
            CReactorTask pTask;
            // Drains every queued task in order, so a register followed by an unregister of the
            // same handler leaves it out.
            while (m_TaskList.Get(out pTask))
            {
                switch (pTask.type)
                {
                    case EMReactor.REGISTER:
                        RegisterEventHandlerAux(pTask.handler);
                        break;

                    case EMReactor.UNREGISTER:
                        UnRegisterEventHandlerAux(pTask.handler);
                        break;
                }
            }
		}
	}
	#endregion
}
