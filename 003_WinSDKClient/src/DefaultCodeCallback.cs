/*
 * Handles the result of a verification-code request started from a button. On success it starts a
 * countdown on that button, then fires an event-engine notification with the response and tracks a
 * success report, both chosen by captchaType. On failure it stops any running countdown and does
 * the same with a failure response and failure report. captchaType values 1, 3, 4 and 5 each
 * select their own event id and report constants, and any other value only affects the countdown.
 */
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client
{
    public class DefaultCodeCallback : InnerCallback<string>
    {
        private CustomButton mBtnGetcode;
        private int captchaType = 0;

        /// <summary>
        /// A new timer is created on every success, so this is null until the first success, and
        /// onFailure checks for that before stopping it.
        /// </summary>
        public CountDownTimerHelper mCountDownTimerUtils;

        public DefaultCodeCallback(int captchaType, CustomButton btnGetCode) 
        {
            mBtnGetcode = btnGetCode;
            this.captchaType = captchaType;
        }

        public  void onSuccess(Response<string> data)
        {
            // The response message, not its result, is what gets logged and attached to the
            // success report.
            string devCode = data.message;
            TRACE.DebugLog("get code success:" + devCode);
            mCountDownTimerUtils = new CountDownTimerHelper(mBtnGetcode, "重新获取", CommConstants.TOTAL_COUNTDOWN_TIME, CommConstants.TOTAL_COUNTDOWN_SECOND, true);
            mCountDownTimerUtils.Start();
            if (captchaType == 3)
            {
                // The third argument is 1 on every success path and 2 on the matching failure path
                // below, and the first two arguments are the same for each captchaType.
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)8, (uint)1, (object)data);
                ReportHelper.track(ReportConstants.REQUEST_BIND_ACCOUNT_GETECAPTCHA_SUC, ReportHelper.getPropertiesMap(devCode, 0));
            }
            else if (captchaType == 5)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)9, (uint)1, (object)data);

                // Only captchaType 5 consults a stored flag to choose between the upgrade-bind and
                // bind success reports; its failure path always uses the upgrade-bind failure
                // report.
                if (SpUtils.getBoolean(SpConstants.SP_VISITOR_BIND_PHONE,false))
                {
                    ReportHelper.track(ReportConstants.REQUEST_UPGRADE_BIND_CAPTCHA_SUC, ReportHelper.getPropertiesMap(devCode,0));
                }
                else
                    ReportHelper.track(ReportConstants.REQUEST_BIND_GET_CAPTCHA_SUC, ReportHelper.getPropertiesMap(devCode, 0));
            }
            else if (captchaType == 4)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)17, (uint)1, (object)data);
                ReportHelper.track(ReportConstants.REQUEST_FINDPW_CAPTCHA_SUC, ReportHelper.getPropertiesMap(devCode, 0));
            }
            else if (captchaType == 1)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)11, (uint)1, (object)data);
                ReportHelper.track(ReportConstants.REQUEST_PHONE_CAPTCHA_SUC, ReportHelper.getPropertiesMap(devCode, 0));
            }
        }

        public void onFailure(int errorCode,string msg)
        {
            if (mCountDownTimerUtils != null)
            {
                mCountDownTimerUtils.Stop();
            }
            // Failures are published as a Response<bool> that carries only the error code and
            // message, not as the Response<string> type used for success.
            Response<bool> res = new Response<bool>();
            res.setErrorCode(errorCode);
            res.setMessage(msg);
             
            if (captchaType == 3)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)8, (uint)2, (object)res);
                ReportHelper.track(ReportConstants.REQUEST_BIND_ACCOUNT_GETECAPTCHA_FAILED, ReportHelper.getPropertiesMap(msg, 0));
            }
            else if (captchaType == 5)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)9, (uint)2, (object)res);
                ReportHelper.track(ReportConstants.REQUEST_UPGRADE_BIND_CAPTCHA_FAILED, ReportHelper.getPropertiesMap(msg,0));
            }
            else if (captchaType == 4)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)17, (uint)2, (object)res);
                ReportHelper.track(ReportConstants.REQUEST_FINDPW_CAPTCHA_FAILED, ReportHelper.getPropertiesMap(msg, 0));
            }
            else if (captchaType == 1)
            {
                IOC.GetService<IEventEngine>().FireExecute((ushort)2, (byte)11, (uint)2, (object)res);
                ReportHelper.track(ReportConstants.REQUEST_PHONE_CAPTCHA_FAILED, ReportHelper.getPropertiesMap(msg, 0));
            }
        }
    }
}
