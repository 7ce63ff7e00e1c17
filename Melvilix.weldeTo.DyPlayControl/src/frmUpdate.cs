/*
 * Runs a remote upgrade of the device named by strSim and sends every frame through the sendData
 * delegate that the owner assigns. btnStart_Click reads the chosen file into bytFile and sends a
 * command-11 start frame holding the file length, an XOR check byte and the target (host or
 * screen). USend then hands status codes to a thread-pool worker: code 2 streams bytFile in
 * 440-byte command-145 packets, and codes 3 to 6 report device state. Updata, StorePacket and
 * DataSend form a second path that pre-builds command-144 packets in UpdataByte and sends them by
 * index. Background threads touch controls only through Invoke.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using weldeTo.weldeTo.MySocket;
using System.Threading;
namespace Melvilix.weldeTo.DyPlayControl
{
    internal partial class frmUpdate : Form
    {
        /// <summary>
        /// Outbound channel for every frame; each send checks it for null, so while the owner
        /// leaves it unset all sends are silently skipped.
        /// </summary>
        internal delegate void SendData(byte[] byteSend);//发送数据
        internal SendData sendData;
        /// <summary>
        /// Passed to every ByteBase.SnedByte call in this form along with the command number.
        /// </summary>
        private string strSim;
        /// <summary>
        /// key 数据序列号   value  byte数据
        /// </summary>
        Dictionary<int, byte[]> UpdataByte;
        /// <summary>
        /// 升级文件
        /// </summary>
        private byte[] bytFile;
        /// <summary>
        /// Checked before each packet in UpdateSend case 2; when true the streaming loop returns at
        /// once.
        /// </summary>
        private bool bClose;
        /// <summary>
        /// Target byte placed last in the start frame: 0x01 when rdoCJ is checked, 0x02 for rdoPM.
        /// </summary>
        private byte bytCmd;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_strSim"></param>
        internal frmUpdate(string _strSim)
        {
            // Defaults match the designer, where rdoCJ starts checked, so 0x01 is the initial
            // target.
            InitializeComponent();
            this.Text = "远程升级设备";
            bytCmd = 0x01;
            bClose = false;
            UpdataByte = new Dictionary<int, byte[]>();
            strSim = _strSim;
        }
        /// <summary>
        /// 浏览
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                txtFilePath.Text = openDialog.FileName;
            }
        }
        /// <summary>
        /// 开始升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStart_Click(object sender, EventArgs e)
        {
            ///升级进度初始化
            if (txtFilePath.Text == "")
            {
                // An empty path stops here before any control is disabled, so the user can browse
                // and retry.
                MessageBox.Show("请选择升级文件");
                return;
            }
            // Drops packets stored by an earlier Updata run so DataSend counts only the new file.
            UpdataByte.Clear();
            // Inputs stay locked while an upgrade is under way; only the error handlers below
            // unlock them.
            btnStart.Enabled = false;
            rdoCJ.Enabled = false;
            rdoPM.Enabled = false;
            btnBrowse.Enabled = false;
            txtFilePath.ReadOnly = true;
            pbarUpdate.Minimum = 0;
            pbarUpdate.Value = 0;
            // Step of 1 lets UpdateSend advance the bar one packet per PerformStep.
            pbarUpdate.Step = 1;
            try
            {
                ///升级文件路径
                string strPath = txtFilePath.Text;

                if (strPath != string.Empty)
                {
                    // Opening fails if the file is missing, locked or unreadable; that case skips
                    // the inner catch and lands in the outer catch-all.
                    using (System.IO.FileStream fileOpen = new System.IO.FileStream(strPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        using (System.IO.BinaryReader fileReader = new System.IO.BinaryReader(fileOpen))
                        {
                            // Any failure once the file is open lands in the catch below, which
                            // reports a mismatch but leaves the inputs locked. This includes a
                            // length above int.MaxValue rejected by Convert.ToInt32.
                            try
                            {
                                if (rdoCJ.Checked)
                                {
                                    bytCmd = 0x01;
                                }
                                else
                                {
                                    bytCmd = 0x02;
                                }
                                ///文件的长度
                                int iFileLeng =Convert.ToInt32( fileOpen.Length);
                                ///文件的长度转换成byte数组
                                byte[] bytFileLeng =BitConverter.GetBytes(iFileLeng);
                                ///byte数组头尾调换
                                Array.Reverse(bytFileLeng);
                                ///读取文件
                                bytFile = fileReader.ReadBytes(iFileLeng);
                                ///开始升级数组
                                byte[] bytBegin = new byte[6];
                                ///填入文件长度
                                Buffer.BlockCopy(bytFileLeng, 0, bytBegin, 0, 4);
                                ///填入文件校验值
                                bytBegin[4] = ByteBase.CheckXor(bytFile, iFileLeng);
                                ///填入升级命令
                                bytBegin[5] = bytCmd;
                                ///加入头尾校验生成发送数据
                                byte[] bytUpdate = ByteBase.SnedByte(11, strSim, bytBegin);
                                // bytFile is kept so that a later USend(2) can split it into
                                // packets without reading the file again.
                                if (sendData != null)
                                {
                                    sendData(bytUpdate);
                                }
                            }
                            catch
                            {
                                MessageBox.Show("文件不匹配");
                            }
                        }
                    }
                    // Resets the bar after the start frame; the packet count becomes its maximum
                    // only when streaming begins.
                    pbarUpdate.Value = 0;
                }
                else
                {
                    MessageBox.Show("请选择升级文件");
                    btnStart.Enabled = true;
                    rdoCJ.Enabled = true;
                    rdoPM.Enabled = true;
                    btnBrowse.Enabled = true;
                    txtFilePath.ReadOnly = false;
                }
            }
            catch (System.OverflowException)
            {

                btnStart.Enabled = true;
                rdoCJ.Enabled = true;
                rdoPM.Enabled = true;
                btnBrowse.Enabled = true;
                txtFilePath.ReadOnly = false;

            }
            catch
            {
                // 文件不存在、被占用或无权读取: 告知并让用户可以重选
                MessageBox.Show("无法读取升级文件");
                btnStart.Enabled = true;
                rdoCJ.Enabled = true;
                rdoPM.Enabled = true;
                btnBrowse.Enabled = true;
                txtFilePath.ReadOnly = false;
            }
        }
        /// <summary>
        /// 丢失发送
        /// </summary>
        /// <param name="i"></param>
        internal void DataSend(int i)
        {
            // An index equal to the stored count means every packet went out, so success is shown
            // and nothing is sent. Example: with 3 packets, DataSend(3) ends the run.
            if (i == UpdataByte.Count)
            {
                MessageBox.Show("升级成功");
                return;
            }
            byte[] bytSend;
            // An index that is not stored sends nothing, but the progress display below is still
            // updated.
            if (UpdataByte.TryGetValue(i, out bytSend))
            {
                if (sendData != null)
                {
                    sendData(bytSend);
                }
            }
            // Marshals onto the UI thread so callers on any thread can use this; the label reads
            // one-based, so index 0 of 3 shows 1/3.
            this.Invoke(new MethodInvoker(() =>
            {
                //设置进度条进度
                pbarUpdate.Value = i;
                label1.Text = (i + 1).ToString() + "/" + UpdataByte.Count.ToString();
                label1.Left = (this.Width - label1.Width) / 2;
            }));
        }
        /// <summary>
        /// Returns at once; the work runs on a pool thread, so the caller never waits for the 20 ms
        /// pauses during streaming.
        /// </summary>
        public void USend(int iMark)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateSend), iMark);
        }
        private void UpdateSend(object sender)
        {
            // Every exception, including one from Invoke after the form is gone, is swallowed, so
            // a failure only ends the current work.
            try
            {
                int iMark = (int)sender;
                switch (iMark)
                {
                    case 2:
                        // bytFile stays null until btnStart_Click has read a file, so code 2 does
                        // nothing before then.
                        if (bytFile != null)
                        {
                            ///默认分包长度
                            int iPackLength = 440;
                            ///文件总长度
                            int iFileTotalLength = bytFile.Length;
                            ///将总长度转为数据包的总数
                            int iTotalPack = iFileTotalLength / iPackLength;
                            // The count always rounds up by one. A 1000-byte file gives 1000/440 =
                            // 2, plus 1, so 3 packets: two of 440 bytes and a last of 1000 % 440 =
                            // 120. An 880-byte file also gives 3, and the last one carries 0
                            // bytes.
                            iTotalPack += 1;
                            // The maximum must be set before the loop so that PerformStep fills
                            // the bar exactly once per packet.
                            this.Invoke(new MethodInvoker(() =>
                            {
                                pbarUpdate.Maximum = iTotalPack;
                                label1.Text = "正在下发升级文件...";
                                label1.Left = (this.Width - label1.Width) / 2;
                            }));

                            ///开始分包发送升级文件
                            for (int i = 0; i < iTotalPack; i++)
                            {
                                if (bClose)
                                {
                                    return;
                                }
                                // Only the last packet uses the remainder length; all others copy
                                // a full 440 bytes from offset i * 440.
                                if (i == iTotalPack - 1)
                                {
                                    ///最后一包
                                    ///获取最后发送的数据
                                    int iValue = iFileTotalLength % iPackLength;
                                    byte[] bytUpgrade = new byte[iValue];
                                    ///拷贝最后发送的数据到数组
                                    Buffer.BlockCopy(bytFile, i * iPackLength, bytUpgrade, 0, iValue);
                                    ///生成设备识别数据
                                    byte[] bytSend = ByteBase.SnedByte(145, strSim, bytUpgrade);
                                    if (sendData != null)
                                    {
                                        sendData(bytSend);
                                    }
                                }
                                else
                                {
                                    ///分包发送数据
                                    byte[] bytUpgrade = new byte[iPackLength];
                                    ///拷贝发送的数据到数组
                                    Buffer.BlockCopy(bytFile, i * iPackLength, bytUpgrade, 0, iPackLength);
                                    ///生成设备识别数据
                                    byte[] bytSend = ByteBase.SnedByte(145, strSim, bytUpgrade);
                                    if (sendData != null)
                                    {
                                        sendData(bytSend);
                                    }
                                }
                                this.Invoke(new MethodInvoker(() =>
                                {
                                    //设置进度条进度
                                    pbarUpdate.PerformStep();

                                }));
                                // After each data packet a command-254 frame with no payload
                                // follows, and the 20 ms sleep spaces out consecutive packets.
                                byte[] bytYanShi = ByteBase.SnedByte(254, strSim);
                                if (sendData != null)
                                {
                                    sendData(bytYanShi);
                                }
                                Thread.Sleep(20);
                            }
                        }
                        break;
                    // Code 3 tells the user the upgrade failed and sends a command-12 frame with
                    // two zero bytes.
                    case 3:
                        ///升级失败
                        this.Invoke(new MethodInvoker(() =>
                        {
                            label1.Text = "升级失败,请重新下发升级文件";
                            label1.Left = (this.Width - label1.Width) / 2;
                        }));
                        ///重发
                        byte[] bytFileRepeatSend = ByteBase.SnedByte(12, strSim, new byte[2]);
                        if (sendData != null)
                        {
                            sendData(bytFileRepeatSend);
                        }
                        break;
                    // Codes 4, 5 and 6 only update the status label; no frame is sent and the
                    // inputs stay locked.
                    case 4:
                        ///终端接收完成
                        this.Invoke(new MethodInvoker(() =>
                        {
                            label1.Text = "终端接收完毕,正在校验文件...";
                            label1.Left = (this.Width - label1.Width) / 2;
                        }));
                        break;
                    case 5:
                        ///终端校验文件错误
                        this.Invoke(new MethodInvoker(() =>
                        {
                            label1.Text = "终端校验文件错误,请确保升级文件正确再重新下发升级文件";
                            label1.Left = (this.Width - label1.Width) / 2;
                        }));
                        break;
                    case 6:
                        ///终端校验文件完成
                        this.Invoke(new MethodInvoker(() =>
                        {
                            label1.Text = "终端校验文件正确,升级完毕";
                            label1.Left = (this.Width - label1.Width) / 2;
                        }));
                        break;
                    // Any other code is ignored.
                    default:
                        break;
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// 升级
        /// </summary>
        /// <param name="sender"></param>
        private void Updata(object sender)
        {
            // Takes an object so it can be queued as a WaitCallback; it reads the path through
            // Invoke, which blocks until the UI thread returns the text.
            try
            {
                string strPath = string.Empty;
                this.Invoke(new EventHandler((e, i) =>
                {
                    ///升级文件路径
                    strPath = txtFilePath.Text;
                }));
                // The path is read before this check because Invoke runs synchronously, so strPath
                // already holds the text box value.
                if (strPath != string.Empty)
                {
                    using (System.IO.FileStream fileOpen = new System.IO.FileStream(strPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        using (System.IO.BinaryReader fileReader = new System.IO.BinaryReader(fileOpen))
                        {
                            ///默认分包长度
                            int iPackLength = 440;
                            ///文件总长度
                            long iFileTotalLength = fileOpen.Length;
                            ///将总长度转为数据包的总数
                            int iTotalPack = Convert.ToInt32(iFileTotalLength / iPackLength);
                            // Same rounding as UpdateSend: length / 440 plus one, with the
                            // remainder in the last packet.
                            iTotalPack += 1;
                            this.Invoke(new MethodInvoker(() =>
                            {
                                pbarUpdate.Maximum = iTotalPack;
                            }));
                            ///开始分包发送升级文件
                            for (int i = 0; i < iTotalPack; i++)
                            {
                                if (i == iTotalPack - 1)
                                {
                                    ///最后一包
                                    ///获取最后发送的数据
                                    int iValue = Convert.ToInt32(iFileTotalLength % iPackLength);
                                    byte[] bytUpgrade = new byte[iValue];
                                    // The reader advances with each read, so packet i holds bytes
                                    // starting at i * 440 in file order.
                                    fileReader.Read(bytUpgrade, 0, iValue);
                                    ///发送数据
                                    StorePacket(strSim, iFileTotalLength, iValue, iTotalPack, i, bytUpgrade);
                                }
                                else
                                {
                                    byte[] bytUpgrade = new byte[iPackLength];
                                    fileReader.Read(bytUpgrade, 0, iPackLength);
                                    ///发送数据
                                    StorePacket(strSim, iFileTotalLength, iPackLength, iTotalPack, i, bytUpgrade);
                                }
                                this.Invoke(new MethodInvoker(() =>
                                {
                                    //设置进度条进度
                                    pbarUpdate.PerformStep();
                                }));
                            }
                        }
                    }
                    // The bar is cleared so that DataSend can show progress by packet index from
                    // zero.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        pbarUpdate.Value = 0;
                    }));
                    // Sends packet 0. Each later DataSend(i) sends packet i, until i reaches the
                    // stored count.
                    DataSend(0);
                }
                else
                {
                    // With no path, Start is disabled and the inputs are not unlocked.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        MessageBox.Show("请选择升级文件");
                        btnStart.Enabled = false;
                    }));
                }
            }
            catch (System.OverflowException)
            {
                // OverflowException here comes from Convert.ToInt32 on the length or packet count;
                // Start is disabled.
                this.Invoke(new MethodInvoker(() =>
                {
                    btnStart.Enabled = false;
                }));
            }
            catch
            {
            }
        }
        /// <summary>
        /// 生成第 iPack 包升级数据的 144 命令帧，存入 UpdataByte
        /// </summary>
        private void StorePacket(string strSim, long iByteLength, int iLeng, int iTotalPack, int iPack, byte[] bytData)
        {
            ///升级文件大小
            byte[] bytByteLength = BitConverter.GetBytes(iByteLength);
            ///发送次数统计（总分包数）
            byte[] bytPack = BitConverter.GetBytes(iTotalPack);
            ///发送了几次
            byte[] bytTimes = BitConverter.GetBytes(iPack);
            ///发送数据大小
            byte[] bytDataLength = BitConverter.GetBytes(iLeng);
            ///生成一个数组
            byte[] bytMsg = new byte[9 + iLeng];
            // Payload layout: bytes 0–2 hold file length, 3–4 total packets, 5–6 packet index, 7–8
            // data length, then data. Each field is the leading bytes of BitConverter output and,
            // unlike the start frame, is not reversed. Example: a 440-byte packet gives 9 + 440 =
            // 449 bytes.
            Buffer.BlockCopy(bytByteLength, 0, bytMsg, 0, 3);
            Buffer.BlockCopy(bytPack, 0, bytMsg, 3, 2);
            Buffer.BlockCopy(bytTimes, 0, bytMsg, 5, 2);
            Buffer.BlockCopy(bytDataLength, 0, bytMsg, 7, 2);
            Buffer.BlockCopy(bytData, 0, bytMsg, 9, iLeng);
            ///生成设备识别数据
            byte[] bytSend = ByteBase.SnedByte(144, strSim, bytMsg);
            // A repeated index keeps the first frame stored for it; the new one is dropped.
            if (!UpdataByte.ContainsKey(iPack))
            {
                UpdataByte.Add(iPack, bytSend);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, EventArgs e)
        {
            // Closing does not set bClose, so a pool thread already streaming keeps running until
            // its loop ends or Invoke fails.
            this.Close();
        }
        /// <summary>
        /// Sends a query frame for the checked target: command 105 with two zero bytes for the
        /// host, or command 44 with 0x02, 0x00, 0x00 for the screen.
        /// </summary>
        private void btnCha_Click(object sender, EventArgs e)
        {
            if (rdoCJ.Checked)
            {
                ///升级命令
                byte[] bytUpdat = ByteBase.SnedByte(105, strSim, new byte[2]);
                if (sendData != null)
                {
                    sendData(bytUpdat);
                }
            }
            else
            {
                byte[] bytSend = ByteBase.SnedByte(44, strSim, new byte[3] { 0x02, 0x00, 0x00 });
                if (sendData != null)
                {
                    sendData(bytSend);
                }
            }
        }
        /// <summary>
        /// Marshals onto the UI thread, so callers on other threads can use it to show a version
        /// string.
        /// </summary>
        public void ShowLabel(string strVersion)
        {
            this.Invoke(new MethodInvoker(() =>
                {
              
                    label1.Text = strVersion;
                    // AutoSize updates the label's width when its text is set, so this centres the
                    // label on the form's width.
                    label1.Left = (this.Width - label1.Width) / 2;
                }));
        }
    }
}
