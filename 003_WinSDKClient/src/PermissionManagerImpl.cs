/*
 * Implements PermissionManager with nothing beyond a tag constant and an empty constructor.
 */
using WinSDK.Common.Def;


namespace WinSDK.Client
{
    public class PermissionManagerImpl : PermissionManager
    {

        public const string TAG = "PermissionManager";

        public PermissionManagerImpl()
        {

        }

    }
}
