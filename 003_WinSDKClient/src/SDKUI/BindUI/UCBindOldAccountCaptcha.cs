/*
 * Shows a step for binding an account with an SMS captcha. The user types the code, and the
 * control posts it with the stored account on a worker thread. The reply comes back through the
 * event engine into OnExecute. Init subscribes to two event groups, bind replies (3, 14) and
 * captcha resend replies (2, 8), each with source id 1 for success and 2 for failure. Release
 * drops the same four subscriptions. A bind success reports the result, refreshes the session and
 * fires CloseAction; a failure shows the server message next to the input.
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
    public partial class UCBindOldAccountCaptcha : UserControl, IEventExecuteSink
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
        /// Account fixed at construction and sent with every bind request and every captcha resend.
        /// </summary>
        private String userAccount;
        public UCBindOldAccountCaptcha(string username)
        {
            InitializeComponent();
            userAccount = username;
            Init();
        }
        /// <summary>
        /// Each subscription pairs an event id and a source type with a source id, and OnExecute
        /// branches on these same values.
        /// </summary>
        private void Init()
        {
            //序列号订阅
            IOC.GetService<IEventEngine>().Subscibe(this, 2, 8, 1u, "UCBindOldAccountCaptcha");
            IOC.GetService<IEventEngine>().Subscibe(this, 2, 8, 2u, "UCBindOldAccountCaptcha");

            IOC.GetService<IEventEngine>().Subscibe(this, 3, 14, 1u, "UCBindOldAccountCaptcha");
            IOC.GetService<IEventEngine>().Subscibe(this, 3, 14, 2u, "UCBindOldAccountCaptcha");
            // Every UCTextWithHLine child gets its clear button enabled, plus a handler that shows
            // the button only while the field holds text.
            foreach (Control ctl in Controls)
            {
                if (ctl is UCTextWithHLine)
                {
                    UCTextWithHLine tbx = ((UCTextWithHLine)ctl);
                    tbx.IsAllowShowClearBtnContent = true;
                    tbx.InputTextChanged += new EventHandler(this.Tbx_TextChanged);
                }
            }
            // The resend button starts its countdown as soon as the step opens, because the code
            // has already been sent by then.
            CountDownTimerHelper countDownTimer = new CountDownTimerHelper(btn_CodeIdentifying, "重新获取", CommConstants.TOTAL_COUNTDOWN_TIME, CommConstants.TOTAL_COUNTDOWN_SECOND, true);
            countDownTimer.Start();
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
            string code = tbx_Captcha.InputText;
            setAccountBindByCaptcha(code);
        }

        /// <summary>
        /// An empty code stops here with an inline prompt, and a failed network check returns
        /// without a message. Otherwise the report and the HTTP call are queued through
        /// IThreadExecuteHelper instead of running on the click's thread.
        /// </summary>
        private void setAccountBindByCaptcha(string captcha)
        {
            if (String.IsNullOrEmpty(captcha))
            {
                ControlHelper.SetErrorPrompt(label_tipCaptcha, "验证码不能为空！");
                return;
            }
            if (!NetWorkHelper.getNetworkStatus())
                return;
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {

                ReportHelper.track(ReportConstants.BIND_ACCOUNT_CAPTCHA_CLICK_IND, ParamsHelper.createParams()
             .put(ReportConstants.ACCOUNT, userAccount)
             .put(ReportConstants.CAPTCHA, captcha)
             .build());
                // The callback is built with the same 3, 14 pair that Init subscribes to and
                // OnExecute checks.
                HttpRequestHelper.bindingByCaptcha(userAccount, captcha, new HttpRequestReturnCallback<string>(3, 14));
            });

        }

        /// <summary>
        /// Label updates are marshalled with Invoke, because they touch controls from inside the
        /// event callback.
        /// </summary>
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (wEventID == 3 && bSrcType == 14)
            {
                var varContext = pContext as Response<String>;
                if (dwSrcID == 1u)//请求成功
                {
                    ///上报
                    ReportHelper.setReport(ReportConstants.REQUEST_SET_ACCOUNT_SUC, varContext.getMessage(), 0);
                    IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
                    {
                        // After a successful bind, the session is refreshed on the worker queue
                        // with login type 2.
                        HttpRequestHelper.refreshSession(new DefaultLoginCallback.Builder().SetLoginType(2).build(), true);
                    });
                    // The bind-result callback receives code 0 before CloseAction closes this
                    // step.
                    setResult(0, varContext.message);
                    if (CloseAction != null)
                    {
                        CloseAction();
                    }
                }
                else if (dwSrcID == 2u)//请求失败
                {
                    ///上报
                    ReportHelper.setReport(ReportConstants.REQUEST_SET_ACCOUNT_FAILED, varContext.getMessage(), varContext.getErrorCode());
                    this.Invoke(new Action(() => { ControlHelper.SetErrorPrompt(label_tipCaptcha, varContext.getMessage()); }));
                    // The server's error code and message go to the bind-result callback.
                    setResult(varContext.errorCode, varContext.message);
                }
            }
            if (wEventID == 2 && bSrcType == 8)
            {
                // DefaultCodeCallback reports a failure as a Response<bool>.
                var varContext = pContext as Response<bool>;
                if (dwSrcID == 1u)//请求成功
                {
                    // A successful resend needs no action here.
                    return;
                }
                else if (dwSrcID == 2u)//请求失败
                {
                    this.Invoke(new Action(() => { ControlHelper.SetErrorPrompt(label_tipCaptcha, varContext.message); }));
                }
            }
        }
        /// <summary>
        /// Wraps the code and message in a BindingResult and passes it to CallbackManager; this is
        /// the only place this control hands out a bind outcome.
        /// </summary>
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
        /// The owner must call this before discarding the control, since nothing in the control
        /// calls it. Until then the event engine keeps all four subscriptions.
        /// </summary>
        public void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, 2, 8, 1u);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 2, 8, 2u);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 3, 14, 1u);
            IOC.GetService<IEventEngine>().UnSubscibe(this, 3, 14, 2u);
        }

        private void btn_NextTime_Click(object sender, EventArgs e)
        {
            BackAction();
        }

        private void btn_CodeIdentifying_Click(object sender, EventArgs e)
        {
  
            // Requests a new code for the stored account. Type 3 is passed to both the request and
            // DefaultCodeCallback, and the resend button goes to the callback too.
            HttpRequestHelper.getSendCaptcha(userAccount, 3, new DefaultCodeCallback(3, btn_CodeIdentifying));
        }
    }
}
