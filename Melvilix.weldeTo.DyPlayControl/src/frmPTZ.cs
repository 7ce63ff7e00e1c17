/*
 * Builds seven-byte control frames from the buttons on a Windows form and passes each one, after
 * ByteBase.SnedByte wraps it with 0x23 and the string given to the constructor, to the sendData
 * delegate. A group of four radio buttons sets the channel. Every sending handler checks the
 * channel first and writes it into byte 1. The direction, focus, iris and zoom buttons send their
 * command on MouseDown and an all-zero command on MouseUp. Stop, preset, cruise and scan send one
 * frame per click, and preset, cruise and scan go through PTZPreset. Hover handlers only swap
 * images, and closing raises CloseLineDispatch.
 */
using System;  
using System.Drawing;  
using System.ComponentModel;  
using System.Windows.Forms;  
using weldeTo.weldeTo.MySocket;  
  
namespace Melvilix.weldeTo.DyPlayControl  
{  
    /// <summary>  
    /// Summary description for frmPtz.  
    /// </summary>  
    public class frmPTZ : System.Windows.Forms.Form  
    {  
        /// <summary>
        /// Every frame this form builds goes out through this delegate. If it is null, frames are
        /// built and then dropped without error, so the caller must assign it before the user
        /// presses anything.
        /// </summary>
        public delegate void SendData(byte[] byteSend);  
        /// <summary>
        /// Called on the UI thread once per frame, so a single press and release of a direction
        /// button results in two calls.
        /// </summary>
        public SendData sendData;  
  
        /// <summary>
        /// Raised from FormClosed with a null sender and null arguments, so handlers must not read
        /// either.
        /// </summary>
        public event EventHandler CloseLineDispatch;  
  
        /// <summary>
        /// Passed unchanged to ByteBase.SnedByte with every frame; set once in the constructor.
        /// </summary>
        private string _strSim;  
        /// <summary>
        /// Selected channel. 0 means none is chosen, and every sending handler then refuses to act;
        /// 1 to 4 is written as byte 1 of the frame.
        /// </summary>
        private byte bytChannel;  
        private System.Windows.Forms.GroupBox groupBox1;  
        private System.Windows.Forms.GroupBox groupBox2;  
        private System.Windows.Forms.GroupBox groupBox3;  
        /// <summary>
        /// rdo1 to rdo4 share one CheckedChanged handler, rdo_CheckedChanged, which turns each Name
        /// into a channel from 1 to 4.
        /// </summary>
        private System.Windows.Forms.RadioButton rdo4;  
        private System.Windows.Forms.RadioButton rdo3;  
        private System.Windows.Forms.RadioButton rdo2;  
        private System.Windows.Forms.RadioButton rdo1;  
        private System.Windows.Forms.Label label6;  
        private System.Windows.Forms.Button btnFocalL;  
        private System.Windows.Forms.Button btnApertureB;  
        private System.Windows.Forms.Label label8;  
        private System.Windows.Forms.Button btnApertureS;  
        private System.Windows.Forms.Button btnFocalS;  
        private System.Windows.Forms.Label label9;  
        private System.Windows.Forms.Button btnZoomL;  
        private System.Windows.Forms.Button btnZoomS;  
        private System.Windows.Forms.Button btnLeft;  
        private System.Windows.Forms.Button btnDown;  
        private System.Windows.Forms.Button btnUp;  
        private System.Windows.Forms.Button btnRight;  
  
        /// <summary>  
        /// Required designer variable.  
        /// </summary>  
        private System.ComponentModel.IContainer components = null;  
        /// <summary>
        /// Unlike the other movement buttons, this one handles Click rather than MouseDown and
        /// MouseUp. It sends one zero-command frame per click and has hover images only.
        /// </summary>
        private System.Windows.Forms.Button btnStop;  
        /// <summary>
        /// Read only in btnPTZ_MouseDown, and only for the four direction buttons. The designer
        /// sets Maximum to 8, so Value picks one of the nine speed steps.
        /// </summary>
        private System.Windows.Forms.TrackBar trbSpeed;  
        /// <summary>
        /// Only its SelectedIndex is read, never its text. The three preset handlers add one to the
        /// index to get the id they send.
        /// </summary>
        private System.Windows.Forms.ComboBox cboPreset;  
        private System.Windows.Forms.Label label1;  
        private System.Windows.Forms.Button btnPresetCall;  
        private System.Windows.Forms.Button btnPresetSave;  
        private System.Windows.Forms.Button btnCruiseStop;  
        private System.Windows.Forms.Button btnCruiseStart;  
        private System.Windows.Forms.Label label2;  
        private System.Windows.Forms.Button btnPresetClear;  
  
        /// <summary>
        /// Its Click is wired to btnCruiseStop_Click, so it sends the same command 0x07 with id
        /// 0x60 as the cruise stop button.
        /// </summary>
        private System.Windows.Forms.Button btnScanningStop;  
        private System.Windows.Forms.Button btnScanningStart;  
        private System.Windows.Forms.Label label3;  
  
        /// <summary>
        /// strSim is stored as given, with no check. sendData and CloseLineDispatch are not set
        /// here, so the creator assigns them after construction and before showing the form.
        /// </summary>
        public frmPTZ(String strSim)  
        {  
            //  
            // Required for Windows Form Designer support  
            //  
            InitializeComponent();  
            // No radio button starts checked, so the user has to pick a channel before any command
            // is sent.
            bytChannel = 0;  
  
            // Set after InitializeComponent so it replaces the designer's title.
            this.Text = "云台控制";  
            // Never changed after this, so every frame from this form carries the same string into
            // ByteBase.SnedByte.
            _strSim = strSim;  
            // Fills preset numbers 1 to 32, so an item's index plus one is the preset id sent.
            for (int i = 1; i < 33; i++)  
            {  
                // The item text is only shown to the user. The frame gets its id from the position
                // in the list, so changing this text would not change what is sent.
                cboPreset.Items.Add(i.ToString());  
            }  
            // Must follow the loop, because selecting index 0 in an empty list throws. With
            // DropDownList the user cannot type, so SelectedIndex stays between 0 and 31.
            cboPreset.SelectedIndex = 0;  
            cboPreset.DropDownStyle = ComboBoxStyle.DropDownList;  
        }  
  
        private void frmPTZ_Load(object sender, EventArgs e)  
        {  
        }  
  
        /// <summary>
        /// Checked is not read, so the radio button that loses its check also runs this switch and
        /// writes its own number. The value kept is the one from whichever event runs last. An
        /// unmatched Name leaves bytChannel as it was.
        /// </summary>
        private void rdo_CheckedChanged(object sender, EventArgs e)  
        {  
            // The cast assumes only RadioButtons are wired to this handler. Any other sender type
            // throws InvalidCastException.
            RadioButton rdo = (RadioButton)sender;  
            // The channel comes from the control's Name, so renaming a radio button in the
            // designer stops it setting the channel.
            switch (rdo.Name)  
            {  
                case "rdo1":  
                    bytChannel = 1;  
                    break;  
                case "rdo2":  
                    bytChannel = 2;  
                    break;  
                case "rdo3":  
                    bytChannel = 3;  
                    break;  
                case "rdo4":  
                    bytChannel = 4;  
                    break;  
            }  
        }  
  
        /// <summary>
        /// Changes only BackgroundImage and sends nothing, so hovering never reaches the device.
        /// Names not listed fall to default and keep their current image.
        /// </summary>
        private void btnPTZ_MouseEnter(object sender, EventArgs e)  
        {  
            Button btn = (Button)sender;  
            // The resource without a trailing underscore is the hover image. The one ending in
            // underscore is the normal image, which the designer also sets, so MouseLeave must
            // restore that same one.
            switch (btn.Name)  
            {  
                // The three decrease buttons share Reduce and the three increase buttons share
                // Add, so a new button of either kind can reuse those resources.
                case "btnStop":  
                    btnStop.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources._222;  
                    break;  
                case "btnUp":  
                    btnUp.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.UP;  
                    break;  
                case "btnDown":  
                    btnDown.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Down;  
                    break;  
                case "btnLeft":  
                    btnLeft.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.btnLeft;  
                    break;  
                case "btnRight":  
                    btnRight.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.btnRight;  
                    break;  
                case "btnFocalS":  
                    btnFocalS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce;  
                    break;  
                case "btnFocalL":  
                    btnFocalL.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add;  
                    break;  
                case "btnApertureS":  
                    btnApertureS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce;  
                    break;  
                case "btnApertureB":  
                    btnApertureB.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add;  
                    break;  
                case "btnZoomS":  
                    btnZoomS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce;  
                    break;  
                case "btnZoomL":  
                    btnZoomL.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add;  
                    break;  
                default:  
                    break;  
            }  
  
        }  
  
        /// <summary>
        /// Leaving a button while it is held down only changes the picture. The frame that ends the
        /// motion still comes from btnPTZ_MouseUp.
        /// </summary>
        private void btnPTZ_MouseLeave(object sender, EventArgs e)  
        {  
            Button btn = (Button)sender;  
            switch (btn.Name)  
            {  
                case "btnStop":  
                    btnStop.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources._222_;  
                    break;  
                case "btnUp":  
                    btnUp.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.UP_;  
                    break;  
                case "btnDown":  
                    btnDown.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Down_;  
                    break;  
                case "btnLeft":  
                    btnLeft.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.btnLeft_;  
                    break;  
                case "btnRight":  
                    btnRight.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.btnRight_;  
                    break;  
                case "btnFocalS":  
                    btnFocalS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce_;  
                    break;  
                case "btnFocalL":  
                    btnFocalL.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add_;  
                    break;  
                case "btnApertureS":  
                    btnApertureS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce_;  
                    break;  
                case "btnApertureB":  
                    btnApertureB.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add_;  
                    break;  
                case "btnZoomS":  
                    btnZoomS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce_;  
                    break;  
                case "btnZoomL":  
                    btnZoomL.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add_;  
                    break;  
                default:  
                    break;  
            }  
        }  
  
        /// <summary>
        /// e is never read, so a press with any mouse button, not just the left one, sends the
        /// command. Each press sends exactly one frame, and the motion lasts until MouseUp sends
        /// the zero frame.
        /// </summary>
        private void btnPTZ_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)  
        {  
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            // Kept if the slider value falls outside 0 to 8. With Maximum 8 and the default
            // Minimum of 0, the switch covers every position.
            byte bytSpeed = 0x01;  
            //0~8共9档   
            switch (trbSpeed.Value)  
            {  
                // Steps 1 to 7 rise by 9 each (9, 18, ... 63), and step 8 jumps to 0xff.
                case 0:  
                    // Step 0 sends 1 rather than 0, so the speed byte in a direction frame is
                    // never zero.
                    bytSpeed = 0x01;  
                    break;  
                case 1:  
                    bytSpeed = 0x09;  
                    break;  
                case 2:  
                    bytSpeed = 0x12;  
                    break;  
                case 3:  
                    bytSpeed = 0x1b;  
                    break;  
                case 4:  
                    bytSpeed = 0x24;  
                    break;  
                case 5:  
                    bytSpeed = 0x2d;  
                    break;  
                case 6:  
                    bytSpeed = 0x36;  
                    break;  
                case 7:  
                    bytSpeed = 0x3f;  
                    break;  
                case 8:  
                    bytSpeed = 0xff;  
                    break;  
            }  
  
            // Frame layout: byte 0 is 0xff and byte 1 the channel. Bytes 2 and 3 hold the command
            // bits, byte 4 the left/right speed, byte 5 the up/down speed and byte 6 the checksum.
            // Unset bytes stay zero.
            byte[] bytSend = new byte[7];  
            bytSend[0] = 0xff;  
            // The guard above ensures this is 1 to 4 here. Example: rdo3 checked gives byte 1 = 3.
            bytSend[1] = bytChannel;  
            // A sender whose Name matches no case below still sends a frame, with bytes 2 to 5
            // zero like the MouseUp frame.
            Button btn = (Button)sender;  
            // Matched on the button's Name. Only the pan and tilt buttons carry a speed, so the
            // slider has no effect on focus, iris or zoom.
            switch (btn.Name)  
            {  
                case "btnUp":  
                    bytSend[3] = 0x08;  
                    bytSend[5] = bytSpeed;  
                    break;  
                case "btnDown":  
                    bytSend[3] = 0x10;  
                    bytSend[5] = bytSpeed;  
                    break;  
                case "btnLeft":  
                    bytSend[3] = 0x04;  
                    bytSend[4] = bytSpeed;  
                    break;  
                case "btnRight":  
                    bytSend[3] = 0x02;  
                    bytSend[4] = bytSpeed;  
                    break;  
                // Focus decrease sets bit 0x80 in byte 3, while focus increase sets bit 0x01 in
                // byte 2, so the two directions of one function sit in different bytes.
                case "btnFocalS":  
                    bytSend[3] = 0x80;  
                    break;  
                case "btnFocalL":  
                    bytSend[2] = 0x01;  
                    break;  
                // Both iris commands use byte 2 and leave byte 3 zero. Example: channel 1 with
                // ApertureB gives checksum 1 + 0x02 = 3.
                case "btnApertureS":  
                    bytSend[2] = 0x04;  //光圈关小
                    break;  
                case "btnApertureB":  
                    bytSend[2] = 0x02;  //光圈开大
                    break;  
                // Zoom uses bits 0x40 and 0x20 of byte 3, which the four direction bits 0x02 to
                // 0x10 leave free. A combined command could be ORed into this byte.
                case "btnZoomS":  
                    bytSend[3] = 0x40;  
                    break;  
                case "btnZoomL":  
                    bytSend[3] = 0x20;  
                    break;  
            }  
            // The checksum is the sum of bytes 1 to 5, leaving out the 0xff lead byte. The five
            // bytes total at most 1275, so an int holds the sum.
            int iSum = bytSend[1] + bytSend[2] + bytSend[3] + bytSend[4] + bytSend[5];  
            // Convert.ToByte throws OverflowException above 255, so the sum is reduced first.
            // Example: channel 4, Up at step 8 gives 4 + 0x08 + 0xff = 267, and 267 % 256 = 11.
            if (iSum > 255)  
            {  
                // The remainder is always 0 to 255, so Convert.ToByte cannot throw on this branch.
                bytSend[6] = Convert.ToByte(iSum % 256);  
            }  
            else  
            {  
                // Example: channel 2, Left at step 4 gives 2 + 0x04 + 0x24 = 42.
                bytSend[6] = Convert.ToByte(iSum);  
            }  
            // The 7-byte array is passed in, and only the array that SnedByte returns goes on to
            // sendData. Every sending method in this form uses the same 0x23 and _strSim.
            byte[] bytFrame = ByteBase.SnedByte(0x23, _strSim, bytSend);  
            if (sendData != null)  
            {  
                sendData(bytFrame);  
            }  
  
        }  
        /// <summary>
        /// Sends a frame with bytes 2 to 5 all zero, so releasing a pan, tilt, focus, iris or zoom
        /// button ends the motion that MouseDown started. The checksum of this frame always equals
        /// the channel number.
        /// </summary>
        private void btnPTZ_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)  
        {  
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            byte[] bytSend = new byte[7];  
            bytSend[0] = 0xff;  
            bytSend[1] = bytChannel;  
  
            // Bytes 2 to 5 are still zero, so the sum equals the channel, 1 to 4. Example: channel
            // 3 gives bytes FF 03 00 00 00 00 03.
            int iSum = bytSend[1] + bytSend[2] + bytSend[3] + bytSend[4] + bytSend[5];  
            if (iSum > 255)  
            {  
                bytSend[6] = Convert.ToByte(iSum % 256);  
            }  
            else  
            {  
                bytSend[6] = Convert.ToByte(iSum);  
            }  
            byte[] bytFrame = ByteBase.SnedByte(0x23, _strSim, bytSend);  
            if (sendData != null)  
            {  
                sendData(bytFrame);  
            }  
        }  
        /// <summary>  
        /// 停  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void btnStop_Click(object sender, EventArgs e)  
        {  
            // Builds the same all-zero command frame as MouseUp, so the checksum is again the
            // channel number.
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            byte[] bytSend = new byte[7];  
            bytSend[0] = 0xff;  
            bytSend[1] = bytChannel;  
  
            int iSum = bytSend[1] + bytSend[2] + bytSend[3] + bytSend[4] + bytSend[5];  
            if (iSum > 255)  
            {  
                bytSend[6] = Convert.ToByte(iSum % 256);  
            }  
            else  
            {  
                bytSend[6] = Convert.ToByte(iSum);  
            }  
            // Click fires once per completed click, so unlike the hold-to-move buttons, this one
            // sends one stop frame each time.
            byte[] bytFrame = ByteBase.SnedByte(0x23, _strSim, bytSend);  
            if (sendData != null)  
            {  
                sendData(bytFrame);  
            }  
        }  
  
        /// <summary>
        /// Call sends command 0x07 with the selected preset id. Save (0x03) and clear (0x05) follow
        /// the same path.
        /// </summary>
        private void btnPresetCall_Click(object sender, EventArgs e)  
        {  
            // Example: the fourth list entry (SelectedIndex 3) calls preset 4. On channel 2 the
            // frame is FF 02 00 07 00 04 0D, since 2 + 7 + 4 = 13.
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            //调用  
            this.PTZPreset(bytChannel, 0x07, Convert.ToByte(cboPreset.SelectedIndex + 1));  
        }  
  
        /// <summary>
        /// Same frame as call, with 0x03 in byte 3. Example: channel 1, preset 32 gives checksum 1
        /// + 3 + 32 = 36.
        /// </summary>
        private void btnPresetSave_Click(object sender, EventArgs e)  
        {  
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            //设置  
            this.PTZPreset(bytChannel, 0x03, Convert.ToByte(cboPreset.SelectedIndex + 1));  
        }  
  
        /// <summary>
        /// Same frame as call, with 0x05 in byte 3. Example: channel 4, preset 1 gives checksum 4 +
        /// 5 + 1 = 10.
        /// </summary>
        private void btnPresetClear_Click(object sender, EventArgs e)  
        {  
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            //清除  
            this.PTZPreset(bytChannel, 0x05, Convert.ToByte(cboPreset.SelectedIndex + 1));  
        }  
  
        /// <summary>
        /// Cruise and scan reuse command 0x07 with ids 0x60, 0x62 and 0x63, which lie outside the 1
        /// to 32 range the combo offers.
        /// </summary>
        private void btnCruiseStart_Click(object sender, EventArgs e)  
        {  
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            //巡航启动  
            this.PTZPreset(bytChannel, 0x07, 0x62);  
        }  
  
        /// <summary>
        /// Both the cruise stop and the scan stop buttons are wired to this handler, so each one
        /// sends id 0x60.
        /// </summary>
        private void btnCruiseStop_Click(object sender, EventArgs e)  
        {  
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            //巡航停止  
            this.PTZPreset(bytChannel, 0x07, 0x60);  
        }  
  
        /// <summary>
        /// Example: channel 3 gives checksum 3 + 7 + 0x63 = 109, below 255, so the plain branch in
        /// PTZPreset is taken.
        /// </summary>
        private void btnScanningStart_Click(object sender, EventArgs e)  
        {  
            if (bytChannel == 0)  
            {  
                MessageBox.Show("请选择通道");  
                return;  
            }  
            //扫描启动  
            this.PTZPreset(bytChannel, 0x07, 0x63);  
        }  
  
        /// <summary>
        /// Writes the command into byte 3 and the id into byte 5, leaving bytes 2 and 4 zero. It
        /// does not check bytChannel; every caller checks the channel first. Example: channel 1, call
        /// preset 5 gives checksum 1 + 7 + 5 = 13.
        /// </summary>
        private void PTZPreset(byte bytChannel, byte bytCmd, byte bytPresetID)  
        {  
            // The parameter bytChannel hides the field of the same name, so this method writes
            // only the value passed in. Callers pass the field after checking it.
            byte[] bytSend = new byte[7];  
            bytSend[0] = 0xff;  
            bytSend[1] = bytChannel;  
            // Byte 3 carries the command here, the same byte that holds the direction and zoom
            // bits in btnPTZ_MouseDown.
            bytSend[3] = bytCmd;  
            bytSend[5] = bytPresetID;  
            // Example: channel 4, cruise start gives 4 + 7 + 0x62 = 109, so byte 6 becomes 109.
            int iSum = bytSend[1] + bytSend[2] + bytSend[3] + bytSend[4] + bytSend[5];  
            if (iSum > 255)  
            {  
                bytSend[6] = Convert.ToByte(iSum % 256);  
            }  
            else  
            {  
                bytSend[6] = Convert.ToByte(iSum);  
            }  
            byte[] bytFrame = ByteBase.SnedByte(0x23, _strSim, bytSend);  
            if (sendData != null)  
            {  
                sendData(bytFrame);  
            }  
        }  
  
        /// <summary>
        /// Fires on every close, whether or not any command was sent.
        /// </summary>
        private void frmPTZ_FormClosed(object sender, FormClosedEventArgs e)  
        {  
            if (CloseLineDispatch != null)  
            {  
                // Raised after the form has closed, so a handler cannot cancel the close. Each
                // subscriber runs once per close.
                CloseLineDispatch(null, null);  
            }  
        }  
  
        /// <summary>  
        /// Clean up any resources being used.  
        /// </summary>  
        protected override void Dispose(bool disposing)  
        {  
            // Disposal of components runs only on the disposing path, which covers an explicit
            // Dispose or Close and not finalization.
            if (disposing)  
            {  
                if (components != null)  
                {  
                    components.Dispose();  
                }  
            }  
            // Runs in both paths so the Form base class can release its own resources and child
            // controls.
            base.Dispose(disposing);  
        }  
  
        #region Windows Form Designer generated code  
        /// <summary>  
        /// Required method for Designer support - do not modify  
        /// the contents of this method with the code editor.  
        /// </summary>  
        private void InitializeComponent()  
        {  
            this.groupBox1 = new System.Windows.Forms.GroupBox();  
            this.rdo1 = new System.Windows.Forms.RadioButton();  
            this.rdo2 = new System.Windows.Forms.RadioButton();  
            this.rdo3 = new System.Windows.Forms.RadioButton();  
            this.rdo4 = new System.Windows.Forms.RadioButton();  
            this.groupBox2 = new System.Windows.Forms.GroupBox();  
            this.label8 = new System.Windows.Forms.Label();  
            this.btnRight = new System.Windows.Forms.Button();  
            this.trbSpeed = new System.Windows.Forms.TrackBar();  
            this.btnStop = new System.Windows.Forms.Button();  
            this.label9 = new System.Windows.Forms.Label();  
            this.label6 = new System.Windows.Forms.Label();  
            this.btnDown = new System.Windows.Forms.Button();  
            this.btnUp = new System.Windows.Forms.Button();  
            this.btnLeft = new System.Windows.Forms.Button();  
            this.btnApertureS = new System.Windows.Forms.Button();  
            this.btnFocalS = new System.Windows.Forms.Button();  
            this.btnZoomS = new System.Windows.Forms.Button();  
            this.btnZoomL = new System.Windows.Forms.Button();  
            this.btnApertureB = new System.Windows.Forms.Button();  
            this.btnFocalL = new System.Windows.Forms.Button();  
            this.groupBox3 = new System.Windows.Forms.GroupBox();  
            this.label1 = new System.Windows.Forms.Label();  
            this.cboPreset = new System.Windows.Forms.ComboBox();  
            this.btnPresetCall = new System.Windows.Forms.Button();  
            this.btnPresetSave = new System.Windows.Forms.Button();  
            this.btnPresetClear = new System.Windows.Forms.Button();  
            this.label2 = new System.Windows.Forms.Label();  
            this.btnCruiseStart = new System.Windows.Forms.Button();  
            this.btnCruiseStop = new System.Windows.Forms.Button();  
            this.label3 = new System.Windows.Forms.Label();  
            this.btnScanningStart = new System.Windows.Forms.Button();  
            this.btnScanningStop = new System.Windows.Forms.Button();  
            this.groupBox1.SuspendLayout();  
            this.groupBox2.SuspendLayout();  
            ((System.ComponentModel.ISupportInitialize)(this.trbSpeed)).BeginInit();  
            this.groupBox3.SuspendLayout();  
            this.SuspendLayout();  
  
            this.groupBox1.Controls.Add(this.rdo4);  
            this.groupBox1.Controls.Add(this.rdo3);  
            this.groupBox1.Controls.Add(this.rdo2);  
            this.groupBox1.Controls.Add(this.rdo1);  
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;  
            this.groupBox1.Location = new System.Drawing.Point(0, 0);  
            this.groupBox1.Name = "groupBox1";  
            this.groupBox1.Size = new System.Drawing.Size(272, 48);  
            this.groupBox1.TabIndex = 0;  
            this.groupBox1.TabStop = false;  
            this.groupBox1.Text = "通道选择";  
            //   
            // rdo1  
            //   
            this.rdo1.AutoSize = true;  
            this.rdo1.Location = new System.Drawing.Point(12, 20);  
            this.rdo1.Name = "rdo1";  
            this.rdo1.Size = new System.Drawing.Size(59, 16);  
            this.rdo1.TabIndex = 0;  
            this.rdo1.TabStop = true;  
            this.rdo1.Text = "第一路";  
            this.rdo1.UseVisualStyleBackColor = true;  
            this.rdo1.CheckedChanged += new System.EventHandler(this.rdo_CheckedChanged);  
            //   
            // rdo2  
            //   
            this.rdo2.AutoSize = true;  
            this.rdo2.Location = new System.Drawing.Point(77, 20);  
            this.rdo2.Name = "rdo2";  
            this.rdo2.Size = new System.Drawing.Size(59, 16);  
            this.rdo2.TabIndex = 1;  
            this.rdo2.TabStop = true;  
            this.rdo2.Text = "第二路";  
            this.rdo2.UseVisualStyleBackColor = true;  
            this.rdo2.CheckedChanged += new System.EventHandler(this.rdo_CheckedChanged);  
            //   
            // rdo3  
            //   
            this.rdo3.AutoSize = true;  
            this.rdo3.Location = new System.Drawing.Point(142, 20);  
            this.rdo3.Name = "rdo3";  
            this.rdo3.Size = new System.Drawing.Size(59, 16);  
            this.rdo3.TabIndex = 2;  
            this.rdo3.TabStop = true;  
            this.rdo3.Text = "第三路";  
            this.rdo3.UseVisualStyleBackColor = true;  
            this.rdo3.CheckedChanged += new System.EventHandler(this.rdo_CheckedChanged);  
            //   
            // rdo4  
            //   
            this.rdo4.AutoSize = true;  
            this.rdo4.Location = new System.Drawing.Point(207, 20);  
            this.rdo4.Name = "rdo4";  
            this.rdo4.Size = new System.Drawing.Size(59, 16);  
            this.rdo4.TabIndex = 3;  
            this.rdo4.TabStop = true;  
            this.rdo4.Text = "第四路";  
            this.rdo4.UseVisualStyleBackColor = true;  
            this.rdo4.CheckedChanged += new System.EventHandler(this.rdo_CheckedChanged);  
            //   
            // groupBox2  
            //   
            this.groupBox2.Controls.Add(this.btnApertureS);  
            this.groupBox2.Controls.Add(this.label8);  
            this.groupBox2.Controls.Add(this.btnRight);  
            this.groupBox2.Controls.Add(this.btnFocalS);  
            this.groupBox2.Controls.Add(this.trbSpeed);  
            this.groupBox2.Controls.Add(this.btnStop);  
            this.groupBox2.Controls.Add(this.btnZoomS);  
            this.groupBox2.Controls.Add(this.btnZoomL);  
            this.groupBox2.Controls.Add(this.label9);  
            this.groupBox2.Controls.Add(this.btnApertureB);  
            this.groupBox2.Controls.Add(this.label6);  
            this.groupBox2.Controls.Add(this.btnFocalL);  
            this.groupBox2.Controls.Add(this.btnDown);  
            this.groupBox2.Controls.Add(this.btnUp);  
            this.groupBox2.Controls.Add(this.btnLeft);  
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;  
            this.groupBox2.Location = new System.Drawing.Point(0, 48);  
            this.groupBox2.Name = "groupBox2";  
            this.groupBox2.Size = new System.Drawing.Size(272, 197);  
            this.groupBox2.TabIndex = 1;  
            this.groupBox2.TabStop = false;  
            this.groupBox2.Text = "云台控制";  
            //   
            // label8  
            //   
            this.label8.AutoSize = true;  
            this.label8.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.label8.Location = new System.Drawing.Point(158, 76);  
            this.label8.Name = "label8";  
            this.label8.Size = new System.Drawing.Size(35, 12);  
            this.label8.TabIndex = 17;  
            this.label8.Text = "光圈:";  
            //   
            // btnRight  
            //   
            this.btnRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnRight.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.btnRight_;  
            this.btnRight.FlatAppearance.BorderSize = 0;  
            this.btnRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnRight.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnRight.Location = new System.Drawing.Point(102, 56);  
            this.btnRight.Name = "btnRight";  
            this.btnRight.Size = new System.Drawing.Size(29, 60);  
            this.btnRight.TabIndex = 11;  
            this.btnRight.UseVisualStyleBackColor = true;  
            this.btnRight.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnRight.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // trbSpeed  
            //   
            this.trbSpeed.Dock = System.Windows.Forms.DockStyle.Bottom;  
            this.trbSpeed.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.trbSpeed.Location = new System.Drawing.Point(3, 149);  
            this.trbSpeed.Maximum = 8;  
            this.trbSpeed.Name = "trbSpeed";  
            this.trbSpeed.Size = new System.Drawing.Size(266, 45);  
            this.trbSpeed.TabIndex = 14;  
            this.trbSpeed.TickStyle = System.Windows.Forms.TickStyle.Both;  
            //   
            // btnStop  
            //   
            this.btnStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnStop.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources._222_;  
            this.btnStop.FlatAppearance.BorderSize = 0;  
            this.btnStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnStop.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnStop.Location = new System.Drawing.Point(54, 65);  
            this.btnStop.Name = "btnStop";  
            this.btnStop.Size = new System.Drawing.Size(39, 38);  
            this.btnStop.TabIndex = 10;  
            this.btnStop.UseVisualStyleBackColor = true;  
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);  
            this.btnStop.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnStop.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            //   
            // label9  
            //   
            this.label9.AutoSize = true;  
            this.label9.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.label9.Location = new System.Drawing.Point(158, 116);  
            this.label9.Name = "label9";  
            this.label9.Size = new System.Drawing.Size(35, 12);  
            this.label9.TabIndex = 18;  
            this.label9.Text = "变倍:";  
            //   
            // label6  
            //   
            this.label6.AutoSize = true;  
            this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.label6.Location = new System.Drawing.Point(158, 37);  
            this.label6.Name = "label6";  
            this.label6.Size = new System.Drawing.Size(35, 12);  
            this.label6.TabIndex = 7;  
            this.label6.Text = "焦距:";  
            //   
            // btnDown  
            //   
            this.btnDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnDown.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Down_;  
            this.btnDown.FlatAppearance.BorderSize = 0;  
            this.btnDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnDown.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnDown.Location = new System.Drawing.Point(43, 114);  
            this.btnDown.Name = "btnDown";  
            this.btnDown.Size = new System.Drawing.Size(60, 29);  
            this.btnDown.TabIndex = 9;  
            this.btnDown.UseVisualStyleBackColor = true;  
            this.btnDown.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnDown.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnUp  
            //   
            this.btnUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnUp.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.UP_;  
            this.btnUp.FlatAppearance.BorderSize = 0;  
            this.btnUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnUp.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnUp.Location = new System.Drawing.Point(44, 27);  
            this.btnUp.Name = "btnUp";  
            this.btnUp.Size = new System.Drawing.Size(60, 29);  
            this.btnUp.TabIndex = 8;  
            this.btnUp.UseVisualStyleBackColor = true;  
            this.btnUp.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnUp.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnLeft  
            //   
            this.btnLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnLeft.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.btnLeft_;  
            this.btnLeft.FlatAppearance.BorderSize = 0;  
            this.btnLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnLeft.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnLeft.Location = new System.Drawing.Point(17, 56);  
            this.btnLeft.Name = "btnLeft";  
            this.btnLeft.Size = new System.Drawing.Size(29, 60);  
            this.btnLeft.TabIndex = 5;  
            this.btnLeft.UseVisualStyleBackColor = true;  
            this.btnLeft.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnLeft.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnApertureS  
            //   
            this.btnApertureS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnApertureS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce_;  
            this.btnApertureS.FlatAppearance.BorderSize = 0;  
            this.btnApertureS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnApertureS.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnApertureS.Location = new System.Drawing.Point(199, 69);  
            this.btnApertureS.Name = "btnApertureS";  
            this.btnApertureS.Size = new System.Drawing.Size(26, 26);  
            this.btnApertureS.TabIndex = 12;  
            this.btnApertureS.UseVisualStyleBackColor = true;  
            this.btnApertureS.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnApertureS.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnApertureS.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnApertureS.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnFocalS  
            //   
            this.btnFocalS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnFocalS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce_;  
            this.btnFocalS.FlatAppearance.BorderSize = 0;  
            this.btnFocalS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnFocalS.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnFocalS.Location = new System.Drawing.Point(199, 30);  
            this.btnFocalS.Name = "btnFocalS";  
            this.btnFocalS.Size = new System.Drawing.Size(26, 26);  
            this.btnFocalS.TabIndex = 13;  
            this.btnFocalS.UseVisualStyleBackColor = true;  
            this.btnFocalS.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnFocalS.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnFocalS.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnFocalS.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnZoomS  
            //   
            this.btnZoomS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnZoomS.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Reduce_;  
            this.btnZoomS.FlatAppearance.BorderSize = 0;  
            this.btnZoomS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnZoomS.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnZoomS.Location = new System.Drawing.Point(199, 108);  
            this.btnZoomS.Name = "btnZoomS";  
            this.btnZoomS.Size = new System.Drawing.Size(26, 26);  
            this.btnZoomS.TabIndex = 6;  
            this.btnZoomS.UseVisualStyleBackColor = true;  
            this.btnZoomS.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnZoomS.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnZoomS.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnZoomS.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnZoomL  
            //   
            this.btnZoomL.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnZoomL.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add_;  
            this.btnZoomL.FlatAppearance.BorderSize = 0;  
            this.btnZoomL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnZoomL.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnZoomL.Location = new System.Drawing.Point(231, 108);  
            this.btnZoomL.Name = "btnZoomL";  
            this.btnZoomL.Size = new System.Drawing.Size(26, 26);  
            this.btnZoomL.TabIndex = 16;  
            this.btnZoomL.UseVisualStyleBackColor = true;  
            this.btnZoomL.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnZoomL.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnZoomL.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnZoomL.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnApertureB  
            //   
            this.btnApertureB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnApertureB.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add_;  
            this.btnApertureB.FlatAppearance.BorderSize = 0;  
            this.btnApertureB.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnApertureB.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnApertureB.Location = new System.Drawing.Point(231, 69);  
            this.btnApertureB.Name = "btnApertureB";  
            this.btnApertureB.Size = new System.Drawing.Size(26, 26);  
            this.btnApertureB.TabIndex = 20;  
            this.btnApertureB.UseVisualStyleBackColor = true;  
            this.btnApertureB.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnApertureB.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnApertureB.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnApertureB.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // btnFocalL  
            //   
            this.btnFocalL.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;  
            this.btnFocalL.BackgroundImage = Melvilix.weldeTo.DyPlayControl.Properties.Resources.Add_;  
            this.btnFocalL.FlatAppearance.BorderSize = 0;  
            this.btnFocalL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;  
            this.btnFocalL.ImeMode = System.Windows.Forms.ImeMode.NoControl;  
            this.btnFocalL.Location = new System.Drawing.Point(231, 30);  
            this.btnFocalL.Name = "btnFocalL";  
            this.btnFocalL.Size = new System.Drawing.Size(26, 26);  
            this.btnFocalL.TabIndex = 15;  
            this.btnFocalL.UseVisualStyleBackColor = true;  
            this.btnFocalL.MouseEnter += new System.EventHandler(this.btnPTZ_MouseEnter);  
            this.btnFocalL.MouseLeave += new System.EventHandler(this.btnPTZ_MouseLeave);  
            this.btnFocalL.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseDown);  
            this.btnFocalL.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnPTZ_MouseUp);  
            //   
            // groupBox3  
            //   
            this.groupBox3.Controls.Add(this.btnScanningStop);  
            this.groupBox3.Controls.Add(this.btnScanningStart);  
            this.groupBox3.Controls.Add(this.label3);  
            this.groupBox3.Controls.Add(this.btnCruiseStop);  
            this.groupBox3.Controls.Add(this.btnCruiseStart);  
            this.groupBox3.Controls.Add(this.label2);  
            this.groupBox3.Controls.Add(this.btnPresetClear);  
            this.groupBox3.Controls.Add(this.btnPresetSave);  
            this.groupBox3.Controls.Add(this.btnPresetCall);  
            this.groupBox3.Controls.Add(this.cboPreset);  
            this.groupBox3.Controls.Add(this.label1);  
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;  
            this.groupBox3.Location = new System.Drawing.Point(0, 245);  
            this.groupBox3.Name = "groupBox3";  
            this.groupBox3.Size = new System.Drawing.Size(272, 115);  
            this.groupBox3.TabIndex = 2;  
            this.groupBox3.TabStop = false;  
            this.groupBox3.Text = "预置点";  
            //   
            // label1  
            //   
            this.label1.AutoSize = true;  
            this.label1.Location = new System.Drawing.Point(10, 25);  
            this.label1.Name = "label1";  
            this.label1.Size = new System.Drawing.Size(47, 12);  
            this.label1.TabIndex = 0;  
            this.label1.Text = "预置点:";  
            //   
            // cboPreset  
            //   
            this.cboPreset.FormattingEnabled = true;  
            this.cboPreset.Location = new System.Drawing.Point(63, 22);  
            this.cboPreset.Name = "cboPreset";  
            this.cboPreset.Size = new System.Drawing.Size(41, 20);  
            this.cboPreset.TabIndex = 4;  
            //   
            // btnPresetCall  
            //   
            this.btnPresetCall.Location = new System.Drawing.Point(110, 20);  
            this.btnPresetCall.Name = "btnPresetCall";  
            this.btnPresetCall.Size = new System.Drawing.Size(48, 23);  
            this.btnPresetCall.TabIndex = 5;  
            this.btnPresetCall.Text = "调用";  
            this.btnPresetCall.UseVisualStyleBackColor = true;  
            this.btnPresetCall.Click += new System.EventHandler(this.btnPresetCall_Click);  
            //   
            // btnPresetSave  
            //   
            this.btnPresetSave.Location = new System.Drawing.Point(164, 20);  
            this.btnPresetSave.Name = "btnPresetSave";  
            this.btnPresetSave.Size = new System.Drawing.Size(48, 23);  
            this.btnPresetSave.TabIndex = 6;  
            this.btnPresetSave.Text = "保存";  
            this.btnPresetSave.UseVisualStyleBackColor = true;  
            this.btnPresetSave.Click += new System.EventHandler(this.btnPresetSave_Click);  
            //   
            // btnPresetClear  
            //   
            this.btnPresetClear.Location = new System.Drawing.Point(218, 20);  
            this.btnPresetClear.Name = "btnPresetClear";  
            this.btnPresetClear.Size = new System.Drawing.Size(48, 23);  
            this.btnPresetClear.TabIndex = 7;  
            this.btnPresetClear.Text = "清除";  
            this.btnPresetClear.UseVisualStyleBackColor = true;  
            this.btnPresetClear.Click += new System.EventHandler(this.btnPresetClear_Click);  
            //   
            // label2  
            //   
            this.label2.AutoSize = true;  
            this.label2.Location = new System.Drawing.Point(22, 54);  
            this.label2.Name = "label2";  
            this.label2.Size = new System.Drawing.Size(35, 12);  
            this.label2.TabIndex = 8;  
            this.label2.Text = "巡航:";  
            //   
            // btnCruiseStart  
            //   
            this.btnCruiseStart.Location = new System.Drawing.Point(63, 49);  
            this.btnCruiseStart.Name = "btnCruiseStart";  
            this.btnCruiseStart.Size = new System.Drawing.Size(75, 23);  
            this.btnCruiseStart.TabIndex = 9;  
            this.btnCruiseStart.Text = "启动";  
            this.btnCruiseStart.UseVisualStyleBackColor = true;  
            this.btnCruiseStart.Click += new System.EventHandler(this.btnCruiseStart_Click);  
            //   
            // btnCruiseStop  
            //   
            this.btnCruiseStop.Location = new System.Drawing.Point(142, 49);  
            this.btnCruiseStop.Name = "btnCruiseStop";  
            this.btnCruiseStop.Size = new System.Drawing.Size(75, 23);  
            this.btnCruiseStop.TabIndex = 10;  
            this.btnCruiseStop.Text = "停止";  
            this.btnCruiseStop.UseVisualStyleBackColor = true;  
            this.btnCruiseStop.Click += new System.EventHandler(this.btnCruiseStop_Click);  
            //   
            // label3  
            //   
            this.label3.AutoSize = true;  
            this.label3.Location = new System.Drawing.Point(22, 83);  
            this.label3.Name = "label3";  
            this.label3.Size = new System.Drawing.Size(35, 12);  
            this.label3.TabIndex = 21;  
            this.label3.Text = "扫描:";  
            //   
            // btnScanningStart  
            //   
            this.btnScanningStart.Location = new System.Drawing.Point(63, 78);  
            this.btnScanningStart.Name = "btnScanningStart";  
            this.btnScanningStart.Size = new System.Drawing.Size(75, 23);  
            this.btnScanningStart.TabIndex = 22;  
            this.btnScanningStart.Text = "启动";  
            this.btnScanningStart.UseVisualStyleBackColor = true;  
            this.btnScanningStart.Click += new System.EventHandler(this.btnScanningStart_Click);  
            //   
            // btnScanningStop  
            //   
            this.btnScanningStop.Location = new System.Drawing.Point(142, 78);  
            this.btnScanningStop.Name = "btnScanningStop";  
            this.btnScanningStop.Size = new System.Drawing.Size(75, 23);  
            this.btnScanningStop.TabIndex = 23;  
            this.btnScanningStop.Text = "停止";  
            this.btnScanningStop.UseVisualStyleBackColor = true;  
            this.btnScanningStop.Click += new System.EventHandler(this.btnCruiseStop_Click);  
            //   
            // frmPTZ  
            //   
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);  
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;  
            this.ClientSize = new System.Drawing.Size(272, 360);  
            this.Controls.Add(this.groupBox2);  
            this.Controls.Add(this.groupBox3);  
            this.Controls.Add(this.groupBox1);  
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;  
            this.MaximizeBox = false;  
            this.MinimizeBox = false;  
            this.Name = "frmPTZ";  
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;  
            this.Text = "frmPTZ";  
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmPTZ_FormClosed);  
            this.Load += new System.EventHandler(this.frmPTZ_Load);  
            this.groupBox1.ResumeLayout(false);  
            this.groupBox1.PerformLayout();  
            this.groupBox2.ResumeLayout(false);  
            this.groupBox2.PerformLayout();  
            ((System.ComponentModel.ISupportInitialize)(this.trbSpeed)).EndInit();  
            this.groupBox3.ResumeLayout(false);  
            this.groupBox3.PerformLayout();  
            this.ResumeLayout(false);  
  
        }  
        #endregion  
  
    }  
}  
