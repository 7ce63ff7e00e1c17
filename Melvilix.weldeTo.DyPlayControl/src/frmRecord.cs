/*
 * A talk-back dialog for one terminal that records local audio and streams it out in frames. The
 * receive thread calls Sound, which ignores other SIMs and starts or stops a Recording together
 * with a 100 ms timer. Each tick drains the recording buffer and sends it as command 0x05 through
 * sendData, in chunks of at most iSoundPack bytes. StartSound, StopSound and the timer callback
 * all hold lockRec, and a null recording means idle. Closing the form stops recording, sends what
 * is left and always sends command 0x31.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using weldeTo.weldeTo.MySocket;

namespace Melvilix.weldeTo.DyPlayControl
{
    /// <summary>
    /// 语音对讲
    /// </summary>
    /// <remarks>
    /// DyPlay 发出对讲请求（0x30）后打开本窗口；终端应答 0x53（0x30）时 Sound(sim, true) 开始录音，
    /// 录到的声音通过 sendData 发给终端；应答 0x53（0x31）时 Sound(sim, false) 停止。关闭窗口即结束对讲（0x31）。
    /// </remarks>
    internal class frmRecord : Form
    {
        internal delegate void SendData(byte[] byteSend);
        /// <summary>
        /// 为空时不发送
        /// </summary>
        internal SendData sendData;

        /// <summary>
        /// 每个音频帧最多带的字节数（一个录音通知块，1024字节，8000Hz 16位单声道约64毫秒）
        /// </summary>
        private const int iSoundPack = 1024;

        private string strSim;
        /// <summary>
        /// volatile because the receive thread writes it and the UI thread reads it.
        /// </summary>
        private volatile string strState = "正在等待终端应答...";
        private Recording recording;
        private System.Threading.Timer sendTimer;
        private readonly object lockRec = new object();
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.Button btnEnd;

        internal frmRecord(string _strSim)
        {
            InitializeComponent();
            this.Text = "语音对讲";
            strSim = _strSim;
        }

        private void InitializeComponent()
        {
            this.lblState = new System.Windows.Forms.Label();
            this.btnEnd = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblState
            // 
            this.lblState.AutoSize = true;
            this.lblState.Location = new System.Drawing.Point(12, 18);
            this.lblState.Name = "lblState";
            // 
            // btnEnd
            // 
            this.btnEnd.Location = new System.Drawing.Point(177, 50);
            this.btnEnd.Name = "btnEnd";
            this.btnEnd.Size = new System.Drawing.Size(75, 23);
            this.btnEnd.Text = "结束对讲";
            this.btnEnd.Click += new System.EventHandler(this.btnEnd_Click);
            // 
            // frmRecord
            // 
            this.ClientSize = new System.Drawing.Size(264, 85);
            this.Controls.Add(this.lblState);
            this.Controls.Add(this.btnEnd);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRecord";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.frmRecord_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmRecord_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 终端应答对讲开始（true）或结束（false），由接收线程调用
        /// </summary>
        /// <param name="sim">应答的终端</param>
        /// <param name="bStart">是否开始</param>
        internal void Sound(string sim, bool bStart)
        {
            // Replies for other terminals reach every open instance and are ignored here.
            if (sim != strSim)
            {
                return;
            }
            try
            {
                if (bStart)
                {
                    StartSound();
                    ShowState("正在对讲...");
                }
                else
                {
                    StopSound();
                    ShowState("对讲已结束");
                }
            }
            catch
            {
                // Any exception from starting or stopping only changes the status text; if
                // StartRec threw, recording is still null and a later start can try again.
                ShowState("无法录音");
            }
        }

        /// <summary>
        /// 显示对讲状态；窗口尚未显示时留到 Load 再显示
        /// </summary>
        private void ShowState(string _strState)
        {
            strState = _strState;
            // BeginInvoke would throw before the window exists, so until then the text is only
            // stored and frmRecord_Load shows it.
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // The field is read when the delegate runs, so the label shows the latest
                    // state even if several updates were queued.
                    lblState.Text = strState;
                }));
            }
        }

        private void frmRecord_Load(object sender, EventArgs e)
        {
            lblState.Text = strState;
        }

        /// <summary>
        /// 开始录音，每100毫秒发送录到的声音
        /// </summary>
        private void StartSound()
        {
            lock (lockRec)
            {
                // A repeated start reply is ignored, so only one recording and one timer ever
                // exist.
                if (recording != null)
                {
                    return;
                }
                Recording rec = new Recording();
                rec.StartRec();
                // The field is set only after StartRec succeeds, so a failed start leaves the form
                // idle.
                recording = rec;
                // The first tick comes 100 ms after start, and later ticks every 100 ms after
                // that.
                sendTimer = new System.Threading.Timer(new TimerCallback(SendSound), null, 100, 100);
            }
        }

        /// <summary>
        /// 停止录音，发出剩余的声音
        /// </summary>
        private void StopSound()
        {
            lock (lockRec)
            {
                if (recording == null)
                {
                    return;
                }
                // The timer is disposed first. A callback already waiting on lockRec then finds
                // recording null and sends nothing.
                sendTimer.Dispose();
                sendTimer = null;
                recording.StopRec();
                // Audio captured since the last tick is sent before the recording is dropped.
                SendBuffer();
                recording = null;
            }
        }

        private void SendSound(object state)
        {
            lock (lockRec)
            {
                // Callers of SendBuffer hold lockRec and have checked that recording is not null.
                if (recording != null)
                {
                    SendBuffer();
                }
            }
        }

        /// <summary>
        /// 取走录音缓存，按 iSoundPack 分帧发给终端。
        /// 发给终端的音频帧沿用终端上传音频的命令 0x05：数据区即音频数据（[16..长度-3]）。
        /// </summary>
        private void SendBuffer()
        {
            byte[] bytSound = recording.BytBuffer;
            // Taking the buffer and nulling it hands each captured block over once, so no audio is
            // sent twice.
            recording.BytBuffer = null;
            if (bytSound == null)
            {
                return;
            }
            // A 2500-byte buffer goes out as three frames of 1024, 1024 and 452 bytes.
            for (int i = 0; i < bytSound.Length; i += iSoundPack)
            {
                int iLength = Math.Min(iSoundPack, bytSound.Length - i);
                byte[] bytPack = new byte[iLength];
                System.Buffer.BlockCopy(bytSound, i, bytPack, 0, iLength);
                byte[] bytSend = ByteBase.SnedByte(0x05, strSim, bytPack);
                if (sendData != null)
                {
                    sendData(bytSend);
                }
            }
        }

        private void btnEnd_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 关闭窗口：停止录音并通知终端结束对讲
        /// </summary>
        private void frmRecord_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Errors from stopping are swallowed, so the end-talk command below is always
                // built and sent.
                StopSound();
            }
            catch
            {
            }
            byte[] bytSend = ByteBase.SnedByte(0x31, strSim, new byte[] { 0x00, 0x00, 0x00, 0x00 });
            if (sendData != null)
            {
                sendData(bytSend);
            }
        }
    }
}
