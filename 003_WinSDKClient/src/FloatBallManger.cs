namespace WinSDK.Client
{
    /// <summary>
    /// 悬浮球管理接口: the float ball itself is shown by ViewManager.showFloatBall, so it has no
    /// members.
    /// </summary>
    public interface FloatBallManger
    {
    }
}
