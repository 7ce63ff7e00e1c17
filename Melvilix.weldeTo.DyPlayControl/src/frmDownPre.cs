/*
 * A progress dialog for SD-card recording downloads whose update methods may be called from the
 * receive thread; OnUI moves each update onto the UI thread. The bClose flag tells program closes
 * from user closes. The hiding Close sets it, and FormClosing calls sendClose only when it is
 * clear, then resets it so the next user close is reported again.
 */
using System;
using System.Windows.Forms;

namespace Melvilix.weldeTo.DyPlayControl
{
    /// <summary>
    /// SD卡录像下载进度
    /// </summary>
    /// <remarks>
    /// 进度由接收线程（0x97）更新；下载完成由程序调用 Close 关闭，用户提前关闭时通过 sendClose 通知终端取消下载（0x98）。
    /// </remarks>
    internal class frmDownPre : Form
    {
        internal delegate void SendClose();
        internal frmDownPre.SendClose sendClose;

        private System.Windows.Forms.ProgressBar pbrDown;
        private System.Windows.Forms.Label lblDown;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// 由程序关闭（下载完成或断开），不是用户取消
        /// </summary>
        private bool bClose;

        internal frmDownPre()
        {
            InitializeComponent();
            this.Text = "SD卡录像下载";
        }

        private void InitializeComponent()
        {
            this.pbrDown = new System.Windows.Forms.ProgressBar();
            this.lblDown = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDown
            // 
            this.lblDown.AutoSize = true;
            this.lblDown.Location = new System.Drawing.Point(12, 12);
            this.lblDown.Name = "lblDown";
            this.lblDown.Text = "正在下载...";
            // 
            // pbrDown
            // 
            this.pbrDown.Location = new System.Drawing.Point(12, 34);
            this.pbrDown.Name = "pbrDown";
            this.pbrDown.Size = new System.Drawing.Size(330, 20);
            this.pbrDown.Minimum = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(267, 64);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmDownPre
            // 
            this.ClientSize = new System.Drawing.Size(354, 98);
            this.Controls.Add(this.lblDown);
            this.Controls.Add(this.pbrDown);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDownPre";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDownPre_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 在界面线程上执行（接收线程调用时转到界面线程）
        /// </summary>
        private void OnUI(MethodInvoker method)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke returns before the update runs. Queued updates run in call order, so
                // a pbrMax followed by a pbrValue applies the new maximum first.
                this.BeginInvoke(method);
            }
            else
            {
                method();
            }
        }

        /// <summary>
        /// 清空进度（每次下载前）
        /// </summary>
        internal void pbrClear()
        {
            OnUI(() =>
            {
                pbrDown.Value = 0;
                lblDown.Text = "正在下载...";
            });
        }

        /// <summary>
        /// 设置进度最大值
        /// </summary>
        internal void pbrMax(int iMax)
        {
            OnUI(() =>
            {
                // A maximum of 0 or less becomes 1, so the bar always has a non-empty range.
                pbrDown.Maximum = Math.Max(iMax, 1);
            });
        }

        /// <summary>
        /// 设置当前进度，超过最大值时显示为满
        /// </summary>
        internal void pbrValue(int iValue)
        {
            OnUI(() =>
            {
                // The bar value is clamped, while the label shows the raw number: with a maximum
                // of 100, a value of 120 fills the bar and shows "120/100".
                pbrDown.Value = Math.Max(Math.Min(iValue, pbrDown.Maximum), pbrDown.Minimum);
                lblDown.Text = "正在下载... " + iValue.ToString() + "/" + pbrDown.Maximum.ToString();
            });
        }

        /// <summary>
        /// 下载完成时由程序关闭窗口（不通知终端）
        /// </summary>
        internal new void Close()
        {
            // The new keyword hides Form.Close, so only calls made through a frmDownPre reference
            // set bClose. A close through a Form reference is reported to the terminal as a user
            // cancel.
            bClose = true;
            base.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // When the form is shown modally, this closes it and goes through FormClosing, which
            // sends the cancel.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// 用户提前关闭（取消或关闭按钮）：通知终端取消下载
        /// </summary>
        private void frmDownPre_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!bClose && sendClose != null)
            {
                sendClose();
            }
            bClose = false;
        }
    }
}
