using System.Collections.Generic;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Common.Def.Params
{
    /// <summary>
    /// One tracked event of the game: the role it concerns, its action and extra data. Extra data
    /// for third-party channels is a JSON object keyed by the channel's number.
    /// </summary>
    public class EventParams
    {
        /// <summary>
        /// Fills a single instance, and build returns that same object. Setters called after build
        /// change it, and a second build returns it again.
        /// </summary>
        public class Builder
        {
            private EventParams mParams = new EventParams();

            public Builder serverId(int serverId) { mParams.mServerId = serverId; return this; }
            public Builder serverName(string serverName) { mParams.mServerName = serverName; return this; }
            public Builder userId(string userId) { mParams.mUserId = userId; return this; }
            public Builder amount(string amount) { mParams.mAmount = amount; return this; }
            public Builder roleId(string roleId) { mParams.mRoleId = roleId; return this; }
            public Builder roleName(string roleName) { mParams.mRoleName = roleName; return this; }
            public Builder roleLevel(int roleLevel) { mParams.mRoleLevel = roleLevel; return this; }
            public Builder vipLevel(int vipLevel) { mParams.mVipLevel = vipLevel; return this; }
            public Builder totalRevenue(long totalRevenue) { mParams.mTotalRevenue = totalRevenue; return this; }
            public Builder gameUserId(string gameUserId) { mParams.mGameUserId = gameUserId; return this; }
            public Builder orderNo(string orderNo) { mParams.mOrderNo = orderNo; return this; }
            public Builder payCurrencyType(string currencyType) { mParams.mPayCurrencyType = currencyType; return this; }
            public Builder extra(string extra) { mParams.mExtra = extra; return this; }
            public Builder action(string action) { mParams.mAction = action; return this; }

            public EventParams build()
            {
                return mParams;
            }
        }

        private int mServerId;
        /// <summary>
        /// Strings start empty rather than null; only a setter given null makes them null.
        /// </summary>
        private string mServerName = "";
        private string mUserId = "";
        private string mAmount = "";
        private string mRoleId = "";
        private string mRoleName = "";
        private int mRoleLevel;
        private int mVipLevel;
        private long mTotalRevenue;
        private string mGameUserId = "";
        private string mOrderNo = "";
        private string mPayCurrencyType = "";
        private string mExtra = "";
        private string mAction = "";
        private long mGameOnlineTime;
        /// <summary>
        /// Null until setThirdPartyChannelextra is called.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> mThirdPartyChannelextra;

        public int getServerId() { return mServerId; }
        public string getServerName() { return mServerName; }
        public string getUserId() { return mUserId; }
        public string getRoleId() { return mRoleId; }
        public string getRoleName() { return mRoleName; }
        public int getRoleLevel() { return mRoleLevel; }
        public int getVipLevel() { return mVipLevel; }
        public long getTotalRevenue() { return mTotalRevenue; }
        public string getGameUserId() { return mGameUserId; }
        public string getExtra() { return mExtra; }
        public string getAction() { return mAction; }
        public long getGameOnlineTime() { return mGameOnlineTime; }

        public void setAction(string action)
        {
            mAction = action;
        }

        /// <summary>
        /// Takes the channels' extra data as JSON, {"&lt;channel number&gt;": {"key": "value"}}.
        /// </summary>
        public void setThirdPartyChannelextra(string json)
        {
            // Replaces the whole map. JSON object keys are text, e.g. {"3": {"k": "v"}}, and each
            // outer key becomes the int channel number.
            mThirdPartyChannelextra = JsonUtils.JsonToObject<Dictionary<int, Dictionary<string, string>>>(json);
        }

        public Dictionary<int, Dictionary<string, string>> getThirdPartyChannelextra()
        {
            // The stored map itself, not a copy; null before any set.
            return mThirdPartyChannelextra;
        }

        /// <summary>
        /// The extra data of one channel, or null when the event has none for it.
        /// </summary>
        public Dictionary<string, string> getThirdPartyChannelextra(EMThirdPartyChannel channel)
        {
            Dictionary<string, string> data;
            // The channel is looked up by its number, the key the JSON used. No map and no entry
            // both give null.
            if (mThirdPartyChannelextra == null || !mThirdPartyChannelextra.TryGetValue((int)channel, out data))
            {
                return null;
            }
            return data;
        }
    }
}
