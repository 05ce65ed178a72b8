/*
 * Owns a fixed array of at most two connections and gives each one its index as ManagerID. Slots 0
 * to m_nCurPos-1 stay filled with no gaps: DelConnection moves the last connection into a freed
 * slot, and DispatchNetwork walks that range calling each connection's Dispatch. Instances come
 * only from the static Create, since the constructor is private.
 */
using System.Net.Sockets;

namespace calrivio
{
    public class CConnectionManager : IConnectionManager
    {
        const byte MAX_COUNT = 2;//生成CConnection个数

        CConnection[] m_Connections;
        /// <summary>
        /// Number of live connections, which is also the index NewConnection fills next.
        /// </summary>
        byte m_nCurPos;

        /// <summary>
        /// Returns null when both slots are taken or no handler is given. Otherwise the new
        /// connection gets slot m_nCurPos and the count grows by one.
        /// </summary>
        public IConnection NewConnection(IConnectionEventHandler eventHandler,bool bPack = true)
        {
            if (m_nCurPos >= MAX_COUNT)
            {
                TRACE.ErrorLn("NewConnection failed! m_nCurPos >= MAX_COUNT. m_nCurPos=" + m_nCurPos + " MAX_COUNT=" + MAX_COUNT);

                return null;
            }

            if (eventHandler == null)
            {
                TRACE.ErrorLn("NewConnection failed! eventHandler == null");
                return null;
            }

            CConnection pConnection = new CConnection();
            if (!pConnection.Create(eventHandler, this, bPack))
            {
                return null;
            }
            pConnection.ManagerID = (sbyte)m_nCurPos;
            m_Connections[m_nCurPos++] = pConnection;
            return pConnection;
        }

        public void DelConnection(byte nID)
        {
            if (nID >= MAX_COUNT)
            {
                TRACE.ErrorLn("CConnectionManager::DelConnection Invalid nID=" + nID + ",MAX_COUNT=" + MAX_COUNT);
                return;
            }
            if (m_Connections[nID] == null)
            {
                TRACE.WarningLn("CConnectionManager::DelConnection m_Connections[nID] == null nID=" + nID);
                return;
            }
            if (nID == m_nCurPos - 1)
            {
                m_Connections[nID] = null;
            }
            else
            {
                // Swap-remove: the last connection takes the freed slot and gets its new
                // ManagerID. For example, with A in slot 0 and B in slot 1, deleting 0 moves B to
                // slot 0 with ManagerID 0, and the count drops to 1.
                m_Connections[nID] = m_Connections[m_nCurPos - 1];
                m_Connections[nID].ManagerID = (sbyte)nID;
                m_Connections[m_nCurPos - 1] = null;
            }
            m_nCurPos--;
        }


        public void DispatchNetwork()
        {
            // The return value of Dispatch is ignored, so a disconnected connection stays here
            // until it is released.
            for (byte i = 0; i < m_nCurPos; ++i)
            {
                if (m_Connections[i] != null)
                {
                    m_Connections[i].Dispatch();
                }
            }
        }

        private CConnectionManager()
        {
            m_Connections = new CConnection[CConnectionManager.MAX_COUNT];
            m_nCurPos = 0;
        }
        

        public static IConnectionManager Create()
        {
            return new CConnectionManager();
        }
    }
}
