namespace WinSDK.Client
{
    /// <summary>
    /// 权限管理接口: the desktop asks for no permissions, so it has no members.
    /// </summary>
    public interface PermissionManager
    {
    }
}
