namespace Melvilix.weldeTo.DyPlayControl
{
    partial class DyPlay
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

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DyPlay));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuStop = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.PlayPanel = new System.Windows.Forms.Panel();
            this.label12 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tsbSPJK = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbAllOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbAllClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsb1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsb2 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsb3 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsb4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbRecording = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbSound = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbZPTP = new System.Windows.Forms.ToolStripButton();
            this.tsbSDVideo = new System.Windows.Forms.ToolStripButton();
            this.tsbZDConfig = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbUpData = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbJXConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbDel = new System.Windows.Forms.ToolStripButton();
            this.tsbPTZ = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.PlayPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuStop});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(125, 26);
            // 
            // mnuStop
            // 
            this.mnuStop.Name = "mnuStop";
            this.mnuStop.Size = new System.Drawing.Size(124, 22);
            this.mnuStop.Text = "停止播放";
            this.mnuStop.Click += new System.EventHandler(this.mnuStop_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSPJK,
            this.toolStripSeparator2,
            this.tsbZPTP,
            this.toolStripSeparator3,
            this.tsbSDVideo,
            this.toolStripSeparator6,
            this.tsbZDConfig});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(475, 25);
            this.toolStrip1.TabIndex = 7;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // PlayPanel
            // 
            this.PlayPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PlayPanel.Controls.Add(this.label12);
            this.PlayPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PlayPanel.Location = new System.Drawing.Point(0, 25);
            this.PlayPanel.Name = "PlayPanel";
            this.PlayPanel.Size = new System.Drawing.Size(475, 322);
            this.PlayPanel.TabIndex = 8;
            this.PlayPanel.Resize += new System.EventHandler(this.PlayPanel_Resize);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label12.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label12.Location = new System.Drawing.Point(-751, 229);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(89, 19);
            this.label12.TabIndex = 6;
            this.label12.Text = "00:00:00";
            // 
            // timer1
            // 
            this.timer1.Interval = 30000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // tsbSPJK
            // 
            this.tsbSPJK.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbSPJK.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAllOpen,
            this.tsbAllClose,
            this.toolStripSeparator1,
            this.tsb1,
            this.tsb2,
            this.tsb3,
            this.tsb4,
            this.toolStripSeparator4,
            this.tsbRecording,
            this.tsbSound,
            this.toolStripSeparator8,
            this.tsbPTZ});
            this.tsbSPJK.Image = ((System.Drawing.Image)(resources.GetObject("tsbSPJK.Image")));
            this.tsbSPJK.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSPJK.Name = "tsbSPJK";
            this.tsbSPJK.Size = new System.Drawing.Size(69, 22);
            this.tsbSPJK.Text = "视频监控";
            // 
            // tsbAllOpen
            // 
            this.tsbAllOpen.Name = "tsbAllOpen";
            this.tsbAllOpen.Size = new System.Drawing.Size(152, 22);
            this.tsbAllOpen.Text = "全部打开";
            this.tsbAllOpen.Click += new System.EventHandler(this.tsbAllOpen_Click);
            // 
            // tsbAllClose
            // 
            this.tsbAllClose.Name = "tsbAllClose";
            this.tsbAllClose.Size = new System.Drawing.Size(152, 22);
            this.tsbAllClose.Text = "全部关闭";
            this.tsbAllClose.Click += new System.EventHandler(this.tsbAllClose_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // tsb1
            // 
            this.tsb1.Name = "tsb1";
            this.tsb1.Size = new System.Drawing.Size(152, 22);
            this.tsb1.Text = "第一路";
            this.tsb1.Click += new System.EventHandler(this.tsb_Click);
            // 
            // tsb2
            // 
            this.tsb2.Name = "tsb2";
            this.tsb2.Size = new System.Drawing.Size(152, 22);
            this.tsb2.Text = "第二路";
            this.tsb2.Click += new System.EventHandler(this.tsb_Click);
            // 
            // tsb3
            // 
            this.tsb3.Name = "tsb3";
            this.tsb3.Size = new System.Drawing.Size(152, 22);
            this.tsb3.Text = "第三路";
            this.tsb3.Click += new System.EventHandler(this.tsb_Click);
            // 
            // tsb4
            // 
            this.tsb4.Name = "tsb4";
            this.tsb4.Size = new System.Drawing.Size(152, 22);
            this.tsb4.Text = "第四路";
            this.tsb4.Click += new System.EventHandler(this.tsb_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(149, 6);
            // 
            // tsbRecording
            // 
            this.tsbRecording.Name = "tsbRecording";
            this.tsbRecording.Size = new System.Drawing.Size(152, 22);
            this.tsbRecording.Text = "语音对讲";
            this.tsbRecording.Click += new System.EventHandler(this.tsbRecording_Click);
            // 
            // tsbSound
            // 
            this.tsbSound.Name = "tsbSound";
            this.tsbSound.Size = new System.Drawing.Size(152, 22);
            this.tsbSound.Text = "打开声音";
            this.tsbSound.Click += new System.EventHandler(this.tsbSound_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(149, 6);
            // 
            // tsbZPTP
            // 
            this.tsbZPTP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbZPTP.Image = ((System.Drawing.Image)(resources.GetObject("tsbZPTP.Image")));
            this.tsbZPTP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbZPTP.Name = "tsbZPTP";
            this.tsbZPTP.Size = new System.Drawing.Size(60, 22);
            this.tsbZPTP.Text = "抓拍图片";
            this.tsbZPTP.Click += new System.EventHandler(this.tsbZPTP_Click);
            // 
            // tsbSDVideo
            // 
            this.tsbSDVideo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbSDVideo.Image = ((System.Drawing.Image)(resources.GetObject("tsbSDVideo.Image")));
            this.tsbSDVideo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSDVideo.Name = "tsbSDVideo";
            this.tsbSDVideo.Size = new System.Drawing.Size(88, 22);
            this.tsbSDVideo.Text = "SD卡录像下载";
            this.tsbSDVideo.Click += new System.EventHandler(this.tsbSDVideo_Click);
            // 
            // tsbZDConfig
            // 
            this.tsbZDConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbZDConfig.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbUpData,
            this.toolStripSeparator5,
            this.tsbConfig,
            this.tsbJXConfig,
            this.toolStripSeparator7,
            this.tsbDel});
            this.tsbZDConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsbZDConfig.Image")));
            this.tsbZDConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbZDConfig.Name = "tsbZDConfig";
            this.tsbZDConfig.Size = new System.Drawing.Size(69, 22);
            this.tsbZDConfig.Text = "终端设置";
            // 
            // tsbUpData
            // 
            this.tsbUpData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbUpData.Image = ((System.Drawing.Image)(resources.GetObject("tsbUpData.Image")));
            this.tsbUpData.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbUpData.Name = "tsbUpData";
            this.tsbUpData.Size = new System.Drawing.Size(84, 21);
            this.tsbUpData.Text = "远程升级设备";
            this.tsbUpData.Click += new System.EventHandler(this.tsbUpData_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(145, 6);
            // 
            // tsbConfig
            // 
            this.tsbConfig.Name = "tsbConfig";
            this.tsbConfig.Size = new System.Drawing.Size(148, 22);
            this.tsbConfig.Text = "视频参数设置";
            this.tsbConfig.Click += new System.EventHandler(this.tsbConfig_Click);
            // 
            // tsbJXConfig
            // 
            this.tsbJXConfig.Name = "tsbJXConfig";
            this.tsbJXConfig.Size = new System.Drawing.Size(148, 22);
            this.tsbJXConfig.Text = "驾培终端设置";
            this.tsbJXConfig.Visible = false;
            this.tsbJXConfig.Click += new System.EventHandler(this.tsbJXConfig_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(145, 6);
            this.toolStripSeparator7.Visible = false;
            // 
            // tsbDel
            // 
            this.tsbDel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbDel.Image = ((System.Drawing.Image)(resources.GetObject("tsbDel.Image")));
            this.tsbDel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDel.Name = "tsbDel";
            this.tsbDel.Size = new System.Drawing.Size(84, 21);
            this.tsbDel.Text = "删除补传数据";
            this.tsbDel.Visible = false;
            this.tsbDel.Click += new System.EventHandler(this.tsbDel_Click);
            // 
            // tsbPTZ
            // 
            this.tsbPTZ.Name = "tsbPTZ";
            this.tsbPTZ.Size = new System.Drawing.Size(152, 22);
            this.tsbPTZ.Text = "云台控制";
            this.tsbPTZ.Click += new System.EventHandler(this.tsbPTZ_Click);
            // 
            // DyPlay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PlayPanel);
            this.Controls.Add(this.toolStrip1);
            this.Name = "DyPlay";
            this.Size = new System.Drawing.Size(475, 347);
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.PlayPanel.ResumeLayout(false);
            this.PlayPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuStop;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton tsbSPJK;
        private System.Windows.Forms.ToolStripMenuItem tsbAllOpen;
        private System.Windows.Forms.ToolStripMenuItem tsbAllClose;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsb1;
        private System.Windows.Forms.ToolStripMenuItem tsb2;
        private System.Windows.Forms.ToolStripMenuItem tsb3;
        private System.Windows.Forms.ToolStripMenuItem tsb4;
        private System.Windows.Forms.ToolStripButton tsbZPTP;
        private System.Windows.Forms.ToolStripButton tsbSDVideo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.Panel PlayPanel;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem tsbRecording;
        private System.Windows.Forms.ToolStripMenuItem tsbSound;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripDropDownButton tsbZDConfig;
        private System.Windows.Forms.ToolStripMenuItem tsbConfig;
        private System.Windows.Forms.ToolStripMenuItem tsbJXConfig;
        private System.Windows.Forms.ToolStripButton tsbUpData;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton tsbDel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem tsbPTZ;
    }
}
