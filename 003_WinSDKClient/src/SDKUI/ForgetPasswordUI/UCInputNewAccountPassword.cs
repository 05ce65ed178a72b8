/*
 * Collects a new password for an account whose SMS captcha has already been accepted, checks it
 * locally, and sends account, new password and captcha in a background find-password request. The
 * reply comes back through the event engine to OnExecute. On success it queues a login with the
 * new password and then calls BackAction; on failure it shows the server message beside the field.
 * The constructor subscribes to the reply events, and the owner must call Release to drop them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.ForgetPasswordUI {
    [ToolboxItem(false)]
    public partial class UCInputNewAccountPassword : UserControl, IEventExecuteSink{
        
        /// <summary>
        /// Account and captcha come from the previous step through the constructor and are sent
        /// unchanged with both the request and the follow-up login.
        /// </summary>
        private String _userAccount;
        private String _captcha;
        /// <summary>
        /// Called on the UI thread after a successful reset, once the login has been queued; may be
        /// left null.
        /// </summary>
        public Action BackAction;
        public UCInputNewAccountPassword(String account,String captcha) {
            InitializeComponent();
            _userAccount = account;
            _captcha = captcha;
            Init();
        }
        private void Init() {
            // The pair 1,10 is the one given to HttpRequestReturnCallback in
            // setAccountBindByCaptcha; OnExecute reads the third value, 1u as success and 2u as
            // failure.
            IOC.GetService<IEventEngine>().Subscibe(this,1,10,1u, "AccountRegister");
            IOC.GetService<IEventEngine>().Subscibe(this,1,10,2u, "AccountRegister");
            // The designer leaves the clear button disallowed, so each UCTextWithHLine child is
            // opted in here and tracked by Tbx_TextChanged.
            foreach(Control t in Controls) {
                if(t is UCTextWithHLine) {
                    UCTextWithHLine tbx = t as UCTextWithHLine;
                    tbx.IsAllowShowClearBtnContent = true;
                    tbx.InputTextChanged += Tbx_TextChanged;
                }
            }
        }

        /// <summary>
        /// Shows the clear button only while the box holds text; it hides again once the user
        /// deletes the last character.
        /// </summary>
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
            String password = tbx_Password.InputText;
            setAccountBindByCaptcha(password);
        }
        /// <summary>
        /// Nothing is sent if the format check fails, because its message is already on
        /// label_tipAccount, or if the network is down; the HTTP call is queued on
        /// IThreadExecuteHelper rather than made in the click handler.
        /// </summary>
        private void setAccountBindByCaptcha(String password) {
            if(!checkPasswordFormat(password)) {

            } else {
                if(!NetWorkHelper.getNetworkStatus()) return;
                IOC.GetService<IThreadExecuteHelper>().AddMethod(() => {
                    HttpRequestHelper.findPassword(_userAccount,password,_captcha,new HttpRequestReturnCallback<string>(1,10));
                } );
            }
        }
        /// <summary>
        /// Empty input is tested before StringUtil.checkPwd, so a blank box gets the empty message
        /// rather than the format one; a passing check clears the prompt.
        /// </summary>
        private bool checkPasswordFormat(string password) {
            if(TextUtils.isEmpty(password)) {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码不能为空！");
                return false;
            }else if(!StringUtil.checkPwd(password)) {
                ControlHelper.SetErrorPrompt(label_tipAccount, "密码格式不正确！");
                return false;
            } else {
                ControlHelper.ClearErrotPrompt();
                return true;
            }
        }

        /// <summary>
        /// Only bSrcType is compared, so any subscribed event from source 10 is handled here; ids
        /// other than 1u and 2u are ignored.
        /// </summary>
        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext) {
            if(bSrcType == 10) {
                Response<string> response = pContext as Response<string>;
                if(dwSrcID == 1u) {
                    ReportHelper.setReport(ReportConstants.REQUEST_FINDPW_SUC, response.getMessage(), response.getErrorCode());
                    // Invoke runs this on the thread that owns the control, so the text box is
                    // read there; the password is read again from the box rather than kept from
                    // the request.
                    this.Invoke(new Action(() => {
                        String password = tbx_Password.InputText;

                        // Login type 2 and a callback built from the account and the new password
                        // drive the automatic sign-in after the reset.
                        IOC.GetService<IThreadExecuteHelper>().AddMethod(() => {
                            DefaultLoginCallback callback = new DefaultLoginCallback.Builder()
                            .SetUserName(_userAccount).SetPassWord(password).SetLoginType(2)
                            .build();
                            HttpRequestHelper.loginByPassword(_userAccount,password,callback);
                        } );
                        

                        if(BackAction!=null) {
                            BackAction();
                        }
                    } ));
                }else if(dwSrcID == 2u) {
                    ReportHelper.setReport(ReportConstants.REQUEST_FINDPW_FAILED, response.getMessage(), response.getErrorCode());
                    this.Invoke(new Action(() => {
                        ControlHelper.SetErrorPrompt(label_tipAccount,response.getMessage());
                    } ));
                }else { 
                
                }
            }
        }
        private void btn_Bind_Click(object sender,EventArgs e) {
            requestBind();
        }
        /// <summary>
        /// Must mirror Init, with the same event, source and id values, for both subscriptions.
        /// </summary>
        public void Release() {
            IOC.GetService<IEventEngine>().UnSubscibe(this,1,10,1u);
            IOC.GetService<IEventEngine>().UnSubscibe(this,1,10,2u);
        }
    }
}
