/*
 * Forwards game role, revenue, profile and custom-event calls to the shared Reporter singleton and
 * keeps the role snapshot in ReportSpUtils up to date. Role creation and login first save the
 * whole role, then report it. Name, level and VIP level changes report first and save afterwards,
 * so the reporting code can still read the previous value from ReportSpUtils. Revenue,
 * super-property, custom-event and profile calls only pass their arguments through. The typed
 * profileSet and profileSetOnce overloads box their values so each one reaches the same
 * object-valued Reporter method.
 */
using WinSDK.Client;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    /// <summary>
    /// 使用上报上报数据
    /// ReportHelper上报用户行为{创建用户、修改名字、可自由创建事件}
    /// </summary>
    public class ReportDataHelper
    {
        public const string TAG = "ReportDataHelper";

        #region 用户相关
        /// <summary>
        /// 创建角色
        /// </summary>
        public static void createRole(int serverId, string serverName,
            int roleId, string roleName, int level, int vipLevel,
            int totalRevenue, int gameUserId, string user)
        {
            // The create-role snapshot holds everything known about the new role: server name,
            // total revenue and the SDK user id, none of which the login snapshot carries.
            EventParams roleParams = new EventParams.Builder()
                    .serverId(serverId)
                    .serverName(serverName)
                    .roleId(roleId.ToString() ?? "")
                    .roleName(roleName)
                    .roleLevel(level)
                    .vipLevel(vipLevel)
                    .totalRevenue(totalRevenue)
                    .gameUserId(gameUserId.ToString() ?? "")
                    .userId(user)
                    .build();
            // Saving before reporting puts this role in ReportSpUtils before the report runs.
            // ThinkingReporter.getPublicProperties, for one, builds role_id, role_level and
            // server_id from those stored values.
            ReportSpUtils.save(roleParams);
            Singleton<Reporter>.Instance.createRole(roleParams);
        }

        /// <summary>
        /// 角色登陆
        /// </summary>
        public static void login(int gameUserId, int roleId, string roleName,
            int level, int vipLevel, int serverId)
        {
            // The login snapshot has no server name, revenue or user id. Anything that reads those
            // fields afterwards sees whatever the builder defaults to.
            EventParams roleParams = new EventParams.Builder()
                    .serverId(serverId)
                    .roleId(roleId.ToString() ?? "")
                    .roleName(roleName)
                    .roleLevel(level)
                    .vipLevel(vipLevel)
                    .gameUserId(gameUserId.ToString() ?? "")
                    .build();
            // As in createRole, the save must come first so the login report sees the role that is
            // logging in rather than the previous one.
            ReportSpUtils.save(roleParams);
            Singleton<Reporter>.Instance.roleLogin(roleParams);
        }

        /// <summary>
        /// 累计充值
        /// </summary>
        public static void updateTotalRevenue(long totalRevenue)
        {
            // Revenue is not stored locally and goes straight to the Reporter.
            // ThinkingReporter.updateTotalRevenue adds it to total_pay.
            Singleton<Reporter>.Instance.updateTotalRevenue(totalRevenue);
        }

        /// <summary>
        /// 角色修改名字
        /// </summary>
        public static void updateName(string roleName)
        {
            // The report runs before the save because ThinkingReporter.updateName reads
            // ReportSpUtils.name() as old_role_name. Swapping the two lines would report the new
            // name as the old one.
            Singleton<Reporter>.Instance.updateName(roleName);
            ReportSpUtils.saveRoleName(roleName);
        }

        /// <summary>
        /// 记录用户公共属性
        /// </summary>
        public static void registerSuperProperties(string properties)
        {
            Singleton<Reporter>.Instance.registerSuperProperties(properties);
        }

        /// <summary>
        /// 清除用户公共属性
        /// </summary>
        public static void clearSuperProperties()
        {
            Singleton<Reporter>.Instance.clearSuperProperties();
        }

        /// <summary>
        /// 角色升级
        /// </summary>
        public static void levelUp(int level)
        {
            // The report runs before the save because ThinkingReporter.levelUp reads
            // ReportSpUtils.level() as old_level.
            Singleton<Reporter>.Instance.levelUp(level);
            ReportSpUtils.saveLevel(level);
        }

        /// <summary>
        /// 角色VIP升级
        /// </summary>
        /// <param name="vipLevel"></param>
        public static void vipLevelUp(int vipLevel)
        {
            // As in levelUp, the report runs before the save: vipLevelUp reads
            // ReportSpUtils.vipLevel() as old_vip_level.
            Singleton<Reporter>.Instance.vipLevelUp(vipLevel);
            ReportSpUtils.saveVipLevel(vipLevel);
        }
        #endregion

        #region 自定义事件上报
        /// <summary>
        /// 自定事件上传
        ///  eventName 事件名称。
        ///  properties 事件属性，该事件所需要的其他属性，如：ParamBean -> bean2Json()
        /// </summary>
        public static void track(string eventName, string properties)
        {
            // properties is a JSON object string. ThinkingReporter.trackEvent, for one,
            // deserializes it into a dictionary and logs and drops the event when the JSON is
            // invalid.
            Singleton<Reporter>.Instance.track(eventName, properties);
        }
        #endregion

        #region 属性更新
        public static void profileAppend(string propertyName, string propertyValue)
        {
            Singleton<Reporter>.Instance.profileAppend(propertyName, propertyValue);
        }

        public static void profileIncrement(string propertyName, long propertyValue)
        {
            Singleton<Reporter>.Instance.profileIncrement(propertyName, propertyValue);
        }

        public static void profileSet(string propertyName, string propertyValue)
        {
            // Casting to object selects the Reporter overload that takes an object value, so the
            // string, long, double and bool setters all end on one path.
            Singleton<Reporter>.Instance.profileSet(propertyName, (object)propertyValue);
        }

        public static void profileSet(string propertyName, long propertyValue)
        {
            Singleton<Reporter>.Instance.profileSet(propertyName, (object)propertyValue);
        }

        public static void profileSet(string propertyName, double propertyValue)
        {
            Singleton<Reporter>.Instance.profileSet(propertyName, (object)propertyValue);
        }

        public static void profileSet(string propertyName, bool propertyValue)
        {
            Singleton<Reporter>.Instance.profileSet(propertyName, (object)propertyValue);
        }

        /// <summary>
        /// This overload takes several properties at once as one JSON object string, instead of a
        /// single name/value pair.
        /// </summary>
        public static void profileSet(string properties)
        {
            Singleton<Reporter>.Instance.profileSet(properties);
        }
        public static void profileSetOnce(string properties)
        {
            Singleton<Reporter>.Instance.profileSetOnce(properties);
        }

        public static void profileSetOnce(string propertyName, string propertyValue)
        {
            // As with profileSet, the object cast routes every typed set-once overload to the
            // single object-valued Reporter method.
            Singleton<Reporter>.Instance.profileSetOnce(propertyName, (object)propertyValue);
        }

        public static void profileSetOnce(string propertyName, long propertyValue)
        {
            Singleton<Reporter>.Instance.profileSetOnce(propertyName, (object)propertyValue);
        }

        public static void profileSetOnce(string propertyName, bool propertyValue)
        {
            Singleton<Reporter>.Instance.profileSetOnce(propertyName, (object)propertyValue);
        }

        public static void profileSetOnce(string propertyName, double propertyValue)
        {
            Singleton<Reporter>.Instance.profileSetOnce(propertyName, (object)propertyValue);
        }
        #endregion
    }
}
