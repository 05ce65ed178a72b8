/*
 * A single row of the account drop-down, made of a label with the account name and a delete
 * button, turns SteelBlue while the mouse moves over it and white again when the mouse leaves.
 * Clicking the row or its label raises SelectAccountClicked, and the button raises
 * DeleteAccountClicked; both pass AccountName.
 */
using System;
using System.Windows.Forms;

namespace WinSDK.Client.SDKUI.CommonUI
{
    public partial class AutoCompleteAccountItem : UserControl
    {
        public string AccountName;
        public event Action<string> DeleteAccountClicked;

        public event Action<string> SelectAccountClicked;
        public AutoCompleteAccountItem(string account)
        {
            InitializeComponent();

            MouseMove += AutoCompleteAccountItem_MouseMove;
            MouseLeave += AutoCompleteAccountItem_MouseLeave;
            Click += AutoCompleteAccountItem_Click;
            label_accountName.Click += AutoCompleteAccountItem_Click;

            // Child controls get MouseMove too, so hovering over the label or the button keeps the
            // row highlighted.
            foreach (Control control in Controls)
            {
                control.MouseMove += AutoCompleteAccountItem_MouseMove;
            }

            AccountName = account;
            label_accountName.Text = AccountName;
        }

        private void AutoCompleteAccountItem_Click(object sender, EventArgs e)
        {
            SelectAccountClicked.Invoke(AccountName);
        }

        private void AutoCompleteAccountItem_MouseLeave(object sender, EventArgs e)
        {
            BackColor = System.Drawing.Color.White;
        }

        private void AutoCompleteAccountItem_MouseMove(object sender, MouseEventArgs e)
        {
            BackColor = System.Drawing.Color.SteelBlue;
        }

        private void btn_delete_Click(object sender, EventArgs e)
        {
            DeleteAccountClicked.Invoke(AccountName);
        }
    }
}
