/*
 * Defines the completion items queued on CallbackDispatcher, each capturing one read or write
 * result: file object, position, length and user data. Run casts the stored file to
 * CAsyncFileWrapper and calls the matching success or failure method on its event handler; Release
 * then clears the fields. Run must precede Release, because after Release the file reference is
 * null and Run does nothing.
 */
namespace calrivio.FileSystem
{
    /// <summary>
    /// A completion notice queued on CallbackDispatcher: Run hands it to its receiver on the
    /// dispatching thread, Release drops what it holds.
    /// </summary>
    public interface CallbackObject
    {
        void Run();
        void Release();
    }

    //
    // 异步读取成功事件的回调
    //
    public class Callback_Read : CallbackObject, IRunning
    {
        /// <summary>
        /// Stored as object and cast in Run; any value that is not a CAsyncFileWrapper makes that
        /// cast throw InvalidCastException.
        /// </summary>
        object m_hHandle;
        /// <summary>
        /// The array reference is stored as passed, and the length travels separately to the
        /// handler.
        /// </summary>
        byte[] m_pData;
        int m_dwDataLen;
        object m_dwUserData;
        ulong m_Position;

        public Callback_Read(object file, ulong pos, byte[] pData, int dwDataLen, object dwUserData)
        {
            m_hHandle = file;
            m_pData = pData;
            m_dwDataLen = dwDataLen;
            m_dwUserData = dwUserData;
            m_Position = pos;
        }

        //
        // 回调函数,由发起异步操作的线程调用
        //
        public void Run()
        {
            CAsyncFileWrapper file = (CAsyncFileWrapper)m_hHandle;
            // A missing file or handler drops the notice silently, and the dispatcher still
            // releases it.
            if (null != file && null != file.GetEventHandler()) 
            {
                file.GetEventHandler().HandleReadSuccess(file, m_Position, m_pData, m_dwDataLen, m_dwUserData);
            }
        }

        public void Release()
        {

            // Dropping the buffer and user data references means the released object no longer
            // keeps them alive.
            m_hHandle = null;
            m_pData = null;
            m_dwDataLen = 0;
            m_dwUserData = null;
            m_Position = 0;
        }
    };

    /// <summary>
    /// It has no access modifier, so it is internal and can be created only inside this assembly.
    /// </summary>
    class Callback_Read_Error : CallbackObject, IRunning
    {
        object m_hHandle;
        uint m_dwErrorCode;
        int m_dwDataLen;
        object m_dwUserData;
        ulong m_Position;

        public Callback_Read_Error(object file, uint dwErrorCode, ulong pos, int dwDataLen, object dwUserData)
        {
            m_hHandle = file;
            m_dwErrorCode = dwErrorCode;
            m_dwDataLen = dwDataLen;
            m_dwUserData = dwUserData;
            m_Position = pos;
        }

        //
        // 回调函数,由发起异步操作的线程调用
        //
        public void Run()
        {
            CAsyncFileWrapper file = (CAsyncFileWrapper)m_hHandle;
            if (null != file && null != file.GetEventHandler())
            {
                // The error code is passed through unchanged, together with the position and the
                // requested length.
                file.GetEventHandler().HandleReadFailed(file, m_dwErrorCode, m_Position, m_dwDataLen, m_dwUserData);
            }
        }

        public void Release()
        {
            m_hHandle = null;
            m_dwErrorCode = 0;
            m_dwDataLen = 0;
            m_dwUserData = null;
            m_Position = 0;
        }
    };

    /// <summary>
    /// A single type covers both outcomes, and Run chooses between them using the stored error
    /// code.
    /// </summary>
    class Callback_Write : CallbackObject, IRunning
    {
        object m_hHandle;
        uint m_dwError;
        int m_dwDataLen;
        object m_dwUserData;
        ulong m_Position;

        public Callback_Write(object file, uint dwError, ulong pos, int dwDataLen, object dwUserData)
        {
            m_hHandle = file;
            m_dwError = dwError;
            m_dwDataLen = dwDataLen;
            m_dwUserData = dwUserData;
            m_Position = pos;
        }

        //
        // 回调函数,由发起异步操作的线程调用
        //
        public void Run()
        {
            CAsyncFileWrapper file = (CAsyncFileWrapper)m_hHandle;
            if (null != file && null != file.GetEventHandler()) 
            {
                // An error of 0 means success; any non-zero code, for example 5, goes to
                // HandleWriteFailed carrying that code.
                if (0 == m_dwError)
                {
                    file.GetEventHandler().HandleWriteSuccess(file, m_Position, m_dwDataLen, m_dwUserData);
                }
                else
                {
                    file.GetEventHandler().HandleWriteFailed(file, m_dwError, m_Position, m_dwDataLen, m_dwUserData);
                }
            }
        }

        public void Release()
        {
            // After this, Run finds a null file and calls no handler.
            m_hHandle = null;
            m_dwError = 0;
            m_dwDataLen = 0;
            m_dwUserData = null;
            m_Position = 0;
        }
    };


}
