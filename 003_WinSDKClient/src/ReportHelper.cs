/*
 * A static facade that forwards initialisation, login and event tracking to the ReporterManager
 * resolved from IOC on each call. init must run first so the manager gets an InitConfig before
 * events are tracked.
 */
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client {
    public class ReportHelper {
        public static void init() {
            InitConfig config = new InitConfig();
            config.init();
            IOC.GetService<ReporterManager>().init(config);
        }

        public static void login(string userId) {
            IOC.GetService<ReporterManager>().login(userId);
        }


        public static void autoLogin(string userName) {
            // An 11-digit numeric account is replaced by its getStarMobile form before it is
            // reported.
            if(MatcherUtils.isNumber11(userName)) {
                userName = StringUtil.getStarMobile(userName);
            }
            ReportHelper.track(ReportConstants.Q1_USER_AUTO_SUC, ParamsHelper.createParams()
                    .put(ReportConstants.ACCOUNT, userName).build());
        }
        
        public static void track(string eventName, System.Collections.Generic.Dictionary<string, object> properties) {
            IOC.GetService<ReporterManager>().track( eventName, properties);
        }
        
        /// <summary>
        /// Sends null as the properties, not an empty map.
        /// </summary>
        public static void track(string eventName) {
            IOC.GetService<ReporterManager>().track(eventName, null);
        }

        /// <summary>
        /// Used by setReport to send a message and an error code as the MSG and RESULT_CODE
        /// properties.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, object> getPropertiesMap(string msg, int code) {
            return ParamsHelper.createParams().put(ReportConstants.MSG, msg).put(ReportConstants.RESULT_CODE, code).build();
        }

        public static void setReport(string name, string msg, int errorCode) {
            track(name, getPropertiesMap(msg, errorCode));
        }
    }
}
