using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WinSDK.Common.Def;

namespace WinSDK.Client.SDKUI.LoadingUI

{
    [ShowDialogCustomAttribute(CategoryIndex = (int)CategoryType.GameUI, Index = (int)GameUIType.LoadingUI,
     FormType = typeof(LoadingDialog), Description = "正在加载资源中")]
    public class LoadingDialog : Form, IEventExecuteSink, IEventSink
    {
        private PictureBox pictureBox1;

        private System.ComponentModel.IContainer components = null;
        public LoadingDialog()
        {
            InitializeComponent();
            Init();
        }
        private void Init()
        {
            Opacity = 0.5;
            IOC.GetService<IEventEngine>().Subscibe(this, (ushort)EventObserver.EventLoading, (byte)EventLoadingType.LoadingHide, 0, "LoadingDialog");
        }

        private void Release()
        {
            IOC.GetService<IEventEngine>().UnSubscibe(this, (ushort)EventObserver.EventLoading, (byte)EventLoadingType.LoadingHide, 0);
        }

        public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
        {
            if (wEventID == (ushort)EventObserver.EventLoading && bSrcType == (byte)EventLoadingType.LoadingHide)
            {
                this.Invoke(new Action(() =>
                {
                    Release();
                    Close();
                }));
            }
        }



        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            //  
            // pictureBox1  
            // 
            this.pictureBox1.Image = global::WinSDK_Client.Resource.Loading;
            this.pictureBox1.Location = new System.Drawing.Point(105, 58);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(133, 126);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            //   
            // LoadingDialog
            //   
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(351, 242);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LoadingDialog";
            this.Text = "LoadingDialog";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
