namespace WinSDK.Common.Def.Params
{
    /// <summary>
    /// One payment as the game describes it to Q1PlatformSDK.pay.
    /// </summary>
    public class PayParams
    {
        public string orderNo;
        public string orderItem;
        public string orderSign;
        public string currencyType;
        public string developerPayload;
        public string money;
        public string userId;
        public string roleId;
        public int serverId;
    }
}
