namespace WinSDK.Common.Def
{
    /// <summary>
    /// Third-party log channels, by the number used in Q1_THIRDPARTYCHANNEL and in an event's
    /// channel extra data. Each channel has two names of equal value.
    /// </summary>
    public enum EMThirdPartyChannel
    {
        CHANNEL_YOUYIWAN = 1,
        CTPC_YouyiwanReporter = CHANNEL_YOUYIWAN,
        CHANNEL_TENCENT = 2,
        enumTencent = CHANNEL_TENCENT,
        CHANNEL_360 = 3,
        CTPC_AOCHUANG360 = CHANNEL_360,
    }
}
