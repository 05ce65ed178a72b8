/*
 * Handles the response of a play-time restriction check. A failure with code 1080 or 1081 runs
 * OnFailure, shows the restriction view and reports an event, while other failure codes are only
 * reported. A success with code 0 shows a reminder banner once per remaining-time band, and a
 * welcome banner on the first response. isFirst is static, so every instance shares it, and the
 * first response of either kind clears it.
 */
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using WinSDK.Client.SDKUI;
using WinSDK.Common.Def;

namespace WinSDK.Client.Sdk.Callback
{
    public class PreventAddictionCallback : InnerCallback<PreventAddictionResult>
    {
        private const int PreventAddictionNormalCode = 0;
        private const int PreventAddictionTimeLimitCode = 1080;
        private const int PreventAddictionTimeNotAllowedCode = 1081;

        public static bool isFirst = true;

        public System.Action OnFailure;
        public UserInfo userInfo;

        public Response<PreventAddictionResult> preventData;
        public void onFailure(int errorCode, string msg)
        {
            TRACE.DebugLog("PreventAddictionCallback:" + msg);

            isFirst = false;

            ReportHelper.track(ReportConstants.PREVENT_ADDICTION_FAILED, ReportHelper.getPropertiesMap(msg, errorCode));

            if (errorCode == PreventAddictionTimeLimitCode) //时间超时
            {
                if (OnFailure != null)
                {
                    OnFailure();
                }

                IOC.GetService<ViewManager>().showPreventAddiction(msg);
                ReportHelper.track(ReportConstants.PREVENT_ADDICTION_TIME_LIMIT);
            }
            else if (errorCode == PreventAddictionTimeNotAllowedCode)//不允许游戏时间
            {
                if (OnFailure != null)
                {
                    OnFailure();
                }

                IOC.GetService<ViewManager>().showPreventAddiction(msg);

                ReportHelper.track(ReportConstants.PREVENT_ADDICTION_TIME_NOT_ALLOWED);
            }
            else
                ReportHelper.track(ReportConstants.PREVENT_ADDICTION_REQUEST_FAILED);
        }
        /// <summary>
        /// Per-instance flags, so each reminder band triggers the banner at most once for this
        /// callback.
        /// </summary>
        public bool isSixty = false;
        public bool isThirty = false;

        public void onSuccess(Response<PreventAddictionResult> data)
        {
            if (data == null)
                return;

            TRACE.DebugLog("PreventAddictionCallback:" + data.message);

            ReportHelper.track(ReportConstants.PREVENT_ADDICTION_SUC, ReportHelper.getPropertiesMap(JsonConvert.SerializeObject(data), 0));

            preventData = data;

            // A nonzero success code skips reminders and welcome but still clears isFirst below.
            if (data.errorCode == PreventAddictionNormalCode) //正常
            {
                long RemainTime = data.result.RemainTime;

                bool toShow = false;

                if (!isSixty)
                {
                    // The band 1800..3600 includes 3600 but not 1800. RemainTime 2400 sets isSixty
                    // and shows the banner, a later 1200 sets isThirty and shows it again, and 600
                    // after that shows nothing; zero or less matches neither band.
                    if (RemainTime > 1800 && RemainTime <= 3600)
                    {
                        isSixty = true;
                        toShow = true;
                    }
                }

                if (!isThirty)
                {
                    if (RemainTime > 0 && RemainTime <= 1800)
                    {
                        isThirty = true;
                        toShow = true;
                    }
                }

                if (toShow)
                {
                    // showMessage reads isFirst, so on the first response the banner also carries
                    // the welcome-back text.
                    string topText = showMessage(data);
                    IOC.GetService<ViewManager>().showTopicText(topText);
                }

                if (isFirst)
                {
                    userInfo = IOC.GetService<UserManager>().getUserInfo();
                    IOC.GetService<ViewManager>().showTopWelcome(userInfo);
                }
            }

            // Cleared only after the banners, so this method and showMessage both still see the
            // first-response state.
            isFirst = false;
        }

        public string showMessage(Response<PreventAddictionResult> data)
        {
            StringBuilder builder = new StringBuilder();

            userInfo = IOC.GetService<UserManager>().getUserInfo();

            builder.Append("亲爱的 ");

            string userName = string.Empty;

            if (ToolHelper.IsMobilePhone(userInfo.getUserName()))
            {
                // Replaces the middle four digits with five asterisks: 13812345678 becomes
                // 138*****5678.
                userName = Regex.Replace(userInfo.getUserName(), @"(\d{3})\d{4}(\d{4})", "$1*****$2");
            }
            else if (ToolHelper.IsEmail(userInfo.getUserName()))
            {
                var email = userInfo.getUserName();
                int index = email.IndexOf('@');
                userName = email[0] + "****" + email.Substring(index - 1, email.Length - index + 1);
            }
            else
            {
                // Any other name is shown unmasked, and an empty name falls back to a fixed
                // default.
                userName = !string.IsNullOrEmpty(userInfo.getUserName()) ? userInfo.getUserName() : "玩家";
            }
            builder.Append(userName);

            if (isFirst)
            {
                builder.Append(" 欢迎回来");
            }

            builder.AppendLine();
            builder.AppendLine(data.message);

            return builder.ToString();
        }
    }
}
