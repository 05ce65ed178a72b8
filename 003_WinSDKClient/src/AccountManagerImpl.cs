/*
 * Keeps the saved login accounts. getAccountInfo loads an AccountInfo once through
 * AccountServiceImpl and caches it in mAccountInfo. Every other method goes through it first, so
 * the cache is filled before any read or change. Deletes and saves change the cached set and then
 * write the whole set back with saveAccountHistory. Lists are ordered by comparer, largest login
 * time first. saveAccountInfo also writes the new account on its own to account.cache under the
 * work directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class AccountManagerImpl : AccountManager
    {
        public const string TAG = "AccountManager";

        /**
* 账号数据读取和持久化接口
*/
        private AccountServiceImpl mAccountService;

        //账户缓存列表
        private AccountInfo mAccountInfo;

        public AccountManagerImpl()
        {
            mAccountService = new AccountServiceImpl();
        }

        /// <summary>
        /// Compares o2 with o1, the reverse of the usual order, so larger times sort first: times
        /// 10 and 20 come out as 20, 10.
        /// </summary>
        Comparison<AccountInfo.Account> comparer = delegate ( AccountInfo.Account o1, AccountInfo.Account o2 )
        {
            return o2.getTime().CompareTo( o1.getTime() );
        };
        /// <summary>
        /// Returns null when no history loads and an empty list when the set is null or empty.
        /// Otherwise it returns only accounts with a non-empty password, newest first.
        /// </summary>
        public List<AccountInfo.Account> getAccountList()
        {
            AccountInfo accountInfo = getAccountInfo();
            if ( accountInfo == null )
                return null;
            Dictionary<string, AccountInfo.Account> accountMap_ = accountInfo.getAccountSet();
            List<AccountInfo.Account> list = new List<AccountInfo.Account>();
            if ( accountMap_ != null && accountMap_.Count > 0 )
            {

                foreach ( KeyValuePair<string, AccountInfo.Account> p in accountMap_ )
                {
                    if ( !TextUtils.isEmpty( p.Value.getPassword() ) )
                    {
                        list.Add( p.Value );
                        // Sorting after each add leaves the list in comparer order when the loop
                        // ends.
                        list.Sort( comparer );
                    }
                }
            }
            return list;
        }
        /**
         * 获取当前保存的账号列表, 根据登录时间排序
         * @return
         */
        public List<AccountInfo.Account> getSortedAccountList()
        {
            List<AccountInfo.Account> list = new List<AccountInfo.Account>();
            // Unlike getAccountList, includes accounts without a password, and getAccountInfo
            // returning null yields an empty list.
            AccountInfo accountInfo = getAccountInfo();
            if ( accountInfo == null )
                return list;
            Dictionary<string, AccountInfo.Account> accountMap_ = accountInfo.getAccountSet();
            if ( accountMap_ != null && accountMap_.Count > 0 )
            {
                list.AddRange( accountMap_.Values );
                list.Sort( comparer );
            }

            return list;
        }

        /**
         * 获取最近场登录账户
         * @return
         */
        public AccountInfo.Account getLatestAccount()
        {
            // Starting from a new empty Account means callers get a non-null object even when no
            // account with a password exists.
            AccountInfo.Account r = new AccountInfo.Account();
            List<AccountInfo.Account> list = getAccountList();
            if ( list != null && list.Count > 0 )
            {
                r = list[0];
            }
            return r;

        }

        /**
* 如果登录成功, 保存账户信息, 防止重复登录, 删除原有账户信息
* @param account
*/
        public void deleteAccount( AccountInfo.Account account )
        {
            // Called only to load mAccountInfo, which the check below reads directly.
            getAccountInfo();
            if ( mAccountInfo == null )
            {
                TRACE.DebugLog( "delete account failed, AccountInfo cannot be null" );
                return;
            }
            mAccountInfo.remove( account );
            mAccountService.saveAccountHistory( mAccountInfo );

        }

        public void deleteAccount( String account )
        {
            getAccountInfo();
            if ( mAccountInfo == null )
            {
                TRACE.DebugLog( "delete account failed, AccountInfo cannot be null" );
                return;
            }

            // When no username matches, FirstOrDefault gives the default pair, whose Value is
            // null, and the check below catches that. With several matches, the first in
            // dictionary order is taken.
            AccountInfo.Account p = mAccountInfo.getAccountSet().Where( kv => kv.Value.getUsername().Equals( account ) )
                .FirstOrDefault().Value;
            if ( p == null )
            {
                TRACE.DebugLog( "delete account failed, AccountInfo.Account cannot be null" );
                return;
            }

            mAccountInfo.remove( p );
            mAccountService.saveAccountHistory( mAccountInfo );
        }

        public AccountInfo getAccountInfo()
        {
            // A null result leaves the field null, so the next call tries to recover the history
            // again.
            if ( mAccountInfo == null )
            {
                mAccountInfo = mAccountService.recoverAccountHistory();
            }
            return mAccountInfo;
        }

        public void saveAccountInfo( String username, String password, long time, int loginType, UserInfo userInfo )
        {

            if ( TextUtils.isEmpty( username ) )
            {
                TRACE.DebugLog( "save failed, username cannot be null" );
                return;
            }
            TRACE.DebugLog( "开始保存账号" + username );
            AccountInfo info = getAccountInfo();
            // With no history yet, a fresh AccountInfo is started; it becomes the cache only after
            // the new account is added.
            if ( info == null )
            {
                info = new AccountInfo();

            }


            TRACE.DebugLog( "开始保存账号" );
            try
            {
                AccountInfo.Account account = new AccountInfo.Account();
                account.setUsername( username );
                account.setPassword( password );
                account.setTime( StringUtil.timeStampDate( time ) );
                account.setLoginType( loginType );
                account.setUserInfo( userInfo );
                info.addAccount( account );
                mAccountInfo = info;
                TRACE.DebugLog( "saveAccountHistory" + account.getUsername() );


                String url = Api.GetWorkDir() + "q1sdk\\account.cache";
                EncryptToFileUtil.WriteSerializeDataToFile( url, password, account );



            }
            catch ( Exception e )
            {
                TRACE.DebugLog( "saveAccountHistory:" + e.StackTrace + e.Message );
            }


            // This runs after the try block, so a failure writing account.cache still saves the
            // in-memory set with the added account.
            mAccountService.saveAccountHistory( mAccountInfo );

        }

        /// <summary>
        /// Uses the same exact-username lookup as deleteAccount(String). Returns null both when no
        /// history exists and when nothing matches.
        /// </summary>
        public  AccountInfo.Account GetAccount( String username )
        {
            getAccountInfo();
            if ( mAccountInfo == null )
            {
                TRACE.DebugLog( "get account failed, AccountInfo cannot be null" );
                return null;
            }

            AccountInfo.Account p = mAccountInfo.getAccountSet().Where( kv => kv.Value.getUsername().Equals( username ) )
                .FirstOrDefault().Value;
            if ( p == null )
            {
                TRACE.DebugLog( "get account failed, AccountInfo.Account cannot be null" );
                return null;
            }

            return p;
        }

    }
}
