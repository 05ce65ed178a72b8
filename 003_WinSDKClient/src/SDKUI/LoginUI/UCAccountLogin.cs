/*
 * Account-and-password login panel that pre-fills itself from stored accounts, checks input, and
 * reacts to server results delivered as events. The constructor loads saved usernames into the
 * account box's suggestions and fills both boxes from the latest account, then Init subscribes
 * this control to four event-engine sources and attaches the focus and text handlers. Leaving the
 * account box checks the name's format and sends an existence request. A login click checks the
 * policy flag and the input, then queues the login request on a worker. OnExecute receives both
 * results. Release undoes the subscriptions, and CloseAction must be assigned before register,
 * forget-password or a successful login reach it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WinSDK.Client.SDKUI;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;

namespace WinSDK.Client.SDKUI.LoginUI {
    [ToolboxItem(false)]
    public partial class UCAccountLogin : UserControl, IEventExecuteSink {
        public UCAccountLogin() {
            InitializeComponent();
            ReportHelper.track(ReportConstants.SHOW_ACCOUNT_LOGIN_UI);

            AccountManager accountManager = IOC.GetService<AccountManager>();
            List<AccountInfo.Account> accountList = accountManager.getAccountList();
            if (accountList != null && accountList.Count > 0) {
                foreach (AccountInfo.Account item in accountList) {
                    tbx_Account.AddAutoCompleteCustomSource(item.getUsername());
                }
                // After these three assignments the dropdown button is shown and the clear button
                // is hidden; the handlers are attached only when at least one saved account
                // exists.
                tbx_Account.IsShowClearBtnContent = true;
                tbx_Account.IsShowBtnContent = true;
                tbx_Account.IsShowClearBtnContent = false;
                tbx_Account.SelectAccountClicked += Tbx_Account_SelectAccountClicked;
                tbx_Account.ClearAccountClicked += Tbx_Account_ClearAccountClicked;
            }
            // Runs after the suggestion list is filled, so the latest account's name and saved
            // password become the initial contents of both boxes.
            AccountInfo.Account latestAccounts = accountManager.getLatestAccount();
            if (latestAccounts != null) {
                tbx_Account.InputText = latestAccounts.getUsername();
                tbx_Account.AccountName = latestAccounts.getUsername();
                tbx_Password.InputText = latestAccounts.getPassword();
            }
            // Init runs after the pre-fill, so the text-changed handler is not yet attached when
            // the pre-filled text is set.
            Init();
        }

        private void Tbx_Account_ClearAccountClicked() {
            tbx_Account.InputText = "";
            tbx_Password.InputText = "";
        }

        private void Tbx_Account_SelectAccountClicked(string account) {
            // The username written back is taken from the stored account's user info, not from the
            // string passed in by the dropdown.
            AccountInfo.Account account1 = IOC.GetService<AccountManager>().GetAccount(account);
            tbx_Account.InputText = account1.getUserInfo().getUserName();
            tbx_Password.InputText = account1.getPassword();
        }

        private void Init() {
            // Source type 1 carries the username-existence result and type 4 the login result;
            // OnExecute treats source id 1 as success and 2 as failure for both.
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)1, (byte)1, (uint)1, "AccountRegisterCheckExist");
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)1, (byte)1, (uint)2, "AccountRegisterCheckExist");
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)1, (byte)4, (uint)1, "AccountRegister");
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)1, (byte)4, (uint)2, "AccountRegister");
            tbx_Account.LostFocus += Tbx_Account_LostFocus;
            // Only direct children are visited; both text boxes are direct children, and this
            // overrides the designer's false setting for the clear button.
            foreach (Control control in Controls) {
                if (control is UCTextWithHLine) {
                    UCTextWithHLine uCTextWithHLine = control as UCTextWithHLine;
                    uCTextWithHLine.IsAllowShowClearBtnContent = true;
                    uCTextWithHLine.InputTextChanged += Tbx_TextChanged;
                }
            }
        }
        //字数变化时触发
        private void Tbx_TextChanged(object sender, EventArgs e) {
            // The clear button shows only while the box holds text, so emptying a box hides it
            // again.
            UCTextWithHLine tbx = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(tbx.InputText)) {
                tbx.IsShowClearBtnContent = false;
            } else
                tbx.IsShowClearBtnContent = true;
        }

        private void Tbx_Account_LostFocus(object sender, EventArgs e) {
            this.label_tipAccount.Focus();
            checkUserNameExist();
        }

        private void checkUserNameExist() {
            //get the user account
            string accessAccount = tbx_Account.InputText;
            // The attempt is reported before the format check, so empty or malformed names are
            // tracked too.
            ReportHelper.track(ReportConstants.REQUEST_CLICK_ACCOUNT_EXIST, ParamsHelper.createParams(ReportConstants.ACCOUNT, accessAccount));
            if (!checkUserNameFormat(accessAccount)) {
                return;
            }
            // The result comes back later through OnExecute with source type 1, not as a return
            // value here.
            if (!NetWorkHelper.getNetworkStatus()) {
                MessageBoxHelper.MessageBoxShowError("网络故障，请检查您的网络！", "网络提示");
                return;
            }

            HttpRequestHelper.checkUserNameExist(accessAccount, new HttpRequestReturnCallback<bool>(1, 1));
        }

        /// <summary>
        /// Checks run in order, empty first and then the pattern; only a name passing both clears
        /// the error prompt.
        /// </summary>
        private bool checkUserNameFormat(string userName) {
            if (TextUtils.isEmpty(userName)) {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名不能为空！");
                return false;
            }
            if (!MatcherUtils.matchUserName(userName)) {
                ControlHelper.SetErrorPrompt(label_tipAccount, "用户名格式不正确！");
                return false;
            }
            ControlHelper.ClearErrotPrompt();
            return true;
        }

        /// <summary>
        /// Password errors are shown on label_tipAccount, the same label used for username errors.
        /// </summary>
        private bool checkPasswordFormat(string password) {
            if (TextUtils.isEmpty(password)) {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码不能为空！");
                return false;
            }
            if (!StringUtil.checkPwd(password)) {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码格式不正确！");
                return false;
            }
            ControlHelper.ClearErrotPrompt();
            return true;
        }
        private void btn_login_Click(object sender, EventArgs e) {
            // A stored policy value of 0, which is also the default when nothing is stored, blocks
            // login until the user agrees.
            if (Q1SpUtils.getPolicy("SelectPolicy", 0) == 0) {
                MessageBoxHelper.MessageBoxShowInfo("请阅读并同意相关的的协议和政策内容", "提示");
                return;
            }
            requestLogin();
        }

        private void btn_register_Click(object sender, EventArgs e) {
            ReportHelper.track(ReportConstants.ACCOUNT_CLICK_REGISTER);
            CloseAction();
            UserManager manager = IOC.GetService<UserManager>();
            manager.register();
        }

        private void btn_ForgetPasswordUI_Click(object sender, EventArgs e) {
            ReportHelper.track(ReportConstants.ACCOUNT_CLICK_FORGER_PW);
            CloseAction();
            IOC.GetService<ViewManager>().showRetrievePassword(tbx_Account.InputText);
        }

        private void requestLogin() {
            TRACE.DebugLog("requestLogin Account");
            string account = tbx_Account.InputText;
            string password = tbx_Password.InputText;
            ReportHelper.track(ReportConstants.ACCOUNT_CLICK_LOGIN, ParamsHelper.createParams(ReportConstants.ACCOUNT, account));
            setAccountLogin(account, password);

        }
        /// <summary>
        /// Checks username, then password, then network; unlike checkUserNameExist, being offline
        /// here returns with no message.
        /// </summary>
        private void setAccountLogin(string userName, string pass) {
            if (!checkUserNameFormat(userName)) {
                return;
            }
            if (!checkPasswordFormat(pass)) {
                return;
            }
            if (!NetWorkHelper.getNetworkStatus()) {
                return;
            }
            // The request runs through the thread helper with userName and pass captured by the
            // lambda, so the UI thread is not blocked; login type 2 marks it as a password login
            // for the callback.
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                DefaultLoginCallback callback = new DefaultLoginCallback.Builder()
                .SetUserName(userName)
                .SetPassWord(pass)
                .SetLoginType(2)
                .build();
                HttpRequestHelper.loginByPassword(userName, pass, callback);
            });

        }

        /// <summary>
        /// Dispatches on bSrcType and dwSrcID only; wEventID is not read. Prompts go through Invoke
        /// so label updates run on the control's own thread.
        /// </summary>
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext) {

            if (bSrcType == 1) {
                var response = pContext as Response<bool>;
                if (dwSrcID == 1) {
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_SUC, response.getMessage(), 0);
                    // A true result leaves the prompt as it is; any other result shows the server
                    // message under the account box.
                    if (response.getResult()) {
                        return;
                    }
                    this.Invoke(new Action(() => ControlHelper.SetErrorPrompt(label_tipAccount, response.getMessage())));
                }
                if (dwSrcID == 2) {
                    ReportHelper.setReport(ReportConstants.REQUEST_CHECK_ACCOUNT_EXIST_FAILED, response.getMessage(), response.getErrorCode());
                    this.Invoke(new Action(() => ControlHelper.SetErrorPrompt(label_tipAccount, response.getMessage())));
                }
                return;
            }
            if (bSrcType == 4) {
                var response = pContext as Response<LoginEntity>;
                if (dwSrcID == 1) {
                    // A successful login closes the panel directly, with no Invoke and no further
                    // handling.
                    CloseAction();
                    return;
                }
                if (dwSrcID == 2) {
                    this.Invoke(new Action(() => ControlHelper.SetErrorPrompt(label_tipAccount, response.message)));
                    return;
                }
                return;
            }
        }
        /// <summary>
        /// Detaches the lost-focus handler and all four subscriptions made in Init; call it before
        /// the control is discarded so the event engine stops delivering results to it.
        /// </summary>
        public void Release() {
            this.tbx_Account.LostFocus -= this.Tbx_Account_LostFocus;
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)1, (byte)1, (uint)1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)1, (byte)1, (uint)2);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)1, (byte)4, (uint)1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)1, (byte)4, (uint)2);
        }
    }
}
