/*
 * Keeps remembered login accounts in a dictionary keyed by username. Each Account holds a
 * username, a password, a time string, a login type and a UserInfo. addAccount stores an account
 * under its username, replacing any entry already there. remove deletes by username. getAccountSet
 * hands out the live dictionary itself, so changes a caller makes to it land directly in this
 * object's state.
 */
using System;
using System.Collections.Generic;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    [Serializable]
    public class AccountInfo
    {
        private static long serialVersionUID = 6359462738358034294L;
        /// <summary>
        /// The key is always Account.getUsername(). Dictionary rejects a null key in ContainsKey,
        /// Add and Remove, so every account passed in needs a non-null username.
        /// </summary>
        private Dictionary<string, AccountInfo.Account> mAccounts;

        public AccountInfo() 
        {
            mAccounts = new Dictionary<string, Account>();
        }

        /// <summary>
        /// Account is also its own IComparer, so any Account instance can be passed as the comparer
        /// when sorting a list of accounts.
        /// </summary>
        [Serializable]
        public class Account : IComparer<Account>
        {
            private static long serialVersionUID = -665761973972663616L;
            private string username;
            private string password;
            private string time;
            private int loginType;
            private UserInfo userInfo;

            public string getUsername()
            {
                return username;
            }

            public void setUsername(string username)
            {
                this.username = username;
            }

            public string getPassword()
            {
                return password;
            }

            public void setPassword(string password)
            {
                this.password = password;
            }

            public string getTime()
            {
                return time;
            }

            public void setTime(string time)
            {
                this.time = time;
            }

            public int getLoginType()
            {
                return loginType;
            }

            public void setLoginType(int loginType)
            {
                this.loginType = loginType;
            }

            public UserInfo getUserInfo()
            {
                return userInfo;
            }

            public void setUserInfo(UserInfo userInfo)
            {
                this.userInfo = userInfo;
            }

            /// <summary>
            /// Two accounts are equal when they are the same object, or when both are exactly
            /// Account and their usernames are equal. Password, time, login type and user info are
            /// ignored.
            /// </summary>
            public bool equals(Object o)
            {
                if (this == o) return true;
                if (o == null || typeof(AccountInfo.Account) != o.GetType()) return false;

                Account account = (Account)o;

                return Object.Equals(username, account.username);
            }

            /// <summary>
            /// Calls GetHashCode on username directly, so this needs a non-null username.
            /// </summary>
            public int hashCode()
            {
                return username.GetHashCode();
            }

            public override string ToString()
            {
                return "Account{" +
                        "username='" + username + '\'' +
                        ", password='" + password + '\'' +
                        ", time='" + time + '\'' +
                        ", loginType=" + loginType +
                        ", userInfo=" + userInfo +
                        '}';
            }

            /// <summary>
            /// Sorts by time in descending order, because o2's time is compared to o1's. For
            /// example, times "2" and "1" put the "2" account first. The comparison is on strings,
            /// so the order is only chronological when the time text sorts that way, such as with
            /// fixed-width digits.
            /// </summary>
            public int Compare(Account o1, Account o2)
            {
                return o2.getTime().CompareTo(o1.getTime());
            }
        }

        public Dictionary<String, Account> getAccountSet()
        {
            return mAccounts;
        }

        /// <summary>
        /// Whether or not the new password is empty, an existing entry for the username is removed
        /// and the new object is added in its place, so the latest call wins. A username not yet
        /// present is simply added.
        /// </summary>
        public void addAccount(AccountInfo.Account account)
        {
            //如果已存在该账号并且不为空密码则更新
            if (mAccounts.ContainsKey(account.getUsername()) && !TextUtils.isEmpty(account.getPassword()))
            {
                mAccounts.Remove(account.getUsername());
                mAccounts.Add(account.getUsername(), account);
            }
            else if (mAccounts.ContainsKey(account.getUsername()) && TextUtils.isEmpty(account.getPassword()))
            {
                mAccounts.Remove(account.getUsername());
                mAccounts.Add(account.getUsername(), account);
            }
            else
            {
                mAccounts.Add(account.getUsername(), account);
            }
        }

        /// <summary>
        /// Matches by username only, so any Account with the same username removes the stored one.
        /// An unknown username is ignored.
        /// </summary>
        public void remove(AccountInfo.Account account)
        {
            if (mAccounts.ContainsKey(account.getUsername()))
            {
                mAccounts.Remove(account.getUsername());
            }
        }
    }
}
