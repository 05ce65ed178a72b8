using System;

namespace calrivio
{
    /// <summary>
    /// Marks an event subscriber.
    /// </summary>
    public interface IEventSink
    {
    }

    /// <summary>
    /// Subscriber of execute events.
    /// </summary>
    public interface IEventExecuteSink : IEventSink
    {
        void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext);
    }

    public interface IEventEngine
    {
        bool Subscibe(IEventExecuteSink pSink, ushort wEventID, byte bSrcType, uint dwSrcID, string pszDesc);
        bool UnSubscibe(IEventExecuteSink pSink, ushort wEventID, byte bSrcType, uint dwSrcID);
        bool FireExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext);
    }

    /// <summary>
    /// Key of one listener list: event id, source type and source id.
    /// </summary>
    public struct SEventKey
    {
        public struct Key
        {
            public ushort m_wEventID;
            public byte m_srcType;
            public uint m_dwSrcID;
        }

        public Key _key;
        private ulong m_value;

        public void Init()
        {
            m_value = ((ulong)_key.m_wEventID << 40) | ((ulong)_key.m_srcType << 32) | _key.m_dwSrcID;
        }

        public ulong GetEventKeyValue()
        {
            return m_value;
        }
    }

    /// <summary>
    /// One subscription: its sink, the removal flag and how many of its calls are running.
    /// </summary>
    public class SSubscibeInfo<T> where T : class
    {
        public T pSink;
        public string szDesc;
        public bool m_bRemoveFlag;
        public int m_nCallCount;

        public void Init(T sink, string desc)
        {
            pSink = sink;
            szDesc = desc;
            m_bRemoveFlag = false;
            m_nCallCount = 0;
        }

        public void Add()
        {
            m_nCallCount++;
        }

        public void Sub()
        {
            m_nCallCount--;
        }

        public void Clean()
        {
            pSink = null;
            szDesc = null;
            m_bRemoveFlag = false;
            m_nCallCount = 0;
        }
    }

    /// <summary>
    /// Delivers one event to one sink; returns false to stop the delivery.
    /// </summary>
    public abstract class OnEventObject
    {
        public abstract bool Start(IEventSink pSink, ushort wEventID, byte bSrcType, uint dwSrcID, object pContext);
    }

    /// <summary>
    /// Event engine of execute events: a sink hears the events of its exact source and of
    /// source 0.
    /// </summary>
    public class CEventEngine : IEventEngine
    {
        private class ExecuteEventObject : OnEventObject
        {
            public override bool Start(IEventSink pSink, ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
            {
                ((IEventExecuteSink)pSink).OnExecute(wEventID, bSrcType, dwSrcID, pContext);
                return true;
            }
        }

        private TEventEngine m_executeEngine = new TEventEngine(new ExecuteEventObject());

        public bool Create()
        {
            return m_executeEngine != null;
        }

        public bool Subscibe(IEventExecuteSink pSink, ushort wEventID, byte bSrcType, uint dwSrcID, string pszDesc)
        {
            return m_executeEngine.Subscibe(pSink, wEventID, bSrcType, dwSrcID, pszDesc);
        }

        public bool UnSubscibe(IEventExecuteSink pSink, ushort wEventID, byte bSrcType, uint dwSrcID)
        {
            return m_executeEngine.UnSubscibe(pSink, wEventID, bSrcType, dwSrcID);
        }

        public bool FireExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            return m_executeEngine.Fire(wEventID, bSrcType, dwSrcID, pContext);
        }
    }
}
