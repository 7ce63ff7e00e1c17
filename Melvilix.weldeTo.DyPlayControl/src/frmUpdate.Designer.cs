namespace Melvilix.weldeTo.DyPlayControl
{
    partial class frmUpdate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pbarUpdate = new System.Windows.Forms.ProgressBar();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.rdoPM = new System.Windows.Forms.RadioButton();
            this.rdoCJ = new System.Windows.Forms.RadioButton();
            this.btnCha = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pbarUpdate
            // 
            this.pbarUpdate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pbarUpdate.Location = new System.Drawing.Point(0, 113);
            this.pbarUpdate.Name = "pbarUpdate";
            this.pbarUpdate.Size = new System.Drawing.Size(421, 14);
            this.pbarUpdate.TabIndex = 29;
            // 
            // btnExit
            // 
            this.btnExit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnExit.Location = new System.Drawing.Point(335, 72);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 28;
            this.btnExit.Text = "取消";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnStart
            // 
            this.btnStart.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnStart.Location = new System.Drawing.Point(254, 72);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 27;
            this.btnStart.Text = "开始";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnBrowse
            // 
            this.btnBrowse.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBrowse.Location = new System.Drawing.Point(335, 27);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 26;
            this.btnBrowse.Text = "浏览";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtFilePath
            // 
            this.txtFilePath.Location = new System.Drawing.Point(11, 27);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Size = new System.Drawing.Size(318, 21);
            this.txtFilePath.TabIndex = 25;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(210, 98);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 12);
            this.label1.TabIndex = 30;
            // 
            // rdoPM
            // 
            this.rdoPM.AutoSize = true;
            this.rdoPM.ForeColor = System.Drawing.SystemColors.ControlText;
            this.rdoPM.Location = new System.Drawing.Point(89, 5);
            this.rdoPM.Name = "rdoPM";
            this.rdoPM.Size = new System.Drawing.Size(71, 16);
            this.rdoPM.TabIndex = 35;
            this.rdoPM.TabStop = true;
            this.rdoPM.Text = "升级屏幕";
            this.rdoPM.UseVisualStyleBackColor = true;
            // 
            // rdoCJ
            // 
            this.rdoCJ.AutoSize = true;
            this.rdoCJ.Checked = true;
            this.rdoCJ.ForeColor = System.Drawing.SystemColors.ControlText;
            this.rdoCJ.Location = new System.Drawing.Point(12, 5);
            this.rdoCJ.Name = "rdoCJ";
            this.rdoCJ.Size = new System.Drawing.Size(71, 16);
            this.rdoCJ.TabIndex = 34;
            this.rdoCJ.TabStop = true;
            this.rdoCJ.Text = "升级主机";
            this.rdoCJ.UseVisualStyleBackColor = true;
            // 
            // btnCha
            // 
            this.btnCha.Location = new System.Drawing.Point(173, 72);
            this.btnCha.Name = "btnCha";
            this.btnCha.Size = new System.Drawing.Size(75, 23);
            this.btnCha.TabIndex = 36;
            this.btnCha.Text = "查询";
            this.btnCha.UseVisualStyleBackColor = true;
            this.btnCha.Click += new System.EventHandler(this.btnCha_Click);
            // 
            // frmUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(421, 127);
            this.ControlBox = false;
            this.Controls.Add(this.btnCha);
            this.Controls.Add(this.rdoPM);
            this.Controls.Add(this.rdoCJ);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pbarUpdate);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtFilePath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmUpdatecs";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ProgressBar pbarUpdate;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.TextBox txtFilePath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rdoPM;
        private System.Windows.Forms.RadioButton rdoCJ;
        private System.Windows.Forms.Button btnCha;
    }
}
