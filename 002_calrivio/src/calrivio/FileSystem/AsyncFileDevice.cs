using calrivio.Common;

namespace calrivio.FileSystem
{
    using System;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// 异步文件设备
    /// </summary>
    internal class CAsyncFileDevice:IAsyncIoDevice, IEventHandler
    {
        /// <summary>
        /// Win32's ERROR_HANDLE_EOF, the error of a read that finds no more data.
        /// </summary>
        public const uint ERROR_HANDLE_EOF = 38;

        private FileStream m_fs;        ///< 文件系统句柄
        /// <summary>
        /// Where the next write starts: SeekTo sets it and the writer takes it into its result,
        /// whose offset is where the FileStream is placed.
        /// </summary>
        private UInt64 m_Position;		///< 文件指针当前位置（只为Seek及SetEnd,GetCurPos服务）
        /// <summary>
        /// Held from a request's seek until its completion, so that each read or write runs at
        /// its own offset on the one FileStream.
        /// </summary>
        internal SemaphoreSlim m_ioLock = new SemaphoreSlim(1, 1);
        private IAsyncIoOperation_Reader m_pReader;	///< 此设备读操作类
        private IAsyncIoOperation_Writer m_pWriter; ///< 此设备写操作类
        /// <summary>
        /// Starts at 1 for the creator. AddRef does not increase it, and ReleaseRef releases the
        /// stream without reading it.
        /// </summary>
        private volatile int m_dwRef;          ///< 引用计数
        private CSwappingList<CAsyncFileResult> m_pendingList;    ///< 设备上当前挂载着的所有消息

        public CAsyncFileDevice()
        {
            m_dwRef = 1;
            m_pendingList = new CSwappingList<CAsyncFileResult>();
        }

        /// <summary>
        /// 获取文件句柄
        /// </summary>
        /// <returns></returns>
        public object GetHandle()
        {
            return m_fs;
        }

        /// <summary>
        /// 获取此设备读操作类
        /// </summary>
        /// <returns></returns>
        public IAsyncIoOperation_Reader GetReader()
        {
            return m_pReader;
        }

        /// <summary>
        /// 获取此设备写操作类
        /// </summary>
        /// <returns></returns>
        public IAsyncIoOperation_Writer GetWriter()
        {
            return m_pWriter;
        }

        /// <summary>
        /// 创建IO请求结果
        /// </summary>
        /// <param name="iotype">IO类型（读写）</param>
        /// <param name="handler">结果处理器</param>
        /// <returns></returns>
        public IAsyncIoResult CreateAsyncIoResult(EMAsyncIoType iotype = EMAsyncIoType.ASYN_IO_UNKOWN, IAsyncIoHandler handler=null)
        {
            var nResult = new CAsyncFileResult(iotype, handler);
            // The result is queued before the reactor event is signalled so that OnEvent can find
            // it when it runs.
            m_pendingList.Add(nResult);
            nResult.SetAsyncDevice(this);
            // Wakes the reactor so that it calls OnEvent, which hands one pending result to its
            // handler.
            CReactor.GetEvent().Set();
            return nResult;
        }

        /// <summary>
        /// 释放设备
        /// </summary>
        /// <param name="bForce">是否要立即释放</param>
        public void ReleaseRef(bool bForce=false)
        {
            // Throws NullReferenceException when Create did not succeed or the device was already
            // released, because m_fs is then null. A read or write still in flight keeps the
            // stream until it completes.
            m_ioLock.Wait();
            m_fs.Dispose();
            m_fs.Close();
            m_fs = null;
            m_pReader = null;
            m_pWriter = null;
            m_ioLock.Release();
        }

        public void AddRef()
        {
        }

        /// <summary>
        /// 创建设备
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="mode">打开方式(创建新的)</param>
        /// <returns></returns>
        public bool Create(string path, EMOpenMode mode)
        {
            FileAccess _access = 0;
            FileMode _mode = 0;
            // Read and write flags combine into the access mode. With neither flag set, the file
            // is opened ReadWrite. Every case uses OpenOrCreate, so a missing file is created.
            if ((int)EMOpenMode.READ == ((int)EMOpenMode.READ & (int)mode))
            {
                _access = FileAccess.Read;
                _mode = FileMode.OpenOrCreate;
            }
            if ((int)EMOpenMode.WRITE == ((int)EMOpenMode.WRITE & (int)mode))
            {
                _access |= FileAccess.Write;
                _mode = FileMode.OpenOrCreate;
            }
            if (_access == 0)
            {
                _access = FileAccess.ReadWrite;
                _mode = FileMode.OpenOrCreate;
            }
            try
            {
                // On failure the exception is logged and false is returned, leaving the reader,
                // the writer and the reactor registration unset.
                m_fs = File.Open(path, _mode, _access);
            }
            catch (Exception ex)
            {
                Help_Update.ErrorLn("CreateDirectoryRecursive Fail: " + ex.ToString());
                return(false);
            }

            m_pReader = new CAsyncFileDevice_Reader(this);
            m_pWriter = new CAsyncFileDevice_Writer(this);
            // The device is registered with the reactor only after the stream opened, so OnEvent
            // never runs for a device that has no file.
            Singleton<CReactor>.Instance.RegisterEventHandler(this);

            return(true);
        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// 寻址到指定位置
        /// </summary>
        /// <param name="pos">指定位置</param>
        public void SeekTo(UInt64 pos)
        {
            m_Position = pos;
        }

        /// <summary>
        /// 获取当前指针位置
        /// </summary>
        /// <returns></returns>
        public UInt64 GetCurPos()
        {
            return m_Position;
        }

        /// <summary>
        /// 获取资源大小
        /// </summary>
        /// <returns></returns>
        public UInt64 GetSize()
        {
            return m_fs == null ? 0 : (UInt64)m_fs.Length;
        }

        /// <summary>
        /// 消息入队出发
        /// </summary>
        public void OnEvent()
        {
            CAsyncFileResult nResult;
            // Takes one pending result for each event; results without a handler are dropped
            // without notice.
            m_pendingList.Get(out nResult);
            if (null != nResult && null != nResult.GetHandler())
            {
                nResult.GetHandler().HandleIoComplete(nResult);
            }
        }
    }

    /// <summary>
    /// 异步文件设备－异步读类
    /// </summary>
    public class CAsyncFileDevice_Reader : IAsyncIoOperation_Reader
    {
        private IAsyncIoDevice m_pDevice;	///< 此读对象属于哪个设备

        public CAsyncFileDevice_Reader(IAsyncIoDevice device)
        {
            m_pDevice = device;
        }

        /// <summary>
        /// 实现读操作
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public bool Read(IAsyncIoResult nResult, IAsyncIoHandler handler)
        {
            var result = (CAsyncFileResult)nResult;
            var buffList = result.GetBufferList();
            var stream = (FileStream)m_pDevice.GetHandle();
            // Only the first buffer is used. The continue offset is the index into that buffer at
            // which data is written; the result's offset is the file position to read from, and
            // the rest of the buffer is asked for.
            int offset = result.GetContinueReadOffset();
            ((CAsyncFileDevice)m_pDevice).m_ioLock.Wait();
            stream.Seek((long)result.GetOffsetBytes(), SeekOrigin.Begin);
            var temp_asr = stream.BeginRead(buffList[0].buf, offset, buffList[0].len - offset, AsyncReadCallback, result);
            return(true);
        }

        /// <summary>
        /// 读操作回调
        /// </summary>
        /// <param name="ar"></param>
        public void AsyncReadCallback(IAsyncResult ar)
        {
            var result = (CAsyncFileResult)ar.AsyncState;
            var buffList = result.GetBufferList();
            var stream = (FileStream)m_pDevice.GetHandle();
            // When the callback runs the operation is already done, so this branch is not expected
            // to be taken. Either way EndRead has to be called to finish the operation; the number
            // of bytes it returns is what the handler checks, and none at all is the end of file.
            int nRead = stream.EndRead(ar);
            ((CAsyncFileDevice)m_pDevice).m_ioLock.Release();
            result.SetTransferredBytes(nRead);
            if (nRead == 0)
                result.SetErrorCode(CAsyncFileDevice.ERROR_HANDLE_EOF);
            if (ar.IsCompleted == false)
            {
                Help_Update.WarningLn("read data failed! error ");
                result.GetHandler().HandleIoComplete(result);
                return;
            }
            result.GetContinueReadOffset();
            result.GetHandler().HandleIoComplete(result);
        }
    }

}
