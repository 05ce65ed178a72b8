/*
 * Second step of password recovery: the user types the SMS captcha, and the control asks the
 * server to check it as captcha type 4. A countdown on the resend button starts as soon as the
 * control is built, and clicking that button requests a fresh code. Replies arrive through the
 * event engine. The check result (event 1, source 20) either hands account and captcha to
 * NextAction or shows the error, and the resend result (event 2, source 17) is reported and, on
 * failure, shown. Release removes all four subscriptions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.ForgetPasswordUI {
    [ToolboxItem(false)]
    public partial class UCRetrievePassCaptcha : UserControl, IEventExecuteSink{
        public Action BackAction;
        /// <summary>
        /// Receives the account and the accepted captcha, so the next step can send both with the
        /// new password.
        /// </summary>
        public Action<String, String> NextAction;
        private string userAccount;
        public UCRetrievePassCaptcha(String account) {
            InitializeComponent();
            userAccount = account;
            Init();
        }

        private void Init() {
            // Two pairs are subscribed: 2,17 for resend replies and 1,20 for the check reply,
            // which matches HttpRequestReturnCallback<string>(1,20) in setAccountBindByCaptcha;
            // ids 1u and 2u mean success and failure.
            IOC.GetService<IEventEngine>().Subscibe(this,2,17,1u,"UCRetrievePassCaptcha");
            IOC.GetService<IEventEngine>().Subscibe(this,2,17,2u,"UCRetrievePassCaptcha");
            IOC.GetService<IEventEngine>().Subscibe(this,1,20,1u,"BindOldAccount");
            IOC.GetService<IEventEngine>().Subscibe(this,1,20,2u,"BindOldAccount");

            foreach(Control t in Controls) {
                if(t is UCTextWithHLine) {
                    UCTextWithHLine tbx = t as UCTextWithHLine;
                    tbx.IsAllowShowClearBtnContent = true;
                    tbx.InputTextChanged += Tbx_TextChanged;
                }
            }
            // The countdown on btn_CodeIdentifying starts at construction using the totals in
            // CommConstants; the helper is held only in a local, not in a field.
            CountDownTimerHelper timeHelper = new CountDownTimerHelper(btn_CodeIdentifying,"重新获取",CommConstants.TOTAL_COUNTDOWN_TIME,CommConstants.TOTAL_COUNTDOWN_SECOND,true);
            timeHelper.Start();
        }

        private void Tbx_TextChanged(object sender, EventArgs e) {
            UCTextWithHLine tbx = sender as UCTextWithHLine;
            if(string.IsNullOrEmpty(tbx.InputText)) {
                tbx.IsShowClearBtnContent = false;
            } else tbx.IsShowClearBtnContent = true;
        }
        /// <summary>
        /// 请求绑定
        /// </summary>
        private void requestBind() {
            TRACE.DebugLog("reques Bind");
            String captcha = tbx_Captcha.InputText;
            // The click is tracked with the account before the network check, so it is recorded
            // even when no request is sent.
            ReportHelper.track(ReportConstants.BIND_ACCOUNT_CAPTCHA_CLICK_CAPTCHA, ParamsHelper.createParams(ReportConstants.ACCOUNT, userAccount));
            setAccountBindByCaptcha(captcha);
        }
        private void setAccountBindByCaptcha(String captcha) {
            // When the network is down, no request is sent and no message is shown; type 4 here
            // matches the type used when resending the code.
            if(!NetWorkHelper.getNetworkStatus()) return;
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() => {
                HttpRequestHelper.checkCaptcha(userAccount,captcha,4,new HttpRequestReturnCallback<string>(1,20));
            } );
        }
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext) {
            // Each handled branch returns, so a check reply never falls through to the resend
            // handling below.
            if(wEventID == 1 && bSrcType == 20) {
                Response<string> response = pContext as Response<string>;
                if(dwSrcID == 1u) {
                    // Success is tracked with error code 0, while failure passes the server's
                    // errorCode.
                    ReportHelper.track(ReportConstants.REQUEST_FINDPW_SUC, ReportHelper.getPropertiesMap(response.message,0));
                    this.Invoke(new Action(() => {
                        // The captcha is read again on the UI thread when the reply arrives, so
                        // NextAction receives whatever the box holds at that moment.
                        String captcha = tbx_Captcha.InputText;
                        NextAction(userAccount, captcha);
                    } ));
                    return;
                }else if(dwSrcID == 2u) {
                    ReportHelper.track(ReportConstants.REQUEST_FINDPW_FAILED, ReportHelper.getPropertiesMap(response.message,response.errorCode));
                    this.Invoke(new Action(() => {
                        ControlHelper.SetErrorPrompt(label_tipCaptcha, response.message);
                    } ));
                    return;
                }
            }
            // Resend replies: success is only reported, while failure also writes the server
            // message to label_tipCaptcha.
            if(wEventID == 2 && bSrcType == 17) {
                if(dwSrcID == 1u) {
                    Response<string> response = pContext as Response<string>;
                    ReportHelper.setReport(ReportConstants.REQUEST_BIND_GET_CAPTCHA_SUC, response.getMessage(), response.getErrorCode());
                } else if(dwSrcID == 2u) {
                    // DefaultCodeCallback reports a failure as a Response<bool>.
                    Response<bool> response = pContext as Response<bool>;
                    ReportHelper.setReport(ReportConstants.REQUEST_BIND_GET_CAPTCHA_FAILED, response.getMessage(), response.getErrorCode());
                    this.Invoke(new Action(() => {
                        ControlHelper.SetErrorPrompt(label_tipCaptcha, response.message);
                    } ));
                } else {

                }
            }
        }
        private void btn_Bind_Click(object sender,EventArgs e) {
            requestBind();
        }
        public void Release() {
            IOC.GetService<IEventEngine>().UnSubscibe(this,2,17,1u);
            IOC.GetService<IEventEngine>().UnSubscibe(this,2,17,2u);
            IOC.GetService<IEventEngine>().UnSubscibe(this,1,20,1u);
            IOC.GetService<IEventEngine>().UnSubscibe(this,1,20,2u);
        }

        /// <summary>
        /// Leaves the flow through BackAction without sending anything.
        /// </summary>
        private void btn_NextTime_Click(object sender, EventArgs e) {
            BackAction();
        }

        /// <summary>
        /// Requests a new code straight from the click handler with type 4; DefaultCodeCallback is
        /// given the button, and its failure reply is the Response&lt;bool&gt; handled in
        /// OnExecute.
        /// </summary>
        private void btn_CodeIdentifying_Click(object sender,EventArgs e) {
            HttpRequestHelper.getSendCaptcha(userAccount,4,new DefaultCodeCallback(4,btn_CodeIdentifying));

        }


    }
}
