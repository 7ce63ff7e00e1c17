// Stand-in for Microsoft.DirectX.DirectSound (Managed DirectX), which is Windows-only and not
// served. It holds only the members Recording (DyPlay, recording.cs) calls: one capture device, a
// looping capture buffer that fills with silence at the format's byte rate, and notification
// positions that signal their events as the capture position passes them.
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX.DirectSound
{
    public enum WaveFormatTag : short
    {
        Pcm = 1
    }

    public enum LockFlag
    {
        FromWriteCursor = 1
    }

    public struct WaveFormat
    {
        public WaveFormatTag FormatTag;
        public short Channels;
        public int SamplesPerSecond;
        public int AverageBytesPerSecond;
        public short BlockAlign;
        public short BitsPerSample;
    }

    public struct BufferPositionNotify
    {
        public int Offset;
        public IntPtr EventNotifyHandle;
    }

    public struct DeviceInformation
    {
        public Guid DriverGuid;
    }

    /// <summary>The capture devices: this machine has one, the stand-in microphone.</summary>
    public class CaptureDevicesCollection
    {
        private readonly DeviceInformation[] devices =
        {
            new DeviceInformation { DriverGuid = Capture.DefaultDevice }
        };

        public int Count
        {
            get { return devices.Length; }
        }

        public DeviceInformation this[int index]
        {
            get { return devices[index]; }
        }
    }

    public class Capture : IDisposable
    {
        internal static readonly Guid DefaultDevice = new Guid("5f1a3a8e-3b0e-4c58-9d43-2b6f0c1d7a01");

        public Capture(Guid driverGuid)
        {
        }

        public void Dispose()
        {
        }
    }

    public class CaptureBufferDescription
    {
        public WaveFormat Format;
        public int BufferBytes;
    }

    /// <summary>
    /// A ring of BufferBytes bytes. Once started, the capture position advances at
    /// Format.AverageBytesPerSecond (whole blocks), wrapping at the end; every byte read is
    /// silence (0, which is silence for 16-bit PCM).
    /// </summary>
    public class CaptureBuffer : IDisposable
    {
        private readonly int iBytes;
        private readonly int iRate;
        private readonly int iAlign;
        private readonly Stopwatch watch = new Stopwatch();
        private BufferPositionNotify[] notifies = new BufferPositionNotify[0];
        private Thread notifyThread;
        private volatile bool bRun;

        public CaptureBuffer(CaptureBufferDescription desc, Capture parent)
        {
            iBytes = desc.BufferBytes;
            iRate = desc.Format.AverageBytesPerSecond;
            iAlign = desc.Format.BlockAlign;
        }

        internal void SetNotifications(BufferPositionNotify[] positions)
        {
            notifies = (BufferPositionNotify[])positions.Clone();
        }

        /// <summary>Bytes captured since Start, whole blocks only.</summary>
        private long Captured()
        {
            long lBytes = watch.ElapsedTicks * iRate / Stopwatch.Frequency;
            return lBytes - lBytes % iAlign;
        }

        public void GetCurrentPosition(out int capturePosition, out int readPosition)
        {
            capturePosition = (int)(Captured() % iBytes);
            readPosition = capturePosition;
        }

        public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
        {
            return Array.CreateInstance(returnedDataType, ranks);
        }

        public void Start(bool looping)
        {
            if (bRun)
            {
                return;
            }
            bRun = true;
            watch.Start();
            notifyThread = new Thread(NotifyLoop) { IsBackground = true, Name = "CaptureBuffer notify" };
            notifyThread.Start();
        }

        public void Stop()
        {
            bRun = false;
            watch.Stop();
            if (notifyThread != null && notifyThread != Thread.CurrentThread)
            {
                notifyThread.Join();
            }
            notifyThread = null;
        }

        /// <summary>Signals each notification whose offset the capture position has passed.</summary>
        private void NotifyLoop()
        {
            long lDone = Captured();
            while (bRun)
            {
                Thread.Sleep(10);
                long lNow = Captured();
                for (long l = lDone; l < lNow; )
                {
                    int iPos = (int)(l % iBytes);
                    int iNext = iBytes;
                    foreach (BufferPositionNotify n in notifies)
                    {
                        if (n.Offset >= iPos && n.Offset < iNext)
                        {
                            iNext = n.Offset;
                        }
                    }
                    long lAt = l - iPos + iNext;
                    if (lAt >= lNow || !bRun)
                    {
                        break;
                    }
                    if (iNext == iBytes)
                    {
                        // No position left in this lap: go on from the start of the next one.
                        l = lAt;
                        lDone = l;
                        continue;
                    }
                    foreach (BufferPositionNotify n in notifies)
                    {
                        if (n.Offset == iNext)
                        {
                            Signal(n.EventNotifyHandle);
                        }
                    }
                    l = lAt + 1;
                    lDone = l;
                }
            }
        }

        private static void Signal(IntPtr handle)
        {
            try
            {
                using (EventWaitHandle ev = new EventWaitHandle(false, EventResetMode.AutoReset))
                {
                    SafeWaitHandle own = ev.SafeWaitHandle;
                    ev.SafeWaitHandle = new SafeWaitHandle(handle, false);
                    ev.Set();
                    ev.SafeWaitHandle = own;
                }
            }
            catch
            {
                // The owner has closed its event; nothing waits for it any more.
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>Sets a capture buffer's notification positions; they stay with the buffer after Dispose.</summary>
    public class Notify : IDisposable
    {
        private readonly CaptureBuffer buffer;

        public Notify(CaptureBuffer captureBuffer)
        {
            buffer = captureBuffer;
        }

        public void SetNotificationPositions(BufferPositionNotify[] positionArray)
        {
            buffer.SetNotifications(positionArray);
        }

        public void Dispose()
        {
        }
    }
}
