using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WinSDK.Client.SDKUI.CommonUI
{
    /// <summary>
    /// Text box with an underline, a grey prompt while empty, a clear button and a button at the
    /// right: it shows or hides a password, or drops down the accounts given by
    /// AddAutoCompleteCustomSource; its image flips between DefaultImage and ChangeImage. With
    /// IsTextInputEnable off it is a clickable caption (a tab header) that takes focus on a click.
    /// </summary>
    public class UCTextWithHLine : UserControl
    {
        private const int BUTTON_WIDTH = 20;

        private readonly TextBox mTextBox = new TextBox();
        private readonly Label mPrompt = new Label();
        private readonly Button mBtnContent = new Button();
        private readonly Button mBtnClear = new Button();
        private readonly List<string> mAccounts = new List<string>();
        private AutoCompleteAccountDialog mAccountDialog;

        private bool mIsPassword;
        private bool mIsShowHLine = true;
        private bool mIsTextInputEnable = true;
        private bool mIsShowBtnContent;
        private bool mIsShowClearBtnContent;
        private bool mIsChanged;
        private Color mHLineColor = Color.Gray;
        private int mHLineHegiht = 1;
        private Image mDefaultImage;

        public event EventHandler InputTextChanged;
        public event Action<string> SelectAccountClicked;
        public event Action ClearAccountClicked;

        /// <summary>
        /// The account the drop-down list marks as chosen.
        /// </summary>
        public string AccountName { get; set; } = "";

        public UCTextWithHLine()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            mTextBox.BorderStyle = BorderStyle.None;
            mPrompt.ForeColor = Color.Gray;
            mPrompt.AutoSize = false;
            mPrompt.TextAlign = ContentAlignment.MiddleLeft;
            foreach (Button button in new[] { mBtnContent, mBtnClear })
            {
                button.FlatStyle = FlatStyle.Flat;
                button.FlatAppearance.BorderSize = 0;
                button.TabStop = false;
                button.Visible = false;
            }
            mBtnClear.Text = "×";
            Controls.Add(mBtnClear);
            Controls.Add(mBtnContent);
            Controls.Add(mPrompt);
            Controls.Add(mTextBox);
            mPrompt.BringToFront();

            mTextBox.TextChanged += (s, e) => { updateView(); InputTextChanged?.Invoke(this, e); };
            mTextBox.GotFocus += (s, e) => { updateView(); OnGotFocus(e); };
            mTextBox.LostFocus += (s, e) => { updateView(); OnLostFocus(e); };
            mTextBox.Click += (s, e) => OnClick(e);
            mPrompt.Click += (s, e) => activate();
            mBtnClear.Click += (s, e) => { mTextBox.Text = ""; ClearAccountClicked?.Invoke(); };
            mBtnContent.Click += (s, e) => onContentClick();
            updateLayout();
        }

        public string InputText
        {
            get { return mTextBox.Text; }
            set { mTextBox.Text = value ?? ""; updateView(); }
        }

        public string PromptText
        {
            get { return mPrompt.Text; }
            set { mPrompt.Text = value; }
        }

        public Font PromptFont
        {
            get { return mPrompt.Font; }
            set { mPrompt.Font = value; mTextBox.Font = value; updateLayout(); }
        }

        public Color PromptColor
        {
            get { return mPrompt.ForeColor; }
            set { mPrompt.ForeColor = value; }
        }

        public Color HLineColor
        {
            get { return mHLineColor; }
            set { mHLineColor = value; Invalidate(); }
        }

        public int HLineHegiht
        {
            get { return mHLineHegiht; }
            set { mHLineHegiht = value; Invalidate(); }
        }

        public bool IsShowHLine
        {
            get { return mIsShowHLine; }
            set { mIsShowHLine = value; Invalidate(); }
        }

        public bool IsPassword
        {
            get { return mIsPassword; }
            set { mIsPassword = value; mTextBox.UseSystemPasswordChar = value; }
        }

        /// <summary>
        /// Off: the text is a caption that takes no typing and whose click focuses the control.
        /// </summary>
        public bool IsTextInputEnable
        {
            get { return mIsTextInputEnable; }
            set
            {
                mIsTextInputEnable = value;
                mTextBox.ReadOnly = !value;
                mTextBox.TabStop = value;
                mTextBox.Cursor = value ? Cursors.IBeam : Cursors.Hand;
                mTextBox.BackColor = BackColor;
            }
        }

        public bool IsShowBtnContent
        {
            get { return mIsShowBtnContent; }
            set { mIsShowBtnContent = value; updateView(); }
        }

        public bool IsShowClearBtnContent
        {
            get { return mIsShowClearBtnContent; }
            set { mIsShowClearBtnContent = value; updateView(); }
        }

        /// <summary>
        /// Whether the clear button may show at all (while the box has text and focus).
        /// </summary>
        public bool IsAllowShowClearBtnContent { get; set; }

        public Image BtnContentBackgroundImage
        {
            get { return mBtnContent.BackgroundImage; }
            set { mBtnContent.BackgroundImage = value; }
        }

        public ImageLayout BtnContentBackgroundImageLayout
        {
            get { return mBtnContent.BackgroundImageLayout; }
            set { mBtnContent.BackgroundImageLayout = value; }
        }

        public Image DefaultImage
        {
            get { return mDefaultImage; }
            set { mDefaultImage = value; }
        }

        public Image ChangeImage { get; set; }

        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return mTextBox.TextAlign; }
            set { mTextBox.TextAlign = value; }
        }

        /// <summary>
        /// Adds an account to the drop-down list of the right-hand button.
        /// </summary>
        public void AddAutoCompleteCustomSource(string account)
        {
            if (!mAccounts.Contains(account))
            {
                mAccounts.Add(account);
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            mTextBox.BackColor = BackColor;
            mPrompt.BackColor = BackColor;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!mIsTextInputEnable)
            {
                Focus();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            updateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mIsShowHLine && mHLineHegiht > 0)
            {
                using (Brush brush = new SolidBrush(mHLineColor))
                {
                    e.Graphics.FillRectangle(brush, 0, Height - mHLineHegiht, Width, mHLineHegiht);
                }
            }
        }

        private void activate()
        {
            if (mIsTextInputEnable)
            {
                mTextBox.Focus();
            }
            else
            {
                OnClick(EventArgs.Empty);
            }
        }

        private void onContentClick()
        {
            mIsChanged = !mIsChanged;
            mBtnContent.BackgroundImage = mIsChanged ? ChangeImage : mDefaultImage;
            if (mIsPassword)
            {
                mTextBox.UseSystemPasswordChar = !mIsChanged;
                return;
            }
            if (mAccounts.Count == 0)
            {
                return;
            }
            if (mAccountDialog != null && !mAccountDialog.IsDisposed)
            {
                mAccountDialog.Close();
                return;
            }
            mAccountDialog = new AutoCompleteAccountDialog(mAccounts, AccountName ?? "");
            mAccountDialog.StartPosition = FormStartPosition.Manual;
            mAccountDialog.Location = PointToScreen(new Point(0, Height));
            mAccountDialog.Width = Width;
            mAccountDialog.SelectAccountClicked += account =>
            {
                AccountName = account;
                SelectAccountClicked?.Invoke(account);
                mAccountDialog.Close();
            };
            mAccountDialog.DeleteAccountClicked += account => mAccounts.Remove(account);
            mAccountDialog.FormClosed += (s, e) =>
            {
                mIsChanged = false;
                mBtnContent.BackgroundImage = mDefaultImage;
            };
            mAccountDialog.Show(FindForm());
        }

        private void updateLayout()
        {
            int lineHeight = Math.Max(mTextBox.PreferredHeight, 1);
            int top = Math.Max((Height - lineHeight - mHLineHegiht) / 2, 0);
            int right = Width;
            mBtnContent.SetBounds(right - BUTTON_WIDTH, 0, BUTTON_WIDTH, Math.Max(Height - mHLineHegiht, 1));
            if (mBtnContent.Visible)
                right -= BUTTON_WIDTH;
            mBtnClear.SetBounds(right - BUTTON_WIDTH, 0, BUTTON_WIDTH, Math.Max(Height - mHLineHegiht, 1));
            if (mBtnClear.Visible)
                right -= BUTTON_WIDTH;
            mTextBox.SetBounds(0, top, Math.Max(right, 1), lineHeight);
            mPrompt.SetBounds(0, top, Math.Max(right, 1), lineHeight);
        }

        private void updateView()
        {
            mPrompt.Visible = mTextBox.Text.Length == 0 && !mTextBox.Focused;
            mBtnContent.Visible = mIsShowBtnContent;
            mBtnClear.Visible = mIsShowClearBtnContent || (IsAllowShowClearBtnContent && mTextBox.Focused && mTextBox.Text.Length > 0);
            updateLayout();
        }
    }
}
