/*
 * A fallback screen with no input: one button opens the user center link from ConfigManager
 * through ViewManager, and the other leaves through BackAction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WinSDK.Client.SDKUI.CommonUI;

namespace WinSDK.Client.SDKUI.ForgetPasswordUI {
    [ToolboxItem(false)]
    public partial class UCRetrievePassNeedHelp : UserControl {
        public Action BackAction;
        public UCRetrievePassNeedHelp() {
            InitializeComponent();
        }
        private void btn_Bind_Click(object sender, EventArgs e) {
            IOC.GetService<ViewManager>().showOpenLink(IOC.GetService<ConfigManager>().getUserCenterUrl());
        }

        private void btn_NextTime_Click(object sender, EventArgs e) {
            BackAction();
        }
    }
}
