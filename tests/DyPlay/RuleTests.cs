/*
 * Tests the rules behind the control's features without a video server: picture reassembly from
 * numbered packets, the download-folder check, the PTZ frame checksum, the update packet stream,
 * and the messages the dialogs give for missing input. Private members are reached through Ui by
 * reflection. Outgoing frames are captured by replacing a form's send delegate with a list's Add
 * method, and Payload then reduces each frame to the data it carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Melvilix.weldeTo.DyPlayControl;
using weldeTo.weldeTo.MySocket;
using Xunit;

namespace Tests.DyPlay
{
    /// <summary>功能所依据的规则: 图片分包重组, SD 下载路径检查, 云台校验, 升级分包; 以及代码自查的错误提示</summary>
    public class RuleTests
    {
        /// <summary>
        /// Starts the shared Ui host on first use and empties its message and server-log queues, so
        /// each test sees only its own output.
        /// </summary>
        public RuleTests()
        {
            Ui.Clear();
        }

        static byte[] Payload(byte[] frame)
        {
            // Skips the 16-byte head and keeps Length minus FrameOverhead bytes. The expected byte
            // arrays in these tests are compared against what is left.
            return frame.Skip(16).Take(frame.Length - ByteBase.FrameOverhead).ToArray();
        }

        static byte[] PicturePacket(int total, int index, byte[] data)
        {
            // Picture head: total packet count at offset 1 and packet index at offset 3. Both are
            // cast to byte, so values above 255 would wrap.
            byte[] head = { 0x01, (byte)total, 0, (byte)index, 0 };
            return ByteBase.SnedByte(0x32, Ui.Sim, head.Concat(data).ToArray());
        }

        [Fact]
        public void PictureIsJoinedWhenItsLastPacketArrives()
        {
            var cache = new Dictionary<string, Dictionary<int, byte[]>>();
            // The cache is passed in by the test so it can check that finished pictures leave
            // nothing behind in it.
            Func<byte[], byte[]> picture = frame => (byte[])Ui.Call(Ui.Play, "Picture", Ui.Sim, frame, cache, false);
            byte[] a = { 1, 2, 3 }, b = { 4, 5 }, c = { 6 };
            Assert.Null(picture(PicturePacket(3, 0, a)));
            Assert.Null(picture(PicturePacket(3, 1, b)));
            // Only the last index (2 of a total of 3) returns the picture, joined in index order:
            // {1,2,3} + {4,5} + {6}.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, picture(PicturePacket(3, 2, c)));
            Assert.Empty(cache);

            // 第0包总是重新开始: 之前未完成的丢掉; 只有一包的图片一到即交出
            picture(PicturePacket(2, 0, a));
            // This second index 0 discards a, so the finished two-packet picture is b followed by
            // c.
            picture(PicturePacket(2, 0, b));
            Assert.Equal(new byte[] { 4, 5, 6 }, picture(PicturePacket(2, 1, c)));
            Assert.Equal(a, picture(PicturePacket(1, 0, a)));
            Assert.Empty(cache);
        }

        [Fact]
        public void DownloadedFileMustLieDirectlyInTheDownloadFolder()
        {
            Func<string, string, bool> inFolder = (name, path) => (bool)Ui.Call(typeof(Melvilix.weldeTo.DyPlayControl.DyPlay), "IsFileInFolder", "down", name, path);
            Assert.True(inFolder("a.h264", System.IO.Path.Combine("down", "a.h264")));
            // The path is built inside the folder, but the name climbs out of it, so it is
            // refused.
            Assert.False(inFolder("..", System.IO.Path.Combine("down", "..")));
            // An empty name whose path is the folder itself is refused as well.
            Assert.False(inFolder("", "down"));
            Assert.False(inFolder("a.h264", System.IO.Path.Combine("other", "a.h264")));
        }

        [Fact]
        public void PtzFramesEndWithTheLowByteOfTheSumOfBytesOneToFive()
        {
            var sent = new List<byte[]>();
            Ui.Run(() =>
            {
                // Setting sendData to sent.Add records every frame instead of sending it.
                var f = new frmPTZ(Ui.Sim) { sendData = sent.Add };
                var args = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                Ui.Control<RadioButton>(f, "rdo4").Checked = true;
                Ui.Control<TrackBar>(f, "trbSpeed").Value = 8;
                Ui.Call(f, "btnPTZ_MouseDown", Ui.Control<Button>(f, "btnUp"), args);
                Ui.Call(f, "btnPTZ_MouseUp", Ui.Control<Button>(f, "btnUp"), args);
                Ui.Control<RadioButton>(f, "rdo1").Checked = true;
                Ui.Control<ComboBox>(f, "cboPreset").SelectedIndex = 4;
                Ui.Call(f, "btnPresetCall_Click", null, EventArgs.Empty);
                f.Dispose();
            });
            Assert.All(sent, frame => Assert.Equal(0x23, frame[2]));
            // The last byte is the low byte of the sum of bytes 1 to 5: 4+0+8+0+255 = 267, and 267
            // & 0xFF = 11. Byte 1 follows the checked channel button: rdo4 gives 4, and later rdo1
            // gives 1.
            Assert.Equal(new byte[] { 0xff, 4, 0, 0x08, 0, 0xff, 11 }, Payload(sent[0]));
            // The frame for the mouse release has the sum 4+0+0+0+0 = 4.
            Assert.Equal(new byte[] { 0xff, 4, 0, 0, 0, 0, 4 }, Payload(sent[1]));
            // The preset call with SelectedIndex 4 carries 5 at byte 5, so the sum is 1+0+7+0+5 =
            // 13.
            Assert.Equal(new byte[] { 0xff, 1, 0, 0x07, 0, 5, 13 }, Payload(sent[2]));
        }

        [Fact]
        public void UpdateAnnouncesLengthAndXorThenSends440BytePackets()
        {
            Type type = typeof(frmPTZ).Assembly.GetType("Melvilix.weldeTo.DyPlayControl.frmUpdate");
            // A length of 1000 leaves a 120-byte last packet. A length of 880 is exactly two
            // packets of 440, so it ends with an empty packet.
            foreach (int length in new[] { 1000, 880 })
            {
                byte[] file = Enumerable.Range(0, length).Select(i => (byte)(i * 13 + 1)).ToArray();
                string path = System.IO.Path.Combine(Ui.Root, "u" + length);
                System.IO.File.WriteAllBytes(path, file);
                var sent = new List<byte[]>();
                Ui.Run(() =>
                {
                    // frmUpdate is not public, so it is created through its non-public
                    // constructor, which takes the SIM number.
                    var f = (Form)Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { Ui.Sim }, null);
                    // The private nested SendData delegate type is bound to sent.Add, the same
                    // capture used for frmPTZ.
                    type.GetField("sendData", BindingFlags.NonPublic | BindingFlags.Instance)
                        .SetValue(f, Delegate.CreateDelegate(type.GetNestedType("SendData", BindingFlags.NonPublic), sent, "Add"));
                    // Reading Handle creates the window handle of a form that is never shown.
                    IntPtr handle = f.Handle;
                    Ui.Control<TextBox>(f, "txtFilePath").Text = path;
                    Ui.Call(f, "btnStart_Click", null, EventArgs.Empty);
                    // UpdateSend(2) and Updata(null) are invoked directly, with no terminal
                    // connected. The frames they add are checked below.
                    Ui.Call(f, "UpdateSend", (object)2);
                    Ui.Call(f, "Updata", (object)null);
                    f.Dispose();
                });
                // BitConverter is little-endian on Windows, so reversing puts the high byte first:
                // 1000 becomes 00 00 03 E8.
                byte[] big = BitConverter.GetBytes(length).Reverse().ToArray();
                // The announcement payload is the four-byte length, then the CheckXor value of the
                // file, then 0x01.
                Assert.Equal(big.Concat(new[] { ByteBase.CheckXor(file, length), (byte)0x01 }), Payload(sent[0]));
                // 每包之后一帧 254; 长度为 440 整倍数时末包为空
                Assert.Equal(new[] { 145, 254, 145, 254, 145, 254, 144 }, sent.Skip(1).Select(x => (int)x[2]));
                // Updata 的第一包 (144): 9 字节头 (长度 3, 包数 2, 包号 2, 数据长 2, 低字节在前) 加数据, 后面不多一个字节
                Assert.Equal(new byte[] { (byte)length, (byte)(length >> 8), 0, 3, 0, 0, 0, 184, 1 }.Concat(file.Take(440)), Payload(sent.Last()));
                // Only the 145 frames carry file data. Joined in the order they were sent, they
                // must rebuild the whole file.
                byte[][] packets = sent.Where(x => x[2] == 145).Select(Payload).ToArray();
                // For 1000 bytes the packets are 440, 440 and 120. For 880 bytes they are 440, 440
                // and 0.
                Assert.Equal(new[] { 440, 440, length - 880 }, packets.Select(p => p.Length));
                Assert.Equal(file, packets.SelectMany(p => p));
            }
        }

        [Fact]
        public void UpdateWithAChangedByteEndsInTheChecksumError()
        {
            string path = System.IO.Path.Combine(Ui.Root, "changed.bin");
            // The file is 1500 bytes. Packet 0 holds bytes 0 to 439 and packet 1 holds bytes 440
            // to 879, so the changed byte 700 goes out in the second packet.
            System.IO.File.WriteAllBytes(path, Enumerable.Range(0, 1500).Select(i => (byte)i).ToArray());
            Ui.Click(Ui.Play, "tsbUpData_Click");
            Form f = Ui.Dialog("frmUpdate");
            // The start and the byte change run in one UI-thread call, so nothing else on that
            // thread runs between them.
            Ui.Run(() =>
            {
                Ui.Control<TextBox>(f, "txtFilePath").Text = path;
                Ui.Call(f, "btnStart_Click", null, EventArgs.Empty);
                ((byte[])Ui.Get(f, "bytFile"))[700] ^= 0x5A;//校验值已发出后改一个字节
            });
            // The terminal compares the bytes it received against the check value that was
            // announced. This label text is the reply that reports the mismatch.
            Ui.WaitFor(() => Ui.Control<Label>(f, "label1").Text == "终端校验文件错误,请确保升级文件正确再重新下发升级文件", "checksum error");
            Ui.Run(() => f.Close());
        }

        [Fact]
        public void MistakesTheCodeChecksGiveItsMessages()
        {
            Ui.Click(Ui.Play, "tsbZPTP_Click");
            Form capture = Ui.Dialog("frmCapture");
            // With no camera checked, the capture dialog refuses.
            Ui.Click(capture, "btnOK_Click");
            Ui.Said("请选择要抓拍的摄像头");
            Ui.Run(() => { Ui.Control<CheckBox>(capture, "chk1").Checked = true; Ui.Control<CheckBox>(capture, "chkTime").Checked = true; });
            // A camera with timed capture on, but no interval chosen, gives the second message.
            Ui.Click(capture, "btnOK_Click");
            Ui.Said("请选择间隔时间");
            Ui.Run(() => capture.Close());

            Ui.Click(Ui.Play, "tsbUpData_Click");
            Form update = Ui.Dialog("frmUpdate");
            // Starting with an empty path gives the first update message.
            Ui.Click(update, "btnStart_Click");
            Ui.Said("请选择升级文件");
            Ui.Run(() => Ui.Control<TextBox>(update, "txtFilePath").Text = System.IO.Path.Combine(Ui.Root, "missing.bin"));
            Ui.Click(update, "btnStart_Click");
            Ui.Said("无法读取升级文件");
            // After the read failure the start button must be usable again.
            Ui.WaitFor(() => Ui.Control<Button>(update, "btnStart").Enabled, "start enabled again");
            Ui.Run(() => update.Close());

            // 显示出来的云台窗口里第一个通道得到焦点即被选中, 所以用未显示的窗口
            frmPTZ ptz = Ui.Run(() => new frmPTZ(Ui.Sim));
            // No channel radio button is checked, so the preset call stops at its message.
            Ui.Click(ptz, "btnPresetCall_Click");
            Ui.Said("请选择通道");
            Ui.Run(() => ptz.Dispose());
        }
    }
}
