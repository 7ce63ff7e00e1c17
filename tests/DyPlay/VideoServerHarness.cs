/*
 * Hosts one DyPlay control in a form on its own STA thread and connects it to an in-process
 * VideoServer Terminal, which serves a generated SD-card tree from a temporary folder. Start runs
 * once, from the first Clear. After that, everything touches the control through the UI thread:
 * Run blocks on Invoke; Post and Click use BeginInvoke, so handlers that open modal dialogs do not
 * block the test; WaitFor polls a condition there until a timeout. A background thread answers
 * each message box with OK and queues its text in Messages, while the Terminal writes its lines to
 * ServerLog. Said and Logged wait on these two queues.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Melvilix.weldeTo.DyPlayControl;
using VideoServer;
using Xunit;

namespace Tests.DyPlay
{
    /// <summary>
    /// 一个窗口里的 DyPlay (界面线程自有), 连着进程内的视频服务器替身; 消息框被记下并按"确定"关闭。
    /// 工具栏和对话框的事件处理按界面的调用方式用反射调用。
    /// </summary>
    internal static class Ui
    {
        public const string Sim = "13800000001", Lp = "TEST-001";
        /// <summary>
        /// A new GUID per run keeps this temporary tree apart from other test runs.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "dyplay-jobs-" + Guid.NewGuid().ToString("N"));
        public static readonly string Sd = Path.Combine(Root, "sd");
        public static readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();
        public static readonly ConcurrentQueue<string> ServerLog = new ConcurrentQueue<string>();
        public static Terminal Terminal;
        public static int Port;
        public static Melvilix.weldeTo.DyPlayControl.DyPlay Play;
        private static Form form;

        /// <summary>
        /// Native frame count for a pane number. The tests read panes 1 to 4 for video and 32 for
        /// audio.
        /// </summary>
        [DllImport("DyVdvr.dll")] public static extern int DyVdvr_frames(int iNo);

        /// <summary>第一次用时启动 (不在类型初始化中: 界面线程要用这些字段)</summary>
        private static void Start()
        {
            string dir = Path.Combine(Sd, "sd1", "vdvr", "20261214");
            Directory.CreateDirectory(dir);
            // Deletes the whole temporary tree when the domain unloads or the process exits. An
            // IOException, for example from a file still open, is ignored.
            EventHandler remove = (s, e) => { try { Directory.Delete(Root, true); } catch (IOException) { } };
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
            // An empty day folder on a second card, so the tree shows two cards.
            Directory.CreateDirectory(Path.Combine(Sd, "sd2", "vdvr", "20261210"));
            // The fixed seed gives the same file contents on every run.
            var random = new Random(4);
            for (int h = 8; h < 20; h++)
            {
                // Twelve files for hours 8 to 19, sized from 9000 + 8000 = 17000 bytes up to 28000
                // bytes.
                byte[] bytes = new byte[9000 + 1000 * h];
                random.NextBytes(bytes);
                File.WriteAllBytes(Path.Combine(dir, string.Format("CH01_A1_20261214_{0:00}0000.h264", h)), bytes);
            }
            // 19150 起第一个空闲端口 (另一次测试运行可能占着)
            Port = Enumerable.Range(19150, 50).First(p =>
            {
                // Binding and releasing a listener tests whether the port is free. First throws if
                // all 50 ports are taken.
                try { var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, p); l.Start(); l.Stop(); return true; }
                catch (System.Net.Sockets.SocketException) { return false; }
            });
            Terminal = new Terminal("127.0.0.1", Port, Sim, "videouser", "<password>", Sd);
            // Terminal lines go to ServerLog, which is read by Logged and by the timeout message
            // of WaitFor.
            Terminal.Log = ServerLog.Enqueue;
            Terminal.Start();

            var ready = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                form = new Form { Width = 1000, Height = 700, Text = "DyPlay jobs" };
                Play = new Melvilix.weldeTo.DyPlayControl.DyPlay { Dock = DockStyle.Fill };
                form.Controls.Add(Play);
                // ready is set only once the form is shown, so Play exists and the form can take
                // Invoke calls before Connect runs.
                form.Shown += (s, e) => ready.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Waits up to 20 seconds for the form to be shown.
            ready.WaitOne(20000);
            new Thread(AnswerMessageBoxes) { IsBackground = true }.Start();
            Connect();
        }

        public static void Connect()
        {
            string line;
            // Old lines are dropped so the login line awaited below comes from this connection.
            while (ServerLog.TryDequeue(out line)) { }
            Run(() =>
            {
                Play.LicencePlate = Lp;
                Play.SimOrNumber = Sim;
                Play.ServerIP = "127.0.0.1";
                Play.ServerPort = Port;
                Play.StartConn();
            });
            Logged("login videouser accepted");
            // Waits for the control's private bDVR field to become true.
            WaitFor(() => (bool)Get(Play, "bDVR"), "terminal online");
        }

        /// <summary>消息框: 记下文字, 按"确定"</summary>
        private static void AnswerMessageBoxes()
        {
            // The box text is read from a private field of the nested MessageBoxForm type.
            FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            var answered = new System.Collections.Generic.HashSet<Form>();
            while (true)
            {
                Thread.Sleep(30);
                try
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // answered makes each box handled once, since a box may still be listed in
                        // OpenForms on the next pass.
                        if (f.GetType().Name != "MessageBoxForm" || !f.IsHandleCreated || answered.Contains(f)) continue;
                        // DialogResult is set on the box's own thread. Setting it on a modal form
                        // closes that form.
                        f.BeginInvoke(new MethodInvoker(() => f.DialogResult = DialogResult.OK));
                        answered.Add(f);
                        Messages.Enqueue((string)text.GetValue(f));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public static void Run(Action action)
        {
            // Invoke blocks until the action finishes on the UI thread, and exceptions from the
            // action reach the caller.
            form.Invoke(action);
        }

        public static T Run<T>(Func<T> func)
        {
            return (T)form.Invoke(func);
        }

        /// <summary>不等待: 打开模态对话框的处理在界面线程上自己的消息循环里继续</summary>
        public static void Post(Action action)
        {
            form.BeginInvoke(action);
        }

        /// <summary>像界面一样调用 sender 的私有事件处理</summary>
        public static void Click(object owner, string handler, object sender = null, EventArgs e = null)
        {
            // Returns at once. Its effect must be awaited with Dialog, Said, Logged or WaitFor.
            Post(() => Call(owner, handler, sender, e ?? EventArgs.Empty));
        }

        public static object Call(object owner, string method, params object[] args)
        {
            // A Type as owner means a static method, which is invoked with a null target.
            Type type = owner as Type ?? owner.GetType();
            // Exceptions from the invoked method arrive wrapped in TargetInvocationException.
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .Invoke(owner is Type ? null : owner, args);
        }

        public static object Get(object owner, string field)
        {
            return owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
        }

        public static T Control<T>(object owner, string field)
        {
            return (T)Get(owner, field);
        }

        public static void WaitFor(Func<bool> condition, string what, int ms = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // The condition runs on the UI thread, so it may read controls directly.
            while (!Run(condition))
            {
                // On timeout the failure shows the last five server lines, newest first, followed
                // by every queued message.
                Assert.True(DateTime.Now < end, "timed out waiting for: " + what + "; server: " + string.Join(" / ", ServerLog.Reverse().Take(5)) + "; messages: " + string.Join(" / ", Messages));
                Thread.Sleep(50);
            }
        }

        /// <summary>等这类对话框显示出来</summary>
        public static Form Dialog(string type)
        {
            Form found = null;
            // found is the newest visible, undisposed form whose type name matches. It is assigned
            // inside the condition on the UI thread.
            WaitFor(() => (found = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == type && f.Visible && !f.IsDisposed)) != null, type + " shown");
            return found;
        }

        public static void Said(string message)
        {
            // Only Clear empties Messages, so a message said earlier in the same test also
            // satisfies this wait.
            WaitFor(() => Messages.Contains(message), "message " + message);
        }

        public static void Logged(string line)
        {
            // Matches any line that starts with the given text, among the lines received since the
            // last drain.
            WaitFor(() => ServerLog.Any(l => l.StartsWith(line)), "server log " + line);
        }

        public static void Clear()
        {
            // The lock lets only the first caller start the host when test classes run at the same
            // time.
            lock (Messages) if (form == null) Start();
            string s;
            while (Messages.TryDequeue(out s)) { }
            while (ServerLog.TryDequeue(out s)) { }
        }
    }
}
