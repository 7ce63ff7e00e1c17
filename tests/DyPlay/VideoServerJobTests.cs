/*
 * Drives each toolbar job of the DyPlay control end to end against the running Terminal. Clicks
 * are posted to the UI thread the way the interface makes them. Results are awaited in the
 * Terminal's log lines, the answered message boxes, the control's private fields and the dialogs'
 * own controls. All tests share the single control and connection set up by Ui, so each test
 * leaves channels closed, dialogs shut and the terminal online for the next.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VideoServer;
using Xunit;

namespace Tests.DyPlay
{
    /// <summary>每个工具栏功能走一遍: DyPlay 经视频服务器替身到终端再回来</summary>
    public class VideoServerJobTests
    {
        public VideoServerJobTests()
        {
            // Starts the host on first use and clears queued messages and log lines left by other
            // tests.
            Ui.Clear();
        }

        /// <summary>
        /// Reads a field of the shared control by name, whether it is public or private.
        /// </summary>
        static object Item(string name)
        {
            return Ui.Get(Ui.Play, name);
        }

        static TreeNodeMouseClickEventArgs Left(TreeNode node)
        {
            // A click count of 2 lets the same arguments serve both the tree's click and
            // double-click handlers.
            return new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0);
        }

        [Fact]
        public void AllChannelsOpenPlayAndClose()
        {
            Ui.Click(Ui.Play, "tsbAllOpen_Click");
            Ui.WaitFor(() => Ui.Terminal.OpenChannels == 4, "four channels open");
            // Each of panes 1 to 4 must have counted more than three frames in the native player,
            // not just have been asked to open.
            Ui.WaitFor(() => Enumerable.Range(1, 4).All(i => Ui.DyVdvr_frames(i) > 3), "video played in the four panes");
            Ui.Click(Ui.Play, "tsbAllClose_Click");
            Ui.WaitFor(() => Ui.Terminal.OpenChannels == 0, "all channels closed");
            // Closing all must also empty the control's map of open panes.
            Assert.Empty((IDictionary)Item("dyVdvrList"));
        }

        [Fact]
        public void OneChannelFromItsMenuItemAndFromThePaneMenu()
        {
            Ui.Click(Ui.Play, "tsb_Click", Item("tsb2"));
            Ui.Logged("channel 2 open");
            // A second click on the same item closes the channel and asks for confirmation, which
            // the message-box thread answers with OK.
            Ui.Click(Ui.Play, "tsb_Click", Item("tsb2"));
            Ui.Logged("channel 2 closed");
            Ui.Said("确定停止监控？");

            // The first item opens the channel that the Terminal logs as channel 0.
            Ui.Click(Ui.Play, "tsb_Click", Item("tsb1"));
            Ui.Logged("channel 0 open");
            // dyVdvrList maps the SIM number plus a two-digit channel to an index in the dyVdvr
            // pane array.
            Control pane = Ui.Run(() => ((Control[])Item("dyVdvr"))[(int)((IDictionary)Item("dyVdvrList"))[Ui.Sim + "00"]]);
            // The right-button press on this pane comes before mnuStop, as it would when a user
            // opens the pane's menu.
            Ui.Run(() => Ui.Call(pane, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)));
            Ui.Click(Ui.Play, "mnuStop_Click", Item("mnuStop"));
            Ui.Logged("channel 0 closed");
            Assert.Equal(0, Ui.Terminal.OpenChannels);
        }

        [Fact]
        public void CaptureFillsTheFourPicturesAndSavesThem()
        {
            string saved = Path.Combine(Ui.Root, "pictures");
            // Saving is switched on only for this test and switched off again at the end, so other
            // capture tests write no files.
            Ui.Run(() => { Ui.Play.CapturePicturePath = saved; Ui.Play.IsCapturePictureSave = true; });
            Ui.Click(Ui.Play, "tsbZPTP_Click");
            Form f = Ui.Dialog("frmCapture");
            Ui.Run(() => { foreach (string chk in new[] { "chk1", "chk2", "chk3", "chk4" }) Ui.Control<CheckBox>(f, chk).Checked = true; });
            Ui.Click(f, "btnOK_Click");
            Ui.Said("命令已发送");
            Ui.WaitFor(() => new[] { "pic1", "pic2", "pic3", "pic4" }.All(p => Ui.Control<PictureBox>(f, p).Image != null), "four pictures");
            // Pictures are saved under the chosen path, the plate set as LicencePlate, today's
            // date and one folder per channel.
            string day = Path.Combine(saved, Ui.Lp, DateTime.Now.ToString("yyyy-MM-dd"));
            // Files are counted through all subfolders, since each channel saves into its own
            // folder.
            Ui.WaitFor(() => Directory.Exists(day) && Directory.GetFiles(day, "*.jpg", SearchOption.AllDirectories).Length == 4, "four pictures saved");
            // The four channel folders must be named 00 to 03.
            Assert.Equal(new[] { "00", "01", "02", "03" }, Directory.GetDirectories(day).Select(Path.GetFileName).OrderBy(x => x));
            Ui.Run(() => { Ui.Play.IsCapturePictureSave = false; f.Close(); });
        }

        [Fact]
        public void TimedCaptureSendsPicturesUntilTheDialogCloses()
        {
            Ui.Click(Ui.Play, "tsbZPTP_Click");
            Form f = Ui.Dialog("frmCapture");
            Ui.Run(() =>
            {
                Ui.Control<CheckBox>(f, "chk2").Checked = true;
                Ui.Control<CheckBox>(f, "chkTime").Checked = true;
                // With interval index 0, the Terminal logs mask 02 for the second camera, every 5
                // seconds.
                Ui.Control<ComboBox>(f, "cboTime").SelectedIndex = 0;
            });
            Ui.Click(f, "btnOK_Click");
            Ui.Said("命令已发送");
            Ui.Logged("timed capture mask 02 every 5 s");
            Ui.WaitFor(() => Ui.Control<PictureBox>(f, "pic2").Image != null, "timed picture");
            Ui.Run(() => f.Close());
            // Closing the dialog is what stops the timed capture at the terminal.
            Ui.Logged("timed capture stopped");
        }

        [Fact]
        public void SdTreeListsTheCardAndDownloadsAFile()
        {
            string down = Path.Combine(Ui.Root, "down");
            Ui.Run(() => Ui.Play.SDDownloadPath = down);
            Ui.Click(Ui.Play, "tsbSDVideo_Click");
            Form f = Ui.Dialog("frmSDVideo");
            TreeView tv = Ui.Control<TreeView>(f, "tvPath");
            ListView lv = Ui.Control<ListView>(f, "lvInfo");
            // Double-clicking the root asks the terminal for its cards: sd1 with one day folder,
            // and sd2 with one empty day folder.
            Ui.Run(() => Ui.Call(f, "tvPath_NodeMouseDoubleClick", tv, Left(tv.Nodes[0])));
            Ui.WaitFor(() => tv.Nodes[0].Nodes.Count == 2 && tv.Nodes[0].Nodes[1].Nodes.Count == 1, "cards and directories");
            TreeNode dir = Ui.Run(() => tv.Nodes[0].Nodes[0].Nodes[0]);
            // The first card node and its first child must be the card and day folder where the
            // files were written.
            Assert.Equal("sd1/20261214", Ui.Run(() => dir.Parent.Text + "/" + dir.Text));
            Ui.Run(() => Ui.Call(f, "tvPath_NodeMouseDoubleClick", tv, Left(dir)));
            // The twelve generated files, one per hour from 8 to 19.
            Ui.WaitFor(() => dir.Nodes.Count == 12, "twelve files");

            // 日期筛选: 9:30 到 13:30 之间开始的 4 个
            Ui.Run(() =>
            {
                tv.SelectedNode = dir;
                Ui.Call(f, "tvPath_NodeMouseClick", tv, Left(dir));
                // Between 9:30 and 13:30, the files for hours 08 and 09 start too early and those
                // from 14 on start too late.
                Ui.Control<DateTimePicker>(f, "dtpKsDate").Value = new DateTime(2026, 12, 14, 9, 30, 0);
                Ui.Control<DateTimePicker>(f, "dtpJSDate").Value = new DateTime(2026, 12, 14, 13, 30, 0);
                Ui.Call(f, "btnCha_Click", null, EventArgs.Empty);
            });
            // Characters 17 and 18 of each name hold the hour, for example 10 in a name ending
            // _100000.h264.
            Assert.Equal(new[] { "10", "11", "12", "13" }, Ui.Run(() => lv.Items.Cast<ListViewItem>().Select(i => i.Text.Substring(17, 2)).ToArray()));

            // 前4个不能下载, 第5个可以; 再次下载时文件仍与终端上的一样 (先前的下载留下了一个文件)
            string name = "CH01_A1_20261214_120000.h264";
            byte[] served = File.ReadAllBytes(Path.Combine(Ui.Sd, "sd1", "vdvr", "20261214", name));
            Directory.CreateDirectory(down);
            // A 5000-byte leftover with the same name. After the download, the file must equal the
            // served file in full.
            File.WriteAllBytes(Path.Combine(down, name), served.Take(5000).ToArray());
            // Clicking the folder again lists all twelve files without the date filter. Index 3 is
            // then the hour-11 file and index 4 is the hour-12 file.
            Ui.Run(() => { Ui.Call(f, "tvPath_NodeMouseClick", tv, Left(dir)); lv.Items[3].Selected = true; });
            Ui.Click(f, "lvInfo_ItemActivate");
            Ui.Said("前4个和后4个文件不能下载，请下载其他文件");
            Ui.Run(() => lv.Items[4].Selected = true);
            Ui.Click(f, "lvInfo_ItemActivate");
            // A progress dialog opens for the accepted download.
            Form progress = Ui.Dialog("frmDownPre");
            Ui.Said("下载完成");
            Ui.WaitFor(() => File.Exists(Path.Combine(down, name)) && File.ReadAllBytes(Path.Combine(down, name)).SequenceEqual(served), "downloaded file");
            // The progress bar counts pages. The hour-12 file is 9000 + 12000 = 21000 bytes,
            // divided by DownloadPage and rounded up.
            Assert.Equal((served.Length + Terminal.DownloadPage - 1) / Terminal.DownloadPage, Ui.Run(() => Ui.Control<ProgressBar>(progress, "pbrDown").Maximum));
            Ui.Run(() => f.Close());
        }

        [Fact]
        public void UpdateReportsVersionsAndReachesTerminalVerified()
        {
            string file = Path.Combine(Ui.Root, "update.bin");
            File.WriteAllBytes(file, Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray());
            Ui.Click(Ui.Play, "tsbUpData_Click");
            Form f = Ui.Dialog("frmUpdate");
            Label label = Ui.Control<Label>(f, "label1");
            // With the radio button checked when the dialog opens, btnCha_Click asks for the host
            // version.
            Ui.Run(() => Ui.Call(f, "btnCha_Click", null, EventArgs.Empty));
            Ui.WaitFor(() => label.Text == Terminal.HostVersion, "host version");
            // Checking rdoPM makes the same query ask for the screen version.
            Ui.Run(() => { Ui.Control<RadioButton>(f, "rdoPM").Checked = true; Ui.Call(f, "btnCha_Click", null, EventArgs.Empty); });
            Ui.WaitFor(() => label.Text == Terminal.ScreenVersion, "screen version");
            Ui.Run(() =>
            {
                Ui.Control<RadioButton>(f, "rdoCJ").Checked = true;
                Ui.Control<TextBox>(f, "txtFilePath").Text = file;
                Ui.Call(f, "btnStart_Click", null, EventArgs.Empty);
            });
            // This label text is set only when the terminal's reply says the received file checked
            // out.
            Ui.WaitFor(() => label.Text == "终端校验文件正确,升级完毕", "terminal verified");
            Ui.Logged("update received, verified");
            Ui.Run(() => f.Close());
        }

        [Fact]
        public void SoundOnPlaysTheTerminalsAudioAndOffStopsIt()
        {
            // Pane 32's frame count is taken first, so only audio frames played during this test
            // count.
            int before = Ui.DyVdvr_frames(32);
            Ui.Click(Ui.Play, "tsbSound_Click");
            Ui.Logged("audio on");
            Ui.WaitFor(() => Ui.DyVdvr_frames(32) > before + 3, "audio played");
            Ui.Click(Ui.Play, "tsbSound_Click");
            Ui.Logged("audio off");
            // The second click turns sound off and must leave the menu item unchecked.
            Assert.False(Ui.Run(() => ((ToolStripMenuItem)Item("tsbSound")).Checked));
        }

        [Fact]
        public void IntercomSendsTheMicrophoneToTheTerminalUntilClosed()
        {
            // The byte count is taken first, so only voice sent during this test counts.
            int before = Ui.Terminal.IntercomBytes;
            Ui.Click(Ui.Play, "tsbRecording_Click");
            Form f = Ui.Dialog("frmRecord");
            Ui.Logged("intercom start");
            Ui.WaitFor(() => Ui.Terminal.IntercomBytes > before, "voice at the terminal");
            Ui.Run(() => f.Close());
            // Closing frmRecord is what ends the intercom.
            Ui.Logged("intercom stop");
        }

        [Fact]
        public void PtzMovesPresetsCruiseAndScanReachTheTerminal()
        {
            Ui.Click(Ui.Play, "tsbPTZ_Click");
            Form f = Ui.Dialog("frmPTZ");
            var down = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            Ui.Run(() =>
            {
                Ui.Control<RadioButton>(f, "rdo1").Checked = true;
                Ui.Call(f, "btnPTZ_MouseDown", Ui.Control<Button>(f, "btnUp"), down);
                Ui.Call(f, "btnPTZ_MouseUp", Ui.Control<Button>(f, "btnUp"), down);
                Ui.Call(f, "btnPTZ_MouseDown", Ui.Control<Button>(f, "btnApertureS"), down);
                Ui.Call(f, "btnPTZ_MouseDown", Ui.Control<Button>(f, "btnApertureB"), down);
                foreach (string b in new[] { "btnPresetSave_Click", "btnPresetCall_Click", "btnCruiseStart_Click", "btnCruiseStop_Click", "btnScanningStart_Click" })
                    Ui.Call(f, b, null, EventArgs.Empty);
            });
            // Press and release of the up button, two iris presses and five clicks make nine
            // channel 1 lines in all.
            Ui.WaitFor(() => Ui.ServerLog.Count(l => l.StartsWith("PTZ channel 1")) == 9, "nine PTZ commands");
            Assert.Contains("PTZ channel 1: 00 08 00 01", Ui.ServerLog);
            // 光圈小: iris close (0x04), 光圈大: iris open (0x02)
            Assert.Equal(new[] { "PTZ channel 1: 04 00 00 00", "PTZ channel 1: 02 00 00 00" }, Ui.ServerLog.Where(l => l.StartsWith("PTZ channel 1: 0") && !l.StartsWith("PTZ channel 1: 00")));
            Assert.Contains("PTZ channel 1: 00 07 00 63", Ui.ServerLog);
            Assert.DoesNotContain(Ui.ServerLog, l => l.Contains("checksum error"));
            Ui.Run(() => f.Close());
            // Closing the dialog must clear the control's fPTZ reference.
            Ui.WaitFor(() => Item("fPTZ") == null, "PTZ window released");
        }

        [Fact]
        public void DeleteReUploadDataIsAcknowledged()
        {
            Ui.Click(Ui.Play, "tsbDel_Click");
            Ui.Logged("re-upload data deleted");
            Ui.Said("发送成功");
        }

        [Fact]
        public void VideoParametersChangeTheFrameRateOfTheOpenPane()
        {
            Ui.Click(Ui.Play, "tsb_Click", Item("tsb1"));
            Ui.Logged("channel 0 open");
            Ui.Click(Ui.Play, "tsbConfig_Click");
            Form f = Ui.Dialog("frmConfig");
            Ui.Run(() => Ui.Control<NumericUpDown>(f, "nudFrame").Value = 10);
            Ui.Click(f, "btnOK_Click");
            Ui.Logged("applied frame rate 10");
            // The open pane, found through dyVdvrList as above, must now run at 10 frames.
            Ui.WaitFor(() => ((Melvilix.weldeTo.DyPlayControl.Vdvr.DYVdvr[])Item("dyVdvr"))[(int)((IDictionary)Item("dyVdvrList"))[Ui.Sim + "00"]].iFrame == 10, "pane at 10 frames");
            // The rate is set back on the Terminal directly, so later tests do not start at 10
            // frames.
            Ui.Terminal.FrameRate = 25;
            // A second click on the first item closes channel 0 again.
            Ui.Click(Ui.Play, "tsb_Click", Item("tsb1"));
            Ui.Logged("channel 0 closed");
        }

        [Fact]
        public void DrivingSchoolSettingIsAppliedByTheTerminal()
        {
            Ui.Click(Ui.Play, "tsbJXConfig_Click");
            Form f = Ui.Dialog("frmSendJx");
            // Free text that the Terminal logs back as applied.
            Ui.Run(() => Ui.Control<TextBox>(f, "txtSet").Text = "speed=60");
            Ui.Click(f, "btnSend_Click");
            Ui.Logged("applied speed=60");
            Ui.Said("命令已发送");
        }

        [Fact]
        public void TerminalOfflineAndDyPlayCloseStopTheJobs()
        {
            // Taking the terminal offline must make the control report it as offline.
            Ui.Terminal.SetOnline(false);
            Ui.Said("设备已下线");
            // While the terminal is offline, the open-all job is refused with a message.
            Ui.Click(Ui.Play, "tsbAllOpen_Click");
            Ui.Said("未连接服务器或设备未上线");
            Ui.Terminal.SetOnline(true);
            Ui.WaitFor(() => (bool)Item("bDVR"), "terminal back online");

            // DyPlayClose drops the TCP client and the online flag at once, so both can be checked
            // right after the call.
            Ui.Run(() => Ui.Play.DyPlayClose());
            Assert.Null(Item("tcpClient"));
            Assert.False((bool)Item("bDVR"));
            Ui.WaitFor(() => Ui.ServerLog.Any(l => l.EndsWith("断开连接")), "server sees the client leave");
            System.Threading.Thread.Sleep(1000);   //the closed client's own disconnect event, when it comes, comes after the server's and would clear bDVR again after a quick reconnect
            // Reconnects so the shared control is online for the next test.
            Ui.Connect();
        }
    }
}
