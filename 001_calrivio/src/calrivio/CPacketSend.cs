namespace calrivio
{
    /// <summary>
    /// An outgoing packet; a packer frames the bytes GetByte returns.
    /// </summary>
    public class CPacketSend
    {
        private byte[] m_data;

        public CPacketSend(byte[] data)
        {
            m_data = data;
        }

        public virtual byte[] GetByte()
        {
            return m_data;
        }
    }
}
