/*
 * Handles the configuration request. Success saves the check-update flag and the config entity and
 * reports success, while failure reports the error code. Both paths then show the privacy policy.
 * Success expects data.result to be non-null, because it is read before the policy is shown.
 */
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class GetConfigCallback : InnerCallback<ConfigEntity>
    {
        // 成功返回
        public void onSuccess(Response<ConfigEntity> data)
        {
            // 保存是否检查更新
            Q1SpUtils.saveNeedMender(data.result.getIsCheckUpdate());
            // 保存配置信息
            IOC.GetService<ConfigManager>().saveConfigEntity(data.result);
            // 上报获取配置成功
            ReportHelper.setReport(ReportConstants.REQUEST_GET_CONFIG_SUC, data.message, 0);
            // 展示隐私协议
            Singleton<Q1Sdk>.Instance.showPrivacyPolicy();
        }

        public void onFailure(int errorCode,string msg)
        {
            // 上报获取配置失败
            ReportHelper.setReport(ReportConstants.REQUEST_GET_CONFIG_FAILED, msg, errorCode);
            //展示隐私协议
            Singleton<Q1Sdk>.Instance.showPrivacyPolicy();
        }
    }
}
