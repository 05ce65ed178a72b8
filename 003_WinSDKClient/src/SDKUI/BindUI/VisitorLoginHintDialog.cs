/*
 * Shows a guest binding dialog with two tab-like labels, phone and account, above a panel holding
 * the matching binding control. The tabs are UCTextWithHLine boxes with input disabled; focusing
 * one calls LoginWithType, which swaps the panel contents and moves the underline. Config can hide
 * one tab and fix the type before the constructor shows the first page. The child controls'
 * CloseAction and BackAction both end in Release, which drops the children's subscriptions and
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;
using WinSDK.Common.Def;

namespace WinSDK.Client.SDKUI.BindUI
{
    [ShowDialogCustomAttribute(CategoryIndex = 1, Index = 2, FormType = typeof(VisitorLoginHintDialog), Description = "游客绑定新账号(包括手机号、账号)")]
    public partial class VisitorLoginHintDialog : BaseForm
    {
        /// <summary>
        /// Created lazily in LoginWithType and reused on later tab switches, so a child keeps its
        /// state when switched away and back.
        /// </summary>
        private UCBindPhone phoneLogin;//手机登录界面
        private UCBindAccount accountLogin;//账号登录界面
        private UCTextWithHLine ucTextWithHLine_PhoneLogin;
        private UCTextWithHLine ucTextWithHLine_AccountLogin;
        private Panel panel_loginType;
        private CustomButton btn_Close;
        public VisitorLoginHintDialog()
        {
            InitializeComponent();
            Init();
            // mType is a field initializer, so it holds LOGIN_FOR_PHONE before the constructor
            // body runs; Init may change it before this call picks the first page.
            LoginWithType(mType);
            TRACE.DebugLog("VisitorLoginHintDialog:" + mType);
        }

        private int mType = CommConstants.LOGIN_FOR_PHONE;
        private void Init()
        {
            // With input disabled the boxes serve as tabs; only their GotFocus events are used.
            ucTextWithHLine_PhoneLogin.IsTextInputEnable = false;
            ucTextWithHLine_AccountLogin.IsTextInputEnable = false;
            ucTextWithHLine_PhoneLogin.GotFocus += UcTextWithHLine_PhoneLogin_GotFocus;
            ucTextWithHLine_AccountLogin.GotFocus += UcTextWithHLine_AccountLogin_GotFocus;

            ConfigManager configManager = IOC.GetService<ConfigManager>();
            bool isAccountLogin = configManager.needAccountLogin();
            bool isPhoneLogin = configManager.needMobileLogin();

            // With both kinds enabled nothing changes: both tabs stay and phone is the first page.
            // When neither is enabled the same defaults apply.
            if (isAccountLogin && isPhoneLogin)
            {

            }
            else if (isAccountLogin)
            {
                // Only account is allowed: its tab is centered across the form width and the phone
                // tab hidden.
                mType = CommConstants.LOGIN_FOR_ACCOUNT;
                ucTextWithHLine_PhoneLogin.Visible = false;
                ucTextWithHLine_AccountLogin.IsShowHLine = false;
                ControlHelper.SetContorlMiddleLocation(this.Width, ucTextWithHLine_AccountLogin);
            }
            else if (isPhoneLogin)
            {
                mType = CommConstants.LOGIN_FOR_PHONE;
                ucTextWithHLine_AccountLogin.Visible = false;
                ucTextWithHLine_PhoneLogin.IsShowHLine = false;
                ControlHelper.SetContorlMiddleLocation(this.Width, ucTextWithHLine_PhoneLogin);
            }
        }
        private void UcTextWithHLine_AccountLogin_GotFocus(object sender, EventArgs e)
        {
            LoginWithType(CommConstants.LOGIN_FOR_ACCOUNT);
        }

        private void UcTextWithHLine_PhoneLogin_GotFocus(object sender, EventArgs e)
        {
            LoginWithType(CommConstants.LOGIN_FOR_PHONE);
        }

        /// <summary>
        /// Clear detaches the current child without disposing it, then the chosen one is added; any
        /// other type value leaves the panel unchanged.
        /// </summary>
        private void LoginWithType(int type)
        {
            if (type == CommConstants.LOGIN_FOR_PHONE)
            {
                panel_loginType.Controls.Clear();
                ucTextWithHLine_PhoneLogin.IsShowHLine = true;
                ucTextWithHLine_AccountLogin.IsShowHLine = false;
                if (phoneLogin == null)
                {
                    phoneLogin = new UCBindPhone();
                    // Invoke on the child runs Release on its UI thread whatever thread raises
                    // CloseAction.
                    phoneLogin.CloseAction = () =>
                    {
                        phoneLogin.Invoke(new Action(() =>
                        {
                            Release();
                        }));
                    };
                    // Going back closes this dialog first, then queues showWelcome through
                    // IThreadExecuteHelper.
                    phoneLogin.BackAction = () =>
                    {
                        phoneLogin.Invoke(new Action(() =>
                        {
                            Release();
                            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
                            {
                                IOC.GetService<ViewManager>().showWelcome();
                            });
                        }));
                    };
                    phoneLogin.Dock = DockStyle.Fill;
                }
                panel_loginType.Controls.Add(phoneLogin);
            }
            else if (type == CommConstants.LOGIN_FOR_ACCOUNT)
            {
                panel_loginType.Controls.Clear();
                ucTextWithHLine_PhoneLogin.IsShowHLine = false;
                ucTextWithHLine_AccountLogin.IsShowHLine = true;
                if (accountLogin == null)
                {
                    accountLogin = new UCBindAccount();
                    // Same marshalling as the phone child; UCBindAccount.OnExecute calls this
                    // directly from the event engine.
                    accountLogin.CloseAction = () =>
                    {
                        accountLogin.Invoke(new Action(() =>
                        {
                            Release();
                        }));
                    };
                    accountLogin.BackAction = () =>
                    {
                        accountLogin.Invoke(new Action(() =>
                        {
                            Release();

                            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
                            {
                                IOC.GetService<ViewManager>().showWelcome();
                            });
                        }));
                    };
                    accountLogin.Dock = DockStyle.Fill;
                }
                panel_loginType.Controls.Add(accountLogin);
            }
        }

        /// <summary>
        /// Closing with × returns to the guest binding hint instead of the welcome view.
        /// </summary>
        private void btn_Close_Click(object sender, EventArgs e)
        {
            Release();
            IOC.GetService<ViewManager>().showGuestBindingHint();
        }
        /// <summary>
        /// Releases each child that was created, shown or not, then sets IsClosed before hiding and
        /// closing.
        /// </summary>
        private void Release()
        {
            if (phoneLogin!=null)
            {
                phoneLogin.Release();
            }
            if (accountLogin!=null)
            {
                accountLogin.Release();
            }
            IsClosed = true;
            this.Hide();
            Close();
        }
    }
}
