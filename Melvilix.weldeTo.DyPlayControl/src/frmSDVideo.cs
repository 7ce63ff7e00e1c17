/*
 * Browses the video files on one terminal's SD cards and starts downloads of them. The tree holds
 * terminal → SD card → directory → file nodes. The owner fills it through addTree. Clicks on tree
 * nodes or list items redraw the list as icons or as file rows. Double-clicks on empty terminal or
 * directory nodes, activating a file row and closing the progress dialog each build a packet with
 * ByteBase.SnedByte from a type byte, strSim and a payload, then hand it to sendData. The owner
 * drives the shared frmDownPre dialog through fDownPreMax, fDownPreValue and fDownPreClose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Melvilix.weldeTo.DyPlayControl.Properties;
using weldeTo.weldeTo.MySocket;

namespace Melvilix.weldeTo.DyPlayControl
{
    /// <summary>
    /// SD卡视频类
    /// </summary>
    /// <remarks>
    /// 完成对SD卡视频的查看，下载。
    /// </remarks>
    internal class frmSDVideo : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView tvPath;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label lbDate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DateTimePicker dtpKsDate;
        private System.Windows.Forms.DateTimePicker dtpJSDate;
        private System.Windows.Forms.Button btnCha;
        private System.Windows.Forms.ListView lvInfo;
        /// <summary>
        /// Created with the field but filled and sized in the constructor, then used as the list's
        /// large-icon images.
        /// </summary>
        private System.Windows.Forms.ImageList image = new System.Windows.Forms.ImageList();

        /// <summary>
        /// The owner must set sendData; while it is null every request here is skipped.
        /// </summary>
        internal delegate void SendData(byte[] byteSend);
        /// <summary>
        /// Receives every packet this form builds; how it is sent is left to whoever assigns it.
        /// </summary>
        internal frmSDVideo.SendData sendData;
        /// <summary>
        /// Terminal identifier passed to ByteBase.SnedByte in every request this form sends.
        /// </summary>
        private string strSim;
        /// <summary>
        /// Text of the top-level tree node used by the public addTree overload.
        /// </summary>
        private string strLp;
        /// <summary>
        /// One progress dialog for the life of the form, reused by every download.
        /// </summary>
        private frmDownPre fDownPre;
        internal frmSDVideo(string _strSim, string _strLp)
        {
            // Must run first, because the list, tree and pickers used below are created there.
            InitializeComponent();
            this.Text = "SD卡录像下载";
            strSim = _strSim;
            strLp = _strLp;
            CreateHeaderAndFillListView();
            // Index 0 is the icon for SD and directory items and index 1 for files, so the adding
            // order matters.
            image.Images.Add(Resources.png_1673);
            image.Images.Add(Resources.png_1739);
            image.ColorDepth = ColorDepth.Depth32Bit;
            image.ImageSize = new System.Drawing.Size(64, 64);
            lvInfo.LargeImageList = image;

            // Created once here so the fDownPre* methods can reach it before any download has
            // started.
            fDownPre = new frmDownPre();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tvPath = new System.Windows.Forms.TreeView();
            this.lvInfo = new System.Windows.Forms.ListView();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lbDate = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.dtpKsDate = new System.Windows.Forms.DateTimePicker();
            this.dtpJSDate = new System.Windows.Forms.DateTimePicker();
            this.btnCha = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tvPath);
            this.splitContainer1.Panel2.Controls.Add(this.lvInfo);
            this.splitContainer1.Panel2.Controls.Add(this.panel3);
            this.splitContainer1.Size = new System.Drawing.Size(695, 463);
            this.splitContainer1.SplitterDistance = 183;
            this.splitContainer1.TabIndex = 0;
            // 
            // tvPath
            // 
            this.tvPath.BackColor = System.Drawing.SystemColors.Control;
            this.tvPath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvPath.Location = new System.Drawing.Point(0, 0);
            this.tvPath.Name = "tvPath";
            this.tvPath.Size = new System.Drawing.Size(183, 463);
            this.tvPath.TabIndex = 1;
            this.tvPath.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvPath_NodeMouseDoubleClick);
            this.tvPath.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvPath_NodeMouseClick);
            // 
            // lvInfo
            // 
            this.lvInfo.BackColor = System.Drawing.SystemColors.Control;
            this.lvInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvInfo.FullRowSelect = true;
            this.lvInfo.GridLines = true;
            this.lvInfo.Location = new System.Drawing.Point(0, 38);
            this.lvInfo.MultiSelect = false;
            this.lvInfo.Name = "lvInfo";
            this.lvInfo.Size = new System.Drawing.Size(508, 425);
            this.lvInfo.TabIndex = 23;
            this.lvInfo.UseCompatibleStateImageBehavior = false;
            this.lvInfo.ItemActivate += new System.EventHandler(this.lvInfo_ItemActivate);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lbDate);
            this.panel3.Controls.Add(this.label4);
            this.panel3.Controls.Add(this.dtpKsDate);
            this.panel3.Controls.Add(this.dtpJSDate);
            this.panel3.Controls.Add(this.btnCha);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(508, 38);
            this.panel3.TabIndex = 22;
            // 
            // lbDate
            // 
            this.lbDate.AutoSize = true;
            this.lbDate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbDate.Location = new System.Drawing.Point(5, 14);
            this.lbDate.Name = "lbDate";
            this.lbDate.Size = new System.Drawing.Size(59, 12);
            this.lbDate.TabIndex = 13;
            this.lbDate.Text = "选择时间:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(208, 14);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 12);
            this.label4.TabIndex = 17;
            this.label4.Text = "至";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dtpKsDate
            // 
            this.dtpKsDate.CustomFormat = "yyyy-MM-dd HH:mm";
            this.dtpKsDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpKsDate.Location = new System.Drawing.Point(69, 9);
            this.dtpKsDate.Name = "dtpKsDate";
            this.dtpKsDate.Size = new System.Drawing.Size(133, 21);
            this.dtpKsDate.TabIndex = 14;
            // 
            // dtpJSDate
            // 
            this.dtpJSDate.CustomFormat = "yyyy-MM-dd HH:mm";
            this.dtpJSDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpJSDate.Location = new System.Drawing.Point(231, 9);
            this.dtpJSDate.Name = "dtpJSDate";
            this.dtpJSDate.Size = new System.Drawing.Size(133, 21);
            this.dtpJSDate.TabIndex = 15;
            // 
            // btnCha
            // 
            this.btnCha.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCha.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnCha.Location = new System.Drawing.Point(370, 8);
            this.btnCha.Name = "btnCha";
            this.btnCha.Size = new System.Drawing.Size(39, 23);
            this.btnCha.TabIndex = 16;
            this.btnCha.Text = "查询";
            this.btnCha.UseVisualStyleBackColor = true;
            this.btnCha.Click += new System.EventHandler(this.btnCha_Click);
            // 
            // frmSDVideo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(695, 463);
            this.Controls.Add(this.splitContainer1);
            this.Name = "frmSDVideo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSDVideo";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 创建表头
        /// </summary>
        private void CreateHeaderAndFillListView()
        {
            // Cleared first so a repeated call does not add the three columns twice.
            lvInfo.Columns.Clear();
            lvInfo.Columns.Add("文件名称", 250);
            lvInfo.Columns.Add("大小(KB)",80);
            // The column order matters: the download and filter code read the path from
            // SubItems[2].
            lvInfo.Columns.Add("路径",500);
        }

        /// <summary>
        /// 增加树到视频目录中
        /// </summary>
        /// <param name="strSD">SD卡</param>
        /// <param name="strDirectory">目录</param>
        /// <param name="strFileName">文件名</param>
        /// <param name="iTag">标志，1表示为文件</param>
        internal void addTree(string strSD, string strDirectory, string strFileName, int iTag)
        {
            // This overload always files entries under this window's strLp as the top node.
            addTree(strLp, strSD, strDirectory, strFileName, iTag);
        }

        /// <summary>
        /// Builds the path terminal → SD card → directory → file, creating only the levels that are
        /// missing. Tags 0, 1 and 2 mark the first three levels and the file gets iTag. An empty
        /// name stops at the level above it, and a file already present keeps its old Tag.
        /// </summary>
        private void addTree(string strLP, string strSD, string strDirectory, string strFileName, int iTag)
        {
            // Each level is looked up only among the direct children of the level above. For
            // example, a first call with ("A","SD1","d1","f1",5000) creates all four nodes. A
            // later call with ("A","SD1","d2","",0) finds A and SD1 and adds only d2.
            TreeNode tn = FindNode(tvPath.Nodes, strLP);
            if (tn == null)
            {
                TreeNode wtn = tvPath.Nodes.Add(strLP);
                wtn.Tag = 0;
                // An empty SD name leaves just the terminal node.
                if (strSD != "")
                {
                    TreeNode tn1 = wtn.Nodes.Add(strSD);
                    tn1.Tag = 1;
                    if (strDirectory != "")
                    {
                        TreeNode tn2 = tn1.Nodes.Add(strDirectory);
                        tn2.Tag = 2;
                        if (strFileName != "")
                        {
                            TreeNode tn3 = tn2.Nodes.Add(strFileName);
                            tn3.Tag = iTag;
                        }
                    }
                }
            }
            else
            {
                // The terminal exists, so the search goes one level deeper and creates only what
                // is absent below it.
                TreeNode tnSD = FindNode(tn.Nodes, strSD);
                if (tnSD == null)
                {
                    TreeNode tnSd1 = tn.Nodes.Add(strSD);
                    tnSd1.Tag = 1;
                    if (strDirectory != "")
                    {
                        TreeNode tnDir = tnSd1.Nodes.Add(strDirectory);
                        tnDir.Tag = 2;
                        if (strFileName != "")
                        {
                            TreeNode tnFile = tnDir.Nodes.Add(strFileName);
                            tnFile.Tag = iTag;
                        }
                    }
                }
                else if (strDirectory != "")
                {
                    TreeNode tnDir = FindNode(tnSD.Nodes, strDirectory);
                    if (tnDir == null)
                    {
                        TreeNode tnDir1 = tnSD.Nodes.Add(strDirectory);
                        tnDir1.Tag = 2;
                        if (strFileName != "")
                        {
                            TreeNode tnFile = tnDir1.Nodes.Add(strFileName);
                            tnFile.Tag = iTag;
                        }
                    }
                    else
                    {
                        // An empty file name leaves an existing directory untouched.
                        if (strFileName != "")
                        {
                            TreeNode tnFile = FindNode(tnDir.Nodes, strFileName);
                            if (tnFile == null)
                            {
                                TreeNode tnFile1 = tnDir.Nodes.Add(strFileName);
                                tnFile1.Tag = iTag;
                            }
                        }
                    }
                }
            }
            // Expanded after every insert so new entries are visible at once.
            tvPath.ExpandAll();
        }

        /// <summary>
        /// 查找一个结点
        /// </summary>
        /// <param name="Nodes"></param>
        /// <param name="strFindText"></param>
        /// <returns></returns>
        private TreeNode FindNode(TreeNodeCollection Nodes, string strFindText)
        {
            // Returns the first direct child whose text matches exactly, case-sensitive, or null
            // when there is none or Nodes is null.
            if (Nodes != null)
            {
                TreeNode found = null;
                foreach (TreeNode tn in Nodes)
                {
                    if (tn.Text == strFindText)
                    {
                        found = tn;
                        return found;
                    }
                }
                return found;
            }
            return null;
        }


        /// <summary>
        /// Left single-click only redraws the list from nodes already in the tree and sends
        /// nothing. Clicks on level-3 (file) nodes match no case and leave the list as it is.
        /// </summary>
        private void tvPath_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                TreeNode nodeClicked = e.Node;
                if (nodeClicked != null)
                {
                    // Levels follow the tree built by addTree: 0 terminal, 1 SD card, 2 directory,
                    // 3 file.
                    int levelCurrent = nodeClicked.Level;
                    switch (levelCurrent)
                    {
                        case 2:
                            // Clearing first avoids mixing rows from the previously shown node.
                            lvInfo.Items.Clear();
                            lvInfo.View = View.Details;
                            // Array sized to the child count so the rows go in with one AddRange.
                            ListViewItem[] lviArray = new ListViewItem[nodeClicked.Nodes.Count];
                            int j = 0;
                            foreach (TreeNode tn in nodeClicked.Nodes)
                            {
                                // The parent of a directory node is its SD node. For SD "SD1",
                                // directory "d1" and file "f.mp4", this gives
                                // "/mnt/SD1/vdvr/d1/f.mp4", the text later sent for download.
                                string strFilePath = "/mnt/" + nodeClicked.Parent.Text + "/vdvr/" + nodeClicked.Text + "/" + tn.Text;
                                // File nodes carry their size in bytes as a boxed int in Tag, so
                                // the cast throws if anything else is stored there. For example,
                                // 2,097,152 bytes shows as 2048 KB; the division truncates, so
                                // files under 1024 bytes show 0.
                                int iSize = (int)tn.Tag / 1024;
                                ListViewItem lvi = new ListViewItem();
                                // Index 1 is the file icon added second in the constructor.
                                lvi.ImageIndex = 1;
                                lvi.Tag = tn.Tag;
                                lvi.SubItems[0].Text = tn.Text;
                                lvi.SubItems.Add(iSize.ToString());
                                lvi.SubItems.Add(strFilePath);
                                lviArray[j] = lvi;
                                j++;
                            }
                            lvInfo.Items.AddRange(lviArray);
                            break;
                        // Terminal and SD nodes both show their children as large folder icons.
                        case 0:
                        case 1:
                            lvInfo.Items.Clear();
                            lvInfo.View = View.LargeIcon;
                            foreach (TreeNode tn in nodeClicked.Nodes)
                            {
                                ListViewItem lviTemp = new ListViewItem();
                                lviTemp.Text = tn.Text;
                                lviTemp.ImageIndex = 0;
                                // Tag copied so that activating the icon can tell an SD item (1)
                                // from a directory (2).
                                lviTemp.Tag = tn.Tag;
                                lvInfo.Items.Add(lviTemp);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicks fetch the next level from the terminal. Level 1 (SD) and level 3 (file)
        /// nodes send nothing here.
        /// </summary>
        private void tvPath_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                TreeNode nodeClicked = e.Node;
                if (nodeClicked != null)
                {
                    int levelCurrent = nodeClicked.Level;
                    switch (levelCurrent)
                    {
                        case 0:
                            //查询这个终端下的SD通道，终端在线
                            if (nodeClicked.Nodes.Count == 0)
                            {
                                // Only asked while the terminal node has no children, so once
                                // anything is listed under it another double-click sends nothing.
                                // The payload is two zero bytes.
                                byte byteType = 0x92;
                                string strDevNo = strSim;
                                byte[] str = new byte[2];
                                // The request goes out only if the owner has assigned sendData.
                                // Any answer must come back through addTree for the tree to grow.
                                byte[] byteSend = ByteBase.SnedByte(byteType, strDevNo, str);
                                if (sendData != null)
                                {
                                    sendData(byteSend);
                                }
                            }
                            break;
                        // Double-clicking a directory asks for its files.
                        case 2:
                            //查询终端下的某个SD卡下的视频文件
                            if (nodeClicked.Nodes.Count == 0)
                            {
                                // Only requested while the directory node is empty. The
                                // /mnt/<SD>/vdvr/<directory>/ layout matches the path column built
                                // for list rows, which the download request sends as is.
                                string strDirectory = "/mnt/" + nodeClicked.Parent.Text + "/vdvr/" + nodeClicked.Text + "/";
                                byte[] data = System.Text.Encoding.ASCII.GetBytes(strDirectory);
                                // One byte longer than the text, leaving a trailing zero after the
                                // ASCII path.
                                byte[] str = new byte[data.Length + 1];
                                System.Buffer.BlockCopy(data, 0, str, 0, data.Length);
                                // strSim identifies the terminal, and the zero-terminated path is
                                // the payload.
                                byte[] byteSend = ByteBase.SnedByte(0x94, strSim, str);
                                if (sendData != null)
                                {
                                    sendData(byteSend);
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Activation mirrors the tree clicks: SD and directory icons open their children, and file
        /// rows start a download.
        /// </summary>
        private void lvInfo_ItemActivate(object sender, EventArgs e)
        {
            if (lvInfo.SelectedItems != null)
            {
                // Tags 1 and 2 mark SD and directory items; every other tag, including a file's
                // size, falls through to the download branch.
                switch (lvInfo.SelectedItems[0].Tag.ToString())
                {
                    case "1":
                        if (tvPath.Nodes != null)
                        {
                            // Matches by text across all terminals and opens the first SD node
                            // with that name.
                            foreach (TreeNode tn in tvPath.Nodes)
                            {
                                // Every terminal's SD nodes are searched, not only those of the
                                // node selected in the tree.
                                foreach (TreeNode tnSD in tn.Nodes)
                                {
                                    if (lvInfo.SelectedItems[0].Text == tnSD.Text)
                                    {
                                        lvInfo.Items.Clear();
                                        lvInfo.View = View.LargeIcon;
                                        // The children are drawn as folder icons, as a click on
                                        // the SD node in the tree would do.
                                        foreach (TreeNode tnDir in tnSD.Nodes)
                                        {
                                            ListViewItem lviTemp = new ListViewItem();
                                            lviTemp.Text = tnDir.Text;
                                            lviTemp.ImageIndex = 0;
                                            lviTemp.Tag = tnDir.Tag;
                                            lvInfo.Items.Add(lviTemp);
                                        }
                                        // Returning stops the loops, because the list items they
                                        // were compared against have just been cleared.
                                        return;
                                    }
                                }
                            }
                        }

                        break;
                    case "2":
                        if (tvPath.Nodes != null)
                        {
                            foreach (TreeNode tn in tvPath.Nodes)
                            {
                                foreach (TreeNode tnSD in tn.Nodes)
                                {
                                    foreach (TreeNode tnDir in tnSD.Nodes)
                                    {
                                        // Opens the first directory with that name under any
                                        // terminal's SD nodes.
                                        if (lvInfo.SelectedItems[0].Text == tnDir.Text)
                                        {
                                            // The tree's selection is not changed here, so
                                            // btnCha_Click still works on whichever node the tree
                                            // has selected.
                                            lvInfo.Items.Clear();
                                            lvInfo.View = View.Details;
                                            ListViewItem[] lviArray = new ListViewItem[tnDir.Nodes.Count];
                                            int j = 0;
                                            foreach (TreeNode tnFile in tnDir.Nodes)
                                            {
                                                // Same path layout as in tvPath_NodeMouseClick.
                                                string strFilePath = "/mnt/" + tnSD.Text + "/vdvr/" + tnDir.Text + "/" + tnFile.Text;
                                                int iSize = (int)tnFile.Tag / 1024;
                                                ListViewItem lvi = new ListViewItem();
                                                lvi.ImageIndex = 1;
                                                lvi.Tag = tnFile.Tag;
                                                lvi.SubItems[0].Text = tnFile.Text;
                                                lvi.SubItems.Add(iSize.ToString());
                                                lvi.SubItems.Add(strFilePath);
                                                lviArray[j] = lvi;
                                                j++;
                                            }
                                            lvInfo.Items.AddRange(lviArray);
                                            // Returning here avoids reading SelectedItems again
                                            // after the list was cleared.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        //视频下载  
                        if (lvInfo.View == View.Details && lvInfo.SelectedItems.Count > 0)
                        {
                            // Index must be at least 4 and below Count minus 4, so the first four
                            // (indexes 0–3) and the last four are refused; with 20 files only
                            // indexes 4 through 15 can be downloaded.
                            if (lvInfo.SelectedItems[0].Index > 3 && lvInfo.SelectedItems[0].Index < lvInfo.Items.Count - 4)
                            {
                                // Column 2 holds the "/mnt/…/vdvr/…/file" path built when the rows
                                // were drawn.
                                string strTempPath = lvInfo.SelectedItems[0].SubItems[2].Text;
                                // Unlike the directory request, no trailing zero byte is appended
                                // to this path.
                                byte[] data = System.Text.Encoding.ASCII.GetBytes(strTempPath);
                                // Sent before ShowDialog because the dialog is modal and blocks
                                // here until it is closed, for example through fDownPreClose.
                                byte[] byteSend = ByteBase.SnedByte(0x96, strSim, data);
                                if (sendData != null)
                                {
                                    sendData(byteSend);
                                }
                                fDownPre.pbrClear();
                                // Assigned before showing so the dialog can reach SendClose to
                                // send 0x98 for this terminal. The same frmDownPre is reused for
                                // every download, so its progress is cleared first.
                                fDownPre.sendClose=new frmDownPre.SendClose(SendClose);
                                // Control stays here until the dialog closes, either by the user
                                // or through fDownPreClose.
                                fDownPre.ShowDialog(); 
                                
                            }
                            else
                                MessageBox.Show("前4个和后4个文件不能下载，请下载其他文件");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called by frmDownPre through the sendClose delegate assigned before the dialog is shown.
        /// </summary>
        private void SendClose()
        {
            // Payload is two zero bytes, as for the channel query.
            byte[] byteSend = ByteBase.SnedByte(0x98, strSim, new byte[2]);
            if (sendData != null)
            {
                sendData(byteSend);
            }
        }

        /// <summary>
        /// The owner forwards progress reports for the running download to the shared dialog.
        /// </summary>
        internal void fDownPreMax(int iMax)
        {
            fDownPre.pbrMax(iMax);
        }

        internal void fDownPreValue(int iValue)
        {
            fDownPre.pbrValue(iValue);
        }

        /// <summary>
        /// Closing the dialog ends the modal ShowDialog call in lvInfo_ItemActivate.
        /// </summary>
        internal void fDownPreClose()
        {
            fDownPre.Close();
        }

        /// <summary>
        /// Filters the files of the directory selected in the tree by the time written in each file
        /// name.
        /// </summary>
        private void btnCha_Click(object sender, EventArgs e)
        {
            // Filters only while the list shows a directory's files, which requires a level-2 node
            // selected in the tree.
            if (lvInfo.View == View.Details && tvPath.SelectedNode != null
                                && tvPath.SelectedNode.Level == 2)
            {
                // The list is rebuilt from the tree's file nodes rather than from its current
                // rows, so rows removed by an earlier filter come back when they are in range.
                lvInfo.Items.Clear();
                lvInfo.View = View.Details;
                foreach (TreeNode tnFile in tvPath.SelectedNode.Nodes)
                {
                    // File names must hold yyyyMMdd at characters 8–15 and HHmmss at 17–22; a name
                    // under 23 characters throws ArgumentOutOfRangeException and non-digits there
                    // throw FormatException, which ends the whole filter.
                    DateTime time = DateTime.ParseExact(tnFile.Text.Substring(8, 8)
                                + tnFile.Text.Substring(17, 6), "yyyyMMddHHmmss", null);
                    // Both bounds are exclusive, so a file starting exactly at either picker value
                    // is left out; the pickers show only minutes, but Value also carries seconds.
                    if (time > dtpKsDate.Value && time < dtpJSDate.Value)
                    {
                        // Same path layout as the other row builders, so filtered rows can still
                        // be downloaded.
                        string strFilePath = "/mnt/" + tvPath.SelectedNode.Parent.Text + "/vdvr/" + tvPath.SelectedNode.Text + "/" + tnFile.Text;
                        int iSize = (int)tnFile.Tag / 1024;
                        ListViewItem lvi = new ListViewItem();
                        lvi.ImageIndex = 1;
                        lvi.Tag = tnFile.Tag;
                        lvi.SubItems[0].Text = tnFile.Text;
                        lvi.SubItems.Add(iSize.ToString());
                        lvi.SubItems.Add(strFilePath);
                        // Rows are added one at a time, because the number of matches is not known
                        // in advance.
                        lvInfo.Items.Add(lvi);
                    }
                }
            }
        }

    }
}
