/*
 * Drives one eChatMain client through a whole session against a local PttServer: login, queries,
 * entering a group, the mic in both directions, stored clips, temporary calls, dispatch, user
 * settings, work sheets, password, volumes and logout. PttJobOrder runs the tests by name, and
 * each test builds on the state earlier ones left, such as the login, the current group or the
 * clip name kept in Fixture.Clip. Raised events collect in the fixture's list, and Next takes them
 * one at a time. Peer.Wait does the same for the protocol messages alice receives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Entity.NewEntity;
using ptt;
using ptt.push;
using ptt.rr;
using RalvaRo;
using RalvaRo.Common;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Tests.RalvaRo
{
    /// <summary>
    /// Every eChatMain job against the stand-in PTT server (stubs/PttServer), in the order a host
    /// does them. eChatMain keeps its TCP connection in a static field, so one eChatMain per
    /// process: the other member of the group is alice, a plain ptt client in the test.
    /// </summary>
    [TestCaseOrderer("Tests.RalvaRo.PttJobOrder", "Tests")]
    public class PttJobTests : IClassFixture<PttJobTests.Fixture>
    {
        readonly Fixture f;
        readonly eChatMain chat;

        /// <summary>
        /// xUnit builds a new instance for each test but passes the same fixture, so the session in
        /// chat carries over from test to test.
        /// </summary>
        public PttJobTests(Fixture fixture) { f = fixture; chat = fixture.Chat; }

        [Fact]
        public void J01LoginRefusesAWrongPasswordAndAcceptsTheRightOne()
        {
            // A refusal arrives as an OnLogin event whose result is not E_SUCCESS, with the reason
            // in what.
            chat.Login("ddy", "wrong");
            LoginEventArgs refused = f.Next<LoginEventArgs>("OnLogin");
            Assert.NotEqual(Constants.E_SUCCESS, refused.result);
            Assert.Equal("密码错误", refused.what);

            Assert.False(chat.Login("ddy", "ddy123"));   //a second try within a second is ignored
            // Waits out the one-second guard that rejected the previous attempt.
            Thread.Sleep(1100);
            Assert.True(chat.Login("ddy", "ddy123"));
            LoginEventArgs ok = f.Next<LoginEventArgs>("OnLogin");
            Assert.Equal(Constants.E_SUCCESS, ok.result);
            Assert.Equal(1u, chat.MyUser.uid);
            Assert.Equal(10u, chat.MyConf.default_group);
            Assert.Equal("1.0.0.0", chat.GetVersion());

            Thread.Sleep(1100);
            Assert.True(chat.Login("ddy", "ddy123"));   //again while logged in: logs out first, and stays connected
            // The second login raises OnLoginOut before the new OnLogin.
            Assert.Equal(Constants.E_SUCCESS, f.Next<ResultEventArgs>("OnLoginOut").result);
            Assert.Equal(Constants.E_SUCCESS, f.Next<LoginEventArgs>("OnLogin").result);
            Assert.True(chat.isConnected);
        }

        [Fact]
        public void J02GroupsAndTheDepartmentTreeArrive()
        {
            chat.GetGroups();
            // The ids are sorted, so the order in which the groups arrive does not matter.
            Assert.Equal(new uint[] { 10, 11, 12 }, f.Next<GroupsEventArgs>("OnGetGroups").groups.Select(g => g.gid).OrderBy(x => x));
            chat.GetDepartments(0);
            DepartmentEventArgs d = f.Next<DepartmentEventArgs>("OnGetDepartments");
            Assert.Equal("调度中心", d.Department.Name);
            // GetDepartments(0) also fills DepartmentList with departments 1 to 3.
            Assert.Equal(new uint[] { 1, 2, 3 }, chat.DepartmentList.Keys.OrderBy(x => x));
        }

        [Fact]
        public void J03MembersAndUsersArriveAndTheJsonGettersAnswerFromThem()
        {
            // Group ids go as one comma-separated string, and two ids give two entries.
            chat.QueryMembers("10,11");
            Assert.Equal(2, f.Next<QueryMembersEventArgs>("OnQueryMembers").GroupMemberList.Count);
            chat.QueryDepartmentMembers(new uint[] { 2 });
            Assert.Equal(new[] { "alice", "bob" }, f.Next<QueryDepartmentMembersEventArgs>("OnQueryDepartmentMembers").DepMembersList[0].MembersList.Select(u => u.name));
            // With 0 and an empty id array, all four users come back.
            chat.QueryUsers(0, new uint[0]);
            Assert.Equal(4, f.Next<QueryUsersEventArgs>("OnQueryUsers").UsersList.Count);

            // The getters return JSON text built from the lists filled above, so the checks match
            // substrings.
            Assert.Contains("\"name\":\"alice\"", chat.getMemberByID("2"));
            Assert.Contains("全体通话组", chat.getGroupByID("10"));
            Assert.Equal("10", chat.getGroupIdbyUserId("2"));   //alice is in group 10
            // The ids are split and sorted, because the returned list has no fixed order.
            Assert.Equal("1,2,3,4", string.Join(",", chat.getAllMembersID().Split(',').OrderBy(x => x)));
        }

        [Fact]
        public void J04EnteringTheDefaultGroupGivesTheMicRelayAndTellsTheOthers()
        {
            // The default group is 10, as MyConf reported at login in J01.
            Assert.True(chat.EnterDefaultGroup());
            CurrentGroupEventArgs e = f.Next<CurrentGroupEventArgs>("OnEnterGroup");
            // The voice relay handed out is the server's own UDP port on loopback.
            Assert.Equal("127.0.0.1:" + f.Server.UdpPort, e.ip + ":" + e.Port);
            Assert.Equal("全体通话组", chat.EnterGroupName());
            // Alice must see uid 1 among the joined members; the match skips other MembersChanged
            // messages.
            f.Alice.Wait<MembersChanged>(m => m.ChangesList[0].JoinedMembersList.Contains(1u));
        }

        [Fact]
        public void J05TheHoldersVoiceIsRelayedAndStoredWhenTheMicIsReleased()
        {
            f.Alice.Send(new RequestMic.Builder().SetGid(10).Build());
            // Alice is uid 2, so eChatMain reports 2 as the holder.
            Assert.Equal(2u, f.Next<MemberOfGroupEventArgs>("PushMemberGotMic").Uid);
            // Five 200 ms packets make one second of speech.
            for (int i = 0; i < 5; i++) f.Alice.Voice(Fixture.Speech(i));
            // Lets the relayed packets reach eChatMain before the release ends the recording.
            Thread.Sleep(300);
            f.Alice.Send(new ReleaseMic.Builder().SetGid(10).Build());
            Assert.Equal(2u, f.Next<MemberOfGroupEventArgs>("PushMemberLostMic").Uid);

            int pages;
            string list = chat.GetRecordList(10, "", "alice", 0, out pages);
            string last = chat.GetLastRecord(10);
            Assert.Contains("\"n\":\"alice\"", last);
            // Takes the value of the "f" key: splitting {"f":"x_10_2",...} on quotes gives {, f,
            // :, x_10_2, and so on; skipping to "f" leaves f, :, x_10_2, and item 2 is the name.
            f.Clip = last.Split('"').SkipWhile(x => x != "f").ElementAt(2);
            // The clip name ends in _group_uid, here group 10 and speaker 2.
            Assert.EndsWith("_10_2", f.Clip);
            Assert.Contains(f.Clip, list);
        }

        [Fact]
        public void J06ASecondMicRequestWhileTheMicIsHeldIsRefused()
        {
            f.Alice.Send(new RequestMic.Builder().SetGid(10).Build());
            // Alice holds the mic before ddy asks for it.
            f.Next<MemberOfGroupEventArgs>("PushMemberGotMic");
            // RequestMic runs on the loop thread; true means the request went out, and the
            // server's refusal comes back through OnRequestMic.
            Assert.True(f.Ui(() => chat.RequestMic(10)));
            Assert.NotEqual(Constants.E_SUCCESS, f.Next<ResultEventArgs>("OnRequestMic").result);
            // Releasing leaves the mic free for the later tests.
            f.Alice.Send(new ReleaseMic.Builder().SetGid(10).Build());
            f.Next<MemberOfGroupEventArgs>("PushMemberLostMic");
        }

        [Fact]
        public void J07AStoredClipPlaysExportsAsWavAndIsDeleted()
        {
            chat.StartPlay(f.Clip);
            // Playing a clip sets a positive PlayTimeSpan on the shared AudioManager.
            Assert.True(global::RalvaRo.BLL.AudioManager.GetInstance().PlayTimeSpan > TimeSpan.Zero);

            string dir = Path.Combine(Path.GetTempPath(), "PttJobTests");
            Directory.CreateDirectory(dir);
            chat.ExportFile(f.Clip, dir);
            string wav = Path.Combine(dir, f.Clip.Replace("_10_", "_全体通话组_") + ".wav");   //the group's name for its id
            byte[] bytes = File.ReadAllBytes(wav);
            Directory.Delete(dir, true);
            // A 44-byte WAV header is followed by the five 3200-byte packets alice sent, so the
            // last 3200 bytes equal Speech(4).
            Assert.Equal(44 + 5 * 3200, bytes.Length);
            Assert.Equal(Fixture.Speech(4), bytes.Skip(44 + 4 * 3200).ToArray());

            Assert.True(chat.DelFile(f.Clip));
            // Once deleted, the clip no longer appears as the last record of group 10.
            Assert.DoesNotContain(f.Clip, chat.GetLastRecord(10));
        }

        [Fact]
        public void J08OwnMicRequestAndReleaseReachTheOthers()
        {
            // Clears the 500 ms guard left by J06's mic request.
            Thread.Sleep(600);
            Assert.True(f.Ui(() => chat.RequestMic(10)));
            Assert.False(f.Ui(() => chat.RequestMic(10)));   //a press within 500 ms of the last one is ignored
            Assert.Equal(Constants.E_SUCCESS, f.Next<ResultEventArgs>("OnRequestMic").result);
            // Alice learns that uid 1 now holds the mic.
            f.Alice.Wait<MemberGetMic>(m => m.Uid == 1);
            // One second of microphone input to record and relay.
            Thread.Sleep(1000);
            Assert.True(chat.ReleaseMic(10));
            Assert.Equal(Constants.E_SUCCESS, f.Next<ResultEventArgs>("OnReleaseMic").result);
            f.Alice.Wait<MemberLostMic>(m => m.Uid == 1);
            //alice hears as many packets as the stored clip has entries, the tail too
            string clip = chat.GetLastRecord(10).Split('"').SkipWhile(x => x != "f").ElementAt(2);
            // Item 0 of what ReadFile gives is read as the clip's sequence of entries.
            byte[] b = global::RalvaRo.BLL.SqliteHelp.ReadFile(ref clip)[0];
            int n = 0;
            List<short> pcm = new List<short>();
            // Each entry is a 4-byte length followed by that many bytes of 16-bit samples, so an
            // entry of length 320 moves p on by 324; n counts the entries.
            for (int p = 0; p < b.Length; p += 4 + BitConverter.ToInt32(b, p), n++)
                for (int q = p + 4; q < p + 4 + BitConverter.ToInt32(b, p); q += 2) pcm.Add(BitConverter.ToInt16(b, q));
            // Heard counts the relayed datagrams that carry a payload, and there must be one for
            // each stored entry.
            Assert.Equal(n, f.Alice.Heard());
            Assert.NotEqual(0, n);
            //the clip is what the microphone gave (the stand-in's sawtooth 1..1000), with no gap
            Assert.Equal(0, pcm.Skip(1).Zip(pcm, (s, prev) => s == prev % 1000 + 1).Count(follows => !follows));
        }

        [Fact]
        public void J09TakingBackTheMicTellsTheHolder()
        {
            f.Alice.Send(new RequestMic.Builder().SetGid(10).Build());
            f.Next<MemberOfGroupEventArgs>("PushMemberGotMic");
            // Takes the mic back from uid 2.
            Assert.True(chat.TakebackMic(2));
            Assert.Equal(new uint[] { 2 }, f.Next<UidsListEventArgs>("OnTakebackMic").UidsList);
            // The holder gets LostMic for group 10 directly.
            Assert.Equal(10u, f.Alice.Wait<LostMic>().Gid);
            // Consumed here so later waits for PushMemberLostMic cannot match this one.
            f.Next<MemberOfGroupEventArgs>("PushMemberLostMic");
        }

        [Fact]
        public void J10ATempCallPutsCallerAndCalledInATemporaryGroup()
        {
            // Calls uid 2; the reply lists both the caller and the called.
            Assert.True(chat.TempCall("2"));
            Assert.Equal(new uint[] { 1, 2 }, f.Next<UidsListEventArgs>("OnTempCall").UidsList.OrderBy(x => x));
            CurrentGroupEventArgs e = f.Next<CurrentGroupEventArgs>("PushCurrentGroup");
            // The temporary group eChatMain moved to is the only group reported as changed.
            Assert.Equal(e.Gid, f.Next<GroupsChangeEventArgs>("PushGroupsChange").UpdateGroupsList.Single().gid);
            Assert.True(chat.isTempCall);
            Assert.Equal(e.Gid, chat.EnterGroupID);
            // Alice is moved into the same temporary group.
            Assert.Equal(e.Gid, f.Alice.Wait<CurrentGroup>().Gid);
        }

        [Fact]
        public void J11DispatchPullsMembersIntoAGroup()
        {
            Assert.True(chat.Dispatch(12, "1"));   //12's members were never queried
            Assert.Equal(new uint[] { 1 }, f.Next<DispatchEventArgs>("OnDispatch").DispatchedUidsList);
            Assert.Equal(12u, f.Next<CurrentGroupEventArgs>("PushCurrentGroup").Gid);
            // Member ids go as a comma-separated string.
            Assert.True(chat.Dispatch(10, "2,1"));
            DispatchEventArgs d = f.Next<DispatchEventArgs>("OnDispatch");
            Assert.Equal(Constants.E_SUCCESS, d.result);
            Assert.Equal(10u, f.Next<CurrentGroupEventArgs>("PushCurrentGroup").Gid);
            // Being dispatched into group 10 ends the temporary-call state.
            Assert.False(chat.isTempCall);
            Assert.Equal(10u, f.Alice.Wait<CurrentGroup>().Gid);
        }

        [Fact]
        public void J12ConfiguringAudioAndLocationComesBackAsUsersChanged()
        {
            // Turns alice's audio off by her uid, 2.
            Assert.True(chat.ConfigureUser("2", false));
            Entity.MsgUser alice = f.Next<UsersChangedEventArgs>("PushUsersChanged").UsersList.Single();
            Assert.True(!alice.audio_enabled && alice.locationOn);   //only the switch set is sent
            // MemberList, indexed by uid, is updated from the push.
            Assert.False(chat.MemberList[2].audio_enabled);
            // Alice receives her new configuration with audio disabled.
            Assert.False(f.Alice.Wait<Reconfigured>().Conf.AudioEnabled);

            // Turns location on for bob, uid 3, while his audio stays on.
            Assert.True(chat.ConfigureUserLocation("3", true));
            Entity.MsgUser bob = f.Next<UsersChangedEventArgs>("PushUsersChanged").UsersList.Single();
            Assert.True(bob.locationOn && bob.audio_enabled);
            Assert.Contains("\"locationOn\":true", chat.getMemberByID("3"));
        }

        [Fact]
        public void J13WorkSheetTextIsPosted()
        {
            ConcurrentQueue<string> log = new ConcurrentQueue<string>();
            // Collects the server's log lines, so the posted content can be checked as the server
            // saw it.
            f.Server.Log = log.Enqueue;
            Assert.True(chat.PostContentText("三号车到东门", "2,3"));
            Assert.Equal(Constants.E_SUCCESS, f.Next<ResultEventArgs>("OnPostWorkSheet").result);
            // The logged line names the recipients, an empty phone, the text and no audio.
            Assert.Contains(log, l => l.EndsWith("to 2,3: phone \"\", text \"三号车到东门\", 0 audio bytes"));
        }

        [Fact]
        public void J14AVoiceWorkSheetIsRecordedPlayedBackAndPosted()
        {
            ConcurrentQueue<string> log = new ConcurrentQueue<string>();
            f.Server.Log = log.Enqueue;
            global::RalvaRo.BLL.AudioManager audio = global::RalvaRo.BLL.AudioManager.GetInstance();
            // The recording calls go through Ui, wrapped to return a value, so they run on the
            // loop thread like the other audio calls.
            f.Ui(() => { chat.PostAudioDataStartRecord(); return true; });
            Thread.Sleep(1000);
            f.Ui(() => { chat.PostAudioDataStopRecord(); return true; });
            Thread.Sleep(300);
            // Reset so the next check shows that the recorded work-sheet audio was played.
            audio.PlayTimeSpan = TimeSpan.Zero;
            f.Ui(() => { chat.PlayPostAudioData(); return true; });
            Assert.True(audio.PlayTimeSpan > TimeSpan.Zero);

            // Taken before posting, to compare with the byte count the server logs.
            int bytes = audio.PostAudioData.Length;
            Assert.True(chat.PostAudioData("3"));
            Assert.Equal(Constants.E_SUCCESS, f.Next<ResultEventArgs>("OnPostWorkSheet").result);
            Assert.Contains(log, l => l.EndsWith("to 3: phone \"\", text \"\", " + bytes + " audio bytes"));
            Assert.NotEqual(0, bytes);
        }

        [Fact]
        public void J15ChangingThePasswordReturnsItsMd5()
        {
            Assert.True(chat.ChangePassword("ddy123", "ddy456"));
            ChangePasswordEventArgs e = f.Next<ChangePasswordEventArgs>("OnChangePassword");
            Assert.Equal(Constants.E_SUCCESS, e.result);
            // The event carries the MD5.md5 value of the new password, not the text.
            Assert.Equal(MD5.md5("ddy456", 32), e.Password);
        }

        [Fact]
        public void J16DeviceVolumesAreSetAndReadBack()
        {
            Assert.True(chat.MicDevsNum > 0 && chat.PlayDevsNum > 0);
            // Each volume that is set must read back unchanged.
            chat.SetMicVolume(40);
            Assert.Equal(40, chat.GetMicVolume());
            chat.SetPlayVolume(70);
            Assert.Equal(70, chat.GetPlayVolume());
        }

        [Fact]
        public void J17AMemberThatGoesAwayShowsAsLeft()
        {
            // Bob logs in as uid 3; leaving the using block closes his connection, and the server
            // then reports that he left.
            using (Peer bob = new Peer(f.Server, "bob", "bob123", 3))
            {
                bob.Join(10);
                // Waits for the change that lists bob as joined and skips the others.
                f.Next<MembersChangeEventArgs>("PushMembersChange", m => m.ChangesList[0].joined_members.Contains(3u));
                Assert.Equal("10", chat.getGroupIdbyUserId("3"));
                //after J10 and J11 changed group: one voice channel, and bob is heard after ddy talked
                Assert.Single(Directory.GetDirectories("/proc/self/task"), t => File.ReadAllText(t + "/comm") == "NetChat.Receive\n");
                Assert.True(f.Ui(() => chat.RequestMic(10)));
                f.Next<ResultEventArgs>("OnRequestMic");
                Thread.Sleep(1000);
                Assert.True(chat.ReleaseMic(10));
                f.Next<ResultEventArgs>("OnReleaseMic");
                bob.Send(new RequestMic.Builder().SetGid(10).Build());
                f.Next<MemberOfGroupEventArgs>("PushMemberGotMic");
                Thread.Sleep(200);   //eChatMain raises PushMemberGotMic before it tells NetChat who speaks
                bob.Voice(Fixture.Speech(0));
                Thread.Sleep(300);
                bob.Send(new ReleaseMic.Builder().SetGid(10).Build());
                f.Next<MemberOfGroupEventArgs>("PushMemberLostMic");
                // Bob's voice was stored as a clip under his name.
                Assert.Contains("\"n\":\"bob\"", chat.GetLastRecord(10));
            }
            f.Next<MembersChangeEventArgs>("PushMembersChange", m => m.ChangesList[0].left_members.Contains(3u));
            // Once bob has left, his group id reads "0".
            Assert.Equal("0", chat.getGroupIdbyUserId("3"));
        }

        [Fact]
        public void J18LogoutIsAnsweredAndTheOthersSeeItLeave()
        {
            Assert.True(chat.LoginOut());
            Assert.Equal(Constants.E_SUCCESS, f.Next<ResultEventArgs>("OnLoginOut").result);
            // Alice must see uid 1 among the members that left.
            f.Alice.Wait<MembersChanged>(m => m.ChangesList[0].LeftMembersList.Contains(1u));
            Thread.Sleep(500);
            Assert.False(f.LoopEnded);   //the logout, answered on the receive thread, leaves the host's loop running
        }

        /// <summary>
        /// Built once for the class; holds the server, the eChatMain on its loop thread, alice and
        /// the list of raised events.
        /// </summary>
        public sealed class Fixture : IDisposable
        {
            public readonly global::PttServer.PttServer Server;
            public readonly eChatMain Chat;
            System.Windows.Forms.Form ui;
            public readonly Peer Alice;
            /// <summary>
            /// Name of the clip stored in J05, used again by J07.
            /// </summary>
            public string Clip;
            /// <summary>
            /// Set when the message loop on the eChatMain thread returns.
            /// </summary>
            public bool LoopEnded;
            /// <summary>
            /// Events in the order they were raised, guarded by locking the list itself; Recorder
            /// adds and pulses, and Next removes.
            /// </summary>
            readonly List<KeyValuePair<string, EventArgs>> events = new List<KeyValuePair<string, EventArgs>>();

            public Fixture()
            {
                string data = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "..", "stubs", "PttServer", "ptt-data.json");
                // The listening ports are read back later from TcpPort and UdpPort.
                Server = new global::PttServer.PttServer(global::PttServer.PttData.Load(data), IPAddress.Loopback, 0, 0, 10000);
                Server.Start();
                //eChatMain and AudioManager sleep in pool work items (mic release, playback); Mono's pool grows slowly
                ThreadPool.SetMinThreads(16, 16);
                //eChatMain lives on a thread with a message loop, as in its host: NAudio's devices report to windows of that thread;
                //the first to use Windows Forms, as a host's main thread is
                ManualResetEvent ready = new ManualResetEvent(false);
                // Reading Handle creates the form's window, so Invoke works before ready is
                // signalled; Application.Run then pumps messages with no main form.
                Thread t = new Thread(() => { ui = new System.Windows.Forms.Form(); IntPtr h = ui.Handle; ready.Set(); System.Windows.Forms.Application.Run(); LoopEnded = true; }) { IsBackground = true };
                // The apartment must be set before the thread starts.
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                ready.WaitOne();
                Chat = Ui(() => new eChatMain());
                // Every public event gets a Recorder closed over its name, built for the EventArgs
                // type of its EventHandler<T>.
                foreach (EventInfo ev in typeof(eChatMain).GetEvents())
                {
                    MethodInfo m = GetType().GetMethod("Recorder", BindingFlags.NonPublic | BindingFlags.Instance);
                    ev.AddEventHandler(Chat, (Delegate)m.MakeGenericMethod(ev.EventHandlerType.GetGenericArguments()[0]).Invoke(this, new object[] { ev.Name }));
                }
                Chat.SERVER_IP = "127.0.0.1";
                Chat.SERVER_PORT = Server.TcpPort;
                Chat.Connect();
                // The connection result comes back through OnConnected, and 0 means success.
                Assert.Equal(0, Next<ResultEventArgs>("OnConnected").result);
                Alice = new Peer(Server, "alice", "alice123", 2);
                // Alice is in group 10 before any test runs.
                Alice.Join(10);
            }

            /// <summary>
            /// Invoke blocks until the call has run on the loop thread, then returns its value.
            /// </summary>
            public T Ui<T>(Func<T> call) { return (T)ui.Invoke(call); }

            EventHandler<T> Recorder<T>(string name) where T : EventArgs
            {
                // PulseAll wakes any Next that is waiting on the list.
                return (s, e) => { lock (events) { events.Add(new KeyValuePair<string, EventArgs>(name, e)); Monitor.PulseAll(events); } };
            }

            /// <summary>Takes the first event of that name (and match) eChatMain raised, waiting for it.</summary>
            public T Next<T>(string name, Func<T, bool> match = null, int ms = 10000) where T : EventArgs
            {
                DateTime until = DateTime.Now.AddMilliseconds(ms);
                lock (events)
                {
                    while (true)
                    {
                        // Finds the earliest event with this name that the match accepts; the
                        // others stay for later calls.
                        int i = events.FindIndex(x => x.Key == name && (match == null || match((T)x.Value)));
                        // Removed so that each event is consumed only once.
                        if (i >= 0) { T e = (T)events[i].Value; events.RemoveAt(i); return e; }
                        TimeSpan left = until - DateTime.Now;
                        if (left <= TimeSpan.Zero) throw new TimeoutException("no " + name);
                        // Releases the lock until an event is added or the remaining time runs
                        // out, then scans again; the deadline is fixed, so repeated wakes never
                        // extend the 10 s default.
                        Monitor.Wait(events, left);
                    }
                }
            }

            /// <summary>200 ms of a tone, encoded as a voice packet</summary>
            public static byte[] Speech(int n)
            {
                // 1600 samples at 8000 Hz last 200 ms, and the offset of n·1600 continues the 440
                // Hz tone, so Speech(0) to Speech(4) form one unbroken second.
                short[] pcm = Enumerable.Range(0, 1600).Select(i => (short)(8000 * Math.Sin((i + n * 1600) * 2 * Math.PI * 440 / 8000))).ToArray();
                byte[] packet = new byte[3200];
                // The returned array is 3200 bytes long, however much of it the encoder writes.
                Evrcc.evrcc.evrc_encoder_encode_to_packet(Evrcc.evrcc.evrc_encoder_init(3, 3, 1), pcm, 1600, packet, 3200);
                return packet;
            }

            public void Dispose()
            {
                Alice.Dispose();
                Server.Stop();   //eChatMain closed itself after the logout ack
            }
        }

        /// <summary>A group member speaking ptt directly: Pttpro over TCP, RTP over UDP.</summary>
        public sealed class Peer : IDisposable
        {
            readonly TcpClient tcp = new TcpClient();
            readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            /// <summary>
            /// Messages received over TCP as pairs of full type name and body, guarded by locking
            /// the list; Read adds and Wait removes.
            /// </summary>
            readonly List<KeyValuePair<string, byte[]>> got = new List<KeyValuePair<string, byte[]>>();
            readonly uint uid;
            /// <summary>
            /// The server's UDP relay on loopback.
            /// </summary>
            readonly IPEndPoint relay;

            public Peer(global::PttServer.PttServer server, string name, string password, uint uid)
            {
                this.uid = uid;
                relay = new IPEndPoint(IPAddress.Loopback, server.UdpPort);
                tcp.Connect(IPAddress.Loopback, server.TcpPort);
                // The reader starts before the login, so it captures LoginAck.
                new Thread(Read) { IsBackground = true }.Start();
                Send(new Login.Builder().SetName(name).SetPassword(MD5.md5(password, 32)).Build());
                Assert.Equal(0, Wait<LoginAck>().Result);
            }

            public void Join(uint gid)
            {
                Send(new JoinGroup.Builder().SetGid(gid).Build());
                Assert.Equal(0, Wait<JoinGroupAck>().Result);
                Voice(new byte[0]);   //makes the relay know this member's voice address
            }

            /// <summary>Takes the voice packets relayed to this member so far and counts them.</summary>
            public int Heard()
            {
                // Drains only the datagrams already queued; those of 12 bytes or fewer, an RTP
                // header with no payload, are not counted.
                int n = 0;
                IPEndPoint from = null;
                while (udp.Available > 0) if (udp.Receive(ref from).Length > 12) n++;
                return n;
            }

            public void Voice(byte[] payload)
            {
                // Wraps the payload in an RTP header for this member's uid, with payload type 103
                // and half the payload length.
                byte[] p = RtpCodec.encode(RtpHeader.NextAudioRtpHeader(uid, 103, (uint)payload.Length / 2), payload, payload.Length);
                udp.Send(p, p.Length, relay);
            }

            public void Send(object m)
            {
                // ToByteArray is found by reflection, so any message type can be passed.
                byte[] body = (byte[])m.GetType().GetMethod("ToByteArray").Invoke(m, null);
                // The packet names the message by its descriptor's full name.
                byte[] packet = Pttpro.packet_encode(TypeName(m.GetType()), body);
                // The lock keeps a Pong sent from the reader thread from interleaving with a
                // test's packet.
                lock (tcp) tcp.GetStream().Write(packet, 0, packet.Length);
            }

            public T Wait<T>(Func<T, bool> match = null)
            {
                DateTime until = DateTime.Now.AddSeconds(10);
                lock (got)
                {
                    while (true)
                    {
                        // Works on a copy of the matching entries, because a match is removed from
                        // got inside the loop; messages that do not match stay for later.
                        foreach (var p in got.Where(x => x.Key == TypeName(typeof(T))).ToList())
                        {
                            T m = ProtoBuf.Serializer.Deserialize<T>(new MemoryStream(p.Value));
                            if (match == null || match(m)) { got.Remove(p); return m; }
                        }
                        TimeSpan left = until - DateTime.Now;
                        if (left <= TimeSpan.Zero) throw new TimeoutException("no " + typeof(T).Name);
                        // Woken by the reader when a message arrives, or at the deadline.
                        Monitor.Wait(got, left);
                    }
                }
            }

            static string TypeName(Type t)
            {
                // FlattenHierarchy also finds the static Descriptor when it is declared on a base
                // type.
                PropertyInfo p = t.GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                return ((MessageDescriptor)p.GetValue(null, null)).FullName;
            }

            void Read()
            {
                byte[] buf = new byte[65536];
                // Number of undecoded bytes at the front of buf; each read appends after them.
                int used = 0;
                // An IOException or ObjectDisposedException, as when Dispose closes the
                // connection, ends the reader quietly.
                try
                {
                    int n;
                    while ((n = tcp.GetStream().Read(buf, used, buf.Length - used)) > 0)
                    {
                        used += n;
                        byte[] body = new byte[buf.Length], type = new byte[64];
                        uint bodyLen, typeLen;
                        int len;
                        // Decodes each whole packet in the buffer; the loop stops when the decoder
                        // returns 0 or less, which leaves a partial packet for the next read.
                        while ((len = Pttpro.packet_decode_to(buf, (uint)used, body, (uint)body.Length, out bodyLen, type, (uint)type.Length, out typeLen, 0)) > 0)
                        {
                            string name = System.Text.Encoding.ASCII.GetString(type, 0, (int)typeLen);
                            // Drops the decoded packet: with used at 100 and a 40-byte packet,
                            // used becomes 60 and bytes 40..99 move to 0..59.
                            Array.Copy(buf, len, buf, 0, used -= len);
                            // Server pings are answered at once and never stored.
                            if (name == ptt.net.Ping.Descriptor.FullName)
                            {
                                Send(new ptt.net.Pong.Builder().Build());
                                continue;
                            }
                            lock (got) { got.Add(new KeyValuePair<string, byte[]>(name, body.Take((int)bodyLen).ToArray())); Monitor.PulseAll(got); }
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }

            public void Dispose()
            {
                tcp.Close();
                udp.Close();
            }
        }
    }

    /// <summary>Runs the job tests in the order of their names (J01, J02, ...).</summary>
    public class PttJobOrder : ITestCaseOrderer
    {
        /// <summary>
        /// Sorting by name works because the job numbers have two digits, so J02 sorts before J10.
        /// </summary>
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }
}
