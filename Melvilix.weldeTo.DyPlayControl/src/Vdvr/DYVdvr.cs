/*
 * A user control that shows one video pane: a title strip above a black panel whose window handle
 * is given to DyVdvrAPI as the drawing target. Frames arrive through addQueue, usually from
 * another thread, and wait in a locked queue. A background thread started by DYVdvrInit takes at
 * most one frame per tick, strips its header and trailer, passes the payload to DyVdvrAPI.play,
 * and redraws. The bPlay flag gates both sides: frames are dropped while it is false, and clearing
 * it ends the thread, which StopPlay then joins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Melvilix.weldeTo.DyPlayControl.Vdvr
{
    /// <summary>
    /// 一个视频播放窗口：标题栏显示车牌号和通道名称，下方为视频区域。
    /// DYVdvrInit 后按帧率 iFrame 把 addQueue 收到的视频帧（命令 0x73）交给 DyVdvr.dll 播放（play/DrawPic）。
    /// </summary>
    public class DYVdvr : UserControl
    {
        /// <summary>
        /// 窗口序号（0~3）
        /// </summary>
        public int iPanelNo;
        /// <summary>
        /// 车牌号
        /// </summary>
        public string strLP = string.Empty;
        /// <summary>
        /// SIM卡号或终端号
        /// </summary>
        public string strSim = string.Empty;
        /// <summary>
        /// 通道名称
        /// </summary>
        public string strCameraName = string.Empty;
        /// <summary>
        /// 逻辑通道
        /// </summary>
        public int iCameraNo;
        /// <summary>
        /// 帧率（终端上线 0x01 第16字节），未上报时按每秒25帧
        /// </summary>
        public int iFrame = 25;

        /// <summary>
        /// 点击窗口（选中当前播放窗口）
        /// </summary>
        public event MouseEventHandler PlaySelect;

        private Label lblTitle;
        private Panel pnlVideo;
        /// <summary>
        /// Shared by the caller of addQueue and the play thread; every access locks on the queue
        /// object itself.
        /// </summary>
        private Queue<byte[]> videoQueue;
        private Thread playThread;
        /// <summary>
        /// volatile so the play thread sees StopPlay's write without taking a lock.
        /// </summary>
        private volatile Boolean bPlay;

        public DYVdvr()
        {
            videoQueue = new Queue<byte[]>();

            lblTitle = new Label();
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 18;
            lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            lblTitle.BackColor = Color.DimGray;
            lblTitle.ForeColor = Color.White;
            // The title, the video panel and the control itself all raise PlaySelect, so a click
            // anywhere in the pane selects it, with this control as sender.
            lblTitle.MouseDown += new MouseEventHandler(Pane_MouseDown);

            pnlVideo = new Panel();
            pnlVideo.Dock = DockStyle.Fill;
            pnlVideo.BackColor = Color.Black;
            pnlVideo.MouseDown += new MouseEventHandler(Pane_MouseDown);

            this.Padding = new Padding(2);
            this.BackColor = Color.Gray;
            // The panel is added before the title, so the title docks to the top first and the
            // Fill panel takes only the area that remains.
            this.Controls.Add(pnlVideo);
            this.Controls.Add(lblTitle);
            this.MouseDown += new MouseEventHandler(Pane_MouseDown);
        }

        /// <summary>
        /// 播放器编号（DyVdvr.dll 的摄像头编号 1~16）
        /// </summary>
        private int iNo
        {
            // Panel 0 maps to player 1 and panel 3 to player 4; every DyVdvrAPI call in this class
            // uses this number.
            get { return iPanelNo + 1; }
        }

        /// <summary>
        /// 右键菜单同样作用于标题栏和视频区域
        /// </summary>
        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            // The menu is copied to both children each time it changes, so right-clicking the
            // title or the video area shows the same menu.
            lblTitle.ContextMenuStrip = this.ContextMenuStrip;
            pnlVideo.ContextMenuStrip = this.ContextMenuStrip;
            base.OnContextMenuStripChanged(e);
        }

        private void Pane_MouseDown(object sender, MouseEventArgs e)
        {
            if (PlaySelect != null)
            {
                PlaySelect(this, e);
            }
        }

        /// <summary>
        /// 选中：边框高亮
        /// </summary>
        public void GetPlayFocus()
        {
            this.BackColor = Color.Red;
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        public void LostPlayFocus()
        {
            this.BackColor = Color.Gray;
        }

        /// <summary>
        /// 标题栏显示车牌号和通道名称
        /// </summary>
        public void ShowTitle()
        {
            lblTitle.Text = strLP + " " + strCameraName;
        }

        /// <summary>
        /// 初始化播放器，开始播放队列中的视频
        /// </summary>
        public void DYVdvrInit()
        {
            // Stopping first means a second Init never leaves two play threads drawing to the same
            // player.
            StopPlay();
            lock (videoQueue)
            {
                // Clearing drops frames left over from the previous session, so playback starts
                // from fresh data.
                videoQueue.Clear();
            }
            // Reading pnlVideo.Handle creates the panel's window if it does not exist yet, so the
            // player always gets a real window.
            DyVdvrAPI.playinit(iNo, pnlVideo.Handle, true, true);
            // The flag must be set before Start; otherwise the new thread would see false and exit
            // at once.
            bPlay = true;
            playThread = new Thread(new ThreadStart(PlayQueue));
            // A background thread does not keep the process alive if the control is never
            // uninitialised.
            playThread.IsBackground = true;
            playThread.Start();
        }

        /// <summary>
        /// 停止播放，释放播放器并清空窗口
        /// </summary>
        public void DYVdvrUnInit()
        {
            StopPlay();
            lock (videoQueue)
            {
                videoQueue.Clear();
            }
            DyVdvrAPI.uninit(iNo);
            strLP = string.Empty;
            strSim = string.Empty;
            strCameraName = string.Empty;
            lblTitle.Text = string.Empty;
            pnlVideo.Invalidate();
        }

        /// <summary>
        /// 加入一帧视频（命令 0x73，[16]为通道），播放中才保留
        /// </summary>
        /// <param name="bytData">整帧数据</param>
        public void addQueue(byte[] bytData)
        {
            lock (videoQueue)
            {
                // The flag is checked inside the lock, so a frame that arrives after StopPlay has
                // cleared the queue is not kept.
                if (bPlay)
                {
                    videoQueue.Enqueue(bytData);
                }
            }
        }

        private void StopPlay()
        {
            bPlay = false;
            if (playThread != null)
            {
                // Join returns once the loop sees bPlay false, which takes at most one sleep plus
                // one play/draw call.
                playThread.Join();
                playThread = null;
            }
        }

        /// <summary>
        /// 播放线程：每 1000/iFrame 毫秒交出一帧并绘制
        /// </summary>
        private void PlayQueue()
        {
            while (bPlay)
            {
                byte[] bytFrame = null;
                lock (videoQueue)
                {
                    if (videoQueue.Count > 0)
                    {
                        bytFrame = videoQueue.Dequeue();
                    }
                }
                try
                {
                    // Frames of 19 bytes or fewer are skipped, but DrawPic below still runs for
                    // that tick.
                    if (bytFrame != null && bytFrame.Length > 19)
                    {
                        // [16]通道，[17..长度-3]视频数据，最后两字节为校验和帧尾；媒体类型 0 为视频（音频 0x05 为 1）
                        int iLength = bytFrame.Length - 19;
                        byte[] bytVideo = new byte[iLength];
                        System.Buffer.BlockCopy(bytFrame, 17, bytVideo, 0, iLength);
                        DyVdvrAPI.play(iNo, 0, 0, bytVideo, iLength, false, iFrame);
                    }
                    // The picture is redrawn on every tick, even when no new frame was queued.
                    DyVdvrAPI.DrawPic(iNo);
                }
                catch
                {
                }
                // At 25 fps the thread sleeps 40 ms; Math.Max keeps an iFrame of 0 or less from
                // dividing by zero, giving 1000 ms.
                Thread.Sleep(1000 / Math.Max(iFrame, 1));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The play thread is joined before the base disposes the panel whose handle the
                // player was given.
                StopPlay();
            }
            base.Dispose(disposing);
        }
    }
}
