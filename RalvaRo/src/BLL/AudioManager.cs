/*
 * Captures microphone audio, encodes it with the native EVRC codec into RTP packets, and plays
 * decoded incoming packets through a buffered NAudio output. GetInstance builds the single
 * instance and starts playback. StartRecord pauses playback and opens capture.
 * waveIn_DataAvailable collects 3200-byte PCM blocks and hands each to EvrcEncode, which queues or
 * accumulates the RTP packet and appends a record to EvrcRecordBuffer. StopAudioRecord flushes the
 * last partial block, stops capture after a grace period, resumes playback and may store the clip
 * through SqliteHelp. OutRecord reverses a stored record buffer into a WAV file using the same
 * decoder handle as live playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NAudio.Wave;
using ShanliTech.Utils.Log;
using Amrcc;
using Evrcc;

using ptt;
using System.Net.Sockets;
using RalvaRo.Common;
using System.IO;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using ShanliTech.Json;

namespace RalvaRo.BLL
{
    /// <summary>
    /// Recording and playback state here is written from the WaveIn callback thread, from
    /// BeginInvoke worker threads and from callers, so the order of the flags recordRequest and
    /// recording matters more than any single method.
    /// </summary>
    public class AudioManager : IDisposable
    {
        //针对AMR格式
        private const int AmrRecordBufferSize = 1600;
        //针对EVR格式
        private const int EvrRecordBufferSize = 3200;
        //EVR解码后PCM的大小
        private const int pcmwordsSize = 16000;

        /// <summary>
        /// Raised by WriteFileStream after a clip is stored, with the group id, the save time as
        /// "yyyy-MM-dd HH:mm:ss", the speaker name and the file name.
        /// </summary>
        public delegate void SpeakRecordHandler(object Gid, object time, object membername, object filename);
        /// <summary>
        /// Raised with null sender and args as the last step of StopRecordWait, after any clip has
        /// been stored.
        /// </summary>
        public event EventHandler<EventArgs> OnReleaseMic;
        public event SpeakRecordHandler OnSpeakRecord;
        public delegate void EvrcEncodeDelegate(byte[] tempPostBuf, int length);
        public event EvrcEncodeDelegate SpeakBufferEvent;

        delegate void delegateRecordWait();
        public delegate void voidDelegate();

        #region Pcm to Amr encoding

        private byte[] tempAmrBuffer = new byte[50];

        #endregion

        #region Amr File management

        /// Array for amr file header. 
        private byte[] amrFileHeader = new byte[] { 0x23, 0x21, 0x41, 0x4d, 0x52, 0x0A }; //#!AMR/n //6 bits

        #endregion

        #region Send & Receive Amr Frames

        private System.Timers.Timer timer_Send = new System.Timers.Timer(200); 

        #endregion

        #region Play Sound

        private byte[] amrPostBuf = new byte[135];
        /// <summary>
        /// At 20 ms per capture buffer, 20 dropped buffers is about 400 ms; StartRecord resets the
        /// count each time.
        /// </summary>
        private int dropbuffer = 20;//录音丢弃前20个包，避免文字转语音开头有杂音

        #endregion


        /// <summary>
        /// Holds RTP packets built while _isAudioRecord is true; StopRecordWait polls its Count for
        /// up to 2 s before saving the clip.
        /// </summary>
        public Queue qu_WavInBufferSend = new Queue(); //录音队列
        private static AudioManager _instance = null;
        internal AudioManager() { }

        /// <summary>
        /// The first call creates the instance and immediately builds encoders and starts the
        /// output device; later calls return the same object.
        /// </summary>
        public static AudioManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AudioManager();
                _instance.InitWaveOut();
            }
            lock (_instance)
            {
                return _instance;
            }
        }
        #region wave engine

        public WaveIn waveIn;

        private WaveOut waveOut;

        private WaveFormat format;

        public bool recording = false;
        public bool recordRequest = false;

        private FileStream fileStream = null;
        private string filePath;
        private string myFilename;

        private byte[] tempPostBuf;
        private int recordPos;

        private RtpHeader rhd;

        /// <summary>
        /// Sets the 8 kHz mono format, creates the AMR encoder state and the EVRC encoder and
        /// decoder handles, then wires a BufferedWaveProvider into WaveOut and starts playing at
        /// once. Failures are only logged, so waveOut can stay null, and the playback methods call
        /// this again whenever they find it null.
        /// </summary>
        public void InitWaveOut()
        {

            initFormat();
            state = Amrcc.amrcc.EncoderAmrInit(1);

            try
            {
                intPtr = Evrcc.evrcc.evrc_encoder_init(3, 3, 1);
                DecoderIntPtr = Evrcc.evrcc.evrc_decoder_init();
                waveOut = new WaveOut();
                waveProvider = new BufferedWaveProvider(this.format);
                TimeSpan tsp = new TimeSpan(0, 10, 0);
                // Ten minutes at 16000 bytes per second lets the provider hold 9,600,000 bytes of
                // queued speech.
                waveProvider.BufferDuration = tsp;

                waveOut.Init(waveProvider);
                waveOut.Play();
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error("waveOut 错误。" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Chooses where EvrcEncode puts each packet: true sends it to qu_WavInBufferSend, false
        /// appends it to PostAudioData. StartRecord clears it and StartAudioRecord sets it only
        /// after StartRecord returns.
        /// </summary>
        private bool _isAudioRecord = false;
        public IntPtr intPtr;
        public IntPtr DecoderIntPtr;
        public BufferedWaveProvider waveProvider;
        public IntPtr state;
        public uint gid;
        public uint MyUid;
        public string MyName;

        public byte[] EvrcPlayBuffer = null;//Evrc播放的缓冲
        /// <summary>
        /// Cleared by StartRecord and grown by EvrcEncode with one record per encoded block: a
        /// 4-byte count followed by that many bytes. OutRecord reads the same layout.
        /// </summary>
        public byte[] EvrcRecordBuffer = null;//Evrc录音的缓冲
        public byte[] PostAudioData = null;//Post保存的消息

        /// <summary>
        /// Samples are added only while the device is playing, so packets that arrive while
        /// playback is paused for recording are discarded rather than queued.
        /// </summary>
        internal void AddPlayFrame(byte[] buffer, int len)
        {
            try
            {
                if (buffer == null || len == 0)
                    return;
                if (waveOut == null)
                    InitWaveOut();

                if (waveOut.PlaybackState == PlaybackState.Playing)
                {
                    waveProvider.AddSamples(buffer, 0, len);
                }
                //只行每次播放的语音长度
                // Holds how much received audio is still waiting to play.
                PlayTimeSpan = waveProvider.BufferedDuration;
            }
            catch (Exception ex)
            {
                // Nulling the device makes the next playback call rebuild everything through
                // InitWaveOut.
                waveOut = null;
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error("AddPlayFrame:" + ex.Message + ex.StackTrace);
            }
        }

        public System.TimeSpan PlayTimeSpan;//播放音频的长度

        /// <summary>
        /// StartRecord calls this so the speaker is silent during capture; clearing the buffer
        /// means speech received before the pause is not played later.
        /// </summary>
        public void waveOutPaused()
        {
            try
            {
                if (waveOut == null)
                    InitWaveOut();

                if (waveOut.PlaybackState == PlaybackState.Playing)
                {
                    waveOut.Pause();
                }
                if (waveProvider.BufferedBytes > 0)
                {
                    waveProvider.ClearBuffer();
                }
            }
            catch (Exception ex)
            {
                waveOut = null;
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// waitStop calls this once capture has really stopped.
        /// </summary>
        public void waveOutPlay()
        {
            try
            {
                if (waveOut == null)
                    InitWaveOut();

                if (waveOut.PlaybackState != PlaybackState.Playing)
                {
                    waveOut.Play();
                }
            }
            catch (Exception ex)
            {
                waveOut = null;
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Unlike waveOutPaused this fully stops the device; waveOutPlay can start it again.
        /// </summary>
        public void waveOutStop()
        {
            try
            {
                if (waveOut == null)
                    InitWaveOut();

                if (waveOut.PlaybackState != PlaybackState.Stopped)
                {
                    waveOut.Stop();
                }
                if (waveProvider.BufferedBytes > 0)
                {
                    waveProvider.ClearBuffer();
                }
            }
            catch (Exception ex)
            {
                waveOut = null;
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// The file name is an 18-digit local timestamp followed by "_gid_uid", for example
        /// "&lt;timestamp&gt;_7_42" for group 7 and user 42. The flag is set after StartRecord
        /// because StartRecord resets it to false.
        /// </summary>
        public void StartAudioRecord()
        {
            DateTime t = DateTime.Now;
            this.myFilename = t.ToString("yyyyMMddHHmmssffff") + "_" + gid + "_" + MyUid;
            StartRecord();
            _isAudioRecord = true;
        }
        /// <summary>
        /// Resets the per-clip buffers and counters and pauses playback. It opens a new capture
        /// device only when none is running. A device left running by a pending waitStop is reused.
        /// </summary>
        public void StartRecord()
        {
            Form F = new Form();
            _isAudioRecord = false;
            // Setting this before the device check makes a waitStop still polling from a previous
            // StopRecord return without stopping the device.
            this.recordRequest = true;
            try
            {
                EvrcRecordBuffer = null;
                tempPostBuf = new byte[EvrRecordBufferSize];
                pcmRecordSize = 0;
                dropbuffer = 20;
                waveOutPaused();
                if (!recording)
                {
                    waveIn = new WaveIn();
                    // 20 ms buffers hold 320 bytes each, so ten callbacks fill one 3200-byte
                    // block.
                    waveIn.BufferMilliseconds = 20;
                    waveIn.DeviceNumber = 0;
                    waveIn.WaveFormat = format;
                    waveIn.DataAvailable += new EventHandler<WaveInEventArgs>(waveIn_DataAvailable);
                    waveIn.RecordingStopped += new EventHandler<StoppedEventArgs>(waveIn_RecordingStopped);
                    waveIn.StartRecording();
                    start++;
                }
                this.recording = true;
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error("AudioManager.StartRecord.Error:" + ex.Message + ex.StackTrace);
            }
        }
        private int start = 0;
        private int stop = 0;

        /// <summary>
        /// The stop sequence sleeps and polls, so it runs on a thread-pool thread through the
        /// delegate's BeginInvoke and the caller returns at once.
        /// </summary>
        internal void StopAudioRecord()
        {
            try{
            voidDelegate method = new voidDelegate(StopRecordWait);
            method.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error("AudioManager.StopRecord.Error:" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// The order is wait, flush and stop, drain the send queue, store, then notify. The clip is
        /// stored only if eChatMain.isGotMic and NetChat.RecordEnable are both true at that moment.
        /// </summary>
        private void StopRecordWait()
        {
            try
            {
                // 120 ms lets about six more 20 ms capture buffers arrive before recordRequest is
                // cleared.
                Thread.Sleep(120);
                StopRecord();
                //将队列中未发送的数据全部发送
                TimeSpan StartTime = new TimeSpan(DateTime.Now.Ticks);
                while (qu_WavInBufferSend != null && qu_WavInBufferSend.Count > 0)
                {
                    TimeSpan NowTime = new TimeSpan(DateTime.Now.Ticks);
                    // Gives up after 2 s, so a queue that never empties delays the release by at
                    // most that long.
                    if (NowTime.Subtract(StartTime).TotalSeconds > 2)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }

                if (eChatMain.isGotMic && NetChat.RecordEnable)
                {
                    //记录语音消息
                    this.WriteFileStream(gid, MyUid, MyName, myFilename, EvrcRecordBuffer);
                }

                if (OnReleaseMic != null)
                {
                    OnReleaseMic(null, null);
                }
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Clearing recordRequest first makes waveIn_DataAvailable ignore later buffers. Only the
        /// filled part of the last block is encoded, e.g. 960 bytes after three 320-byte callbacks.
        /// </summary>
        public void StopRecord()
        {
            this.recordRequest = false;
            if (pcmRecordSize > 0)
            {
                EvrcEncode(tempPostBuf, pcmRecordSize);
            }
            delegateRecordWait method = new delegateRecordWait(waitStop);
            method.BeginInvoke(null, null);
        }
        /// <summary>
        /// Polls 20 times at 100 ms, up to 2 s. If StartRecord sets recordRequest in that window it
        /// returns and leaves capture running. Otherwise it stops the device, which fires
        /// waveIn_RecordingStopped and disposes it, and it resumes playback.
        /// </summary>
        private void waitStop()
        {
            if (recording)
            {
                int i = 0;
                while (i < 20)
                {
                    i++;
                    if (recordRequest)
                    {
                        return;
                    }
                    System.Threading.Thread.Sleep(100);
                }
                if (waveIn != null)
                {
                    waveIn.StopRecording();
                    waveOutPlay();
                    stop++;
                    recording = false;
                }
            }
        }

        private void timer_tick() { }

        /// <summary>
        /// Counts PCM bytes in tempPostBuf; StartRecord and each full block reset it to zero.
        /// </summary>
        private static int pcmRecordSize = 0;
        /// <summary>
        /// Accumulates captured PCM into the 3200-byte block. For example, ten 320-byte buffers
        /// make pcmRecordSize 3200 and trigger one encode. A buffer that would run past the block
        /// end makes Array.Copy throw, and the catch then stops capture.
        /// </summary>
        private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {

            try
            {
                if (!recordRequest)
                    return;
                if (dropbuffer > 0)
                {
                    dropbuffer--;
                    return;
                }
                Array.Copy(e.Buffer, 0, tempPostBuf, pcmRecordSize, e.BytesRecorded);
                pcmRecordSize += e.BytesRecorded;
                if (pcmRecordSize >= EvrRecordBufferSize)
                {
                    // The encoder gets its own copy, and a fresh block is started so the next
                    // callback never writes into data being encoded.
                    byte[] tempPostBuf1 = new byte[tempPostBuf.Length];
                    tempPostBuf.CopyTo(tempPostBuf1, 0);
                    EvrcEncode(tempPostBuf1, EvrRecordBufferSize);
                    tempPostBuf = new byte[EvrRecordBufferSize];
                    pcmRecordSize = 0;
                }

            }
            catch (Exception ex)
            {
                // Any failure ends the capture session instead of retrying.
                recording = false;
                waveIn.StopRecording();
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }
        #endregion  wave engine

        /// <summary>
        /// Splits bFile into records of a 4-byte count followed by that many bytes. A record with
        /// count 3200 consumes 3204 bytes. Each record is decoded to PCM, the pieces are joined in
        /// order and written as a WAV file in the capture format. A count running past the end
        /// throws and is logged, and no file is written.
        /// </summary>
        internal void OutRecord(byte[] bFile, string filePath)
        {
            //格式byte[数据流长度，数据]
            try
            {
                Queue qu = new Queue();
                int i = 0; int j = 0;
                //分割数据
                while (j < bFile.Length)
                {
                    byte[] lenBytes = new byte[4];
                    Array.Copy(bFile, j, lenBytes, 0, 4);

                    int len = BitConverter.ToInt32(lenBytes, 0);
                    byte[] packet = new byte[len];
                    Array.Copy(bFile, j + 4, packet, 0, len);
                    j = j + 4 + len;

                    short[] pcmdata = new short[pcmwordsSize];
                    // This uses DecoderIntPtr, the same decoder handle EvrcDecode uses for live
                    // playback, so its state is shared with incoming audio.
                    int samples = Evrcc.evrcc.evrc_decoder_decode_from_packet(DecoderIntPtr, packet, (uint)packet.Length, pcmdata, (uint)pcmdata.Length);
                    if (samples > 0)
                    {
                        byte[] buffer = new byte[samples * 2];
                        Buffer.BlockCopy(pcmdata, 0, buffer, 0, samples * 2);

                        qu.Enqueue(buffer);
                        i += buffer.Length;
                    }
                }
                //重新拼接
                byte[] buf = new byte[i];
                int n = 0;
                while (qu.Count > 0)
                {
                    byte[] pcm = (byte[])qu.Dequeue();
                    Array.Copy(pcm, 0, buf, n, pcm.Length);
                    n += pcm.Length;
                }
                WriteWavFile(format, buf, 0, buf.Length, filePath);
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }

        #region FileStream and Audio Frame process

        /// <summary>
        /// Writes the 44-byte canonical PCM WAV header and then the data. For 8000 Hz, 16-bit mono
        /// the byte rate is 16000, the block align is 2, and the RIFF size field is length + 36.
        /// </summary>
        private void WriteWavFile(WaveFormat wavFormat, byte[] audioData, int startIndex, int length, string filePath)
        {
            FileStream fs = null;
            BinaryWriter w = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                w = new BinaryWriter(fs);

                fs.Position = 0;   //定位文件指针到文件头
                // BinaryWriter's default UTF-8 encoding writes each ASCII char as one byte, so
                // every tag takes exactly 4 bytes.
                w.Write(new char[] { 'R', 'I', 'F', 'F' });  // 写入WAV文件标志
                w.Write(length + 44 - 8);  // 本次文件写入后整个文件的长度
                w.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' }); // 波形文件标志符，包括fmt
                w.Write(16);  //4个字节，数值16.过滤字节（一般为00000010H）.若为16，说明数据格式为PCM
                w.Write((short)1); //二进制，06H。格式种类（值为1时，表示数据为线性PCM编码）
                w.Write((short)wavFormat.Channels);//声道数，单声道为1，双声道为2
                w.Write(wavFormat.SampleRate);//采样频率
                w.Write(wavFormat.SampleRate * (wavFormat.BitsPerSample * wavFormat.Channels / 8));   //数据传输率
                w.Write((short)(wavFormat.BitsPerSample * wavFormat.Channels / 8));  //数据块的调整数（按字节算的），其值为：声道数×（采样频率×采样位数）/ 8。
                w.Write((short)wavFormat.BitsPerSample);    //二进制，0FH,采样位数
                w.Write(new char[] { 'd', 'a', 't', 'a' });  //数据标记符（“data”）
                w.Write(length);   //音频数据（总数据-44）的长度
                w.Write(audioData, startIndex, length);
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
            finally
            {
                // Closing the writer also closes fs; the extra Close and Dispose calls on fs have
                // no further effect.
                if (w != null)
                    w.Close();
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// 錄音存儲
        /// </summary>
        /// <param name="buffer"></param>
        public void WriteFileStream(uint gid, uint uid, string username, string filename, byte[] buffer)
        {
            if (buffer == null || string.IsNullOrEmpty(filename))
            {
                return;
            }
            lock (this)
            {
                bool b = SqliteHelp.InsertFile(filename, buffer, uid, gid, username);
                if (b && OnSpeakRecord != null)
                {
                    OnSpeakRecord(gid, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), username, filename);
                }
            }
        }

        #endregion

        #region Helper method

        /// <summary>
        /// 8000 Hz, 16-bit, one channel gives 16000 bytes per second; capture, playback and WAV
        /// output all use this format.
        /// </summary>
        private void initFormat()
        {
            format = new WaveFormat(8000, 16, 1);
        }

        private void waveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            // A stopped capture device is not started again: StartRecord opens a new one.
            ((WaveIn)sender).Dispose();
        }


        #endregion


        /// <summary>
        /// Reinterprets length bytes as length/2 16-bit samples, so length must be even or
        /// BlockCopy throws. It encodes them into a buffer of at most length bytes and wraps the
        /// result in an RTP packet with a fresh header for MyUid. Nothing happens when the encoder
        /// returns zero or less.
        /// </summary>
        public void EvrcEncode(byte[] _tempPostBuf, int length)
        {
            if (_tempPostBuf != null)
            {
                int Len = 0;
                try
                {
                    short[] pcmdata = new short[length / 2];
                    Buffer.BlockCopy(_tempPostBuf, 0, pcmdata, 0, length);
                    byte[] buffer = new byte[length];
                    Len = Evrcc.evrcc.evrc_encoder_encode_to_packet(intPtr, pcmdata, (uint)pcmdata.Length, buffer, (uint)buffer.Length);
                    if (Len > 0)
                    {
                        byte[] buf = new byte[Len];
                        Array.Copy(buffer, buf, Len);
                        rhd = ptt.RtpHeader.NextAudioRtpHeader(MyUid, 103, 1600u);
                        byte[] postbuffer = ptt.RtpCodec.encode(rhd, buf, buf.Length);

                        // Live sessions from StartAudioRecord go to the send queue; plain
                        // StartRecord sessions accumulate into PostAudioData instead.
                        if (_isAudioRecord) qu_WavInBufferSend.Enqueue(postbuffer);
                        else
                        {
                            // Each packet reallocates and copies the whole array, so appending
                            // costs grow with the clip length.
                            int n = 0;
                            if (PostAudioData == null)
                            {
                                PostAudioData = new byte[postbuffer.Length];
                            }
                            else
                            {
                                byte[] oldPostAudioData = new byte[PostAudioData.Length];
                                PostAudioData.CopyTo(oldPostAudioData, 0);
                                PostAudioData = new byte[oldPostAudioData.Length + postbuffer.Length];
                                oldPostAudioData.CopyTo(PostAudioData, n);
                                n = oldPostAudioData.Length;
                            }
                            postbuffer.CopyTo(PostAudioData, n);
                        }

                        // Each record takes 4 + length bytes: the count is the PCM input length,
                        // and the encoded bytes fill the start of the record.
                        int i = 0;
                        if (EvrcRecordBuffer == null)
                        {
                            EvrcRecordBuffer = new byte[4 + length];
                        }
                        else
                        {
                            byte[] oldRecordBuffer = new byte[EvrcRecordBuffer.Length];
                            EvrcRecordBuffer.CopyTo(oldRecordBuffer, 0);
                            EvrcRecordBuffer = new byte[oldRecordBuffer.Length + 4 + length];
                            oldRecordBuffer.CopyTo(EvrcRecordBuffer, i);
                            i = oldRecordBuffer.Length;
                        }
                        //写入byte[数据流长度，数据]的格式
                        // BitConverter uses machine byte order, so a stored clip reads back
                        // correctly only on the same byte order.
                        byte[] lens = BitConverter.GetBytes(length);
                        lens.CopyTo(EvrcRecordBuffer, i);
                        i += 4;
                        buf.CopyTo(EvrcRecordBuffer, i);
                    }
                }
                catch (Exception ex)
                {
                    ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Decodes one packet into at most 16000 samples and queues them for playback as bytes. For
        /// example, 160 reported samples become 320 bytes passed to AddPlayFrame.
        /// </summary>
        public void EvrcDecode(byte[] audioBuffer)
        {
            try
            {
                short[] pcmdata = new short[pcmwordsSize];
                int samples = Evrcc.evrcc.evrc_decoder_decode_from_packet(DecoderIntPtr, audioBuffer, (uint)audioBuffer.Length, pcmdata, (uint)pcmdata.Length);
                if (samples > 0)
                {
                    byte[] buffer = new byte[samples * 2];
                    Buffer.BlockCopy(pcmdata, 0, buffer, 0, samples * 2);

                    AddPlayFrame(buffer, buffer.Length);
                }
            }
            catch (Exception ex)
            {
                ShanliTech.Utils.Log.AppLogger.Instance.Log.Error(ex.Message + ex.StackTrace);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Forces a full garbage collection after releasing the devices; SuppressFinalize stops the
        /// finalizer from running Dispose(false) later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.Collect();//强制回收
            GC.SuppressFinalize(this);
        }
        public void Close()
        {
            this.Dispose();
        }
        ~AudioManager()
        {
            Dispose(false);
        }
        private bool disposed = false;
        /// <summary>
        /// Devices are stopped only on the disposing path; the finalizer path only sets the flag.
        /// Errors from stopping are swallowed, so disposed becomes true even when a Stop call
        /// fails.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                try
                {
                    // Release the WaveIn interface
                    if (waveIn != null)
                    {
                        waveIn.StopRecording();
                        waveIn = null;
                    }
                    // Clean the WaveOut interface
                    if (waveOut != null)
                    {
                        waveOut.Stop();
                        waveOut = null;
                    }
                }
                catch (Exception)
                {
                }
            }
            disposed = true;
        }

        #endregion
    }
}
