/*
 * First step of password recovery: the user confirms an account name, which is checked locally and
 * then queued through IThreadExecuteHelper as a captcha request whose result returns through the
 * event engine. OnExecute treats source ID 1 as success and hands the current account text to
 * InputCaptchaAction. It treats ID 2 as failure and shows a message beside the field. The
 * subscriptions made in Init stay in place until Release is called, so the owner must call Release
 * when discarding the control.
 */
using System;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.ForgetPasswordUI
{
    public partial class UCRetrieveInputAccount : UserControl, IEventExecuteSink
    {
        public Action CloseAction;
        public Action<string> InputCaptchaAction;
        public UCRetrieveInputAccount(string account)
        {
            InitializeComponent();

            // This is set before Init attaches the text-changed handler, so a prefilled account
            // does not turn on the clear button here.
            tbx_AccountRegister.InputText = account;

            Init();
        }

        private void Init()
        {
            // There is one subscription for each source ID that OnExecute tells apart, and Release
            // removes the same two pairs.
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)EventMainID.EVENT_MAIN_REQUEST, (byte)EventBaseDef.REQUEST_EVENT_SRC_FORGET_PW, 1, "AccountRegister");
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)EventMainID.EVENT_MAIN_REQUEST, (byte)EventBaseDef.REQUEST_EVENT_SRC_FORGET_PW, 2, "AccountRegister");
            foreach (Control c in Controls)
            {
                if (c is UCTextWithHLine)
                {
                    UCTextWithHLine textWithHLine = c as UCTextWithHLine;
                    textWithHLine.IsAllowShowClearBtnContent = true;

                    textWithHLine.InputTextChanged += Tbx_TextChanged;
                }
            }
        }

        private void Tbx_TextChanged(object sender, EventArgs e)
        {
            UCTextWithHLine tbx = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(tbx.InputText)) { tbx.IsShowClearBtnContent = false; }
            else tbx.IsShowClearBtnContent = true;
        }

        private bool checkUserNameFormat(string userName)
        {
            // An empty name and a name rejected by MatcherUtils.matchUserName each show their own
            // prompt and stop the request; a valid name clears any earlier prompt.
            if (TextUtils.isEmpty(userName)) { ControlHelper.SetErrorPrompt(label_tipAccount, "用户名不能为空！"); return false; }
            else if (!MatcherUtils.matchUserName(userName)) { ControlHelper.SetErrorPrompt(label_tipAccount, "用户名格式不正确！"); return false; }
            else { ControlHelper.ClearErrotPrompt(); return true; }
        }

        private void btn_Register_Click(object sender, EventArgs e)
        {
            requestRegister();
        }

        private void requestRegister()
        {
            TRACE.DebugLog("requestLogin Account");

            //校验输入是否正确
            //帳號
            string account = tbx_AccountRegister.InputText;
            ReportHelper.track(ReportConstants.FINDPW_CLICK_CONFIRM);
            setAccountRegister(account);
        }

        private void setAccountRegister(string userName)
        {
            if (!checkUserNameFormat(userName)) { return; }

            // When the network is unavailable, the request is dropped without any message from
            // this method.
            if (!NetWorkHelper.getNetworkStatus())
            {
                return;
            }

            IOC.GetService<IThreadExecuteHelper>().AddMethod(delegate ()
            {
                //上报
                ReportHelper.track(ReportConstants.FINDPW_CLICK_GETCAPTCHA, ParamsHelper.createParams(ReportConstants.ACCOUNT, userName));

                // The callback is tagged with ID 1 and the forgot-password source type, which is
                // the source type OnExecute filters on.
                HttpRequestHelper.getSendCaptcha(userName, 4,
                   new HttpRequestReturnCallback<string>(1, (byte)EventBaseDef.REQUEST_EVENT_SRC_FORGET_PW));
            });
        }

        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (bSrcType == (byte)EventBaseDef.REQUEST_EVENT_SRC_FORGET_PW)
            {
                Response<string> rsp = pContext as Response<string>;
                if (dwSrcID == 1)
                {
                    ReportHelper.track(ReportConstants.REQUEST_FINDPW_SUC, ReportHelper.getPropertiesMap(rsp.message, 0));

                    // Invoke runs the block on the control's own thread, which is needed because
                    // it reads the text box. The account is read again at this point, so it is
                    // whatever the box holds now.
                    this.Invoke(new Action(() =>
                    {
                        string account = tbx_AccountRegister.InputText;
                        InputCaptchaAction.Invoke(account);
                    }));
                }
                else if (dwSrcID == 2)
                {
                    ReportHelper.track(ReportConstants.REQUEST_FINDPW_FAILED, ReportHelper.getPropertiesMap(rsp.message, rsp.errorCode));
                    this.Invoke(new Action(() => 
                    {
                        // Codes -1051 and 1002 get fixed texts, one for an unknown account and one
                        // for an account with no bound phone; any other code shows the server's
                        // message.
                        if (rsp.errorCode == -1051)
                        {
                            ControlHelper.SetErrorPrompt(label_tipAccount, "没有此账户！");
                        }
                        else if (rsp.errorCode == 1002)
                            ControlHelper.SetErrorPrompt(label_tipAccount, "账号未绑定安全手机，请点击“需要帮助”！");
                        else
                            ControlHelper.SetErrorPrompt(label_tipAccount, rsp.message);
                    }));
                }
            }
        }

        private void btn_NextTime_Click(object sender, EventArgs e)
        {
            ReportHelper.track(ReportConstants.FINDPW_CLICK_NEED_HELP);
            // The owner must set CloseAction before the help button is used, because it is invoked
            // directly.
            CloseAction.Invoke();
        }

        public void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)EventMainID.EVENT_MAIN_REQUEST, (byte)EventBaseDef.REQUEST_EVENT_SRC_FORGET_PW, 1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)EventMainID.EVENT_MAIN_REQUEST, (byte)EventBaseDef.REQUEST_EVENT_SRC_FORGET_PW, 2);
        }
    }
}
