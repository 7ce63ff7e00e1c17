/*
 * Hosts a grid of video panels for one vehicle terminal and drives them over a single TCP
 * connection to a video server, exposed as a COM control with events. Callers set the plate,
 * terminal id, server address and port, then call StartConn, which starts the native player and
 * connects; tcpClient_TcpStart then logs in, and tcpClient_TcpRevMsg routes each incoming frame by
 * its command byte and terminal id. Two collections share the panel bookkeeping: DyPlayList is the
 * pool of free panel indices, and dyVdvrList maps terminal id plus a two-digit channel to the
 * panel showing it; SendMovOn and SendMovOff move an index between them. Dialog forms are kept in
 * fields so received frames can be passed to them, and every disconnect path closes them and
 * releases all panels. DyPlayClose undoes StartConn in reverse order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using weldeTo.weldeTo.MySocket;
using Melvilix.weldeTo.DyPlayControl.Vdvr;

namespace Melvilix.weldeTo.DyPlayControl
{
    [Guid("C37A731A-11E9-4fbb-913A-4C3679A42C46"),
    ClassInterface(ClassInterfaceType.None),
    ComSourceInterfaces(typeof(AxDyPlayCtrlEvents))]
    public partial class DyPlay : UserControl, AxDyPlayCtrl, IObjectSafety
    {
        #region 自动注册COM组件

        /// <summary>
        /// regasm calls this while registering the assembly, and the helper writes the ActiveX
        /// registration for type t.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        static public void Register(Type t)
        {
            try
            {
                Melvilix.weldeTo.DyPlayControl.ActiveXCtrlHelper.RegasmRegisterControl(t);
            }
            catch (Exception e)
            {
                // The message is written to the console and the exception rethrown, so regasm
                // reports the failure instead of finishing normally.
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// regasm calls this while unregistering, and it mirrors Register, including rethrowing
        /// after logging.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Runtime.InteropServices.ComUnregisterFunction()]
        static public void Unregister(Type t)
        {
            try
            {
                Melvilix.weldeTo.DyPlayControl.ActiveXCtrlHelper.RegasmUnregisterControl(t);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Sets the length of the dyVdvr array; AddPanel writes one slot per rectangle that
        /// SplitScreen returns, so the layout must not give more rectangles than this.
        /// </summary>
        int iPanel = 4;//播放窗口数

        /// <summary>
        /// Null until StartConn passes its checks, and reset to null by DyPlayClose; StartConn
        /// treats null as "not connected", and user actions test it before sending.
        /// </summary>
        private myTcpClient tcpClient;//通信连接

        /// <summary>
        /// Caches for pictures that arrive in several packets, keyed first by terminal id plus the
        /// channel byte as two hex digits, then by packet index; TimePicture collects 0x12 and 0x64
        /// frames, CapturePicture collects 0x32 frames.
        /// </summary>
        private Dictionary<string, Dictionary<int, byte[]>> TimePicture;
        private Dictionary<string, Dictionary<int, byte[]>> CapturePicture;

        /// <summary>
        /// Video panels indexed by panel number, filled by AddPanel(true) in the constructor.
        /// </summary>
        private Melvilix.weldeTo.DyPlayControl.Vdvr.DYVdvr[] dyVdvr ;

	    /// <summary>
	    /// Pool of free panel indices: SendMovOn sorts it and takes the smallest, SendMovOff puts
	    /// an index back. A panel index belongs either here or among the values of dyVdvrList.
	    /// </summary>
	    private List<int> DyPlayList;
        /// <summary>
        /// Index of the panel that has focus, or -1 before any panel has been clicked;
        /// mnuStop_Click reads it.
        /// </summary>
        private int iSelectPlay; 
	    /// <summary>
	    /// Maps terminal id plus the channel as two digits to the panel index, for example id +
	    /// "02" for channel 2. The key is built with ToString("X2"), PadLeft(2, '0') or "0" + digit
	    /// in different places, and these agree for channels 0 to 3.
	    /// </summary>
	    private Dictionary<string, int> dyVdvrList;
        /// <summary>
        /// Audio frames queued by the receive handler and drained by PlaySoundQueue on a pool
        /// thread; both the enqueue and the dequeue lock on the queue itself.
        /// </summary>
        private Queue<byte[]> revSoundQueue;
        private String _strLP; 
        private String _strSim;
        private String _strIP;
        private String _strSDPath;
        private String _strPicturePath;
        private int _intPort;
        private Boolean _bPicture;

        /// <summary>
        /// Loop condition of PlaySoundQueue; setting it to false ends that worker after its current
        /// pass.
        /// </summary>
        private Boolean bPlaySound;
        /// <summary>
        /// Neither flag is changed in this class, so the IObjectSafety methods always take their
        /// S_OK branches for the listed interfaces when the requested bits match.
        /// </summary>
        private Boolean _fSafeForScripting = true;
        private Boolean _fSafeForInitializing = true;
        /// <summary>
        /// Open dialogs are held here so incoming frames can be passed to them and the disconnect
        /// handlers can close them.
        /// </summary>
        private frmCapture fCapture;
        private frmSDVideo fSDVideo;
        private frmUpdate fUpdate;
        private frmRecord fRecord;
        private frmPTZ fPTZ;
        /// <summary>
        /// True while the terminal reports itself online: a 0x01 frame for this terminal sets it,
        /// and a 0x00 frame, a closed or timed-out connection, or DyPlayClose clears it. Every user
        /// action checks it together with the connection.
        /// </summary>
        private Boolean bDVR;
        
        
        /// <summary>
        /// IIDs compared with riid in the IObjectSafety methods; riid is formatted with "B" and
        /// upper-cased, so these must stay braced and upper-case to match.
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-C000-000000000046}";
        private const string _IID_IDispatchEx = "{A6EF9860-C720-11D0-9337-00A0C90DCAA9}";
        private const string _IID_IPersistStorage = "{0000010A-0000-0000-C000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-C000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";

        /// <summary>
        /// Bit flags of the IObjectSafety option masks.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        /// <summary>
        /// HRESULT values that the IObjectSafety methods return.
        /// </summary>
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// 构造用户控件组件
        /// </summary>
        public DyPlay()
        {
            // Must run first: it creates PlayPanel and contextMenuStrip1, which AddPanel uses at
            // the end of the constructor.
            InitializeComponent();
            this.bDVR = false;
            this._strLP = string.Empty;
            this._strSim = string.Empty;
            this._strIP = string.Empty;
            this._intPort = 0;
            // The default folders are relative, so they resolve against the process's current
            // directory when files are written.
            this._strSDPath = Path.Combine("FileRecv", "SDVideo");
            this._strPicturePath = Path.Combine("FileRecv", "CapturePicture");
            this._bPicture = false;

            this.bPlaySound = false;
            // -1 means no panel is selected yet.
            this.iSelectPlay = -1;
            revSoundQueue = new Queue<byte[]>();
            dyVdvrList = new Dictionary<string, int>();
            DyPlayList = new List<int>();

            // Only the array is allocated here; AddPanel creates the panels in it.
            dyVdvr = new Melvilix.weldeTo.DyPlayControl.Vdvr.DYVdvr[iPanel];

            TimePicture = new Dictionary<string, Dictionary<int, byte[]>>();
            CapturePicture = new Dictionary<string, Dictionary<int, byte[]>>();
            
            // Builds the panels once; later resizes go through PlayPanel_Resize with
            // AddPanel(false), which only moves existing panels.
            AddPanel(true);
        }

        /// <summary>
        /// 获取或设置车牌号
        /// </summary>
        public string LicencePlate 
        {
            get
            {
                return this._strLP;
            } 

            // No check is made here; an empty plate makes StartConn return without connecting.
            set
            {
                this._strLP = value;
            } 
        }

        /// <summary>
        /// 获取或设置SIM卡号或终端号
        /// </summary>
        public string SimOrNumber
        {
            get
            {
                return this._strSim;
            } 

            // An empty value makes StartConn return. It is also the terminal id that incoming
            // frames are compared with and that every command carries.
            set
            {
                this._strSim = value;
            } 
        }

        /// <summary>
        /// 获取或设置服务器IP
        /// </summary>
        public string ServerIP
        {
            get
            {
                return this._strIP;
            }

            // An empty address makes StartConn return without connecting.
            set
            {
                this._strIP = value;
            } 
        }

        /// <summary>
        /// 获取或设置服务器端口
        /// </summary>
        public int ServerPort
        {
            get
            {
                return this._intPort;
            }

            // A port of 0 makes StartConn return without connecting.
            set
            {
                this._intPort = value;
            } 
        }

        /// <summary>
        /// 获取或设置SD卡录像下载路径
        /// </summary>
        public String SDDownloadPath
        {
            get
            {
                return this._strSDPath;
            }

            // Read whenever an SD-card file page arrives, so the value set at that moment decides
            // where the page is written.
            set
            {
                this._strSDPath = value;
            } 
        }

        /// <summary>
        /// 获取或设置抓拍图片保存路径
        /// </summary>
        public string CapturePicturePath
        {
            get
            {
                return this._strPicturePath;
            }

            // Root folder that SavePicture writes completed pictures under.
            set
            {
                this._strPicturePath = value;
            } 
        }

        /// <summary>
        /// 获取或设置是否保存抓拍图片
        /// </summary>
        public bool IsCapturePictureSave
        {
            get
            {
                return this._bPicture;
            } 

            // Checked for each completed picture; when false, pictures only go to an open capture
            // dialog.
            set
            {
                this._bPicture = value;
            } 
        } 

        /// <summary>
        /// 视频服务器连接
        /// </summary>
        public void StartConn()
        {
            // Does nothing while a client exists, so DyPlayClose must run before connecting again
            // with new settings.
            if (tcpClient == null)//检测是否已连接
            {
                // Each missing setting makes the method return silently, before the player is
                // started and before any connection is made.
                if (_strLP == string.Empty)//车牌号为空
                {
                    return ;
                }

                if (_strSim == string.Empty)//终端号为空
                {
                    return ;
                }

                if (_strIP == string.Empty)//服务器地址为空
	    		{
                    return ;
		        }

		        if (_intPort == 0)//服务器端口为空或0
		        {
			        return ;
		        }

                // The native player is started before the socket exists; DyPlayClose releases it
                // with uninit and the same first argument, 32.
                DyVdvrAPI.playinit(32, IntPtr.Zero, true, true);

                tcpClient = new myTcpClient(_strIP, _intPort);
                // Handlers are attached before TcpConn, so the TcpStart event that triggers the
                // login is not missed.
                AddEvent();
                tcpClient.TcpConn();
            }
        }

        /// <summary>
        /// 断开服务器连接
        /// </summary>
        public void DyPlayClose()
        {
            // Any exception ends the method silently.
            try
            {
                if (tcpClient != null)//检测是否已连接
                {
                    // If live audio is on, command 0x37 with two zero bytes is sent and bPlaySound
                    // cleared, which ends the PlaySoundQueue loop, just as turning audio off in
                    // tsbSound_Click does.
                    if (tsbSound.Checked)
                    {
                        bPlaySound = false;
                        byte[] bytSend = ByteBase.SnedByte(0x37, _strSim, new byte[2]);
                        tcpClient.TcpSend(bytSend);
                        tsbSound.Checked = false;
                    }
                    // The keepalive timer is stopped before the client is disposed, so no tick
                    // runs against the client being torn down.
                    timer1.Enabled = false;
                    tcpClient.TcpDispose();
                    bDVR = false;
                    DyVdvrAPI.uninit(32);
                    // Clearing the field lets StartConn connect again.
                    tcpClient = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置车牌号
        /// </summary>
        /// <param name="strLicencePlate">车牌号</param>
        public void setLicencePlate(String strLicencePlate)
        {
	        // Method form of the LicencePlate setter; the set methods and the properties write the
	        // same fields.
	        this._strLP = strLicencePlate;
        }

        /// <summary>
        /// 设置SIM卡号或终端号
        /// </summary>
        /// <param name="strSimOrNumber">SIM卡号或终端号</param>
        public void setSimOrNumber(String strSimOrNumber)
        {
            this._strSim = strSimOrNumber;
        }

        /// <summary>
        /// 设置服务器IP
        /// </summary>
        /// <param name="strServerIP">服务器IP</param>
        public void setServerIP(String strServerIP)
        {
            this._strIP = strServerIP;
        }

        /// <summary>
        /// 设置服务器端口
        /// </summary>
        /// <param name="iServerPort">服务器端口</param>
        public void setServerPort(int iServerPort)
        {
            this._intPort = iServerPort;
        }

        /// <summary>
        /// 设置SD卡录像文件下载路径
        /// </summary>
        /// <param name="strSDDownloadPath">SD卡录像文件下载路径</param>
        public void setSDDownloadPath(String strSDDownloadPath)
        {
            this._strSDPath = strSDDownloadPath;
        }

        /// <summary>
        /// 设置抓拍图片保存路径
        /// </summary>
        /// <param name="strCapturePicturePath">抓拍图片保存路径</param>
        public void setCapturePicturePath(String strCapturePicturePath)
        {
            this._strPicturePath = strCapturePicturePath;
        }

        /// <summary>
        /// 设置是否保存抓拍图片
        /// </summary>
        /// <param name="bTrueOrFalse">是否保存抓拍图片</param>
        public void setIsCapturePictureSave(Boolean bTrueOrFalse)
        {
            this._bPicture = bTrueOrFalse;
        }

        /// <summary>
        /// 设置是否显示远程升级设备，显示时打开远程升级窗口
        /// </summary>
        /// <param name="bTrueOrFalse">是否显示远程升级设备</param>
        public void setIsUpData(Boolean bTrueOrFalse)
        {
            // tsbUpData and toolStripSeparator6 are shown or hidden together.
            toolStripSeparator6.Visible = bTrueOrFalse;
            tsbUpData.Visible = bTrueOrFalse;
            // Passing true also opens the upgrade dialog at once, modally, if connected and the
            // terminal is online; otherwise a message box is shown.
            if (bTrueOrFalse)
            {
                if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
                {
                    fUpdate = new frmUpdate(this._strSim);
                    fUpdate.sendData = new frmUpdate.SendData(SendByte);
                    // fUpdate stays set while the modal dialog is open, so upgrade replies
                    // (0x53/0x0B, 0x2D, 0x76, 0x91) reach it, and is cleared once it closes.
                    fUpdate.ShowDialog();
                    fUpdate = null;
                }
                else
                {
                    MessageBox.Show("未连接服务器或设备未上线");
                }
            }
        }

        /// <summary>
        /// 构造用户控件事件
        /// </summary>
        private void AddEvent()
        {
            // StartConn creates a new client each time, so these four handlers are attached once
            // per client instance.
            tcpClient.TcpStart += new EventHandler<RevMsg>(tcpClient_TcpStart);
            tcpClient.TcpClose += new EventHandler<RevMsg>(tcpClient_TcpClose);
            tcpClient.TcpExMsg += new EventHandler<RevMsg>(tcpClient_TcpExMsg);
            tcpClient.TcpRevMsg += new EventHandler<RevMsg>(tcpClient_TcpRevMsg);
        }

        /// <summary>
        /// 界面大小变动
        /// </summary>
        /// <param name="bAdd">是否添加窗口</param>
        private void AddPanel(Boolean bAdd)
        {
            try
            {
                if (bAdd)//划分监控窗口，并置于界面
                {
                    // Removes the previous children, including the designer's label12, before
                    // adding the new panels.
                    this.PlayPanel.Controls.Clear();

                    // SplitScreen gives the layout rectangles of a 2 by 2 grid, and CreateScreen
                    // turns each into pixel bounds for the current PlayPanel size.
                    SplitScreen sScreen = new SplitScreen(2, 2);

                    List<RectangleF> recList = sScreen.RectangleList;
                    int iNum = 0;

                    foreach (RectangleF rec in recList)
                    {
                        var cRec = SplitScreen.CreateScreen(rec,this.PlayPanel.Size); 

                        // Each panel keeps its own index in iPanelNo, which dyVdvr_PlaySelect uses
                        // to track focus.
                        dyVdvr[iNum] = new Melvilix.weldeTo.DyPlayControl.Vdvr.DYVdvr();
                        dyVdvr[iNum].Name = "dyVdvr_" + iNum.ToString();
                        dyVdvr[iNum].iPanelNo = iNum;
                        //计算窗口宽度
                        dyVdvr[iNum].Width = cRec.Size.Width;
                        //计算窗口高度
                        dyVdvr[iNum].Height = cRec.Size.Height;
                        //计算窗口位置
                        dyVdvr[iNum].Left = cRec.X;

                        dyVdvr[iNum].Top = cRec.Y;

                        // All panels share one context menu, and its stop item acts on the focused
                        // panel.
                        dyVdvr[iNum].ContextMenuStrip = contextMenuStrip1;
					
					    dyVdvr[iNum].PlaySelect += new MouseEventHandler(dyVdvr_PlaySelect);
					
					    // Marks each new panel as free; the Contains check keeps the pool free of
					    // duplicate indices.
					    if (!DyPlayList.Contains(iNum))
					    {
					    	DyPlayList.Add(iNum);
					    }
					
					    this.PlayPanel.Controls.Add(this.dyVdvr[iNum]);
                        iNum += 1;
                    }
                }
                else
                {
                    // Resize path with the same layout: existing panels are moved and resized,
                    // null slots are skipped, and nothing is created or added to the pool.
                    SplitScreen sScreen = new SplitScreen(2, 2);

                    List<RectangleF> RecList = sScreen.RectangleList;
                    int iNum = 0;
                    foreach (RectangleF rec in RecList)
                    {
                        var cRec = SplitScreen.CreateScreen(rec, this.PlayPanel.Size);
                        if (dyVdvr[iNum] != null)
                        {
                            //计算窗口宽度
                            dyVdvr[iNum].Width = cRec.Size.Width;
                            //计算窗口高度
                            dyVdvr[iNum].Height = cRec.Size.Height;
                            //计算窗口位置
                            dyVdvr[iNum].Left = cRec.X;

                            dyVdvr[iNum].Top = cRec.Y;
                        }
                        iNum += 1;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 选择当前播放窗口对象
        /// </summary>
        /// <param name="sender">触发事件的主体</param>
        /// <param name="e">事件传入参数</param>
        private void dyVdvr_PlaySelect(Object sender, MouseEventArgs e)
        {
            // The sender is the panel that raised PlaySelect; the cast throws for any other
            // sender.
            Melvilix.weldeTo.DyPlayControl.Vdvr.DYVdvr dyPlay = (Melvilix.weldeTo.DyPlayControl.Vdvr.DYVdvr)sender;
		    if (dyPlay != null)
		    {
			    // Clicking the panel that already has focus changes nothing.
			    if (dyPlay.iPanelNo != iSelectPlay)
			    {
                    // The old panel loses focus before the new one gains it, and iSelectPlay is
                    // updated last.
                    if (iSelectPlay != -1 && dyVdvr[iSelectPlay] != null)
				    {
					    //失去焦点
					    dyVdvr[iSelectPlay].LostPlayFocus();
				    }
				    //获取焦点
				    dyPlay.GetPlayFocus();	
				    iSelectPlay =dyPlay.iPanelNo;
			    }
            }
        }

        /// <summary>
        /// 启动通信
        /// </summary>
        private void tcpClient_TcpStart(Object sender, RevMsg e)
        {
            try
            {
                // Login payload: byte 0x01, then the ASCII user name, then the digest from
                // ByteBase.MD5Encoder; with the 9-byte name the array is 10 bytes plus the digest
                // length.
                byte[] bytUserName = System.Text.Encoding.ASCII.GetBytes("videouser");
                byte[] bytPassword = ByteBase.MD5Encoder("<password>");
                byte[] bytData = new byte[bytUserName.Length + bytPassword.Length + 1];
                bytData[0] = 0x01;
                // The login is sent only if the socket exists and reports connected. SnedByte
                // wraps it as command 0xe0 for this terminal id.
                if (tcpClient.sockTcp != null && tcpClient.TcpConYN)
                {
                    System.Buffer.BlockCopy(bytUserName, 0, bytData, 1, bytUserName.Length);
                    System.Buffer.BlockCopy(bytPassword, 0, bytData, bytUserName.Length + 1, bytPassword.Length);

                    byte[] bytSend = ByteBase.SnedByte(0xe0, _strSim, bytData);
                    tcpClient.TcpSend(bytSend);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 关闭通信
        /// </summary>
        private void tcpClient_TcpClose(Object sender, RevMsg e)
        {
	        try
            {
		        // bDVR is cleared at once, before the cleanup block runs, so user actions refuse
		        // to send from this point.
		        this.bDVR = false;
		        // Invoke runs the block synchronously on the thread that created the control,
		        // where the forms and panels must be closed.
		        MethodInvoker method = new MethodInvoker(() =>
                    {
                        if (fCapture != null)
                        {
                            fCapture.Close();
                            fCapture = null;
                        }

                        if (fSDVideo != null)
                        {
                            fSDVideo.Close();
                            fSDVideo = null;
                        }

                        if (fUpdate != null)
                        {
                            fUpdate.Close();
                            fUpdate = null;
                        }


                        if (fRecord != null)
                        {
                            fRecord.Close();
                            fRecord = null;
                        }

                        // Releases every channel 0 to 3 that has a panel; SendMovOff sends the
                        // stop command only while the client reports connected, but always frees
                        // the panel.
                        for (int i = 0; i < 4; i++)
                        {
                            String strDyKey = _strSim + i.ToString().PadLeft(2,'0');
                            int iDyIndex = -1;//窗口索引

                            if (dyVdvrList.TryGetValue(strDyKey, out iDyIndex))
                            {
                                SendMovOff(_strSim, Convert.ToByte(i), iDyIndex);
                            }
                        }
                    });
	            this.Invoke(method);
            }
	        catch
            {
            }
        }

        /// <summary>
        /// 连接超时
        /// </summary>
        private void tcpClient_TcpExMsg(Object sender, RevMsg e)
        {
            try
            {
		        // Timeout handling is the same as a closed connection.
		        this.bDVR = false;
		        MethodInvoker method = new MethodInvoker(() =>
                    {
                        if (fCapture != null)
                        {
                            fCapture.Close();
                            fCapture = null;
                        }

                        if (fSDVideo != null)
                        {
                            fSDVideo.Close();
                            fSDVideo = null;
                        }

                        if (fUpdate != null)
                        {
                            fUpdate.Close();
                            fUpdate = null;
                        }


                        if (fRecord != null)
                        {
                            fRecord.Close();
                            fRecord = null;
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            String strDyKey = _strSim + i.ToString().PadLeft(2,'0');
                            int iDyIndex = -1;//窗口索引

                            if (dyVdvrList.TryGetValue(strDyKey, out iDyIndex))
                            {
                                SendMovOff(_strSim, Convert.ToByte(i), iDyIndex);
                            }
                        }
                    });

	            this.Invoke(method);
            }
	        catch 
            {
            }
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        private void tcpClient_TcpRevMsg(Object sender, RevMsg e)
        {
	        try
            {
		        // Frame layout used below: byte 2 is the command, bytes 3 and 4 a length field
		        // read with byte 3 as the low byte, bytes 5 to 15 the 11-character ASCII terminal
		        // id, and the command's body from byte 16. A frame shorter than 16 bytes throws
		        // here, and the outer catch drops it.
		        byte[] bytData = e.RevByte;
		        int iLength = bytData.Length;
		        // The 11 id bytes are compared with _strSim; most cases ignore frames for other
		        // terminals.
		        byte[] bytImeiTemp = new byte[] { bytData[5], bytData[6], bytData[7], bytData[8], bytData[9], bytData[10], bytData[11], 
		        bytData[12], bytData[13], bytData[14], bytData[15] };
		        String strImeiTemp = System.Text.Encoding.ASCII.GetString(bytImeiTemp);


		        switch (bytData[2])
		        {
		        // Terminal offline: the same cleanup as a lost connection, plus a message box
		        // shown inside the UI-thread block, so Invoke returns only after the user closes
		        // it.
		        case 0x00:
			        if (strImeiTemp == _strSim)
			        {
				        bDVR = false;
				        MethodInvoker method = new MethodInvoker(() =>
                            {
                                if (fCapture != null)
                                {
                                    fCapture.Close();
                                    fCapture = null;
                                }

                                if (fSDVideo != null)
                                {
                                    fSDVideo.Close();
                                    fSDVideo = null;
                                }

                                if (fUpdate != null)
                                {
                                    fUpdate.Close();
                                    fUpdate = null;
                                }


                                if (fRecord != null)
                                {
                                    fRecord.Close();
                                    fRecord = null;
                                }

                                for (int i = 0; i < 4; i++)
                                {
                                    String strDyKey = _strSim + i.ToString().PadLeft(2,'0');
                                    int iDyIndex = -1;//窗口索引

                                    if (dyVdvrList.TryGetValue(strDyKey, out iDyIndex))
                                    {
                                        SendMovOff(_strSim, Convert.ToByte(i), iDyIndex);
                                    }
                                }
                                MessageBox.Show("设备已下线");
                            });
	                    this.Invoke(method);
			        }
			        break;
		        // Terminal online: sets bDVR and copies byte 16 into iFrame of every panel that
		        // shows a channel of this terminal.
		        case 0x01:
			        if (strImeiTemp == _strSim)
			        {
				        bDVR = true;
				        for (Int32 j = 0; j < 4; j++)
				        {
                            // "0" + digit gives the same two-digit key that SendMovOn stores for
                            // channels 0 to 3.
                            String strDyKey = strImeiTemp + "0" + j.ToString();
                            int iDyIndex = -1;//窗口索引

					        if (dyVdvrList.TryGetValue(strDyKey, out iDyIndex))
					        {
						        dyVdvr[iDyIndex].iFrame = bytData[16];
					        }
				        }
			        }
			        break;
		        // Audio frames are queued only while the sound item is checked; PlaySoundQueue
		        // decodes both kinds.
		        case 0x05:
		        case 0x56:
			        if (strImeiTemp == _strSim && tsbSound.Checked)
			        {
				        lock (revSoundQueue)
				        {
				            revSoundQueue.Enqueue(bytData);
				        }
			        }
			        break;
		        // Picture packet, rebuilt in TimePicture. A finished picture goes to the capture
		        // dialog if one is set, and is saved when IsCapturePictureSave is on; byte 16 as
		        // two hex digits names the channel.
		        case 0x12:
			        if (strImeiTemp == _strSim)
			        {
				        byte[] CaptureData = Picture(strImeiTemp, bytData, TimePicture, false);
				        if (CaptureData != null)
				        {
                            if (fCapture != null)
                            {
                                fCapture.AddPicture(strImeiTemp, CaptureData, bytData[16].ToString("X2"));
                            }
					        if (_bPicture)
					        {
                                SavePicture(this._strPicturePath, bytData[16].ToString("X2"), CaptureData);
					        }
				        }
			        }
			        break;
		        // Handled like 0x12 but without the terminal id check and with bJx true, so
		        // Picture takes 40 fewer image bytes from each packet.
		        case 0x64:
			        {
				        byte[] CaptureData = Picture(strImeiTemp, bytData, TimePicture, true);
				        if (CaptureData != null)
				        {
                            if (fCapture != null)
                            {
                                fCapture.AddPicture(strImeiTemp, CaptureData, bytData[16].ToString("X2"));
                            }
					        if (_bPicture)
					        {
                                SavePicture(this._strPicturePath, bytData[16].ToString("X2"), CaptureData);
					        }
				        }
			        }
			        break;
		        // Same as 0x12 but rebuilt in the separate CapturePicture cache, so packets of the
		        // two kinds for one channel never mix.
		        case 0x32:
			        if (strImeiTemp == _strSim)
			        {
                        byte[] CaptureData = Picture(strImeiTemp, bytData, CapturePicture, false);
				        if (CaptureData != null)
				        {
                            if (fCapture != null)
                            {
                                fCapture.AddPicture(strImeiTemp, CaptureData, bytData[16].ToString("X2"));
                            }
                            if (_bPicture)
				            {
                                SavePicture(this._strPicturePath, bytData[16].ToString("X2"), CaptureData);
				            }
				        }
			        }
			        break;
		        // Reply whose sub-command in byte 16 selects the target: 0x0B passes byte 17 to
		        // the upgrade dialog, 0x3B shows a confirmation box, and 0x30 and 0x31 tell the
		        // intercom dialog true or false.
		        case 0x53:
			        if (strImeiTemp == _strSim)
			        {
				        switch (bytData[16])
				        {
				        case 0x0B:
					        if (fUpdate != null)
					        {
						        fUpdate.USend(bytData[17]);
					        }
					        break;
				        case 0x3B:
					        MessageBox.Show("发送成功");
					        break;
				        case 0x30:
					        if (fRecord != null)
					        {
                                fRecord.Sound(strImeiTemp, true);
					        }
					        break;
				        case 0x31:
					        if (fRecord != null)
					        {
                                fRecord.Sound(strImeiTemp, false);
					        }
					        break;
				        }
			        }
			        break;
		        // Sub-command 0x02 carries text in the bytes from 17 up to two before the end; NUL
		        // padding is removed before the upgrade dialog shows it.
		        case 0x2D:
			        if (strImeiTemp == _strSim)
			        {
				        switch (bytData[16])
				        {
				        case 0x02:
					        // For a 40-byte frame this copies 21 bytes, offsets 17 to 37.
					        byte[] bytMes = new byte[(iLength - 19)];
					        System.Buffer.BlockCopy(bytData, 17, bytMes, 0, iLength - 19);
					        String strSVersion = System.Text.Encoding.ASCII.GetString(bytMes).Replace("\0", string.Empty);
					        if (fUpdate != null)
					        {
						        fUpdate.ShowLabel(strSVersion);
					        }
					        break;
				        }
			        }
			        break;
		        // Text starts at byte 16 and is ByteBase.FrameOverhead bytes shorter than the
		        // frame; NULs are removed before the upgrade dialog shows it.
		        case 0x76:
			        if (strImeiTemp == _strSim)
			        {
				        byte[] bytMes = new byte[(iLength - ByteBase.FrameOverhead)];
				        System.Buffer.BlockCopy(bytData, 16, bytMes, 0, iLength - ByteBase.FrameOverhead);
				        String strSVersion = System.Text.Encoding.ASCII.GetString(bytMes).Replace("\0", string.Empty);
				        if (fUpdate != null)
				        {
					        fUpdate.ShowLabel(strSVersion);
				        }
			        }
			        break;
		        // Video data goes to the panel mapped to this terminal and channel byte; frames
		        // for a channel with no panel are dropped.
		        case 0x73:
			        {
				        int iDyIndex = -1;//窗口索引
				        if (strImeiTemp == _strSim && dyVdvrList.TryGetValue(strImeiTemp + bytData[16].ToString("X2"), out iDyIndex))
				        {
					        dyVdvr[iDyIndex].addQueue(bytData);
				        }
			        }
			        break;
		        // Upgrade packet acknowledgement: bytes 16 and 17 form a packet number, and a
		        // nonzero byte 18 advances it by one before fUpdate.DataSend gets it.
		        case 0x91:
			        {
				        byte[] bytP = new byte[4];
				        bytP[0] = bytData[16];
				        bytP[1] = bytData[17];
				        // For example bytes 0x05, 0x00 give 5, so DataSend receives 5 when byte 18
				        // is zero and 6 otherwise.
				        Int32 iPacket = BitConverter.ToInt32(bytP, 0);
				        if (bytData[18] == 0)
				        {
					        fUpdate.DataSend(iPacket);
				        }
				        else
				        {
					        fUpdate.DataSend(iPacket + 1);
				        }
			        }
			        break;
		        // Reply to the login: when byte 16 is nonzero and byte 17 is zero, the keepalive
		        // timer is started on the UI thread, since it is a WinForms timer.
		        case 0xE1:
			        if (bytData[16] != 0 && bytData[17] == 0x00)
			        {
				        MethodInvoker method = new MethodInvoker(() =>
				        {
					        timer1.Enabled = true;
				        });
				        this.Invoke(method);
			        }
			        break;
		        // SD-card file page: bytes 16 to 18 give the page count and 19 to 21 the page
		        // index, three bytes each with the first as the low byte; byte 22 is the name
		        // length, the name starts at byte 23 and the file data follows it.
		        case 0x97:
			        if (strImeiTemp == _strSim)
			        {
				        byte[] bytPageCount = new byte[4];
						bytPageCount[0] = bytData[16];
						bytPageCount[1] = bytData[17];
						bytPageCount[2] = bytData[18];
						// For example bytes 0x10, 0x00, 0x00 give a page count of 16.
						Int32 iPageCount = BitConverter.ToInt32(bytPageCount, 0);

						byte[] bytPageIndex = new byte[4];
						bytPageIndex[0] = bytData[19];
						bytPageIndex[1] = bytData[20];
						bytPageIndex[2] = bytData[21];
						Int32 iPageIndex = BitConverter.ToInt32(bytPageIndex, 0);

						byte[] bytJ = new byte[4];
						bytJ[0] = bytData[3];
						bytJ[1] = bytData[4];
                        Int32 iLengthField = BitConverter.ToInt32(bytJ, 0);

                        byte[] bytL = new byte[4];
                        bytL[0] = bytData[22];
                        Int32 iNameLength = BitConverter.ToInt32(bytL, 0);

						byte[] bytName = new byte[iNameLength];
						for (int j = 0; j < iNameLength; j++)
						{
							bytName[j] = bytData[23 + j];
						}
						String strName = System.Text.Encoding.ASCII.GetString(bytName);
						String[] strNames = strName.Split(new char[] { '/' });
						// Only the sixth '/'-separated part of the sent name is used, cut down to
						// a bare file name.
						String strFileName = Path.GetFileName(strNames[5]);
						String strPath = Path.Combine(_strSDPath, strFileName);
						// A page whose name would not land directly inside the download folder is
						// skipped.
						if (!IsFileInFolder(_strSDPath, strFileName, strPath))
						{
							break;
						}
						if (!Directory.Exists(_strSDPath))
						{
                            Directory.CreateDirectory(_strSDPath);
						}
						// Page 0 creates or truncates the file and later pages append, so pages
						// must arrive in order.
						FileStream f = new FileStream(strPath, iPageIndex == 0 ? System.IO.FileMode.Create : System.IO.FileMode.Append, System.IO.FileAccess.Write);
						// The data length is the length field minus 20 minus the name length; a
						// length field of 1044 with a 24-byte name writes 1000 bytes taken from
						// offset 47.
						byte[] bytFileData = new byte[iLengthField - 20 - iNameLength];
						System.Buffer.BlockCopy(bytData, 23 + iNameLength, bytFileData, 0, iLengthField - 20 - iNameLength);
						//重新设定数据在文件流中的位置
						f.Seek(0, SeekOrigin.End);
						//把数据写入文件流(写入到文件末尾)
						f.Write(bytFileData, 0, iLengthField - 20 - iNameLength);
						//释放文件流
						f.Close();
                        // On each page the download dialog gets the page count as its maximum and
                        // the page index as its value.
                        if (fSDVideo != null)
                        {
                            fSDVideo.fDownPreMax(iPageCount);

                            // The last page has index count - 1, for example index 15 of 16; a
                            // completion box is shown and the progress display closed on the UI
                            // thread.
                            if (iPageCount == iPageIndex + 1)
                            {
                                MessageBox.Show("下载完成");
                                MethodInvoker method = new MethodInvoker(() =>
                                    {
                                        fSDVideo.fDownPreClose();
                                    });
                                this.Invoke(method);
                            }
                            fSDVideo.fDownPreValue(iPageIndex);
                        }
			        }
			        break;
		        // Directory listing entry, passed on only while the SD dialog is set.
		        case 0x93:
			        if (strImeiTemp == _strSim)
			        {
						if (fSDVideo != null)
                        {
					        byte[] bytJ = new byte[4];
							bytJ[0] = bytData[3];
							bytJ[1] = bytData[4];
							// The name length is the length field minus 13 and the name starts at
							// byte 16; its third and fifth '/'-separated parts go to the tree with
							// an empty file name and size 0.
							int iNameLength = BitConverter.ToInt32(bytJ, 0) - 13;
					        byte[] bytName = new byte[iNameLength];
					        for (int j = 0; j < iNameLength; j++)
					        {
						        bytName[j] = bytData[(j + 16)];
					        }
					        //文件名
					        String strName = System.Text.Encoding.ASCII.GetString(bytName);
                            String[] strNames = strName.Split(new char[]{'/'});

                            this.Invoke(new EventHandler((sender1, e1) => 
						    {
							    fSDVideo.addTree(strNames[2], strNames[4], "", 0);
						    }));
				        }
			        }
			        break;
		        // File listing entry, like 0x93 but with a file size and a file name.
		        case 0x95:
			        if (strImeiTemp == _strSim)
			        {
						if (fSDVideo != null)
                        {
					        byte[] bytJ = new byte[4];
							bytJ[0] = bytData[3];
							bytJ[1] = bytData[4];
							int iNameLength = BitConverter.ToInt32(bytJ, 0) - 17;
					        // The size is four bytes from offset 16 with the first as the low
					        // byte; the name then starts at byte 20 and is the length field minus
					        // 17 long, and its sixth part is the file name.
					        int iFileSize = BitConverter.ToInt32(new byte[] { bytData[16], bytData[17], bytData[18], bytData[19] }, 0);
					        byte[] bytName = new byte[iNameLength];
					        for (int j = 0; j < iNameLength; j++)
					        {
						        bytName[j] = bytData[(j + 20)];
					        }
					        //文件名
					        String strName = System.Text.Encoding.ASCII.GetString(bytName);
                            String[] strNames = strName.Split(new char[]{'/'});
                            this.Invoke(new EventHandler((sender1, e1) => 
						    {
							    fSDVideo.addTree(strNames[2], strNames[4], strNames[5], iFileSize);
						    }));
				        }
			        }
			        break;
		        }
            }
	        catch 
            {
            }
        }

        /// <summary>
        /// 选中所有通道
        /// </summary>
        private void tsbAllOpen_Click(Object sender, EventArgs e)
        {
            // Opens channels in the order 0, 2, 1, 3 and skips any already shown; since each takes
            // the smallest free panel, with all panels free they land in panels 0, 1, 2 and 3 in
            // that order.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                if (!dyVdvrList.ContainsKey(_strSim + "00"))
                {
                    // A zero count means no free panel, and the channel is skipped.
                    if (DyPlayList.Count > 0)
                    {
                        SendMovOn(_strLP, "第一路", _strSim, 0);
                    }
                }

                if (!dyVdvrList.ContainsKey(_strSim + "02"))
                {
                    if (DyPlayList.Count > 0)
                    {
                        SendMovOn(_strLP, "第二路", _strSim, 2);
                    }
                }

                if (!dyVdvrList.ContainsKey(_strSim + "01"))
                {
                    if (DyPlayList.Count > 0)
                    {
                        SendMovOn(_strLP, "第三路", _strSim, 1);
                    }
                }

                if (!dyVdvrList.ContainsKey(_strSim + "03"))
                {
                    if (DyPlayList.Count > 0)
                    {
                        SendMovOn(_strLP, "第四路", _strSim, 3);
                    }
                }
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// 全部关闭
        /// </summary>
        private void tsbAllClose_Click(Object sender, EventArgs e)
        {
            // Asks once, then stops every channel of this terminal that has a panel. No connection
            // check is made first; SendMovOff still frees the panels when offline.
            if (MessageBox.Show("确定停止监控？", "提示信息", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                for (int i = 0; i < 4; i++)
                {
                    String strDyKey = _strSim + i.ToString().PadLeft(2, '0');
                    int iDyIndex = -1;//窗口索引

                    if (dyVdvrList.TryGetValue(strDyKey, out iDyIndex))
                    {
                        SendMovOff(_strSim, Convert.ToByte(i), iDyIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 监控通道打开关闭
        /// </summary>
        private void tsb_Click(Object sender, EventArgs e)
        {
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                ToolStripMenuItem tsb = (ToolStripMenuItem)sender;
                int iIndex = 0;
                // Menu item to channel: tsb1 is channel 0, tsb2 channel 2, tsb3 channel 1, tsb4
                // channel 3. MovOffAndOn and tsbAllOpen pair the channel labels the same way.
                switch (tsb.Name)
                {
                    case "tsb1":
                        iIndex = 0;
                        break;
                    case "tsb2":
                        iIndex = 2;
                        break;
                    case "tsb3":
                        iIndex = 1;
                        break;
                    case "tsb4":
                        iIndex = 3;
                        break;
                }
                // Stops the channel if a panel shows it, and opens it otherwise.
                MovOffAndOn(_strLP, _strSim, iIndex);
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// 开启或关闭监控窗口
        /// </summary>
        /// <param name="strLP">车牌号</param>
        /// <param name="strSim">SIM卡号或终端号</param>
        /// <param name="iNo">逻辑通道</param>
        private void MovOffAndOn(String strLP, String strSim, int iNo)
        {
            // The lookup key is terminal id plus the channel padded to two digits, the same key
            // SendMovOn stores.
            int iIndex = -1;//窗口索引

            //获取视频监控对应的窗口
            if (dyVdvrList.TryGetValue(strSim + iNo.ToString().PadLeft(2, '0'), out iIndex))
            {
                // Stopping asks for confirmation; opening does not.
                if (MessageBox.Show("确定停止监控？", "提示信息", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                    SendMovOff(strSim, Convert.ToByte(iNo), iIndex);
                }
            }
            else
            {
                // With no free panel the open request is silently ignored.
                if (DyPlayList.Count > 0)
                {
                    // Channel 0 keeps this default label; the switch gives the others theirs.
                    String strCameraName = "第一路";
                    switch (iNo)
                    {
                        case 1:
                            strCameraName = "第三路";
                            break;
                        case 2:
                            strCameraName = "第二路";
                            break;
                        case 3:
                            strCameraName = "第四路";
                            break;
                    }
                    SendMovOn(strLP, strCameraName, strSim, Convert.ToByte(iNo));
                }
            }
        }

        /// <summary>
        /// 发送视频请求
        /// </summary>
        /// <param name="strLP">车牌号</param>
        /// <param name="strCameraName">通道名称</param>
        /// <param name="strSim">SIM卡号或终端号</param>
        /// <param name="bNo">逻辑通道</param>
        private void SendMovOn(String strLP, String strCameraName, String strSim, byte bNo)
        {
            // Callers check for a free panel and an unused key first; otherwise the index or Add
            // throws and the catch ends the method without sending.
            try
            {
                //这里，要监控最小空窗口
			    DyPlayList.Sort();
                // Sorting first makes the smallest free index the one taken; free [3, 1] sorts to
                // [1, 3], panel 1 is used and [3] remains.
                int iIndex = DyPlayList[0];

                dyVdvr[iIndex].strLP = strLP;
                dyVdvr[iIndex].strCameraName = strCameraName;
                dyVdvr[iIndex].strSim = strSim;
                dyVdvr[iIndex].iCameraNo = bNo;

                //标题栏
                dyVdvr[iIndex].ShowTitle();
                //初始化
                dyVdvr[iIndex].DYVdvrInit();

                //记录
                dyVdvrList.Add(strSim + bNo.ToString("X2"), iIndex);
			    // The mapping is recorded and the index leaves the pool before the request is
			    // sent, so 0x73 frames that answer it are routed to this panel.
			    DyPlayList.Remove(iIndex);

                //向终端发送视频请求
                byte[] bytSend = ByteBase.SnedByte(0x72, strSim, new byte[3] { bNo, 0x00, 0x00 });
                // The request is command 0x72 with body channel, 0, 0.
                tcpClient.TcpSend(bytSend);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 发送停止监控请求
        /// </summary>
        /// <param name="strSim">SIM卡号或终端号</param>
        /// <param name="bNo">逻辑通道</param>
        /// <param name="iPanelNo">窗口索引</param>
        private void SendMovOff(String strSim, byte bNo, int iPanelNo)
        {
            // The stop command goes out only while connected; either way the panel is released,
            // returned to the pool and its key removed.
            try
            {
                if (tcpClient.TcpConYN)
                {
                    //向终端发送停止监控请求
                    byte[] bytSend = ByteBase.SnedByte(0x74, strSim, new byte[3] { bNo, 0x00, 0x00 });
                    tcpClient.TcpSend(bytSend);
                }

                if (dyVdvr[iPanelNo] != null)
                {
                    dyVdvr[iPanelNo].DYVdvrUnInit();

                    // The Contains check keeps a repeated release from adding the index twice.
                    if (!DyPlayList.Contains(iPanelNo))
                    {   			
				    	DyPlayList.Add(iPanelNo);
                    }
                    dyVdvrList.Remove(strSim + bNo.ToString("X2"));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 定时器发送保活
        /// </summary>
        private void timer1_Tick(Object sender, EventArgs e)
        {
	        // Runs at the designer's 30-second interval once a login reply has enabled it:
	        // reconnects if the client reports disconnected, otherwise sends command 0xfe with no
	        // body.
	        if (!tcpClient.TcpConYN)
	        {
		        tcpClient.TcpConn();
	        }
	        else
	        {
		        byte[] bytSend = ByteBase.SnedByte(0xfe, _strSim);
                tcpClient.TcpSend(bytSend);
            }
        }

        /// <summary>
        /// 实时音频请求
        /// </summary>
        private void tsbSound_Click(Object sender, EventArgs e)
        {
            // Toggles live audio. Turning it on sends 0x36, checks the menu item that lets audio
            // frames be queued, and starts PlaySoundQueue on a pool thread; turning it off sends
            // 0x37 and clears bPlaySound so that thread ends.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                byte[] bytSend;
                if (tsbSound.Checked)
                {
                    bPlaySound = false;
                    bytSend = ByteBase.SnedByte(0x37, _strSim, new byte[] { 0x00, 0x00 });
                    tcpClient.TcpSend(bytSend);
                    tsbSound.Checked = false;
                }
                else
                {
                    bytSend = ByteBase.SnedByte(0x36, _strSim, new byte[] { 0x00, 0x00 });
                    tcpClient.TcpSend(bytSend);
                    tsbSound.Checked = true;
                    // bPlaySound is set before the worker is queued, so its loop condition is
                    // already true when it starts.
                    bPlaySound = true;

                    //使用线程池
                    ThreadPool.QueueUserWorkItem(new WaitCallback(PlaySoundQueue));
                }
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// 实时音频播放线程池，播放实时音频请求
        /// </summary>
        /// <param name="state">对象</param>
        private void PlaySoundQueue(Object state)
        {
            // Polls every 100 ms and drains all queued frames with a 30 ms pause after each, then
            // checks bPlaySound again. Only the dequeue is locked, so the receive handler can keep
            // adding frames while one plays.
            while (bPlaySound)
            {
                //线程监听挂起
                Thread.Sleep(100);
                try
                {

                    while (revSoundQueue.Count > 0)
                    {
                        byte[] bytFrame;
                        lock (revSoundQueue)
                        {
                            bytFrame = revSoundQueue.Dequeue();
                        }

                        if (bytFrame != null)
                        {
                            int iFrameLength = bytFrame.Length;

                            switch (bytFrame[2])
                            {
                                // 0x05 audio: the payload starts at byte 16, is
                                // ByteBase.FrameOverhead bytes shorter than the frame, and is
                                // played with a fixed third argument of 1.
                                case 0x05:
                                    {
                                        //音频数据
                                        byte[] bytSound = new byte[iFrameLength - ByteBase.FrameOverhead];
                                        System.Buffer.BlockCopy(bytFrame, 16, bytSound, 0, iFrameLength - ByteBase.FrameOverhead);

                                        DyVdvrAPI.play(32, 1, 1, bytSound, iFrameLength - ByteBase.FrameOverhead, true, 7);
                                    }
                                    break;
                                // 0x56 audio: byte 16 becomes the third play argument and the
                                // payload runs from byte 17 to two bytes before the end; a
                                // 339-byte frame gives 320 bytes.
                                case 0x56:
                                    {
                                        //音频数据
                                        byte[] bytSound = new byte[iFrameLength - 19];
                                        Int16 ic = bytFrame[16];
                                        System.Buffer.BlockCopy(bytFrame, 17, bytSound, 0, iFrameLength - 19);

                                        DyVdvrAPI.play(32, 1, ic, bytSound, iFrameLength - 19, true, 7);
                                    }
                                    break;
                            }
                        }
                        Thread.Sleep(30); 
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 启动语音对讲
        /// </summary>
        private void tsbRecording_Click(Object sender, EventArgs e)
        {
            // Sends command 0x30 with four zero bytes, then opens the intercom dialog modally.
            // fRecord is set while it is open, so 0x53 replies 0x30 and 0x31 reach it, and is
            // cleared after.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                fRecord = new frmRecord(_strSim);
                fRecord.sendData = new frmRecord.SendData(SendByte);

                byte[] bytSend = ByteBase.SnedByte(0x30, _strSim, new byte[] { 0x00, 0x00, 0x00, 0x00 });
                tcpClient.TcpSend(bytSend);
                fRecord.ShowDialog();
                fRecord = null;
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }


        /// <summary>
        /// 视频图片
        /// </summary>
        /// <param name="strSim">SIM卡号或终端号</param>
        /// <param name="ReceiveData">图片分包源数据</param>
        /// <param name="PictureList">分包图片缓存</param>
        /// <param name="bJx">是否驾培终端图片</param>
        private byte[] Picture(String strSim, byte[] ReceiveData, Dictionary<string, Dictionary<int, byte[]>> PictureList, Boolean bJx)
        {
            // Bytes 17 and 18 give the packet count, 19 and 20 the packet index and 3 and 4 the
            // frame length field, each with the earlier byte as the low byte.
            byte[] bytPackageCount = new byte[4];
            bytPackageCount[0] = ReceiveData[17];
            bytPackageCount[1] = ReceiveData[18];
            int iPackageCount = BitConverter.ToInt32(bytPackageCount, 0);

            byte[] bytPackageIndex = new byte[4];
            bytPackageIndex[0] = ReceiveData[19];
            bytPackageIndex[1] = ReceiveData[20];
            int iPackageIndex = BitConverter.ToInt32(bytPackageIndex, 0);

            byte[] bytLength = new byte[4];
            bytLength[0] = ReceiveData[3];
            bytLength[1] = ReceiveData[4];
            int iLengthField = BitConverter.ToInt32(bytLength, 0);

            //图片数据
            int iImage = iLengthField - 18;
            // Image data starts at byte 21 and is the length field minus 18 bytes long, or minus
            // 58 for bJx frames; a length field of 512 gives 494 bytes, or 454.
            if (bJx == true)
            {
                iImage = iLengthField - 58;
            }
            byte[] bytImagePart = new byte[iImage];
            System.Buffer.BlockCopy(ReceiveData, 21, bytImagePart, 0, iImage);

            //图片缓存键
            string strCacheKey = strSim + ReceiveData[16].ToString("X2");
            // The cache key is the terminal id plus byte 16 as two hex digits, so each channel is
            // rebuilt separately.
            byte[] bytPicture = null;

            // Packet 0 always starts the picture again and drops any old parts for the key; a
            // one-packet picture is returned at once and never cached.
            if (iPackageIndex == 0)
            {
                var pictureParts = new Dictionary<int, byte[]>();
                pictureParts.Add(iPackageIndex, bytImagePart);
                PictureList.Remove(strCacheKey);
                if (iPackageCount == 1)
                {
                    bytPicture = bytImagePart;//只有一包: 即是整张图片
                }
                else
                {
                    PictureList.Add(strCacheKey, pictureParts);
                }
            }
            else
            {
                // A later packet with no cached packet 0 is dropped, and a repeated index replaces
                // the earlier part.
                if (PictureList.TryGetValue(strCacheKey, out var pictureDictionary))
                {
                    if (pictureDictionary.ContainsKey(iPackageIndex))
                    {
                        pictureDictionary[iPackageIndex] = bytImagePart;
                    }
                    else
                    {
                        pictureDictionary.Add(iPackageIndex, bytImagePart);
                    }

                    PictureList[strCacheKey] = pictureDictionary;
                    // When the last index arrives, the parts are joined in index order for indices
                    // 0 up to one less than the number held, and the entry is removed. Example:
                    // count 3 with parts of 500, 500 and 120 bytes returns 1120 bytes.
                    if (iPackageCount == iPackageIndex + 1)
                    {
                        for (var i = 0; i < pictureDictionary.Count; i++)
                        {
                            if (pictureDictionary.TryGetValue(i, out var imagePart))
                            {
                                if (bytPicture == null)
                                {
                                    bytPicture = imagePart;
                                }
                                else
                                {
                                    var joinedLength = bytPicture.Length;
                                    var partLength = imagePart.Length;
                                    var bytJoined = new byte[joinedLength + partLength];
                                    System.Buffer.BlockCopy(bytPicture, 0, bytJoined, 0, joinedLength);
                                    System.Buffer.BlockCopy(imagePart, 0, bytJoined, joinedLength, partLength);
                                    bytPicture = bytJoined;
                                }
                            }
                        }

                        PictureList.Remove(strCacheKey);
                    }
                }
            }

            // Null until a picture is complete.
            return bytPicture;
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="strNamePath">保存根路径</param>
        /// <param name="strNO">通道号</param>
        /// <param name="bytData">图片数据</param>
        private void SavePicture(String strNamePath, String strNO, byte[] bytData)
        {
            // Pictures go under root, plate, a yyyy-MM-dd folder and the channel folder, named
            // plate-yyyyMMddHHmmss.jpg; FileMode.Create overwrites, so two pictures of one plate
            // and channel within the same second keep only the later one.
            String strCPath = Path.Combine(strNamePath, _strLP, DateTime.Now.ToString("yyyy-MM-dd"), strNO);
            String strCName = _strLP + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";

            if (!Directory.Exists(strCPath))
            {
                Directory.CreateDirectory(strCPath);
            }

            //创建一个文件流   
            using (FileStream fst = new FileStream(Path.Combine(strCPath, strCName), System.IO.FileMode.Create, FileAccess.Write))
            {
                //开始写入   
                fst.Write(bytData, 0, bytData.Length);
            }
        }

        /// <summary>
        /// 检查文件是否位于指定目录下
        /// </summary>
        /// <param name="strFolder">目录</param>
        /// <param name="strFileName">文件名</param>
        /// <param name="strPath">文件完整路径</param>
        private static bool IsFileInFolder(String strFolder, String strFileName, String strPath)
        {
            // Rejects empty, "." and ".." names, then requires the directory of the full path to
            // equal the full folder, ignoring case and trailing separators.
            if (string.IsNullOrEmpty(strFileName) || strFileName == "." || strFileName == "..")
            {
                return false;
            }
            // Both paths are made absolute against the current directory first; folder
            // FileRecv\SDVideo with path FileRecv\SDVideo\a.h264 passes, while a path that
            // resolves into FileRecv\other fails.
            String strFullFolder = Path.GetFullPath(strFolder).TrimEnd('\\', '/');
            String strFileFolder = Path.GetDirectoryName(Path.GetFullPath(strPath));
            return strFileFolder != null && string.Equals(strFileFolder.TrimEnd('\\', '/'), strFullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 发送函数
        /// </summary>
        /// <param name="bytSend">数据包</param>
        private void SendByte(byte[] bytSend)
        {
            // Send delegate given to the dialogs; any send error, including a null client, is
            // swallowed and never reaches the dialog.
            try
            {
                tcpClient.TcpSend(bytSend);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 抓拍
        /// </summary>
        private void tsbZPTP_Click(Object sender, EventArgs e)
        {
            // fCapture is set before ShowDialog, so pictures that arrive while the dialog is open
            // are added to it.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                //监控窗口抓拍
                fCapture = new frmCapture(this._strSim);
                fCapture.sendData = new frmCapture.SendData(SendByte);
                fCapture.ShowDialog();
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }


        /// <summary>
        /// SD卡录像下载
        /// </summary>
        private void tsbSDVideo_Click(Object sender, EventArgs e)
        {
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                // fSDVideo is set before ShowDialog, so listing and file-page frames reach it;
                // addTree is first called with empty strings and size 0.
                fSDVideo = new frmSDVideo(this._strSim, _strLP);
                fSDVideo.addTree("", "", "", 0);
                fSDVideo.sendData = SendByte;
                fSDVideo.ShowDialog();
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// Every panel resize goes to AddPanel(false), which lays out the existing video panels
        /// again.
        /// </summary>
        private void PlayPanel_Resize(System.Object sender, System.EventArgs e)
        {
            AddPanel(false);
        }

        /// <summary>
        /// 视频参数摄像头设置
        /// </summary>
        private void tsbConfig_Click(Object sender, EventArgs e)
        {
            // Modal settings dialog that sends through SendByte; no received frame is routed to
            // it.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                frmConfig fConfig = new frmConfig(this._strSim);
                fConfig.sendData = SendByte;
                fConfig.ShowDialog();
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// 驾培终端设置
        /// </summary>
        private void tsbJXConfig_Click(Object sender, EventArgs e)
        {
            // Dialog for the hidden tsbJXConfig item; it is modal and sends through SendByte.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                frmSendJx fJx = new frmSendJx(this._strSim);
                fJx.sendData = SendByte;
                fJx.ShowDialog();

            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// 当前视频监控窗口下线
        /// </summary>
        private void mnuStop_Click(Object sender, EventArgs e)
        {
            // Works on the panel last focused through PlaySelect; a panel whose strLP is empty is
            // left alone.
            String strLP = dyVdvr[iSelectPlay].strLP;
            String strSim = dyVdvr[iSelectPlay].strSim;
            int iIndex = dyVdvr[iSelectPlay].iCameraNo;

            if ((strLP != string.Empty))
            {
                if (MessageBox.Show("确定停止监控？", "提示信息", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                    SendMovOff(strSim, Convert.ToByte(iIndex), iSelectPlay);
                }
            }
        }

        /// <summary>
        /// 远程升级设备
        /// </summary>
        private void tsbUpData_Click(object sender, EventArgs e)
        {
            // Same upgrade dialog flow as setIsUpData(true): fUpdate is set while the modal dialog
            // is open so upgrade replies reach it.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                fUpdate = new frmUpdate(this._strSim);
                fUpdate.sendData = new frmUpdate.SendData(SendByte);
                fUpdate.ShowDialog();
                fUpdate = null;
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// Sends command 0x3B with one zero byte; a 0x53 reply with sub-command 0x3B shows the
        /// success box.
        /// </summary>
        private void tsbDel_Click(object sender, EventArgs e)
        {
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                byte[] bytSend = ByteBase.SnedByte(0x3B, _strSim,new byte[1]);
                tcpClient.TcpSend(bytSend);
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// PTZ云台控制
        /// </summary>
        private void tsbPTZ_Click(object sender, EventArgs e)
        {
            // Modeless and single-instance: a second click brings the open window forward, and
            // CloseLineDispatch clears fPTZ so the next click creates a new one.
            if (tcpClient != null && tcpClient.TcpConYN && bDVR)//检测是否已连接
            {
                if (fPTZ == null)
                {
                    fPTZ = new frmPTZ(this._strSim);
                    fPTZ.sendData = new frmPTZ.SendData(SendByte);
                    fPTZ.CloseLineDispatch+=new System.EventHandler(fPTZ_CloseLineDispatch);
                    fPTZ.Show();
                }
                else
                {
                    fPTZ.BringToFront();
                }
            }
            else
            {
                MessageBox.Show("未连接服务器或设备未上线");
            }
        }

        /// <summary>
        /// Raised by the PTZ window; clearing fPTZ lets tsbPTZ_Click open a new one.
        /// </summary>
        private void fPTZ_CloseLineDispatch(System.Object sender, System.EventArgs e)
        {
            fPTZ = null;
        }
        #region IObjectSafety 成员

        /// <summary>
        /// Reports both bits as supported for every IID, and enables the caller bit for IDispatch
        /// and IDispatchEx or the data bit for the persistence interfaces; any other IID returns
        /// E_NOINTERFACE and leaves pdwEnabledOptions unchanged.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int Rslt = E_FAIL;
            // Braced upper-case GUID text, so it can match the constant strings.
            string strGUID = riid.ToString("B").ToUpper();
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    Rslt = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    Rslt = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    Rslt = E_NOINTERFACE;
                    break;
            }
            return Rslt;
        }

        /// <summary>
        /// Accepts a request only when the masked options are exactly the one bit for that
        /// interface family: for IDispatch, mask 3 with options 1 gives 1 and S_OK, while options 3
        /// gives 3 and the result stays E_FAIL.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int Rslt = E_FAIL;
            string strGUID = riid.ToString("B").ToUpper();
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && (_fSafeForScripting == true))
                        Rslt = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && (_fSafeForInitializing == true))
                        Rslt = S_OK;
                    break;
                default:
                    Rslt = E_NOINTERFACE;
                    break;
            }
            return Rslt;
        }

        #endregion
    }
}
