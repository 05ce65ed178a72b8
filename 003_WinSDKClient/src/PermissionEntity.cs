/*
 * Describes one permission with three strings: a permission node, its display name and its
 * description. The constructor sets all three together, and each can then be read or replaced
 * separately through its get/set pair.
 */
namespace WinSDK.Client
{
    /**
     * 权限信息
     *
     */
    public class PermissionEntity
    {
        /**
         * 权限节点
         */
        private string mPermission;

        /**
         * 权限描述
         */
        private string mPermissionDesc;

        /**
         * 权限名称
         */
        private string mPermissionName;

        /// <summary>
        /// The arguments come in the order node, name, description, which differs from the field
        /// declaration order of node, description, name. Swapping the last two arguments would
        /// store the name as the description without any error.
        /// </summary>
        public PermissionEntity(string permission, string permissionName, string permissionDesc)
        {
            // All three references are stored as given, nulls included; nothing in this class
            // validates them.
            mPermission = permission;
            mPermissionName = permissionName;
            mPermissionDesc = permissionDesc;
        }

        /**
         * 获取权限节点
         *
         * @return
         */
        public string getPermission()
        {
            return mPermission;
        }

        /**
         * 设置权限节点
         *
         * @param permission
         */
        public void setPermission(string permission)
        {
            mPermission = permission;
        }

        /**
         * 获取权限描述
         *
         * @return
         */
        public string getPermissionDesc()
        {
            return mPermissionDesc;
        }

        /**
         * 设置权限描述
         *
         * @param permissionDesc
         */
        public void setPermissionDesc(string permissionDesc)
        {
            mPermissionDesc = permissionDesc;
        }

        /**
         * 获取权限名称
         *
         * @return
         */
        public string getPermissionName()
        {
            return mPermissionName;
        }

        /**
         * 设置权限名称
         *
         * @param permissionName
         */
        public void setPermissionName(string permissionName)
        {
            mPermissionName = permissionName;
        }
    }
}
