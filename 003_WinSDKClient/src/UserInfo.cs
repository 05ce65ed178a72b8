/*
 * Holds a user's state: visitor, phone-binding and password flags, real-name and non-kid codes,
 * names, session, user id and several extra strings. Each field is private and reached through a
 * get/set pair, and two pairs of setters (setBindMobile/setIsBindMobile and
 * setPassWord/setIsPassWord) write the same field. The copy constructor builds an independent
 * snapshot of another instance, and ToString prints a short subset of the fields for logging.
 */
using System;

namespace WinSDK.Client
{
    /**
     * 用户信息
     */
    [Serializable]
    public class UserInfo
    {
        // 序列版本id
        private const long serialVersionUID = -3255497508711877075L;
        /**
         * 是否游客状态
         * false--游客， true--非游客
         */
        private bool mVisitor;

        /**
         * 是否绑定手机
         * false--不绑定， true--绑定
         */
        private bool mIsBindMobile;

        /**
         * 是否设置密码
         * false--没设置, true--设置
         */
        private bool mIsPassWord;

        /**
         * 是否实名
         * 0-未实名，1-已实名
         */
        private int mReadNameStatus = 0;

        /**
         * 是否非防沉迷用户
         */
        private int mNoneKid;

        /**
         * 用户名
         */
        private string mUserName;

        /**
         * session
         */
        private string mSession;

        /**
         * UserId
         */
        private string mUserId;

        /// <summary>
        /// mOpenInfo and mExtra start null and are opaque strings to this class; only their
        /// accessors and the copy constructor touch them.
        /// </summary>
        private string mOpenInfo;

        private string mExtra;

        private bool mIsNewUser;


        /// <summary>
        /// realName and mobile are separate from mUserName and mMobileNumber; setting one never
        /// updates the other.
        /// </summary>
        private string realName;

        private string mobile;
        /// <summary>
        /// exp starts at 0 and is stored exactly as given; nothing in this class compares it with
        /// the clock.
        /// </summary>
        private long exp;

        private string mMobileNumber;

        public long getExp()
        {
            return exp;
        }

        public void setExp(long exp)
        {
            this.exp = exp;
        }

        /// <summary>
        /// Static, so it returns the class-wide constant without needing an instance.
        /// </summary>
        public static long getSerialVersionUID()
        {
            return serialVersionUID;
        }

        /// <summary>
        /// Writes the same field as setIsBindMobile, so the two setters are interchangeable.
        /// </summary>
        public void setBindMobile(bool bindMobile)
        {
            mIsBindMobile = bindMobile;
        }


        /// <summary>
        /// Writes the same field as setIsPassWord, so the two setters are interchangeable.
        /// </summary>
        public void setPassWord(bool passWord)
        {
            mIsPassWord = passWord;
        }

        /**
         * 是否新用户
         * @return
         */

        public bool isNewUser()
        {
            return mIsNewUser;
        }

        public void setNewUser(bool newUser)
        {
            mIsNewUser = newUser;
        }

        /**
         * 根据渠道返回手机号
         * @return
         */
        public string getMobileNumber()
        {
            return mMobileNumber;
        }

        public void setMobileNumber(string mobileNumber)
        {
            mMobileNumber = mobileNumber;
        }


        /// <summary>
        /// Leaves every field at its default: false flags, 0 codes and null strings.
        /// </summary>
        public UserInfo()
        {
        }


        /// <summary>
        /// Copies all fifteen instance fields from userInfo through its accessors, and a null
        /// argument throws NullReferenceException on the first call. Strings are immutable, so
        /// sharing their references still gives a snapshot that later setter calls on the source do
        /// not change.
        /// </summary>
        public UserInfo(UserInfo userInfo)
        {
            // The bind-mobile and password flags are each assigned twice, once through the short
            // setter and once through the Is-prefixed one; both writes store the same value.
            setBindMobile(userInfo.isBindMobile());
            setExp(userInfo.getExp());
            setExtra(userInfo.getExtra());
            setIsBindMobile(userInfo.isBindMobile());
            setIsPassWord(userInfo.isPassWord());
            setMobile(userInfo.getMobile());
            setMobileNumber(userInfo.getMobileNumber());
            setNewUser(userInfo.isNewUser());
            setNoneKid(userInfo.getNoneKid());
            setOpenInfo(userInfo.getOpenInfo());
            setPassWord(userInfo.isPassWord());
            setRealName(userInfo.getRealName());
            setRealNameStatus(userInfo.getRealNameStatus());
            setSession(userInfo.getSession());
            setUserId(userInfo.getUserId());
            setUserName(userInfo.getUserName());
            setVisitor(userInfo.isVisitor());
        }

        public string getMobile()
        {
            return mobile;
        }

        public void setMobile(string mobile)
        {
            this.mobile = mobile;
        }

        public string getRealName()
        {
            return realName;
        }

        public void setRealName(string realName)
        {
            this.realName = realName;
        }


        /// <summary>
        /// Returns the raw flag without inverting it, so the true/false meaning documented on
        /// mVisitor passes straight through to callers.
        /// </summary>
        public bool isVisitor()
        {
            return mVisitor;
        }

        public void setVisitor(bool mVisitor)
        {
            this.mVisitor = mVisitor;
        }

        public bool isBindMobile()
        {
            return mIsBindMobile;
        }

        public void setIsBindMobile(bool mIsBindMobile)
        {
            this.mIsBindMobile = mIsBindMobile;
        }

        public bool isPassWord()
        {
            return mIsPassWord;
        }

        public void setIsPassWord(bool mIsPassWord)
        {
            this.mIsPassWord = mIsPassWord;
        }

        /// <summary>
        /// Reads mReadNameStatus, the field behind the real-name status, which starts at 0.
        /// </summary>
        public int getRealNameStatus()
        {
            return mReadNameStatus;
        }

        public void setRealNameStatus(int mReadNameStatus)
        {
            this.mReadNameStatus = mReadNameStatus;
        }

        /// <summary>
        /// mNoneKid has no initializer, so a fresh instance reports 0.
        /// </summary>
        public int getNoneKid()
        {
            return mNoneKid;
        }

        public void setNoneKid(int mNoneKid)
        {
            this.mNoneKid = mNoneKid;
        }

        public string getUserName()
        {
            return mUserName;
        }

        public void setUserName(string mUserName)
        {
            this.mUserName = mUserName;
        }

        public string getSession()
        {
            return mSession;
        }

        public void setSession(string mSession)
        {
            this.mSession = mSession;
        }

        public string getUserId()
        {
            return mUserId;
        }

        public void setUserId(string mUserId)
        {
            this.mUserId = mUserId;
        }

        public string getOpenInfo()
        {
            return mOpenInfo;
        }

        public void setOpenInfo(string mOpenInfo)
        {
            this.mOpenInfo = mOpenInfo;
        }

        public string getExtra()
        {
            return mExtra;
        }

        public void setExtra(string mExtra)
        {
            this.mExtra = mExtra;
        }

        /// <summary>
        /// Prints only seven fields. Session, extra, open info, exp, mobile number, the bind and
        /// password flags and the real-name status are left out, so logs built from this string
        /// cannot show them.
        /// </summary>
        public override string ToString()
        {
            return "UserInfo{" +
                   "mVisitor=" + mVisitor +
                   ", mNoneKid=" + mNoneKid +
                   ", mUserName='" + mUserName + '\'' +
                   ", mUserId='" + mUserId + '\'' +
                   ", mIsNewUser=" + mIsNewUser +
                   ", realName='" + realName + '\'' +
                   ", mobile='" + mobile + '\'' +
                   '}';
        }
    }
}
