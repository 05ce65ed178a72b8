/*
 * Shows a list of accounts as clickable rows in a borderless BaseForm and passes the rows' select
 * and delete clicks on through its own two events. The constructor builds one
 * AutoCompleteAccountItem per account and highlights the row equal to selectAccount. On a delete,
 * that row is removed from the panel before DeleteAccountClicked is raised, so listeners see the
 * shortened list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WinSDK.Client.SDKUI.CommonUI
{
    public partial class AutoCompleteAccountDialog : BaseForm
    {
        public string AccountName;
        public event Action<string> DeleteAccountClicked;

        public event Action<string> SelectAccountClicked;

        /// <summary>
        /// Both arguments must be non-null, because accounts is enumerated and selectAccount.Equals
        /// is called directly; duplicate names give duplicate rows.
        /// </summary>
        public AutoCompleteAccountDialog(List<string> accounts, string selectAccount)
        {
            InitializeComponent();

            foreach (string account in accounts)
            {
                AutoCompleteAccountItem item = new AutoCompleteAccountItem(account);
                if (selectAccount.Equals(account)) { item.BackColor = System.Drawing.Color.SteelBlue; }
                item.DeleteAccountClicked += AccountItem_DeleteAccountClicked;
                item.SelectAccountClicked += AccountItem_SelectAccountClicked;
                panel_MainControl.Controls.Add(item);
            }

            ControlHelper.UpdateControlWithLocation(panel_MainControl, 1, 1, 1);
        }

        private void AccountItem_SelectAccountClicked(string account)
        {
            SelectAccountClicked.Invoke(account);
        }

        private void AccountItem_DeleteAccountClicked(string account)
        {
            foreach (Control control in panel_MainControl.Controls)
            {
                if (control is AutoCompleteAccountItem)
                {
                    if ((control as AutoCompleteAccountItem).AccountName.Equals(account))
                    {
                        panel_MainControl.Controls.Remove(control);
                        // Stops at the first match: removing from Controls while the foreach is
                        // still walking it would fail on the next step, and only one row per name
                        // is dropped.
                        break;
                    }
                }
            }

            ControlHelper.UpdateControlWithLocation(panel_MainControl, 1, 1, 1);
            DeleteAccountClicked.Invoke(account);
        }
    }
}
