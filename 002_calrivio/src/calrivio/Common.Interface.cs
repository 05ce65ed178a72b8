/*
 * Declares the contracts shared by the file, command, download, hashing and package-decoding
 * parts, along with the enums and fixed-field structs they pass around. Asynchronous work is
 * shaped as a request call that returns bool, plus a handler or sink interface whose callbacks
 * carry the data or the error. Userdata parameters appear on both sides. Downloads are organised
 * as tasks fed by data resources, and each resource creates data pipes. A data manager holds the
 * complete and undownloaded byte ranges.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace calrivio
{
    namespace Common
    {
        #region File
        //##################################################################

        public interface IAsyncFileHandler
        {
            void HandleReadSuccess(IAsyncFile file, UInt64 pos, byte[] data, int len, object userdata);
            void HandleWriteSuccess(IAsyncFile file, UInt64 pos, int len, object userdata);
            void HandleReadFailed(IAsyncFile file, UInt32 err, UInt64 pos, int expect_bytes, object userdata);
            void HandleWriteFailed(IAsyncFile file, UInt32 err, UInt64 pos, int len, object userdata);
        }

        public interface IAsyncFile
        {
            bool Open(String path, EMOpenMode mode, IAsyncFileHandler handler);
            String GetName();
            UInt64 Size();

            /// <summary>
            /// Read takes no buffer; bytes reach the caller through the handler given to Open,
            /// whose HandleReadSuccess has data and len parameters.
            /// </summary>
            bool Read(UInt64 pos, int expect_bytes, object userdata = null);

            /// <summary>
            /// len is passed apart from data, so it can name fewer bytes than the array holds.
            /// </summary>
            bool Write(UInt64 pos, byte[] data, int len, object userdata = null);

            void Release();
        }
        //##################################################################
        #endregion

        #region Command

        public interface ICommand
        {
            String GetCommandName();
            bool Parse(String cmd_str);
            bool Execute();
            String GetError();
            ICommand Clone();
            void Release();
        }

        /// <summary>
        /// RegisterCommand takes a command instance, and ICommand exposes Clone for making new
        /// instances from one; GetCommandList returns a dictionary keyed by String.
        /// </summary>
        public interface ICommandFactory
        {
            void RegisterCommand(ICommand pCmdTemplate);
            ICommand CreateCommand(String cmd_line);
            Dictionary<String, ICommand> GetCommandList();
        }

        //##################################################################
        #endregion

        #region DataPipe

        public enum EMPIPE_MSG
        {
            PIPE_MSG_UPDATE_BITFIELD = 1,
            /// <summary>
            /// Takes the value 2; IDataPipe.OnMessage takes the message as an int, so these members
            /// are cast when they are sent.
            /// </summary>
            PIPE_MSG_WHOLE_DOWNLOAD,
        }

        public enum EMPIPE_DIR
        {
            PIPE_DIR_DOWNLOAD = 0,  // local download from remote
            PIPE_DIR_UPLOAD,        // local upload to remote
            /// <summary>
            /// Its value, 2, equals the number of directions above it, so it can size per-direction
            /// arrays.
            /// </summary>
            PIPE_DIR_NUM
        }

        public enum EMPIPE_STATE
        {
            /// <summary>
            /// ERROR is -1, and the other states count up from CLOSED at 0 to TRANSFERING at 5.
            /// </summary>
            PIPE_STATE_ERROR  = -1, // error occured
            PIPE_STATE_CLOSED,      // states below are valid
            PIPE_STATE_OPENING,     // if sendding connect-request or accepting the request
            PIPE_STATE_OPENED,      // if the remote node and self choked, or send data
            PIPE_STATE_CHOKED,      // wait download authority
            PIPE_STATE_UNCHOKED,    // if can download but no useful data or busy
            PIPE_STATE_TRANSFERING, // transferring data        
        }

        /// <summary>
        /// Each range getter fills a range_queue passed by ref instead of returning one; the two
        /// Request methods take the wanted ranges the same way and return bool.
        /// </summary>
        public interface IDataPipe
        {
            bool Open();
            bool Close();
            IDataResource GetResourcePtr();
            EMPIPE_STATE GetPipeState(EMPIPE_DIR dir);

            void GetLocalDataRanges(ref range_queue ranges);
            void GetRemoteDataRanges(ref range_queue ranges);
            void GetRecvedDataRanges(ref range_queue ranges);
            void GetSendedDataRanges(ref range_queue ranges);
            void GetRecvingDataRanges(ref range_queue ranges);
            void GetSendingDataRanges(ref range_queue ranges);
            void GetWaitRecvDataRanges(ref range_queue ranges);
            void GetWaitSendDataRanges(ref range_queue ranges);
            bool RequestSendData(ref range_queue ranges);
            bool RequestRecvData(ref range_queue ranges);

            UInt32 GetPipeSpeed(EMPIPE_DIR dir);
            UInt32 GetPipeThroughput(EMPIPE_DIR dir);
            int  OnMessage(int msg, int param);
        }

        //##################################################################
        #endregion

        #region DataManager

        public interface IDataReadHandler
        {
            /// <summary>
            /// The userdata here is a UInt32, unlike the object userdata of the file callbacks, so
            /// only a number can ride along with a read.
            /// </summary>
            void onReadResult(bool result, UInt64 pos, byte[] data, UInt32 len, UInt32 userdata);
        }

        /// <summary>
        /// ReadData returns bool and takes an IDataReadHandler whose onReadResult has matching
        /// position, length and userdata parameters; WriteData returns nothing.
        /// </summary>
        public interface IDataManager
        {
            UInt64 GetTotalSize();
            range_queue GetCompleteRanges();
            range_queue GetUndownloadRanges();
            void AddUndownloadRanges(range_queue ranges);

            void WriteData(UInt64 nPos, byte[] pData, UInt32 nLen);
            bool ReadData(UInt64 nPos, UInt32 nLen, IDataReadHandler pResult, UInt32 nUserData);
            bool IsAllCompleted();
        }

        //##################################################################
        #endregion

        #region DataResource

        public enum EMSourceType
        {
            enSourceTypeHTTP = 0,
            enSourceTypeBitTorrent = 1,
        };

        /// <summary>
        /// Pipes are created and deleted through the resource, fetched by uint index, and reported
        /// by count and by maximum allowed; Abandon and IsAbandon take a reason code.
        /// </summary>
        public interface IDataResource
        {
            string GetID();
            string GetIP();
            UInt16 GetPort();
            IDataPipe CreatePipe();
            void DeletePipe(IDataPipe pipe);
            uint GetMaxPipeAllow();
            uint GetPipeCount();
            IDataPipe GetPipePtr(uint index);
            
            bool Abandon(uint reason);
            bool IsAbandon(uint reason);
            void Release();
        }

        //##################################################################
        #endregion

        #region DispatchTask

        public interface IDispatchableTask
        {
            IDataManager GetDataManagerPtr();
            object GetFileInfo();
        }

        //##################################################################
        #endregion

        #region DownloadEngine

        public enum DownloadTaskState
        {
            enIdle = 0,
            enStarted,
            enFailed,
            enFinished,
            enStoped,
        }
        public interface IDownloadTask
        {
            UInt32 GetTaskID();
            bool Start();
            bool Pause();
            bool Resume();
            bool Stop();

            CDownloadInfo GetDownloadInfo();
            /// <summary>
            /// Source details come back through ref parameters: an array of SourceInfo and its
            /// count.
            /// </summary>
            bool GetSourceInfo(ref SourceInfo[] ppSrcList, ref int nCount);
            bool AddSource(EMSourceType enSourceType, String pSourceID, String szIP, UInt16 nPort, int nReserve);
            bool SetFileHashInfo(Byte[] pHashInfo, UInt32 nInfoLen, int nHashMode, UInt64 nFileSize);
            void Release();
        }

        public interface IDownloadEngine
        {
            bool Initialize();
            void Release();

            /// <summary>
            /// Each task is named by the UInt32 id returned here, and the per-task methods below
            /// take that id; nResume defaults to false.
            /// </summary>
            UInt32 CreateHttpDownloadTask(String szFileUrl, String szFileName, String szDownloadDir, Boolean nResume = false);
            bool StartDownloadTask(UInt32 id);
            bool StopDownloadTask(UInt32 id);
            bool DeleteDownloadTask(UInt32 id);
            CDownloadInfo GetDownloadInfo(UInt32 id);
            bool GetSourceInfo(UInt32 id, ref SourceInfo[] ppSourceList, ref int nSourceCount);
            bool AddSourceToTask(UInt32 nTaskID, EMSourceType enSourceType, String pSourceID, String szIP, UInt16 nPort, int nReserve);
            bool SetFileHashInfo(UInt32 nTaskID, Byte[] pHashInfo, UInt32 nInfoLen, int nHashMode, UInt64 nFileSize);
        }

        //##################################################################
        #endregion

        #region FileSystem
        //##################################################################
        public interface IAsyncStreamSink
        {
            /// <summary>
            /// Both callbacks receive a CStream plus userdata; IFileSystem.Request takes a sink and
            /// a userdata of these same types.
            /// </summary>
            void OnRequest(CStream stream, object userdata);
            void OnDecode(CStream stream, object userdata);
        }

        public interface IFileSystem
        {
            /// <summary>
            /// userdata defaults to null and priority to 0.
            /// </summary>
            bool Request(String streamName, IAsyncStreamSink sink, object userdata = null, UInt32 priority = 0);
            
            // open file and locate the index table on memory
            bool Open(String streamSysPath);
            
            // search stream name in index table
            bool Find(String streamName);
            
            // return stream if streamName is found, otherwise return null
            CStream Get(String streamName);
            
            bool Close();

            void Release();
        }
        //##################################################################
        #endregion

        #region Hash - verifier
        //##################################################################

        public enum EMHASH_MODE
        {
            /// <summary>
            /// The modes run from 1 to 4, while SetHashInfo and SetFileHashInfo take the mode as
            /// int, so members are cast.
            /// </summary>
            HASH_MODE_MD5 = 1,
            HASH_MODE_SHA1 = 2,
            HASH_BLOCK_MD5 = 3,
            HASH_BLOCK_SHA1 = 4,
        }

        public interface IHashVerifier
        {
            bool SetHashInfo(Byte[] pInfo, UInt32 nLen, int nHashMode);
            void StartVerify(IDataManager pDataManager, UInt64 pos, UInt32 len);
            int GetVerifyState();
            void GetVerifyResult(ref Int64 nErrorPos, ref Int64 nErrorLen);
            void Release();
        }

        //##################################################################
        #endregion

        #region MicroClient-decodemanger & packageopeartion
        //##################################################################
        public interface IMicroClientSink
        {
            /// <summary>
            /// Both callbacks carry two uint userdata values alongside the name and the bytes.
            /// </summary>
            void OnDecodeData(String name, byte[] data, uint userdata_1, uint userdata_2);
            void OnGetFileData(String name, byte[] data, uint userdata_1, uint userdata_2);
        }

        public interface IDecodeMnanger
        {
            void SetDataDir(String baseDir);
            /// <summary>
            /// save and decompress both default to true.
            /// </summary>
            void AddDecode(String path, byte[] pContent, IMicroClientSink sink, uint userdata_1, uint userdata_2, bool save = true, bool decompress = true);
            /// <summary>
            /// cLen, fLen, flag and seek share their names with PkgBlock's cSize, fSize, flags and
            /// seek fields; fLen and cLen are int here, while those fields are UInt32.
            /// </summary>
            void AddDecompress(IAsyncStreamSink sink, byte[] pContent, int cLen, int fLen, UInt32 flag, UInt32 seek, int userdata);
            void HandleFinished();
            void AddReportInfo(String path);
            System.Collections.Generic.Dictionary<uint, uint> GetReportInfo();
            bool DelFile(String name);
        }

        public enum EMCompressType
        {
            /// <summary>
            /// MAX_COMP_TYPE_COUNT is 3, the number of members before it, from EMPTY at 0 through
            /// BZIP2 at 2.
            /// </summary>
            COMP_TYPE_EMPTY = 0,
            COMP_TYPE_LZMA = 1,
            COMP_TYPE_BZIP2 = 2,
            MAX_COMP_TYPE_COUNT = 3,
        }

        public enum EMCryptType
        {
            CRYPT_TYPE_EMPTY = 0,

            /// <summary>
            /// The shifts give 2, 4 and 8, each a single bit, so several types can share one UInt32
            /// crypt mask; the 1 bit is left unused.
            /// </summary>
            CRYPT_TYPE_1 = 0x10 >> 3,
            CRYPT_TYPE_2 = 0x10 >> 2,
            CRYPT_TYPE_3 = 0x10 >> 1,

            MAX_CRYPT_TYPE_COUNT = 0x10 >> 1,
        }

        public enum EMPkgResult
        {
            /// <summary>
            /// PR_OK at 1 is the only positive result, 0 is an unknown error, and each specific
            /// failure has its own negative value from -1 to -9.
            /// </summary>
            PR_OK = 1,
            PR_ERR_UNKNOW = 0,
            PR_ERR_PARAM = -1,
            PR_ERR_MEMORY = -2,
            PR_ERR_OPEN_PACKAGE = -3,
            PR_ERR_CREATE_PACKAGE = -4,
            PR_ERR_OPEN_STREAM = -5,
            PR_ERR_READ_STREAM = -6,
            PR_ERR_WRITE_STREAM = -7,
            PR_ERR_DELETE_FILE = -8,
            PR_ERR_RENAME_FILE = -9,
        }

        /// <summary>
        /// With no access modifier this enum is internal, as is EMCodeFile; STREAM_FILE is 0 and
        /// STREAM_DIR is 1.
        /// </summary>
        enum PkgStreamType
        {
            STREAM_FILE,
            STREAM_DIR,
        }

        enum EMCodeFile
        {
            /// <summary>
            /// The char 'H' cast to Byte gives 72.
            /// </summary>
            EncodeFileID    = (Byte)'H',
            EncodeFileVer   = 1,
        }

        public struct EncodeFileStreamHeader
        {
            public UInt32 id; 
            public UInt32 ver;
            public UInt32 flags;
            public UInt32 fsize;
        }

        /// <summary>
        /// Holds ten UInt32 fields, 40 bytes in all; ht and bt each have an offset and a size,
        /// lstOff has only an offset, and being UInt32 every offset stays below 2^32.
        /// </summary>
        public struct PkgHeader
        {
            public UInt32 id;
            public UInt32 ver;
            public UInt32 pkgSize;
            public UInt32 blockOff;
            public UInt32 htOff;
            public UInt32 htSize;
            public UInt32 btOff;
            public UInt32 btSize;
            public UInt32 lstOff;
            public UInt32 reserved;
        }

        /// <summary>
        /// Returned by IPkgOperation.GetStreamInfo and taken by PKGPROC; every field is UInt32.
        /// </summary>
        public struct PkgBlock
        {
            public UInt32 flags;
            public UInt32 fOffset;
            public UInt32 fSize;
            public UInt32 cSize;
            public UInt32 seek;
        }

        //##################################################################
        #endregion

        #region reactor & thread & event & runnable
        //##################################################################
        public delegate bool PKGPROC(String streamName, uint curStream, uint maxStreamCount, PkgBlock block);

        //##################################################################
        #endregion        
    }

}
