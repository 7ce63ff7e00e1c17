using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ShanliTech.TCPFrameWork;
using System.Net.Sockets;
using System.Threading;
using System.IO;

using ptt;

using RalvaRo.Common;
using RalvaRo.BLL;
using NAudio.Dsp;
using NAudio.Utils;
using NAudio.Wave;
using NAudio.CoreAudioApi;

using Entity;
using Entity.NewEntity;
using ShanliTech.Json;
using ShanliTech.Utils.Log;
using System.Windows.Forms;
using ptt.rr;
using ptt.push;

namespace RalvaRo
{
    /// <summary>
    /// Each instance owns its own session caches, but the TCP socket, isGotMic, isMemberSpeaking
    /// and dllPath are static and shared by every instance. The audio manager is a single shared
    /// object from AudioManager.GetInstance.
    /// </summary>
    public class eChatMain : IRalvaro, IAudioSet, ILocalSpeak, IPostWorkSheet, IDisposable
    {
        #region 回掉函数
        /// <summary>
        /// Each request event is raised by the matching *Do handler when the server's ack arrives,
        /// not by the request method. The request method's bool is only ClientAction's return, or
        /// false when not connected.
        /// </summary>
        public event EventHandler<LoginEventArgs> OnLogin;
        public event EventHandler<ResultEventArgs> OnLoginOut;
        public event EventHandler<ChangePasswordEventArgs> OnChangePassword;
        public event EventHandler<GroupsEventArgs> OnGetGroups;
        public event EventHandler<DepartmentEventArgs> OnGetDepartments;
        public event EventHandler<QueryMembersEventArgs> OnQueryMembers;
        public event EventHandler<QueryDepartmentMembersEventArgs> OnQueryDepartmentMembers;
        public event EventHandler<CurrentGroupEventArgs> OnEnterGroup;
        public event EventHandler<ResultEventArgs> OnLeftGroup;
        public event EventHandler<ResultEventArgs> OnRequestMic;
        public event EventHandler<ResultEventArgs> OnReleaseMic;
        public event EventHandler<UidsListEventArgs> OnTempCall;
        public event EventHandler<QueryUsersEventArgs> OnQueryUsers;
        public event EventHandler<DispatchEventArgs> OnDispatch;
        public event EventHandler<UidsListEventArgs> OnTakebackMic;
        public event EventHandler<ResultEventArgs> OnPostWorkSheet;

        /// <summary>
        /// Push events are raised for unsolicited server messages routed by handleRecvData, mostly
        /// after the local caches have been updated. Subscribers can therefore read MemberList,
        /// GroupList and OnlineUids already reflecting the change.
        /// </summary>
        public event EventHandler<CurrentGroupEventArgs> PushCurrentGroup;
        public event EventHandler<GroupsChangeEventArgs> PushGroupsChange;
        public event EventHandler<MembersChangeEventArgs> PushMembersChange;
        public event EventHandler<ResultEventArgs> PushLostMic;
        public event EventHandler<ConfigureEventArgs> PushConfigure;
        public event EventHandler<ResultEventArgs> PushKickOut;
        public event EventHandler<MemberOfGroupEventArgs> PushMemberGotMic;
        public event EventHandler<MemberOfGroupEventArgs> PushMemberLostMic;
        public event EventHandler<UsersChangedEventArgs> PushUsersChanged;

        #endregion



        #region 数据成员
        /// <summary>
        /// Set only by the TCP callbacks and cleared by ConnectClose; every request method checks
        /// it and returns false without sending while it is false.
        /// </summary>
        private bool _isConnected = false;                          //判断连接是否成功
        private ClientAction clientAcObj = new ClientAction();      //获取指令集对象

        public MsgUser MyUser { get; set; }                         //当前登录对象
        public MsgConfigure MyConf { get; set; }                    //当前账号配置信息

        /// <summary>
        /// Filled only by GetDepartmentsDo, which clears it first and then stores the whole
        /// returned tree flattened by Did.
        /// </summary>
        public Dictionary<uint, DepartmentEntity> DepartmentList { get; set; }      //部门列表[部门ID，部门信息]
        public Dictionary<uint, MsgGroup> GroupList { get; set; }           //保存所有可以进听的群组[群组ID，MsgGroup]
        /// <summary>
        /// Upserted by every ack or push that carries full user records; no handler removes
        /// entries, so users dropped from groups stay cached.
        /// </summary>
        public Dictionary<uint, MsgUser> MemberList { get; set; }                   //成员列表[用户id，成员信息]
        /// <summary>
        /// A value of 0 means the user is online but in no group. Entries are written only through
        /// AddOnlineUids, and only the offline branch of ReturnGroupMembers deletes one.
        /// </summary>
        public Dictionary<uint, uint> OnlineUids { get; set; }              //在线的用户uid [UID，GID]
        /// <summary>
        /// Replaced per department by QueryDepartmentMembersDo, with online uids at the front.
        /// </summary>
        public Dictionary<uint, List<uint>> DepMemberList { get; set; }     //成员列表[部门ID,uid集合]
        /// <summary>
        /// Replaced per group by ReturnGroupMembers and edited in place by pushMembersChangeDo;
        /// removed groups are dropped by pushGroupsChangeDo.
        /// </summary>
        public Dictionary<uint, List<uint>> GroupMemberList { get; set; }   //成员列表[组ID，uid集合]
        /// <summary>
        /// Set from a JoinGroupAck or a CurrentGroup push and reset by LeftGroupDo; the hotkey,
        /// ReleaseMic and StartRecord all depend on this value.
        /// </summary>
        public uint EnterGroupID { get; set; }                              //当前进入的群组，如果=0无进入群组
        /// <summary>
        /// Set from the group type on a join or CurrentGroup push, set by a successful CallAck, and
        /// cleared by LeftGroupDo.
        /// </summary>
        public bool isTempCall { get; set; }                                //当前进入的群组是否是临时呼叫，如果=true 为临时呼叫，接受MicData麦克数据。
        /// <summary>
        /// UdpIp and UdpPort start as the TCP server address and are replaced by the media endpoint
        /// from a join ack or CurrentGroup push; NewAudio reads them.
        /// </summary>
        public string UdpIp { get; set; }                                   //MIC服务器地址
        public int UdpPort { get; set; }                                    //MIC服务器端口

        public bool isConnected { get { return _isConnected; } }

        internal static TcpCli tcpSocket;//连接指挥服务器的TCP连接

        /// <summary>
        /// Starts 1000 seconds in the past so the first Login passes its one-second throttle.
        /// </summary>
        internal DateTime LoginTime = DateTime.Now.Subtract(TimeSpan.FromSeconds(1000));  //记录登录时间TCPFrameWork


        /// <summary>
        /// recvBuffer collects TCP bytes until whole packets can be decoded, and recvBufferWritePos
        /// is the count of valid bytes at its start. Connect or ReConnected allocate both buffers
        /// and clearRecvBuffer sets them to null, so they must be reallocated before data arrives
        /// after ConnectClose.
        /// </summary>
        private byte[] recvBuffer;
        private byte[] tempBuffer;
        /// <summary>
        /// This is the initial capacity; addDataToRecvBuffer raises it to fit larger bursts and
        /// clearRecvBuffer restores it.
        /// </summary>
        private int maxRecvBufferSize = 40960;
        private int recvBufferWritePos = 0;

        /// <summary>
        /// Replaced by NewAudio on each group join or CurrentGroup push, and set to null by
        /// CloseIntPtr.
        /// </summary>
        private NetChat netchat1;                                            //音频控件

        private AudioManager _audioManager = null;                                   //语音对象
        /// <summary>
        /// Holds the tick count of the last RequestMic as a TimeSpan. Its default of zero makes the
        /// first request's gap huge, so the first request is never throttled.
        /// </summary>
        private TimeSpan RequestMicTime;          //保存申请麦克的时间，判断是否过快

        /// <summary>
        /// Static folder of the loaded assembly, combined with wave file names for the sound cues.
        /// </summary>
        public static string dllPath;                                        //本运行程序路径

        #endregion

        #region 成员对象属性
        /// <summary>
        /// SERVER_IP, SERVER_PORT and ddyRole read and write static Constants fields. Setting them
        /// therefore affects every instance and takes effect at the next Connect or ReConnected.
        /// </summary>
        public string SERVER_IP
        {
            get { return Constants.SERVER_IP; }
            set { Constants.SERVER_IP = value; }
        }

        public int SERVER_PORT
        {
            get { return Constants.TCP_SERVER_PORT; }
            set { Constants.TCP_SERVER_PORT = value; }
        }
        public int ddyRole
        {
            get { return RalvaRo.Common.Constants.ddyRole; }
            set { RalvaRo.Common.Constants.ddyRole = value; }
        }
        #endregion

        #region 构造函数
        public eChatMain()
        {
            //初始化dll的数据结构
            MyUser = new MsgUser();
            MyConf = new MsgConfigure();
            EnterGroupID = 0;
            isTempCall = false;
            DepartmentList = new Dictionary<uint, DepartmentEntity>();
            GroupList = new Dictionary<uint, MsgGroup>();
            MemberList = new Dictionary<uint, MsgUser>();
            OnlineUids = new Dictionary<uint, uint>();
            DepMemberList = new Dictionary<uint, List<uint>>();
            GroupMemberList = new Dictionary<uint, List<uint>>();
             
            // The media endpoint defaults to the TCP server until a group join supplies its own.
            UdpIp = SERVER_IP;
            UdpPort = SERVER_PORT;
            _isConnected = false;

            if (_audioManager == null)
            {
                // GetInstance returns a shared audio manager, so the subscriptions below attach to
                // that shared object.
                _audioManager = AudioManager.GetInstance();
            }

            //注册释放麦克 事件
            _audioManager.OnReleaseMic += new EventHandler<EventArgs>(_AudioManager_OnReleaseMic);
            // The mic is released on the server from the audio manager's OnReleaseMic event, not
            // directly by ReleaseMic.
            _audioManager.OnSpeakRecord += new AudioManager.SpeakRecordHandler(_audioManager_OnSpeakRecord);

            hook_Main = new KeyboardHook.Hocy_Hook();
            hook_Main.OnKeyDown += new KeyEventHandler(hook_Main_OnKeyDown);
            hook_Main.OnKeyUp += new KeyEventHandler(hook_Main_OnKeyUp);
            // Installs the top-row digit 1 as the push-to-talk key. Holding it requests the mic in
            // the current group, and releasing it calls ReleaseMic.
            hook_Main.InstallHook("1");

            //获取本运行程序 路径
            dllPath = this.GetType().Assembly.CodeBase;
            if (!string.IsNullOrEmpty(dllPath))
            {
                int k = dllPath.LastIndexOf('/');
                dllPath = dllPath.Substring(0, k);
            }
            isMemberSpeaking = false;
        }

        private void _audioManager_OnSpeakRecord(object Gid, object createtime, object membername, object filename)
        {
        }


        #endregion
        #region IRalvaro 成员
        
        /// <summary>
        /// 根据成员id获取成员信息，json {"uid":32,"gid":2,"department":3,"name":"test3","audio_enabled":true,"online":false,"role":2}
        /// </summary>
        /// <param name="uidsobj">uids逗号分隔</param>
        /// <returns>json数组对象</returns>
        public string getMemberByID(string uidsobj)
        {
            // Looks up each comma-separated uid in MemberList and serialises the users found as a
            // JSON array with seven keys. Unknown uids are skipped, and an empty or non-numeric
            // entry makes Convert.ToUInt32 throw FormatException. The values come only from the
            // local cache filled by member and user messages.
            JavaScriptArray jarray = new JavaScriptArray();
            string[] uids = uidsobj.Split(',');
            foreach (string uidStr in uids)
            {
                uint uid = Convert.ToUInt32(uidStr);
                if (MemberList.ContainsKey(uid))
                {
                    MsgUser u = MemberList[uid];
                    JavaScriptObject jObj = new JavaScriptObject();
                    jObj.Add("audio_enabled", u.audio_enabled);//true,        
                    jObj.Add("department", u.department);//己
                    jObj.Add("name", u.name);//"test3",
                    jObj.Add("uid", u.uid);//32,
                    jObj.Add("role", u.role); //2,
                    jObj.Add("locationOn", u.locationOn); //2,
                    jObj.Add("online", u.online);//false,
                    jarray.Add(jObj);
                }
            }
            return JavaScriptConvert.SerializeObject(jarray);
        }

        public string getGroupByID(string gidsobj)
        {
            // Same pattern as getMemberByID, over GroupList, emitting gid, name and type for
            // cached groups only.
            JavaScriptArray jarray = new JavaScriptArray();
            string[] gids = gidsobj.Split(',');
            foreach (string gidstr in gids)
            {
                uint gid = Convert.ToUInt32(gidstr);
                if (GroupList.ContainsKey(gid))
                {
                    MsgGroup u = GroupList[gid];
                    JavaScriptObject jObj = new JavaScriptObject();
                    jObj.Add("gid", u.gid);
                    jObj.Add("name", u.name);
                    jObj.Add("type", u.type);
                    jarray.Add(jObj);
                }
            }
            return JavaScriptConvert.SerializeObject(jarray);
        }

        public string getGroupIdbyUserId(string uidobj)
        {
            // Returns the cached group of a user as text. The result is "0" both for a user known
            // to be in no group and for a user missing from OnlineUids; a non-numeric argument
            // throws.
            uint uid = Convert.ToUInt32(uidobj);
            uint gid = 0;
            if (OnlineUids.ContainsKey(uid))
            {
                gid = OnlineUids[uid];
            }
            return gid.ToString();
        }

        /// <summary>
        /// 得到本地保存的所有登录用户的ID，uid1,uid2,uid3
        /// </summary>
        /// <returns></returns>
        public string getAllMembersID()
        {
            // Joins MemberList values in dictionary order, so members 3 and 7 give "3,7"; with no
            // members the result is an empty string.
            string m = "";
            foreach (var item in MemberList)
            {
                m += item.Value.uid + ",";
            }
            if (m != "")
                m = m.TrimEnd(',');
            return m;
        }

        /// <summary>
        /// 选择存储音频文件路径
        /// </summary>
        /// <returns>返回选择的文件路径，如果错误，返回空字符串</returns>
        public string OpenSaveDialog()
        {
            // Shows a modal folder picker on the calling thread. OK returns the chosen path,
            // Cancel returns the literal word Cancel, and any other result returns an empty
            // string.
            FolderBrowserDialog openSave = new FolderBrowserDialog();
            DialogResult result = openSave.ShowDialog();
            if(result==DialogResult.OK)
            {
                string path=openSave.SelectedPath;
                return path;
            }
            if(result==DialogResult.Cancel)
            {
                return "Cancel";
            }
            return "";
        }

        /// <summary>
        /// 当然进入群组名称
        /// </summary>
        /// <returns></returns>
        public string EnterGroupName()
        {
            // Returns the cached name of the current group, or a fixed placeholder text when no
            // group is entered or the group is not in GroupList.
            if (EnterGroupID > 0 && GroupList.ContainsKey(EnterGroupID))
            {
                return GroupList[EnterGroupID].name;
            }
            return "未进入";
        }


        //保存MD5加密获取的密码，用于 重新连接登录时免输入密码。
        private string _myMd5Password = "";
        //已登录时再次登录：先登出，登出的应答不关闭本对象
        private bool _reLogin = false;


        /// <summary>
        /// 登录服务器
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <returns>是否成功登录</returns>
        public bool Login(string userName, string password)
        {
            // The password is trimmed and hashed first, and the hash is stored even if the
            // throttle or the connection check then rejects the call.
            string md5Password = RalvaRo.Common.MD5.md5(password.Trim(), 32);

            this._myMd5Password = md5Password;//保存MD5加密获取的密码，用于 重新连接登录时免输入密码。

            //保护性措施，防止连续登陆
            DateTime prevLoginTime = this.LoginTime;
            // LoginTime is updated before the check, so every call restarts the window. With calls
            // at 0 s, 0.5 s and 1.2 s, the second is rejected (0.5 s gap) and so is the third (0.7
            // s gap from the second).
            LoginTime = DateTime.Now;
            if (DateTime.Now.Subtract(prevLoginTime).TotalSeconds < 1) //具体数值需要商定，过小没有作用，过大影响用户体验
                return false;

            if (this._isConnected)
            {
                // When a user is already logged in, _reLogin tells LogoutDo not to dispose this
                // object when the logout ack arrives. The logout command is sent before the login
                // command, but both go out before either ack returns.
                if (this.MyUser.uid > 0)
                {
                    _reLogin = true;
                    this.LoginOut();
                }
                return clientAcObj.Login(userName.Trim(), md5Password);
            }
            return false;
        }
        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns>是否成功</returns>
        public bool LoginOut()
        {
            // Sends the logout command; unless Login set _reLogin, the ack handler LogoutDo then
            // disposes this whole object.
            if (this._isConnected)
            {
                return clientAcObj.Logout();
            }
            return false;
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="oldpwd">旧密码</param>
        /// <param name="newpwd">新密码</param>
        /// <returns>是否成功</returns>
        public bool ChangePassword(string oldpwd, string newpwd)
        {
            // The checks run in order: blank new password, then the old password against the
            // stored hash, then the connection. The old-password check needs a Login call on this
            // instance, and the first two failures show a message box on the calling thread.
            if (string.IsNullOrEmpty(newpwd.Trim()))
            {
                MessageBox.Show("新密码不能为空或空格。");
                return false;
            }
            if (RalvaRo.Common.MD5.md5(oldpwd.Trim(), 32) != this._myMd5Password)
            {
                MessageBox.Show("原密码错误。");
                return false;
            }

            if (this._isConnected)
            {
                // The trimmed passwords are handed to ClientAction; on success ChangePasswordDo
                // replaces the stored hash with the value the ack returns.
                return clientAcObj.ChangePassword(oldpwd.Trim(), newpwd.Trim());
            }
            return false;
        }

        /// <summary>
        /// 请求指定部门信息
        /// </summary>
        /// <param name="did">部门ID</param>
        /// <returns>是否成功</returns>
        public bool GetDepartments(uint did)
        {
            // The reply arrives as QueryDepartmentTreeAck and is handled by GetDepartmentsDo,
            // which rebuilds DepartmentList.
            if (this._isConnected)
            {
                return clientAcObj.GetDepartments(did);
            }
            return false;
        }
        /// <summary>
        /// 请求队列信息
        /// </summary>
        /// <returns>是否成功</returns>
        public bool GetGroups()
        {
            if (this._isConnected)
            {
                // The reply is handled by GetGroupsDo, which adds only groups not already cached.
                return clientAcObj.GetGroups();
            }
            return false;
        }
        /// <summary>
        /// 进入并监听队列
        /// </summary>
        /// <param name="gid">队列ID</param>
        /// <returns>是否成功</returns>
        public bool EnterGroup(uint gid)
        {
            if (this._isConnected)
            {
                // The ack goes to EnterGroupDo, which records the group and its media endpoint and
                // then rebuilds and starts audio.
                return clientAcObj.EnterGroup(gid);
            }
            return false;
        }

        /// <summary>
        /// 进入默认监听队列
        /// </summary>
        /// <returns>是否成功</returns>
        public bool EnterDefaultGroup()
        {
            bool result = false;
            // default_group comes from the login ack or the latest Reconfigured push; with 0
            // nothing is sent and false is returned.
            if (MyConf.default_group > 0)
            {
                result = this.EnterGroup(MyConf.default_group);
            }
            return result;
        }
        /// <summary>
        /// 退出队列
        /// </summary>
        /// <param name="gid">队列ID</param>
        /// <returns>是否成功</returns>
        public bool LeftGroup(uint gid)
        {
            // Local audio is stopped before the request, so it stops even when not connected or
            // when the server refuses the leave.
            Exit();
            if (this._isConnected)
            {                
                return clientAcObj.LeftGroup(gid);
            }
            return false;
        }
        /// <summary>
        /// 获取队列中所有成员
        /// </summary>
        /// <param name="gidsobj">队列ID，逗号分隔</param>
        /// <returns>是否成功</returns>
        public bool QueryMembers(string gidsobj)
        {
            // Parses comma-separated group ids, so "4,9" becomes {4, 9}; the array named dids
            // carries group ids, and the reply is handled by ReturnGroupMembers.
            var strs = gidsobj.Split(',');
            uint[] dids = new uint[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                dids[i] = Convert.ToUInt32(strs[i]);
            }
            if (this._isConnected)
            {
                return clientAcObj.QueryMembers(dids);
            }
            return false;
        }

        public bool QueryMembers(uint gid)
        {
            if (this._isConnected)
            {
                return clientAcObj.GetGroupMembers(gid);
            }
            return false;
        }

        /// <summary>
        /// 查询部门成员
        /// </summary>
        /// <param name="dids">部门ID</param>
        /// <returns>是否成功</returns>
        public bool QueryDepartmentMembers(uint[] dids)
        {
            if (this._isConnected)
            {
                // The reply is handled by QueryDepartmentMembersDo, which replaces each returned
                // department's uid list.
                return clientAcObj.QueryDepartmentMembers(dids);
            }
            return false;
        }
        /// <summary>
        /// 查询用户列表
        /// </summary>
        /// <param name="gid">队列ID,为0或<0 查询所有，大于0查询指定队列</param>
        /// <param name="uids">用户ID列表</param>
        /// <returns>是否成功</returns>
        public bool QueryUsers(uint gid, uint[] uids)
        {
            if (this._isConnected)
            {
                // The reply is handled by QueryUsersDo, which upserts every returned user into
                // MemberList.
                return clientAcObj.QueryUsers(gid, uids);
            }
            return false;
        }
        public bool RequestMic(uint gid)
        {

            if (this._isConnected)
            {

                // The gap is measured in ticks since the previous call. A press 300 ms after the
                // last one is refused with the lost-mic cue, and because RequestMicTime is updated
                // first, a third press 300 ms later is refused too.
                TimeSpan ts = new TimeSpan(DateTime.Now.Ticks);
                double timeSpan = ts.Subtract(RequestMicTime).TotalMilliseconds;
                RequestMicTime = ts;

                //防止过时间点击按钮，
                if (timeSpan < 500) //微软文档中，手动（mouseUp）的话最快500毫秒。
                {
                    System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                    sp.SoundLocation = Path.Combine(dllPath, "lostMic.wav");
                    sp.Load();
                    sp.Play();
                    sp.Dispose();
                    return false;
                }

                // Capture starts before the request is sent. If the ack refuses the mic,
                // RequestMicDo discards the outgoing audio with StopRecordPlayOut.
                this.StartRecord();
                return clientAcObj.RequestMIC(gid);
            }
            return false;
        }
        public bool ReleaseMic(uint gid)
        {
            // Only stops local capture and returns true while in a group. The server release is
            // sent later from _AudioManager_OnReleaseMic, always for EnterGroupID.
            if (this.EnterGroupID > 0)
            {
                this.StopRecord();
                return true;
            }

            return false;
        }
        void _AudioManager_OnReleaseMic(object sender, EventArgs e)
        {
            // Releases the mic of the current group and clears isGotMic, so a later LostMic push
            // does not stop capture or replay the lost-mic cue.
            if (this._isConnected)
            {
                clientAcObj.ReleaseMIC(EnterGroupID);
                isGotMic = false;
            }
        }

        /// <summary>
        /// 临时呼叫,呼叫客户并等待呼叫客户应答,ChatCom回调OnTempCall.
        /// </summary>
        /// <param name="uidsobj">客户ID列表</param>
        /// <returns></returns>
        public bool TempCall(string uidsobj)
        {
            // The caller's own uid is appended as the last entry, so "5,7" from user 2 sends {5,
            // 7, 2}; MyUser.uid is whatever the last successful login set.
            var strs = uidsobj.Split(',');
            uint[] uids = new uint[strs.Length + 1];
            for (int i = 0; i < strs.Length; i++)
            {
                uids[i] = Convert.ToUInt32(strs[i]);
            }
            uids[uids.Length - 1] = this.MyUser.uid;

            if (this._isConnected)
            {

                return clientAcObj.TempCall(uids);
            }
            return false;
        }

        /// <summary>
        /// 将客户拉入会话
        /// </summary>
        /// <param name="gid">会话ID</param>
        /// <param name="uidsobj">客户ID</param>
        /// <returns></returns>

        public bool Dispatch(uint gid, string uidsobj)
        {
            // Sends the parsed uids with the target group; on success DispatchDo maps each
            // dispatched uid to that group in OnlineUids.
            var strs = uidsobj.Split(',');
            uint[] uids = new uint[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                uids[i] = Convert.ToUInt32(strs[i]);
            }

            if (this._isConnected)
            {
                return clientAcObj.Dispatch(uids, gid);
            }
            return false;
        }

        /// <summary>
        /// 强拆麦克
        /// </summary>
        /// <param name="uid">uid</param>
        /// <returns></returns>
        public bool TakebackMic(uint uid)
        {
            if (this._isConnected)
            {

                return clientAcObj.TakebackMic(uid);
            }
            return false;
        }


        /// <summary>
        /// 批量禁止/允许成员是否可以说话
        /// </summary>
        /// <param name="uidsobj">"uid1,uid2,uid3"</param>
        /// <param name="audio_enabled">禁止=false，允许=true</param>
        /// <returns></returns>
        public bool ConfigureUser(string uidsobj, bool audio_enabled)
        {
            var strs = uidsobj.Split(',');
            uint[] uids = new uint[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                uids[i] = Convert.ToUInt32(strs[i]);
            }
            if (this._isConnected)
            {
                // The second argument is always true here; only audio_enabled varies between
                // calls.
                return clientAcObj.ConfigureUser(uids, true, audio_enabled);
            }
            return false;
        }


        /// <summary>
        /// 批量禁止/允许成员是否可以上报位置
        /// </summary>
        /// <param name="uidsobj">"uid1,uid2,uid3"</param>
        /// <param name="switchLocation">禁止=false，允许=true</param>
        /// <returns></returns>
        public bool ConfigureUserLocation(string uidsobj, bool switchLocation)
        {
            var strs = uidsobj.Split(',');
            uint[] uids = new uint[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                uids[i] = Convert.ToUInt32(strs[i]);
            }
            // isConnected returns _isConnected, so this check matches the other request methods.
            if (this.isConnected)
            {
                return clientAcObj.ConfigureUserLocation(uids, switchLocation);
            }
            return false;
        }

        #region IPostWorkSheet 成员
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="ContentText">文本信息</param>
        /// <param name="AudioData">语音数据</param>
        public bool PostWorkSheet(string phone, string ContentText, byte[] AudioData, uint[] uids)
        {
            // PostContentText and PostAudioData both reach this method with an empty phone;
            // PostWorksheetDo reports the ack result.
            if (this._isConnected)
            {
                return clientAcObj.PostWorkSheet(phone, ContentText, AudioData, uids);
            }
            return false;
        }



        #endregion

        #endregion

        #region 音频控制

        /// <summary>
        /// 创建语音对象
        /// </summary>
        public void NewAudio()
        {
            try
            {
                // The previous NetChat is told to exit before a new one replaces it, and the audio
                // manager receives the current uid and name.
                Exit();
                netchat1 = new NetChat(8000);
                netchat1.UID = this.MyUser.uid;
                _audioManager.MyUid = this.MyUser.uid;
                _audioManager.MyName = this.MyUser.name;
                // Falls back to the TCP server address when no join has supplied a media endpoint
                // yet; setup exceptions are logged rather than thrown.
                if (UdpIp == null || UdpPort == 0)
                {
                    UdpIp = SERVER_IP; UdpPort = SERVER_PORT;
                }
                netchat1.SetRemoteIPEnd(UdpIp, UdpPort);//设置UDP上传地址
            }
            catch (Exception e)
            {
                AppLogger.Instance.Log.Error("初始化语音模块错误。" + e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// 开始监听，调用前须创建NewAudio，并设置UdpIp、UdpPort
        /// </summary>
        public void Listen()
        {
            // Listen, Exit, StopRecord and the record helpers below do nothing until NewAudio has
            // created netchat1.
            if (netchat1 != null)
            {
                netchat1.Listen();
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void Exit()
        {
            if (netchat1 != null)
            {
                netchat1.Exit();
            }
        }

        /// <summary>
        /// 开始向队列发语音
        /// </summary>
        public void StartRecord()
        {
            try
            {
                if (netchat1 != null)
                {
                    // Exceptions from the audio layer are logged, not thrown, so RequestMic still
                    // sends its request after a capture failure.
                    netchat1.StartRecord(EnterGroupID, EnterGroupID);
                }
            }
            catch (Exception e)
            {
                AppLogger.Instance.Log.Error(e.Message + e.StackTrace);
            }
        }
        /// <summary>
        /// 停止向队列发语音
        /// </summary>
        public void StopRecord()
        {
            if (netchat1 != null)
            {
                netchat1.StopAudioRecord();
            }
        }

        /// <summary>
        /// 退出时必须 清除内存
        /// </summary>
        public void CloseIntPtr()
        {
            // Disposes the shared audio manager and drops both references. Afterwards every method
            // that touches _audioManager, such as StartPlay, StopPlay and the member mic pushes,
            // would dereference null, so Dispose calls this only after StopPlay.
            _audioManager.Dispose();
            _audioManager = null;
            netchat1 = null;
        }

        //通过 滴滴UI界面，播放 bFile语音文件
        public void startPalyRecord(byte[] bFile)
        {
            if (netchat1 != null)
            {
                netchat1.startPalyRecord(bFile);
            }
        }
        //通过 滴滴UI界面，导出 语音文件bFile 到路径名 filePath
        public void OutRecord(byte[] bFile, string filePath)
        {
            if (netchat1 != null)
            {
                netchat1.OutRecord(bFile, filePath);
            }
        }


        #endregion
        #region TCP连接错误 和重连机制


        /// <summary>
        /// 第一次连接
        /// </summary>
        public void Connect()
        {
            //每次连接要清0   
            this.recvBuffer = new byte[this.maxRecvBufferSize];
            // Fresh buffers are allocated before the socket exists, so the first datagram always
            // has somewhere to go.
            this.tempBuffer = new byte[this.maxRecvBufferSize];
            this.recvBufferWritePos = 0;

            //初始化 连接信息
            initTcpClient();
            // initTcpClient has just replaced the static socket. The connection outcome arrives
            // later through tcpSocket_ConnectedServer or tcpSocket_ConnectedServerFailed, which
            // set _isConnected.
            initConnect();
        }

        /// <summary>
        /// 通讯错误，要进行重连
        /// </summary>
        public void ReConnected()
        {
            // Closes and clears the old socket first. ConnectClose also sets the buffers to null,
            // so they are reallocated below before the new socket can deliver data.
            ConnectClose();

            //每次连接要清0   
            this.recvBuffer = new byte[this.maxRecvBufferSize];
            this.tempBuffer = new byte[this.maxRecvBufferSize];
            this.recvBufferWritePos = 0;

            //初始化 连接信息
            initTcpClient();

            //开始重连
            try
            {
                if (!tcpSocket.IsConnected)
                {
                    // Uses the three-argument Connect overload. A thrown exception is only logged,
                    // and the outcome otherwise arrives through the socket events.
                    tcpSocket.Connect(Constants.SERVER_IP, Constants.TCP_SERVER_PORT, true);
                }
            }
            catch (Exception e)
            {
                AppLogger.Instance.Log.Error("重新连接错误" + e.Message + e.StackTrace);
            }

        }

        /// <summary>
        /// 关闭连接的客户端socket
        /// </summary>
        public void ConnectClose()
        {
            if (tcpSocket != null)
            {
                // The socket is static, so closing it here also ends the connection for any other
                // instance using it.
                tcpSocket.Close();
                tcpSocket = null;
            }
            this._isConnected = false;
            this.clearRecvBuffer();
        }

        #endregion
        /// <summary>
        /// 增加回掉
        /// </summary>
        public event EventHandler<ResultEventArgs> OnConnected;

        #region 内部实现

        /// <summary>
        /// 初始化socket
        /// </summary>
        private void initTcpClient()
        {
            // Builds a new socket and wires its six callbacks to this instance. Because the field
            // is static, the instance that connected last receives all traffic.
            tcpSocket = null; //先清0，以防 第二次reset
            tcpSocket = new TcpCli();
            tcpSocket.Resovlver = null;
            tcpSocket.ConnectedServer += new NetEvent(tcpSocket_ConnectedServer);
            tcpSocket.ConnectedTestServer += new NetEvent(tcpSocket_ConnectedTestServer);
            tcpSocket.ConnectedServerFailed += new NetEventConnectServerFail(tcpSocket_ConnectedServerFailed);
            tcpSocket.DisConnectedServer += new NetEvent(tcpSocket_DisConnectedServer);
            tcpSocket.ReceivedDatagram += new NetEvent(tcpSocket_ReceivedDatagram);
            tcpSocket.OnSocketError += new NetEvent(tcpSocket_OnSocketError);  //通讯错误产生的异常
        }
        /// <summary>
        /// 连接
        /// </summary>
        private void initConnect()
        {
            if (!tcpSocket.IsConnected)
            {
                tcpSocket.Connect(Constants.SERVER_IP, Constants.TCP_SERVER_PORT);
            }

        }


        void tcpSocket_ConnectedServerFailed(object sender, Exception e)
        {
            // All three failure callbacks follow one pattern: clear the flag, raise OnConnected
            // with result 1 and a text reason, then abort the heartbeat thread, waiting up to 100
            // ms. The field is nulled so the next successful connect creates a new thread, because
            // an aborted Thread cannot be started again.
            this._isConnected = false;
            ResultEventArgs args = new ResultEventArgs();
            args.result = 1; //1是断开
            args.remark = "网络连接失败";
            if (OnConnected != null)
            {
                OnConnected(this, args);
            }
            if (heartThread != null)
            {
                heartThread.Abort();
                heartThread.Join(100);
                heartThread = null;
            }
        }

        void tcpSocket_ConnectedServer(object sender, NetEventArgs e)
        {
            // Both success callbacks raise OnConnected with result 0 and start the heartbeat as a
            // background thread, which does not keep the process alive. The IsAlive test avoids
            // starting a thread that is already running.
            this._isConnected = true;
            ResultEventArgs args = new ResultEventArgs();
            args.result = 0;
            args.remark = "网络已连接";
            if (OnConnected != null)
            {
                OnConnected(this, args);
            }

            //开启 心跳线程
            if (heartThread == null)
            {
                heartThread = new Thread(SendHeart);
            }
            if (!heartThread.IsAlive)
            {
                heartThread.IsBackground = true;
                heartThread.Start();
            }
        }

        void tcpSocket_ConnectedTestServer(object sender, NetEventArgs e)
        {
            // Same handling as tcpSocket_ConnectedServer, for the test-server connection callback.
            this._isConnected = true;
            ResultEventArgs args = new ResultEventArgs();
            args.result = 0;
            args.remark = "网络已连接";
            if (OnConnected != null)
            {
                OnConnected(this, args);
            }

            //开启 心跳线程
            if (heartThread == null)
            {
                heartThread = new Thread(SendHeart);
            }
            if (!heartThread.IsAlive)
            {
                heartThread.IsBackground = true;
                heartThread.Start();
            }
        }

        void tcpSocket_DisConnectedServer(object sender, NetEventArgs e)
        {
            this._isConnected = false;
            ResultEventArgs args = new ResultEventArgs();
            args.result = 1; //1是断开
            args.remark = "网络已断开";
            if (OnConnected != null)
            {
                OnConnected(this, args);
            }
            if (heartThread != null)
            {
                heartThread.Abort();
                heartThread.Join(100);
                heartThread = null;
            }
        }

        void tcpSocket_OnSocketError(object sender, NetEventArgs e)
        {
            // Unlike the other failure paths, a socket error also closes the socket and drops
            // buffered data through ConnectClose before OnConnected is raised.
            this._isConnected = false;
            //关闭 非 正常连接
            ConnectClose();

            ResultEventArgs args = new ResultEventArgs();
            args.result = 1; //1是断开
            args.remark = "网络异常";
            if (OnConnected != null)
            {
                OnConnected(this, args);
            }
            if (heartThread != null)
            {
                heartThread.Abort();
                heartThread.Join(100);
                heartThread = null;
            }
        }




        private void addDataToRecvBuffer(byte[] data)
        {
            // Locked on this instance. When the bytes do not fit, the buffer grows to exactly the
            // needed size: 40 000 buffered plus 2 000 new gives 42 000, and maxRecvBufferSize
            // follows so later checks use the new capacity.
            lock (this)
            {
                if (this.recvBufferWritePos + data.Length > this.maxRecvBufferSize)
                {
                    Array.Resize(ref this.recvBuffer, this.recvBufferWritePos + data.Length);
                    this.maxRecvBufferSize = this.recvBufferWritePos + data.Length;
                }
                Array.Copy(data, 0, recvBuffer, this.recvBufferWritePos, data.Length);
                this.recvBufferWritePos += data.Length;
            }
        }

        private void removeDataFromRecvBuffer(int length)
        {
            // Drops the first length bytes by copying the rest through tempBuffer to the front.
            // With 100 buffered and 30 consumed, the last 70 bytes move to offset 0 and the write
            // position becomes 70; asking for more than is buffered changes nothing.
            if (this.recvBufferWritePos - length < 0)
            {
                return;
            }
            tempBuffer = new byte[this.recvBufferWritePos - length];
            Array.Copy(this.recvBuffer, length, tempBuffer, 0, this.recvBufferWritePos - length);
            Array.Copy(tempBuffer, 0, recvBuffer, 0, this.recvBufferWritePos - length);
            this.recvBufferWritePos -= length;
            tempBuffer = null;
        }

        private void tcpSocket_ReceivedDatagram(object sender, NetEventArgs e)
        {
            try
            {
                // Exceptions from decoding or any handler are logged here. The packet being
                // handled is already removed, and packets still buffered behind it wait for the
                // next datagram.
                byte[] recvbuffer = e.Client.DatagramByte;

                handleRecvData(recvbuffer);

            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error("接收数据时出错" + ex.Message + ex.StackTrace);
            }

        }

        private void handleRecvData(byte[] buffer)
        {
            // Appends the new bytes, then decodes as many whole packets as the buffer holds; the
            // bytes of an incomplete packet stay for the next call.
            addDataToRecvBuffer(buffer);
            byte[] outdata;
            byte[] outtype;
            while (true)
            {
                // The payload buffer is sized to everything buffered, and the type name may take
                // up to 50 bytes; the decoder reports the lengths it used through outdatalen and
                // outtypelen.
                outdata = new byte[recvBufferWritePos];
                outtype = new byte[50];
                uint outdatalen;
                uint outtypelen;

                int decodelen = ptt.Pttpro.packet_decode_to(recvBuffer, (uint)recvBufferWritePos, outdata, (uint)outdata.Length, out outdatalen, outtype, (uint)outtype.Length, out outtypelen, 0);

                // Zero or less ends the loop and leaves the remaining bytes buffered. A positive
                // result is treated as the number of input bytes this packet used.
                if (decodelen <= 0)
                {
                    break;
                }
                byte[] outtypebytes = new byte[outtypelen];
                Array.Copy(outtype, outtypebytes, outtypebytes.Length);
                // The type name is read with the system default encoding and trailing NULs are
                // trimmed before it is compared with protobuf full message names below.
                string type = System.Text.Encoding.Default.GetString(outtypebytes).TrimEnd('\0');

                // The payload is cut to its reported length, because outdata is larger and its
                // unused tail would otherwise be parsed as message bytes.
                byte[] m_data = new byte[outdatalen];
                Array.Copy(outdata, m_data, m_data.Length);

                // Consumed bytes are removed before dispatch, so a handler that throws does not
                // cause this packet to be handled again.
                removeDataFromRecvBuffer(decodelen);
                #region 接收
                // Acks go to the *Do handlers and pushes to the push*Do handlers; a type not
                // listed here is consumed and ignored.
                if (type == ptt.rr.LoginAck.Descriptor.FullName)
                {
                    LoginDo(m_data);
                }
                else if (type == ptt.rr.LogoutAck.Descriptor.FullName)
                {
                    LogoutDo(m_data);
                }
                else if (type == ptt.rr.QueryDepartmentTreeAck.Descriptor.FullName)
                {
                    GetDepartmentsDo(m_data);
                }
                else if (type == ptt.rr.QueryGroupAck.Descriptor.FullName)
                {
                    GetGroupsDo(m_data);
                }
                else if (type == ptt.rr.QueryMembersAck.Descriptor.FullName)
                {
                    QueryMembersDo(m_data);
                }
                else if (type == ptt.rr.QueryDepartmentMembersAck.Descriptor.FullName)
                {
                    QueryDepartmentMembersDo(m_data);
                }
                else if (type == ptt.rr.JoinGroupAck.Descriptor.FullName)
                {
                    EnterGroupDo(m_data);
                }
                else if (type == ptt.rr.LeaveGroupAck.Descriptor.FullName)
                {
                    LeftGroupDo(m_data);
                }
                else if (type == ptt.rr.RequestMicAck.Descriptor.FullName)
                {
                    RequestMicDo(m_data);
                }
                else if (type == ptt.rr.ReleaseMicAck.Descriptor.FullName)
                {
                    ReleaseMicDo(m_data);
                }
                else if (type == ptt.rr.CallAck.Descriptor.FullName)
                {
                    TempCallDo(m_data);
                }
                else if (type == ptt.rr.QueryUsersAck.Descriptor.FullName)
                {
                    QueryUsersDo(m_data);
                }
                else if (type == ptt.rr.ChangePasswordAck.Descriptor.FullName)
                {
                    ChangePasswordDo(m_data);
                }
                else if (type == ptt.rr.DispatchAck.Descriptor.FullName)
                {
                    DispatchDo(m_data);
                }
                else if (type == ptt.rr.TakeMicAck.Descriptor.FullName)
                {
                    TakeBackMicDo(m_data);
                }
                else if (type == ptt.rr.PostWorksheetAck.Descriptor.FullName)
                {
                    PostWorksheetDo(m_data);
                }
                else if (type == ptt.push.CurrentGroup.Descriptor.FullName)
                {
                    pushCurrentGroupDo(m_data);
                }
                else if (type == ptt.push.GroupListChanged.Descriptor.FullName)
                {
                    pushGroupsChangeDo(m_data);
                }
                else if (type == ptt.push.Kickout.Descriptor.FullName)
                {
                    pushKickOutDo(m_data);
                }
                else if (type == ptt.push.LostMic.Descriptor.FullName)
                {
                    pushLostMicDo(m_data);
                }
                else if (type == ptt.push.MemberGetMic.Descriptor.FullName)
                {
                    pushMemberGotMicDo(m_data);
                }
                else if (type == ptt.push.MemberLostMic.Descriptor.FullName)
                {
                    pushMemberLostMicDo(m_data);
                }
                else if (type == ptt.push.MembersChanged.Descriptor.FullName)
                {
                    pushMembersChangeDo(m_data);
                }
                else if (type == ptt.push.Reconfigured.Descriptor.FullName)
                {
                    pushConfigureDo(m_data);
                }
                else if (type == ptt.push.UsersChanged.Descriptor.FullName)
                {
                    pushUsersChangedDo(m_data);
                }
                else if (type == ptt.net.Ping.Descriptor.FullName)
                {
                    // A server Ping is answered with Pong straight away, in addition to the
                    // periodic HeartBeat from SendHeart.
                    this.clientAcObj.Pong();
                }

                #endregion
            }
        }

        private void clearRecvBuffer()
        {
            // Called from ConnectClose: the buffers become null and the capacity returns to its
            // initial size, so Connect or ReConnected must reallocate before data is received.
            recvBuffer = null;
            tempBuffer = null;
            maxRecvBufferSize = 40960;
            recvBufferWritePos = 0;
        }



        #region 推送消息
        /// <summary>
        /// 推送当前队列
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void pushCurrentGroupDo(byte[] parserBuf)
        {
            try
            {
                // Handles the server placing this user in a group. The group's type sets
                // isTempCall only when the group is already cached; otherwise the previous value
                // stays. EnterGroupID, the user's own OnlineUids entry and the media endpoint are
                // then set, and audio is rebuilt and started before PushCurrentGroup is raised.
                ptt.push.CurrentGroup.Builder cg = new ptt.push.CurrentGroup.Builder();
                cg.MergeFrom(parserBuf);
                ptt.push.CurrentGroup mm = cg.Build();

                CurrentGroupEventArgs e = new CurrentGroupEventArgs();
                e.Gid = mm.Gid;
                // The endpoint is cast to int for NumberToIP, whose masking gives the right dotted
                // form even when the cast value is negative.
                e.ip = BLL.common.NumberToIP((int)(mm.Ip));
                e.Port = mm.Port;
                e.remark = mm.Reason;
                if (GroupList.ContainsKey(e.Gid))
                {
                    if (GroupList[e.Gid].type == (int)ChatGroupType.Temporary)
                    {
                        this.isTempCall = true;
                    }
                    else
                    {
                        this.isTempCall = false;
                    }
                }
                this.EnterGroupID = e.Gid;
                this.AddOnlineUids(this.MyUser.uid, e.Gid);
                this.UdpIp = e.ip;
                this.UdpPort = (int)e.Port;
                this.NewAudio();
                this.Listen();

                if (PushCurrentGroup != null)
                {
                    PushCurrentGroup(this, e);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }


        }

        /// <summary>
        /// 推送群组信息改变
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void pushGroupsChangeDo(byte[] parserBuf)
        {
            // Updated groups are upserted into GroupList, and removed groups are dropped from both
            // GroupList and GroupMemberList. OnlineUids entries pointing at a removed group are
            // kept. With no try/catch here, a parse error propagates to
            // tcpSocket_ReceivedDatagram, which logs it.
            ptt.push.GroupListChanged.Builder gs = new ptt.push.GroupListChanged.Builder();
            gs.MergeFrom(parserBuf);
            ptt.push.GroupListChanged groupslist = gs.Build();

            GroupsChangeEventArgs args = new GroupsChangeEventArgs();

            List<MsgGroup> UpdateGroupList = new List<MsgGroup>();
            JavaScriptArray UpdateGroupJSonList = new JavaScriptArray();
            JavaScriptArray RmGroupJSonList = new JavaScriptArray();
            foreach (ptt.Group g in groupslist.UpdateGroupsList)
            {
                MsgGroup d = BLL.common.TurnToMsgGroup(g);
                AddGroupList(d.gid, d);
                UpdateGroupList.Add(d);
                //构造json
                JavaScriptObject jObj1 = new JavaScriptObject();
                jObj1.Add("gid", d.gid);
                jObj1.Add("name", d.name);//"普通",
                jObj1.Add("type", d.type);
                UpdateGroupJSonList.Add(jObj1);

            }
            args.UpdateGroupsList = UpdateGroupList;

            args.RmGroupsList = new List<uint>(groupslist.RmGroupsList);

            foreach (uint bd in args.RmGroupsList)
            {
                JavaScriptObject jObj1 = new JavaScriptObject();
                jObj1.Add("gid", bd);
                RmGroupJSonList.Add(jObj1);

                GroupList.Remove(bd);
                GroupMemberList.Remove(bd);
            }
            if (PushGroupsChange != null)
            {
                PushGroupsChange(this, args);
            }
        }

        /// <summary>
        /// 推送被管理员踢出，不管你是否登录此队列
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void pushKickOutDo(byte[] parserBuf)
        {
            ptt.push.Kickout.Builder builder = new ptt.push.Kickout.Builder();
            builder.MergeFrom(parserBuf);
            ptt.push.Kickout k = builder.Build();

            ResultEventArgs args = new ResultEventArgs();
            args.remark = k.Reason;

            // The logged-in identity is replaced with a fresh MsgUser before PushKickOut. The
            // connection and _isConnected are left as they are.
            MyUser = new MsgUser();

            if (PushKickOut != null)
            {
                PushKickOut(this, args);
            }
        }

        /// <summary>
        /// Static. It is true from a successful RequestMicAck until the audio manager's release
        /// event or a LostMic push, and only pushLostMicDo reads it.
        /// </summary>
        public static bool isGotMic = false;
        /// <summary>
        /// 推送 给自己 麦克解释(可能有你不知道的原因 保留麦克权，通过此函数提示)
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void pushLostMicDo(byte[] parserBuf)
        {
            // The stop and cue apply only when this client held the mic; the message is parsed
            // afterwards, so a malformed message still stops capture.
            if (isGotMic)
            {
                StopRecord();
                System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                sp.SoundLocation = Path.Combine(dllPath, "lostMic.wav");
                sp.Load();
                sp.Play();
                sp.Dispose();
            }
            ptt.push.LostMic.Builder builder = new ptt.push.LostMic.Builder();
            builder.MergeFrom(parserBuf);
            ptt.push.LostMic mm = builder.Build();

            ResultEventArgs args = new ResultEventArgs();
            // Here result carries the group id, not a status code.
            args.result = (int)mm.Gid;
            args.remark = mm.Reason;
            isGotMic = false;

            if (this.PushLostMic != null)
            {
                this.PushLostMic(this, args);
            }
        }

        /// <summary>
        /// Static. It is set by the MemberGetMic and MemberLostMic pushes before the own-uid check,
        /// so it also changes when a push concerns this user.
        /// </summary>
        public static bool isMemberSpeaking; //control recordLinstener Save Audio
        /// <summary>
        /// 推送 其他人 获得麦克
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void pushMemberGotMicDo(byte[] parserBuf)
        {
            try
            {          
                isMemberSpeaking = true;
                ptt.push.MemberGetMic.Builder builder = new ptt.push.MemberGetMic.Builder();
                builder.MergeFrom(parserBuf);
                ptt.push.MemberGetMic mm = builder.Build();

                MemberOfGroupEventArgs args = new MemberOfGroupEventArgs();
                args.Gid = mm.Gid;
                args.Uid = mm.Uid;
                // A push about this user's own mic ends here: no cue, no playback change, no event
                // and no NetChat call.
                if (args.Uid == MyUser.uid) return;

                System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                sp.SoundLocation = Path.Combine(dllPath, "memberGotMic.wav");
                sp.Load();
                sp.Play();
                sp.Dispose();
                //播放 成员发言
                this._audioManager.waveOutPaused();

                // Output is paused, any local capture is stopped, and playback is restarted so the
                // other member's speech is heard. StartPlay and PlayPostAudioData use the same
                // sequence.
                if (_audioManager.recording)
                {
                    this._audioManager.recording = false;
                    this._audioManager.waveIn.StopRecording();
                }
                this._audioManager.waveOutPlay();

                if (this.PushMemberGotMic != null)
                {
                    this.PushMemberGotMic(this, args);
                }
                // netchat1 is told only about members already cached in MemberList, and only once
                // a NetChat exists.
                if (MemberList.ContainsKey(mm.Uid) && netchat1 != null)
                {
                    this.netchat1.MemberGotMic(mm.Gid, mm.Uid);//用于完成记录语音
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// 推送 其他人 丢失麦克
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void pushMemberLostMicDo(byte[] parserBuf)
        {
            try
            {                
                isMemberSpeaking = false;
                ptt.push.MemberLostMic.Builder builder = new ptt.push.MemberLostMic.Builder();
                builder.MergeFrom(parserBuf);
                ptt.push.MemberLostMic mm = builder.Build();

                MemberOfGroupEventArgs args = new MemberOfGroupEventArgs();
                args.Gid = mm.Gid;
                args.Uid = mm.Uid;
                if (args.Uid == MyUser.uid) return;

                //进行语音播放
                if (MemberList.ContainsKey(mm.Uid))
                {
                    // Unlike the got-mic push, this creates a missing NetChat so that
                    // MemberLostMic can receive the member's cached name.
                    if (netchat1 == null)
                        this.NewAudio();
                    this.netchat1.MemberLostMic(mm.Gid, mm.Uid, MemberList[mm.Uid].name);//把收到的录音写入到文件中，并记录到数据库
                }

                if (this.PushMemberLostMic != null)
                {
                    this.PushMemberLostMic(this, args);
                }
                //播放 麦克声音结束
                System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                // The end cue plays after PushMemberLostMic has been raised; any exception before
                // this point skips the cue and is logged.
                sp.SoundLocation = Path.Combine(dllPath, "memberLostMic.wav");
                sp.Load();
                sp.Play();
                sp.Dispose();

            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }

        }


        /// <summary>
        /// Applies each group's membership changes to the caches. Joined uids are mapped to the
        /// group in OnlineUids, and left uids are set to 0 only if still recorded in that group.
        /// Removed uids leave GroupMemberList, and updated users are appended to the group's list,
        /// upserted in MemberList and mapped to the group. PushMembersChange then receives the
        /// converted changes, and parse errors propagate to the receive handler.
        /// </summary>
        internal void pushMembersChangeDo(byte[] parserBuf)
        {
            ptt.push.MembersChanged.Builder builder = new ptt.push.MembersChanged.Builder();
            builder.MergeFrom(parserBuf);
            ptt.push.MembersChanged mm = builder.Build();

            List<MsgMemberChanged> list = new List<MsgMemberChanged>();
            foreach (var d in mm.ChangesList)
            {
                //构造json
                JavaScriptArray joinarr = new JavaScriptArray();
                JavaScriptArray leftarr = new JavaScriptArray();
                JavaScriptArray rmarr = new JavaScriptArray();
                JavaScriptArray updatearr = new JavaScriptArray();

                MsgMemberChanged m = BLL.common.TurnToMsgMemberChanged(d);
                list.Add(m);

                uint gid = m.gid;
                #region add
                foreach (uint item in m.joined_members)
                {
                    AddOnlineUids(item, gid);
                    //构造json
                    JavaScriptObject jObj1 = new JavaScriptObject();
                    jObj1.Add("uid", item);//32,  
                    joinarr.Add(jObj1);
                }
                #endregion

                #region left
                foreach (uint item in m.left_members)
                {
                    if (OnlineUids.ContainsKey(item))
                    {
                        // For example, uid 5 leaving group 3 while OnlineUids records it in group
                        // 8 keeps the entry at 8, so a newer move is not undone.
                        if (OnlineUids[item] == gid)
                        {
                            AddOnlineUids(item, 0);
                        }

                        //构造json
                        JavaScriptObject jObj1 = new JavaScriptObject();
                        jObj1.Add("uid", item);//32,
                        leftarr.Add(jObj1);
                    }
                }
                #endregion

                #region 移除
                foreach (uint item in m.rm_members)
                {
                    if (GroupMemberList.ContainsKey(gid))
                    {
                        GroupMemberList[gid].Remove(item);
                    }

                    //构造json
                    JavaScriptObject jObj1 = new JavaScriptObject();
                    jObj1.Add("uid", item);//32,
                    rmarr.Add(jObj1);
                }
                #endregion

                #region 更新
                foreach (MsgUser item in m.update_members)
                {
                    // When the group has no cached list, a new list holding just this uid is
                    // stored; otherwise the uid is appended to the existing list, which is stored
                    // back under the same key.
                    List<uint> uids = new List<uint>();
                    if (GroupMemberList.ContainsKey(gid))
                    {
                        uids = GroupMemberList[gid];
                    }
                    uids.Add(item.uid);
                    AddGroupMemberList(gid, uids);

                    AddMemberList(item.uid, item);
                    // Every updated member is mapped to this group, whatever its online flag.
                    AddOnlineUids(item.uid, gid);
                    //构造json
                    JavaScriptObject jObj1 = new JavaScriptObject();
                    jObj1.Add("uid", item.uid);//32,     
                    jObj1.Add("audio_enabled", item.audio_enabled);//true,
                    jObj1.Add("locationOn", item.locationOn); //false,
                    jObj1.Add("name", item.name); //"test3",
                    jObj1.Add("online", item.online); //true,
                    jObj1.Add("role", item.role); //2,
                    jObj1.Add("department", item.department);//3
                    updatearr.Add(jObj1);
                }
                #endregion
              
            }           

            {
                MembersChangeEventArgs args = new MembersChangeEventArgs();
                args.ChangesList = list;
                if (this.PushMembersChange != null)
                {
                    this.PushMembersChange(this, args);
                }
            }
        }
        /// <summary>
        /// 推送参数改变通知
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void pushConfigureDo(byte[] parserBuf)
        {
            ptt.push.Reconfigured.Builder builder = new ptt.push.Reconfigured.Builder();
            builder.MergeFrom(parserBuf);
            ptt.push.Reconfigured c = builder.Build();

            ConfigureEventArgs args = new ConfigureEventArgs();
            MsgConfigure conf = BLL.common.TurnToMsgConfigure(c.Conf);
            args.Conf = conf;
            // MyConf is replaced, so EnterDefaultGroup uses the new default group from now on.
            this.MyConf = conf;

            if (this.PushConfigure != null)
            {
                this.PushConfigure(this, args);
            }
        }

        /// <summary>
        /// Each changed user replaces its MemberList entry; OnlineUids and the group and department
        /// lists are not touched.
        /// </summary>
        internal void pushUsersChangedDo(byte[] parserBuf)
        {
            ptt.push.UsersChanged.Builder builder = new ptt.push.UsersChanged.Builder();
            builder.MergeFrom(parserBuf);
            ptt.push.UsersChanged c = builder.Build();

            UsersChangedEventArgs args = new UsersChangedEventArgs();

            List<MsgUser> UsersList = new List<MsgUser>();//推送changed
            JavaScriptArray jarr = new JavaScriptArray();
            foreach (ptt.User g in c.UsersList)
            {
                MsgUser m = BLL.common.TurnToMsgUser(g);
                UsersList.Add(m);
                //构造json
                JavaScriptObject jObj1 = new JavaScriptObject();
                jObj1.Add("uid", m.uid);//32,
                jObj1.Add("audio_enabled", m.audio_enabled);//true,
                jObj1.Add("locationOn", m.locationOn);
                jObj1.Add("name", m.name);//test3",
                jObj1.Add("online", m.online);//true,
                jObj1.Add("role", m.role);//:2,
                jObj1.Add("department", m.department);//3 }
                jarr.Add(jObj1);
                this.AddMemberList(m.uid, m);
            }
            args.UsersList = UsersList;

            if (this.PushUsersChanged != null)
            {
                this.PushUsersChanged(this, args);
            }
        }







        #endregion

        /// <summary>
        /// 处理用户登录返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void LoginDo(byte[] parserBuf)
        {
            // On success, the ack's user record and configuration become MyUser and MyConf, and
            // the audio manager receives the uid and name. On failure the stored hash is cleared,
            // so ChangePassword fails until Login is called again, and What carries the reason.
            // OnLogin is raised either way.
            LoginEventArgs args = new LoginEventArgs();
            ptt.rr.LoginAck.Builder login = new ptt.rr.LoginAck.Builder();
            login.MergeFrom(parserBuf);
            ptt.rr.LoginAck loginAck = login.Build();
            args.result = loginAck.Result;
            JavaScriptArray jarray = new JavaScriptArray();
            JavaScriptObject jObj1 = new JavaScriptObject();
            if (loginAck.Result == Constants.E_SUCCESS)
            {
                this.MyUser = BLL.common.TurnToMsgUser(loginAck.Self);//自己
                MsgConfigure conf = BLL.common.TurnToMsgConfigure(loginAck.Conf);

                args.conf = conf;
                args.self = MyUser;
                ///保存MsgConfigure
                this.MyConf = conf;

                jObj1.Add("audio_enabled", MyUser.audio_enabled);//true,
                jObj1.Add("department", MyUser.department);//0,
                jObj1.Add("name", MyUser.name);//":"",
                jObj1.Add("uid", MyUser.uid);//0}
                jObj1.Add("role", MyUser.role);//0,

                jarray.Add(jObj1);

                _audioManager.MyUid = MyUser.uid;
                _audioManager.MyName = MyUser.name;
            }
            else
            {
                _myMd5Password = "";
                args.what = loginAck.What;
            }

            if (OnLogin != null)
            {
                OnLogin(this, args);
            }
        }
        /// <summary>
        /// 处理用户登出返回信息
        /// </summary>
        /// <param name="parserBuf"></param>
        internal void LogoutDo(byte[] parserBuf)
        {
            ptt.rr.LogoutAck.Builder logout = new ptt.rr.LogoutAck.Builder();
            logout.MergeFrom(parserBuf);
            ptt.rr.LogoutAck loginoutAck = logout.Build();

            ResultEventArgs args = new ResultEventArgs();
            args.result = loginoutAck.Result;
            if (OnLoginOut != null)
            {
                OnLoginOut(this, args);
            }
            // A plain logout disposes this object after the event: the hotkey filter is removed,
            // audio and TCP are closed, and the calling thread's message loop is ended. A relogin
            // only clears the flag.
            if (_reLogin) _reLogin = false;
            else Dispose();
        }
        /// <summary>
        /// 处理获取组织机构返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void GetDepartmentsDo(byte[] parserBuf)
        {
            try
            {
                // On success the whole DepartmentList is rebuilt from the returned tree: the root
                // is stored, then departmentUpdate adds every descendant by its Did. Only groups
                // attached directly to the root are added to GroupList. Any exception is logged,
                // and OnGetDepartments is then not raised.
                JavaScriptArray jaGroup = new JavaScriptArray();
                ptt.rr.QueryDepartmentTreeAck.Builder query = new ptt.rr.QueryDepartmentTreeAck.Builder();
                query.MergeFrom(parserBuf);
                ptt.rr.QueryDepartmentTreeAck q = query.Build();
                DepartmentEventArgs args = new DepartmentEventArgs();

                args.result = q.Result;
                if (q.Result == Constants.E_SUCCESS)
                {
                    ptt.Department d = q.Department;
                    DepartmentEntity dEntity = BLL.common.TurnToMsgDepartment(d);

                    args.Department = dEntity;
                    if (DepartmentList == null)
                    {
                        DepartmentList = new Dictionary<uint, DepartmentEntity>();
                    }
                    else
                    {
                        DepartmentList.Clear();
                    }
                    DepartmentEntity mydepartment = args.Department;
                    AddDepartmentList(mydepartment.Did, mydepartment);

                    //递归，保存部门
                    departmentUpdate(mydepartment.SubDepartmentList);

                    //保存队列
                    foreach (MsgGroup g in dEntity.ChatGroupList)
                    {
                        AddGroupList(g.gid, g);
                        //构造json
                        JavaScriptObject jObj1 = new JavaScriptObject();
                        jObj1.Add("gid", g.gid);
                        jObj1.Add("name", g.name);//"普通",
                        jObj1.Add("type", g.type);
                        jaGroup.Add(jObj1);
                    }
                }

                if (OnGetDepartments != null)
                {
                    OnGetDepartments(this, args);
                }
            }
            catch (Exception e)
            {
                AppLogger.Instance.Log.Error(e.Message + e.StackTrace);
            }
        }
        /// <summary>
        /// 处理获取队列返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void GetGroupsDo(byte[] parserBuf)
        {
            JavaScriptArray jaGroup = new JavaScriptArray();
            ptt.rr.QueryGroupAck.Builder query = new ptt.rr.QueryGroupAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.QueryGroupAck queryGroupAck = query.Build();

            GroupsEventArgs args = new GroupsEventArgs();
            args.result = queryGroupAck.Result;
            // Only groups not yet in GroupList are converted, cached and reported. With groups 1
            // and 2 cached and an ack listing 2 and 3, args.groups holds only 3, and group 2 keeps
            // its cached record.
            if (queryGroupAck.Result == Constants.E_SUCCESS)
            {
                List<MsgGroup> groups = new List<MsgGroup>();
                foreach (ptt.Group g in queryGroupAck.GroupsList)
                {
                    if (!GroupList.ContainsKey(g.Gid))
                    {
                        MsgGroup m = BLL.common.TurnToMsgGroup(g);

                        AddGroupList(m.gid, m);

                        groups.Add(m);
                        //构造json
                        JavaScriptObject jObj1 = new JavaScriptObject();
                        jObj1.Add("gid", m.gid);
                        jObj1.Add("name", m.name);//"普通",
                        jObj1.Add("type", m.type);
                        jaGroup.Add(jObj1);
                    }
                }
                args.groups = groups;
            }

            if (OnGetGroups != null)
            {
                OnGetGroups(this, args);
            }
        }
        /// <summary>
        /// 处理获取组队成员返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void QueryMembersDo(byte[] parserBuf)
        {
            // Invoke runs ReturnGroupMembers synchronously on the receiving thread, just like a
            // direct call.
            delegateReturn md = new delegateReturn(ReturnGroupMembers);
            md.Invoke(parserBuf);
        }
        private delegate void delegateReturn(byte[] parserBuf);
        /// <summary>
        /// For each returned group, members are upserted into MemberList and their online state is
        /// reconciled into OnlineUids. The group's uid list is rebuilt with in-group online users
        /// first, and every uid in ingroups is mapped to the group. OnQueryMembers is raised even
        /// when the result is not success.
        /// </summary>
        private void ReturnGroupMembers(byte[] parserBuf)
        {
            ptt.rr.QueryMembersAck.Builder query = new ptt.rr.QueryMembersAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.QueryMembersAck q = query.Build();
            QueryMembersEventArgs e = new QueryMembersEventArgs();
            e.result = q.Result;
            if (q.Result == Constants.E_SUCCESS)
            {
                //填充成员列表
                //遍历返回队列传过来的成员
                List<MsgGroupMembers> gmlist = new List<MsgGroupMembers>();
                foreach (var d in q.MembersList)//这个队列的所有成员
                {
                    MsgGroupMembers m = BLL.common.TurnToMsgGroupMembers(d);
                    gmlist.Add(m);
                    //构造json
                    JavaScriptArray jarray = new JavaScriptArray();

                    List<uint> ingroup = new List<uint>();
                    foreach (MsgUser item in m.members)
                    {
                        //构造json
                        JavaScriptObject jObj1 = new JavaScriptObject();
                        jObj1.Add("uid", item.uid);//32,     
                        jObj1.Add("audio_enabled", item.audio_enabled);//true,
                        jObj1.Add("locationOn", item.locationOn); //false,
                        jObj1.Add("name", item.name); //"test3",
                        jObj1.Add("online", item.online); //true,
                        jObj1.Add("gid", d.Gid);//gid
                        jObj1.Add("role", item.role); //2,
                        jObj1.Add("department", item.department);//3
                        jarray.Add(jObj1);

                        AddMemberList(item.uid, item);

                        // An online member listed in ingroups is mapped to this group. An online
                        // member not listed there is set to 0 only if no entry exists yet, so a
                        // mapping to another group survives. An offline member's entry is removed.
                        if (item.online == true)
                        {
                            if (m.ingroups.Contains(item.uid))
                            {
                                AddOnlineUids(item.uid, m.gid);
                            }
                            else if (!OnlineUids.ContainsKey(item.uid))
                            {
                                AddOnlineUids(item.uid, 0);
                            }
                        }
                        else
                        {
                            OnlineUids.Remove(item.uid);
                        }

                        // Insert(0) reverses the order of the front part: members A, B, C, where A
                        // and C are online in the group and B is offline, give C, A, B. This list
                        // holds every returned member, not only those in ingroups.
                        if (item.online == true && m.ingroups.Contains(item.uid))
                        {
                            ingroup.Insert(0, item.uid);//在线成员多插于数组前面 
                        }
                        else
                        {
                            ingroup.Add(item.uid);
                        }
                    }
                    // Uids in ingroups are mapped to the group even when they were not in the
                    // returned member list.
                    foreach (uint uid in m.ingroups)
                    {
                        AddOnlineUids(uid, m.gid);
                    }
                    AddGroupMemberList(m.gid, ingroup);
                }
                e.GroupMemberList = gmlist;
            }
            if (this.OnQueryMembers != null)
            {
                this.OnQueryMembers(this, e);
            }
        }
        /// <summary>
        /// 处理获取部门成员返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void QueryDepartmentMembersDo(byte[] parserBuf)
        {
            ptt.rr.QueryDepartmentMembersAck.Builder query = new ptt.rr.QueryDepartmentMembersAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.QueryDepartmentMembersAck q = query.Build();

            QueryDepartmentMembersEventArgs e = new QueryDepartmentMembersEventArgs();
            e.result = q.Result;
            if (q.Result == Constants.E_SUCCESS)
            {
                List<DepartmentMembers> dmlist = new List<DepartmentMembers>();
                foreach (var d in q.MembersList)
                {
                    DepartmentMembers m = BLL.common.TurnToDepartmentMembers(d);
                    dmlist.Add(m);
                    // Uses the same online-first ordering as group members, but an offline user's
                    // OnlineUids entry is kept, and an online user is added with 0 only when
                    // absent.
                    List<uint> ingroup = new List<uint>();
                    foreach (MsgUser item in m.MembersList)
                    {
                        AddMemberList(item.uid, item);
                        if (item.online == true)
                        {
                            ingroup.Insert(0, item.uid);//在线成员多插于数组前面 
                            if (!OnlineUids.ContainsKey(item.uid))
                            {
                                AddOnlineUids(item.uid, 0);
                            }
                        }
                        else
                        {
                            ingroup.Add(item.uid);
                        }
                    }
                    // The department's uid list is replaced, not merged.
                    AddDepMemberList(m.did, ingroup);
                }
                e.DepMembersList = dmlist;
            }

            if (this.OnQueryDepartmentMembers != null)
            {
                this.OnQueryDepartmentMembers(this, e);
            }
        }
        /// <summary>
        /// 处理进入队列返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void EnterGroupDo(byte[] parserBuf)
        {
            ptt.rr.JoinGroupAck.Builder query = new ptt.rr.JoinGroupAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.JoinGroupAck q = query.Build();
            CurrentGroupEventArgs e = new CurrentGroupEventArgs();
            e.result = q.Result;
            // On success isTempCall follows the cached group's type, and it is left unchanged when
            // the group is not cached.
            if (q.Result == Constants.E_SUCCESS)
            {
                e.Gid = q.Gid;
                e.ip = BLL.common.NumberToIP((int)(q.Ip));
                e.Port = q.Port;
                if (GroupList.ContainsKey(e.Gid))
                {
                    if (GroupList[e.Gid].type == (int)ChatGroupType.Temporary)
                    {
                        this.isTempCall = true;
                    }
                    else
                    {
                        this.isTempCall = false;
                    }
                }
                this.EnterGroupID = e.Gid;
                this.AddOnlineUids(this.MyUser.uid, e.Gid);
                this.UdpIp = e.ip;
                this.UdpPort = (int)e.Port;
            }

            if (this.OnEnterGroup != null)
            {
                this.OnEnterGroup(this, e);
            }

            // NewAudio and Listen run for both outcomes; after a refused join they use the UdpIp
            // and UdpPort already stored.
            this.NewAudio();
            this.Listen();


        }
        /// <summary>
        /// 处理退出队列返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void LeftGroupDo(byte[] parserBuf)
        {
            ptt.rr.LeaveGroupAck.Builder query = new ptt.rr.LeaveGroupAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.LeaveGroupAck q = query.Build();

            ResultEventArgs e = new ResultEventArgs();
            e.result = q.Result;
            if (q.Result == Constants.E_SUCCESS)
            {
                // On success the left group's id is passed as remark text, the current group is
                // cleared, and this user is mapped to group 0.
                e.remark = q.Gid.ToString();
                isTempCall = false;//只要离开群，将保证不离开临时呼叫
                EnterGroupID = 0;
                this.AddOnlineUids(this.MyUser.uid, 0);
            }

            if (this.OnLeftGroup != null)
            {
                this.OnLeftGroup(this, e);
            }
        }
        /// <summary>
        /// 处理申请麦克返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void RequestMicDo(byte[] parserBuf)
        {
            ptt.rr.RequestMicAck.Builder query = new ptt.rr.RequestMicAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.RequestMicAck q = query.Build();

            ResultEventArgs e = new ResultEventArgs();
            e.result = q.Result;

            // Success marks this client as mic holder for pushLostMicDo and
            // _AudioManager_OnReleaseMic and plays the got-mic cue. Refusal discards the audio
            // that RequestMic began capturing and plays the lost-mic cue.
            if (q.Result == Constants.E_SUCCESS) //申请麦克成功
            {
                e.remark = q.Gid.ToString();
                isGotMic = true;
                System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                sp.SoundLocation = Path.Combine(dllPath, "memberGotMic.wav");
                sp.Load();
                sp.Play();
                sp.Dispose();
            }
            else //申报麦克不成功
            {
                netchat1.StopRecordPlayOut();//清除发送语音缓冲区

                //播放 不允许说话
                System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                sp.SoundLocation = Path.Combine(dllPath, "lostMic.wav");
                sp.Load();
                sp.Play();
                sp.Dispose();
            }

            if (this.OnRequestMic != null)
            {
                this.OnRequestMic(this, e);
            }
        }
        /// <summary>
        /// 处理释放麦克返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void ReleaseMicDo(byte[] parserBuf)
        {
            ptt.rr.ReleaseMicAck.Builder query = new ptt.rr.ReleaseMicAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.ReleaseMicAck q = query.Build();

            ResultEventArgs e = new ResultEventArgs();
            e.result = q.Result;
            // The tweet cue marks a confirmed release; a failed release only raises OnReleaseMic.
            if (q.Result == Constants.E_SUCCESS) //释放麦克成功
            {
                e.remark = q.Gid.ToString();
                System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                sp.SoundLocation = Path.Combine(dllPath, "tweet.wav");
                sp.Load();
                sp.Play();
                sp.Dispose();
            }

            if (this.OnReleaseMic != null)
            {
                this.OnReleaseMic(this, e);
            }
        }
        /// <summary>
        /// 处理临时呼叫返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void TempCallDo(byte[] parserBuf)
        {
            ptt.rr.CallAck.Builder query = new ptt.rr.CallAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.CallAck q = query.Build();

            UidsListEventArgs e = new UidsListEventArgs();
            e.result = q.Result;
            e.UidsList = new List<uint>();
            JavaScriptArray jarr = new JavaScriptArray();
            // Success sets isTempCall before any join ack or CurrentGroup push for the call
            // arrives; the uid list from the ack is copied into the event.
            if (q.Result == Constants.E_SUCCESS)
            {
                foreach (uint uid in q.UidsList)
                {
                    //构造json
                    JavaScriptObject jObj1 = new JavaScriptObject();
                    jObj1.Add("uid", uid);
                    jarr.Add(jObj1);
                    e.UidsList.Add(uid);
                }
                isTempCall = true;
            }

            if (this.OnTempCall != null)
            {
                this.OnTempCall(this, e);
            }
        }
        /// <summary>
        /// 处理查询当前登录用户返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void QueryUsersDo(byte[] parserBuf)
        {
            ptt.rr.QueryUsersAck.Builder query = new ptt.rr.QueryUsersAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.QueryUsersAck q = query.Build();

            QueryUsersEventArgs args = new QueryUsersEventArgs();
            args.result = q.Result;
            // Returned users are upserted into MemberList, and OnlyOnline and Department are
            // copied from the ack into the event.
            if (q.Result == Constants.E_SUCCESS)
            {
                args.OnlyOnline = q.OnlyOnline;
                args.Department = q.Department;
                List<MsgUser> UserList = new List<MsgUser>();
                foreach (ptt.User item in q.UsersList)
                {

                    MsgUser m = BLL.common.TurnToMsgUser(item);
                    UserList.Add(m);
                    AddMemberList(m.uid, m);
                }
                args.UsersList = UserList;
            }

            if (this.OnQueryUsers != null)
            {
                this.OnQueryUsers(this, args);
            }
        }
        /// <summary>
        /// 处理修改密码返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void ChangePasswordDo(byte[] parserBuf)
        {
            ptt.rr.ChangePasswordAck.Builder query = new ptt.rr.ChangePasswordAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.ChangePasswordAck q = query.Build();

            ChangePasswordEventArgs args = new ChangePasswordEventArgs();
            args.result = q.Result;
            // The stored hash becomes whatever Password the ack carries, so the next
            // ChangePassword compares the old password's MD5 against that value.
            if (q.Result == Constants.E_SUCCESS)
            {
                _myMd5Password = q.Password;//保存MD5加密获取的密码，用于 重新连接登录时免输入密码。
                args.Password = q.Password;
            }

            if (this.OnChangePassword != null)
            {
                this.OnChangePassword(this, args);
            }
        }
        /// <summary>
        /// 处理呼叫成员返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void DispatchDo(byte[] parserBuf)
        {
            string uids = "";
            DispatchEventArgs args = new DispatchEventArgs();
            ptt.rr.DispatchAck.Builder query = new ptt.rr.DispatchAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.DispatchAck q = query.Build();
            args.result = q.Result;
            args.gid = q.Gid;
            // On success each dispatched uid is mapped to the target group in OnlineUids, and only
            // then is DispatchedUidsList set.
            if (q.Result == Constants.E_SUCCESS)
            {
                args.DispatchedUidsList = new List<uint>(q.DispatchedUidsList);
                foreach (uint uid in q.DispatchedUidsList)
                {
                    if (uids == "") uids = uid.ToString();
                    else uids += "," + uid.ToString();

                    AddOnlineUids(uid, args.gid);
                }
            }

            if (this.OnDispatch != null)
            {
                this.OnDispatch(this, args);
            }
        }
        /// <summary>
        /// 处理强拆麦克返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void TakeBackMicDo(byte[] parserBuf)
        {
            UidsListEventArgs args = new UidsListEventArgs();
            ptt.rr.TakeMicAck.Builder query = new ptt.rr.TakeMicAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.TakeMicAck q = query.Build();
            args.result = q.Result;

            args.UidsList = new List<uint>();
            JavaScriptArray jarray = new JavaScriptArray();
            if (q.Result == Constants.E_SUCCESS)
            {
                foreach (uint item in q.UidsList)
                {
                    //构造json
                    JavaScriptObject jObj1 = new JavaScriptObject();
                    jObj1.Add("uid", item);
                    jarray.Add(jObj1);
                    args.UidsList.Add(item);
                }
            }

            if (this.OnTakebackMic != null)
            {
                this.OnTakebackMic(this, args);
            }
        }

        /// <summary>
        /// 处理发送工作单返回的信息
        /// </summary>
        /// <param name="parserBuf">返回信息</param>
        internal void PostWorksheetDo(byte[] parserBuf)
        {
            ptt.rr.PostWorksheetAck.Builder query = new ptt.rr.PostWorksheetAck.Builder();
            query.MergeFrom(parserBuf);
            ptt.rr.PostWorksheetAck q = query.Build();

            // The event args are built only when there is a subscriber.
            if (this.OnPostWorkSheet != null)
            {
                ResultEventArgs args = new ResultEventArgs();
                args.result = q.Result;
                this.OnPostWorkSheet(this, args);
            }
        }

        /// <summary>
        /// 添加组织机构
        /// </summary>
        /// <param name="did"></param>
        /// <param name="department"></param>
        private void AddDepartmentList(uint did, DepartmentEntity department)
        {
            // Upsert: an existing Did is overwritten, so when a Did repeats in the tree, the entry
            // visited last by the depth-first walk is kept.
            if (DepartmentList == null)
            {
                DepartmentList = new Dictionary<uint, DepartmentEntity>();
            }
            if (DepartmentList.ContainsKey(did))
            {
                DepartmentList[did] = department;
                return;
            }
            DepartmentList.Add(did, department);
        }

        /// <summary>
        /// 递归添加部门子成员
        /// </summary>
        /// <param name="list"></param>
        private void departmentUpdate(List<DepartmentEntity> list)
        {
            // Walks the converted tree depth-first, with recursion depth equal to the department
            // nesting depth.
            foreach (DepartmentEntity item in list)
            {
                AddDepartmentList(item.Did, item);
                departmentUpdate(item.SubDepartmentList);//递归
            }
        }

        /// <summary>
        /// 添加队列
        /// </summary>
        /// <param name="gid"></param>
        /// <param name="group"></param>
        private void AddGroupList(uint gid, MsgGroup group)
        {
            if (GroupList == null)
            {
                GroupList = new Dictionary<uint, MsgGroup>();
            }
            // Upsert by gid: a newer group record replaces the cached one whole.
            if (GroupList.ContainsKey(gid))
            {
                GroupList[gid] = group;
                return;
            }
            GroupList.Add(gid, group);
        }

        /// <summary>
        /// 添加队列成员
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="user"></param>
        private void AddMemberList(uint uid, MsgUser user)
        {
            // Upsert by uid: the whole MsgUser is replaced, so fields from an earlier record are
            // never merged in.
            if (MemberList.ContainsKey(uid))
            {
                MemberList[uid] = user;
                return;
            }
            MemberList.Add(uid, user);
        }
        /// <summary>
        /// 保存用户当前队列
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="gid"></param>
        private void AddOnlineUids(uint uid, uint gid)
        {
            // Upsert by uid; storing 0 keeps the user listed as online but in no group.
            if (OnlineUids.ContainsKey(uid))
            {
                OnlineUids[uid] = gid;
                return;
            }
            OnlineUids.Add(uid, gid);
        }
        /// <summary>
        /// 保存队列
        /// </summary>
        /// <param name="did"></param>
        /// <param name="uids"></param>
        private void AddDepMemberList(uint did, List<uint> uids)
        {
            // This helper and AddGroupMemberList store the list object itself, so later in-place
            // edits such as pushMembersChangeDo's appends show through the dictionary.
            if (DepMemberList.ContainsKey(did))
            {
                DepMemberList[did] = uids;
                return;
            }
            DepMemberList.Add(did, uids);
        }
        /// <summary>
        /// 保存队列成员
        /// </summary>
        /// <param name="gid"></param>
        /// <param name="uids"></param>
        private void AddGroupMemberList(uint gid, List<uint> uids)
        {
            if (GroupMemberList.ContainsKey(gid))
            {
                GroupMemberList[gid] = uids;
                return;
            }
            GroupMemberList.Add(gid, uids);
        }

        #region 全局热键设定
        private KeyboardHook.Hocy_Hook hook_Main;
        private void hook_Main_OnKeyDown(object o, System.Windows.Forms.KeyEventArgs e)
        {
            // A key press requests the mic only while a group is entered.
            if (this.EnterGroupID > 0)
                this.RequestMic(this.EnterGroupID);
        }

        private void hook_Main_OnKeyUp(object o, System.Windows.Forms.KeyEventArgs e)
        {
            // Key release always calls ReleaseMic, which does nothing when no group is entered.
            this.ReleaseMic(this.EnterGroupID);
        }
        #endregion
        #endregion

        #region ILocalSpeak 成员
        /// <summary>
        /// 开关本地语音存储
        /// </summary>
        public bool LocalRecordEnable
        {
            // Reads and writes a static NetChat flag, so it applies to every NetChat, including
            // ones NewAudio creates later.
            set { NetChat.RecordEnable = value; }
            get { return NetChat.RecordEnable; }
        }

        public int MicDevsNum
        {
            get
            {
                // Returns the input device count; as a side effect, GetMicDevID picks a mixer and
                // unmutes its mic.
                int num = MixerControl.waveInGetNumDevs();
                GetMicDevID();
                return num;
            }
        }
        public int _MixerID = -1;
        private int GetMicDevID()
        {
            // Picks the first mixer that reports a mic recording volume other than -1 and unmutes
            // its mic. If none does, _MixerID keeps its previous value, which is -1 at the start.
            int mixerCount = MixerControl.mixerGetNumDevs();
            for (int mixerIndex = 0; mixerIndex < mixerCount; mixerIndex++)
            {
                int micVolume = MixerControl.GetMicRecordVolume(mixerIndex); //一个机子上有2个设备返回音量，而另一个为-1，还没找到原因。
                if (micVolume > -1)
                {
                    _MixerID = mixerIndex;
                    MixerControl.SetMicMute(_MixerID, false);
                    break;
                }
            }
            return _MixerID;
        }

        public int PlayDevsNum
        {
            get
            {
                // Counts output devices and selects the first mixer whose main volume reads other
                // than -1, setting its wave-out volume and unmuting it; _PlayerID stays unchanged
                // when none qualifies.
                int num = MixerControl.waveOutGetNumDevs();
                int mixerCount = MixerControl.mixerGetNumDevs();
                for (int mixerIndex = 0; mixerIndex < mixerCount; mixerIndex++)
                {
                    int mainVolume = MixerControl.GetMainVolume(mixerIndex); //一个机子上有N个设备返回音量，而另一个为-1，还没找到原因。
                    if (mainVolume > -1)
                    {
                        _PlayerID = mixerIndex;
                        MixerControl.SetWaveOutVolume(_PlayerID, 100);
                        MixerControl.SetMainMute(_PlayerID, false);
                        break;
                    }
                }
                return num;
            }
        }
        public int _PlayerID = -1;

        /// <summary>
        /// 获取麦克电平,请通过MicDevsNum检查是否至少有一个可用的麦克风。
        /// </summary>
        /// <returns></returns>
        public int GetMicVolume()
        {
            // Re-selects the mixer on every call, so a newly reporting device is picked up; -1 is
            // returned when no mixer qualifies.
            GetMicDevID();
            if (_MixerID == -1)
            {
                int num = MicDevsNum;
            }
            int volume = -1;
            if (_MixerID > -1)
            {
                volume = MixerControl.GetMicRecordVolume(this._MixerID);
            }
            return volume;
        }
        /// <summary>
        /// 设置麦克电平
        /// </summary>
        /// <param name="value"></param>
        public void SetMicVolume(int value)
        {
            // The mixer receives one more than the argument, so 50 is set as 51. When no mixer is
            // chosen yet, reading MicDevsNum runs the selection first. SetPlayVolume follows the
            // same pattern.
            value++;
            if (_MixerID == -1)
            {
                int num = MicDevsNum;
            }            
            if (_MixerID > -1)
            {
                MixerControl.SetMicRecordVolume(this._MixerID, value);
            }
        }

        public int GetPlayVolume()
        {
            // Unlike GetMicVolume, this selects a mixer only when none has been chosen yet.
            if (_PlayerID == -1)
            {
                int num = PlayDevsNum;
            }
            int volume = -1;
            if (_PlayerID > -1)
            {
                volume = MixerControl.GetMainVolume(this._PlayerID);
            }
            return volume;
        }
        public void SetPlayVolume(int value)
        {
            value++;
            if (_PlayerID == -1)
            {
                int num = PlayDevsNum;
            }            
            if (_PlayerID > -1)
            {
                MixerControl.SetMainVolume(this._PlayerID, value);
            }
        }

        /// <summary>
        /// 分页显示发言记录数
        /// </summary>
        /// <param name="groupID">群组ID，默认当前群组</param>
        /// <param name="timestr">发言时间</param>
        /// <param name="speakerName">发言成员</param>
        /// <param name="pageIndex">显示页，从0开始。</param>
        /// <param name="pageCount">总页数</param>
        /// <returns>结果为JSON对象{f:[],o:{}}，f标示Files,o标示配置信息Option，格式为{id:filename, n:showName,min:minTime,max:maxTime,t:, u:}</returns>
        public string GetRecordList(uint groupID, string timestr, string speakerName, int pageIndex, out int pageCount)
        {
            DateTime createtime;
            // An unparsable time leaves createtime at DateTime.MinValue, which is then passed to
            // the query.
            DateTime.TryParse(timestr, out createtime);
            return SqliteHelp.QuerySpeakRecord(groupID, createtime, speakerName, pageIndex, out pageCount);
        }

        /// <summary>
        /// 获得最后一次主讲人语音信息
        /// </summary>
        /// <param name="groupID">群组ID</param>
        /// <returns>JSON {t:语音发布时间,f:语音文件名，n:发布者}</returns>
        public string GetLastRecord(uint groupID)
        {
            return SqliteHelp.GetLastRecord(groupID);
        }

        //播放文件，先停止所有音频
        public void StartPlay(string filename)
        {
            this._audioManager.waveOutPaused();
            if (_audioManager.recording)
            {
                this._audioManager.recording = false;
                this._audioManager.waveIn.StopRecording();
            }
            this._audioManager.waveOutPlay();
            // filename is passed by ref and may be changed by ReadFile, and only the first
            // returned blob is played.
            List<byte[]> streamlist = SqliteHelp.ReadFile(ref filename);

            //file(n byte) = size(4 byte)+n byte
            if (streamlist.Count > 0)
            {
                byte[] all_data = streamlist[0];//所有语音数据打包在一个文件中
                try
                {

                    // The blob is a sequence of frames, each a 4-byte length read by BitConverter
                    // in machine byte order followed by that many bytes. On a little-endian
                    // machine, 03 00 00 00 followed by three bytes is one 3-byte frame handed to
                    // EvrcDecode. A truncated frame makes Array.Copy throw, and the exception is
                    // logged.
                    int pp = 0;
                    while (pp < all_data.Length)
                    {
                        byte[] psize = new byte[4];
                        Array.Copy(all_data, pp, psize, 0, 4);
                        int presize = BitConverter.ToInt32(psize, 0);
                        byte[] pdatabytes = new byte[presize];
                        pp += 4;
                        Array.Copy(all_data, pp, pdatabytes, 0, presize);
                        pp += presize;
                        this._audioManager.EvrcDecode(pdatabytes);//下载语音后直接通过解释播放
                    }

                    // PlayEndPush runs on a thread-pool thread and only sleeps for PlayTimeSpan,
                    // so StartPlay returns without waiting for playback.
                    playEndDelegate end = new playEndDelegate(PlayEndPush);
                    end.BeginInvoke(null, null);
                }
                catch (Exception e)
                {
                    AppLogger.Instance.Log.Error(e.Message + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// 停止播放，清除播放缓冲区其余数据
        /// </summary>
        public void StopPlay()
        {
            this._audioManager.waveOutStop();
        }

        public bool DelFile(string filenames)
        {
            List<string> filelist = new List<string>();
            if (string.IsNullOrEmpty(filenames))
            {
                return false;
            }
            // Names are split on commas and passed on unchanged; a null or empty argument returns
            // false without querying.
            string[] filesarr = filenames.Split(',');
            for (int i = 0; i < filesarr.Length; i++)
            {
                filelist.Add(filesarr[i]);
            }
            return SqliteHelp.DeleteFileByName(filelist);

        }

        public void ExportFile(string filenames, string TargetPath)
        {
            if (string.IsNullOrEmpty(filenames))
            {
                return;
            }
            // ReadFile may rewrite filenames through ref, so the split below uses the updated
            // string, and the i-th blob is written under the i-th name.
            List<byte[]> blist = SqliteHelp.ReadFile(ref filenames);
            string[] filesarr = filenames.Split(',');
            int i = 0;
            foreach (byte[] data in blist)
            {
                string file = filesarr[i];
                //把文件中的组ID替换成组名称，更容易识别。文件名为 时间_组ID_用户ID
                int index = file.IndexOf('_') + 1;
                int end = file.IndexOf('_', index);
                if (index > 0 && end > index)
                {
                    uint gid = Convert.ToUInt32(file.Substring(index, end - index));
                    if (GroupList.ContainsKey(gid))
                    {
                        file = file.Substring(0, index) + GroupList[gid].name + file.Substring(end);
                    }
                }
                string path = Path.Combine(TargetPath, file + ".wav");
                _audioManager.OutRecord(data, path);
                i++;
            }
        }
        #endregion

        #region IPostWorkSheet 成员


        public bool PostContentText(string content, string uids)
        {
            // String.Split always returns at least one element, so an empty uids string reaches
            // Convert.ToUInt32 and throws FormatException rather than returning false.
            var strs = uids.Split(',');
            if (strs.Length > 0)
            {
                uint[] nuids = new uint[strs.Length];
                for (int i = 0; i < strs.Length; i++)
                {
                    nuids[i] = Convert.ToUInt32(strs[i]);
                }
                return this.PostWorkSheet("", content, null, nuids);
            }
            return false;
        }

        public bool PostAudioData(string uids)
        {
            var strs = uids.Split(',');
            // Sends only when the audio manager holds captured post audio. That data is cleared
            // after the attempt whatever the result, so each recording is sent at most once.
            if (strs.Length > 0 && _audioManager.PostAudioData != null)
            {
                uint[] nuids = new uint[strs.Length];
                for (int i = 0; i < strs.Length; i++)
                {
                    nuids[i] = Convert.ToUInt32(strs[i]);
                }
                bool b = this.PostWorkSheet("", "", _audioManager.PostAudioData, nuids);
                _audioManager.PostAudioData = null;
                return b;
            }
            return false;
        }

        public void PostAudioDataStartRecord()
        {
            // Clears any earlier recording before capturing a new one, and netchat1's timer runs
            // only if a NetChat exists.
            _audioManager.PostAudioData = null;
            _audioManager.StartRecord();
            //开启时间计时器
            if (netchat1 != null)
            {
                netchat1.timer.Start();
            }
            System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
            sp.SoundLocation = Path.Combine(dllPath, "memberGotMic.wav");
            sp.Load();
            sp.Play();
            sp.Dispose();
        }
        public void PostAudioDataStopRecord()
        {
            // Stops capture and the timer and plays the end cue; PostAudioData and
            // PlayPostAudioData then use the audio manager's captured data.
            _audioManager.StopRecord();
            //关闭时间计时器
            if (netchat1 != null)
            {
                netchat1.timer.Stop();
            }

            System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
            sp.SoundLocation = Path.Combine(dllPath, "tweet.wav");
            sp.Load();
            sp.Play();
            sp.Dispose();

        }

        public void PlayPostAudioData()
        {
            try
            {
                this._audioManager.waveOutPaused();
                if (_audioManager.recording)
                {
                    this._audioManager.recording = false;
                    this._audioManager.waveIn.StopRecording();
                }
                this._audioManager.waveOutPlay();
                // Plays the captured frames using the same length-prefixed layout as StartPlay. A
                // null or empty buffer plays nothing, but the end wait still starts.
                byte[] all_data = _audioManager.EvrcRecordBuffer;
                if (all_data != null && all_data.Length > 0)
                {
                    int pp = 0;
                    while (pp < all_data.Length)
                    {
                        byte[] psize = new byte[4];
                        Array.Copy(all_data, pp, psize, 0, 4);
                        int presize = BitConverter.ToInt32(psize, 0);
                        byte[] pdatabytes = new byte[presize];
                        pp += 4;
                        Array.Copy(all_data, pp, pdatabytes, 0, presize);
                        pp += presize;
                        this._audioManager.EvrcDecode(pdatabytes);//下载语音后直接通过解释播放
                    }
                }

                playEndDelegate end = new playEndDelegate(PlayEndPush);
                end.BeginInvoke(null, null);
            }
            catch (Exception e)
            {
                AppLogger.Instance.Log.Error(e.Message + e.StackTrace);
            }
        }

        private void PlayEndPush()
        {
           // Blocks a thread-pool thread for the audio manager's PlayTimeSpan; nothing runs after
           // the wait.
           System.Threading.Thread.Sleep(_audioManager.PlayTimeSpan);
        }
        private delegate void playEndDelegate();
        #endregion

        #region 线程心跳
        private Thread heartThread;

        /// <summary>
        /// 发送心跳
        /// </summary>
        private void SendHeart()
        {
            // Waits Constants.TCPHeartbeatTime and then calls HeartBeat, repeating until a failure
            // callback or Dispose aborts the thread. The resulting exception is caught by the
            // empty catch, which ends the thread.
            try
            {
                while (true)
                {
                    if (Thread.CurrentThread.IsAlive)
                    {
                        Thread.Sleep(Constants.TCPHeartbeatTime);
                        HeartBeat();
                    }
                    else
                    {
                        return;//退出线程
                    }
                }
            }
            catch (Exception)
            {


            }
        }
        #endregion

        /// <summary>
        /// 发送心跳扩展
        /// </summary>
        /// <returns></returns>
        public bool HeartBeat()
        {
            // Returns false without sending while disconnected, so a heartbeat due between a drop
            // and the thread's abort sends nothing.
            if (this._isConnected)
            {
                return clientAcObj.HeartBeat();
            }
            return false;
        }

        public string GetVersion()
        {
            // Returns the assembly version, which the AssemblyVersion attribute sets to 1.0.0.0.
            System.Reflection.Assembly ayDll = this.GetType().Assembly;
            return ayDll.GetName().Version.ToString();
        }

        #region IDisposable 成员

        public void Close()
        {
            Dispose();
        }
        public void Dispose()
        {
            // Runs the cleanup, forces a garbage collection, and stops the finalizer from running
            // later.
            Dispose(true);
            GC.Collect();
            //通知垃圾回收器不再调用终结器
            GC.SuppressFinalize(this);
        }

        ~eChatMain()
        {
            // The finalizer path skips all cleanup and only marks the object disposed.
            Dispose(false);
        }
        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call does work, in this order. The hotkey filter is removed, playback
            // is stopped and NetChat exited while the audio manager still exists, then CloseIntPtr
            // disposes it. Next the socket is closed, the heartbeat is aborted and joined without
            // a timeout, and the calling thread's message loop is ended if it has one. An
            // exception stops the remaining steps without being reported.
            if (!this.disposed)
            {
                if (disposing)
                {
                    try
                    {
                        hook_Main.UnInstallHook();
                        this.StopPlay();
                        Exit();
                        CloseIntPtr();
                        this.ConnectClose();
                        if (heartThread != null)
                        {
                            heartThread.Abort();
                            heartThread.Join();
                            heartThread = null;
                        }
                        if (Application.MessageLoop) Application.ExitThread();

                    }
                    catch (Exception)
                    {
                    }

                }



            }
            this.disposed = true;
        }

        #endregion

        public delegate void EvrcDecodeDelegate(byte[] tempBuf);
        public delegate void Handler(object o1);
        public delegate void ResultHandler(object o1, object o2);
    }
}
