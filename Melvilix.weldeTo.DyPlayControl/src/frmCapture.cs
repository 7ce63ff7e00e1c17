/*
 * A capture window tied to one SIM string sends snapshot commands for up to four camera channels
 * through the caller-supplied sendData delegate and shows returned pictures in four panes.
 * btnOK_Click either sends one 0x80 packet per checked channel or a single 0x10 timed-return
 * packet. A timed send sets bTime, and when bTime is set, frmCapture_FormClosed sends a 0x15
 * packet with payload {0, 0}. The AddPicture overloads take images for this SIM from any thread
 * and marshal pane updates onto the UI thread with Invoke.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;

using MySocket = weldeTo.weldeTo.MySocket;

namespace Melvilix.weldeTo.DyPlayControl
{
    internal partial class frmCapture : System.Windows.Forms.Form
    {
        /// <summary>
        /// Receives each fully built packet; the form never transmits bytes itself.
        /// </summary>
        internal delegate void SendData(byte[] byteSend);

        /// <summary>
        /// The interval box stays disabled until the timed checkbox is ticked, which
        /// chkTime_CheckedChanged handles; strSim is stamped into every packet and filters incoming
        /// pictures.
        /// </summary>
        internal frmCapture(string strSim): base()
        {
            InitializeComponent();
            cboTime.Enabled = false;
            bTime = false;
            this.Text = "抓拍图片";
            _strSim = strSim;
        }

        /// <summary>
        /// If no handler is assigned, packets are built and then discarded.
        /// </summary>
        internal SendData sendData = null;
        private string _strSim = null;
        /// <summary>
        /// Set only by a successful timed send, and read on close to decide whether the 0x15 packet
        /// goes out.
        /// </summary>
        private bool bTime;

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if (!(chk1.Checked || chk2.Checked || chk3.Checked || chk4.Checked))
            {
                System.Windows.Forms.MessageBox.Show("请选择要抓拍的摄像头");
                return;
            }
            if (chkTime.Checked)
            {
                if (cboTime.Text == "")
                {
                    System.Windows.Forms.MessageBox.Show("请选择间隔时间");
                    return;
                }
                // The mask has eight binary digits: four zeros, then chk4 down to chk1, so chk1 is
                // the lowest bit. For example, with chk1 and chk3 ticked the mask is "00000101",
                // which gives 5.
                string strCameraMask = "0000";
                if (chk4.Checked)
                    strCameraMask = strCameraMask + "1";
                else
                    strCameraMask = strCameraMask + "0";
                if (chk3.Checked)
                    strCameraMask = strCameraMask + "1";
                else
                    strCameraMask = strCameraMask + "0";
                if (chk2.Checked)
                    strCameraMask = strCameraMask + "1";
                else
                    strCameraMask = strCameraMask + "0";
                if (chk1.Checked)
                    strCameraMask = strCameraMask + "1";
                else
                    strCameraMask = strCameraMask + "0";
                // The payload is {mask, seconds}, and each value keeps only BitConverter's first
                // byte. On little-endian machines that is the low byte, so the listed intervals of
                // 5 to 100 survive unchanged.
                byte[] bytSend = MySocket.ByteBase.SnedByte(0x10, _strSim, new byte[] { System.BitConverter.GetBytes(Convert.ToInt32(strCameraMask, 2))[0], System.BitConverter.GetBytes(Convert.ToInt32(cboTime.Text))[0] });
                if (sendData != null)
                    sendData(bytSend);
                bTime = true;
                System.Windows.Forms.MessageBox.Show("命令已发送");
                return;
            }
            // In one-shot mode each ticked channel gets its own 0x80 packet whose payload is the
            // channel index 0 to 3.
            if (chk1.Checked)
            {
                byte[] bytSend = MySocket.ByteBase.SnedByte(0x80, _strSim, new byte[] { 0 });
                if (sendData != null)
                    sendData(bytSend);
            }
            if (chk2.Checked)
            {
                byte[] bytSend = MySocket.ByteBase.SnedByte(0x80, _strSim, new byte[] { 1 });
                if (sendData != null)
                {
                    // The 100 ms pauses run on the UI thread before channels 2 to 4, even when no
                    // earlier channel was sent, so the window can block for up to 300 ms.
                    System.Threading.Thread.Sleep(100);
                    sendData(bytSend);
                }
            }
            if (chk3.Checked)
            {
                byte[] bytSend = MySocket.ByteBase.SnedByte(0x80, _strSim, new byte[] { 2 });
                if (sendData != null)
                {
                    System.Threading.Thread.Sleep(100);
                    sendData(bytSend);
                }
            }
            if (chk4.Checked)
            {
                byte[] bytSend = MySocket.ByteBase.SnedByte(0x80, _strSim, new byte[] { 3 });
                if (sendData != null)
                {
                    System.Threading.Thread.Sleep(100);
                    sendData(bytSend);
                }
            }
            System.Windows.Forms.MessageBox.Show("命令已发送");
        }

        /// <summary>
        /// Pictures for another SIM are ignored, and any exception, such as data that cannot be
        /// decoded, is swallowed.
        /// </summary>
        public void AddPicture(string strSim, byte[] bytData, string strNo)
        {
            try
            {
                if (_strSim == strSim)
                {
                    using (System.IO.MemoryStream ms = new MemoryStream(bytData))
                    using (System.Drawing.Image imgStream = System.Drawing.Image.FromStream(ms))
                    {
                        // GDI+ may read an image's stream as long as the image lives, so the panes
                        // show a copy that needs no stream.
                        System.Drawing.Image imgPicture = new System.Drawing.Bitmap(imgStream);
                        // Invoke blocks until the UI thread has run the delegate, so imgPicture is
                        // placed or disposed before this call returns.
                        this.Invoke(new EventHandler(delegate
                        {
                            System.Drawing.Image imgOld = imgPicture;//换下的图片 (或没有窗格可放的新图片) 释放
                            // Codes "00" to "03" map to pic1 to pic4. Any other code leaves imgOld
                            // pointing at the new image, so the new image is disposed.
                            switch (strNo)
                            {
                                case "00":
                                    imgOld = pic1.Image;
                                    pic1.Image = imgPicture;
                                    break;
                                case "01":
                                    imgOld = pic2.Image;
                                    pic2.Image = imgPicture;
                                    break;
                                case "02":
                                    imgOld = pic3.Image;
                                    pic3.Image = imgPicture;
                                    break;
                                case "03":
                                    imgOld = pic4.Image;
                                    pic4.Image = imgPicture;
                                    break;
                            }
                            // Disposal happens only after the pane holds its replacement, so a
                            // pane never shows a disposed image.
                            if (imgOld != null)
                                imgOld.Dispose();
                        }));
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The caller's image is shown as is; the pane's previous image is not disposed, and an
        /// unknown code changes nothing.
        /// </summary>
        public void AddPicture(string strSim, System.Drawing.Image imgPicture, string strNo)
        {
            try
            {
                if (_strSim == strSim)
                {
                    this.Invoke(new EventHandler(delegate
                    {
                        switch (strNo)
                        {
                            case "00":
                                pic1.Image = imgPicture;
                                break;
                            case "01":
                                pic2.Image = imgPicture;
                                break;
                            case "02":
                                pic3.Image = imgPicture;
                                break;
                            case "03":
                                pic4.Image = imgPicture;
                                break;
                        }
                    }));
                }
            }
            catch
            { }
        }
        /// <summary>
        /// A left double-click toggles Fill docking inside panel4. BringToFront lets the filled
        /// pane cover the other three.
        /// </summary>
        private void pic_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.PictureBox pic = (System.Windows.Forms.PictureBox)sender;
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (pic.Dock == System.Windows.Forms.DockStyle.Fill)
                {
                    pic.Dock = System.Windows.Forms.DockStyle.None;
                }
                else
                {
                    pic.Dock = System.Windows.Forms.DockStyle.Fill;
                    pic.BringToFront();
                }
            }
        }

        private void chkTime_CheckedChanged(object sender, System.EventArgs e)
        {
            if (chkTime.Checked)
                cboTime.Enabled = true;
            else
                cboTime.Enabled = false;
        }

        private void frmCapture_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // This runs only if a timed command was sent during this window's life.
            if (bTime)
            {
                byte[] bytSend = MySocket.ByteBase.SnedByte(0x15, _strSim, new byte[] { 0, 0 });
                if (sendData != null)
                    sendData(bytSend);
            }
        }
    }
}
