/*
 * Forwards init, login and events to a ThinkingReporter. track adds a common set of fields to
 * every event. It first checks ConfigManager.needReport, then builds the common fields and merges
 * the caller's properties over them. The merged dictionary is serialized to JSON with Newtonsoft
 * and passed to trackEvent.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class ThinkingReporterManager : ReporterManager
    {
        public const string TAG = "ThinkingReporterManager";

        private IReporter mReporter = new ThinkingReporter();

        public void init(InitConfig config)
        {
            // The second argument of the reporter's init is passed as null.
            mReporter.init(config, null);
        }

        public void login(string id)
        {
            mReporter.login(id);
        }

        public void track(string eventName, Dictionary<string, object> properties)
        {
            // When reporting is disabled, the event is dropped entirely, not queued.
            if (!IOC.GetService<ConfigManager>().needReport())
            {
                return;
            }
            var commonParams = getPublicParams();
            // With null or empty properties, only the common fields are sent.
            if (null != properties && properties.Count() > 0)
            {
                commonParams.PutAll(properties);
            }
            //顺序不能换，外层的值会覆盖内层
            mReporter.trackEvent(eventName, JsonConvert.SerializeObject(commonParams));
        }

        private Dictionary<string, object> getPublicParams()
        {
            // A new dictionary on each call keeps localTime and the role fields current per event
            // and stops merged properties from carrying over.
            var commonParams = new Dictionary<string, object>();
            commonParams.Add("appId", Q1Utils.getAppId());
            commonParams.Add("pid", Q1Utils.getPid());
            // The package name is this fixed string, not a value read at runtime.
            var packageName = "BcReporter-packageName";
            commonParams.Add("packageName", packageName);
            commonParams.Add("sdkVer", Q1Utils.getVersion());
            commonParams.Add("uuid", Q1Utils.uuid());
            commonParams.Add("IPAddress", Q1Utils.getIpAddress(true));
            commonParams.Add("localTime", TimeUtils.currentTime());
            commonParams.Add("roleId", ReportSpUtils.id());
            commonParams.Add("roleName", ReportSpUtils.name());
            commonParams.Add("roleLevel", ReportSpUtils.level());
            return commonParams;
        }
    }
}
