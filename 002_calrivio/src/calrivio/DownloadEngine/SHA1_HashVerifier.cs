/*
 * Checks a downloaded file against SHA1, using either one hash of the whole file or a list of
 * hashes, one per 10 MiB block. SetHashInfo stores the expected hashes and makes the verifier
 * ready. StartVerify then asks the data manager for data, and it uses block mode only when the
 * number of stored block hashes matches the file's block count. Each read answer comes back
 * through onReadResult, which hashes the data, compares it, and in block mode asks for the next
 * block, so one StartVerify call starts a chain of reads that ends at the last block or the first
 * mismatch. Callers poll GetVerifyState and GetVerifyProgress, and collect mismatched ranges one
 * at a time through GetVerifyResult.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
    public class SHA1_HashVerifier : IHashVerifier , IDataReadHandler
    {
        public SHA1_HashVerifier()
        {
            m_nVerifyState = (int)EMVerifyState.enWaitForVerify;
            m_nProgress = 0.0f;
            m_pDataManager = null;
            m_HashInfo = new byte[SHA1_HASH_LENGTH];
            m_BlockHashs = new List<string>();
            m_ErrorResult = new Dictionary<long, long>();
        }

        /// <summary>
        /// The block size is 10 MiB (10,485,760 bytes); the final block may be shorter.
        /// </summary>
        public const int HASH_BLOCK_SIZE = 1024 * 1024 * 10;
        public const int SHA1_HASH_LENGTH = 20;
        /// <summary>
        /// Negative states are unfinished (no hash set, ready, running), while 0 and 1 are the
        /// final failure and success.
        /// </summary>
        enum EMVerifyState
        {
            enWaitForVerify = (-3),
            enReadyToVerify = (-2),
            enDoing = (-1),
            enHashFailure = 0,
            enHashSuccess = 1
        }
        public const int BLOCK_VERIFY = 1;
        public const int FILE_VERIFY = 0;

        private byte[] m_HashInfo;
        private int m_nVerifyState;   //校验状态
        private float m_nProgress;    //校验进度
        private IDataManager m_pDataManager;   //数据管理对象

        private List<string> m_BlockHashs;
        /// <summary>
        /// Mismatched regions, keyed by start position, with their length as the value.
        /// </summary>
        private Dictionary<long, long> m_ErrorResult; 

        /// <summary>
        /// Either mode moves the state to enReadyToVerify. Block hashes are kept as hyphenated hex
        /// text so they compare directly with BitConverter.ToString of a computed hash.
        /// </summary>
        public virtual bool SetHashInfo(byte[] pInfo, uint nLen, int nHashMode)
        {
            if (nHashMode == (int)EMHASH_MODE.HASH_MODE_SHA1)
            {
                if (nLen != 20)
                {
                    Help_Update.ErrorLn("the length of SHA1 hash string must be " + SHA1_HASH_LENGTH);
                    return false;
                }

                Array.Copy(pInfo, m_HashInfo, SHA1_HASH_LENGTH);
                m_nVerifyState = (int)EMVerifyState.enReadyToVerify;
                return true;

            }
            else  if (nHashMode == (int)EMHASH_MODE.HASH_BLOCK_SHA1)
            {
                // The block list must be made of whole 20-byte hashes: 60 bytes give three block
                // hashes, and 50 bytes are refused. Each call appends to the stored list.
                if (nLen % SHA1_HASH_LENGTH != 0)
                {
                    Help_Update.ErrorLn("the length of SHA1 hash string must be " + SHA1_HASH_LENGTH);
                    return false;
                }

                for (int i = 0; i < nLen; i+= SHA1_HASH_LENGTH)
                {
                    m_BlockHashs.Add(BitConverter.ToString(pInfo, i, SHA1_HASH_LENGTH));
                }
                m_nVerifyState = (int)EMVerifyState.enReadyToVerify;
                return true;

            }
            Help_Update.ErrorLn("Only accept SHA1 hash mode");
            return false;
        }
        public virtual void StartVerify(IDataManager pDataManager, ulong pos, uint len)
        {
            // Nothing starts until a hash has been set, and nothing starts while a check is
            // already running.
            if (m_nVerifyState == (int)EMVerifyState.enWaitForVerify ||
                m_nVerifyState == (int)EMVerifyState.enDoing)
                return;

            m_nProgress = 0.0f;
            m_nVerifyState = (int)EMVerifyState.enDoing;
            m_pDataManager = pDataManager;            
            
            // Blocks are counted rounding up: a 25 MiB file gives (26,214,400 - 1) / 10,485,760 +
            // 1 = 3.
            int nBlockCount = (int)((pDataManager.GetTotalSize() - 1) / HASH_BLOCK_SIZE + 1);
            // With any other count of block hashes, the whole file is read once and compared with
            // the single file hash.
            if (m_BlockHashs.Count == nBlockCount)
            {
                pDataManager.ReadData(0, (uint)Math.Min(pDataManager.GetTotalSize(), HASH_BLOCK_SIZE), this, BLOCK_VERIFY);
            }
            else
            {
                pDataManager.ReadData(0, (uint)pDataManager.GetTotalSize(), this , FILE_VERIFY);
            }
        }

        public virtual int GetVerifyState()
        {
            return m_nVerifyState;
        }

        public void SetVerifyState(int state)
        {
            m_nVerifyState = state;
        }

        /// <summary>
        /// Hands out one recorded mismatch and removes it, so repeated calls drain the set; with
        /// none left, both outputs are 0.
        /// </summary>
        public virtual void GetVerifyResult(ref long nErrorPos, ref long nErrorLen)
        {
            if (m_ErrorResult.Count == 0)
            {
                nErrorPos = 0;
                nErrorLen = 0;
            }
            else
            {
                var iter = m_ErrorResult.GetEnumerator();
                iter.MoveNext();
                nErrorPos = iter.Current.Key;
                nErrorLen = iter.Current.Value;
                m_ErrorResult.Remove(iter.Current.Key);
            }
        }

        public virtual void onReadResult(bool result, ulong pos, byte[] data, uint len, uint userdata)
        {
            if (!result)
            {
                Help_Update.ErrorLn("Read result error");
                m_nVerifyState = (int)EMVerifyState.enHashFailure;
                return;
            }

            // A block answer is recognised by its BLOCK_VERIFY tag and a length no larger than one
            // block; anything else is checked as the whole file.
            if (userdata == BLOCK_VERIFY && len <= HASH_BLOCK_SIZE)
            {
                // The block index comes from the position: pos 20,971,520 is block 2.
                int nIndex = (int)(pos / HASH_BLOCK_SIZE);
                if (nIndex >= m_BlockHashs.Count)
                {
                    Help_Update.ErrorLn("Logic error when verified");
                    m_nVerifyState = (int)EMVerifyState.enHashFailure;
                    return;
                }
                // Each block adds 100/(2n) percent before hashing and again after, so n blocks
                // reach 100; with 4 blocks, each step is 12.5.
                m_nProgress += (float)(100.0 / (m_BlockHashs.Count * 2));
                SHA1 hash = new SHA1CryptoServiceProvider();
                // Only min(len, data.Length) bytes are hashed, so a buffer shorter than len is not
                // overrun.
                byte[] buffer = hash.ComputeHash(data, 0, Math.Min((int)len, data.Length));
                if (String.Compare(m_BlockHashs[nIndex], BitConverter.ToString(buffer), StringComparison.Ordinal) != 0)
                {
                    m_ErrorResult[(long)pos] = len;
                    Help_Update.ErrorLn("Hash not match");
                    m_nVerifyState = (int)EMVerifyState.enHashFailure;
                    return;
                }

                if (m_pDataManager == null)
                {
                    Help_Update.ErrorLn("DataManager is NULL");
                    m_nVerifyState = (int)EMVerifyState.enHashFailure;
                    return;
                }

                // The next block starts one block further on and is cut to what remains: in a 25
                // MiB file, the block at 20 MiB is 5 MiB long. When this block reaches the end of
                // the file, the check succeeds.
                if (pos + len < m_pDataManager.GetTotalSize())
                {
                    ulong nextPos = pos + HASH_BLOCK_SIZE;
                    ulong nextLen = Math.Min(m_pDataManager.GetTotalSize() - nextPos, HASH_BLOCK_SIZE);
                    TRACE.TraceLn("Check block " + nextPos + "," + nextLen);
                    m_pDataManager.ReadData(nextPos, (uint)nextLen, this , BLOCK_VERIFY);
                }
                else
                {
                    m_nVerifyState = (int)EMVerifyState.enHashSuccess;
                }

                m_nProgress += (float)(100.0 / (m_BlockHashs.Count * 2)); ;
                if (m_nProgress > 100)
                    m_nProgress = 100;
                
            }
            else
            {
                // Whole-file mode shows 50 while hashing and 100 afterwards, whether or not the
                // hash matched.
                m_nProgress = 50;
                SHA1 hash = new SHA1CryptoServiceProvider();
                byte[] buffer = hash.ComputeHash(data, 0, Math.Min((int)len, data.Length));
                if (String.Compare(BitConverter.ToString(m_HashInfo), BitConverter.ToString(buffer), StringComparison.Ordinal) != 0)
                {
                    m_ErrorResult[(long)pos] = len;
                    m_nVerifyState = (int)EMVerifyState.enHashFailure;
                }
                else
                {
                    m_nVerifyState = (int)EMVerifyState.enHashSuccess;
                }
                m_nProgress = 100;
            }
        }

        public virtual int GetVerifyProgress()
        {
            return (int)m_nProgress;
        }


        /// <summary>
        /// Once the data manager is dropped, a later block answer that matches fails at the null
        /// check instead of reading on.
        /// </summary>
        public virtual void Release()
        {
            m_pDataManager = null;
        }
    }
}
