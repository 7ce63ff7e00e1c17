/*
 * Dialog that sends a free-text setting to one terminal. The text is encoded as ASCII, given a
 * trailing zero byte, framed as command 0x65 for the SIM passed to the constructor, and handed to
 * sendData.
 */
using System;
using System.Windows.Forms;
using weldeTo.weldeTo.MySocket;

namespace Melvilix.weldeTo.DyPlayControl
{
    /// <summary>
    /// 驾培终端设置
    /// </summary>
    /// <remarks>
    /// 向驾培终端下发一条设置（ASCII 文本，末尾补一个0字节）。
    /// 代码中没有别处指明设置命令：取 0x65（驾培终端图片为 0x64）。
    /// </remarks>
    internal class frmSendJx : Form
    {
        internal delegate void SendData(byte[] byteSend);
        /// <summary>
        /// 为空时不发送
        /// </summary>
        internal SendData sendData;

        private string strSim;
        private System.Windows.Forms.Label lblSet;
        private System.Windows.Forms.TextBox txtSet;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Button btnCancel;

        internal frmSendJx(string _strSim)
        {
            InitializeComponent();
            this.Text = "驾培终端设置";
            strSim = _strSim;
        }

        private void InitializeComponent()
        {
            this.lblSet = new System.Windows.Forms.Label();
            this.txtSet = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSet
            // 
            this.lblSet.AutoSize = true;
            this.lblSet.Location = new System.Drawing.Point(12, 18);
            this.lblSet.Name = "lblSet";
            this.lblSet.Text = "设置内容:";
            // 
            // txtSet
            // 
            this.txtSet.Location = new System.Drawing.Point(80, 14);
            this.txtSet.Name = "txtSet";
            this.txtSet.Size = new System.Drawing.Size(200, 21);
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(124, 52);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.Text = "发送";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 52);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "取消";
            // 
            // frmSendJx
            // 
            this.AcceptButton = this.btnSend;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(294, 90);
            this.Controls.Add(this.lblSet);
            this.Controls.Add(this.txtSet);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSendJx";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // With empty text nothing is sent and the dialog stays open.
            if (txtSet.Text == "")
            {
                MessageBox.Show("请输入设置内容");
                return;
            }
            // Encoding.ASCII turns every non-ASCII character into '?', one byte per character.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(txtSet.Text);
            // The new array is zero-filled, so its extra last byte is the terminating 0: "AB"
            // becomes 41 42 00.
            byte[] str = new byte[data.Length + 1];
            System.Buffer.BlockCopy(data, 0, str, 0, data.Length);
            byte[] bytSend = ByteBase.SnedByte(0x65, strSim, str);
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
