using System;
using System.ComponentModel;

using System.Drawing.Imaging;

using System.Windows.Forms;

using WinSDK.Common.Def;
using WinSDK.Common.Def.Utils;
using WinSDK.Client.SDKUI.CommonUI;


namespace WinSDK.Client.SDKUI.BindUI
{
    [ToolboxItem(false)]
    public partial class UCBindPhone : UserControl, IEventExecuteSink
    {
        private System.Windows.Forms.Label label_PhoneTip;
        private System.Windows.Forms.Label lbl_CaptchaTip;
        /// <summary> 关闭按钮 </summary>
        public System.Action CloseAction;
        /// <summary> 返回（上一步）按钮 </summary>
        public System.Action BackAction;

        /// <summary>必需的设计器变量。</summary>
        private System.ComponentModel.IContainer components = null;

        #region  初始化
        /**
         * 初始化
         */
        public UCBindPhone()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            IOC.GetService<IEventEngine>().Subscibe(this,
                    (ushort)MessageIdentifier.TYPE_ACCOUNT_MOBILE, (byte)EnumAccount.AccountRegisterCheckExist, 1, "AccountRegisterCheckExist");
            IOC.GetService<IEventEngine>().Subscibe(this,
                   (ushort)MessageIdentifier.TYPE_ACCOUNT_MOBILE, (byte)EnumAccount.AccountRegisterCheckExist, 2, "AccountRegisterCheckExist");
            
            IOC.GetService<IEventEngine>().Subscibe(this,
                    (ushort)MessageIdentifier.TYPE_BIND, (byte)EnumBind.BINDING_PHONE, 1, "UCBindPhone");
            IOC.GetService<IEventEngine>().Subscibe(this,
                   (ushort)MessageIdentifier.TYPE_BIND, (byte)EnumBind.BINDING_PHONE, 2, "UCBindPhone");

            this.tbx_Phone.LostFocus += new EventHandler(Tbx_Phone_LostFocus);
            foreach (Control control in this.Controls)
            {
                if (control is UCTextWithHLine)
                {
                    UCTextWithHLine uc = control as UCTextWithHLine;
                    uc.IsAllowShowClearBtnContent = true;
                    uc.InputTextChanged += Tbx_TextChanged;
                }
            }

        }

        private void Tbx_TextChanged(object sender, System.EventArgs e)
        {
            UCTextWithHLine currUC = sender as UCTextWithHLine;
            if (string.IsNullOrEmpty(currUC.InputText))
            {
                currUC.IsShowClearBtnContent = false;
            }
            else
                currUC.IsShowClearBtnContent = true;
        }

        void Tbx_Phone_LostFocus(object sender, EventArgs e)
        {
            label_PhoneTip.Focus();
            string phoneNumber = this.tbx_Phone.InputText;
            checkPhone(phoneNumber);
        }
        /**
	     * 获取验证码
	     */
        private void getCaptcha()
        {
            string phoneNumber = this.tbx_Phone.InputText;

            if (!checkPhone(phoneNumber))
            {
                return;
            }

            // 当前为无网络状态不开启倒计时
            if (!NetWorkHelper.getNetworkStatus())
            {
                return;
            }
            // 设置倒计时
            int countdown = 5;

            HttpRequestHelper.getCaptcha(phoneNumber, countdown, new DefaultCodeCallback(countdown, this.btn_CodeIdentifying));

            Q1SpUtils.savePhone(phoneNumber);
        }

        /**
         * 验证码校验
         */
        private bool checkCaptcha(string captcha)
        {
            string phoneNumber = this.tbx_Phone.InputText;

            if (!checkPhone(phoneNumber))
            {
                return false;
            }

            if (TextUtils.isEmpty(captcha))
            {
                ControlHelper.SetErrorPrompt(this.lbl_CaptchaTip, "手机验证码不能为空！");
                return false;
            }

            ControlHelper.ClearErrotPrompt();
            return true;
        }

        /**
         * 手机号校验
         */
        private bool checkPhone(string phoneNumber)
        {
            if (TextUtils.isEmpty(phoneNumber))
            {
                ControlHelper.SetErrorPrompt(this.label_PhoneTip, "手机号不能为空！");
                return false;
            }

            if (!MatcherUtils.isNumber11(phoneNumber))
            {
                ControlHelper.SetErrorPrompt(this.label_PhoneTip, "请输入正确的手机号！");
                return false;
            }

            ControlHelper.ClearErrotPrompt();
            return true;
        }

        /**
	     * 绑定手机号
	     */
        private void bingMobile()
        {
            string phoneNumber = this.tbx_Phone.InputText;
            string captcha = this.tbx_Captcha.InputText;

            if (!checkCaptcha(captcha))
            {
                return;
            }
            
            // 当前为无网络状态不处理
            if (!NetWorkHelper.getNetworkStatus())
            {
                return;
            }
            IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
            {
                HttpRequestHelper.bingMobile(phoneNumber, captcha, true, new HttpRequestReturnCallback<string>((ushort)MessageIdentifier.TYPE_BIND, (byte)EnumBind.BINDING_PHONE));
            });
        }

        public void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MessageIdentifier.TYPE_ACCOUNT_MOBILE, (byte)EnumAccount.AccountRegisterCheckExist, 1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MessageIdentifier.TYPE_ACCOUNT_MOBILE, (byte)EnumAccount.AccountRegisterCheckExist, 2);

            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MessageIdentifier.TYPE_BIND, (byte)EnumBind.BINDING_PHONE, 1);
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)MessageIdentifier.TYPE_BIND, (byte)EnumBind.BINDING_PHONE, 2);
        }
        #endregion

        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            switch (wEventID)
            {
                case (ushort)MessageIdentifier.TYPE_ACCOUNT_MOBILE:
                    switch (bSrcType)
                    {
                        case (byte)EnumAccount.AccountRegisterCheckExist:

                            Response<bool> response = pContext as Response<bool>;
                            switch (dwSrcID)
                            {
                                case 2://手机
                                    this.Invoke(new System.Action(() =>
                                    {
                                        ControlHelper.SetErrorPrompt(lbl_CaptchaTip, response.message);
                                    }));
                                    break;
                                default:
                                    break;
                            }

                            break;
                        default:
                            break;
                    }
                    break;

                case (ushort)MessageIdentifier.TYPE_BIND:
                    switch (bSrcType)
                    {
                        case (byte)EnumBind.BINDING_PHONE:
                            Response<string> bindMobileResult = pContext as Response<string>;
                            switch (dwSrcID)
                            {
                                case 1://成功
                                    IOC.GetService<IThreadExecuteHelper>().AddMethod(() =>
                                    {
                                        HttpRequestHelper.refreshSession(new DefaultLoginCallback(), true);
                                    });

                                    this.Invoke(new System.Action(() =>
                                    {
                                        string phoneNumber = this.tbx_Phone.InputText;
                                        Q1SpUtils.savePhone(phoneNumber);
                                    }));
                                    setResult(0, bindMobileResult.message);
                                    if (this.CloseAction != null)
                                    {
                                        this.CloseAction();
                                    }
                                    break;
                                case 2://失败
                                    this.Invoke(new System.Action(() =>
                                    {
                                        if (bindMobileResult.errorCode == (int)Code.PHONE_MAIL_EXIST)
                                        {
                                            ControlHelper.SetErrorPrompt(label_PhoneTip, bindMobileResult.message + "，请选择个性升级！");
                                        }
                                        else
                                            ControlHelper.SetErrorPrompt(label_PhoneTip, bindMobileResult.message);
                                    }));
                                    setResult(bindMobileResult.errorCode, bindMobileResult.message);
                                    break;
                                default:
                                    break;
                            }

                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        private void setResult(int code, string msg)
        {
            BindingResult result = new BindingResult();
            result.setResult(code);
            result.setMessage(msg);
            CallbackManager.getInstance().onBindAccountResult(result);
        }
        private void btn_CodeIdentifying_Click(object sender, EventArgs e)
        {
            getCaptcha();
        }
        private void btn_Bind_Click(object sender, EventArgs e)
        {
            bingMobile();
        }
        private void btn_NextTime_Click(object sender, EventArgs e)
        {
            //显示上一界面
            this.BackAction();
        }

        /// <summary>清理所有正在使用的资源。</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
