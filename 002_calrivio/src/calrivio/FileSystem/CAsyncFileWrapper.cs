/*
 * Turns an asynchronous file device into a file object with positioned reads and writes whose
 * results go to a file-level event handler. Open creates and opens the device. Read and Write
 * first move the device's position with SeekTo and then start an operation that names this object
 * as its completion handler. HandleIoComplete turns each finished result into a Callback_Read,
 * Callback_Read_Error or Callback_Write request on the shared CallbackDispatcher, and it reissues
 * reads that come back short until the buffer is full. Release detaches the device and the
 * handler, after which later completions are ignored.
 */
using System.IO;
using calrivio.Common;

namespace calrivio.FileSystem
{
    public class CAsyncFileWrapper : IAsyncFile, IAsyncIoHandler
    {
        private volatile int m_dwRef;
        private CAsyncFileDevice m_pDevice;
        private IAsyncFileHandler m_pHandler;
        private string m_szName;

        public CAsyncFileWrapper()
        {
            m_dwRef = 0;
            m_pDevice = null;
            m_pHandler = null;
            m_szName = null;
        }

        public IAsyncFileHandler GetEventHandler()
        {
            return m_pHandler;
        }

        public bool Open(string path, EMOpenMode mode, IAsyncFileHandler handler)
        {
            m_pDevice = new CAsyncFileDevice();
            // On failure the device is dropped, so Size returns 0 and Read and Write return false
            // until a later Open succeeds.
            if (!m_pDevice.Create(path, mode))
            {
                m_pDevice = null;
                return false;
            }

            m_pHandler = handler;
            m_szName   = path;
            return true;
        }

        public string GetName()
        {
            return m_szName;
        }

        public ulong Size()
        {
            // Reports 0 when no device is open, for example before Open or after Release.
            return m_pDevice == null ? 0 : m_pDevice.GetSize();
        }

        public bool Read(ulong pos, int expect_bytes, object userdata = null)
        {
            if (m_pDevice == null)
                return false;

            m_pDevice.SeekTo(pos);
            CAsyncFileResult pResult = (CAsyncFileResult)
                                        m_pDevice.CreateAsyncIoResult(
                                                            EMAsyncIoType.ASYN_IO_READ, this);
            if (pResult == null)
            {
                return false;
            }

            // The buffer is sized to expect_bytes, and HandleIoComplete keeps reading until that
            // length is filled.
            pResult.PrepareBuffer(expect_bytes);
            // The start offset is stored on the result so that a partial read can advance from it.
            pResult.SetOffsetBytes(pos);
            pResult.SetUserData(userdata);

            return (m_pDevice.GetReader().Read(pResult, this));
        }

        /// <summary>
        /// The writer takes this wrapper as handler. userdata comes back in the write callback.
        /// </summary>
        public bool Write(ulong pos, byte[] data, int len, object userdata = null)
        {
            if (m_pDevice == null)
                return false;

            // SeekTo must come before the writer call because the writer takes its write offset
            // from the device's current position.
            m_pDevice.SeekTo(pos);
            return (m_pDevice.GetWriter().Write(data, len, this, userdata));
        }

        public void Release()
        {
            if (m_pDevice != null)
            {
                // Clearing the field makes later Read, Write and Size calls see no device.
                m_pDevice.ReleaseRef(false);
                m_pDevice = null;
            }
            m_pHandler = null;

            ReleaseRef();
        }

        public void HandleIoComplete(IAsyncIoResult pResult)
        {
            CAsyncFileResult pFResult = (CAsyncFileResult) pResult;
            IAsyncIoDevice pDevice = pFResult.GetAsyncDevice();
            // Completions that arrive after Release has cleared the handler, or whose result has
            // no device, are dropped here.
            if (pDevice == null || m_pHandler == null)
                return;

            if (pFResult.Success())
            {
                switch (pFResult.GetType())
                {
                    case EMAsyncIoType.ASYN_IO_READ:
                    {
                        CAsyncIoBuffer[] pBufferList = pFResult.GetBufferList();
                        byte[] buffer   = pBufferList[0].buf;

                        int nTransferredBytes = pFResult.GetTransferredBytes();
                        ulong readOffset = pFResult.GetOffsetBytes();
                        object userData = pFResult.GetUserData();
                        int continueOffset = pFResult.GetContinueReadOffset();

                        // A short read continues into the same buffer. With a 4096-byte buffer at
                        // pos 0, a first completion of 1000 bytes sets the continue offset to 1000
                        // and the file offset to 1000 and reads again. A second completion of 3096
                        // bytes is not less than 4096 - 1000, so the read is finished.
                        if (nTransferredBytes < pBufferList[0].len - continueOffset)
                        {
                            pFResult.SetContinueReadOffset(continueOffset + nTransferredBytes);
                            pFResult.SetOffsetBytes(readOffset + (uint)nTransferredBytes);
                            m_pDevice.GetReader().Read(pFResult, this);
                            AddRef();
                            // Returns before the Release at the end because the reissued read is
                            // still using the same result object.
                            return;
                        }

                        // The result drops its buffer reference, while the local buffer variable
                        // still carries the bytes to the callback.
                        pFResult.SetBuffer(null, 0);
                        // The reported offset subtracts the continue offset to give the original
                        // start; in the example above that is 1000 - 1000 = 0.
                        Singleton<CallbackDispatcher>.Instance.RequestCallback(
                                            new Callback_Read( this,
                                                            readOffset - (uint)continueOffset,
                                                            buffer, buffer.Length,
                                                            userData));
                        break;
                    }

                    case EMAsyncIoType.ASYN_IO_WRITE:
                    {
                        // Both successful and failed writes go out as Callback_Write, and the
                        // error code field tells them apart.
                        uint error      = pFResult.GetErrorCode();
                        ulong writen_pos = pFResult.GetOffsetBytes();
                        int bytes_writed = pFResult.GetTransferredBytes();
                        object userData = pFResult.GetUserData();

                        Singleton<CallbackDispatcher>.Instance.RequestCallback(
                                            new Callback_Write(this, error,
                                            writen_pos, bytes_writed, userData));
                        break;
                    }
                }
            }
            else
            {
                switch (pFResult.GetType())
                {
                    case EMAsyncIoType.ASYN_IO_READ:
                    {
                        uint error      = pFResult.GetErrorCode();
                        ulong readOffset = pFResult.GetOffsetBytes();
                        // For a failed read, the transferred-byte count is what is passed in the
                        // expect_bytes position of Callback_Read_Error.
                        int expect_bytes = pFResult.GetTransferredBytes();
                        object userData = pFResult.GetUserData();

                        Singleton<CallbackDispatcher>.Instance.RequestCallback(
                                            new Callback_Read_Error(this, error,
                                            readOffset, expect_bytes, userData) );
                        break;
                    }

                    case EMAsyncIoType.ASYN_IO_WRITE:
                    {
                        uint error      = pFResult.GetErrorCode();
                        ulong writen_pos = pFResult.GetOffsetBytes();
                        int bytes_writed = pFResult.GetTransferredBytes();
                        object userData = pFResult.GetUserData();

                        Singleton<CallbackDispatcher>.Instance.RequestCallback(
                                            new Callback_Write(this, error,
                                            writen_pos, bytes_writed, userData));
                        break;
                    }
                }
            }

            // release the IO operation result
            pResult.Release();
        }

        public void ReleaseRef()
        {

        }

        public void AddRef()
        {

        }
    }
}
