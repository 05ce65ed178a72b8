/*
 * Keeps the current role's details and two report counters in the in-process SpUtils map under
 * fixed keys. save merges an EventParams into that map and sends the user id to the GameIni store
 * via Q1SpUtils instead. clearRoleInfo resets the role fields. Getters fall back to "" for strings
 * and 0 for ints, except isFirst, which falls back to 1.
 */
using WinSDK.Common.Def.Utils;
using WinSDK.Common.Def.Params;

namespace WinSDK.Client
{
    public class ReportSpUtils
    {

        /// <summary>
        /// The role keys are private to this class; only the first-start and start-count keys are
        /// public for other code to use.
        /// </summary>
        private const string KEY_ID = "role_id";
        private const string KEY_NAME = "role_name";
        private const string KEY_LEVEL = "role_level";
        private const string KEY_VIP_LEVEL = "role_vip_level";
        private const string KEY_SERVER_ID = "server_id";
        private const string KEY_GAME_USER_ID = "game_user_id";
        public const string KEY_IS_FIRST = "report_is_first";
        public const string KEY_START_NUM = "report_start_num";

        public static void saveRoleName(string roleName)
        {
            SpUtils.putString(KEY_NAME, roleName);
        }

        public static void saveLevel(int level)
        {
            SpUtils.putInt(KEY_LEVEL, level);
        }

        public static void saveVipLevel(int vipLevel)
        {
            SpUtils.putInt(KEY_VIP_LEVEL, vipLevel);
        }

        public static void saveServerId(int serverId)
        {
            SpUtils.putInt(KEY_SERVER_ID, serverId);
        }

        public static int serverId()
        {
            return SpUtils.getInt(KEY_SERVER_ID, 0);
        }

        public static int vipLevel()
        {
            return SpUtils.getInt(KEY_VIP_LEVEL, 0);
        }

        public static string name()
        {
            return SpUtils.getString(KEY_NAME);
        }

        public static int level()
        {
            return SpUtils.getInt(KEY_LEVEL, 0);
        }

        public static string id()
        {
            return SpUtils.getString(KEY_ID);
        }

        /// <summary>
        /// Merges rather than replaces: only non-empty strings and positive ints overwrite stored
        /// values. Example: with level 10 stored, an EventParams with level 0 leaves 10, while
        /// level 11 stores 11. A field can therefore be reset only by clearRoleInfo.
        /// </summary>
        public static void save(EventParams parameters)
        {
            string roleId = parameters.getRoleId();
            if (!TextUtils.isEmpty(roleId))
            {
                SpUtils.putString(KEY_ID, roleId);
            }
            int serverId = parameters.getServerId();
            if (serverId > 0)
            {
                SpUtils.putInt(KEY_SERVER_ID, serverId);
            }
            string roleName = parameters.getRoleName();
            if (!TextUtils.isEmpty(roleName))
            {
                SpUtils.putString(KEY_NAME, roleName);
            }
            int roleLevel = parameters.getRoleLevel();
            if (roleLevel > 0)
            {
                SpUtils.putInt(KEY_LEVEL, roleLevel);
            }
            int vipLevel = parameters.getVipLevel();
            if (vipLevel > 0)
            {
                SpUtils.putInt(KEY_VIP_LEVEL, vipLevel);
            }
            string gameUserId = parameters.getGameUserId();
            if (!TextUtils.isEmpty(gameUserId))
            {
                SpUtils.putString(KEY_GAME_USER_ID, gameUserId);
            }
            // The user id goes to the GameIni key "q1_user_id", not to SpUtils, so clearRoleInfo
            // leaves it in place.
            string userId = parameters.getUserId();
            if (!TextUtils.isEmpty(userId))
            {
                Q1SpUtils.saveUserId(userId);
            }
        }

        /// <summary>
        /// Writes "" and 0 instead of removing keys, which reads back the same as absent keys. The
        /// first-start flag and start count are not touched.
        /// </summary>
        public static void clearRoleInfo()
        {
            SpUtils.putString(KEY_ID, "");
            SpUtils.putInt(KEY_SERVER_ID, 0);
            SpUtils.putString(KEY_NAME, "");
            SpUtils.putInt(KEY_LEVEL, 0);
            SpUtils.putInt(KEY_VIP_LEVEL, 0);
            SpUtils.putString(KEY_GAME_USER_ID, "");
        }

        /// <summary>
        /// Reads as 1 until saveFirst stores a value.
        /// </summary>
        public static int isFirst()
        {
            return SpUtils.getInt(KEY_IS_FIRST, 1);
        }

        public static void saveFirst(int first)
        {
            SpUtils.putInt(KEY_IS_FIRST, first);
        }

        public static void saveStartNum(int num)
        {
            SpUtils.putInt(KEY_START_NUM, num);
        }

        /// <summary>
        /// Defaults to 0, unlike Q1SpUtils.getStartNum, which defaults to 1; the two counters are
        /// stored separately.
        /// </summary>
        public static int getStartNum()
        {
            return SpUtils.getInt(KEY_START_NUM, 0);
        }

        public static string gameUserId()
        {
            return SpUtils.getString(KEY_GAME_USER_ID);
        }
    }
}
