/*
 * Declares the contracts for a file system layer: delegate signatures for stream compression and
 * buffer encryption, structs that bundle those delegates with a mask value, and interfaces for
 * asynchronous I/O and event dispatch. Nothing here has a body; other classes supply the functions
 * and implementations. A device hands out a reader or writer and creates result objects, and each
 * result carries buffers, a transferred byte count, an error code and the handler it is passed to
 * on completion. Handlers and devices both expose AddRef and ReleaseRef.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SevenZip.Compression.LZMA;
using SevenZip.Compression.LZ;

namespace calrivio
{
    namespace FileSystem
    {
        /// <summary>
        /// The output stream comes before the input stream, so any method bound to this delegate
        /// must take them in that order.
        /// </summary>
        public delegate bool COMPRESS_FUNS(MemoryStream outBuffer, MemoryStream inBuffer);
        /// <summary>
        /// Returning an IEnumerator lets the caller step the work in stages rather than finish it
        /// in one call.
        /// </summary>
        public delegate System.Collections.IEnumerator ASYNCOMPRESS_FUNS(MemoryStream outBuffer, MemoryStream inBuffer, int nMaxTick);
        /// <summary>
        /// The buffer is passed by ref, so an implementation may replace the array itself, not only
        /// its contents.
        /// </summary>
        public delegate bool CRYPT_FUNS(ref byte[] buffer, UInt32 size, UInt32 key);

        /// <summary>
        /// With no access modifier this struct is internal, so it is visible only inside its
        /// assembly.
        /// </summary>
        struct CompressFunsTable
        {
            public UInt32           mask;
            public COMPRESS_FUNS    compress;
            public ASYNCOMPRESS_FUNS Asyncompress;
            public COMPRESS_FUNS    decompress;
        };

        struct CryptFunsTable
        {
            public UInt32           mask;
            public CRYPT_FUNS   encrypt;
            public CRYPT_FUNS   decrypt;
        };

        public enum EMReactor
        {
            REGISTER,
            UNREGISTER,
        }

        public enum EMAsyncIoType
        {
            ASYN_IO_UNKOWN,
            ASYN_IO_READ,
            ASYN_IO_WRITE,
            ASYN_IO_CLOSE,
        }

        public interface IAsyncIoHandler
        {
            void HandleIoComplete(IAsyncIoResult result);
            void ReleaseRef();
            void AddRef();
        }

        public interface IAsyncIoOperation_Reader
        {
            bool Read(IAsyncIoResult result, IAsyncIoHandler handler);
        }

        public interface IAsyncIoOperation_Writer
        {
            bool Write(byte[] data, int nLen, IAsyncIoHandler handler, object userdata = null);
        }

        public interface IAsyncIoDevice
        {
            Object GetHandle();

            IAsyncIoOperation_Reader GetReader();
            IAsyncIoOperation_Writer GetWriter();

            /// <summary>
            /// Both parameters are optional, so a result can be created bare and given its type and
            /// handler later through SetType and SetHandler.
            /// </summary>
            IAsyncIoResult CreateAsyncIoResult(EMAsyncIoType iotype = EMAsyncIoType.ASYN_IO_UNKOWN, IAsyncIoHandler handler = null);

            void ReleaseRef(bool bForce = false);
            void AddRef();
        }

        public interface IAsyncIoResult
        {
            void SetHandler(IAsyncIoHandler handler);
            IAsyncIoHandler GetHandler();
            void PrepareBuffer(Int32 len);
            void SetBuffer(CAsyncIoBuffer[] pBuffList, Int32 dwBuffCount);
            CAsyncIoBuffer[] GetBufferList();
            Int32 GetBufferCount();
            Int32 GetTransferredBytes();
            void SetTransferredBytes(Int32 bytes);
            Boolean Success();
            UInt32 GetErrorCode();
            void SetErrorCode(UInt32 err);
            IAsyncIoDevice GetAsyncDevice();
            void SetAsyncDevice(IAsyncIoDevice device);
            /// <summary>
            /// This GetType returns the operation kind, not a System.Type, and on an implementing
            /// class it hides object.GetType.
            /// </summary>
            EMAsyncIoType GetType();
            void SetType(EMAsyncIoType op_type);
            void Release();
        }

        public interface ICallbackWorker
        {
            bool HandleCallback(UInt32 valid_handle, UInt32 time_out);
            int GetHandlePriority();
        }

        public interface IEventHandler
        {
            void OnEvent();
        }

        public interface IReactor
        {
            bool RegisterEventHandler(IEventHandler handler);
            void UnRegisterEventHandler(IEventHandler handler);
            bool HandleEvents(int wait);
            bool HandleEventsLoop();
        }

        public interface IRunning
        {
            void Run();
            void Release();
        }
    }
}
