/*
 * Stores one AccountInfo history through EncryptToFileUtil and reads it back, with both directions
 * using the same fixed key and the same path under the work directory. Failures are logged and
 * swallowed, so callers see a missing history rather than an exception.
 */
using System;
using WinSDK.Client.Interface.Service;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    /// <summary>
    /// Keeps the account history in work directory\q1sdk\account.cache, encrypted.
    /// </summary>
    public class AccountServiceImpl : AccountService
    {
        /// <summary>
        /// saveAccountHistory and recoverAccountHistory share this key, so a file is read back with
        /// the key it was written with.
        /// </summary>
        private const string KEY = "WELVOBEX";

        private static string getPath()
        {
            return Api.GetWorkDir() + CommConstants.PRIVATE_FILE_NAME + "\\" + CommConstants.FILE_NAME_ACCOUNT_HISTORY;
        }

        public void saveAccountHistory(AccountInfo info)
        {
            // A null info writes nothing and leaves any saved file as it was.
            if (info == null)
            {
                return;
            }
            try
            {
                EncryptToFileUtil.WriteSerializeDataToFile(getPath(), KEY, info);
            }
            catch (Exception e)
            {
                // The caller gets no sign that the save failed.
                TRACE.ErrorLn("saveAccountHistory failed, " + e.Message);
            }
        }

        /// <summary>
        /// The saved history, or null when there is none or it can't be read.
        /// </summary>
        public AccountInfo recoverAccountHistory()
        {
            try
            {
                return EncryptToFileUtil.ReadSerializeDataFromFile<AccountInfo>(getPath(), KEY);
            }
            catch (Exception e)
            {
                TRACE.ErrorLn("recoverAccountHistory failed, " + e.Message);
                return null;
            }
        }
    }
}
