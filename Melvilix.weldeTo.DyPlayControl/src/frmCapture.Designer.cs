using System;
using System.Windows.Forms;
using System.Drawing;

namespace Melvilix.weldeTo.DyPlayControl
{
    partial class frmCapture
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel4 = new Panel();
            this.pic4 = new PictureBox();
            this.pic3 = new PictureBox();
            this.pic2 = new PictureBox();
            this.pic1 = new PictureBox();
            this.panel3 = new Panel();
            this.btnOK = new Button();
            this.label1 = new Label();
            this.cboTime = new ComboBox();
            this.chkTime = new CheckBox();
            this.chk4 = new CheckBox();
            this.chk3 = new CheckBox();
            this.chk2 = new CheckBox();
            this.chk1 = new CheckBox();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic1)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.pic4);
            this.panel4.Controls.Add(this.pic3);
            this.panel4.Controls.Add(this.pic2);
            this.panel4.Controls.Add(this.pic1);
            this.panel4.Dock = DockStyle.Fill;
            this.panel4.Location = new Point(0, 29);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(716, 589);
            this.panel4.TabIndex = 23;
            // 
            // pic4
            // 
            this.pic4.Location = new Point(359, 297);
            this.pic4.Name = "pic4";
            this.pic4.Size = new Size(352, 288);
            this.pic4.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pic4.TabIndex = 3;
            this.pic4.TabStop = false;
            this.pic4.MouseDoubleClick += new MouseEventHandler(this.pic_MouseDoubleClick);
            // 
            // pic3
            // 
            this.pic3.Location = new Point(4, 297);
            this.pic3.Name = "pic3";
            this.pic3.Size = new Size(352, 288);
            this.pic3.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pic3.TabIndex = 2;
            this.pic3.TabStop = false;
            this.pic3.MouseDoubleClick += new MouseEventHandler(this.pic_MouseDoubleClick);
            // 
            // pic2
            // 
            this.pic2.Location = new Point(359, 6);
            this.pic2.Name = "pic2";
            this.pic2.Size = new Size(352, 288);
            this.pic2.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pic2.TabIndex = 1;
            this.pic2.TabStop = false;
            this.pic2.MouseDoubleClick += new MouseEventHandler(this.pic_MouseDoubleClick);
            // 
            // pic1
            // 
            this.pic1.Location = new Point(4, 6);
            this.pic1.Name = "pic1";
            this.pic1.Size = new Size(352, 288);
            this.pic1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pic1.TabIndex = 0;
            this.pic1.TabStop = false;
            this.pic1.MouseDoubleClick += new MouseEventHandler(this.pic_MouseDoubleClick);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnOK);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.cboTime);
            this.panel3.Controls.Add(this.chkTime);
            this.panel3.Controls.Add(this.chk4);
            this.panel3.Controls.Add(this.chk3);
            this.panel3.Controls.Add(this.chk2);
            this.panel3.Controls.Add(this.chk1);
            this.panel3.Dock = DockStyle.Top;
            this.panel3.Location = new Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(716, 29);
            this.panel3.TabIndex = 22;
            // 
            // btnOK
            // 
            this.btnOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnOK.Location = new Point(629, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "抓拍";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new Point(447, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(17, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "秒";
            // 
            // cboTime
            // 
            this.cboTime.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboTime.FormattingEnabled = true;
            this.cboTime.Items.AddRange(new object[] { "5", "10", "20", "30", "40", "50", "60", "70", "80", "90", "100" });
            this.cboTime.Location = new Point(404, 3);
            this.cboTime.Name = "cboTime";
            this.cboTime.Size = new Size(40, 20);
            this.cboTime.TabIndex = 5;
            // 
            // chkTime
            // 
            this.chkTime.AutoSize = true;
            this.chkTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkTime.Location = new Point(307, 6);
            this.chkTime.Name = "chkTime";
            this.chkTime.Size = new Size(102, 16);
            this.chkTime.TabIndex = 4;
            this.chkTime.Text = "定时回传时间:";
            this.chkTime.UseVisualStyleBackColor = true;
            this.chkTime.CheckedChanged += new EventHandler(this.chkTime_CheckedChanged);
            // 
            // chk4
            // 
            this.chk4.AutoSize = true;
            this.chk4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chk4.Location = new Point(235, 6);
            this.chk4.Name = "chk4";
            this.chk4.Size = new Size(60, 16);
            this.chk4.TabIndex = 3;
            this.chk4.Text = "第四路";
            this.chk4.UseVisualStyleBackColor = true;
            // 
            // chk3
            // 
            this.chk3.AutoSize = true;
            this.chk3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chk3.Location = new Point(163, 6);
            this.chk3.Name = "chk3";
            this.chk3.Size = new Size(60, 16);
            this.chk3.TabIndex = 2;
            this.chk3.Text = "第三路";
            this.chk3.UseVisualStyleBackColor = true;
            // 
            // chk2
            // 
            this.chk2.AutoSize = true;
            this.chk2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chk2.Location = new Point(91, 6);
            this.chk2.Name = "chk2";
            this.chk2.Size = new Size(60, 16);
            this.chk2.TabIndex = 1;
            this.chk2.Text = "第二路";
            this.chk2.UseVisualStyleBackColor = true;
            // 
            // chk1
            // 
            this.chk1.AutoSize = true;
            this.chk1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chk1.Location = new Point(19, 6);
            this.chk1.Name = "chk1";
            this.chk1.Size = new Size(60, 16);
            this.chk1.TabIndex = 0;
            this.chk1.Text = "第一路";
            this.chk1.UseVisualStyleBackColor = true;
            // 
            // frmCapture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(716, 618);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCapture";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmCapture";
            this.FormClosed += new FormClosedEventHandler(this.frmCapture_FormClosed);
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Panel panel4;
        private Panel panel3;
        private Button btnOK;
        private Label label1;
        private ComboBox cboTime;
        private CheckBox chkTime;
        private CheckBox chk4;
        private CheckBox chk3;
        private CheckBox chk2;
        private CheckBox chk1;
        private PictureBox pic4;
        private PictureBox pic3;
        private PictureBox pic2;
        private PictureBox pic1;
    }
}
