/*
 * Lets a user bind an account name and password to the current login. The name is checked with the
 * server when its box loses focus, and a register-by-password request is sent when the bind button
 * is clicked. Init subscribes this control to four event-engine events, two for the name check and
 * two for the register result, and OnExecute receives them and routes them by source type and
 * event ID. Every error is shown at the account field's marker through ControlHelper. The host
 * sets CloseAction and BackAction and must call Release to drop the subscriptions and the focus
 * handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.BindUI
{
    /// <summary>
    /// 控件大小（284,168）
    /// </summary>
    [ToolboxItem(false)]
    public partial class UCBindAccount : UserControl , IEventExecuteSink
    {
        /// <summary>
        /// Report type handed to the login callback; it is set only in setAccountRegister, just
        /// before the request is queued.
        /// </summary>
        private int type;
        /// <summary>
        /// OnExecute calls this directly on a successful register event, without Invoke, so the
        /// host's handler does its own marshalling, as the one in VisitorLoginHintDialog does.
        /// </summary>
        public Action CloseAction; // 关闭
        /// <summary>
        /// Called when btn_NextTime is clicked; left null, the click does nothing.
        /// </summary>
        public Action BackAction; // 返回上一步


        public UCBindAccount()
        {
            // InitializeComponent must run first so the child controls exist before Init hooks
            // their events and walks Controls.
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            // Each subscription names the main type, source type and event ID that OnExecute later
            // tests; Release must unsubscribe the same four tuples.
            IOC.GetService<IEventEngine>().Subscibe(this, EventMainTypes.MAIN_REQUEST_CHECK, CommonRequestServerType.SERVER_REQUEST_CHECK, EventConstants.ACCOUNT_REGISTER_CHECK_EXIST_SUC, "AccountRegisterCheckExist"); // 检查用户名是否已经注册
            IOC.GetService<IEventEngine>().Subscibe(this, EventMainTypes.MAIN_REQUEST_CHECK, CommonRequestServerType.SERVER_REQUEST_CHECK, EventConstants.ACCOUNT_REGISTER_CHECK_EXIST_FAILED, "AccountRegisterCheckExist"); // 检查用户名是否已经注册
            IOC.GetService<IEventEngine>().Subscibe(this, EventMainTypes.MAIN_REQUEST_LOGIN, CommonRequestServerType.SERVER_REQUEST_ACCOUNTLOGIN_REGISTER, EventConstants.ACCOUNT_LOGIN_REGISTER_SUC, "AccountRegister"); // 账号注册
            IOC.GetService<IEventEngine>().Subscibe(this, EventMainTypes.MAIN_REQUEST_LOGIN, CommonRequestServerType.SERVER_REQUEST_ACCOUNTLOGIN_REGISTER, EventConstants.ACCOUNT_LOGIN_REGISTER_FAILED, "AccountRegister"); // 账号注册

            tbx_AccountRegister.LostFocus += Tbx_AccountRegister_LostFocus;
            // Only the two UCTextWithHLine children match, the account and password boxes; each
            // gets its clear button allowed and a text-change handler.
            foreach (var item in Controls)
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
        /// Shows the clear button only while the box has text: typing "a" shows it, deleting back
        /// to "" hides it.
        /// </summary>
        private void Tbx_TextChanged(object sender, EventArgs e)
        {
            UCTextWithHLine tbx = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(tbx.InputText))
            {
                tbx.IsShowClearBtnContent = false;
            }
            else
                tbx.IsShowClearBtnContent = true;
        }
        private void Tbx_AccountRegister_LostFocus(object sender, EventArgs e)
        {
            label_tipAccount.Focus();
            checkUserNameExist();
        }
        /// <summary>
        /// Reads the name and reports the click, then stops on a bad format, where
        /// checkUserNameFormat has already set the prompt, or on no network, with a message box.
        /// </summary>
        private void checkUserNameExist()
        {
            string strUserName = tbx_AccountRegister.InputText;
            // Tracking happens before validation, so empty and malformed names are reported too.
            ReportHelper.track(ReportConstants.REQUEST_CLICK_ACCOUNT_EXIST, ParamsHelper.createParams(ReportConstants.ACCOUNT, strUserName));
            if (!checkUserNameFormat(strUserName)) return;
            if (!NetWorkHelper.getNetworkStatus())
            {
                MessageBoxHelper.MessageBoxShowError("网络故障，请检查您的网络！", "网络提示");
                return;
            }
            // The callback's MAIN_REQUEST_CHECK and SERVER_REQUEST_CHECK match the subscriptions
            // in Init, so the answer comes back through OnExecute.
            HttpRequestHelper.checkUserNameExist(strUserName, new HttpRequestReturnCallback<bool>(EventMainTypes.MAIN_REQUEST_CHECK, CommonRequestServerType.SERVER_REQUEST_CHECK));
        }


        /// <summary>
        /// Emptiness is tested before the pattern, so "" gets the empty message rather than the
        /// format one; on success any shown prompt is cleared.
        /// </summary>
        private bool checkUserNameFormat(string userName)
        {
            if (TextUtils.isEmpty(userName))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名不能为空！");
                return false;
            }
            if (!MatcherUtils.matchUserName(userName))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名格式不正确！");
                return false;
            }

            ControlHelper.ClearErrotPrompt();
            return true;
        }
        /// <summary>
        /// Same order as checkUserNameFormat, empty first and then StringUtil.checkPwd; its prompts
        /// are placed at label_tipAccount, like the name errors.
        /// </summary>
        private bool checkPasswordFormat(string password)
        {
            if (TextUtils.isEmpty(password))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码不能为空！");
                return false;
            }
            if (!StringUtil.checkPwd(password))
            {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码格式不正确！");
                return false;
            }
            ControlHelper.ClearErrotPrompt();
            return true;
        }
        private void btn_Register_Click(object sender, EventArgs e)
        {
            requestRegister();
        }
        /// <summary>
        /// Reads both boxes and reports with the account name; all validation is left to
        /// setAccountRegister.
        /// </summary>
        private void requestRegister()
        {
            TRACE.DebugLog("requestLogin Account");
            string userName = tbx_AccountRegister.InputText;
            string pass = tbx_Password.InputText;
            ReportHelper.track(ReportConstants.SHOW_BIND_ACCOUNT_UI, ParamsHelper.createParams(ReportConstants.ACCOUNT, userName));
            setAccountRegister(userName, pass);
        }

        /// <summary>
        /// Validates the name, then the password, stopping at the first error prompt; with no
        /// network it returns without a message, unlike checkUserNameExist.
        /// </summary>
        private void setAccountRegister(string userName, string pass)
        {
            if (!checkUserNameFormat(userName)) return;
            if (!checkPasswordFormat(pass)) return;
            if (!NetWorkHelper.getNetworkStatus()) return;
            // Set before the lambda is queued because the callback builder reads it inside the
            // queued work.
            type = LoginType.TYPE_UPGRADE_REGISTER_ACCOUNT;
            // The callback carries name, password, report type and LOGIN_FOR_ACCOUNT, and the
            // result returns as a SERVER_REQUEST_ACCOUNTLOGIN_REGISTER event handled in OnExecute.
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
             {
                 DefaultLoginCallback callback = new DefaultLoginCallback.Builder().
                 SetUserName(userName).SetPassWord(pass).
                 SetReportType(type).
                 SetLoginType(CommConstants.LOGIN_FOR_ACCOUNT).
                 build();
                 // isBind starts as true in the designer part and nothing here changes it, so
                 // every request here passes true.
                 HttpRequestHelper.registerByPassword(userName, pass, isBind, callback);
             });

        }

        /// <summary>
        /// pContext is cast by source type: Response&lt;bool&gt; for the name check,
        /// Response&lt;LoginEntity&gt; for register. Prompt updates go through Invoke so they run
        /// on the control's thread.
        /// </summary>
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (bSrcType == CommonRequestServerType.SERVER_REQUEST_CHECK)
            {
                Response<bool> responseRegisterCheckExist = pContext as Response<bool>;
                if (dwSrcID == EventConstants.ACCOUNT_REGISTER_CHECK_EXIST_SUC)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_SUC, responseRegisterCheckExist.getMessage(), 0);
                    // A true result means the name is taken, so the server message is shown; a
                    // false result falls through with no prompt.
                    if (responseRegisterCheckExist.getResult())//账号已存在
                    {
                        this.Invoke(new Action(() =>
                         {
                             ControlHelper.SetErrorPrompt(label_tipAccount, responseRegisterCheckExist.getMessage());
                         }));
                        return;
                    }
                }
                if (dwSrcID == EventConstants.ACCOUNT_REGISTER_CHECK_EXIST_FAILED)
                {
                    // Failure reports the server's error code, where the success report passes 0.
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_FAILED, responseRegisterCheckExist.getMessage(), responseRegisterCheckExist.getErrorCode());
                    this.Invoke(new Action(() =>
                    {
                        ControlHelper.SetErrorPrompt(label_tipAccount, responseRegisterCheckExist.getMessage());
                    }));
                    return;
                }
            }
            if (bSrcType == CommonRequestServerType.SERVER_REQUEST_ACCOUNTLOGIN_REGISTER)
            {
                var responseRegister = pContext as Response<LoginEntity>;
                if (dwSrcID == EventConstants.ACCOUNT_LOGIN_REGISTER_SUC)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_SET_ACCOUNT_SUC, responseRegister.getMessage(), 0);
                    // The null check lets the control run without a host; in
                    // VisitorLoginHintDialog this handler releases and closes the dialog.
                    if (CloseAction!=null)
                    {
                        CloseAction();
                    }
                }
                else
                if (dwSrcID == EventConstants.ACCOUNT_LOGIN_REGISTER_FAILED)
                {
                    ReportHelper.setReport(ReportConstants.REQUEST_SET_ACCOUNT_FAILED, responseRegister.getMessage(), responseRegister.getErrorCode()); //REQUEST_SET_ACCOUNT_FAILED

                    this.Invoke(new Action(() =>
                    {
                        ControlHelper.SetErrorPrompt(label_tipAccount, responseRegister.getMessage());
                    }));
                    return;
                   
                }
            }
        }

        private void btn_NextTime_Click(object sender, EventArgs e)
        {
            if (BackAction != null)
            {
                BackAction();
            }
        }
        /// <summary>
        /// Removes the LostFocus hook and the four subscriptions made in Init; each tuple must
        /// match its subscribe call.
        /// </summary>
        public void Release()
        {
            tbx_AccountRegister.LostFocus -= Tbx_AccountRegister_LostFocus;
            IOC.GetService<IEventEngine>().UnSubscibe(this, EventMainTypes.MAIN_REQUEST_CHECK, CommonRequestServerType.SERVER_REQUEST_CHECK, EventConstants.ACCOUNT_REGISTER_CHECK_EXIST_SUC);
            IOC.GetService<IEventEngine>().UnSubscibe(this, EventMainTypes.MAIN_REQUEST_CHECK, CommonRequestServerType.SERVER_REQUEST_CHECK, EventConstants.ACCOUNT_REGISTER_CHECK_EXIST_FAILED);
            IOC.GetService<IEventEngine>().UnSubscibe(this, EventMainTypes.MAIN_REQUEST_LOGIN, CommonRequestServerType.SERVER_REQUEST_ACCOUNTLOGIN_REGISTER, EventConstants.ACCOUNT_LOGIN_REGISTER_SUC);
            IOC.GetService<IEventEngine>().UnSubscibe(this, EventMainTypes.MAIN_REQUEST_LOGIN, CommonRequestServerType.SERVER_REQUEST_ACCOUNTLOGIN_REGISTER, EventConstants.ACCOUNT_LOGIN_REGISTER_FAILED);
        }
    }
}
