/*
 * Download-side definitions: block states, hash verification states, and the callbacks an HTTP
 * download reports through, each naming the task it concerns.
 */
using System;

namespace calrivio
{
    namespace DownloadEngine
    {
        enum EMBlockState
        {
            BlockComplete = 0,
            BlockRequesting,
            BlockIdle,
        }

        public enum EMHASH_VERIFY
        {
            /// <summary>
            /// Only success is positive; failure is 0, and -1 to -3 mark verification that is
            /// pending, idle or not needed.
            /// </summary>
            HASH_VERIFY_STATE_SUCESS = 1,
            HASH_VERIFY_STATE_FAILED = 0,
            HASH_VERIFY_STATE_PENDING = -1,
            HASH_VERIFY_STATE_IDLE = -2,
            HASH_VERIFY_STATE_NONEED = -3,
        }

        public interface IHttpDownloadEventHandler
        {
            void OnGetFileSize(Common.IDispatchableTask task, UInt64 nFileSize);
            void OnRecvData(Common.IDispatchableTask task, String strUrl, UInt64 offset, byte[] data, UInt32 dataLen);
            void OnFileOK(Common.IDispatchableTask task);
            void OnDownloadError(Common.IDispatchableTask task, int nErrorCode, String szErrorMsg);
        }
    }
}
