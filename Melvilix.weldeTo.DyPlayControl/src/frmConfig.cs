/*
 * A small dialog that sends one frame-rate setting to a single terminal. The SIM passed to the
 * constructor addresses the command, the number box offers 1 to 25, and OK builds command 0x02
 * with ByteBase.SnedByte and hands it to the sendData delegate set by the caller.
 */
using System;
using System.Windows.Forms;
using weldeTo.weldeTo.MySocket;

namespace Melvilix.weldeTo.DyPlayControl
{
    /// <summary>
    /// 视频参数设置
    /// </summary>
    /// <remarks>
    /// 设置终端的视频帧率（终端上线 0x01 第16字节上报的就是这个帧率）。
    /// 代码中没有别处指明设置命令：取 0x02（与上报帧率的 0x01 相对），数据区 [0] 为帧率。
    /// </remarks>
    internal class frmConfig : Form
    {
        internal delegate void SendData(byte[] byteSend);
        /// <summary>
        /// 为空时不发送
        /// </summary>
        internal SendData sendData;

        private string strSim;
        private System.Windows.Forms.Label lblFrame;
        private System.Windows.Forms.NumericUpDown nudFrame;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        internal frmConfig(string _strSim)
        {
            InitializeComponent();
            this.Text = "视频参数设置";
            strSim = _strSim;
        }

        private void InitializeComponent()
        {
            this.lblFrame = new System.Windows.Forms.Label();
            this.nudFrame = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFrame
            // 
            this.lblFrame.AutoSize = true;
            this.lblFrame.Location = new System.Drawing.Point(12, 18);
            this.lblFrame.Name = "lblFrame";
            this.lblFrame.Text = "帧率(帧/秒):";
            // 
            // nudFrame
            // 
            this.nudFrame.Location = new System.Drawing.Point(100, 14);
            this.nudFrame.Minimum = 1;
            this.nudFrame.Maximum = 25;
            this.nudFrame.Value = 25;
            this.nudFrame.Name = "nudFrame";
            this.nudFrame.Size = new System.Drawing.Size(60, 21);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(40, 52);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(125, 52);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "取消";
            // 
            // frmConfig
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(240, 90);
            this.Controls.Add(this.lblFrame);
            this.Controls.Add(this.nudFrame);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.nudFrame)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The box range of 1 to 25 keeps Convert.ToByte from overflowing.
            byte[] bytSend = ByteBase.SnedByte(0x02, strSim, new byte[] { Convert.ToByte(nudFrame.Value) });
            if (sendData != null)
            {
                sendData(bytSend);
            }
            MessageBox.Show("命令已发送");
            // Setting DialogResult closes the dialog when it was shown modally.
            this.DialogResult = DialogResult.OK;
        }
    }
}
