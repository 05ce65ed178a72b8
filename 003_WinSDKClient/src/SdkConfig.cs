/*
 * Holds the options Q1Sdk.init reads: login UI, downloader mode, environment, callback, privacy
 * and hint flags, login and pay types, and the values copied into BugTrace's config. Several
 * getters derive results from the environment number, using switches to pick a company name and
 * agreement page addresses. The nested Builder fills a subset of fields through chained calls; the
 * rest are set through the config's own setters. Some setters check their input and silently keep
 * the previous value when it is rejected.
 */
namespace WinSDK.Client
{
    public class SdkConfig
    {
        /// <summary>
        /// When true, Q1Sdk.init skips the Reporter lifecycle calls and the online-time start.
        /// </summary>
        bool IsDownloader = false;
        bool mLogcat = false;
        bool mLoginUI = false;
        /// <summary>
        /// Default environment is 4, for which needShowLogoDisplay returns true. Q1Sdk.init
        /// overwrites it when the manifest environment is not -1.
        /// </summary>
        int mEnvironment = 4;
        Q1Callback mCallback;
        bool mNeedPrivacyPolicy = false;
        bool mNeedToutiao = false;
        bool mNeedShowHint = true;
        /// <summary>
        /// Both start at -1 and change only through their setters or the Builder.
        /// </summary>
        int mLoginType = -1;
        int mPayType = -1;
        SdkTypeEnum mSdkTypeEnum = SdkTypeEnum.Glacier;

        private int logLevel;
        private bool mBugTrace = false;
        private int mMaxCacheCount = 3;
        private BugTrace.TraceLevel mTraceLevel = BugTrace.TraceLevel.Error;
        /// <summary>
        /// Evaluated when the config is constructed, so the work directory at that moment fixes the
        /// default path.
        /// </summary>
        private string mDurableDirectoryPath = Api.GetWorkDir() + @"BugTraceTemp.txt";
        public string Suffix;
        public bool IsStartSDKCheckAndSendTempFileTrace = false;

        public bool IsAppendTempFile = false;

        /// <summary>
        /// Environments 5, 6 and 7 each get their own name. Every other value, including the
        /// default 4, falls to the last case.
        /// </summary>
        public string getCompanyName()
        {
            string companyName;
            switch (mEnvironment)
            {
                case 5:
                    companyName = "青松";
                    break;
                case 6:
                    companyName = "远山";
                    break;
                case 7:
                    companyName = "明湖";
                    break;
                default:
                    companyName = "白石";
                    break;
            }
            return companyName;
        }

        public bool getIsDownloader()
        {
            return IsDownloader;
        }

        public void setIsDownloader(bool isDownloader)
        {
            this.IsDownloader = isDownloader;
        }

        public bool isLogcat()
        {
            return mLogcat;
        }

        public void setLogcat(bool logcat)
        {
            mLogcat = logcat;
        }

        /// <summary>
        /// Returns the same flag as isLogcat.
        /// </summary>
        public bool getLogcat()
        {
            return mLogcat;
        }

        public void setLoginUI(bool LoginUi)
        {
            mLoginUI = LoginUi;
        }

        public bool getLoginUI()
        {
            return mLoginUI;
        }

        public void setBugTrace(bool enable)
        {
            mBugTrace = enable;
        }

        public bool getBugTrace()
        {
            return mBugTrace;
        }

        public void setMaxCacheCount(int count)
        {
            // Zero and negative counts are ignored and the previous value is kept. For example,
            // setMaxCacheCount(0) leaves the default 3, which init passes to BugTrace as
            // MaxCacheItems.
            if (count <= 0)
            {
                return;
            }
            mMaxCacheCount = count;
        }

        public int getMaxCacheCount()
        {
            return mMaxCacheCount;
        }

        public void setMinimumTraceLevel(BugTrace.TraceLevel traceLevel)
        {
            // Rejects values outside the range from 0 through Crash and leaves the level
            // unchanged; the default is Error.
            if (traceLevel < 0 || traceLevel > BugTrace.TraceLevel.Crash)
            {
                return;
            }
            mTraceLevel = traceLevel;
        }

        public BugTrace.TraceLevel getMinimumTraceLevel()
        {
            return mTraceLevel;
        }

        public void setDurableDirectoryPath(string path)
        {
            // Null or empty paths are ignored, so the default built at construction stays.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            mDurableDirectoryPath = path;
        }

        public string getDurableDirectoryPath()
        {
            return mDurableDirectoryPath;
        }

        public void setIsStartSDKCheckAndSendTempFileTrace(bool isStartSDKCheckAndSendTempFileTrace)
        {
            IsStartSDKCheckAndSendTempFileTrace = isStartSDKCheckAndSendTempFileTrace;
        }

        public bool getIsStartSDKCheckAndSendTempFileTrace()
        {
            return IsStartSDKCheckAndSendTempFileTrace;
        }

        public void setIsAppendTempFile(bool isAppendTempFile)
        {
            IsAppendTempFile = isAppendTempFile;
        }

        public bool getIsAppendTempFile()
        {
            return IsAppendTempFile;
        }
            
        public void setSuffix(string prefix)
        {
            Suffix = prefix;
        }

        public string getSuffix()
        {
            return Suffix;
        }

        public bool IsDeleteTempFileWhenExit = false;
        public void setIsDeleteTempFileWhenExit(bool isDeleteTempFileWhenExit)
        {
            IsDeleteTempFileWhenExit = isDeleteTempFileWhenExit;
        }

        public bool getIsDeleteTempFileWhenExit()
        {
            return IsDeleteTempFileWhenExit;
        }

        public int getLogLevel()
        {
            return logLevel;
        }

        public void setLogLevel(int logLevel)
        {
            this.logLevel = logLevel;
        }

        public int getEnvironment()
        {
            return mEnvironment;
        }

        public void setEnvironment(int environment)
        {
            mEnvironment = environment;
        }

        public Q1Callback getCallback()
        {
            return mCallback;
        }

        public void setCallback(Q1Callback callback)
        {
            mCallback = callback;
        }

        public bool isNeedPrivacyPolicy()
        {
            return mNeedPrivacyPolicy;
        }

        public void setNeedPrivacyPolicy(bool needPrivacyPolicy)
        {
            mNeedPrivacyPolicy = needPrivacyPolicy;
        }


        public bool isNeedToutiao()
        {
            return mNeedToutiao;
        }

        public void setNeedToutiao(bool needToutiao)
        {
            mNeedToutiao = needToutiao;
        }

        public bool isNeedShowHint()
        {
            return mNeedShowHint;
        }

        public void setNeedShowHint(bool needShowHint)
        {
            mNeedShowHint = needShowHint;
        }

        public int getLoginType()
        {
            return mLoginType;
        }

        public void setLoginType(int loginType)
        {
            mLoginType = loginType;
        }

        public int getPayType()
        {
            return mPayType;
        }

        public void setPayType(int payType)
        {
            mPayType = payType;
        }

        public SdkTypeEnum getSdkTypeEnum()
        {
            return mSdkTypeEnum;
        }

        public void setSdkTypeEnum(SdkTypeEnum sdkTypeEnum)
        {
            mSdkTypeEnum = sdkTypeEnum;
        }

        /// <summary>
        /// Environments 5 and 7 share one page, 6 has its own, and every other value uses the
        /// default address.
        /// </summary>
        public string getUserProtocal()
        {
            string userProtocal;
            switch (mEnvironment)
            {
                case 5:
                case 7:
                    userProtocal = "http://www.partner-one.example/UserProtocol.html";
                    break;
                case 6:
                    userProtocal = "http://www.partner-two.example/UserProtocol.html";
                    break;
                default:
                    userProtocal = "https://www.studio-home.example/UserProtocol.html";
                    break;
            }
            return userProtocal;
        }

        /// <summary>
        /// Unlike getUserProtocal, environments 5, 6 and 7 each map to a separate page here.
        /// </summary>
        public string getPrivacyPolicy()
        {
            string privacyPolicy;
            switch (mEnvironment)
            {
                case 5:
                    privacyPolicy = "http://www.partner-one.example/PrivacyPolicy.html";
                    break;
                case 6:
                    privacyPolicy = "http://www.partner-two.example/PrivacyPolicy.html";
                    break;
                case 7:
                    privacyPolicy = "http://www.partner-three.example/PrivacyPolicy.html";
                    break;
                default:
                    privacyPolicy = "https://www.studio-home.example/PrivacyPolicy.html";
                    break;
            }
            return privacyPolicy;
        }

        /// <summary>
        /// Chooses by environment: 5, 6 and 7 have specific addresses, and every other value gets
        /// the default.
        /// </summary>
        public string getPrivacyChildren()
        {
            string privacyChildren;
            switch (mEnvironment)
            {
                case 5:
                    privacyChildren = "http://www.partner-one.example/PrivacyChildren.html";
                    break;
                case 6:
                    privacyChildren = "http://www.partner-two.example/PrivacyPolicy.html";
                    break;
                case 7:
                    privacyChildren = "http://www.partner-three.example/PrivacyChildren.html";
                    break;
                default:
                    privacyChildren = "https://www.studio-home.example/PrivacyChildren.html";
                    break;
            }
            return privacyChildren;
        }

        /// <summary>
        /// True only for environments 0 and 4, so a config left at its default environment shows
        /// the logo.
        /// </summary>
        public bool needShowLogoDisplay()
        {
            return mEnvironment == 0 || 4 == mEnvironment;
        }

        /// <summary>
        /// Derives from Singleton. Its constructor creates one SdkConfig, and every chained call
        /// changes that object. build returns that same object rather than a copy, so calls made
        /// after build still change the returned config.
        /// </summary>
        public class Builder : Singleton<Builder>
        {
            private SdkConfig mConfig;

            public Builder()
            {
                mConfig = new SdkConfig();
            }

            /// <summary>
            /// Each method writes straight into a private field of the enclosing config and returns
            /// this so calls can chain. Options not covered here need the config's own setters
            /// after build.
            /// </summary>
            public Builder logcat(bool logcat)
            {
                this.mConfig.mLogcat = logcat;
                return this;
            }

            public Builder logLevel(int logLevel)
            {
                this.mConfig.logLevel = logLevel;
                return this;
            }

            public Builder environment(int environment)
            {
                this.mConfig.mEnvironment = environment;
                return this;
            }

            public Builder callback(Q1Callback callback)
            {
                this.mConfig.mCallback = callback;
                return this;
            }

            public Builder isNeedPrivacyPolicy(bool isNeedPrivacyPolicy)
            {
                this.mConfig.mNeedPrivacyPolicy = isNeedPrivacyPolicy;
                return this;
            }

            public Builder sdkType(SdkTypeEnum sdkType)
            {
                this.mConfig.mSdkTypeEnum = sdkType;
                return this;
            }

            public Builder needToutiao(bool needToutiao)
            {
                this.mConfig.mNeedToutiao = needToutiao;
                return this;
            }

            public Builder payType(int payType)
            {
                this.mConfig.mPayType = payType;
                return this;
            }

            public Builder loginType(int loginType)
            {
                this.mConfig.mLoginType = loginType;
                return this;
            }

            public SdkConfig build()
            {
                return this.mConfig;
            }
        }
    }
}
