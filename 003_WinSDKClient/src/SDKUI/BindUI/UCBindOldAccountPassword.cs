/*
 * Shows a step for binding an account by confirming its password. The typed password is checked
 * locally, then sent with the stored account on a worker thread. The reply returns through the
 * event engine to OnExecute under source type 15, with source id 1 for success and 2 for failure.
 * Success reports the result, refreshes the session, passes code 0 to the bind-result callback and
 * fires CloseAction. Failure reports the server's code and message and shows the message next to
 * the field. The owner must call Release to drop the two subscriptions.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.BindUI
{
    [System.ComponentModel.ToolboxItem(false)]
    public partial class UCBindOldAccountPassword : UserControl, IEventExecuteSink
    {
        /// <summary>
        /// 返回按钮回调
        /// </summary>
        public Action BackAction = null;
        /// <summary>
        /// 关闭按钮回调
        /// </summary>
        public Action CloseAction = null;
        /// <summary>
        /// Account fixed at construction and sent with the password.
        /// </summary>
        private String userAccount;
        public UCBindOldAccountPassword(string username)
        {
            InitializeComponent();
            userAccount = username;
            Init();
        }

        /// <summary>
        /// Subscribes only to the bind reply; unlike the captcha step, this step has no resend
        /// button and no countdown.
        /// </summary>
        private void Init()
        {
            //序列号订阅
            IOC.GetService<IEventEngine>().Subscibe(this, 3, 15, 1u, "UCBindOldAccountPassword");
            IOC.GetService<IEventEngine>().Subscibe(this, 3, 15, 2u, "UCBindOldAccountPassword");
            foreach (Control ctl in Controls)
            {
                if (ctl is UCTextWithHLine)
                {
                    UCTextWithHLine tbx = ((UCTextWithHLine)ctl);
                    tbx.IsAllowShowClearBtnContent = true;
                    tbx.InputTextChanged += new EventHandler(this.Tbx_TextChanged);
                }
            }
        }
        private void Tbx_TextChanged(object sender, EventArgs e)
        {
            UCTextWithHLine tbx = sender as UCTextWithHLine;
            if (String.IsNullOrEmpty(tbx.InputText))
            {
                tbx.IsShowClearBtnContent = false;
            }
            else
                tbx.IsShowClearBtnContent = true;

        }
        private void requestBind()
        {
            TRACE.DebugLog("reques Bind");
            string pwd = tbx_Password.InputText;
            setAccountBindByCaptcha(pwd);
        }

        /// <summary>
        /// Despite its name, this method sends the password. A bad format or a missing network ends
        /// the attempt before anything is queued.
        /// </summary>
        private void setAccountBindByCaptcha(string password)
        {
            if (!checkPasswordFormat(password))
            {
                return;
            }
            if (!NetWorkHelper.getNetworkStatus())
                return;
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                // The callback gets the same 3, 15 pair that Init subscribes to and OnExecute
                // checks.
                HttpRequestHelper.bindingByPassword(userAccount, password, new HttpRequestReturnCallback<string>(3, 15));
            });
        }

        /// <summary>
        /// An empty input or one rejected by StringUtil.checkPwd leaves a red prompt and returns
        /// false. A valid password clears prompts through ControlHelper.ClearErrotPrompt before
        /// returning true.
        /// </summary>
        private bool checkPasswordFormat(string password)
        {
            if (TextUtils.isEmpty(password))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码不能为空！");
                return false;
            }
            else if (!StringUtil.checkPwd(password))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码格式不正确！");
                return false;
            }
            else
            {
                ControlHelper.ClearErrotPrompt();
                return true;
            }
        }
        /// <summary>
        /// Only the source type is tested, which matches the single event pair subscribed in Init.
        /// The label update is marshalled with Invoke.
        /// </summary>
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (bSrcType == 15)
            {
                var varContext = pContext as Response<String>;
                if (dwSrcID == 1u)//请求成功
                {
                    ///上报
                    ReportHelper.setReport(ReportConstants.REQUEST_SET_ACCOUNT_SUC, varContext.getMessage(), 0);
                    IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
                    {
                        HttpRequestHelper.refreshSession(new DefaultLoginCallback.Builder().SetLoginType(2).build(), true);
                    });
                    // Success reaches the bind-result callback with code 0 before CloseAction
                    // closes the step.
                    setResult(0, varContext.message);
                    if (CloseAction != null)
                    {
                        CloseAction();
                    }
                }
                else if (dwSrcID == 2u)//请求失败
                {
                    ///上报
                    setResult(varContext.errorCode, varContext.message);
                    ReportHelper.setReport(ReportConstants.REQUEST_SET_ACCOUNT_FAILED, varContext.getMessage(), varContext.getErrorCode());
                    this.Invoke(new Action(() => { ControlHelper.SetErrorPrompt(label_tipAccount, varContext.getMessage()); }));
                }
            }
        }
        private void setResult(int code, string msg)
        {
            BindingResult result = new BindingResult();
            result.setResult(code);
            result.setMessage(msg);
            CallbackManager.getInstance().onBindAccountResult(result);
        }
        private void btn_Bind_Click(object sender, EventArgs e)
        {
            requestBind();
        }
        /// <summary>
        /// Removes both Init subscriptions; nothing in the control calls it.
        /// </summary>
        public void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, 3, 15, 1u);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 3, 15, 2u);
        }

        private void btn_NextTime_Click(object sender, EventArgs e)
        {
            BackAction();
        }

    }
}
