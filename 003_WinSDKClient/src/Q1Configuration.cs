/*
 * Snapshot of device and app identifiers taken when an instance is constructed. The imei, its MD5,
 * a uuid, the pid, the app id, radid and rsid are each read once from Q1Utils or Q1MetaUtils.
 * Setters can replace any of them later. The constructor never fills the app key, so it stays null
 * until setAppKey is called. Q1Sdk builds a new instance on every onResume.
 */
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class Q1Configuration
    {
        private string mUuid;// 设备唯一标识
        private string mImei;// 设备IMEI
        private string mImeiMd5;// 设备IMEI的MD5
        private string mAppId;// 游戏SDK的appId
        private string mAppKey;// 游戏SDK的appKey
        private string mPid;// 游戏SDK的pid
        private string mRadid;
        private string mRsid;

        public Q1Configuration()
        {
            mImei = Q1Utils.imei();
            mImeiMd5 = Q1Utils.imeiMD5();
            mUuid = Q1Utils.uuid();
            mPid = Q1MetaUtils.pid();
            mAppId = Q1MetaUtils.appId();
            mRadid = Q1Utils.radid();
            mRsid = Q1Utils.rsid();
        }

        /// <summary>
        /// Not stored here: each call reads the live environment from the Q1Sdk singleton's config.
        /// It therefore throws when that config is null, which is the case before init and after
        /// Exit.
        /// </summary>
        public int getEnvironment()
        {
            return Q1Sdk.sharedInstance().getConfig().getEnvironment();
        }

        public string getUuid()
        {
            return mUuid;
        }

        public void setUuid(string uuid)
        {
            mUuid = uuid;
        }

        public string getImei()
        {
            return mImei;
        }

        public void setImei(string imei)
        {
            mImei = imei;
        }

        public string getImeiMd5()
        {
            return mImeiMd5;
        }

        public void setImeiMd5(string imeiMd5)
        {
            mImeiMd5 = imeiMd5;
        }

        public string getAppId()
        {
            return mAppId;
        }

        public void setAppId(string appId)
        {
            mAppId = appId;
        }

        public string getAppKey()
        {
            return mAppKey;
        }

        public void setAppKey(string appKey)
        {
            mAppKey = appKey;
        }

        public string getPid()
        {
            return mPid;
        }

        public void setPid(string pid)
        {
            mPid = pid;
        }

        public string getRadid()
        {
            return mRadid;
        }

        public void setRadid(string radid)
        {
            mRadid = radid;
        }

        public string getRsid()
        {
            return mRsid;
        }

        public void setRsid(string rsid)
        {
            mRsid = rsid;
        }
    }
}
