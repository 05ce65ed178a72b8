/*
 * Handles the first step of binding a guest to an existing account. The entered account name is
 * checked locally, then a captcha request for it is queued on a worker thread. Replies arrive in
 * OnExecute for the two request codes subscribed in Init. A captcha reply sends the name to
 * ShowBindTypeAction with step 1, and an "account exists" check result sends it with step 2. Any
 * other check result shows its message beside the field. Release undoes both subscriptions.
 */
using System;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.BindUI
{
    /// <summary>
    /// 游客绑定老账号页面（未注册）
    /// </summary>
    public partial class UCBindOldAccount : UserControl, IEventExecuteSink
    {
        public Action CloseAction;
        /// <summary>
        /// Receives the entered account name and the next step, 1 or 2. OnExecute invokes it
        /// directly, so the owner sets it before any reply can arrive.
        /// </summary>
        public Action<string,int> ShowBindTypeAction;
        public UCBindOldAccount()
        {
            InitializeComponent();

            Init();
        }

        private void Init()
        {
            // Both subscriptions share the event and source type and differ only in request code,
            // which is how OnExecute tells the two replies apart.
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)ENUM_EVENT.LPN_CMD_ACCOUNT_REGISTER, (byte)EventSessionType.LP_SRC_HTTP_SEND_CAPTCHA, (uint)REQUESTCODE.CAPTCHAREGISTER, "AccountRegister");
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)ENUM_EVENT.LPN_CMD_ACCOUNT_REGISTER, (byte)EventSessionType.LP_SRC_HTTP_SEND_CAPTCHA, (uint)REQUESTCODE.ACCOUNTCHECK, "AccountRegister");
            foreach (Control item in Controls)
            {
                if (item is UCTextWithHLine)
                {
                    UCTextWithHLine tbx = item as UCTextWithHLine;
                    tbx.IsAllowShowClearBtnContent = true;
                    tbx.InputTextChanged += Tbx_TextChanged;
                }
            }
        }

        /// <summary>
        /// The clear button shows only while the box holds text, so an empty box never offers it.
        /// </summary>
        private void Tbx_TextChanged(object sender,EventArgs e)
        {
            UCTextWithHLine ts = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(ts.InputText))
            {
                ts.IsShowClearBtnContent = false;
            }
            else
                ts.IsShowClearBtnContent = true;
        }


        /// <summary>
        /// 验证用户名格式
        /// </summary>
        private bool checkUserNameFormat(string userName)
        {
            // Checks run in order, emptiness first and then the MatcherUtils format rule. The
            // first failure writes its message into label_tipAccount and stops the request.
            if (TextUtils.isEmpty(userName))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名不能为空！");
                return false;
            }
            else if (!MatcherUtils.matchUserName(userName)) 
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名格式不正确！");
                return false;
            }else 
            {
                ControlHelper.ClearErrotPrompt();
                return true;
            }
        }

        /// <summary>
        /// 请求注册
        /// </summary>
        private void btn_Register_Click(object sender, EventArgs e)
        {
            requestRegister();
        }

        private void requestRegister()
        {
            TRACE.DebugLog("requestLogin Account");
            string userName = this.tbx_AccountRegister.InputText;
            setAccountRegister(userName);
        }

        /// <summary>
        /// 设置账户注册信息
        /// </summary>
        private void setAccountRegister(string userName)
        {
            if (!checkUserNameFormat(userName))
            {
                return;
            }
            // With no network the click ends here and no request is queued.
            if (!NetWorkHelper.getNetworkStatus()) return;
            // The request runs on the thread helper, so the click handler returns at once. Its
            // reply reaches OnExecute through the event engine, tagged with the event and source
            // type given to the callback.
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                HttpRequestHelper.getSendCaptcha(userName,3, new HttpRequestReturnCallback<string>(
                     (byte)ENUM_EVENT.LPN_CMD_ACCOUNT_REGISTER,
                    (byte)EventSessionType.LP_SRC_HTTP_SEND_CAPTCHA));
            });
        }

        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if ((ENUM_EVENT.LPN_CMD_ACCOUNT_REGISTER == (ENUM_EVENT)wEventID) && (bSrcType == (byte)EventSessionType.LP_SRC_HTTP_SEND_CAPTCHA)
               )
            {
                var result = pContext as Response<string>;
                // For a captcha reply the response content is not read. The name comes from the
                // text box as it stands when the reply is handled.
                if (dwSrcID == (uint)REQUESTCODE.CAPTCHAREGISTER)
                {
                    // Replies arrive off the UI thread, so reading the text box and switching
                    // pages go through Invoke.
                    this.Invoke(new Action(() =>
                    {
                        ShowBindTypeAction.Invoke(tbx_AccountRegister.InputText, 1);
                    }));
                }
                else if (dwSrcID == (uint)REQUESTCODE.ACCOUNTCHECK)
                {
                    // Only the "account exists" result moves on, to the password step. Every other
                    // result code shows the server's message.
                    if (result.errorCode == (int)WEB_RESULT.RESULT_ACCOUNT_ISEXIST)
                    {
                        this.Invoke(new Action(() =>
                        {
                            ShowBindTypeAction.Invoke(tbx_AccountRegister.InputText, 2);
                        }));
                    }
                    else
                    {
                        this.Invoke(new Action(() =>
                        {
                            ControlHelper.SetErrorPrompt(label_tipAccount, result.message);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// 下次再说
        /// </summary>
        private void btn_NextTime_Click(object sender, EventArgs e)
        {
            if (CloseAction != null)
            {
                CloseAction();
            }
        }

        /// <summary>
        /// Pairs with the two subscriptions made in Init. The dialog calls this from its own
        /// Release.
        /// </summary>
        public void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)ENUM_EVENT.LPN_CMD_ACCOUNT_REGISTER, (byte)EventSessionType.LP_SRC_HTTP_SEND_CAPTCHA, (uint)REQUESTCODE.CAPTCHAREGISTER);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)ENUM_EVENT.LPN_CMD_ACCOUNT_REGISTER, (byte)EventSessionType.LP_SRC_HTTP_SEND_CAPTCHA, (uint)REQUESTCODE.ACCOUNTCHECK);
        }
    }
}
