/*
 * Records mono PCM audio from the first DirectSound capture device into a growing in-memory byte
 * array exposed by BytBuffer. StartRec creates the device, then a circular capture buffer split
 * into 1024-byte segments, then one event signalled at each segment end, and starts a background
 * thread before capture begins. The thread waits on that event and appends everything between its
 * last offset and the buffer's read position. StopRec wakes and joins the thread, takes a final
 * read and then releases the buffer.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using System.Threading;
using System.Runtime.InteropServices;

namespace Melvilix.weldeTo.DyPlayControl
{
    /// <summary>
    /// 声音录制工具类
    /// </summary>
    internal class Recording
    {
        #region 声音录制方法

        /// <summary>
        /// 设置wav格式
        /// </summary>
        /// <returns></returns>
        private WaveFormat SetWaveFormat()
        {
            // wav参数设置
            WaveFormat wavFormat = new WaveFormat();
            wavFormat.FormatTag = WaveFormatTag.Pcm;
            wavFormat.SamplesPerSecond = 8000;      // 采样率
            wavFormat.BitsPerSample = 16;           // 16位一个声道
            wavFormat.Channels = 1;                 // 1个声道
            // With 1 channel of 16 bits, BlockAlign is 2 bytes and AverageBytesPerSecond is 2 *
            // 8000 = 16000, so each 1024-byte segment holds 64 ms of audio.
            wavFormat.BlockAlign = (short)(wavFormat.Channels * (wavFormat.BitsPerSample / 8));
            wavFormat.AverageBytesPerSecond = wavFormat.BlockAlign * wavFormat.SamplesPerSecond;

            return wavFormat;
        }

        /// <summary>
        /// 创建音频捕捉设备
        /// </summary>
        /// <returns></returns>
        private bool CreateCaptureDevice()
        {
            // 创建第一个可用的声音捕捉设备
            CaptureDevicesCollection captureDevices = new CaptureDevicesCollection();
            Guid deviceGuid;
            // Only the first listed device is used; with none, the user is told and StartRec turns
            // the false result into an exception.
            if (captureDevices.Count > 0)
            {
                // 获取捕捉设备的方法
                deviceGuid = captureDevices[0].DriverGuid;
            }
            else
            {
                MessageBox.Show("当前没有可用于音频捕捉的设备", "系统提示");
                return false;
            }
            capture = new Capture(deviceGuid);
            return true;
        }

        /// <summary>
        /// 创建录制缓冲区
        /// </summary>
        private void CreateCaptureBuffer()
        {
            // 设置声音格式
            mWavFormat = SetWaveFormat();
            // 设置录制的参数范围
            CaptureBufferDescription bufferdescription = new CaptureBufferDescription();
            bufferdescription.Format = mWavFormat;

            // 设置缓存循环大小
            iNotifySize = 1024;
            // 16 segments of 1024 bytes give a 16384-byte circular buffer, about 1.02 s of audio;
            // it is bound to capture, so CreateCaptureDevice must run first.
            iBufferSize = iNotifyNum * iNotifySize;
            bufferdescription.BufferBytes = iBufferSize;
            capturebuffer = new CaptureBuffer(bufferdescription, capture);
        }

        /// <summary>
        /// 创建录制的Notification
        /// </summary>
        private void CreateNotification()
        {
            // 设置LockBuffer 接收通知
            BufferPositionNotify[] PositionNotify = new BufferPositionNotify[iNotifyNum];
            notifyevent = new AutoResetEvent(false);
            for (int i = 0; i < iNotifyNum; i++)
            {
                // Offsets fall on the last byte of each segment: 1023, 2047, ..., 16383. All
                // segments share one AutoResetEvent, so several segment ends before the thread
                // wakes collapse into one wake-up, and the read then takes all pending bytes.
                PositionNotify[i].Offset = iNotifySize + i * iNotifySize - 1;
                // 设置句柄
                PositionNotify[i].EventNotifyHandle = notifyevent.SafeWaitHandle.DangerousGetHandle();
            }
            // 通知
            myNotify = new Notify(capturebuffer);
            myNotify.SetNotificationPositions(PositionNotify);
            myNotify.Dispose();
            // The thread starts before capturebuffer.Start and relies on StartRec having set
            // bRecording already, otherwise its loop would exit at once.
            notifythread = new Thread(new ThreadStart(RecoData));
            notifythread.Start();
        }

        /// <summary>
        /// 获取录制的数据到绑定的ByteBuffer里
        /// </summary>
        private void RecoData()
        {
            // 如果关闭就结束线程
            while (bRecording)
            {
                try
                {
                    // Blocks until a segment end or StopRec sets the event; if the wait throws, as
                    // it can once StopRec has closed the event, the loop re-checks bRecording and
                    // exits.
                    notifyevent.WaitOne(Timeout.Infinite, true);
                    RecordCapturedData();
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// 获取录制到所绑定的数据ByteBuffer
        /// </summary>
        private void RecordCapturedData()
        {
            try
            {
                byte[] CaptureData = null;
                int ReadPos;
                int CapturePos;
                int LockSize;
                // 得到当前录制并记录的数据
                capturebuffer.GetCurrentPosition(out CapturePos, out ReadPos);
                // Distance from the last consumed byte to the read position; after wrapping it
                // goes negative and one buffer length is added, e.g. offset 15360 and ReadPos 1024
                // give -14336 + 16384 = 2048 bytes.
                LockSize = ReadPos - iBufferOffset;
                if (LockSize == 0)
                {
                    return;
                }
                if (LockSize < 0)
                {
                    LockSize += iBufferSize;
                }
                // 读取声音数据
                CaptureData = (byte[])capturebuffer.Read(iBufferOffset, typeof(byte), LockFlag.FromWriteCursor, LockSize);
                // Each append allocates a new array and copies all earlier data, so the cost of a
                // read grows with recording length.
                if (_bytBuffer == null)
                {
                    // 给公开的方法赋值
                    _bytBuffer = CaptureData;
                }
                else
                {
                    // 获取Buffer的长度
                    int destinationIndex = _bytBuffer.Length;
                    // 声明一个应该现有的临时变量保存现有声音的所有数据
                    byte[] bytTemp = new byte[destinationIndex + CaptureData.Length];
                    // 复制源数组中一系列字节从指定的第一个源索引内容到目标数组目标索引
                    System.Buffer.BlockCopy(_bytBuffer, 0, bytTemp, 0, destinationIndex);
                    System.Buffer.BlockCopy(CaptureData, 0, bytTemp, destinationIndex, CaptureData.Length);
                    _bytBuffer = bytTemp;
                }
                // 移动偏移量
                iBufferOffset += CaptureData.Length;
                // Keeps the offset inside the buffer: 15360 + 2048 = 17408 wraps to 1024.
                iBufferOffset %= iBufferSize;
            }
            catch
            {
            }
        }

        #endregion

        #region 内部属性

        private Notify myNotify;
        private CaptureBuffer capturebuffer;                                            // 声音录制缓冲区
        private AutoResetEvent notifyevent;                                             // 事件句柄
        private Thread notifythread;                                                    // 线程
        private WaveFormat mWavFormat;                                                  // 录制声音格式
        private byte[] _bytBuffer;                                                      // 录制声音的缓存
        private bool bRecording;                                                        // 录制状态

        /// <summary>
        /// 录制时的声音文件保存路径
        /// </summary>
        private string strRecSaveFile = String.Empty;

        /// <summary>
        /// 录制通知数
        /// </summary>
        private int iNotifyNum = 16;
        private int iBufferOffset;                                                //偏移量
        private int iNotifySize;                                                  //通知大小     
        private int iBufferSize;                                                  //缓冲区大小
        private Capture capture;                                                  //声音捕捉设备

        /// <summary>
        /// 公开ByteBuffer
        /// </summary>
        internal byte[] BytBuffer
        {
            get { return _bytBuffer; }
            set { _bytBuffer = value; }
        }
        #endregion

        #region  开始结束录制
        // 开始录制
        internal void StartRec()
        {
            // Discards the previous recording and sizes; bRecording must be true before
            // CreateNotification starts the reader thread.
            _bytBuffer = null;
            iBufferOffset = 0;
            iNotifySize = 0;
            iBufferSize = 0;
            bRecording = true;
            // 初始化音频捕获设备 创建捕获声音的设备
            if (!CreateCaptureDevice())
            {
                throw new Exception();
            }
            //创建缓冲区
            CreateCaptureBuffer();
            //创建通知
            CreateNotification();
            // 开始录制循环
            capturebuffer.Start(true);

        }

        // 结束录制
        internal void StopRec()
        {
            // Clearing the flag and setting the event release the waiting thread. Join then keeps
            // the final RecordCapturedData below from running alongside it.
            bRecording = false;
            capturebuffer.Stop();                 //终止缓冲区的采集

            if (notifyevent != null)              //判断是否有对象
            {
                notifyevent.Set();                //通知
                notifyevent.Close();              //关闭
            }
            notifythread.Join();                  //等线程读完并退出循环 (bRecording 已清, 事件已通知)
            notifythread = null;

            // Collects bytes captured after the last segment end, which no event would report; the
            // buffer is disposed only after this read.
            RecordCapturedData();         //获取录制的数据信息
            capturebuffer.Dispose();      //读完最后的数据再释放

        }
        #endregion
    }

}
