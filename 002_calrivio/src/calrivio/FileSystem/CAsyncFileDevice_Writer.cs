/*
 * Copies caller bytes into the buffer of a new write result and writes them asynchronously to the
 * device's FileStream, at the position last set on the device, then reports completion to the
 * handler given to Write. The device's m_ioLock is taken before the seek and held until the write
 * callback releases it, so the seek and the write on the shared stream cannot be split by another
 * holder of that lock. The callback records the transferred count or the error code on the result
 * before handing it to the handler.
 */
using System;
using System.IO;
using calrivio.Common;


namespace calrivio.FileSystem
{
    #region CAsyncFileDevice_Writer
    /// <summary>
    /// Issues asynchronous writes on the device's FileStream at the position SeekTo gave and reports
    /// completion to the handler bound into the result.
    /// </summary>
    public class CAsyncFileDevice_Writer : IAsyncIoOperation_Writer
    {
        /// <summary>
        /// The device is cast to CAsyncFileDevice for its position and lock, and its handle is cast
        /// to FileStream.
        /// </summary>
        private IAsyncIoDevice m_pDevice;

        #region CAsyncFileDevice_Writer
        public CAsyncFileDevice_Writer(IAsyncIoDevice device)
        {
            m_pDevice = device;
        }
        #endregion

        #region Write
        public bool Write( byte[] data, int nLen, IAsyncIoHandler handler, object userdata = null )
        {
            CAsyncFileResult result = (CAsyncFileResult)m_pDevice.CreateAsyncIoResult(EMAsyncIoType.ASYN_IO_WRITE, handler);
            result.PrepareBuffer(nLen);
            result.SetUserData(userdata);
            CAsyncIoBuffer buff = result.GetBufferList()[0];
            // The bytes are copied so the caller's array can be reused once Write returns;
            // BlockCopy throws if data holds fewer than nLen bytes.
            System.Buffer.BlockCopy( data, 0, buff.buf, 0, nLen );
            // The offset is the device's current position, which the wrapper sets with SeekTo just
            // before calling Write.
            result.SetOffsetBytes(((CAsyncFileDevice)m_pDevice).GetCurPos());
            ((CAsyncFileDevice)m_pDevice).m_ioLock.Wait();
            ((FileStream)m_pDevice.GetHandle()).Seek((long)result.GetOffsetBytes(), SeekOrigin.Begin);
            // The result travels as the async state so the callback can recover it; the lock taken
            // above stays held until that callback releases it.
            IAsyncResult asynCall =
                ((FileStream)m_pDevice.GetHandle()).BeginWrite(
                                             buff.buf,
                                             0,
                                             result.GetBufferList()[0].len,
                                             new AsyncCallback(AsyncWriteCallback),
                                             result );
            return true;
        }

        public void AsyncWriteCallback(IAsyncResult ar)
        {
            CAsyncFileResult ctx = (CAsyncFileResult)(ar.AsyncState);
            if( ar.IsCompleted == false )
            {
                Help_Update.WarningLn("write data failed! error ");
                ((FileStream)m_pDevice.GetHandle()).EndWrite( ar );
                ((CAsyncFileDevice)m_pDevice).m_ioLock.Release();
                ((FileStream)m_pDevice.GetHandle()).Close();
                ctx.GetHandler().HandleIoComplete( ctx );
                return;
            }

            try
            {
                ((FileStream)m_pDevice.GetHandle()).EndWrite( ar );
                // EndWrite returning without an exception means the whole buffer was written, so
                // the full length is recorded.
                ctx.SetTransferredBytes(ctx.GetBufferList()[0].len);
            }
            catch (IOException ex)
            {
                // An I/O error such as a full disk is reported to the handler as the write's error.
                Help_Update.WarningLn("write data failed! " + ex.Message);
                ctx.SetErrorCode((uint)ex.HResult);
            }
            ((CAsyncFileDevice)m_pDevice).m_ioLock.Release();
            // The lock is released before the handler runs, so a handler that starts the next
            // write does not wait on a lock it would need.
            ctx.GetHandler().HandleIoComplete( ctx );
        }
        #endregion
    }
    #endregion
}
